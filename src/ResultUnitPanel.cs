/*
 * Fills a post-quest result screen with one card per list entry, reading the quest outcome from
 * GameManager.finish_quest and unit state from GameManager.savior_data. Init sets which exit
 * buttons appear, caches the supporter profile and sets the quest title, then calls the base
 * SetButton. OnCreateList turns finish_quest's savior_data into up to four row tables, and
 * OnCreateButton fills one card from each. Cards for units that can still level start LvUp, which
 * after a second redraws the card with the gained experience and stat increases. The supporter's
 * card instead gets a friend button, labelled by ExecFriendSearch and wired to ExecFriendRequest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ResultUnitPanel : ListPanelIcon {
	[SerializeField]
	private Text questName;

	[SerializeField]
	private GameObject SaviorList;

	/// <summary>
	/// Replaced in OnCreateButton by the supporter card's friend button; both friend coroutines
	/// read its Text child and Button from whatever it holds at that moment.
	/// </summary>
	[SerializeField]
	private GameObject FriendRequestBtn;

	[SerializeField]
	private Button AreaBtn;

	[SerializeField]
	private Button PrisonerQuestBtn;

	[SerializeField]
	private Button ReStartBtn;

	/// <summary>
	/// Index into GameManager.savior_data for the next non-empty card; OnCreateButton advances it
	/// once per card whose user_savior_id is not -1, so savior_data is read in the same order as
	/// those cards. It is zeroed in Start, not in Init.
	/// </summary>
	private int saviorCnt;

	/// <summary>
	/// Supporter profile from finish_quest, or null when the result has no supporter_data; a
	/// non-null value turns on the friend-card check in OnCreateButton.
	/// </summary>
	private Hashtable supporterData;

	// Use this for initialization
	void Start () {
		saviorCnt = 0;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public override void Init(GameObject header, System.Action onret, System.Action <Hashtable> onclick = null, int mode = 0, ListPanelIcon.MakeList onlist = null) {
		CheckUnlock ();
		supporterData = null;

		// Only entry "1" of supporter_data is read; the reset on the line above keeps a previous
		// result's supporter from lingering when the key is absent.
		Hashtable hashFinishQuest = (Hashtable)GameManager.finish_quest ["supporter_data"];
		if (null != hashFinishQuest) {
			Hashtable supporterHash = (Hashtable)hashFinishQuest["1"];
			supporterData = (Hashtable)supporterHash ["other_user_structure"];
		}

		questName.text = GameManager.quest_data ["quest_name"].ToString ();

		// tbtn is a base-class field, pointed at the card prefab before SetButton is called.
		tbtn = (GameObject)Resources.Load ("Prefabs/RizarudoStatus", typeof(GameObject));
		SetButton (null, null);
	}

	/// <summary>
	/// Returns at most four entries, taken from finish_quest's savior_data under the string keys
	/// "1", "2", ... in order. A pass adds the next entry when the deck row at the same position
	/// has disp_order equal to the pass number, or when savior_data still has more entries than
	/// were added. Example: three savior_data entries and no matching disp_order give keys "1",
	/// "2", "3"; the fourth pass fails because 3 &gt; 3 is false.
	/// </summary>
	protected override List<Hashtable> OnCreateList(string where, string order) {
		List<Hashtable> list = new List<Hashtable> ();

		//パーティ並び順情報取得
		List<Hashtable> deck = GameManager.GetSql ("get_deck", "deck_id = " + GameManager.deck_id.ToString (), null, 0, 0);


		//戦場後解放済みUNIT情報
		Hashtable hashTemp = (Hashtable)GameManager.finish_quest ["savior_data"];
		// With no savior_data the panel gets an empty list.
		if (hashTemp == null) { return list; }

		int j = 1;
		int k = 0;

		for (j = 1; j <= 4; j++) {
			if ((deck.Count > k && (int)deck [k] ["disp_order"] == j) || hashTemp.Count > k) {
				// A null user_savior_id is written back as 0 into the shared finish_quest table,
				// so the -1 check in OnCreateButton sees a number; 0 counts as a filled card.
				if (((Hashtable)hashTemp [(k + 1).ToString ()]) ["user_savior_id"] == null) {
					((Hashtable)hashTemp [(k + 1).ToString ()]) ["user_savior_id"] = 0;
				}
				list.Add ((Hashtable)hashTemp [(k + 1).ToString ()]);
				k++;
			}
		}

		return list;
	}

	/// <summary>
	/// Fills card btn for list entry i. An entry with user_savior_id -1 is blanked; every other
	/// entry is paired with GameManager.savior_data[saviorCnt], which then advances, the
	/// supporter's card included.
	/// </summary>
	protected override void OnCreateButton(int i, GameObject btn) {

	GetComponent<ClickDecision>().SetAddListener(btn);

		Button btnIcon = btn.transform.FindChild ("SaviorListBtn").GetComponent<Button>();
		Text TxtLv = btn.transform.FindChild ("LvImg/LvTxt 1").GetComponent<Text> ();
		Text TxtMaxLv = btn.transform.FindChild ("LvImg/LvTxt 3").GetComponent<Text> ();
		Text TxtName = btn.transform.FindChild ("NameTxt").GetComponent<Text> ();
		Text TxtExp = btn.transform.FindChild ("StatusImg/UpStatusTxt 14").GetComponent<Text> ();
		Text TxtNextExp = btn.transform.FindChild ("StatusImg/UpStatusTxt 16").GetComponent<Text> ();
		Text textLp = btn.transform.FindChild ("StatusImg/UpStatusTxt 2").GetComponent<Text> ();
		Text textLpPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 17").GetComponent<Text> ();
		Text textSp = btn.transform.FindChild ("StatusImg/UpStatusTxt 4").GetComponent<Text> ();
		Text textSpPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 18").GetComponent<Text> ();
		Text textAtk = btn.transform.FindChild ("StatusImg/UpStatusTxt 6").GetComponent<Text> ();
		Text textAtkPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 19").GetComponent<Text> ();
		Text textDef = btn.transform.FindChild ("StatusImg/UpStatusTxt 8").GetComponent<Text> ();
		Text textDefPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 20").GetComponent<Text> ();
		Text textSpd = btn.transform.FindChild ("StatusImg/UpStatusTxt 10").GetComponent<Text> ();
		Text textSpdPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 21").GetComponent<Text> ();
		Image barExp = btn.transform.FindChild ("StatusImg/BarBaseImg/EXPBar").GetComponent<Image> ();
		Image imgPrison = btn.transform.FindChild ("PrisonImg").GetComponent<Image> ();
		Image imgLvUp = btn.transform.FindChild ("LvUpImg").GetComponent<Image> ();
		Button btnFriend = btn.transform.FindChild ("FriendBtn").GetComponent<Button> ();
		Image imgStatusBase = btn.transform.FindChild ("StatusImg").GetComponent<Image> ();

		if (System.Convert.ToInt32 (list [i] ["user_savior_id"]) != -1) {

			// The savior_data entry is cloned before SaviorRevisionStatus, so the values shown
			// here come from a copy; LvUp later revises the stored entry itself.
			Hashtable playData = (Hashtable)GameManager.savior_data[saviorCnt].Clone ();
			playData = GameManager.SaviorRevisionStatus (playData, false, true);

			Hashtable saviorMst = (Hashtable)playData["savior_mst"];

			Hashtable data = (Hashtable)list [i] ["savior_structure"];
			Hashtable getSaviorData = SaviorFunction.convertSaviorData (data);
			// Prisoner state comes from the quest result entry, not from savior_data.
			playData["prisoner"] = getSaviorData["prisoner"];

			// Only the first matching weapon_mst row is used.
			Hashtable weaponMst = GameManager.GetSql ("weapon_mst",  "weapon_id = " + playData ["weapon_id"].ToString (),null,0,0)[0];
			playData ["weapon_mst"] = weaponMst;

			TxtLv.text = playData ["level"].ToString ();

			//最大から算出、成長データから最大Lv取得
			int maxLv = 0;
			// awake 0, 1 and 2 pick the base, first or second awakened cap; any other value leaves
			// maxLv at 0, which the check below then treats as already at the cap.
			if((int)playData["awake"] == 0){
				maxLv = (int)saviorMst["max_level"];
			}else if((int)playData["awake"] == 1){
				maxLv = (int)saviorMst["awake_max_level1"];
			}else if((int)playData["awake"] == 2){
				maxLv = (int)saviorMst["awake_max_level2"];
			}
			TxtMaxLv.text = (maxLv).ToString();
			TxtName.text = saviorMst["savior_name_yomi"].ToString();


			//全体の経験値を取得、現在の経験値と次のレベルまでの経験値を算出
			List<Hashtable> saviorGrowMst = GameManager.GetSql ("savior_grow_mst",  "class = " + playData ["class"] + " and ref != 0" ,"order by level_data__level",0,0);
			int sumExp = 0;
			int nowExp = 0;
			int nextExp = 0;
			foreach ( Hashtable level in saviorGrowMst ) {
				if ((int)GameManager.savior_data [saviorCnt] ["level"] == (int)level ["level"] - 1) {
					nowExp = (int)GameManager.savior_data [saviorCnt] ["exp"] - sumExp;
					nextExp = (int)level ["exp"];
					break;
				} else {
					sumExp += (int)level ["exp"];
				}
			}

			//最大Lvの場合
			bool bLvMax = false;
			// At or above the cap both numbers become the cap row's exp, so the bar is full, and
			// bLvMax later keeps LvUp from starting.
			if((int)GameManager.savior_data [saviorCnt] ["level"] >= maxLv){
				Hashtable maxExpHash = GameManager.GetSqlOne ("savior_grow_mst",  "class = " + playData ["class"] + " and level_data__level = " + maxLv + " and ref != 0" ,null,0);
				nowExp = (int)maxExpHash["exp"];
				nextExp =(int)maxExpHash["exp"];
				bLvMax = true;
			}
			TxtExp.text = nowExp.ToString ();
			TxtNextExp.text = nextExp.ToString ();
			barExp.fillAmount = System.Convert.ToSingle(nowExp) / System.Convert.ToSingle(nextExp);

			//ステータス表示
			textLp.text = playData["hp"].ToString();
			textSp.text = playData["ap"].ToString();
			textAtk.text = playData["atk"].ToString();
			textDef.text = playData["def"].ToString();
			textSpd.text = playData["agl"].ToString();

			//囚われでなければ
			if(System.Convert.ToInt32 (getSaviorData ["prisoner"]) == 0){
				imgPrison.gameObject.SetActive(false);
			}

			// Gain texts and the level-up image start hidden; LvUp shows them only when the level
			// rose.
			textLpPlus.gameObject.SetActive (false);
			textSpPlus.gameObject.SetActive (false);
			textAtkPlus.gameObject.SetActive (false);
			textDefPlus.gameObject.SetActive (false);
			textSpdPlus.gameObject.SetActive (false);
			imgLvUp.gameObject.SetActive (false);

			if(supporterData != null){
				Hashtable savior_structure = (Hashtable)supporterData ["savior_structure"];

				//フレンド判定
				if(System.Convert.ToInt32 (savior_structure ["user_savior_id"]) == System.Convert.ToInt32 (list [i] ["user_savior_id"])) {

					Text TxtImage = btn.transform.FindChild ("LvImg/LvTxt 2").GetComponent<Text> ();

					//画像処理
					imgStatusBase.gameObject.SetActive (false);
					TxtLv.gameObject.SetActive (false);
					TxtImage.gameObject.SetActive (false);
					btnFriend.gameObject.SetActive(true);

					btnFriend.onClick.AddListener (() => {
						FriendBtn();
					});
					// Kept so the friend coroutines can relabel this button later.
					FriendRequestBtn = btnFriend.gameObject;

					imgPrison.gameObject.SetActive (false);
					TxtName.text = supporterData ["nickname"].ToString();
					TxtMaxLv.text = supporterData ["rank"].ToString();

					StartCoroutine (ExecFriendSearch());
				}else{
					btnFriend.gameObject.SetActive(false);
					
					// Prisoners and units already at the cap get no level-up pass; saviorCnt is
					// passed by value, so the coroutine keeps this card's index after the field is
					// incremented below.
					if( (int)getSaviorData["prisoner"] != 1){
						if(!bLvMax){
							StartCoroutine (LvUp(i,btn,saviorCnt));
						}
					}
				}
			}else{
				btnFriend.gameObject.SetActive(false);

				if( (int)getSaviorData["prisoner"] != 1){
					if(!bLvMax){
						StartCoroutine (LvUp(i,btn,saviorCnt));
					}
				}
			}

			// Advanced for every non-empty card, friend card included, which keeps savior_data in
			// step with the list.
			saviorCnt++;


			//対象
			SaviorFunction.setButtonInfo(btnIcon.GetComponent<ListBtnIconSaviorSelect>(),playData,false);
			btnIcon.GetComponent<ListBtnIconSaviorSelect>().SetSaviorData( getSaviorData );

		}else{

			//表示なしの場合
			Image imgLv = btn.transform.FindChild ("LvImg").GetComponent<Image> ();
			imgStatusBase.gameObject.SetActive (false);
			TxtName.gameObject.SetActive (false);
			imgLvUp.gameObject.SetActive (false);
			btnFriend.gameObject.SetActive(false);
			imgPrison.gameObject.SetActive (false);

			imgLv.gameObject.SetActive (false);

		}
			
		// layout is the base class's card container; passing false keeps the prefab's local
		// placement instead of its world position.
		btn.transform.SetParent(layout,false);
		btn.transform.localScale = Vector3.one;
		btn.name = "SaviorListBtn" + ( i + 1 );
	}

	// Lv UP処理
	public IEnumerator LvUp(int i,GameObject btn, int saviorCnt) {
		// Waits a second, then redraws card btn for list entry i from the result entry: level,
		// cap, experience after adding finish_quest's get_savior_exp, and each stat with its
		// difference from the savior_data entry. The saviorCnt parameter hides the field of the
		// same name.
		yield return new WaitForSeconds (1);

		Button btnIcon = btn.transform.FindChild ("SaviorListBtn").GetComponent<Button>();
		Text TxtLv = btn.transform.FindChild ("LvImg/LvTxt 1").GetComponent<Text> ();
		Text TxtMaxLv = btn.transform.FindChild ("LvImg/LvTxt 3").GetComponent<Text> ();
		Text TxtExp = btn.transform.FindChild ("StatusImg/UpStatusTxt 14").GetComponent<Text> ();
		Text TxtNextExp = btn.transform.FindChild ("StatusImg/UpStatusTxt 16").GetComponent<Text> ();
		Text textLp = btn.transform.FindChild ("StatusImg/UpStatusTxt 2").GetComponent<Text> ();
		Text textLpPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 17").GetComponent<Text> ();
		Text textSp = btn.transform.FindChild ("StatusImg/UpStatusTxt 4").GetComponent<Text> ();
		Text textSpPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 18").GetComponent<Text> ();
		Text textAtk = btn.transform.FindChild ("StatusImg/UpStatusTxt 6").GetComponent<Text> ();
		Text textAtkPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 19").GetComponent<Text> ();
		Text textDef = btn.transform.FindChild ("StatusImg/UpStatusTxt 8").GetComponent<Text> ();
		Text textDefPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 20").GetComponent<Text> ();
		Text textSpd = btn.transform.FindChild ("StatusImg/UpStatusTxt 10").GetComponent<Text> ();
		Text textSpdPlus = btn.transform.FindChild ("StatusImg/UpStatusTxt 21").GetComponent<Text> ();
		Image barExp = btn.transform.FindChild ("StatusImg/BarBaseImg/EXPBar").GetComponent<Image> ();
		Image imgLvUp = btn.transform.FindChild ("LvUpImg").GetComponent<Image> ();

		Hashtable data = (Hashtable)list [i] ["savior_structure"];
		Hashtable getSavior = SaviorFunction.convertSaviorData (data);
		getSavior = GameManager.SaviorRevisionStatus (getSavior, false, true);

		// The shared savior_data entry is replaced by its revised status, so the stat differences
		// below compare revised values on both sides.
		GameManager.savior_data [saviorCnt] = GameManager.SaviorRevisionStatus (GameManager.savior_data [saviorCnt], false, true);

		Hashtable saviorMst = (Hashtable)getSavior["savior_mst"];

		Hashtable weaponMst = GameManager.GetSql ("weapon_mst",  "weapon_id = " + getSavior ["weapon_id"].ToString (),null,0,0)[0];
		getSavior ["weapon_mst"] = weaponMst;

		TxtLv.text = getSavior ["level"].ToString ();

		//最大から算出、成長データから最大Lv取得
		int maxLv = 0;
		if((int)getSavior["awake"] == 0){
			maxLv = (int)saviorMst["max_level"];
		}else if((int)getSavior["awake"] == 1){
			maxLv = (int)saviorMst["awake_max_level1"];
		}else if((int)getSavior["awake"] == 2){
			maxLv = (int)saviorMst["awake_max_level2"];
		}
		TxtMaxLv.text = (maxLv).ToString();



		//全体の経験値を取得、後で足す経験値で現在の経験値を算出
		List<Hashtable> saviorGrowMst = GameManager.GetSql ("savior_grow_mst",  "class = " + getSavior ["class"] + " and ref != 0" ,"order by level_data__level",0,0);
		int sumExp = 0;
		int nowExp = 0;
		int getExp = 0;
		// Same walk as in OnCreateButton, taking savior_data's level and exp as the state before
		// the gain.
		foreach ( Hashtable level in saviorGrowMst ) {
			if ((int)GameManager.savior_data [saviorCnt] ["level"] == (int)level ["level"] - 1) {
				nowExp = (int)GameManager.savior_data [saviorCnt] ["exp"] - sumExp;
				break;
			} else {
				sumExp += (int)level ["exp"];
			}
		}

		//戦場後経験値取得
		getExp = nowExp + (int)GameManager.finish_quest ["get_savior_exp"];

		int afterExp = getExp;
		int afterNextExp = 0;
		int count = 0;
		// Walks forward from the current level, subtracting each next level's requirement while
		// the total covers it; the first row it cannot cover gives the remaining progress and that
		// row's requirement. Example: level 2 with 30 exp and 200 gained gives 230; the level-3
		// row (150) leaves 80 and count becomes 1; the level-4 row (200) goes negative, so the
		// card shows 80 of 200. If every row is covered, afterNextExp stays 0.
		foreach ( Hashtable level in saviorGrowMst ) {
			if ((int)GameManager.savior_data [saviorCnt] ["level"] + count == (int)level ["level"] - 1) {
				afterExp -= (int)level ["exp"];
				if (afterExp < 0) {
					afterExp = getExp;
					afterNextExp = (int)level ["exp"];
					break;
				} else {
					getExp = afterExp;
					count++;
				}
			}
		}

		SaviorFunction.setButtonInfo(btnIcon.GetComponent<ListBtnIconSaviorSelect>(),getSavior,false);

		//最大Lvの場合
		if((int)getSavior["level"] >= maxLv){
				Hashtable maxExpHash = GameManager.GetSqlOne ("savior_grow_mst",  "class = " + getSavior ["class"] + " and level_data__level = " + maxLv + " and ref != 0" ,null,0);
				afterExp = (int)maxExpHash["exp"];
				afterNextExp =(int)maxExpHash["exp"];
		}
		TxtExp.text = afterExp.ToString ();
		TxtNextExp.text = afterNextExp.ToString ();
		barExp.fillAmount = System.Convert.ToSingle(afterExp) / System.Convert.ToSingle(afterNextExp);

		//ステータス算出
		textLp.text = getSavior["hp"].ToString();
		// Each gain is the result stat minus the savior_data stat, written as "(+n)".
		textLpPlus.text = "(+" + (System.Convert.ToInt32(getSavior["hp"]) - System.Convert.ToInt32(GameManager.savior_data[saviorCnt]["hp"])).ToString() + ")";
		textSp.text = getSavior["ap"].ToString();
		textSpPlus.text = "(+" + (System.Convert.ToInt32(getSavior["ap"]) - System.Convert.ToInt32(GameManager.savior_data[saviorCnt]["ap"])).ToString() + ")";
		textAtk.text = getSavior["atk"].ToString();
		textAtkPlus.text = "(+" + (System.Convert.ToInt32(getSavior["atk"]) - System.Convert.ToInt32(GameManager.savior_data[saviorCnt]["atk"])).ToString() + ")";
		textDef.text = getSavior["def"].ToString();
		textDefPlus.text = "(+" + (System.Convert.ToInt32(getSavior["def"]) - System.Convert.ToInt32(GameManager.savior_data[saviorCnt]["def"])).ToString() + ")";
		textSpd.text = getSavior["agl"].ToString();
		textSpdPlus.text = "(+" + (System.Convert.ToInt32(getSavior["agl"]) - System.Convert.ToInt32(GameManager.savior_data[saviorCnt]["agl"])).ToString() + ")";

		//レベルアップ時の表示
		if(System.Convert.ToInt32 (getSavior ["level"]) > System.Convert.ToInt32 (GameManager.savior_data [saviorCnt] ["level"])) {
			textLpPlus.gameObject.SetActive (true);
			textSpPlus.gameObject.SetActive (true);
			textAtkPlus.gameObject.SetActive (true);
			textDefPlus.gameObject.SetActive (true);
			textSpdPlus.gameObject.SetActive (true);
			imgLvUp.gameObject.SetActive (true);
		}
	}

	//クリア画面開放情報
	public void CheckUnlock() {

		// With area_data in the result only the area button is shown. Otherwise the restart button
		// shows unless the quest's quest_mst row has quest_type 2, and a missing row still shows
		// it. The prisoner quest button is hidden in both branches.
		Hashtable hashFinishQuest = (Hashtable)GameManager.finish_quest["unlock_data"];

		Hashtable hashFinishArea = (Hashtable)GameManager.finish_quest["area_data"];

		if (null != hashFinishArea) {

			ReStartBtn.gameObject.SetActive (false);
			AreaBtn.gameObject.SetActive (true);
			PrisonerQuestBtn.gameObject.SetActive (false);

		} else {

			Hashtable questMst = GameManager.GetSqlOne ("quest_mst", "quest_id = " + GameManager.quest_id, null, 0 );

			//リスタート
			ReStartBtn.gameObject.SetActive (questMst == null || (int)questMst["quest_type"] != 2 );

			AreaBtn.gameObject.SetActive (false);
			PrisonerQuestBtn.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Listener on the supporter card's friend button; the request runs as a coroutine.
	/// </summary>
	public void FriendBtn() {
		StartCoroutine (ExecFriendRequest());
	}


	#region フレンド申請
	/// <summary>
	/// Sends a friend request for the supporter's user_id with type 1 while the connecting overlay
	/// is up. On failure it shows the server's userMessage when error_data is present, or a generic
	/// message, and hides the overlay only when the dialog returns. On success it waits two
	/// seconds, refreshes friend data through get_friend with status 0, then labels the button as
	/// applied and disables it.
	/// </summary>
	public IEnumerator ExecFriendRequest() {

		//通信設定
		GameObject connection = GameManager.ShowConnecting (true,true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		req["request_user_id"] = supporterData["user_id"];
		req["type"] = 1;

		// The callback replaces res, so the checks below read the server's response.
		yield return StartCoroutine (connection.GetComponent<Connecting> ().Ajax ("request_friend", req, (r) => {
			res = r;
		}));

		Debug.Log (res["success"]);

		//通信失敗時はダイアログを出してリターンする
		if (false == (bool)res ["success"]) {

			ErrorDialog2 dlg = GameManager.ErrorDialog(transform);

			yield return StartCoroutine(dlg.Show(
			res.ContainsKey("error_data") ? System.Convert.ToString(((Hashtable)res["error_data"])["userMessage"]) : "通信が失敗しました" ,
			"一覧に戻る",null,null,
				(int num) => {
					GameManager.ShowConnecting (false, true);
				}
			));
			yield break;
		}

		Debug.Log ("通信成功");
		yield return new WaitForSeconds (2.0f);
		//フレンド情報更新
		Connecting connectingScript = connection.GetComponent<Connecting> ();
		Hashtable data = new Hashtable ();
		data ["status"] = 0;
		yield return StartCoroutine (connectingScript.DlApi ("get_friend",data,null));

		//ボタン操作
		Text friendBtnTxt = FriendRequestBtn.transform.FindChild ("Text").GetComponent<Text> ();
		friendBtnTxt.text = "申請済み";
		FriendRequestBtn.GetComponent<Button> ().interactable = false;
		GameManager.ShowConnecting (false, true);
	}
	#endregion

	#region フレンドステータス
	/// <summary>
	/// Asks the server for the supporter's friend status by friend_id and labels the friend button:
	/// 0 leaves it clickable for a request, 1 to 4 disable it with a matching label, and any other
	/// value leaves it as it was. On failure a generic error dialog is shown and the overlay is
	/// hidden when it closes.
	/// </summary>
	public IEnumerator ExecFriendSearch() {

		//通信設定
		GameObject connection = GameManager.ShowConnecting (true,true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		req["friend_id"] = supporterData["friend_id"].ToString();

		yield return StartCoroutine (connection.GetComponent<Connecting> ().Ajax ("search_friend", req, (r) => {
			res = r;
		}));

		Debug.Log (res["success"]);

		//通信失敗時はダイアログを出してリターンする
		if (false == (bool)res ["success"]) {

			ErrorDialog2 dlg = GameManager.ErrorDialog(transform);

			yield return StartCoroutine(dlg.Show(
				"通信に失敗しました",
				"一覧に戻る",null,null,
				(int num) => {
					GameManager.ShowConnecting (false, true);
				}
			));
			yield break;
		}

		Debug.Log ("通信成功");

		GameManager.ShowConnecting (false, true);

		//ボタン操作
		Text friendBtnTxt = FriendRequestBtn.transform.FindChild ("Text").GetComponent<Text> ();
		switch((int)res["friend_status"]){
		case 0:
			friendBtnTxt.text = "フレンド申請";
			FriendRequestBtn.GetComponent<Button> ().interactable = true;
			break;
		case 1:
			friendBtnTxt.text = "既にフレンド";
			FriendRequestBtn.GetComponent<Button> ().interactable = false;
			break;
		case 2:
			friendBtnTxt.text = "申請中";
			FriendRequestBtn.GetComponent<Button> ().interactable = false;
			break;
		case 3:
			friendBtnTxt.text = "承認待ち";
			FriendRequestBtn.GetComponent<Button> ().interactable = false;
			break;
		case 4:
			friendBtnTxt.text = "ペナルティ中";
			FriendRequestBtn.GetComponent<Button> ().interactable = false;
			break;
		}
	}
	#endregion
}
