// Stand-in for the engine's Android bridge (AndroidJavaObject, AndroidJavaClass). This machine is not an Android
// device and there is no Java side: an answer that is an object is a handle to nothing (so a chain of calls goes on),
// any other answer is empty (null, 0): no android_id, no IMEI, no SIM serial.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T Call<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public T GetStatic<T>(string fieldName) { return Nothing<T>(); }

		static T Nothing<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
