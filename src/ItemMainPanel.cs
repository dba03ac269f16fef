/*
 * Shows one inventory row (icon, name, description, count) and runs the caller's action or a sale
 * for it. Init picks the name field, the icon and whether the sell button shows from the row's
 * is_material and is_awake flags. SetCallBack must be called before a tap, since OnBtnTap ends in
 * the callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemMainPanel: OHBehaviour {

	//メイン
	public	GameObject		ItemMain_Panel;
	public	Hashtable		itemData;

	//アイコン
	public	Image	iconTexture;

	// 名前
	public	Text	itemName;

	// 説明
	public	Text	description;

	//所持数?
	public	Text	possession;

	public Action<Hashtable> callback;

	public	Text	ExecButtonTxt;


	public Button sellButton;

	public void Init(Hashtable itemData){

		//表示用パネルの非表示解除
		iconTexture.gameObject.SetActive(true);
		itemName.gameObject.SetActive(true);
		description.gameObject.SetActive(true);
		possession.gameObject.SetActive(true);

		this.itemData = itemData;
		//取得
		string m_possession = this.itemData ["num"].ToString ();

		// Missing flags default to false; itemData is the caller's table, so the defaults are
		// written into it.
		if(itemData["is_material"] == null){
			itemData["is_material"] = false;
		}
		if(itemData["is_awake"] == null){
			itemData["is_awake"] = false;
		}
		//アイテムだったら、アイテムマスターから情報を格納
		if ( (bool)itemData["is_material"] == false && (bool)itemData["is_awake"] == false){
			//アイテムが10001~10018(回復)
			// 20001~(経験値)
			int item_id = (int)itemData["item_id"];
			int num_tag = 0;
			// Uses the same icon numbering as the inventory grid: 10001 to 10018 map to 0 to 17,
			// and 20001 onward continue from 18.
			if(item_id < 10000){
				num_tag = item_id - 1;
			}else if(item_id <= 10018){
				num_tag = item_id - 10001;
			}else{
				num_tag = ((item_id - 20001) + 18);
			}
			iconTexture.sprite = GetSprite(string.Format("/image/icon/item/ic04000099{0:D3}.png", num_tag));
			itemName.text = this.itemData ["item_name"].ToString ();
			this.sellButton.gameObject.SetActive(true);
		}

		if ((bool)itemData["is_material"] == true){
			int num_tag = (int)itemData["summon_material_id"] - 1;
			iconTexture.sprite = GetSprite(string.Format("/image/icon/item/ic0400009930{0:D1}.png", num_tag));
			itemName.text = this.itemData ["summon_material_name"].ToString ();
			// Summon materials hide the sell button; plain items and awakening materials show it.
			this.sellButton.gameObject.SetActive(false);
		}

		if((bool)itemData["is_awake"] == true){
			int num_tag = (int)itemData["awake_material_id"] - 1;
			iconTexture.sprite = GetSprite(string.Format("/image/icon/item/ic0400009940{0:D1}.png", num_tag));
			itemName.text = this.itemData ["awake_material_name"].ToString ();
			this.sellButton.gameObject.SetActive(true);
		}

		description.text = this.itemData ["description"].ToString ();

		possession.text = m_possession;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetCallBack(Action<Hashtable> callback){
		this.callback = callback;
	}
	public void TapSellButton()
	{
		var dbCon = gameObject.GetComponent<ChangeDataBase>();
		// Needs a ChangeDataBase on this same GameObject; the row is passed as DataType.Item
		// together with that component's ItemPage.
		dbCon.SellMainPage (this.itemData, OHDefines.DataType.Item, dbCon.ItemPage);
	}

	public void OnBtnTap()
	{
		StartCoroutine(OnBtnTapCo());
	}

	IEnumerator OnBtnTapCo()
	{
		// Input stays blocked while the tap sound is awaited and the callback runs; if the
		// callback throws, the coroutine stops before the unblocking call.
		GameManager.ShowConnecting(true, true);			//キー入力を受け付けない設定
		yield return StartCoroutine (GameManager.WaitTapSe ());
		TapExecButton ();
		GameManager.ShowConnecting(false, true);		//キー入力を受け付ける設定
	}

	public void TapExecButton(){
		callback(this.itemData);
	}

	public void SetExecBtnTxt(string txt){
		this.ExecButtonTxt.text = txt;
	}
}
