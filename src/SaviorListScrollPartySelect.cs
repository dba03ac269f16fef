/*
 * Fills a scrolling grid with candidates for the party slot the player tapped, taken from
 * PartyScrollPanel's tapBtnData. Init loads saviors, puts the slot's current occupant first as a
 * copy, flags deck members and appends mix materials, which are shown but disabled. OnUpdateItem
 * binds each recycled button to its row and sets the masks, lock mark and release button. A tap or
 * release hands the row to the callback and returns to the party member page through ChangeSavior.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SaviorListScrollPartySelect : SaviorListScroll
{

	/// <summary>
	/// The tapped slot's data: its deck_id, disp_order and a "get_savior" list whose first entry is
	/// the occupant, or null for an empty slot.
	/// </summary>
	private System.Collections.Hashtable tapBtnData;

	public override void Init(Action<System.Collections.Hashtable> onclick)
	{
		this.onclick = onclick;
		PartyScrollPanel PartyContent = GameObject.Find ("PartyMemberContent").GetComponent<PartyScrollPanel> ();
		List<Hashtable> retSavior = new List<Hashtable> ();
		
		tapBtnData = PartyContent.tapBtnData;
		Hashtable tapSaviorData = ((List<Hashtable>)tapBtnData["get_savior"]).FirstOrDefault();

		List<Hashtable> SaviorListData = GameManager.SimpleSqlSelect ("get_savior", "_id,user_savior_id,savior_id,unit_id,level,class,awake,battle_type,prisoner,prison_release_time,weapon_id,dress_id,hp,ap, atk,def,agl,vit,mnd,str,con,dex,int,favorite",null,"order by user_savior_id",0,0);
		
		if (tapSaviorData != null) {

			// The occupant must be in the query result; First throws otherwise.
			Hashtable tapSaviorDataData = SaviorListData.Where (data => (Convert.ToInt64 (data ["user_savior_id"]) == Convert.ToInt64 (tapSaviorData ["user_savior_id"]))).First();

			retSavior.AddRange (SaviorListData
				.Where (data => !(Convert.ToInt64 (data ["user_savior_id"]) == Convert.ToInt64 (tapSaviorDataData ["user_savior_id"])))
				.OrderByDescending (data =>(int)data["level"])
				.ThenByDescending (data =>(int)data["class"])
				.ThenBy (data =>(int)data["unit_id"])
				.ToList());

			// The occupant is removed from the sorted list and a shallow copy is inserted at index
			// 0, so it is always shown first.
			retSavior.Insert(0, (Hashtable)tapSaviorDataData.Clone());

		} else {
			retSavior.AddRange (SaviorListData.OrderByDescending (data =>(int)data["level"])
			                                  .ThenByDescending (data =>(int)data["class"])
			                                  .ThenBy (data =>(int)data["unit_id"])
			                                  .ToList());
		}

		// Takes the first savior of every slot in the tapped slot's deck. Empty slots yield null,
		// which the check below skips.
		List<Hashtable> inDeckSaviorList = PartyContent.getList()
		                            .Where(data=>(int)tapBtnData["deck_id"] == (int)data["deck_id"])
		                            .Select(data=>((List<Hashtable>)data["get_savior"]).FirstOrDefault())
		                            .ToList();

		foreach (Hashtable savior in retSavior) {

			savior["is_selected"] = false;
			savior["in_deck"] = false;
			savior["is_material"] = false;
			
			if (inDeckSaviorList.Where (data => (object)data != null && Convert.ToInt64 (data ["user_savior_id"]) == Convert.ToInt64 (savior ["user_savior_id"])).Any ()) {
				savior["in_deck"] = true;
			}
			
			if (tapSaviorData != null) {
				long sid = Convert.ToInt64 (tapSaviorData ["user_savior_id"]);
				
				if (Convert.ToInt64 (savior ["user_savior_id"]) == sid) {
					savior ["is_selected"] = true;
				}
			}
		}
		// Materials get the keys OnUpdateItem reads from savior rows, with neutral values, so its
		// casts succeed.
		List<Hashtable> MaterialList = GameManager.GetSql("get_mix_material",null,"order by mix_material_id",0,0);
		foreach (Hashtable data in MaterialList) {
			data["is_material"] = true;
			data["in_deck"] = false;
			data["user_savior_id"] = data["user_mix_material_id"];
            data["favorite"] = 0;
            data["prisoner"] = 0;
            data["is_selected"] = false;
            retSavior.Add(data);
		}
		
		list = retSavior;
		max = retSavior.Count;
		
		if(!isSort){
			GetComponent<InfiniteScrollGrid> ().Init(onclick,this);
		}
	}
	
	/// <summary>
	/// Each overlay is reset first because the button is reused across rows.
	/// </summary>
	public override void OnUpdateItem (int itemCount, UnityEngine.GameObject obj)
	{
		if (itemCount < 0 || itemCount >= max) {
			obj.SetActive (false);
		} else {
			obj.SetActive (true);
			Hashtable data = list [itemCount];
			InfiniteBtnIconSaviorSelect listBtnIcon = obj.GetComponent<InfiniteBtnIconSaviorSelect> ();
			listBtnIcon.LayerListBtnMask.SetActive (false);
			listBtnIcon.LayerNotChoiceTxt.SetActive (false);
			obj.GetComponent<Button>().interactable = true;
			listBtnIcon.LayerSaviorListBtnReleaseBtn.SetActive (false);
			listBtnIcon.LayerLockMark.SetActive (false);

			// The occupant is checked before in_deck, so it never gets the plain in-deck mask. In
			// deck 1, slot 1 it cannot be changed or released. Elsewhere it shows a release
			// button.
			if ((bool)data["is_selected"]) {
				if((int)tapBtnData["deck_id"] == 1 && (int)tapBtnData["disp_order"] == 1){
					listBtnIcon.LayerListBtnMask.SetActive (true);
					listBtnIcon.LayerNotChoiceTxt.SetActive (true);
					obj.GetComponent<Button>().interactable = false;
				}
				else {
					listBtnIcon.LayerSaviorListBtnReleaseBtn.SetActive (true);
					Button btn = listBtnIcon.LayerSaviorListBtnReleaseBtn.GetComponent<Button> ();
					// Old listeners are removed first so a reused button does not stack handlers
					// from earlier rows.
					btn.onClick.RemoveAllListeners ();
					btn.onClick.AddListener (() => {
						listBtnIcon.OnButtonRelease ();
					});
				}
			} else if ((bool)data["in_deck"]) {
				listBtnIcon.LayerListBtnMask.SetActive (true);
				listBtnIcon.LayerNotChoiceTxt.SetActive (true);
				listBtnIcon.GetComponent<Button> ().interactable = false;
			}
			
			// Materials are always masked and disabled. Favorites get a lock mark but stay
			// selectable here.
			if ((bool)data["is_material"]) {
				SaviorFunction.setMaterialInfo (obj.GetComponent<InfiniteBtnIconSaviorSelect>(), list [itemCount]);
				listBtnIcon.LayerListBtnMask.SetActive (true);
				listBtnIcon.LayerNotChoiceTxt.SetActive (true);
				obj.GetComponent<Button> ().interactable = false;
			} else {
				SaviorFunction.setButtonInfo (obj.GetComponent<InfiniteBtnIconSaviorSelect>(), list [itemCount],isSort);
				if ((int)data["favorite"] == 1) {
					listBtnIcon.LayerLockMark.SetActive (true);
				}
			}
			
			list [itemCount] ["GameObject"] = obj;
			InfiniteBtnIconSaviorSelect listBtnIconClickAction = obj.GetComponent<InfiniteBtnIconSaviorSelect> ();
			listBtnIconClickAction.Init (this, itemCount);
			listBtnIconClickAction.SetSaviorData (list [itemCount]);
			// Button names are 1-based: row 0 becomes "SaviorListBtn1".
			obj.name = "SaviorListBtn" + (itemCount + 1);	
		}
	}

	/// <summary>
	/// Passes the chosen row to the callback, then returns to the party member page.
	/// </summary>
	public override void OnBtnTap(int id) {
		onclick (list[id]);
		GameObject.Find ("Canvas").GetComponent<ChangeSavior>().PartyMemberPage ();
	}
	
	public override void OnBtnLong(int id) {
		GameObject.Find ("Canvas").GetComponent<ChangeSavior> ().SaviorDetailPage (list [id]);
	}
	
	/// <summary>
	/// Same result as a tap: the callback receives the row and the party page is shown again.
	/// </summary>
	public override void OnBtnRelease(int id) {
		onclick (list[id]);
		GameObject.Find ("Canvas").GetComponent<ChangeSavior>().PartyMemberPage ();
	}


}
