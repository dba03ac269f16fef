/*
 * Deep-copies an object by serializing it with BinaryFormatter into a memory stream and
 * deserializing it back. DeepCopyUtils offers this as an extension on object. DeepCopyHelper
 * offers it as a generic method that casts the result to T. Every object in the graph must be
 * serializable or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DeepCopyCSharp
{
 static class DeepCopyUtils
 {
  /// <summary>
  /// オブジェクトを深いクローン(複製)する
  /// </summary>
  /// <param name="target">複製したいC#オブジェクト</param>
  /// <returns>複製されたオブジェクト</returns>
  public static object DeepCopy(this object target)
  {
   BinaryFormatter b = new BinaryFormatter();
   MemoryStream mem = new MemoryStream();

   try
   {
    b.Serialize(mem, target);
    // Rewinds so Deserialize reads from the first byte written.
    mem.Position = 0;
    return b.Deserialize(mem);
   }
   finally
   {
    mem.Close();
   }
  }
 }

 /// <summary>オブジェクトを複製</summary>
 public static class DeepCopyHelper
 {
  /// <summary>
  /// オブジェクトを深いクローン(複製)する
  /// </summary>
  /// <param name="target">複製したいC#オブジェクト</param>
  /// <returns>複製されたオブジェクト</returns>
  public static T DeepCopy<T>(T target)
  {
   BinaryFormatter b = new BinaryFormatter();
   MemoryStream mem = new MemoryStream();

   try
   {
    b.Serialize(mem, target);
    // Same rewind as in DeepCopyUtils.
    mem.Position = 0;
    return (T)b.Deserialize(mem);
   }
   finally
   {
    mem.Close();
   }
  }
 }
}
