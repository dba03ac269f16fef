/*
 * Picks the accessory for one equipment slot of a savior. OnCreateList snapshots the savior from
 * equipBtn and reads which accessories the panel's two slots hold. It orders the rows as follows:
 * the accessory in the edited slot (the release row) first, the one in the other slot next, then
 * the rest. It also flags accessories worn by another savior. OnCreateButton draws icons, shows
 * the release layer and disables flagged rows. Taps send the chosen row, or null for release, back
 * to equipBtn together with the snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class ListPanelEquipmentSelect : ListPanelIcon
{
	/// <summary>
	/// The slot being edited; its saviorData and equipmentData drive OnCreateList, and OnBtnTap and
	/// OnReleaseBtnTap re-initialize it.
	/// </summary>
	public	EquipmentDetailBtn equipBtn;

	public EquipmentSaviorPanel equipSaviorPanel;

	/// <summary>
	/// A shallow copy of equipBtn.saviorData, taken in each OnCreateList and passed back to
	/// equipBtn.Init.
	/// </summary>
	private Hashtable saviorData;

	//----------------------------------------
	// 初期化処理
	//----------------------------------------
	void Start()
	{
		HideList();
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


		// Replaces any inspector value with the component on this object, which OnCreateList needs
		// for equipmentDetail1 and equipmentDetail2.
		equipSaviorPanel = GetComponent<EquipmentSaviorPanel>();

		// Set before base.Init so the base initialization sees this prefab path.
		btnPath = "Prefabs/EquipmentBtn";

		base.Init (header, onret, onclick, mode, onlist);
	}

	//----------------------------------------
	// 一覧表示データ作成
	//----------------------------------------
	protected override List<Hashtable> OnCreateList( string where = null, string order = null )
	{


		saviorData = (Hashtable)equipBtn.saviorData.Clone ();


		List<Hashtable> equipmentDataResult = null;
		equipmentDataResult = new List<Hashtable>();


		//---装備アイテム一覧取得---
		List<Hashtable> equipmentList = GameManager.GetSql("get_accessory", null);

		Debug.Log(equipBtn.saviorData ["user_savior_id"]);

		EquipmentDetailBtn weaponBtn = equipSaviorPanel.equipmentDetail1.GetComponent<EquipmentDetailBtn>();

		// −1 means that slot is empty.
		int weapon = -1;

		if(weaponBtn.equipmentData != null)
		{
			weapon = (int)weaponBtn.equipmentData["user_accessory_id"];
		}

		EquipmentDetailBtn armorBtn = equipSaviorPanel.equipmentDetail2.GetComponent<EquipmentDetailBtn>();

		int armor = -1;

		if(armorBtn.equipmentData != null)
		{
			armor = (int)armorBtn.equipmentData["user_accessory_id"];
		}

		int reserveID = -1;
		int releaseID = -1;

		if(equipBtn.equipmentData != null)
		{
			// Example: weapon = 12, armor = 20, edited slot holds 20, so releaseID = 20 and
			// reserveID = 12. With the edited slot empty, only the filled other slot is reserved,
			// weapon first, and releaseID stays −1.
			if(weapon == (int)equipBtn.equipmentData["user_accessory_id"])
			{
				releaseID = weapon;
				reserveID = armor;
			}
			else
			{
				releaseID = armor;
				reserveID = weapon;
			}
		}
		else if(weapon != -1)
		{
			reserveID = weapon;
		}
		else if(armor != -1)
		{
			reserveID = armor;
		}

		Hashtable releaseData = null;
		Hashtable reserveData = null;
		List<Hashtable> eqResultData = new List<Hashtable>();

		foreach( var item in equipmentList )
		{
			// Ids are compared as Int64, and 0 means unequipped, so otherUse is true only for
			// copies worn by a different savior.
			if(System.Convert.ToInt64(item ["user_savior_id"]) != 0 && System.Convert.ToInt64(item ["user_savior_id"]) != System.Convert.ToInt64(saviorData ["user_savior_id"]))
			{
				item["otherUse"] = true;
			}
			else
			{
				item["otherUse"] = false;
			}

			// 装備中のアイテムか
			if((int)item["user_accessory_id"] == releaseID)
			{
				releaseData = (Hashtable)item.Clone();
				// Only the accessory in the edited slot gets the release layer.
				releaseData["isReleaseBtn"] = true;
			}
			else if((int)item["user_accessory_id"] == reserveID)
			{
				reserveData = (Hashtable)item.Clone();
				// The other slot's accessory is forced to otherUse, so it cannot be picked for
				// this slot.
				reserveData["otherUse"] = true;
				reserveData["isReleaseBtn"] = false;
			}
			else
			{
				Hashtable other = (Hashtable)item.Clone();
				other["isReleaseBtn"] = false;
				eqResultData.Add(other);
			}
		}

		// The release row comes first, then the reserved row, then the rest in query order.
		if(releaseData != null)
			equipmentDataResult.Add(releaseData);

		if(reserveData != null)
			equipmentDataResult.Add(reserveData);

		foreach(Hashtable h in eqResultData)
		{
			equipmentDataResult.Add(h);
		}

		return equipmentDataResult;
	}
	
	protected override void OnCreateButton( int i, GameObject btn )
	{

		GetComponent<ClickDecision> ().SetAddListener (btn);

		ListBtnIconEquipmentSelect selectBtn = btn.GetComponent<ListBtnIconEquipmentSelect>();
		
		Image LayerFrame = selectBtn.LayerFrame.GetComponent<Image>();
		
		selectBtn.LayerFrame.SetActive(true);
	
		int accessoryId = (int)(list[i] ["accessory_id"]);
		int iconNo = 0;

		if(accessoryId > 10010)
		{
			iconNo = (accessoryId - 10011) % 30;
		}
		else
		{
			iconNo = accessoryId - 1;
		}

		LayerFrame.sprite = OHBehaviour.GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", iconNo));

		btn.transform.SetParent( layout, false );
		btn.transform.localScale = Vector3.one;
		
		selectBtn.Init(this, i);
		btn.name = "SaviorListBtn" + (i + 1);

		Debug.Log(list[i]["user_accessory_id"]);

		// isReleaseBtn is set on every row, so the bool cast never meets a missing key.
		if((bool)list[i]["isReleaseBtn"])
		{
			selectBtn.LayerRelease.SetActive(true);

		}
		
		if((bool)list[i]["otherUse"])
		{
			selectBtn.LayerMask.SetActive(true);
			selectBtn.LayerEquipTxt.SetActive(true);
			// Rows in use elsewhere stay visible but cannot be tapped.
			selectBtn.GetComponent<Button>().interactable = false;
		}
		
	}
	
	public override void OnBtnTap(int id)
	{

		// Leaves the selection page through ChangeSavior first, then hands the chosen row and the
		// savior snapshot to the slot.
		GetComponent<ChangeSavior>().EquipmentSaviorPageOnBack();

		equipBtn.Init(list[id], saviorData);
	}
	
	public override void OnBtnLong(int id)
	{
	}


	/// <summary>
	/// Clears the slot by passing null as its equipment, then hides this row's release layer
	/// through the row's "GameObject" entry.
	/// </summary>
	public void OnReleaseBtnTap(int id)
	{
				Debug.Log(saviorData);
		equipBtn.Init(null, saviorData);
				Debug.Log(saviorData);
		((GameObject)list[id]["GameObject"]).GetComponent<ListBtnIconEquipmentSelect>().LayerRelease.SetActive(false);
	}
}
