/*
 * Row type for the Item master CSV. The data array is built from indexed data[n] columns typed
 * float, and Load fills table keyed by id and id_all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイテムマスター
/// </summary>
public class MasterItemData : MasterDataBase
{
	public int id;
	public string name;
	public int icon;
	public int side;
	public int target_type;
	public int anime;
	public int process;
	public float[] data;
	public string description;

	public static Dictionary<int, MasterItemData> table;

	public static int[] id_all;
	
	public MasterItemData ()
	{
	}

	static new public bool Load() { return Load<MasterItemData> ("Item", ref table, ref id_all); }
}

/* EOF */
