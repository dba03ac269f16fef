/*
 * Converts JSON text into nested Hashtables using LitJson. Decode parses with JsonMapper.ToObject
 * and hands the root to ToHashtable, which copies each key into a Hashtable as a plain .NET value
 * chosen by its JSON type. Nested objects become nested Hashtables. Array elements are kept as
 * enumerated from the JsonData, without the conversion applied to objects.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JsonToHashtable : MonoBehaviour {
	/// <summary>
	/// JsonDataをHashtableに変換する処理
	/// </summary>
	/// <param name="self"></param>
	/// <returns></returns>
	public static Hashtable ToHashtable(JsonData self) {
		ICollection keys = ((IDictionary)self).Keys;																// jsonデータのキー一覧を取得
		Hashtable hashTable = new Hashtable();																		// Hashtableを初期化
		foreach(string key in keys) {																				// 全キーでループ
			if(self[key] == null) {																					// 該当キーに値が無い場合
				hashTable[key] = null;																				// null 値を代入
			} else if(self[key].IsObject == true) {																	// 該当キーの型がObjectだった場合
				hashTable[key] = ToHashtable(self[key]);															// キー=>値を再帰関数に投げる
			} else if(self[key].IsBoolean == true) {																// 該当キーの型がBooleanだった場合
				hashTable[key] = (bool)self[key];																	// 値を代入
			} else if(self[key].IsDouble == true) {																	// 該当キーの型がDoubleだった場合
				hashTable[key] = (double)self[key];																	// 値を代入
			} else if(self[key].IsInt == true) {																	// 該当キーの型がIntだった場合
				hashTable[key] = (int)self[key];																	// 値を代入
			} else if(self[key].IsLong == true) {																	// 該当キーの型がLongだった場合
				hashTable[key] = (long)self[key];																	// 値を代入
			} else if(self[key].IsString == true) {																	// 該当キーの型がStringだった場合
				hashTable[key] = self[key].ToString();																// 値を代入
			} else if(self[key].IsArray == true) {																	// 該当キーの型がAryだった場合
				hashTable[key] = self[key].Cast<object>().ToList();													// 値を代入
			} else {																								// どれにも当てはまらなかった場合
				hashTable[key] = self[key];																			// 値を代入
			}
		}
		return hashTable;
	}

	/// <summary>
	/// Jsonを解析してデータテーブルで返す処理
	/// </summary>
	/// <param name="resstr">Json文字列</param>
	/// <returns>Hashtable</returns>
	public static Hashtable Decode(string resstr) {
		JsonData jsonData = JsonMapper.ToObject(resstr);														// JsonMapperを使って<配列名,値>でJsonデータを取得
		Hashtable hashTable = ToHashtable(jsonData);															// jsonデータを操作する関数に引き渡す
		return hashTable;
	}
}
