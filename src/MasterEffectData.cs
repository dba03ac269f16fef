/*
 * Row type for the Effect master CSV, pairing each id with a prefab name in file. Load fills the
 * static table and id_all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エフェクトデータ
/// </summary>
public class MasterEffectData : MasterDataBase
{
	public int id;
	/// <summary>
	/// プレハブ名
	/// </summary>
	public string file;

	public static Dictionary<int, MasterEffectData> table;

	public static int[] id_all;
	
	public MasterEffectData ()
	{
	}

	static new public bool Load() { return Load<MasterEffectData> ("Effect", ref table, ref id_all); }
}
