/*
 * Lists the player's saviors whose prisoner flag is 1. Each entry is marked as in a deck or not,
 * and always as not a material. The list is sorted by level, then class, then unit_id, all
 * descending. Init stores the header and callbacks, loads the PrisonerListBtn prefab and calls
 * SetButton. OnCreateList ignores its where and order arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ListPanelDbPrisonerSelect : ListPanelDbSaviorSelect
{
	
	

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// リストを初期化します
	/// </summary>
	/// <param name="header">ヘッダー</param>
	/// <param name="onret">戻るボタン押下時</param>
	public override void Init(GameObject header, System.Action onret, System.Action<Hashtable> onclick = null)
	{
		this.header = header;
		this.onret = onret;
		this.onclick = onclick;

		tbtn = (GameObject)Resources.Load("Prefabs/PrisonerListBtn", typeof(GameObject));
		this.SetButton();
	}

	/// <summary>
	/// リストを作成します
	/// </summary>
	/// <param name="where">WHERE条件</param>
	/// <param name="order">ORDER条件</param>
	/// <returns>監獄にいるサーヴァントの情報</returns>
	protected override List<Hashtable> OnCreateList(string where, string order)
	{
		List<Hashtable> listData = new List<Hashtable>();

		// 所持しているサーヴァント
		List<Hashtable> saviors = GameManager.GetSql("get_savior", null, "order by user_savior_id");

		// 編成の情報を取得
		List<Hashtable> deckData = GameManager.GetSql("get_deck", null, "order by disp_order");

		foreach (Hashtable savior in saviors )
		{
			// サーヴァントマスタからサーヴァントテンプレートを取得
			Hashtable baseSavior = GameManager.GetSql("savior_mst", "savior_id = " + Convert.ToInt64(savior["savior_id"]), null, 0, 1)[0];

			// A savior counts as in a deck when any deck row has the same user_savior_id, compared
			// as Int64.
			if (deckData.Where(data => Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(savior["user_savior_id"])).Any())
			{
				savior["in_deck"] = true;
			}
			else
			{
				savior["in_deck"] = false;
			}

			// Only rows whose prisoner value is exactly 1 go into the list; all other owned
			// saviors are dropped.
			if ((int)savior["prisoner"] == 1)
			{
				savior["is_material"] = false;
				listData.Add(savior);
			}
		}

		// For example, levels 10 and 5 put the level-10 savior first, and equal levels are ordered
		// by class, then unit_id.
		listData = listData.OrderByDescending((Hashtable data) => (int)data["level"]).ThenByDescending((Hashtable data) => (int)data["class"]).ThenByDescending((Hashtable data) => (int)data["unit_id"]).ToList();

		return listData;
	}
}
