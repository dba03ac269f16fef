/*
 * Shows one accessory in a selection popup and reports the choice: Init fills the icon, name and
 * description and stores buttonId with the callback; EquipButton passes buttonId to that callback
 * and destroys the popup, while BackButton only destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class EquipmentSelectPanel : OHBehaviour {

	public UnityEngine.UI.Image iconTexture;
	public UnityEngine.UI.Text equipName;
	public UnityEngine.UI.Text description;
	private Action<int> onClick;
	private int buttonId;

	public void Init(Hashtable equipmentData, int buttonId, Action<int> onClick){//アクセサリーの場合は本来一つしか送る必要ない
		this.onClick = onClick;
		this.buttonId = buttonId;
		this.iconTexture.gameObject.SetActive (true);
		this.equipName.gameObject.SetActive (true);
		this.description.gameObject.SetActive (true);

		int accID = (int)equipmentData["accessory_id"];
		int imgID;
		// Ids above 10010 wrap every 30 onto 0 to 29, e.g. 10041 gives 0 and 10052 gives 11; lower
		// ids map to id minus 1, so 5 gives 4.
		if (accID > 10010) {
			imgID = (accID - 10011) % 30; //10011から30ずつ足していきながら0～29まで固定の処理
		} else {
			imgID = accID - 1;
		}

		this.iconTexture.sprite = GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", imgID)); //数字をD3の形、つまり3桁の数字としてファイル名に使う


		Hashtable accessoryMaster =(Hashtable) equipmentData["accessory_mst"];
		equipName.text = accessoryMaster["accessory_name"].ToString (); //デバイスマスターによると2-220ここに書かれているaccessory_master
		description.text = accessoryMaster["description"].ToString ();//マスターアクセ表示の説明文の部分
		//デバイスマスターによると 2-207 装備ボタン名前表示--ここに書かれているaccessory_master

	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	//付けるボタンを押したとき
	public void EquipButton(){
		GameManager.playSe("se00", "1");
		this.onClick(this.buttonId);//リストコモンコールバック
		Destroy(this.gameObject);
	}

	//戻るボタンを押したとき
	public void BackButton(){
		GameManager.playSe("se00", "1");
		Destroy (this.gameObject);
	}

}
