/*
 * Builds all three parties as pages of a horizontal infinite scroll and handles taps on their
 * members. Init loads deck_id 1 to 3 with the same merging: each row takes its first savior's
 * fields, slot 4 takes HelperSaviorData when it is set, and missing slots get placeholders. The
 * three four-slot lists are then passed, together with this panel, to InfiniteScrollParty.Init.
 * OnUpdateItem fills one page node's four SaviorListBtn children until OnPostSetupItems sets
 * isSetuped, and after that it returns at once. The shown party number comes from
 * InfiniteScrollParty.partyNum. Tapping a non-helper member may first save the selected deck
 * through "update_deck" and then loads "Savior". SetHelper and SetHelperCancel move the content
 * 1000 units per page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;//.Whereを使うのに必要

/// パーティ表示のスクロールリストのスクリプト
/// 
[RequireComponent(typeof(InfiniteScroll))]
public class SaviorPartyScrollPanel : UIBehaviour, IInfiniteScrollSetup
{
	protected System.Action<Hashtable> onclick;
	/// <summary>
	/// False from Init until OnPostSetupItems; while false, OnUpdateItem fills nodes.
	/// </summary>
	private bool isSetuped = false;

	public Text PartyNumberText;
	public Transform towerLayout;

	/// <summary>
	/// Set by SetParty, but GetParty and the label read InfiniteScrollParty.partyNum instead.
	/// </summary>
	private int PartyNum = 0;
	private int PartyCount;
	public Sprite BrankImg;

	/// <summary>
	/// Indexed as list[page][slot]: page 0 to 2 matches deck_id 1 to 3, and slot 0 to 3 matches
	/// disp_order 1 to 4.
	/// </summary>
	public List<List<Hashtable>> list = new List<List<Hashtable>>();
	public Hashtable HelperSaviorData;
	public bool HelperChange;

	/// <summary>
	/// The first SetHelper or SetHelperCancel call positions pages from GameManager.deck_id; later
	/// calls use deck_id_tmp.
	/// </summary>
	public bool isFirst = true;
	void Start(){
		isFirst = true;
	}

	/// 表示処理
	///
	public virtual void Init(Action<Hashtable> onclick = null)
	{
		this.onclick = onclick;
		isSetuped = false;
		// Replaced, not cleared, so item callers holding the old list keep the old one.
		list = new List<List<Hashtable>> ();

		for (var page = 1; page <= 3; page++) {
			List<Hashtable> tmp = new List<Hashtable> ();

			var getDeckParty = GameManager.GetSql ("get_deck", "deck_id = " + page.ToString(), null, 0, 0);
			int speed = 0;
			foreach (Hashtable row in getDeckParty) 
			{
				Hashtable	table;
				{

					// Shallow copy; setting keys on it leaves the query row unchanged, and the
					// savior's keys overwrite same-named row keys below.
					table = (Hashtable)row.Clone ();
					Debug.Log ("<color=red>" + Json.Encode(row) + "</color>");

					Hashtable savior = ((List <Hashtable>)table ["get_savior"]).First ();

					if((int)table["disp_order"] == 4 && HelperSaviorData != null)
					{
						List<Hashtable> temp = new List<Hashtable>();
						temp.Add (HelperSaviorData);
						table["get_savior"] = temp;
						Hashtable Hsavior = ((List <Hashtable>)table ["get_savior"]) [0];

						table ["weapon_id"] = Hsavior ["weapon_id"];
						table ["dress_id"] = Hsavior ["dress_id"];
						table ["class"] = Hsavior ["class"];
						table ["savior_id"] = Hsavior ["savior_id"];
						table ["favorite"] = Hsavior ["favorite"];
						foreach (var getkey in Hsavior.Keys)
						{

							table [getkey] = Hsavior [getkey];
						}
						// Needs a savior_mst row for the unit_id; [0] throws if none exists.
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

					tmp.Add (table);
				}

				speed ++;
			}

			// Pads missing slots. For example, a deck with only slot 1 gets placeholder slots 2, 3
			// and 4; slot 4 takes the helper if one is set.
			for (var i = 1; i <= 4; i++) {
				if (!tmp.Where (data => (int)data ["disp_order"] == i).Any ()) {

					Hashtable tmpvalue = new Hashtable ();
					tmpvalue ["deck_id"] = page;
					tmpvalue ["disp_order"] = i;
					List<Hashtable> tmpList = new List<Hashtable>();
					// A single null entry, so readers of [0] or First() see an empty slot instead
					// of throwing.
					tmpList.Add(null);
					tmpvalue ["get_savior"] = tmpList;
					tmpvalue ["member_type"] = i == 1 ? 1 : 2;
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
					tmp.Add (tmpvalue);
				}
			}

			// Sorting makes the slot index equal disp_order minus 1, which OnUpdateItem and the
			// tap handlers rely on.
			tmp = tmp.OrderBy(data => (int)data ["disp_order"]).ToList();





			list.Add (tmp);

		}

		// Runs only after all three pages are built.
		GetComponent<InfiniteScrollParty> ().Init (onclick, this);

	}

	public virtual void OnPostSetupItems() {
		// Once setup is done, the parent FixedScrollRect is set to Unrestricted and further
		// OnUpdateItem calls do nothing.
		GetComponentInParent<FixedScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
		isSetuped = true;
	}

	public virtual void OnUpdateItem(int itemCount, GameObject obj) {

		if (isSetuped) {
			return;
		}


		// itemCount is the page index; the node must have children SaviorListBtn1 to
		// SaviorListBtn4.
		List<Hashtable> getlist = list[itemCount];
		for (var i = 0; i < 4; i++) {
			Transform btn = obj.transform.FindChild("SaviorListBtn" + (i + 1));
			InfiniteBtnIconPartySelect itemTmp = btn.GetComponent<InfiniteBtnIconPartySelect> ();
			itemTmp.Reset ();
			// Gives the icon its page and slot index; Reset first clears any earlier state on the
			// icon.
			itemTmp.Init (this, itemCount, i);

			var saviorList = (List <Hashtable>)getlist[i]["get_savior"];
			Hashtable saviorData;
			saviorData = saviorList [0];
			itemTmp.SetSaviorData (saviorData);

			Hashtable table;
			table = ((List<Hashtable>)getlist [i] ["get_savior"]).First();
			if (table != null) {
				Debug.Log (Json.Encode (table));
				SaviorFunction.setButtonInfo(itemTmp, table, false);
			} else {
				// An empty slot shows BrankImg.
				itemTmp.GetComponent<Image> ().sprite = BrankImg;
			}

			//リーダー等の表示
			if (table != null) {
				if ((int)getlist [i] ["member_type"] == 1) {
					itemTmp.LayerLeaderMark.SetActive (true);
				}
				if ((int)getlist [i] ["disp_order"] == 4) {
					itemTmp.LayerAssistMark.SetActive (true);
				}
			}

			// Sets the same node name on each pass, based on the page.
			obj.name = "PartyMemberNode" + (itemCount + 1);
		}
	}

	/// <summary>
	/// saviorId is the slot index. Slot 3 opens the helper friend page on "Canvas". Other slots go
	/// straight to "Savior" when the shown party is already GameManager.deck_id; otherwise BtnTapCo
	/// saves the deck first.
	/// </summary>
	public void OnBtnTap(int deckId, int saviorId)
	{
		GameManager.playSe ("se00", "1");
		if(saviorId == 3)
		{

			GameObject.Find("Canvas").GetComponent<ChangeQuest>().HelperFriendPage(true);
		}
		else{
			if (GameManager.deck_id != GetParty ()) {
				StartCoroutine (BtnTapCo ());
				return;
			}
			GameManager.helperSavior = HelperSaviorData;
			GameManager.BackContents = "BattlePage_Btn";
			LoadingLevel.Execution("Savior");
		}

		// Remembers the shown party so that a later SetHelper or SetHelperCancel scrolls back to
		// it. The early return skips this line, but BtnTapCo sets the same value itself.
		GameManager.deck_id_tmp = GetParty ();

	}

	IEnumerator BtnTapCo(){
		GameManager.deck_id_tmp = GetParty ();
		if (GameManager.deck_id_tmp != GameManager.deck_id) {

			Hashtable req2 = new Hashtable();
			req2["user_id"] = GameManager.userid;
			req2["select_deck_id"] = GameManager.deck_id_tmp;
			req2["deck_data"] = new List<Hashtable>();

			// The request carries every ref = 0 deck row for all decks, ordered by deck_id then
			// disp_order, along with select_deck_id.
			List<Hashtable> getDeck = GameManager.GetSql ("get_deck", "ref = 0", "order by deck_id,disp_order", 0, 0);
			foreach (Hashtable row in getDeck)
			{
				Hashtable tmpData = new Hashtable();
				tmpData["deck_id"] = row["deck_id"];
				tmpData["user_savior_id"] = row["user_savior_id"];
				tmpData["member_type"] = row["member_type"];
				tmpData["disp_order"] = row["disp_order"];
				((List<Hashtable>)req2["deck_data"]).Add(tmpData);
			}

			Connecting con = GameManager.GetConnecting();

			Hashtable res=null;
			//正常処理に帰ってくる
			yield return StartCoroutine(con.Ajax("update_deck",req2,(r)=>{ res = r; }));

			GameManager.ShowConnecting(false, true);
			//apiからresが帰っているか(正常処理)
			if (res.ContainsKey ("success") && (bool)res ["success"] == true) {

				// GameManager.deck_id changes only on a success reply; on failure it keeps its old
				// value, but navigation below still happens.
				GameManager.deck_id = GameManager.deck_id_tmp;

			}

		}
		// Reached both after saving and when the decks already match, so the helper is always
		// handed over before loading "Savior".
		GameManager.helperSavior = HelperSaviorData;
		GameManager.BackContents = "BattlePage_Btn";
		LoadingLevel.Execution("Savior");
		yield break;

	}

	public void OnBtnLong(int deckId, int saviorId)
	{
		// deckId is the page index here, not a deck_id value.
		List<Hashtable> getlist = list[deckId];

		var saviorList = (List <Hashtable>)getlist[saviorId]["get_savior"];
		Hashtable saviorData;
		saviorData = saviorList [0];
		if (saviorData != null) {
			if (saviorId != 3) {
				SaviorFunction.CreateSaviorDetail (getlist [saviorId], GameObject.Find ("MainBodyPanel"), true, null);
			} else if (HelperSaviorData == null) {
				SaviorFunction.CreateSaviorDetail (getlist [saviorId], GameObject.Find ("MainBodyPanel"), true, null);
			} else {
				SaviorFunction.CreateSaviorDetail (getlist [saviorId], GameObject.Find ("MainBodyPanel"), false, null);
			}
		}
	}

	public void SetHelper(Hashtable saviorData){
		HelperSaviorData = saviorData;


		// On the first call, deck 1, 2 or 3 maps to x = 0, -1000 or -2000, and any other value
		// gives 0. Later calls use deck_id_tmp, falling back to deck_id when it is 0, and leave
		// the position unchanged for values outside 1 to 3. deck_id_tmp is then reset to 0, so
		// each recorded value is used once.
		if(isFirst){
			if (GameManager.deck_id == 1) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			} else if (GameManager.deck_id == 2) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-1000, 0);
			} else if (GameManager.deck_id == 3) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-2000, 0);
			} else {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			}
			isFirst = false;
		}
		else{

			GameManager.deck_id_tmp = (GameManager.deck_id_tmp != 0) ? GameManager.deck_id_tmp : GameManager.deck_id;
			if (GameManager.deck_id_tmp == 1) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			} else if (GameManager.deck_id_tmp == 2) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-1000, 0);
			} else if (GameManager.deck_id_tmp == 3) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-2000, 0);
			}

			GameManager.deck_id_tmp = 0;
		}



	}

	/// <summary>
	/// Positions the pages exactly as SetHelper does but leaves HelperSaviorData unchanged.
	/// </summary>
	public void SetHelperCancel(){

		if(isFirst){
			if (GameManager.deck_id == 1) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			} else if (GameManager.deck_id == 2) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-1000, 0);
			} else if (GameManager.deck_id == 3) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-2000, 0);
			} else {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			}
			isFirst = false;
		}
		else{

			GameManager.deck_id_tmp = (GameManager.deck_id_tmp != 0) ? GameManager.deck_id_tmp : GameManager.deck_id;
			if (GameManager.deck_id_tmp == 1) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			} else if (GameManager.deck_id_tmp == 2) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-1000, 0);
			} else if (GameManager.deck_id_tmp == 3) {
				gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-2000, 0);
			}

			GameManager.deck_id_tmp = 0;
		}



	}

	public void PositionInit(){
		gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
	}

	public void SetParty(int num)
	{
		PartyNum = num;
		SetPartyName ();
	}
	public int GetParty()
	{
		// The scroll component owns the current page, so the party number follows the scroll
		// position.
		return GetComponent<InfiniteScrollParty> ().partyNum;
	}

	void SetPartyName(){
		PartyNumberText.text = string.Format("PARTY {0:D2}",GetParty());
	}


	/// <summary>
	/// Refreshes the label every frame so it follows the scroll.
	/// </summary>
	public void Update(){
		SetPartyName ();
	}

	public void NextParty()
	{
		// Sets firstTap on the parent FixedScrollRectParty even when the push below is skipped.
		transform.parent.GetComponent<FixedScrollRectParty>().firstTap = true;
		if (GameObject.Find ("DialogPanel") == null) {
			FixedScrollRect dest = transform.parent.GetComponent<FixedScrollRect>();

			// Pushes toward the next page only when no "DialogPanel" object exists and horizontal
			// speed is at most 200, so repeated taps during a fast scroll do not stack. For
			// example, a velocity of 0 becomes -2300.
			if (Mathf.Abs (dest.velocity.x) <= 200) {
				dest.velocity = dest.velocity + new Vector2 (-2300, 0);
			}
		}
	}
	public void LastParty()
	{
		transform.parent.GetComponent<FixedScrollRectParty>().firstTap = true;
		if (GameObject.Find ("DialogPanel") == null) {
			FixedScrollRect dest = transform.parent.GetComponent<FixedScrollRect>();
			if (Mathf.Abs (dest.velocity.x) <= 200) {
				// Mirror of NextParty: a push of +2300 moves toward the previous page.
				dest.velocity = dest.velocity + new Vector2 (2300, 0);
			}
		}
	}

}
