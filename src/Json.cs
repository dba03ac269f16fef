/*
 * Hand-written JSON encoder and decoder that works on Hashtable and List values. Encode walks a
 * table or list recursively and writes each value by its runtime type, throwing FormatException on
 * types it does not handle. Decode trims the text and consumes it front to back. Each helper takes
 * the remaining string by ref, cuts off what it read plus the following whitespace, and leaves the
 * rest for its caller. Every malformed spot goes through FormatError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

//Json本体
public class Json : MonoBehaviour {
  /// <summary>
  /// Appends each key and value with a trailing comma, then drops the last comma, so an empty table
  /// gives {}. Keys are written unescaped, and string values escape only double quotes, CR and LF.
  /// GameObject and null values are written as null.
  /// </summary>
  public static string Encode(Hashtable data) {
    string json = "{";
    foreach(string key in data.Keys) {
      json += "\"" + key + "\":";
      if(data[key] is Hashtable) {
        json += Encode((Hashtable)data[key]) + ",";
      } else if(data[key] is List<object>) {
        json += Encode((List<object>)data[key]) + ",";
      } else if(data[key] is List<Hashtable>) {
        json += Encode((List<Hashtable>)data[key]) + ",";
      } else if(data[key] is string) {
        json += "\"" + ((string)data[key]).Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\",";
      } else if(data[key] is int || data[key] is long || data[key] is float || data[key] is double) {
        // Invariant culture keeps a dot as the decimal separator, so 1.5 is written as 1.5 under
        // any locale.
        json += System.Convert.ToString(data[key], System.Globalization.CultureInfo.InvariantCulture) + ",";
      } else if(data[key] is bool) {
        json += ((bool)data[key] ? "true" : "false") + ",";
      } else if(data[key] is GameObject) {
        json += "null,";
      } else if(data[key] == null) {
        json += "null,";
      } else {
        // The key is logged before throwing so the offending entry can be found, and the exception
        // message is the value's type name.
        print("key=" + key);
        throw new System.FormatException(string.Empty + data[key].GetType());
      }
    }
    if(json.Substring(json.Length - 1).Equals(",")) {
      json = json.Substring(0, json.Length - 1);
    }
    json += "}";
    return json;
  }

  /// <summary>
  /// Same scheme for a List&lt;object&gt;. Nested tables, nested lists, strings and numbers are
  /// written, and any other element, including bool and null, throws FormatException.
  /// </summary>
  public static string Encode(List<object> data) {
    string json = "[";
    for(int i = 0; i < data.Count; i++) {
      if(data[i] is Hashtable) {
        json += Encode((Hashtable)data[i]) + ",";
      } else if(data[i] is List<object>) {
        json += Encode((List<object>)data[i]) + ",";
      } else if(data[i] is string) {
        json += "\"" + ((string)data[i]).Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\",";
      } else if(data[i] is int || data[i] is long || data[i] is float || data[i] is double) {
        json += System.Convert.ToString(data[i], System.Globalization.CultureInfo.InvariantCulture) + ",";
      } else {
        throw new System.FormatException();
      }
    }
    if(json.Substring(json.Length - 1).Equals(",")) {
      json = json.Substring(0, json.Length - 1);
    }
    json += "]";
    return json;
  }

  /// <summary>
  /// Null entries are written as null, so a list such as [null,{...}] round-trips its empty slots.
  /// </summary>
  public static string Encode(List<Hashtable> data) {
    string json = "[";
    for(int i = 0; i < data.Count; i++) {
      if(data[i] == null) {
        json += "null,";
      } else if(data[i] is Hashtable) {
        json += Encode(data[i]) + ",";
      } else {
        throw new System.FormatException();
      }
    }
    if(json.Substring(json.Length - 1).Equals(",")) {
      json = json.Substring(0, json.Length - 1);
    }
    json += "]";
    return json;
  }

  /// <summary>
  /// A top-level array is wrapped as {"List":[...]} so the result is always a Hashtable. For
  /// example, [1,2] becomes a table whose "List" key holds a List&lt;object&gt; of 1 and 2. Any
  /// text left after the closing brace is an error.
  /// </summary>
  public static Hashtable Decode(string data) {
    print(data);
    data = Skipspc(data);
    if(!data.StartsWith("{")) {
      if(!data.StartsWith("[")) FormatError(1, data);
      data = "{\"List\":" + data + "}";
    }
    Hashtable ret = DecodeHashtable(ref data);
    if(data.Length > 0) FormatError(2, data);
    return ret;
  }

  /// <summary>
  /// Expects data to start at '{' and reads key/value pairs until '}', consuming the brace and
  /// trailing whitespace before returning. If no quoted key follows, GetString returns null,
  /// nothing is stored, and the loop requires '}' or ','. This is how {} is accepted. A repeated
  /// key keeps its last value.
  /// </summary>
  private static Hashtable DecodeHashtable(ref string data) {
    Hashtable ret = new Hashtable();
    string key = string.Empty;
    object val = null;

    data = Skipspc(data.Substring(1));
    while(true) {
      // Keyの取得
      key = GetString(ref data);
      if(key != null) {
        if(!data.StartsWith(":")) FormatError(3, data);
        data = Skipspc(data.Substring(1));
        // Valの取得
        if(data.StartsWith("{")) val = DecodeHashtable(ref data);
        else if(data.StartsWith("[")) val = DecodeList(ref data);
        else if(data.StartsWith("\"") || data.StartsWith("'")) {
          val = GetString(ref data);
        } else {
          val = GetNumber(ref data);
        }
        ret[key] = val;
      }
      if(data.StartsWith("}")) {
        data = Skipspc(data.Substring(1));
        return ret;
      }
      if(!data.StartsWith(",")) FormatError(4, data);
      data = Skipspc(data.Substring(1));
    }
  }

  /// <summary>
  /// Same loop as DecodeHashtable, but between '[' and ']'. An empty [] returns at once.
  /// </summary>
  private static List<object> DecodeList(ref string data) {
    List<object> ret = new List<object>();

    data = Skipspc(data.Substring(1));
    if(data.StartsWith("]")) {
      data = Skipspc(data.Substring(1));
      return ret;
    }
    while(true) {
      // Valの取得
      if(data.StartsWith("{")) {
        ret.Add(DecodeHashtable(ref data));
      } else if(data.StartsWith("[")) {
        ret.Add(DecodeList(ref data));
      } else if(data.StartsWith("\"") || data.StartsWith("'")) {
        ret.Add(GetString(ref data));
      } else {
        ret.Add(GetNumber(ref data));
      }
      if(data.StartsWith("]")) {
        data = Skipspc(data.Substring(1));
        return ret;
      }
      if(!data.StartsWith(",")) FormatError(5, data);
      data = Skipspc(data.Substring(1));
    }
  }

  private static string Skipspc(string data) {
    data = data.TrimStart(new char[] { ' ', '\t', '\r', '\n' });
    return data;
  }

  /// <summary>
  /// Accepts single or double quotes, and returns null without consuming anything if data does not
  /// start with one. For each candidate closing quote it counts the backslashes just before it, and
  /// an odd count means the quote is escaped, so the search continues. For example, in "a\"b" the
  /// quote after one backslash is skipped and the final quote ends the string. The inner text is
  /// unescaped with Regex.Unescape.
  /// </summary>
  private static string GetString(ref string data) {
    char ch = data[0];
    if(ch != '\'' && ch != '\"') return null;

    // 終了文字の検索
    int i = 0;
    int n;
    do {
      i = data.IndexOf(ch, i + 1);
      if(i == -1) FormatError(6, data);
      // エスケープ文字で終了していないかを確認する処理
      for(n = i - 1; n > 0 && data.Substring(n, 1) == "\\"; n--) { }
    } while((i - n & 0x1) == 0);

    string ret = Regex.Unescape(data.Substring(1, i - 1));
    data = Skipspc(data.Substring(i + 1));
    return ret;
  }

  /// <summary>
  /// Checks for the true, false and null literals first. Otherwise it scans an optional minus sign,
  /// digits, at most one decimal point and suffix letters up to the first other character. A number
  /// containing a point is parsed as float. Otherwise it is parsed as int, falling back to long
  /// when int overflows, so 3000000000 becomes a long.
  /// </summary>
  private static object GetNumber(ref string data) {
    bool f = false;
    bool d = false;
    bool dp = false;

    // TRUE
    if(data.Length > 4 && data.Substring(0, 4).Equals("true")) {
      data = Skipspc(data.Substring(4));
      return true;
    }
    // FALSE
    if(data.Length > 5 && data.Substring(0, 5).Equals("false")) {
      data = Skipspc(data.Substring(5));
      return false;
    }
    // NULL
    if(data.Length > 4 && data.Substring(0, 4).Equals("null")) {
      data = Skipspc(data.Substring(4));
      return null;
    }

    int p = 0;
    if(data[p] == '-') p++;
    while(true) {
      char ch = data[p];
      if(ch == '.') {
        if(dp) FormatError(7, data);
        dp = true;
      } else if(ch == 'f' || ch == 'F') {
        if(f || d) FormatError(8, data);
        f = true;
      } else if(ch == 'd' || ch == 'D') {
        if(f || d) FormatError(9, data);
        f = true;
      } else if(ch < '0' || ch > '9') break;
      p++;
    }
    string num = data.Substring(0, p);
    data = Skipspc(data.Substring(p));
    if(f || dp) return float.Parse(num, System.Globalization.CultureInfo.InvariantCulture);
    if(d) return double.Parse(num, System.Globalization.CultureInfo.InvariantCulture);
    try {
      return int.Parse(num);
    } catch(System.OverflowException) {
      try {
        return long.Parse(num);
      } catch(System.Exception e) {
        print(e + ":\"" + num + "\"");
        throw e;
      }
    } catch(System.Exception e) {
      print(e + ":\"" + num + "\":" + data);
      throw e;
    }
  }

  /// <summary>
  /// Always throws, so a failed check never continues. The message is the code number followed by
  /// at most 100 characters of the remaining input.
  /// </summary>
  static string FormatError(int code, string str) {
    int len = str.Length;
    if(len > 100) len = 100;
    throw new System.FormatException(code + str.Substring(0, len));
  }
}
