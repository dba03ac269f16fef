/*
 * Row type for the BattleEffect master CSV. Each row's columns fill the matching fields by name,
 * and Load fills the static table keyed by id and the id_all list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バトルエフェクトの種類
/// </summary>
public class MasterBattleEffectData : MasterDataBase
{
	/// <summary>
	/// 外部参照用ID
	/// </summary>
	public int id;
	public int anime_type;
	public int anime_number;
	public int sound_type;
	public int sound_number;
	public float wait;

	public static Dictionary<int, MasterBattleEffectData> table;

	public static int[] id_all;

	public MasterBattleEffectData ()
	{
	}


	static new public bool Load() { return Load<MasterBattleEffectData> ("BattleEffect", ref table, ref id_all); }
}
