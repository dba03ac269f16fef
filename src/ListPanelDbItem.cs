/*
 * Builds an owned-items list from three master tables in turn: items, summon materials and awake
 * materials, each ordered by its id. A master row is listed only when the matching owned query
 * returns a row with a non-zero num. It is then listed as a copy that carries that num plus the
 * is_material and is_awake flags. OnCreateButton reads those flags to choose which id and which
 * icon path pattern draw the frame. Init stores the callbacks, loads the ListBtnItemIcon template
 * and builds the list at once; a tap hands the whole row to onclick and a long tap does nothing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ListPanelDbItem : ListPanelIcon
{
	void Start ()
	{
		HideList(); // 真っ先に非表示にする
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// 一覧初期化
	/// </summary>
	/// <param name="onret">戻るボタンが押されたら呼ばれる</param>
	/// <param name="onclick">項目をタップしたら呼ばれる</param>
	/// <param name="mode">動作モード</param>
	/// <param name="onlist">アイテム個数を一覧から取得する</param>
	public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null)
	{
		this.header = header;
		this.onret = onret;
		this.onclick = onclick;
		this.mode = mode;
		this.onlist = onlist;
		tbtn = (GameObject)Resources.Load("Prefabs/ListBtnItemIcon", typeof(GameObject));

		SetButton (null, null);
	}

	protected override List<Hashtable> OnCreateList(string where, string order)
	{
		List<Hashtable> dataList = null;

		
		dataList = new List<Hashtable> ();
		var allItem = GameManager.GetSql ("item_mst", "ref = 0", "order by item_id");


		foreach (Hashtable getItem in allItem) {
			Debug.Log ("<color=red>" + Json.Encode (getItem) + "</color>");
			List<Hashtable> getMyItemList = GameManager.GetSql ("get_item", "ref = 0 and item_id = " + getItem ["item_id"].ToString ());
			// Plain items carry both flags as false; the summon and awake loops below each set
			// exactly one of them to true.
			getItem ["is_material"] = false;
			getItem ["is_awake"] = false;
			// An item with no owned row is left out, just as one whose num is 0.
			if (getMyItemList.Count > 0) {
				Debug.Log ("<color=blue>" + Json.Encode (getMyItemList [0]) + "</color>");
				
				var getMyItem = getMyItemList [0];
				

				//所持数が0の場合は表示しない
				if ((int)getMyItem ["num"] == 0) {
					continue;
				}
				getItem ["num"] = getMyItem ["num"];
				// The clone is a shallow copy of the master row, with num already set.
				Hashtable OneMyItem = (Hashtable)getItem.Clone ();

				dataList.Add (OneMyItem);

			}
		}





		// サモンアイテムをスプライトのため追加
		var allSummonMaterial = GameManager.GetSql ("summon_material_mst", "ref = 0", "order by summon_material_id");
		
		
		foreach (Hashtable getItem in allSummonMaterial) {
			Debug.Log ("<color=red>" + Json.Encode (getItem) + "</color>");
			List<Hashtable> getMyItemList = GameManager.GetSql ("get_summon_material", "ref = 0 and summon_material_id = " + getItem ["summon_material_id"].ToString ());
			getItem ["is_material"] = true;
			getItem ["is_awake"] = false;
			if (getMyItemList.Count > 0) {
				Debug.Log ("<color=blue>" + Json.Encode (getMyItemList [0]) + "</color>");
				
				var getMyItem = getMyItemList[0];
				
				
				//所持数が0の場合は表示しない
				if ((int)getMyItem ["num"] == 0) {
					continue;
				}

				getItem ["num"] = getMyItem ["num"];
                
				Hashtable OneMyItem = (Hashtable)getItem.Clone ();

				dataList.Add (OneMyItem);
				
			}
		}


		// 覚醒素材を表示するため追加
		var allAwakeMaterial = GameManager.GetSql ("awake_material_mst", "ref = 0", "order by awake_material_id");
		
		
		foreach (Hashtable getItem in allAwakeMaterial) {
			Debug.Log ("<color=red>" + Json.Encode (getItem) + "</color>");
			List<Hashtable> getMyItemList = GameManager.GetSql ("get_awake_material", "ref = 0 and awake_material_id = " + getItem ["awake_material_id"].ToString ());
			getItem ["is_material"] = false;
			getItem ["is_awake"] = true;
			if (getMyItemList.Count > 0) {
				Debug.Log ("<color=blue>" + Json.Encode (getMyItemList [0]) + "</color>");
				
				var getMyItem = getMyItemList [0];
				
				
				//所持数が0の場合は表示しない
				if ((int)getMyItem ["num"] == 0) {
					continue;
				}
				
				getItem ["num"] = getMyItem ["num"];
				Hashtable OneMyItem = (Hashtable)getItem.Clone ();
				
				
				dataList.Add (OneMyItem);
			}
		}
		
		// The order is all items, then summon materials, then awake materials; a button's index is
		// its position in this list.
		return dataList;
	}
	
	protected override void OnCreateButton(int i, GameObject btn)
	{



		var btnData  = btn.GetComponent <ListBtnIconItem>();
		var frame = btnData.LayerFrame.GetComponent<Image> ();
		btnData.LayerFrame.SetActive (true);

		
		var txt = btn.transform.FindChild("NumText").GetComponent<Text>();
		txt.gameObject.SetActive (true);


		if (
			(bool)list[i]["is_material"] == false
			&&
			(bool)list[i]["is_awake"] == false  
			
			) {

			#region アイテム画像
			//-----------------------

			int tmp_id = (int)list [i] ["item_id"];
			int tmp_idx = 0;

			// The icon index depends on the id range: below 10000 it is id - 1 (5 gives 4); up to
			// 10018 it is id - 10001 (10005 gives 4); above that it is id - 20001 + 18 (20003
			// gives 20). The result is then padded to three digits.
			if (tmp_id < 10000) {		//回復アイテムは1000X
				tmp_idx = tmp_id - 1;
			} else if (tmp_id <= 10000 + 18) {
				tmp_idx = tmp_id - 10001;
			} else {
				tmp_idx = tmp_id - 20001 + 18;
			}

			frame.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/item/ic04000099{0:D3}.png", tmp_idx));	
			//-----------------------



			#endregion

		}
		if ((bool)list[i]["is_material"] == true) {
			//-----------------------

			int tmp_idx = (int)list [i]["summon_material_id"] - 1;

			// Summon material ids map to id - 1, written with at least one digit; for example, id
			// 3 gives 2.
			frame.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/item/ic0400009930{0:D1}.png", tmp_idx));	
			//-----------------------
		}
		if ((bool)list[i]["is_awake"] == true) {
			//-----------------------
			
			int tmp_idx = (int)list [i]["awake_material_id"] - 1;
			// Awake materials use the same id - 1 rule with their own path pattern.
			frame.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/item/ic0400009940{0:D1}.png", tmp_idx));	
			//-----------------------
		}
		txt.text = list[i]["num"].ToString();

		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position.
		btn.transform.SetParent (layout , false);
		btn.transform.localScale = Vector3.one;


		
		
		//ボタンに情報追加
		ListBtnIconItem itemBtn  = btn.GetComponent <ListBtnIconItem>();
		itemBtn.Init (this, i);
		
		//名前
		btn.name = "SaviorListBtn" + (i+1).ToString();
	}

	/// <summary>
	/// 項目がタップされたら呼ばれる
	/// </summary>
	/// <param name="id">タップされた項目の id (要素番号)</param>
	public override void OnBtnTap(int id)
	{
		// The row passed on includes num and the two type flags.
		onclick (this.list[id]);
	}


	/// <summary>
	/// 項目が長押しされたら呼ばれる
	/// </summary>
	/// <param name="id">ロングタップされた項目の id (要素番号)</param>
	public override void OnBtnLong(int id)
	{
	}
}
