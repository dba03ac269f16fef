/*
 * Lists the shop's purchasable items as buttons. Start clears any leftover children from layout.
 * Init stores the callbacks, loads the ItemNode prefab and calls SetButton. OnCreateList returns
 * the item_shop_mst rows unchanged, and OnCreateButton fills each button with its icon, name,
 * description and price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ListPanelDbShopItem : ListPanelIcon {

	//----------------------------------------
	// 初期化処理
	//----------------------------------------
	void Start()
	{
		// 全てのボタンを削除
		for (int i=0; (i<100) && (layout.childCount > 0); i++)
		{
			// The loop always takes child 0, detaching it before Destroy. Destroy only takes
			// effect at the end of the frame, so without the detach childCount would not drop. The
			// loop removes at most 100 children.
			Transform child = layout.GetChild(0);
			child.SetParent(null);
			Destroy(child.gameObject);
		}
	}

	//----------------------------------------
	// 更新処理
	//----------------------------------------
	void Update()
	{
	}

	//----------------------------------------
	// 初期化処理
	//----------------------------------------
	public override void Init( GameObject header, System.Action onret, System.Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null )
	{
		this.header  = header;
		this.onret   = onret;
		this.onclick = onclick;
		this.mode    = mode;
		this.onlist  = onlist;

		tbtn = (GameObject)Resources.Load ("Prefabs/ItemNode", typeof(GameObject));
		SetButton( null, null );
	}

	//----------------------------------------
	// 一覧表示データ作成
	//----------------------------------------
	protected override List<Hashtable> OnCreateList( string where = null, string order = null )
	{
		//	ショップアイテム一覧取得
		List<Hashtable> li = GameManager.GetSql ("item_shop_mst", "ref = 0");

		return li;
	}

	//----------------------------------------
	// ボタン記述設定
	//----------------------------------------
	protected override void OnCreateButton( int i, GameObject btn )
	{
		GetComponent<ClickDecision> ().SetAddListener (btn);

		Image ItemIcon = btn.transform.FindChild("IconImg/ItemIcon").gameObject.GetComponent<Image>();

		Text ItemName = btn.transform.FindChild("ItemTxt").gameObject.GetComponent<Text>();

		Text Description = btn.transform.FindChild("DescriptionTxt").gameObject.GetComponent<Text>();

		Image CostImg = btn.transform.FindChild("CostImg").gameObject.GetComponent<Image>();
		Text PriceText = btn.transform.FindChild("CostImg/PriceText").gameObject.GetComponent<Text>();

		GameObject okBtn = btn.transform.FindChild("OkBtn").gameObject;

		// Added to data_id when choosing the icon; it stays zero except for one data_type/data_id
		// pair.
		int iconOffset = 0;

		// The (int) casts unbox directly, so these columns must hold boxed ints; a long or a
		// string would throw InvalidCastException.
		if( (int)(list[i] ["data_type"]) == 5 && (int)(list [i] ["data_id"]) == 5 )
		{
			if( (int)(list[i] ["data_num"]) == 3 )
			{
				// For example, data_type 5, data_id 5 and data_num 3 request GetDataIcon(5, 6);
				// any other data_num requests GetDataIcon(5, 7).
				iconOffset = 1;
			}
			else
			{
				iconOffset = 2;
			}
		}

		ItemIcon.sprite = GameManager.GetDataIcon((int)(list[i] ["data_type"]), (int)(list [i] ["data_id"]) + iconOffset);

		ItemName.text = list[i]["article_name"].ToString();
		Description.text = list[i]["description"].ToString();

		// A diamond_price of zero selects the lb000100 sprite and the gold price; any other value
		// selects lb000130 and the diamond price.
		if((int)list[i]["diamond_price"] == 0)
		{
			CostImg.sprite = GameManager.GetSprite("images/lb000100");
			PriceText.text = list[i]["gold_price"].ToString();
		}
		else
		{
			CostImg.sprite = GameManager.GetSprite("images/lb000130");
			PriceText.text = list[i]["diamond_price"].ToString();
		}

		btn.transform.SetParent( layout );
		btn.transform.localScale = Vector3.one;

		// The select component is taken from the OK button, not from the root of the button.
		ListBtnIconShopItemSelect selectBtn = okBtn.GetComponent<ListBtnIconShopItemSelect>();
		selectBtn.Init(this, i);
		
		btn.name = "SaviorListBtn" + (i + 1);
	}
}
