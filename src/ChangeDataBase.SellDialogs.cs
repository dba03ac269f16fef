/*
 * Runs the sell flow, the present-box claim and result dialogs, the achievement bulk-reward
 * dialogs and the possession count, and provides Unix time helpers. Selling goes SellValueCheck,
 * then SellConfirmationPage, then SellEndPage, which waits for SellPanel.ExecSell and chooses the
 * end view or a list page from isSuccess. A claim goes ReceiveDialogPage3, then receivePresentbox,
 * then ReceiveDialogPage2, then a coroutine that applies the received data, downloads the box
 * again and redraws it. A bulk achievement claim collects the status-1 entries from the current
 * tab, sends them in one request, marks matches as received and refreshes the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面遷移や表示する内容を変えるためのクラス。
/// </summary>
public partial class ChangeDataBase : OHBehaviour
{
	#region function

	/// <summary>
	/// 売却終了画面遷移
	/// </summary>
    public void SellMainEndPage()
    {
        // Hides the sell dialog layers. The list page is reopened only when SellPanel reports
        // possession 0, and its type picks the item list or the equipment list; any other value
        // leaves the page underneath as it was.
        Dialog_Panel.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);

        SellPanel sellPanel = GetComponent<SellPanel>();

        Debug.Log("possession : " + sellPanel.possession);
        if(sellPanel.possession == 0)
        {
            if (sellPanel.type == OHDefines.DataType.Item)
            {
                ItemPage();
            }
            if (sellPanel.type == OHDefines.DataType.Accessory)
            {
                EquipmentPage();
            }
        }
    }

	/// <summary>
	/// 資産管理画面の数値をチェックする。
	/// </summary>
	public void SellValueCheck()
	{
		//売却指定数を取得
		InputField inputField = Sell_Panel.FindDeep("SaleInputField").GetComponent<InputField>();
		string text = inputField.text;
		int item_num;
		// Input that is not an integer is ignored with no message.
		if (!int.TryParse(text, out item_num))
		{
			return;
		}
		// Only counts above 10 are refused: 10 passes, and 0 or negative counts also go on to
		// confirmation.
		if (item_num > 10)
		{
			// 10個以上が指定された場合はダイアログを表示する。
			//「10個までしか売却できません」
			StartCoroutine(GameManager.ErrorDialog(transform).Show("10個までしか売却できません", "はい", null, null, (num) =>
			{
			}));
		}
		else
		{
			SellConfirmationPage();
		}
	}

	/// <summary>
	/// 売却確認画面遷移
	/// </summary>
	public void SellConfirmationPage()
	{
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(true);
		SellMain_Panel.SetActive(false);
		SellConfirmation_Panel.SetActive(true);
		SellEnd_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);

		// SellPanel.Confirmation runs before the item labels below are filled.
		SellPanel sellPanel = GetComponent<SellPanel>();
		sellPanel.Confirmation();

        //売却タイプで遷移変数を初期化する
        if(sellPanel.type == OHDefines.DataType.Item)
        {
            // Awakening materials take their name from awake_material_name and other items from
            // item_name, both read from itemMst.
            if (!(bool)itemMst["is_awake"])
            {
                Item_Txt_b_text.text = itemMst["item_name"].ToString();
            }
            else
            {
                Item_Txt_b_text.text = itemMst["awake_material_name"].ToString();
            }

            // The amount is read from the input only while saleVal is not yet positive. For
            // example, salePrice 50 and input "3" give saleVal 3 and totalPrice 150.
            if (saleVal <= 0)
            {
                saleVal = int.Parse(saleInputField.text);
                totalPrice = salePrice * saleVal;
                Sale_Txt2_text.text = saleVal.ToString();
            }
        }
	}

	/// <summary>
	/// 売却終了画面遷移
	/// </summary>
	public void SellEndPage()
	{
		// The sale runs in a coroutine so the panels change only after ExecSell has finished.
		StartCoroutine(SellEndPageCoroutine ());
	}
	public IEnumerator SellEndPageCoroutine ()
	{
		SellPanel sellPanelScript = GetComponent<SellPanel>();
		// 実際に売却を行う
		yield return StartCoroutine(sellPanelScript.ExecSell());

		sellPanelScript = GetComponent<SellPanel>();

		SellMain_Panel.SetActive(false);
		SellConfirmation_Panel.SetActive(false);

		Debug.Log ("<color=red>" + sellPanelScript.isSuccess.ToString () + "</color>");

		// The end panel's item label is filled for items whatever the result, using the same name
		// rule as the confirmation step.
		if (sellPanelScript.type == OHDefines.DataType.Item)
		{
			// 元のアイテム名を
			if (!(bool)itemMst ["is_awake"]) {
				Item_Txt_c_text.text = itemMst ["item_name"].ToString ();
			} else {
				Item_Txt_c_text.text = itemMst ["awake_material_name"].ToString ();
			}
		}
		// 売却に失敗した場合（アイテム表示数が0個になったり、命の宝玉表示数が0になった場合など
		if (!sellPanelScript.isSuccess)
		{
			// アイテム一覧画面を表示する
			if (sellPanelScript.type == OHDefines.DataType.Item)
			{
				ItemPage();
			}
			if (sellPanelScript.type == OHDefines.DataType.Accessory)
			{
				EquipmentPage();
			}
		}
		else
		{
			Dialog_Panel.SetActive (true);
			Savior_Panel2.SetActive (false);
			Memorial_Panel2.SetActive (false);
			Sell_Panel.SetActive (true);
			SellMain_Panel.SetActive (false);
			SellConfirmation_Panel.SetActive (false);
			SellEnd_Panel.SetActive (true);
			User_Panel2.SetActive (false);
			Friend_Panel2.SetActive (false);
			TransferBase_Panel.SetActive (false);
			SupportDialog_Panel.SetActive (false);
		}
	}

	/// <summary>
	/// プレゼントボックス受取確認画面遷移
	/// </summary>
	public void ReceiveDialogPage()
	{
		// Nothing opens when the box is empty.
		if (presentBox.Count == 0)
		{
			return;
		}

		Present_Dialog.SetActive (true);
		ReceiveDialog_Main.SetActive (true);
		ReceiveDialog_Main2.SetActive (false);

		//受取項目のサマリ文字列を取得する
		string text = string.Empty;
		// Totals data_num per data_type, indexed directly by the type value, so every data_type
		// must be below OHDefines.DATA_TYPE.Length. For example, two type-3 rows with 2 and 5 give
		// one line with type 3's label, "：7" and the 個 counter.
		int[] dataSummary = new int[OHDefines.DATA_TYPE.Length];
		for (int i = 0; i < dataSummary.Length; i++)
		{
			dataSummary [i] = 0;
		}

		for (int i = 0; i < presentBox.Count; i++) {
			Hashtable presentBoxTable = presentBox [i];
			dataSummary [System.Convert.ToInt32 (presentBoxTable ["data_type"])] += System.Convert.ToInt32 (presentBoxTable ["data_num"]);
		}

		for (int i = 0; i < dataSummary.Length; i++)
		{
			if (dataSummary [i] > 0) {
				text += OHDefines.DATA_TYPE [i] + "：" + dataSummary [i];
				// Type 1 takes the counter 人, type 7 takes no counter, and every other type takes
				// 個.
				if (i == 1) {
					text += "人";
				} else if (i != 7) {
					text += "個";
				}
				text += "\n";
			}
		}

		ReceiveDialog_Main.FindDeep ("PresentText").GetComponent<Text> ().text =text;
	}

	/// <summary>
	/// プレゼントボックス画面遷移
	/// </summary>
	public void ReceiveDialogPage2( Hashtable res)
	{
		// Rebuilds the present screen with the result view ReceiveDialog_Main2 instead of the
		// confirmation view, then applies the server response.
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(true);
		DBList_Panel.SetActive(true);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(true);
		PresentBace_Panel.SetActive(true);
		Present_Dialog.SetActive (true);
		Present_Dialog.SetActive (true);
		Present_Dialog.SetActive (true);
		ReceiveDialog_Main.SetActive (false);
		ReceiveDialog_Main2.SetActive (true);
		Notification_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		Equipment_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		Possession_Panel.SetActive (false);
		Memorial_Panel.SetActive (false);
		SupportMenu_Panel.SetActive (false);
		User_Panel.SetActive (false);
		Friend_Panel.SetActive (false);
		Credit_Panel.SetActive (false);
		Agreement_Panel.SetActive (false);
		Help_Panel.SetActive (false);
		Support_Panel.SetActive (false);
		if (TransferGuid_Panel != null) {
			TransferGuid_Panel.SetActive (false);
		}
		PrivacyPolicy_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		Dialog_Panel.SetActive (false);
        
		//cloneが生成される前に呼びだす必要があったがためこっちで呼び出している
		// 内容を反映する。
		setReceiveDialogPage (res);
	}

	/// <summary>
	/// プレゼントボックス受取結果を反映する。受け取った物を取り直し、残りのプレゼントで一覧を作り直す。
	/// </summary>
	private void setReceiveDialogPage(Hashtable res)
	{
		StartCoroutine(setReceiveDialogPageCoroutine(res));
	}

	private IEnumerator setReceiveDialogPageCoroutine(Hashtable res)
	{
		// A response with no success key, or with success false, only shows the
		// communication-failed dialog; nothing is applied and the list is not refreshed.
		if (!res.ContainsKey("success") || !(bool)res["success"])
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
			yield return StartCoroutine(dlg.Show("通信が失敗しました", "閉じる", null, null, null));
			yield break;
		}

		GameManager.ShowConnecting(true, true);
		// Received goods are applied first; then the box is downloaded again and reread with the
		// same filter as GetPresentBox. This path does not trim to present_max_num or reset the
		// page, and initPresentDataToPage pulls the page back if the list has shrunk.
		yield return StartCoroutine(DlPresent(res));

		GameManager.ShowConnecting(true, true);
		yield return StartCoroutine(Present_Panel.GetComponent<Connecting>().DlApi("get_presentbox", null));
		GameManager.ShowConnecting(false, true);
		presentBox = GameManager.GetSql("get_presentbox", "expire != 0", "order by id desc", 0, 0);
		ShowPresentPage();
	}

	/// <summary>
	/// プレゼントボックスを受け取る。
	/// </summary>
	/// <param name="updateData">Update data.</param>
	private IEnumerator DlPresent(Hashtable updateData)
	{
		// Each category key in the response starts its own download, one after another. Savior
		// rows are inserted one at a time from their savior_structure.
		Connecting con = Present_Panel.GetComponent<Connecting>();

		bool updateMaster = false;

		//救世主
		if (updateData.ContainsKey ("savior_data")) {
			Hashtable savior_data = (Hashtable)updateData ["savior_data"];
			foreach (Hashtable row in savior_data.Values) {
				yield return StartCoroutine (GameManager.InsertSingleSaviorStruct (this, (Hashtable)row ["savior_structure"]));
			}
		}

		//アイテム
		if (updateData.ContainsKey("item_data")){
			yield return StartCoroutine(con.DlApi("get_item",null,(bool r)=>{
				updateMaster = r;
			}));
		}

		//命の宝玉
		if(updateData.ContainsKey("mix_material_data")){
			yield return StartCoroutine(con.DlApi("get_mix_material",null,(bool r)=>{
				updateMaster = r;
			}));
		}

		//覚醒素材
		if(updateData.ContainsKey("awake_material_data")){
			yield return StartCoroutine(con.DlApi("get_awake_material",null,(bool r)=>{
				updateMaster = r;
			}));
		}

		//召喚素材データ
		if (updateData.ContainsKey("summon_material_data")){
			yield return StartCoroutine(con.DlApi("get_summon_material",null,(bool r)=>{
				updateMaster = r;
			}));
		}

		//装備データ
		if(updateData.ContainsKey("accessory_data")){
			yield return StartCoroutine(con.DlApi("get_accessory",null,(bool r)=>{
				updateMaster = r;
			}));
		}

		//ゴールド、ダイアモンド
		if(updateData.ContainsKey("gold")){
			// Gold and diamond are replaced by the server's totals, not added to, and must arrive
			// as boxed ints for these casts.
			GameManager.gold = (int)updateData["gold"];
		}

		if(updateData.ContainsKey("diamond")){
			GameManager.diamond = (int)updateData["diamond"];
		}

		// Hides the overlay that setReceiveDialogPageCoroutine showed before calling this.
		GameManager.ShowConnecting(false, true);
		yield return null;
	}

	/// <summary>
	/// プレゼントボックス受取画面遷移
	/// </summary>
	public void ReceiveDialogPage3()
	{
		//選択したデータを調べる。
		Hashtable presentboxData = new Hashtable ();
		// Requests every present in presentBox, which after GetPresentBox holds at most
		// present_max_num entries. The payload has "present_data" as a list of one-key tables
		// holding "present_id", which is the shape receivePresentbox reads.
		List<Hashtable> easyData = new List<Hashtable> ();
		presentboxData ["present_data"] = easyData;

		for (int i = 0; i < presentBox.Count; i++) {
			Hashtable boxData = presentBox [i];

			int presentId = (int)boxData ["id"];
			Debug.Log ("id:" + presentId);

			Hashtable hashId = new Hashtable ();
			hashId ["present_id"] = presentId;
			easyData.Add (hashId);
		}
			
		//コルーチン開始
		StartCoroutine(receivePresentbox(presentboxData));
	}
	/// <summary>
	/// Switches the open present dialog to its result view without touching any other panel.
	/// </summary>
	private void ReceiveDialogPage3a()
	{
		Present_Dialog.SetActive (true);
		ReceiveDialog_Main.SetActive (false);
		ReceiveDialog_Main2.SetActive (true);
	}

	/// <summary>
	/// プレゼントボックス受取完了画面遷移
	/// </summary>
	public void ReceiveDialogEndPage()
	{
		// Closes the dialog and navigates only when the box is now empty. When the screen was
		// entered from Present_Btn, it calls BackStack.OnBack on the footer back button; otherwise
		// it goes to DBMenuPage.
		Present_Dialog.SetActive (false);
		if (presentBox.Count == 0)
		{
			if (!resultBackContents.Equals ("Present_Btn"))
			{
				DBMenuPage ();
			} else {
				Button result = GameObject.Find ("MainFooterPanel/BackBtn").GetComponent<Button> ();
				if (result != null) {
					result.GetComponent<BackStack> ().OnBack ();
				}
			}
		}
	}
	/// <summary>
	/// プレゼントボックス売却確認画面遷移
	/// </summary>
	public void SaleDialogPage()
	{
		// Shows the present screen with the first sale view; Present_Dialog and Dialog_Panel stay
		// hidden.
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(true);
		DBList_Panel.SetActive(true);
		Achievement_Panel.SetActive (false);
		Present_Panel.SetActive(true);
		PresentBace_Panel.SetActive(true);
		Present_Dialog.SetActive (false);
		SaleDialog_Main.SetActive (true);
		SaleDialog_Main2.SetActive (false);
		Notification_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		Equipment_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		Possession_Panel.SetActive (false);
		Memorial_Panel.SetActive (false);
		SupportMenu_Panel.SetActive (false);
		User_Panel.SetActive (false);
		Friend_Panel.SetActive (false);
		Credit_Panel.SetActive (false);
		Agreement_Panel.SetActive (false);
		Help_Panel.SetActive (false);
		Support_Panel.SetActive (false);
		if (TransferGuid_Panel != null) {
			TransferGuid_Panel.SetActive (false);
		}
		PrivacyPolicy_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		Dialog_Panel.SetActive (false);
	}

	/// <summary>
	/// プレゼントボックス売却画面遷移
	/// </summary>
	public void SaleDialogPage2()
	{
		// Moves to the second sale view within the same screen.
		SaleDialog_Main.SetActive (false);
		SaleDialog_Main2.SetActive (true);
	}

	/// <summary>
	/// プレゼントボックス売却画面から戻る
	/// </summary>
	public void SaleDialogEndPage()
	{
	}

	/// <summary>
	/// 一括受けとり確認ウィンドウ
	/// </summary>
	public void AchievementDialog2Page()
	{
		Achievement_Dialog2.SetActive (true);
	}

	/// <summary>
	/// 一括受けとり確認ウィンドウ（閉じる）
	/// </summary>
	public void AchievementDialog2EndPage()
	{
		Achievement_Dialog2.SetActive (false);
		Barrier_Panel.SetActive (false);
	}

	/// <summary>
	/// 一括受けとり完了ウィンドウ
	/// </summary>
	public void AchievementDialog1Page(string reward)
	{
		// Barrier_Panel stays on until AchievementDialog1EndPage or AchievementDialog2EndPage
		// turns it off. The text is found by name, which needs the dialog to be active first, as
		// the line above ensures.
		Achievement_Dialog1.SetActive (true);
		Barrier_Panel.SetActive(true);
		Debug.Log("AchievementDialog1Page");
		Text achievementText1 = GameObject.Find("ConfirmationText 1").GetComponent<Text> ();

		achievementText1.text = "ボーナスを受け取りしました。\n " + reward;
	}

	/// <summary>
	/// 一括受けとり完了ウィンドウ（閉じる）
	/// </summary>
	public void AchievementDialog1EndPage()
	{
		Achievement_Dialog1.SetActive (false);

		// 宝石数の取得
		List<Hashtable> defineMstList = GameManager.GetSql("define_mst", "id = 3");

		// Row 3 of define_mst supplies the diamond threshold for the follow-up window; without the
		// table the method returns here with Barrier_Panel still on.
		if(defineMstList == null){
			Debug.Log("<color='red'>defineMstList is Null</color>");
			return;
		}

		int tapValue = 0;
		Debug.Log("<color='green'>defineMstList.count="+ defineMstList.Count +"</color>");
		// Exactly one row is required; otherwise the threshold stays 0 and any positive diamond
		// count opens the second window.
		if (defineMstList.Count == 1) {
			tapValue = (int)defineMstList [0] ["value"];
			Debug.Log("defineMst:id=3, "+tapValue);
		} 

		//宝石の数が表示させる判定より以上なら
		if ( GameManager.diamond >  tapValue) {
			// The test is strictly greater: with a threshold of 5, 6 diamonds open the second
			// window and keep the barrier, while 5 diamonds remove the barrier.
			AchievementDialog2Page();
		} else {
			Barrier_Panel.SetActive (false);
		}
	}

	/// <summary>
	/// ソートダイアログ画面遷移
	/// </summary>
	public void SortDialogPage()
	{
		SortDialog_Panel.SetActive (true);
	}

	/// <summary>
	/// ソートダイアログから戻る
	/// </summary>
	public void SortDialogEndPage()
	{
		SortDialog_Panel.SetActive (false);
	}

	/// <summary>
	/// アチーブメントIDを配列より検索する
	/// </summary>
	/// <returns>見つかった配列番号</returns>
	/// <param name="achievementId">アチーブメントID</param>
	private int FindIndex( ref List<object> dataList, int achievementId)
	{
		// Linear search that returns the first position whose achievement_id matches and whose
		// index entry is not null, or -1 if none does.
		for (int i = 0; i < dataList.Count; ++i) {
			Hashtable data = (Hashtable)dataList [i];
			UnityEngine.Debug.Log ("achievement_id= " + data ["achievement_id"] + ", status=" + data ["status"]);
			if ((int)data ["achievement_id"] == achievementId && (data["index"]!=null)) {
				UnityEngine.Debug.Log ("FindIndex=" + i);
				return i;
			}
		}
		UnityEngine.Debug.Log ("FindIndex:Undefine");
		return -1;
	}

	/// <summary>
	/// 一括receive用
	/// </summary>
	/// <param name="api">Api.</param>
	/// <param name="reward">Reward.</param>
	/// <param name="data">Data.</param>
	public void getAchievementRewardAll(string api, string reward, Hashtable data)
	{
		UnityEngine.Debug.Log ("getAchievementRewardAll->");

		// The callback needs both status 200 and success true; any other response goes to
		// ErorrDialogPage.
		GameManager.Ajax(api, data
			, (Hashtable req, Hashtable res) => {
				print(api + "=" + Json.Encode(res));
				if ((int)res["status"] == 200 && (bool)res["success"]) {
					//报酬を受取ったアチーブメントデータ
					List<object> _dataList = (List<object>)res["achievement_data"];
					UnityEngine.Debug.Log ("->dataList.Count= " + _dataList.Count);
					for (int i = 0; i < _dataList.Count; i++) {
						int achievementId = (int)((Hashtable)_dataList[i])["achievement_id"];
						UnityEngine.Debug.Log ("achievement_id= " + achievementId);
						int ii = -1;
						int index = -1;
						// ステータスを受取済みに更新
						if (achievementSelectTabIndex == 0) {
							// Entries are looked up in the list of whichever tab is selected when
							// the response arrives. The stored index names the node,
							// AchievementListNode followed by that index.
							ii = FindIndex(ref dailyMissionDataList, achievementId);
							if (ii > -1) {
								index = (int)((Hashtable)dailyMissionDataList [ii])["index"];
							}
						} else {
							ii = FindIndex(ref achievementDataList, achievementId);
							if (ii > -1) {
								index = (int)((Hashtable)achievementDataList [ii])["index"];
							}
						}
						UnityEngine.Debug.Log ("IndexOf=" + ii);

						if (ii > -1) {
							GameObject achievementList = GameObject.Find ("AchievementListScrollView" + (achievementSelectTabIndex + 1) + "/AchievementListContent/AchievementListNode" + index);
							// A missing node ends the whole callback, so later entries, the list
							// refresh and the completion dialog are all skipped.
							if (achievementList == null) {
								UnityEngine.Debug.Log ("#01");
								return;
							}
							UnityEngine.Debug.Log ("getAchievementRewardAll:#" + i + ":" + achievementList.name);
							// ステータスを受取済みに更新
							if (achievementSelectTabIndex == 0) {
								//報酬可能フラグ 0:ミッション中 1:報酬可能 2:報酬受取済み
								((Hashtable)dailyMissionDataList [ii]) ["status"] = 2; 
							} else {
								((Hashtable)achievementDataList [ii]) ["status"] = 2; 
							}
						}
						// achievementReward runs for every returned entry, whether or not it was
						// found in the local list.
						achievementReward ((Hashtable)_dataList [i]);
					}
					//対象リストの最後まで確認が終わったので、UIのアップデートを行う。
					if (achievementSelectTabIndex == 0) {
						// Redraws from the updated list so the claimed rows show status 2.
						setAchievementList (ref dailyMissionDataList);
					} else {
						setAchievementList (ref achievementDataList);
					}
					UnityEngine.Debug.Log ("reward=" + reward);
					// reward is the text collected by AchievementReceiptAll, not a value read from
					// the response.
					AchievementDialog1Page (reward);
				} else {
					ErorrDialogPage (res);
				}
			}
		);
	}

	/// <summary>
	/// DailyMissionタブの受け取りを行う。
	/// ①表示中のリストから、受け取り可能な報酬を集める。
	/// ②1つ以下の場合は、単発受け取り処理を行う。
	/// ③それ以外なら、複数受け取り処理を行う。
	/// </summary>
	public void AchievementReceiptAllPage()
	{
		UnityEngine.Debug.Log ("AchievementReceiptAllPage->");
		//表示しているページによって処理を変える
		if (achievementSelectTabIndex == 0) {
			AchievementReceiptAll (ref dailyMissionDataList);
		} else {
			AchievementReceiptAll (ref achievementDataList);
		}
	}
	/// <summary>
	/// 報酬可能となっているアチーブメントをピックアップして
	/// </summary>
	/// <param name="dataList">Data list.</param>
	private void AchievementReceiptAll( ref List<object> dataList)
	{
		// リストがヌルなら何もしない
		if (dataList == null) {
			UnityEngine.Debug.Log ("<-AchievementReceiptAllPage");
			return;
		}
		//データリスト
		List<object> achievementDataList = new List<object> ();
		string receiveReward = string.Empty;
		//サーバ約定の受け取り数上限を超えぬよう見張る
		int max = dataList.Count >= ACHIEVEMENT_LIST_DATA_MAX ? ACHIEVEMENT_LIST_DATA_MAX : dataList.Count;

		int tapValue = 1;

		// Only the first max entries are scanned: with 30 entries and a limit of 20, rows 21 to 30
		// are not claimed in this request.
		for (int i = 0; i < max; i++) {
			UnityEngine.Debug.Log ("AchievementReceiptAllPage:#0" + i);
			Hashtable achievementData = (Hashtable)dataList [i];
			// A null entry stops the whole collection and nothing is sent.
			if (achievementData == null) {
				UnityEngine.Debug.Log ("achievementData(" + i + ") is Null");
				return;
			}
			//実行したアチーブメント情報
			int achievementId = (int)achievementData ["achievement_id"];
			//報酬受取状況（0:未達成 1:未受取 2:受取済み）
			int rewardStatus = (int)achievementData ["status"];
			//報酬未受取状態なら
			if (rewardStatus == 1) {
				Hashtable data = new Hashtable ();
				//アチーブメントをリストに登録
				data ["achievement_id"] = achievementId;
				achievementDataList.Add (data);
				// Nodes are numbered from 1, so list position i maps to AchievementListNode(i+1)
				// in the current tab's scroll view. A missing node also stops the collection.
				GameObject achievement = GameObject.Find ("AchievementListScrollView" + (achievementSelectTabIndex + 1) + "/AchievementListContent/AchievementListNode" + (i + 1));
				if (achievement == null) {
					UnityEngine.Debug.Log ("#01");
					return;
				}
				UnityEngine.Debug.Log ("ReceiptAll:#0" + i + ", " + achievement.name);

				Text obj = achievement.FindDeep ("BonusTxt").GetComponent<Text> ();
				if (obj == null) {
					UnityEngine.Debug.Log ("#03");
					return;
				}
				// Reward texts are joined with newlines, so "A" then "B" become "A\nB", which the
				// completion dialog shows later.
				if (!string.IsNullOrEmpty (receiveReward)) {
					receiveReward += "\n";
				}
				UnityEngine.Debug.Log ("ReceiptAll:#0" + i + ", " + obj.text);
				receiveReward += obj.text;
				UnityEngine.Debug.Log ("ReceiptAll:#0" + i + ", "+ receiveReward);
			}
			if(rewardStatus != 2) {
				++tapValue;
			}
		}

		// No request is sent when nothing can be claimed.
		if (string.IsNullOrEmpty (receiveReward)) {
			return;
		}
		//受け取りパネル動作の為に必要な引数ﾊｯｼｭ
		Hashtable data_ht = new Hashtable ();
		data_ht ["achievement_data"] = achievementDataList;
		//受け取り動作を実行させる（各ページ別で実施する)
		try {
			// Tab 0 uses the daily-mission API and other tabs the achievement API. The try covers
			// only starting the request; on an exception the connecting overlay is hidden if one
			// is found, and the message is shown.
			if(achievementSelectTabIndex == 0) getAchievementRewardAll ("get_daily_mission_reward", receiveReward, data_ht);
			else getAchievementRewardAll ("get_achievement_reward", receiveReward, data_ht);
		}catch (System.Exception e) {
			GameObject connecting = GameObject.Find("Connecting");
			if (connecting != null) {
				GameManager.ShowConnecting (false, true);
			}
			ShowDialog (e.Message, "OK");

		}


	}

	/// <summary>
	/// 全アイテムの所持数を出す。
	/// </summary>
	private void InventoryListPage()
	{   //具象装備
		// Each owned accessory row of a ref = 0 master adds one, whether it is equipped
		// (user_savior_id non-zero) or not, so three copies add three.
		List<Hashtable> equipList = GameManager.GetSql("accessory_mst", "ref = 0", "order by accessory_id");
		// 装備
		int equipCount = 0;
		foreach (Hashtable equipMst in equipList) {//具象装備はマスタ情報だけ取得(IDしか使わなかったので)
			Debug.Log ("<color=blue>" + Json.Encode (equipMst) + "</color>");
			List<Hashtable> accessoryList = GameManager.GetSql("get_accessory", "ref = 0 and accessory_id = " + equipMst ["accessory_id"]);
			Debug.Log ("名前：" + equipMst ["accessory_name"]+"  個数："+ accessoryList.Count);
			if (accessoryList.Count > 0)
			{//該当の具象装備がプレイヤー情報に存在するなら;
			 //具象装備は単数所持か複数所持かわからないのでループさせて数える
				int equipCount1 = 0;
				int equipCount2 = 0;
				foreach (Hashtable accesory in accessoryList) {
					int userSaviorId = (int)accesory["user_savior_id"];
					if (userSaviorId != 0)//救世主を装備していて
					{
						equipCount++;
					} else {
						equipCount1++;
					}
				}
				if (equipCount1 != 0) {
					equipCount2 = equipCount1;
				}

				equipCount += equipCount2;
			}
		}

		// Items, summon materials and awakening materials add one per kind whose first owned row
		// has a non-zero num, not the quantity. For example, 5 of one item and 0 of another add 1.
		List<Hashtable> itemList = GameManager.GetSql("item_mst", "ref = 0", "order by item_id");
		// 素材
		foreach (Hashtable itemMst in itemList) {
			Debug.Log ("<color=red>" + Json.Encode (itemMst) + "</color>");
			List<Hashtable> getItemData = GameManager.GetSql("get_item", "ref = 0 and item_id = " + itemMst ["item_id"]);
			if (getItemData.Count > 0)
			{
				Debug.Log ("<color=blue>" + Json.Encode (getItemData [0]) + "</color>");
				Hashtable getItem = getItemData [0];
				if ((int)getItem ["num"] == 0) {
					continue;
				}else{
					equipCount++;
				}
			}
		}

		List<Hashtable> summonList = GameManager.GetSql("summon_material_mst", "ref = 0", "order by summon_material_id");
		// 素材（召喚）
		foreach (Hashtable summonMst in summonList) {
			Debug.Log ("<color=red>" + Json.Encode (summonMst) + "</color>");
			List<Hashtable> getSummonData = GameManager.GetSql("get_summon_material", "ref = 0 and summon_material_id = " + summonMst ["summon_material_id"]);
			if (getSummonData.Count > 0)
			{
				Debug.Log ("<color=blue>" + Json.Encode (getSummonData [0]) + "</color>");
				Hashtable getSummon = getSummonData [0];
				if ((int)getSummon ["num"] == 0) {
					continue;
				}else{
					equipCount++;
				}
			}
		}

		List<Hashtable> awakeList = GameManager.GetSql("awake_material_mst", "ref = 0", "order by awake_material_id");
		// 素材（覚醒）
		foreach (Hashtable awakeMst in awakeList) {
			Debug.Log ("<color=red>" + Json.Encode (awakeMst) + "</color>");
			List<Hashtable> getAwakeData = GameManager.GetSql("get_awake_material", "ref = 0 and awake_material_id = " + awakeMst ["awake_material_id"]);
			if (getAwakeData.Count > 0)
			{
				Debug.Log ("<color=blue>" + Json.Encode (getAwakeData [0]) + "</color>");
				Hashtable getAwake = getAwakeData [0];
				if ((int)getAwake ["num"] == 0) {
					continue;
				}else{
					equipCount++;
				}
			}
		}

		Debug.Log("<color=red>Sum Possession=" + equipCount + "</color>");

		// SelectHelp picks the header that shows the total: 4, 7 and 8 write to ItemList_Panel, 5
		// to EquipmentList_Panel, and any other value, such as 6 from PossessionPage, to
		// Possession_Panel. The limit shown is item_max_num in every case.
		switch (GameManager.SelectHelp) {

		case 4://アイテム
			ItemList_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 2").GetComponent<Text> ().text = equipCount.ToString();
			ItemList_Panel.transform.FindChild ("AffiliationImg"+"/AffiliationTxt 4").GetComponent<Text> ().text = GameManager.item_max_num.ToString();
			break;
		case 5://装備
			EquipmentList_Panel.transform.FindChild ("AffiliationImg"+"/AffiliationTxt 2").GetComponent<Text> ().text = equipCount.ToString();
			EquipmentList_Panel.transform.FindChild ("AffiliationImg"+"/AffiliationTxt 4").GetComponent<Text> ().text = GameManager.item_max_num.ToString();
			break;
		case 7://アイテムリストから
			ItemList_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 2").GetComponent<Text> ().text = equipCount.ToString();
			ItemList_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 4").GetComponent<Text> ().text = GameManager.item_max_num.ToString();
			break;
		case 8://アイテムリストから
			ItemList_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 2").GetComponent<Text> ().text = equipCount.ToString();
			ItemList_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 4").GetComponent<Text> ().text = GameManager.item_max_num.ToString();
			break;
		default://何でもない時所持アイテムリストから
			Possession_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 2").GetComponent<Text> ().text = equipCount.ToString();
			Possession_Panel.transform.FindChild ("AffiliationImg" + "/AffiliationTxt 4").GetComponent<Text> ().text = GameManager.item_max_num.ToString();
			break;
		}
	}

	/// <summary>
	/// 現在時刻をunixTimeで取得する
	/// </summary>
	/// <returns>現在のunixTime</returns>
	public static long Now()
	{
		// Whole seconds between UNIX_EPOCH and the current UTC time.
		return FromDateTime(System.DateTime.UtcNow);
	}

	/// <summary>
	/// unixTimeをDateTimeへ変換する
	/// </summary>
	/// <returns>変換した値</returns>
	/// <param name="unixTime">UnixTime型時刻</param>
	public static System.DateTime FromUnixTime(long unixTime)
	{
		// Adds the seconds to UNIX_EPOCH and converts to local time, so the result's Kind is
		// Local.
		return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
	}

	/// <summary>
	/// DateTimeをunixTimeへ変換する
	/// </summary>
	/// <returns>変換した値</returns>
	/// <param name="dateTime">C#規格の時刻データ</param>
	public static long FromDateTime(System.DateTime dateTime)
	{
		// Converting with ToUniversalTime first makes local and UTC inputs agree, and a DateTime
		// of Unspecified kind is treated as local. The cast truncates fractions, so 100.9 seconds
		// becomes 100.
		return (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
	}

	#endregion
}
