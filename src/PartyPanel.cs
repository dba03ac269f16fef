/*
 * Shows three party decks of four slots each as status buttons, lets the player assign, replace or
 * clear the savior in a slot, and sends the edited decks to the server. Awake collects the panels
 * and their MainImg containers. Init loads the button prefab and calls SetButton, which clears
 * every deck's container, builds the slot list from the local get_deck query padded with empty
 * placeholders, and adds one button per slot under its deck's container. A tap stores the slot's
 * row in tapBtnData before onclick runs, and SetParty writes into that same row, so a tap must
 * come first. ExecChange uploads the filled slots, reloads get_deck and then navigates through the
 * pressed button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

public class PartyPanel : ListPanelDbSaviorSelect
{
	/// <summary>
	/// partyMax bounds the deck ids (1 to 3) and the panel lookups, and dispOrderMax is the number
	/// of slots per deck.
	/// </summary>
	private int partyMax = 3;
	private int dispOrderMax = 4;

	public List<GameObject> partyMemberPanel;//パーティパネル配列
	public List<Transform> layoutList;

	/// <summary>
	/// Set by SetParty and cleared after a finished sync, so ExecChange only uploads when something
	/// was edited (or while tutorialid is below 9).
	/// </summary>
	private bool isChange;//交代保存フラグ

	/// <summary>
	/// Holds the very Hashtable stored in list, not a copy, so edits made through it also change
	/// list.
	/// </summary>
	public Hashtable tapBtnData;

	/// <summary>
	/// Sprite shown on empty slots.
	/// </summary>
	public Sprite brank;//空リストボタン画像

	public override void Init(GameObject header, System.Action onret, System.Action<Hashtable> onclick = null) {
		this.header = header;
		this.onret = onret;
		this.onclick = onclick;

		isChange = false;
		tapBtnData = null;

		tbtn = (GameObject)Resources.Load("Prefabs/SaviorStatus", typeof(GameObject));

		SetButton(null, null);
	}

	// Use this for initialization
	protected virtual void Awake () {

		string baseName = "PartyMemberPanel";
		for(int i = 1 ; i <= partyMax ; i++){

			// Looks up PartyMemberPanel1 to PartyMemberPanel3; a name that is not found is
			// skipped, and getLayout then indexes the panels that were found by deckId - 1.
			GameObject partyMemberPanel = GameObject.Find(baseName + i.ToString());
			if(partyMemberPanel != null){
				this.partyMemberPanel.Add(partyMemberPanel);
				layoutList.Add (partyMemberPanel.transform.FindChild("MainImg"));
			}
		}

	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		
	}

	//ボタンの配置
	protected override void SetButton(string where, string order) {
		// Old buttons are removed before the list is rebuilt, so they do not pile up under the
		// containers.
		DeleteButtonParty();

		list = OnCreateList(where, order);

		//最大数
		CreateButton();
	}

	protected override void CreateButton(){

		var i = 0;
		for (; i < list.Count; i++) {
			var btn = (GameObject)Instantiate(tbtn);
			btn.SetActive(true);
			list[i]["GameObject"] = btn;

			// The shared layout field is set here and read by OnCreateButton to parent the button,
			// so it must be set before that call.
			layout = getLayout((int)list[i]["deck_id"]);
			
			btn.GetComponent<Button>().onClick.AddListener(()=>{
				GetComponent<ClickDecision>().OnClick();
			});
			
			OnCreateButton (i, btn);
		}

		// ボタンがなくても今は大丈夫
		for (; i < btnmin; i++) {
		}
	}

	/*
	 * ボタン用リストの作成
	 */
	protected override List<Hashtable> OnCreateList(string where, string order) {
		var list = new List<Hashtable>();
		
		// Rows are cloned so that the key added later ("GameObject") does not touch the query
		// result; Hashtable.Clone is shallow, so the nested get_savior list is still shared.
		List<Hashtable> result = GameManager.GetSql ("get_deck", null, "order by deck_id,disp_order", 0, 0);
		foreach(Hashtable row in result) {
			Hashtable data = (Hashtable)row.Clone();
			Debug.Log ("<color=red>" + Json.Encode (row) + "</color>");
			list.Add(data);
		}

		//最大パーティ枠数分
		for(var deckId = 1 ; deckId <= partyMax; deckId++){
			for(var dispOrder = 1 ; dispOrder <= dispOrderMax ; dispOrder++){
				
				// Every (deck, slot) pair missing from the database gets a placeholder whose
				// get_savior list holds a single null, so FirstOrDefault returns null and the slot
				// counts as empty. For example, if the database holds only deck 1 slots 1 and 2,
				// ten placeholders are added, giving twelve rows.
				if (! list.Where ( data => (int)data ["deck_id"] == deckId && (int)data ["disp_order"] == dispOrder).Any ()) {
					var tmpData = new Hashtable();

					tmpData["deck_id"] = deckId;
					tmpData["disp_order"] = dispOrder;


					var getsavior_list = new List<Hashtable>();
					getsavior_list.Add(null);
					tmpData["get_savior"] = getsavior_list;

					// Slot 1 is the leader (member_type 1); the other slots get member_type 2.
					tmpData["member_type"] = (dispOrder ==  1)? 1 : 2;//リーダーか否か

					list.Add (tmpData);
				}
			}
		}
		// The sort puts the rows in deck order, then slot order. If each pair appears once, deck 2
		// slot 3 ends up at index 6, and that index becomes the button id.
		list = list.OrderBy(data => data["deck_id"])
					.ThenBy(data => data["disp_order"]).ToList();
		return list;
	}


	protected void DeleteButtonParty(){
		for(var i = 1 ; i <= partyMax; i++){
			// Points the shared layout field at each deck's container in turn before calling
			// base.DeleteButton.
			layout = getLayout(i);
			base.DeleteButton();
		}

	}

	//ボタン作成時の追加処理
	protected override void OnCreateButton(int i, GameObject btn) {
		ListBtnIconSaviorStatus statusbtn = btn.GetComponent<ListBtnIconSaviorStatus>();
		setStatusData(statusbtn, list[i],i);
		// SetParent with false keeps the prefab's local values, and the scale is then reset to
		// one.
		btn.transform.SetParent(layout, false);
		btn.transform.localScale = Vector3.one;
		var listbtnsavior = btn.GetComponent<ListBtnIconSaviorStatus>();
		listbtnsavior.Init(this, i);
		btn.name = "SaviorListBtn" + (i + 1);
	}

	void setStatusData(ListBtnIconSaviorStatus btnData,Hashtable data,int btnId){

		GameObject ListBtnSavior = btnData.LayerSaviorListBtn;
		GameObject LevelTable = btnData.LayerLvImg;
		GameObject NameTxt = btnData.LayerNameTxt;
		GameObject StatusImg = btnData.LayerStatusImg;
		GameObject SelectTxt = btnData.LayerSelectTxt;
		var savior = ListBtnSavior.GetComponent<ListBtnIconSaviorSelect>();

		// The first entry of get_savior is the slot's savior; null marks an empty slot.
		var saviorData = (((List<Hashtable>)data["get_savior"]).FirstOrDefault());

		// Both parts are reset first because SetParty refills the same button, and a slot can
		// change from filled to empty.
		btnData.Reset();
		savior.Reset();


		if(saviorData != null){//リストに保持しているアイテムを反映

			saviorData = GameManager.SaviorRevisionStatus(saviorData);

			ListBtnSavior.SetActive(true);
			LevelTable.SetActive(true);
			NameTxt.SetActive(true);
			StatusImg.SetActive(true);

			//名前
			NameTxt.GetComponent<Text>().text = ((Hashtable)saviorData["savior_mst"])["savior_name"].ToString();

			//レベル情報
			LevelTable.transform.FindChild("LvTxt 1").GetComponent<Text>().text = saviorData["level"].ToString();
			// The awake count picks which max-level column of savior_mst is shown.
			string MaxLevelropName = setMaxLevel((int)saviorData["awake"]);

			LevelTable.transform.FindChild("LvTxt 3").GetComponent<Text>().text = ((Hashtable)saviorData["savior_mst"])[MaxLevelropName].ToString();

			//ステータス情報
			StatusImg.transform.FindChild("StatusTxt 2").GetComponent<Text>().text = saviorData["hp"].ToString();
			StatusImg.transform.FindChild("StatusTxt 4").GetComponent<Text>().text = saviorData["ap"].ToString();
			StatusImg.transform.FindChild("StatusTxt 6").GetComponent<Text>().text = saviorData["atk"].ToString();
			StatusImg.transform.FindChild("StatusTxt 8").GetComponent<Text>().text = saviorData["def"].ToString();
			StatusImg.transform.FindChild("StatusTxt 10").GetComponent<Text>().text = saviorData["agl"].ToString();

			// Takes the first weapon_mst row for the savior's weapon and stores it on saviorData
			// so calcHit can read its weapon_type_id.
			Hashtable weaponMst = GameManager.GetSql ("weapon_mst", "weapon_id = " + Convert.ToInt64(saviorData["weapon_id"]).ToString(), null, 0, 0 )[0];
			Debug.Log("<color=blue>" + Json.Encode(weaponMst) + "</color>");
			saviorData["weapon_mst"] = weaponMst;
			float tmpHit = SaviorFunction.calcHit((int)saviorData["dex"],(int)saviorData["agl"],(int)((Hashtable)saviorData["weapon_mst"])["weapon_type_id"]);
			Debug.Log(tmpHit);
			// Any hit value below 1 is shown as 1; other values are floored. For example, 0.4
			// shows "1+" and 73.8 shows "73+".
			if(tmpHit < 1 ){
				tmpHit = 1;
			} else {
				tmpHit = Mathf.Floor(tmpHit);//切り捨て
			}

			StatusImg.transform.FindChild("StatusTxt 12").GetComponent<Text>().text = tmpHit.ToString() + "+";

			setButtonInfo(savior,saviorData);
			savior.SetSaviorData(saviorData);
			var longTap = savior.GetComponent<LongTapButton>();

			// Long tap is turned on for filled slots and off for empty ones in the else branch.
			if (longTap != null && !longTap.enabled) {
				longTap.enabled = true;
			}

			savior.Init(this, btnId);
		}else{//空リストだった場合
			ListBtnSavior.SetActive(true);
			SelectTxt.SetActive(true);
			savior.GetComponent<Image>().sprite = brank;
			var longTap = savior.GetComponent<LongTapButton>();
			if (longTap != null && longTap.enabled) {
				longTap.enabled = false;
			}
		}

		//リーダーマークon
		if((int)data["member_type"] == 1) {

			// The leader mark goes on member_type 1; otherwise slot 4 gets the assist mark.
			savior.LayerLeaderMark.SetActive(true);
			//アシストマークon
		} else if((int)data["disp_order"] == 4){
			savior.LayerAssistMark.SetActive(true);

		}


	}

	string setMaxLevel(int awake_count){

		string maxLevel = string.Empty;

		// For example, awake 2 gives awake_max_level2 and awake 1 gives awake_max_level1; 0 or any
		// other value (such as 3) falls back to max_level.
		switch (awake_count){

		case (2):
			maxLevel = "awake_max_level2";
			break;
		case (1):
			maxLevel = "awake_max_level1";
			break;
		case (0):
		default:
			maxLevel = "max_level";
			break;
		}

		return maxLevel;
	}

	//ボタンイベント
	public override void OnBtnTap(int id){
		// The index is stored on the row so that SetParty can redraw this button later.
		tapBtnData = list[id];
		tapBtnData["id"] = id;
		onclick (list[id]);
	}

	public override void OnBtnLong(int id){
		var data = (List<Hashtable>)list[id]["get_savior"];

		SaviorFunction.CreateSaviorDetail(data[0], GameObject.Find("MainBodyPanel"), true);
	}

	//パーティ決定ボタンタップ
	public void SetParty(Hashtable saviorData){
		// The flag is set even when the tap only clears a slot.
		isChange = true;

		//まだ空枠だった場合
		if((((List<Hashtable>)tapBtnData["get_savior"]).FirstOrDefault()) == null){ 
			List<Hashtable> array = new List<Hashtable>();
			array.Add (saviorData);
			tapBtnData["get_savior"] = array;
			tapBtnData["user_savior_id"] = saviorData["user_savior_id"];
		}else{
			//タップしたデータ取得
			var tmpData = ((List<Hashtable>)tapBtnData["get_savior"]).First();

			Debug.Log(tmpData);
			//変更元のボタンデータから今タップしたデータを排除
			if((Convert.ToInt64(tmpData["user_savior_id"])) == (Convert.ToInt64(saviorData["user_savior_id"]))){
				var array = new List<Hashtable>();
				array.Add(null);
				tapBtnData["get_savior"] = array;
				tapBtnData["user_savior_id"] = null;

			}else{
				List<Hashtable> array = new List<Hashtable>();
				array.Add (saviorData);
				tapBtnData["get_savior"] = array;
				tapBtnData["user_savior_id"] = saviorData["user_savior_id"];
			}
			

		}
		// Redraws only the tapped button, using the GameObject stored in CreateButton and the id
		// stored in OnBtnTap.
		setStatusData(((GameObject)tapBtnData["GameObject"]).GetComponent<ListBtnIconSaviorStatus>(), tapBtnData, (int)tapBtnData["id"]);
		
	}

	GameObject getPartyMemberPanel(int deckId){
		return partyMemberPanel[deckId - 1];
	}
	
	protected virtual Transform getLayout(int deckId){
		return this.layoutList[deckId - 1];
	}


	//リスト取得
	public List<Hashtable> getList(){
		return list;
	}

	public void ExecChange(GameObject btn){
		StartCoroutine (ExecChangeCoroutine (btn));
	}

	IEnumerator ExecChangeCoroutine(GameObject btn){
		// When nothing changed (and tutorialid is 9 or more), the upload is skipped and the code
		// goes straight to navigation.
		if (isChange || GameManager.tutorialid < 9) {
			var connectgo = GameManager.ShowConnecting (true, true);
			var req = new Hashtable ();
			var res = new Hashtable ();

			req ["user_id"] = GameManager.userid;
			req ["select_deck_id"] = GameManager.deck_id;

			req["deck_data"] = new List<Hashtable>();

			foreach (var row in list) {
				var tmpData = new Hashtable();

				// Empty slots are left out of deck_data.
				if(((List<Hashtable>)row["get_savior"]).FirstOrDefault() == null){
					continue;
				}

				tmpData["deck_id"] = row["deck_id"];
				tmpData["user_savior_id"] = row["user_savior_id"];
				tmpData["member_type"] = row["member_type"];
				tmpData["disp_order"] = row["disp_order"];

				var leaderData = list.Where (( data ) => {

					return (int)data["member_type"] == 1  && (int)data["deck_id"] == (int)tmpData["deck_id"];
				}).First();

				// If a filled slot's deck has no leader, a dialog shows the deck number as two
				// digits (for example 02), the overlay is hidden and nothing is sent.
				if((((List<Hashtable>)leaderData["get_savior"]).FirstOrDefault()) == null){
					var dlg = GameManager.ErrorDialog(transform);
					yield return StartCoroutine(dlg.Show(string.Format("パーティ{0:D2}のリーダーがセットされていません",tmpData["deck_id"]), "戻る"));
					GameManager.ShowConnecting(false);
					yield break;
				}

				((List<Hashtable>)req["deck_data"]).Add(tmpData);
			}

			yield return StartCoroutine(connectgo.GetComponent<Connecting>().Ajax ("update_deck", req, r => {
				res = r;
			}));

			Debug.Log(res["success"]);
			
			// On a failed upload, the dialog's callback returns to the savior page through
			// ChangeSavior.
			if (!(bool)res["success"]) {
				var dlg = GameManager.ErrorDialog(transform);
				yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (num)=>{
					GetComponent<ChangeSavior>().SaviorPage();
				}));
				GameManager.ShowConnecting(false);
				yield break;
			}

			Debug.Log("通信成功");

			Hashtable selectData = null;

			bool sqliteSuccess = false;

			if (GameManager.userdb == null)
				GameManager.userdb = new SqliteDatabase (GameManager.userdbpath);



			try {
				
				sqliteSuccess = true;
			} catch (Exception ex) {
				GameManager.userdb.transactionRollBack();
				Debug.Log (ex.Message);
				sqliteSuccess = false;
			}
			
			if (!sqliteSuccess) {
				var dlg = GameManager.ErrorDialog(transform);
				yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る"));
				yield break;
			}


			res = new Hashtable ();
			req = new Hashtable ();
			req ["user_id"] = GameManager.userid;

			//DL
			Connecting connectScript = connectgo.GetComponent<Connecting>();

			bool isSuccess = false;
			// Deck data is downloaded again after the update; after a two-second wait the overlay
			// is hidden and isChange is cleared.
			yield return StartCoroutine (connectScript.DlApi ("get_deck", req, r => {
				isSuccess = r;
			}));

			yield return new WaitForSeconds(2f);

			GameManager.ShowConnecting(false);
			isChange = false;

		}

		// Navigation depends on the button's name: BackBtn goes through BackStack, and any other
		// name goes through MenuFooterPanel. Its callback is cleared first. Any of the early exits
		// above returns before this point.
		if (btn.name == "BackBtn") {
			var back = btn.GetComponent<BackStack> ();
			back.setCallback (null);
			back.OnBack();
		} else {
			var footer = btn.GetComponent<MenuFooterPanel> ();
			footer.setCallback (null);
			footer.OnClick();
		}

	}
}
