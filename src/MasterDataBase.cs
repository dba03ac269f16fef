/*
 * Loads master data from CSV text assets under Resources/Master. LoadCSV turns the file into one
 * dictionary per row, typed by a header row and keyed by the id column. Load<T> creates a T per
 * row and calls Initialize, which copies values into the T's fields by reflection, matching column
 * names to field names. Array fields are built from indexed columns such as name[0], name[1].
 * Subclasses call Load<T> with their file name and their own static table and id array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class MasterDataBase
{
	public MasterDataBase ()
	{
	}

	protected static bool Load<T>(string tName, ref Dictionary<int, T> rTable, ref int[] rId) where T:MasterDataBase, new()
	{
		// A null result means the asset was missing or had no data rows. The caller's table is
		// then left untouched.
		Dictionary<int, Dictionary<string, object>> l = MasterDataBase.LoadCSV ("Master/" + tName);
		
		if (l == null) {
			return false;
		}
		
		rTable = new Dictionary<int, T> ();
		
		int i;
		
		int tCount = l.Count;
		
		int[] tKeyList = new int[tCount];
		
		l.Keys.CopyTo (tKeyList, 0);
		
		for (i = 0; i < tCount; i++) {
			
			// The keys come from a dictionary, so they are already unique, and each id gets
			// exactly one instance.
			if (rTable.ContainsKey (tKeyList [i]) == false) {
				
				T t = new T ();
				
				t.Initialize (l [tKeyList [i]]);
				
				rTable.Add (tKeyList [i], t);
			}
		}
		
		// id_all holds the ids in the dictionary's enumeration order, which is not guaranteed to
		// be sorted.
		rId = tKeyList;
		
		return true;
	}

	protected static Dictionary<int, Dictionary<string, object>> LoadCSV(string tPath) 
	{
		TextAsset tCSV = Resources.Load<TextAsset> (tPath);
		if (tCSV == null || tCSV.text == null) {
			Debug.LogError ("マスターデータを読めない:" + tPath);
			return null;
		}
		CSVObject tObj = new CSVObject (tCSV.text);
		// Row 0 holds column names, row 1 holds type names, and data starts at row 2. A file with
		// only those two rows, or fewer, yields null.
		if (tObj.Length <= 2) {
			return null;
		}
		
		int i, j, l = tObj.Length;
		int k;
		
		string tKey, tType;
		int tId;
		
		Dictionary<string, object> tDic;

		Dictionary<int, Dictionary<string, object>> rTable = new Dictionary<int, Dictionary<string, object>> ();
		
		// The column count is taken from the name row, and every data row is read across that many
		// columns.
		k = tObj.GetCount (0);
		
		for (i = 2; i < l; i++) {
			tDic = new Dictionary<string, object> ();
			
			for (j = 0; j < k; j++) {
				
				tKey = tObj.GetString (0, j);
				tType = tObj.GetString (1, j);
				
				// Only "bool", "int", "float" and "double" are parsed. Any other type name,
				// including an empty one, stores the cell as a string.
				if (tType == "bool") {
					tDic.Add (tKey, tObj.GetBoolean (i, j));
				} else if (tType == "int") {
					tDic.Add (tKey, tObj.GetInt (i, j));
				} else if (tType == "float") {
					tDic.Add (tKey, tObj.GetFloat (i, j));
				} else if (tType == "double") {
					tDic.Add (tKey, tObj.GetDouble (i, j));
				} else {
					tDic.Add (tKey, tObj.GetString (i, j));
				}
			}
			// The id column must be typed "int", because the boxed value is unboxed straight to
			// int. A repeated id keeps only its first row.
			tId = (int)tDic ["id"];
			if (rTable.ContainsKey (tId) == false) {
				rTable.Add (tId, tDic);
			}
		}

		return rTable;
	}

	protected bool Initialize(Dictionary<string, object> o)
	{
		if (o == null) {
			return false;
		}
		
		{
			
			object tInstance = this;
			
			Type tType = this.GetType ();
			
			// DeclaredOnly limits the scan to fields declared on the concrete subclass itself, not
			// inherited ones.
			const BindingFlags tFlag = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.FlattenHierarchy;
			
			MemberInfo[] tMember = tType.GetMembers (tFlag);
			
			foreach (MemberInfo tInfo2 in tMember) {
				
				if (tInfo2.MemberType == MemberTypes.Field) {
					
					Type tDataType =tType.GetField(tInfo2.Name).FieldType;
					
					// A scalar field is set only when a column of the same name exists. Fields of
					// other types are ignored.
					if(tDataType.IsArray == false){
						
						if(o.ContainsKey(tInfo2.Name) == true){
							
							if (tDataType == typeof(bool)) {
								
								tType.GetField (tInfo2.Name).SetValue (tInstance, (bool)o [tInfo2.Name]);
								
							} else if (tDataType == typeof(int)) {
								
								// Unboxing needs the stored type to match exactly, so an int field
								// backed by a column typed "float" throws InvalidCastException.
								tType.GetField (tInfo2.Name).SetValue (tInstance, (int)o [tInfo2.Name]);
								
							} else if (tDataType == typeof(float)) {
								
								tType.GetField (tInfo2.Name).SetValue (tInstance, (float)o [tInfo2.Name]);
								
							} else if (tDataType == typeof(double)) {
								
								tType.GetField (tInfo2.Name).SetValue (tInstance, (double)o [tInfo2.Name]);
								
							} else if (tDataType == typeof(string)) {
								
								tType.GetField (tInfo2.Name).SetValue (tInstance, (string)o [tInfo2.Name]);
								
							}
						}
						
					}else{
						
						int i, j;
						int l = o.Count;
						string[] n = new string[l];
						o.Keys.CopyTo (n, 0);
						List<string> s = new List<string>();
						for (i = 0; i < l; i++) {
							// Any column whose name contains the field name as a substring is
							// collected as a candidate element.
							if (n [i].IndexOf(tInfo2.Name) >= 0) {
								s.Add (n [i]);
							}
						}
						if (s.Count > 0) {
							l = s.Count;
							int index, kal, pih, ind;
							string name;
							int[] det = new int[l];
							for (i = 0; i < l; i++) {
								det [i] = -1;
							}
							ind = 0;
							for (i = 0; i < l; i++) {
								name = s[i].Replace (" ", string.Empty);
								kal = name.IndexOf ("[");
								pih = name.IndexOf ("]");
								if (kal >= 0 && pih >= 0) {
									name = name.Substring (kal + 1, pih - kal - 1);
									if(name.Length > 0) {
										index = int.Parse (name);
										det [i] = index;
										if (index > ind) {
											ind = index;
										}
									}
								}
							}
							Type tPropertyType = tDataType.GetElementType ();
							// The array length is the highest index plus one. Columns skill[0] and
							// skill[2] give a length-3 array with slot 1 left at its default.
							// Candidates without a bracketed index are skipped.
							l = ind + 1;
							Array tArray = Array.CreateInstance (tPropertyType, l);
							
							for (i = 0; i < s.Count; i++) {
								if (det [i] >= 0) {
										if (tPropertyType == typeof(bool)) {
										
											tArray.SetValue ((bool)o [s [i]], det [i]);
									
										} else if (tPropertyType == typeof(int)) {
										
											tArray.SetValue ((int)o [s [i]], det [i]);
									
										} else if (tPropertyType == typeof(float)) {
										
											tArray.SetValue ((float)o [s [i]], det [i]);
									
										} else if (tPropertyType == typeof(double)) {
										
											tArray.SetValue ((double)o [s [i]], det [i]);
									
										} else if (tPropertyType == typeof(string)) {
										
											tArray.SetValue ((string)o [s [i]], det [i]);
								
										}
								}
							}
							tType.GetField (tInfo2.Name).SetValue (tInstance, tArray);
						}
					}
				}
			}
		}
		return true;
	}
}
