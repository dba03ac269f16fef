/*
 * Shows one deck's party as four fixed icon slots and lets the player switch between decks 1 to 3.
 * OnCreateList reads the current deck's rows from "get_deck", merges each row's first savior into
 * a copy of the row, and swaps in HelperSaviorData for the slot with disp_order 4. It then adds
 * placeholder rows for empty slots 1 to 4 and sorts the rows by disp_order. CreateButton binds
 * list entry i to the i-th icon of the normal or tower set, and OnCreateButton fills that icon.
 * NextParty and LastParty change PartyNum, may clear the helper, and then call the inherited Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;//.Whereを使うのに必要

/// <summary>
/// Reuses four icon objects already placed in the scene instead of spawning buttons; list, layout
/// and btnmin come from ListPanelDbSaviorSelect.
/// </summary>
public class SaviorPartyPanel : ListPanelDbSaviorSelect
{

	public Text PartyNumberText;
	public GameObject PartyIcon1;
	public GameObject PartyIcon2;
	public GameObject PartyIcon3;
	public GameObject PartyIcon4;
	public GameObject TowerPartyIcon1;
	public GameObject TowerPartyIcon2;
	public GameObject TowerPartyIcon3;
	public GameObject TowerPartyIcon4;
	public Transform towerLayout;

	/// <summary>
	/// Deck number used in the query filter; it stays 0 until SetParty runs, and NextParty and
	/// LastParty keep it between 1 and 3.
	/// </summary>
	private int PartyNum = 0;
	private int PartyCount;
	public Sprite BrankImg;

	/// <summary>
	/// When non-null, this replaces whatever savior sits in slot 4 (disp_order 4), whether that
	/// slot is filled or empty.
	/// </summary>
	public Hashtable HelperSaviorData;
	/// <summary>
	/// When true, switching party clears the helper.
	/// </summary>
	public bool HelperChange;


	/// リストデータを生成し返します
	/// 
	protected override List<Hashtable> OnCreateList(string where, string order)
	{

		List<Hashtable> list = new List<Hashtable>();

		int speed = 0;

		var getDeck = GameManager.GetSql ("get_deck", null, null, 0, 0);

		var getDeckParty = GameManager.GetSql ("get_deck", "deck_id = " + PartyNum.ToString(), null, 0, 0);
		foreach (Hashtable row in getDeckParty) 
		{

			Hashtable	table;
			{
				
				// Hashtable.Clone is shallow, so new keys set on the copy do not touch the query
				// row, but nested objects are shared.
				table = (Hashtable)row.Clone ();
				Debug.Log ("<color=red>" + Json.Encode(row) + "</color>");

				// First() throws on an empty get_savior list, so each deck row needs at least one
				// savior.
				Hashtable savior = ((List <Hashtable>)table ["get_savior"]).First ();

				if((int)table["disp_order"] == 4 && HelperSaviorData != null)
				{
					List<Hashtable> temp = new List<Hashtable>();
					temp.Add (HelperSaviorData);
					table["get_savior"] = temp;
					Hashtable Hsavior = ((List <Hashtable>)table ["get_savior"]) [0];

					// The key loop below then copies every savior key, so for any key shared with
					// the row the savior's value wins.
					table ["weapon_id"] = Hsavior ["weapon_id"];
					table ["dress_id"] = Hsavior ["dress_id"];
					table ["class"] = Hsavior ["class"];
					table ["savior_id"] = Hsavior ["savior_id"];
					table ["favorite"] = Hsavior ["favorite"];
					foreach (var getkey in Hsavior.Keys)
					{
						
						table [getkey] = Hsavior [getkey];
					}
					// Indexing [0] needs a savior_mst row for this unit_id; if none exists, this
					// throws.
					var saviorMst = GameManager.GetSql ("savior_mst", "unit_id = " + (int)Hsavior ["unit_id"], null, 0, 0) [0];
					table ["savior_mst"] = saviorMst;
				}
				else{


					
					table ["weapon_id"] = savior ["weapon_id"];
					table ["dress_id"] = savior ["dress_id"];
					table ["class"] = savior ["class"];
					table ["savior_id"] = savior ["savior_id"];
					table ["favorite"] = savior ["favorite"];
					foreach (var getkey in savior.Keys)
					{
						
						table [getkey] = savior [getkey];
					}
					var saviorMst = GameManager.GetSql ("savior_mst", "unit_id = " + (int)savior ["unit_id"], null, 0, 0) [0];
					table ["savior_mst"] = saviorMst;
				}

				list.Add (table);
			}

			speed ++;
		}

		// Fills gaps so there are always slots 1 to 4. For example, a deck holding only slots 1
		// and 3 gets placeholders for 2 and 4; a placeholder is member_type 1 only in slot 1.
		for (var i = 1; i <= 4; i++) {
			if (!list.Where (data => (int)data ["disp_order"] == i).Any ()) {

				Hashtable tmpvalue = new Hashtable ();
				tmpvalue ["deck_id"] = PartyNum;
				tmpvalue ["disp_order"] = i;
				List<Hashtable> tmpList = new List<Hashtable>();
				// One null entry instead of an empty list, so later First() or [0] reads yield
				// null rather than throwing.
				tmpList.Add(null);
				tmpvalue ["get_savior"] = tmpList;
				tmpvalue ["member_type"] = i == 1 ? 1 : 2;
				// The helper also shows in slot 4 when the deck has no fourth member.
				if((int)tmpvalue["disp_order"] == 4 && HelperSaviorData != null)
				{
					List<Hashtable> temp = new List<Hashtable>();
					temp.Add (HelperSaviorData);
					tmpvalue["get_savior"] = temp;
					Hashtable Hsavior = ((List <Hashtable>)tmpvalue ["get_savior"]) [0];
				
					tmpvalue ["weapon_id"] = Hsavior ["weapon_id"];
					tmpvalue ["dress_id"] = Hsavior ["dress_id"];
					tmpvalue ["class"] = Hsavior ["class"];
					tmpvalue ["savior_id"] = Hsavior ["savior_id"];
					tmpvalue ["favorite"] = Hsavior ["favorite"];
					foreach (var getkey in Hsavior.Keys)
					{
					
						tmpvalue [getkey] = Hsavior [getkey];
					}
					var saviorMst = GameManager.GetSql ("savior_mst", "unit_id = " + (int)Hsavior ["unit_id"], null, 0, 0) [0];
					tmpvalue ["savior_mst"] = saviorMst;
				}
				list.Add (tmpvalue);
			}
		}

		// After sorting, list index equals disp_order minus 1, which maps entries onto
		// PartyIcon1..4 and makes index 3 the helper slot.
		list = list.OrderBy(data => (int)data ["disp_order"]).ToList();

		return list;
	}

	/// 重複しないボタン作成時に実行する処理
	/// 
	protected override void OnCreateButton (int i, GameObject btn)
	{
		if (!GameManager.isTowerQuest) {
			btn.transform.SetParent (layout);
		} else {
			btn.transform.SetParent (towerLayout);
		}
		btn.transform.localScale = Vector3.one;
		ListBtnIconSaviorSelect itemTmp = btn.GetComponent<ListBtnIconSaviorSelect> ();
		// The icons are reused, so Reset clears the previous state before Init.
		itemTmp.Reset ();
		itemTmp.Init (this, i);

		var saviorList = (List <Hashtable>)list[i]["get_savior"];
		Hashtable saviorData;
		// Null for a placeholder slot.
		saviorData = saviorList [0];
		itemTmp.SetSaviorData (saviorData);

		Hashtable table;
		table = ((List<Hashtable>)list [i] ["get_savior"]).First();
		if (table != null) {
			Debug.Log (Json.Encode (table));
			setButtonInfo (itemTmp, table);
		}
		else {
			// An empty slot shows BrankImg instead of a savior.
			itemTmp.GetComponent<Image> ().sprite = BrankImg;
		}

		// Only occupied slots get marks: the leader mark for member_type 1 and the assist mark for
		// slot 4.
		if (table != null) {
			if ((int)list [i] ["member_type"] == 1) {
				itemTmp.LayerLeaderMark.SetActive (true);
			}
			if ((int)list [i] ["disp_order"] == 4) {
				itemTmp.LayerAssistMark.SetActive (true);
			}
		}

		btn.name = "SaviorListBtn" + (i + 1);
	}

	/// <summary>
	/// Icons are fixed scene objects, so "deleting" only resets them.
	/// </summary>
	protected override void DeleteButton()
	{
		List<GameObject> PartyIconList;
		if (!GameManager.isTowerQuest) {
			PartyIconList = new List<GameObject> () {
				PartyIcon1,
				PartyIcon2,
				PartyIcon3,
				PartyIcon4
			};
		} else {
			PartyIconList = new List<GameObject> () {
				TowerPartyIcon1,
				TowerPartyIcon2,
				TowerPartyIcon3,
				TowerPartyIcon4
			};
		}
		if (list != null) {
			// Runs up to the larger of list.Count and btnmin.
			for (int i = 0; i < list.Count || i < btnmin; i++) {
				Transform btn = PartyIconList [i].transform;
				if (btn != null) {
					btn.GetComponent<ListBtnIconSaviorSelect> ().Reset ();
				}
			}
		}
	}

	protected override void CreateButton()
	{
		List<GameObject> PartyIconList;
		if (!GameManager.isTowerQuest) {
			PartyIconList = new List<GameObject> () {
				PartyIcon1,
				PartyIcon2,
				PartyIcon3,
				PartyIcon4
			};
		} else {
			PartyIconList = new List<GameObject> () {
				TowerPartyIcon1,
				TowerPartyIcon2,
				TowerPartyIcon3,
				TowerPartyIcon4
			};
		}
		int i = 0;
		for(; i < list.Count; i ++)
		{
			GameObject btn = PartyIconList [i];
			btn.SetActive (true);
			// Stores the bound icon in the row under "GameObject" before the icon is filled.
			list[i]["GameObject"] = btn;
			OnCreateButton(i, btn);
		}

		for(; i < btnmin; i ++)
		{
		}
	}

	override public void OnBtnTap(int id){
		// Index 3 is the helper slot; tapping it opens the helper friend page on this object's
		// ChangeQuest.
		if (id == 3) {
			GetComponent<ChangeQuest> ().HelperFriendPage (true);
		}
	}

	/// <summary>
	/// Long press opens details only for occupied slots; the third argument is false only when slot
	/// 4 shows helper data.
	/// </summary>
	override public void OnBtnLong(int id){
		var saviorList = (List <Hashtable>)list[id]["get_savior"];
		Hashtable saviorData;
		saviorData = saviorList [0];
		if (saviorData != null) {
			if(id != 3)
			{
				SaviorFunction.CreateSaviorDetail (list [id], GameObject.Find ("MainBodyPanel"), true, null);
			}
			else if(HelperSaviorData == null)
			{
				SaviorFunction.CreateSaviorDetail (list [id], GameObject.Find ("MainBodyPanel"), true, null);
			}
			else
			{
				SaviorFunction.CreateSaviorDetail (list [id], GameObject.Find ("MainBodyPanel"), false, null);
			}
		}
	}

	public void SetHelper(Hashtable saviorData){
		HelperSaviorData = saviorData;
	}

	public void SetParty(int num)
	{
		PartyNum = num;
		SetPartyName ();
	}
	public int GetParty()
	{
		return PartyNum;
	}

	public void NextParty()
	{
		PartyNum ++;
		// Wraps forward: 3 becomes 4, which resets to 1.
		if (PartyNum > 3) {
			PartyNum = 1;
		}
		SetParty (PartyNum);
		if (HelperChange) {
			SetHelper (null);
		}
		Init (null, null, null);
	}
	public void LastParty()
	{
		PartyNum --;
		// Wraps backward: 1 becomes 0, which resets to 3.
		if (PartyNum <= 0) {
			PartyNum = 3;
		}
		SetParty (PartyNum);
		if (HelperChange) {
			SetHelper (null);
		}
		Init (null, null, null);
	}

	void SetPartyName(){
		// D2 zero-pads the number, so 3 is shown as "PARTY 03".
		PartyNumberText.text = string.Format("PARTY {0:D2}",PartyNum);

	}
}
