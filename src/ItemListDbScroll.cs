/*
 * Builds the inventory grid from the local database. For the current page type it reads each
 * master table, keeps only rows the player owns at least one of, and hands the list to
 * InfiniteScrollGrid with itself as the setup. The grid then calls OnUpdateItem for each pooled
 * view, and a tap comes back through OnBtnTap to onclick with that row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class ItemListDbScroll : SaviorListScroll 
{

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void Init(Action<Hashtable> onclick = null)
	{
		// Page type 0 shows all three kinds; 1 shows only items, 3 only summon materials and 2
		// only awakening materials.
		int inventoryType = ChangeDataBase.inventoryListPageType;
		this.onclick = onclick;

		List<Hashtable> data = new List<Hashtable>();

		//アイテムタブならアイテムの配列に格納
		if(inventoryType == 0 || inventoryType == 1){
			List<Hashtable> list01 = GameManager.GetSql("item_mst", "ref = 0", "order by item_id");

			foreach(Hashtable item in list01)
			{
				Debug.Log("<color=red>" + Json.Encode(item) + "</color>");
				// Runs one owned-count query per master row; the id is cast to int, so it must be
				// stored as one.
				List<Hashtable> get_item = GameManager.GetSql("get_item", "ref = 0 and item_id = " + ((int)item["item_id"]).ToString(), null);

				// Both flags are set on every row so OnUpdateItem and the detail panel can tell
				// the three kinds apart without knowing the source table.
				item["is_material"] = false;	//素材
				item["is_awake"] = false; 		//覚醒

				//自分が持っているアイテムなら格納
				if(get_item.Count > 0){
					Debug.Log("<color=blue>" + Json.Encode(get_item[0]) + "</color>");
					Hashtable getItem = get_item[0];
					// A stored count of zero is treated like no record, and the row is skipped.
					if ((int)getItem["num"] == 0) {
						continue;
					}
					item["num"] = getItem["num"];
					Hashtable train = (Hashtable)item.Clone();

					data.Add(train);
				}else{
					//不明な初期は所持していない値として捉える?
				}
			}
		}

		if(inventoryType == 0 || inventoryType == 3){
			//Material
			List<Hashtable> list02 = GameManager.GetSql("summon_material_mst", "ref = 0", "order by summon_material_id");

			foreach(Hashtable item in list02)
			{
				Debug.Log("<color=red>" + Json.Encode(item) + "</color>");
				List<Hashtable> get_item = GameManager.GetSql("get_summon_material", "ref = 0 and summon_material_id = " + ((int)item["summon_material_id"]).ToString(), null);

				item["is_material"] = true;	//素材
				item["is_awake"] = false;

				if(get_item.Count > 0){
					Debug.Log("<color=blue>" + Json.Encode(get_item[0]) + "</color>");
					Hashtable getItem = get_item[0];
					if ((int)getItem["num"] == 0) {
						continue;
					}
					item["num"] = getItem["num"];
					Hashtable train = (Hashtable)item.Clone();

					data.Add(train);

				}else{
					//不明な初期は所持していない値として捉える?
				}
			}
		}

		//覚醒素材
		if(inventoryType == 0 || inventoryType == 2){
			List<Hashtable> list03 = GameManager.GetSql("awake_material_mst", "ref = 0", "order by awake_material_id");

			foreach(Hashtable item in list03)
			{	
				Debug.Log("<color=red>" + Json.Encode(item) + "</color>");
				List<Hashtable> get_item = GameManager.GetSql("get_awake_material", "ref = 0 and awake_material_id = " + ((int)item["awake_material_id"]).ToString(), null);

				item["is_material"] = false;
				item["is_awake"] = true;

				if(get_item.Count > 0){
					Debug.Log("<color=blue>" + Json.Encode(get_item[0]) + "</color>");
					Hashtable getItem = get_item[0];
					if ((int)getItem["num"] == 0) {
						continue;
					}
					item["num"] = getItem["num"];
					Hashtable train = (Hashtable)item.Clone();

					data.Add(train);
				}else{
					//不明な初期は所持していない値として捉える?
				}
			}
		}
		list = data;
		max = data.Count;


		//グリッド表示.なのでスーパまたぐ
		GetComponent<InfiniteScrollGrid>().Init(onclick, this);




	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{

		// A pool larger than the data, or scrolling past either end, yields indices outside the
		// list; those views are hidden rather than filled.
		if (itemCount < 0 || itemCount >= max)
		{
			obj.SetActive(false);
		}
		else
		{
			obj.SetActive(true);


			var icon = obj.GetComponent<InfiniteBtnIconItemSelect>();

			var Layer = icon.LayerFrame.GetComponent<Image>();
			icon.LayerFrame.SetActive(true);
			var so_numText = obj.transform.FindChild("NumText").GetComponent<Text> ();
			so_numText.gameObject.SetActive(true);

			//item_mstだったら
			if ( (bool)list[itemCount]["is_material"] == false && (bool)list[itemCount]["is_awake"] == false){
				//アイテムが10001~10018(回復)
				// 20001~(経験値)
				int item_id = (int)list[itemCount]["item_id"];
				int num_tag = 0;
				// Maps ids to a running icon number: ids below 10000 give id-1, 10001 to 10018
				// give 0 to 17, and 20001 onward continue from 18, so 20005 gives 22, printed as
				// three digits.
				if(item_id < 10000){
					num_tag = item_id - 1;
				}else if(item_id <= 10018){
					num_tag = item_id - 10001;
				}else{
					num_tag = ((item_id - 20001) + 18);
				}
				Layer.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/item/ic04000099{0:D3}.png", num_tag));
			}

			//summon_material_mstだったら
			if ((bool)list[itemCount]["is_material"] == true){
				// Summon and awakening material icons use id-1 as a single digit, so id 3 gives 2.
				int num_tag = (int)list[itemCount]["summon_material_id"] - 1;
				Layer.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/item/ic0400009930{0:D1}.png", num_tag));
			}
			//awake_material_mstだったら
			if ((bool)list[itemCount]["is_awake"] == true){
				int num_tag = (int)list[itemCount]["awake_material_id"] - 1;
				Layer.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/item/ic0400009940{0:D1}.png", num_tag));
			}
			so_numText.text = list[itemCount]["num"].ToString();

			// Records the view now showing this row, so the row can reach it after recycling.
			list [itemCount] ["GameObject"] = obj;
			icon.Init(this, itemCount);
			obj.name = "ItemListBtn" + (itemCount + 1);
		}
	}

	public override void OnBtnTap(int id)
	{
		// onclick defaults to null in Init and is called without a check, so taps need a callback
		// passed to Init.
		onclick(list[id]);
	}

	public override void OnBtnLong(int id)
	{
		// 長押し判定
	}
}
