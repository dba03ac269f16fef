/*
 * Lists the player's owned accessories and shows the owned count against GameManager.item_max_num.
 * OnCreateList walks accessory_mst in accessory_id order and queries get_accessory once per master
 * row. It emits one row for each equipped copy and one combined row for the unequipped copies, and
 * writes the total into possessionText. OnCreateButton draws each row's icon together with either
 * equipped markers or a count. Taps pass the row to the onclick callback given to Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ListPanelEquipment : ListPanelIcon
{
	public	Text	possessionText;
	public	Text	maxPossessionText;

	void Start()
	{
			// The list starts hidden until it is shown elsewhere.
			HideList();
	}

	void Update()
	{
	}

	public override void Init( GameObject header, System.Action onret, System.Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null )
	{

		this.header  = header;
		this.onret   = onret;
		this.onclick = onclick;
		this.mode    = mode;
		this.onlist  = onlist;

		tbtn = (GameObject)Resources.Load( "Prefabs/EquipmentBtn", typeof(GameObject) );
		SetButton (null, null);
	}

	protected override List<Hashtable> OnCreateList( string where = null, string order = null )
	{

		List<Hashtable> equipmentDataResult = null;
		equipmentDataResult = new List<Hashtable>();

		int possessionNum = 0;

		// アイテムマスタ一覧を取得
		List<Hashtable> li2 = GameManager.GetSql("accessory_mst", "ref = 0", "order by accessory_id");


		foreach( Hashtable item in li2 ) 
		{

			Debug.Log("<color=blue>" + Json.Encode( item ) + "</color>");

			List<Hashtable> li = GameManager.GetSql("get_accessory", "ref = 0 and accessory_id = " + System.Convert.ToInt32( item["accessory_id"] ).ToString());

			Debug.Log("名前：" + item["accessory_name"] + "  個数：" + li.Count);

			// Master rows with no owned copies produce no list row.
			if(li.Count > 0)
			{

				// These defaults remain on the master row, which is the template for every clone
				// below.
				item["is_equipment"] = false;
				item["num"] = 0;

				int unequippedNum = 0;
				// 未装備アイテムの数
				foreach( Hashtable item2 in li )
				{
					// A nonzero user_savior_id marks a copy as equipped. Each equipped copy gets
					// its own row with num 1, cloned from the master row.
					if( (int)item2["user_savior_id"] != 0 )
					{
						Hashtable item3 = (Hashtable)item.Clone();
						item3["is_equipment"] = true;
						item3["num"] = 1;
						equipmentDataResult.Add( item3 );

						possessionNum += (int)item3["num"];
					}
					else
					{
						unequippedNum ++;
					}
				}

				// Example: three copies, one equipped, give an equipped row with num 1 and an
				// unequipped row with num 2, and possessionNum grows by 1 + 2 = 3.
				if( unequippedNum != 0 )
				{
					item["num"] = unequippedNum;
					Hashtable item4 = (Hashtable)item.Clone();
					equipmentDataResult.Add( item4 );
				}

				// If every copy is equipped, num is still 0 here, so nothing is added twice.
				possessionNum += (int)item["num"];
			}
		}

		possessionText.text = possessionNum.ToString();
		maxPossessionText.text   = GameManager.item_max_num.ToString();

		return equipmentDataResult;
	}
	
	protected override void OnCreateButton( int i, GameObject btn )
	{
		ListBtnIconEquipmentSelect selectBtn = btn.GetComponent<ListBtnIconEquipmentSelect>();

		Image LayerFrame = selectBtn.LayerFrame.GetComponent<Image>();
		
		selectBtn.LayerFrame.SetActive(true);

		int accessoryId = (int)(list[i] ["accessory_id"]);
		int iconNo = 0;

		// Icon numbers: accessoryId 10041 gives (10041 − 10011) % 30 = 0 and file
		// "ic05000099000.png"; accessoryId 5 gives 4 and "ic05000099004.png". D3 pads to three
		// digits.
		if(accessoryId > 10010)
		{
			iconNo = (accessoryId - 10011) % 30;
		}
		else
		{
			iconNo = accessoryId - 1;
		}

		LayerFrame.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", iconNo));

		// Equipped rows show the equip text and mask and hide the count; unequipped rows show num.
		if((bool)(list[i] ["is_equipment"]))
		{
			btn.transform.FindChild("EquipTxt").gameObject.SetActive(true);
			btn.transform.FindChild("SaviorListBtnMask").gameObject.SetActive(true);
			selectBtn.NumTxt.SetActive(false);
		}
		else
		{
			selectBtn.NumTxt.SetActive(true);
			selectBtn.NumTxt.GetComponent<Text>().text = list[i]["num"].ToString();
		}

		btn.transform.SetParent( layout, false );
		btn.transform.localScale = Vector3.one;
		
		selectBtn.Init(this, i);
		btn.name = "SaviorListBtn" + (i + 1);

		btn.transform.SetParent(layout, false);
		btn.transform.localScale = Vector3.one;

		ListBtnIcon list2 = btn.GetComponent<ListBtnIcon> ();

		if (list2 == null) {

			// The prefab may lack a ListBtnIcon, so one is added; this way every button gets one
			// initialized with index i.
			list2 = btn.AddComponent<ListBtnIcon>();

		}

		list2.Init(this, i);
		btn.name = "SaviorListBtn" + (i + 1);
	}

	public override void OnBtnTap(int id)
	{
		// Passes the whole row to the callback given to Init. That callback defaults to null, so
		// Init must have been given one before a tap.
		onclick( list [id] );
	}
	
	public override void OnBtnLong(int id)
	{
	}
}
