/*
 * Row type for the Enemy master CSV. Scalar fields match columns by name, and the action and skill
 * arrays are built from indexed columns such as action[0] and skill[1]. Load fills table keyed by
 * id and id_all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敵モンスターユニットマスター
/// </summary>
public class MasterEnemyData : MasterDataBase
{
	public int id;
	public string name;
	public int strength;
	public int vitality;
	public int intelligence;
	public int mind;
	public int dexterity;
	public int agility;
	public int hp;
	public int hp_avarage;
	public int sp;
	public int sp_avarage;
	public int shape;
	public int size;
	public int ai;
	/// <summary>
	/// エフェクト
	/// </summary>
	public int attck_effect;
	public int[] action;
	public int[] skill;

	public static Dictionary<int, MasterEnemyData> table;

	public static int[] id_all;
	
	public MasterEnemyData ()
	{
	}

	static new public bool Load() { return Load<MasterEnemyData> ("Enemy", ref table, ref id_all); }
}
