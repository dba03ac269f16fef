/*
 * Builds and drives a scrolling grid for picking up to eight synthesis materials, mixing the
 * player's saviors with mix-material items when requested. Init loads the rows, flags them and
 * restores the earlier picks held by SynthesisMainPanel. The grid then calls OnUpdateItem to bind
 * each recycled button to a row, storing that button in the row under "GameObject". Taps add or
 * remove rows from tempCheckList and a parallel list of button names, which SelectLimit uses to
 * lock or unlock the grid. OkButton writes the picks back to the panel, and NgButton clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SaviorListScrollMaterialSelect : SaviorListScroll
{
	
	/// <summary>
	/// Base savior passed to Init; when present, its user_savior_id is excluded from the query.
	/// </summary>
	private Hashtable saviorData;
	private List<Hashtable> settedSaviorDataList;
	private int tapBtnId;
	private bool isMaterial;
	/// <summary>
	/// Currently picked rows. After Init and OnBtnTap they are the same Hashtable objects held in
	/// list, so keys written on one are seen through the other.
	/// </summary>
	List<Hashtable> tempCheckList = new List<Hashtable>();
	/// <summary>
	/// One small record per pick (user_savior_id, button name, is_material). SelectLimit matches
	/// bound buttons against these names to keep picked buttons usable while the grid is locked.
	/// </summary>
	List<Hashtable> tempCheckList_obj_name = new List<Hashtable>();
	public GameObject okButton;
	public GameObject ngButton;


	/// <summary>
	/// True while eight rows are picked; every unpicked selectable button is then masked and
	/// disabled.
	/// </summary>
	private bool isSelectLimit;
	/// <summary>
	/// Hides the base class Update with an empty body.
	/// </summary>
	private new void Update(){

	}
	
	/// <summary>
	/// The earlier picks are copied from SynthesisMainPanel first, because they are matched against
	/// the freshly built rows further down.
	/// </summary>
	public void Init (Action<System.Collections.Hashtable> onclick,Hashtable saviorData, int tapBtnId,List<Hashtable> settedDataList = null,bool isMaterial= false)
    {
        tempCheckList = new List<Hashtable>(GameObject.Find("Canvas").GetComponent<SynthesisMainPanel>().materialDataList);

		okButton.SetActive (true);
		ngButton.SetActive (true);

        this.onclick = onclick;
		this.saviorData = saviorData;
		this.settedSaviorDataList = settedDataList;
		this.tapBtnId = tapBtnId;
		this.isMaterial = isMaterial;
		List<Hashtable> retSavior = new List<Hashtable> ();
		
		string strWhere = string.Empty;

        //	素材からベースは選べない
        if (saviorData != null){
            strWhere = "user_savior_id != " + Convert.ToInt64(saviorData["user_savior_id"]);
        }
		
		// Rows are later re-sorted in memory: level descending, then class descending, then
		// unit_id ascending.
		List<Hashtable> SaviorListData = GameManager.SimpleSqlSelect ("get_savior", "_id,user_savior_id,savior_id,unit_id,level,class,awake,battle_type,prisoner,prison_release_time,weapon_id,dress_id,hp,ap,atk,def,agl,vit,mnd,str,con,dex,int,favorite",strWhere,"order by user_savior_id",0,0);
		
		retSavior.AddRange (SaviorListData.OrderByDescending (data =>(int)data["level"])
		                                  .ThenByDescending (data =>(int)data["class"])
		                                  .ThenBy (data =>(int)data["unit_id"])
		                                  .ToList());
		
		
		List<Hashtable> inDeckSaviorList = GameManager.GetSql ("get_deck", null, "order by disp_order", 0, 0);
		
		// A savior counts as in a deck if its user_savior_id appears in any get_deck row; such
		// rows are masked and unselectable in OnUpdateItem.
		foreach (Hashtable savior in retSavior) {
			savior ["is_material"] = false;
			
			if (inDeckSaviorList.Where (data => Convert.ToInt64 (data ["user_savior_id"]) == Convert.ToInt64 (savior ["user_savior_id"])).Any ()) {
				savior["in_deck"] = true;
			} else {
				savior["in_deck"] = false;
			}
		}

		if (isMaterial) {
			List<Hashtable> MaterialList = GameManager.GetSql ("get_mix_material", null, "order by mix_material_id", 0, 0);
			
			// Material rows copy user_mix_material_id into user_savior_id so the matching and name
			// records treat both kinds the same way.
			foreach (Hashtable data in MaterialList) {
				data ["is_material"] = true;
				data ["in_deck"] = false;
				data ["user_savior_id"] = data ["user_mix_material_id"];
				retSavior.Add (data);
			}
		}
		
		List<Hashtable> tempSaviorList = new List<Hashtable>();
		List<Hashtable> checkTempSavior = new List<Hashtable>();

		// Each earlier pick is swapped for its matching row in the new list so the two lists share
		// objects. The first match is indexed directly, so every earlier pick must still exist in
		// retSavior.
		foreach (Hashtable oldList in tempCheckList) {
			tempSaviorList = retSavior.Where (data => SaviorFunction.IsSameItem(data, oldList)).ToList();
			checkTempSavior.Add (tempSaviorList[0]);
		}

		tempCheckList = new List<Hashtable> (checkTempSavior);
		list = retSavior;
		max = retSavior.Count;
		
		// Counts above eight match neither branch and leave isSelectLimit as it was.
		if (tempCheckList.Count == 8) {
			isSelectLimit = true;
			SelectLimit (isSelectLimit);
		} else if(tempCheckList.Count < 8){
			isSelectLimit = false;
			SelectLimit (isSelectLimit);
		}

        // In sort mode the grid is not initialized again here.
        if (!isSort){
            GetComponent<InfiniteScrollGrid>().Init(onclick, this);
        }
	}
	
	
	/// <summary>
	/// Binds a recycled button to row itemCount. Every overlay is set explicitly because the object
	/// may still carry the state of the previous row.
	/// </summary>
	public override void OnUpdateItem (int itemCount, UnityEngine.GameObject obj)
	{
		if (itemCount < 0 || itemCount >= max) {
			obj.SetActive (false);
		} else {
			obj.SetActive (true);

            Hashtable setData = list[itemCount];
			
			if (!(bool)setData ["is_material"]) {
				SaviorFunction.setButtonInfo (obj.GetComponent<InfiniteBtnIconSaviorSelect>(), list [itemCount],isSort);
			} else {
				SaviorFunction.setMaterialInfo (obj.GetComponent<InfiniteBtnIconSaviorSelect>(), list [itemCount]);
			}

			InfiniteBtnIconSaviorSelect infiniteBtnClick = obj.GetComponent<InfiniteBtnIconSaviorSelect> ();
			bool isInactive = false;
			bool isFavorite = false;
			// In-deck saviors and favorites (favorite == 1) are both masked and disabled. Only
			// favorites also show the lock mark.
			if ((bool)setData["in_deck"]) {
                infiniteBtnClick.LayerListBtnMask.SetActive(true);
                infiniteBtnClick.LayerNotChoiceTxt.SetActive(true);
                infiniteBtnClick.GetComponent<Button>().interactable = false;
                isInactive = true;
			}
			
			if (!(bool)setData ["is_material"] && (int)setData["favorite"] == 1) {
                infiniteBtnClick.LayerLockMark.SetActive(true);
                infiniteBtnClick.LayerListBtnMask.SetActive(true);
                infiniteBtnClick.LayerNotChoiceTxt.SetActive(true);
                infiniteBtnClick.GetComponent<Button>().interactable = false;
                isInactive = true;
                isFavorite = true;
			} 
			
			if (!isInactive) {
                infiniteBtnClick.LayerListBtnMask.SetActive(false);
                infiniteBtnClick.LayerNotChoiceTxt.SetActive(false);
                infiniteBtnClick.GetComponent<Button>().interactable = true;
			}
			
			if (!isFavorite) {
                infiniteBtnClick.LayerLockMark.SetActive(false);
			}
			
			// With the limit reached, the button is locked here even if it is picked; the branch
			// below unlocks picked rows again.
			if(isSelectLimit){
                infiniteBtnClick.LayerListBtnMask.SetActive(true);
                infiniteBtnClick.GetComponent<Button>().interactable = false;
			}
			
            setData["GameObject"] = obj;
            obj.GetComponent<InfiniteBtnIconSaviorSelect>().Init(this, itemCount);
			obj.GetComponent<InfiniteBtnIconSaviorSelect>().SetSaviorData(setData);
			// Button names are 1-based: row 0 becomes "SaviorListBtn1". SelectLimit relies on
			// these names.
			obj.name = "SaviorListBtn" + (itemCount + 1);	 

			// Picked rows get their check mark, and both pick lists are updated with this button
			// object and its name so that SelectLimit can find them.
			if (tempCheckList.Where (data => SaviorFunction.IsSameItem(data, setData)).Any ()) {
                infiniteBtnClick.LayerListBtnMask.SetActive(false);
                infiniteBtnClick.GetComponent<Button>().interactable = true;
				SetCheckMark(itemCount,true);
				
				foreach (Hashtable checkBtn in tempCheckList) {
					if(SaviorFunction.IsSameItem(checkBtn, setData)){
						checkBtn["GameObject"] = setData["GameObject"];	
						break;
					}
				}
				
				foreach (Hashtable checkBtn in tempCheckList_obj_name) {
					if(SaviorFunction.IsSameItem(checkBtn, setData)){
						checkBtn["name"] = ((GameObject)setData["GameObject"]).name;	
						break;
					}
				}	
			} else {
				SetCheckMark(itemCount,false);
			}
		}
	}
	
	/// <summary>
	/// Toggles the pick state of row id, then locks or unlocks the grid when the count crosses
	/// eight.
	/// </summary>
	public override void OnBtnTap(int id) {
		GameManager.playSe ("se00", "1");

        if (!tempCheckList.Where(data=>SaviorFunction.IsSameItem(data, list[id])).Any()){

			// A savior row without "savior_mst" is reloaded as a full get_savior row. That
			// replaces list[id], so in_deck and the bound button are saved first and put back
			// afterwards.
			if(!(bool)list[id]["is_material"] && !list[id].ContainsKey("savior_mst")){
                GameObject obj = (GameObject)list[id]["GameObject"];
                bool inDeck = (bool)list[id]["in_deck"];
				list[id] = GameManager.GetSqlOne("get_savior", "user_savior_id = " + Convert.ToInt64(list[id]["user_savior_id"]), null, 0);
				list[id]["is_material"] = false;
				list[id]["in_deck"] = inDeck;
				list[id]["GameObject"] = obj;
			}
			
	        if(!(bool)list[id]["is_material"] && isSort){
                ChangeSavior chageScript = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
                if (chageScript != null){
	                list[id] = chageScript.CorrectSaviorList(list[id]);
	        	}
	        }

            // The row added here is the same object as list[id], so OnUpdateItem and SelectLimit
            // see keys written later.
            tempCheckList.Add(list[id]);

            Hashtable checkList = new Hashtable();
			checkList["user_savior_id"] = Convert.ToInt64(list[id]["user_savior_id"]);
			checkList["name"] = ((GameObject)list[id]["GameObject"]).name;
			checkList["is_material"] = list[id]["is_material"];
            tempCheckList_obj_name.Add(checkList);

            SetCheckMark(id, true);

		}else{
            // Deselecting removes every matching entry from both lists.
            tempCheckList.RemoveAll(data => SaviorFunction.IsSameItem(data, list[id]));
            tempCheckList_obj_name.RemoveAll (data => SaviorFunction.IsSameItem(data, list [id]));
            SetCheckMark(id, false);
		}
		
		// The flag only flips on a crossing. For example, with seven picks, a tap that makes eight
		// calls SelectLimit(true). Removing one later calls SelectLimit(false).
		if (!isSelectLimit && tempCheckList.Count == 8) {
			isSelectLimit = true;
			SelectLimit(true);
		} else if(isSelectLimit && tempCheckList.Count < 8){
			isSelectLimit = false;
			SelectLimit(false);
		}
	}

	public override void OnBtnLong(int id) {
		if (!(bool)list[id] ["is_material"]) {
			SaviorFunction.CreateSaviorDetail (list [id], GameObject.Find ("MainBodyPanel"), false, null);
		} else {
			SaviorFunction.CreateMixMaterialDetail (list [id], GameObject.Find ("MainBodyPanel"));
		}
	}
	
	public override void OnBtnRelease(int id) {
        onclick(list[id]);
	}
	
	/// <summary>
	/// Rows not yet bound have no "GameObject" key; the Hashtable indexer then returns null and the
	/// row is skipped.
	/// </summary>
	private void SetCheckMark(int id,bool isCheck){
		if(list[id]["GameObject"] != null){
            ((GameObject)list[id]["GameObject"]).GetComponent<InfiniteBtnIconSaviorSelect>().LayerSaviorListBtnCheckBox.SetActive(isCheck);
		}
	}

	/// <summary>
	/// The picks are saved to the panel before the callback runs. The callback always receives
	/// list[0], so the list must not be empty.
	/// </summary>
	public void OkButton(){
        GameObject.Find("Canvas").GetComponent<SynthesisMainPanel>().materialDataList = new List<Hashtable>(tempCheckList);
        onclick(list[0]);
	}

	/// <summary>
	/// Only tempCheckList is reset here; tempCheckList_obj_name is left as it is.
	/// </summary>
	public void NgButton(){
        tempCheckList = new List<Hashtable>();
		for (int i = 0; i < list.Count; i++) {
			SetCheckMark (i, false);
		}

		isSelectLimit = false;
		SelectLimit (isSelectLimit);

	}

	/// <summary>
	/// Buttons that show the not-choice text (in-deck or favorite) are skipped, so the limit never
	/// changes them.
	/// </summary>
	public void SelectLimit(bool isLimit){
		foreach(Hashtable data in list){
			if(!data.ContainsKey("GameObject") || (GameObject)data["GameObject"] == null){
				continue;
			}
			
			if(((GameObject)data["GameObject"]).GetComponent<InfiniteBtnIconSaviorSelect>().LayerNotChoiceTxt.activeSelf){
				continue;
			}
			((GameObject)data["GameObject"]).GetComponent<Button>().interactable = !isLimit;
			((GameObject)data["GameObject"]).GetComponent<InfiniteBtnIconSaviorSelect>().LayerListBtnMask.SetActive(isLimit);
		}

		// Picked buttons whose current name appears in tempCheckList_obj_name are unlocked again
		// so they can still be deselected at the limit.
		foreach(Hashtable checkBtn in tempCheckList){
			if(!checkBtn.ContainsKey("GameObject") || (GameObject)checkBtn["GameObject"] == null){
				continue;
			}

			if(tempCheckList_obj_name.Where(tcBtn=>(string)tcBtn["name"] == ((GameObject)checkBtn["GameObject"]).name).Any()){
				((GameObject)checkBtn["GameObject"]).GetComponent<Button>().interactable = true;
				((GameObject)checkBtn["GameObject"]).GetComponent<InfiniteBtnIconSaviorSelect>().LayerListBtnMask.SetActive(false);
			}
		}
	}
}
