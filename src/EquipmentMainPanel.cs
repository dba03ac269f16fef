/*
 * Shows details of one accessory entry. Init makes every field visible, keeps the table, and fills
 * the icon, name, description and owned count from it. TapSellButton passes that stored table to
 * ChangeDataBase.SellMainPage as an Accessory, along with changeDataBase.EquipmentPage, so Init
 * must run before it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EquipmentMainPanel : OHBehaviour {

	public GameObject EquipmentMain_Panel;

	/* 装備データを保持 */
	public Hashtable equipmentData;

    /* UI設置 */
    public Image iconTexture;
    public Text equipName;
    public Text description;
    public Text effect;
    public Text possession;
    public Text lv;
    public Text hp;
    public Text mp;
    public Text atk;
    public Text def;
    public Text spd;

    /* 装備主情報を取得 */
    public void Init(Hashtable equipmentData) {
		/* パネル表示 */
		iconTexture.gameObject.SetActive(true);
		equipName.gameObject.SetActive(true);
		description.gameObject.SetActive(true);
	    effect.gameObject.SetActive(true);
		possession.gameObject.SetActive(true);
		lv.gameObject.SetActive(true);
		hp.gameObject.SetActive(true);
		mp.gameObject.SetActive(true);
		atk.gameObject.SetActive(true);
		def.gameObject.SetActive(true);
		spd.gameObject.SetActive(true);
		this.equipmentData = equipmentData;

		/* 情報を取得 */
        string accessory_num = equipmentData["all_num"].ToString();
		
		/* アイコン画像取得 */
		int accessory_id = (int)equipmentData ["accessory_id"];
		int id = 0;
		// Same icon index mapping as EquipmentDetailBtn.Init: 10041 gives 0, and 5 gives 4.
		if (accessory_id > 10010) {
			id = (accessory_id - 10011) % 30 ;
		} else {
			id = accessory_id - 1;
		}
		iconTexture.sprite = GetSprite (string.Format ("/image/icon/acce/ic05000099{0:D3}.png", id));

		/* 装備名 */
		equipName.text = this.equipmentData ["accessory_name"].ToString ();

		/* 装備説明文 */
		description.text = this.equipmentData ["description"].ToString ();

        /* 持っている装備の数 */
        possession.text = accessory_num;
    }

    // Use this for initialization
    void Start () {
	}

	// Update is called once per frame
	void Update () {	
	}

    /* 売却ボタンを押したらSellPanelを出す。 */
	public void TapSellButton() {
		// Needs a ChangeDataBase component on this same GameObject.
		ChangeDataBase changeDataBase = GetComponent<ChangeDataBase> ();
		changeDataBase.SellMainPage (equipmentData, OHDefines.DataType.Accessory, changeDataBase.EquipmentPage);
		
	}
}
