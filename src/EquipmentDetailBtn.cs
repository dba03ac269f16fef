/*
 * Shows one equipment slot of a character, either as an empty slot or with an accessory's icon,
 * name and description. Init switches between these two layouts, keeps a clone of the equipment
 * table and the character table, and then asks the Canvas's EquipmentSaviorPanel to refresh that
 * character's status. Start saves the icon's original sprite so an empty slot can show it again.
 * OnClick passes this slot to ChangeSavior, which opens the list for picking equipment.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EquipmentDetailBtn : OHBehaviour {

	/* 装備画像 */
	public GameObject AccessoriesImg;
	
	/* 装備名枠 */
	public GameObject AccessoriesName;
	
	/* 装備名バー */
	public GameObject BarImg;
	
	/* 装備詳細テキスト */
	public GameObject AccessoriesDetailTxt;
	
	/* 装備変更テキスト */
	public GameObject ConfigurationTxt;
	
	/* 背景画像 */
	private Sprite brankImg;

	/* 装備データ */
	public Hashtable equipmentData;

	/// <summary>
	/// Character table given to Init; it is null when none is passed.
	/// </summary>
	public Hashtable saviorData;

	public void Init (Hashtable equipmentData = null, Hashtable saviorData = null) {

		Image accessoriesImg = AccessoriesImg.GetComponent<Image>();
		Text accessoriesName = AccessoriesName.GetComponent<Text>();
		Image barImg = BarImg.GetComponent<Image> ();
		Text accessoriesDetailTxt = AccessoriesDetailTxt.GetComponent<Text> ();
		Text configurationTxt = ConfigurationTxt.GetComponent<Text> ();
		
		// A null table gives the empty layout, which shows only the saved sprite and the "装備無し"
		// text.
		if (equipmentData == null) {

			accessoriesImg.sprite = brankImg;
			configurationTxt.text = "装備無し";
			AccessoriesImg.SetActive(true);
			AccessoriesName.SetActive(false);
			BarImg.SetActive(false);
			AccessoriesDetailTxt.SetActive(false);
			ConfigurationTxt.SetActive(true);
			
			this.equipmentData = null;

		} else {


			int accessory_id = (int)equipmentData ["accessory_id"];
			int id = 0;
			// Ids above 10010 wrap into a 0–29 icon index: 10041 gives (10041−10011)%30 = 0. Lower
			// ids are shifted down by one, so 5 gives 4, which D3 pads to "004".
			if (accessory_id > 10010) {
				id = (accessory_id - 10011) % 30;
			} else {
				id = accessory_id - 1;
			}
			accessoriesImg.sprite = GetSprite (string.Format ("/image/icon/acce/ic05000099{0:D3}.png", id));

			accessoriesName.text = ((Hashtable)equipmentData ["accessory_mst"]) ["accessory_name"].ToString ();
			accessoriesDetailTxt.text = ((Hashtable)equipmentData ["accessory_mst"]) ["description"].ToString ();
			AccessoriesImg.SetActive (true);
			AccessoriesName.SetActive (true);
			BarImg.SetActive (true);
			AccessoriesDetailTxt.SetActive (true);
			ConfigurationTxt.SetActive (false);
			// A clone is kept, so later changes to the caller's key set don't reach this slot.
			// EquipmentListScrollSelect reads user_accessory_id from it.
			this.equipmentData = (Hashtable)equipmentData.Clone ();
		}
		if (saviorData != null) {
			this.saviorData = saviorData;
		} else {
			this.saviorData = null;
		}
		
		/* 装備スキルの初期化 */
		GameObject.Find ("Canvas").GetComponent<EquipmentSaviorPanel> ().EquipmentChangeStatus(saviorData);
	}

	void Start () {
		Image accessoriesImg = AccessoriesImg.GetComponent<Image>();		
		// Saved once here, so Init(null) can put back the sprite that the image had in the scene.
		brankImg = accessoriesImg.sprite;

	}
	
	// Update is called once per frame
	void Update () {			
	}

	public void OnClick() {
		GameObject.Find ("Canvas").GetComponent<ChangeSavior> ().EquipmentListPage (this);
	}
}
