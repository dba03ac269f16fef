/*
 * Row type for the EnemyParty master CSV. The unit array is filled from indexed unit[n] columns,
 * and Load fills the static table and id_all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敵パーティーマスター
/// </summary>
public class MasterEnemyPartyData : MasterDataBase
{
    public int id;
	public int background;
	public int bgm;
	public int leader;
	public int[] unit;

	public static Dictionary<int, MasterEnemyPartyData> table;

	public static int[] id_all;
	
	public MasterEnemyPartyData ()
	{
	}

	static new public bool Load() { return Load<MasterEnemyPartyData> ("EnemyParty", ref table, ref id_all); }
}

/* EOF */
