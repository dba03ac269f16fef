/*
 * Drives the synthesis screen, where up to eight material slots are attached to a base savior and
 * then merged into it. Init and SetMaterial fill the slot buttons from materialDataList, and
 * execBtnCheck enables the execute button when gold covers calcPrice. OnTapExecButton starts
 * ExecSynthesis. That coroutine scans the materials for warnings and polls nowSeq, which the
 * dialog buttons set through the tap methods. It then posts the merge to the server, rewrites the
 * local SQLite user tables in one transaction, inserts the returned base savior and plays a result
 * effect. Init runs again so the panel shows the new base with empty slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

// 合成素材選択画面制御
public class SynthesisMainPanel : ListPanelDbSaviorSelect
{
	/// <summary>
	/// Confirmation states shared between ExecSynthesis, which polls nowSeq once per frame, and the
	/// tap handlers at the bottom of the class, which set it.
	/// </summary>
	enum ExecSeq
	{
		NONE,
		EQUIP_CHECK,
		EQUIP_OK,
		RARITY_CHECK,
		RARITY_OK,
		RARITY_NG,
		LOCK_CHECK,
		LOCK_NG,
	}
	/// <summary>
	/// Hashtable row of the base savior being strengthened. It is read for "level", "_id" and
	/// "user_savior_id".
	/// </summary>
	public Hashtable saviorData;
	/// <summary>
	/// Sprite shown on a slot button while it holds no material.
	/// </summary>
	public Sprite brank;
	public List<InfiniteBtnIconSaviorSelect> btnList;
	/// <summary>
	/// Selected materials in slot order. An entry whose "is_material" is true is a mix-material row
	/// keyed by "user_mix_material_id". Any other entry is a savior row keyed by "user_savior_id".
	/// </summary>
	public List<Hashtable> materialDataList;
	/// <summary>
	/// Slot index last tapped, passed to onClick. It is -1 after Init until a slot is tapped.
	/// </summary>
	private int tapId;
	public GameObject ExecButton;
	// クリックイベント指定(メインカード情報, 素材リスト, inId)
	private System.Action<Hashtable, List<Hashtable>, int> onClick;
	/// <summary>
	/// Number of slot buttons. It matches the child objects named SaviorListBtn1 to SaviorListBtn8
	/// under layout.
	/// </summary>
	private readonly int btnMax = 8;
	/// <summary>
	/// Written by the tap handlers and read by the polling loops in ExecSynthesis.
	/// </summary>
	private ExecSeq nowSeq = ExecSeq.NONE;
	public Text rarityText;
	public Text equipText;

	public System.Action<GameObject> callback;
	public GameObject prefab;


	/// <summary>
	/// Resets the panel for a base savior. It clears the material list and binds each of the eight
	/// slot buttons with its index, shown blank. execBtnCheck then runs on the empty list, so the
	/// execute button starts disabled. ExecSynthesis calls this again after a merge to show the new
	/// base.
	/// </summary>
	public void Init (Hashtable saviorData, System.Action<Hashtable, List<Hashtable>, int> callback)
	{
		nowSeq = ExecSeq.NONE;
		btnList = new List<InfiniteBtnIconSaviorSelect>();
		materialDataList = new List<Hashtable>();
		tapId = -1;
		onClick = callback;
		this.saviorData = saviorData;
		for(int i = 0; i < btnMax; i++){
			// The button names are 1-based, so slot index 0 binds to SaviorListBtn1.
			InfiniteBtnIconSaviorSelect scr = layout.FindChild("SaviorListBtn" + (i+1)).GetComponent<InfiniteBtnIconSaviorSelect>();
			scr.Init(this, i);
			scr.Reset();
			scr.GetComponent<Image>().sprite = brank;
			this.btnList.Add(scr);
		}
		execBtnCheck();
	}

	/**
   * 素材オブジェクトをボタンにセット
   **/
	public void SetMaterial ()
	{
		int i = 0;
		foreach(var scr in btnList) {
			scr.Reset();
			scr.GetComponent<Image>().sprite = this.brank;
		}
		foreach(var data in materialDataList) {
			// Material rows get user_savior_id copied from user_mix_material_id before they are
			// drawn, so both kinds of entry carry that key.
			if((bool)data["is_material"]) {
				data["user_savior_id"] = data["user_mix_material_id"];
			}
			if((bool)data["is_material"]) {
				SaviorFunction.setMaterialInfo(this.btnList[i], data);
			}else{
				this.setButtonInfo(this.btnList[i], data);
			}
			i++;
		}
		execBtnCheck();
	}

	/// <summary>
	/// Enables the execute button only when at least one non-null entry exists and GameManager.gold
	/// is at least calcPrice. An empty list, or a list of only nulls, falls through and disables
	/// it. For example, with a level 10 base, two materials and 1500 gold, the price is 2000 and
	/// the button stays off.
	/// </summary>
	private void execBtnCheck ()
	{
		foreach(var data in materialDataList) {
			if(data != null) {
				if(GameManager.gold >= calcPrice(saviorData, materialDataList)) {
					ExecButton.GetComponent<Button>().interactable = true;
					return;
				}
			}
		}
		ExecButton.GetComponent<Button>().interactable = false;
	}


	// SE再生
	IEnumerator PlaySe ()
	{
		// The one-frame yield lets the sound start before onClick runs. onClick receives the
		// current base, the material list and the tapId set in OnBtnTap.
		GameManager.playSe("se00", "1");
		yield return null;
		this.onClick(this.saviorData, this.materialDataList, this.tapId);
	}

	// タップイベント
	public override void OnBtnTap (int id)
	{
		// tapId is stored before the coroutine starts because PlaySe reads it only after its
		// yield.
		this.tapId = id;
		StartCoroutine(this.PlaySe());
	}

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void OnTapExecButton ()
	{
		StartCoroutine(this.ExecSynthesis());
	}

	/// <summary>
	/// Runs the whole merge as one coroutine. It scans for warnings, waits for dialog confirmation,
	/// calls the server, updates the local database and then shows the result effect. Each error
	/// path shows a dialog and ends with yield break, leaving the panel's data unchanged.
	/// </summary>
	public IEnumerator ExecSynthesis ()
	{
		// Captured before anything changes, so the effect can show the old level next to the new
		// one.
		string beforLv = saviorData["level"].ToString();
		ChangeSavior changeSaviorScript = GetComponent<ChangeSavior>();
		int price = calcPrice(saviorData, materialDataList);
		Debug.Log(price);
		bool isEquip = false;
		bool isRarity = false;
		bool isLock = false;
		equipText.gameObject.SetActive(false);
		rarityText.gameObject.SetActive(false);
		// Only non-null savior entries are examined. Material rows cannot raise any of the three
		// warnings.
		foreach (Hashtable savior in materialDataList){
			if(savior == null){
				continue;
			}
			if((bool)savior["is_material"]) {
				continue;
			}
			// Class 3 or above sets the rarity warning.
			if(System.Convert.ToInt32(savior["class"]) >= 3){
				Debug.Log(System.Convert.ToInt32(savior["class"]));
				isRarity = true;
			}
			// Any get_accessory row linked to this savior means it has equipment attached.
			List<Hashtable> getSaviorList = GameManager.GetSql("get_accessory","user_savior_id = " + System.Convert.ToInt64(savior["user_savior_id"]));
			if(getSaviorList.Any()) {
				isEquip = true;
			}
			if((int)savior["favorite"] == 1) {
				isLock = true;
			}
			// All three flags are set, so later entries cannot change the outcome.
			if(isRarity && isEquip && isLock){
				break;
			}
		}
		Debug.Log(isEquip);
		Debug.Log(isRarity);
		Debug.Log(isLock);
		// A favorite among the materials opens the page-3 dialog. The only exit from this loop is
		// nowSeq becoming RARITY_NG, which closes the dialog and ends the coroutine.
		if(isLock){
			nowSeq = ExecSeq.LOCK_CHECK;
			changeSaviorScript.SynthesisDialogPage3();
			while (true) {
				//確認画面
				if(this.nowSeq == ExecSeq.RARITY_NG) {
					changeSaviorScript.SynthesisDialogEndPage3();
					this.nowSeq = ExecSeq.NONE;
					yield break;
				} else {
					yield return null;
				}
			}
		}
		nowSeq = ExecSeq.RARITY_CHECK;
		changeSaviorScript.SynthesisDialogPage1();
		if(isEquip){
			equipText.gameObject.SetActive(true);
		}
		if(isRarity){
			rarityText.gameObject.SetActive(true);
		}
		// Polls once per frame until tapRarityOKBtn or tapRarityNGBtn runs. OK closes the dialog
		// and continues to the server call. NG closes it, resets nowSeq and aborts.
		while (true) {
			//確認画面
			if(this.nowSeq == ExecSeq.RARITY_OK) {
				changeSaviorScript.SynthesisDialogEndPage1();
				break;
			} else if(this.nowSeq == ExecSeq.RARITY_NG) {
				changeSaviorScript.SynthesisDialogEndPage1();
				this.nowSeq = ExecSeq.NONE;
				yield break;
			} else {
				yield return null;
			}
		}

		// 合成ローディング
		GameObject connection = GameManager.ShowConnecting(true, true);

		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		List<Hashtable> mixSaviorData = new List<Hashtable>();
		// Builds one row holding user_savior_id for each consumed savior. Null and material
		// entries are filtered out here.
		foreach (var saviorId in materialDataList.Where(data => data != null && !(bool)data["is_material"]).Select(data => System.Convert.ToInt64(data["user_savior_id"])).ToList()){
			Hashtable row = new Hashtable();
			row["user_savior_id"] = saviorId;
			mixSaviorData.Add(row);
		}

		List<Hashtable> mixMaterialData = new List<Hashtable>();
		// Builds the matching list for material rows, keyed by user_mix_material_id.
		foreach (var materialId in materialDataList.Where(data => data != null && (bool)data["is_material"]).Select(data => System.Convert.ToInt64(data["user_mix_material_id"])).ToList()){
			Hashtable row = new Hashtable();
			row["user_mix_material_id"] = materialId;
			mixMaterialData.Add(row);
		}
		// key is not read again in this method.
		string key = GameManager.phpkey["mix_savior"];
		req["user_id"] = GameManager.userid;
		req["mix_price"] = price;
		req["base_user_savior_id"] = saviorData["user_savior_id"];
		req["mix_savior_data"] = mixSaviorData;
		req["mix_material_data"] = mixMaterialData;

		//mix_saviorに合成を管理する情報をjsonにして送る
		yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("mix_savior", req, r => {
			res = r;
		}));

		Debug.Log(res["success"]);

		// The message starts with a generic text. If error_data is present, it becomes userMessage
		// plus a newline, followed by developerMessage when present. Closing the dialog hides the
		// connecting overlay.
		if(!(bool)res["success"]) {
			string errmsg = "通信が失敗しました";
			if(res.ContainsKey("error_data")) {
				if(((Hashtable)res["error_data"]).ContainsKey("userMessage")) {
					errmsg = (string)((Hashtable)res["error_data"])["userMessage"] + "\n";
				}
				if(((Hashtable)res["error_data"]).ContainsKey("developerMessage")) {
					errmsg += (string)((Hashtable)res["error_data"])["developerMessage"];
				}
			}
			yield return StartCoroutine(GameManager.ErrorDialog(this.transform).Show(errmsg, "一覧に戻る", null, null, (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}

		Debug.Log("通信成功");

		// The database handles are opened lazily, so this path works even if nothing opened them
		// earlier.
		if(GameManager.userdb == null) {
			GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
		}
		if(GameManager.masterdb == null) {
			GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
		}

		Hashtable selectData = null;
		bool sqliteSuccess = false;
		Hashtable newBaseSaviorData = new Hashtable();

		// Every local change below runs in one transaction. Any exception, including a missing key
		// in the response, rolls back all of it and leads to the update-failure dialog.
		try {
			GameManager.userdb.transactionStart();

			// Each consumed savior first has its equipped accessories detached and is then removed
			// from get_savior.
			foreach(Hashtable savior in materialDataList.Where(data => data != null && !(bool)data["is_material"]).ToList()){
				string selectSql =
					"select * from get_accessory where user_savior_id = " + System.Convert.ToInt64(savior["user_savior_id"]) + " and ref = 0;";
				DataTable dt = GameManager.userdb.ExecuteQueryEx(selectSql);

				string pkey = GameManager.phpkey["get_accessory"];

				foreach(DataRow row in dt.Rows) {
					string updateSql = "update get_accessory set data =";
					// The accessory data column is stored encrypted. It is decrypted with the
					// get_accessory key, edited as JSON and encrypted again before it is written
					// back.
					selectData = Json.Decode(GameManager.responseDecrypt((string)row["data"],pkey,GameManager.mstkey["mst"]));
					Debug.Log(Json.Encode(selectData));

					selectData["user_savior_id"] = 0;
					// Double quotes inside the encrypted text are doubled, so the value stays a
					// valid double-quoted SQL string literal.
					updateSql += "\"" + GameManager.requestEncrypt(Json.Encode(selectData), pkey, GameManager.mstkey["mst"]).Replace("\"", "\"\"") + "\"";
					// The plain user_savior_id column is set to the same value, 0, as the JSON
					// inside the data.
					updateSql += " , user_savior_id =" + selectData["user_savior_id"];
					updateSql += " where ref = 0 and accessory_id = " + System.Convert.ToInt64(selectData["accessory_id"]);
					Debug.Log(updateSql);
					GameManager.userdb.ExecuteNonQueryEx(updateSql);
					Debug.Log(selectData);
					Debug.Log(Json.Encode(selectData));
				}
				string deleteSql = "delete from get_savior where user_savior_id = " + System.Convert.ToInt64(savior["user_savior_id"]) + " and ref = 0;";
				GameManager.userdb.ExecuteNonQueryEx(deleteSql);
			}
			foreach(Hashtable material in materialDataList.Where(data => data != null && (bool)data["is_material"]).ToList()){
				// Consumed materials are deleted by their local _id rather than by server id.
				string deleteSql = "delete from get_mix_material where _id = " + System.Convert.ToInt64(material["_id"]) + " and ref = 0;";
				GameManager.userdb.ExecuteNonQueryEx(deleteSql);
			}
			GameManager.gold = (int)res["gold"];
			Debug.Log(res["savior_data"].GetType());

			// The new base savior comes from the entry keyed "1" in savior_data. Its
			// savior_structure becomes the row inserted later.
			Hashtable saviorRow = (Hashtable)((Hashtable)res["savior_data"])["1"];

			newBaseSaviorData = (Hashtable)saviorRow["savior_structure"];
			// The old base row is deleted by its local _id so the new one can replace it.
			string deleteSql2 = "delete from get_savior where _id = " + System.Convert.ToInt64(saviorData["_id"]) + ";";
			GameManager.userdb.ExecuteNonQueryEx(deleteSql2);
			GameManager.userdb.transactionCommit();
			sqliteSuccess = true;
		} catch(System.Exception e) {
			GameManager.userdb.transactionRollBack();
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			sqliteSuccess = false;
		}
		if(!sqliteSuccess) {
			ErrorDialog2 dlg = GameManager.ErrorDialog(this.transform);
			yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}


		yield return new WaitForSeconds(1f);

		Debug.Log(Json.Encode(newBaseSaviorData));

		Connecting connectScript = connection.GetComponent<Connecting>();
		// dbindex is set to one less than the old row's _id, so _id 5 gives 4, before the new
		// savior is inserted.
		connectScript.dbindex = (int)saviorData["_id"] - 1;
		connectScript.InsertUserData("get_savior", connectScript.ExpandSavior(newBaseSaviorData));
		

		// Re-reads the inserted row by its server id, taking the first match, so the rest of the
		// method works with the row as stored.
		Hashtable getNewSavior = GameManager.GetSql("get_savior", "user_savior_id = " + System.Convert.ToInt64(newBaseSaviorData["user_savior_id"]))[0];
		nowSeq = ExecSeq.NONE;

		yield return new WaitForSeconds(1f);

		// Re-initializing with the new base clears the consumed materials from the slots and keeps
		// the same tap callback.
		Init(getNewSavior, onClick);
		GameManager.ShowConnecting(false, true);

		// The effect panel is attached to this panel at unit scale and zero offset. It is kept in
		// the prefab field so setEffectActive can toggle it.
		prefab = GameManager.LoadPrefab("SynthesisEffectPanel");
		prefab.transform.SetParent(this.transform);
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		// savior_id is 1-based, so savior_id 12 gives 11, the value passed to the effect and to
		// the character image path.
		int baseSvrId = (int)getNewSavior["savior_id"] - 1;

		prefab.transform.FindChild("MainPanel").GetComponent<AnimEffect>().iSaviorId = baseSvrId;
		GameObject moziImg = prefab.transform.FindChild("MainPanel/MoziImg").gameObject;
		prefab.transform.FindChild("MainPanel").GetComponent<AnimEffect>().iVoiceId = 26;
		// f0 to f35 are thirty-six firework images, and all of them receive the same sprite below.
		GameObject Hanabi0 = prefab.transform.FindChild("MainPanel/Hanabi/f0").gameObject;
		GameObject Hanabi1 = prefab.transform.FindChild("MainPanel/Hanabi/f1").gameObject;
		GameObject Hanabi2 = prefab.transform.FindChild("MainPanel/Hanabi/f2").gameObject;
		GameObject Hanabi3 = prefab.transform.FindChild("MainPanel/Hanabi/f3").gameObject;
		GameObject Hanabi4 = prefab.transform.FindChild("MainPanel/Hanabi/f4").gameObject;
		GameObject Hanabi5 = prefab.transform.FindChild("MainPanel/Hanabi/f5").gameObject;
		GameObject Hanabi6 = prefab.transform.FindChild("MainPanel/Hanabi/f6").gameObject;
		GameObject Hanabi7 = prefab.transform.FindChild("MainPanel/Hanabi/f7").gameObject;
		GameObject Hanabi8 = prefab.transform.FindChild("MainPanel/Hanabi/f8").gameObject;
		GameObject Hanabi9 = prefab.transform.FindChild("MainPanel/Hanabi/f9").gameObject;
		GameObject Hanabi10 = prefab.transform.FindChild("MainPanel/Hanabi/f10").gameObject;
		GameObject Hanabi11 = prefab.transform.FindChild("MainPanel/Hanabi/f11").gameObject;
		GameObject Hanabi12 = prefab.transform.FindChild("MainPanel/Hanabi/f12").gameObject;
		GameObject Hanabi13 = prefab.transform.FindChild("MainPanel/Hanabi/f13").gameObject;
		GameObject Hanabi14 = prefab.transform.FindChild("MainPanel/Hanabi/f14").gameObject;
		GameObject Hanabi15 = prefab.transform.FindChild("MainPanel/Hanabi/f15").gameObject;
		GameObject Hanabi16 = prefab.transform.FindChild("MainPanel/Hanabi/f16").gameObject;
		GameObject Hanabi17 = prefab.transform.FindChild("MainPanel/Hanabi/f17").gameObject;
		GameObject Hanabi18 = prefab.transform.FindChild("MainPanel/Hanabi/f18").gameObject;
		GameObject Hanabi19 = prefab.transform.FindChild("MainPanel/Hanabi/f19").gameObject;
		GameObject Hanabi20 = prefab.transform.FindChild("MainPanel/Hanabi/f20").gameObject;
		GameObject Hanabi21 = prefab.transform.FindChild("MainPanel/Hanabi/f21").gameObject;
		GameObject Hanabi22 = prefab.transform.FindChild("MainPanel/Hanabi/f22").gameObject;
		GameObject Hanabi23 = prefab.transform.FindChild("MainPanel/Hanabi/f23").gameObject;
		GameObject Hanabi24 = prefab.transform.FindChild("MainPanel/Hanabi/f24").gameObject;
		GameObject Hanabi25 = prefab.transform.FindChild("MainPanel/Hanabi/f25").gameObject;
		GameObject Hanabi26 = prefab.transform.FindChild("MainPanel/Hanabi/f26").gameObject;
		GameObject Hanabi27 = prefab.transform.FindChild("MainPanel/Hanabi/f27").gameObject;
		GameObject Hanabi28 = prefab.transform.FindChild("MainPanel/Hanabi/f28").gameObject;
		GameObject Hanabi29 = prefab.transform.FindChild("MainPanel/Hanabi/f29").gameObject;
		GameObject Hanabi30 = prefab.transform.FindChild("MainPanel/Hanabi/f30").gameObject;
		GameObject Hanabi31 = prefab.transform.FindChild("MainPanel/Hanabi/f31").gameObject;
		GameObject Hanabi32 = prefab.transform.FindChild("MainPanel/Hanabi/f32").gameObject;
		GameObject Hanabi33 = prefab.transform.FindChild("MainPanel/Hanabi/f33").gameObject;
		GameObject Hanabi34 = prefab.transform.FindChild("MainPanel/Hanabi/f34").gameObject;
		GameObject Hanabi35 = prefab.transform.FindChild("MainPanel/Hanabi/f35").gameObject;
		
		int iMixResult = 1;
		// mix_result defaults to 1 when the response has no value. The value picks the text and
		// firework sprites, and iResult is 0 for values below 2 and 1 otherwise. For example, 3
		// gives the case-2/3 sprites and iResult 1.
		if (res["mix_result"] != null)
		{
			iMixResult = (int)res["mix_result"];
		}
		moziImg.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", mixResultImageSet(iMixResult)));
		prefab.transform.FindChild("MainPanel").GetComponent<AnimEffect>().iResult = iMixResult < 2 ? 0 : 1;
		Hanabi0.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi1.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi2.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi3.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi4.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi5.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi6.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi7.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi8.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi9.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi10.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi11.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi12.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi13.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi14.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi15.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi16.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi17.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi18.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi19.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi20.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi21.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi22.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi23.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi24.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi25.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi26.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi27.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi28.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi29.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi30.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi31.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi32.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi33.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi34.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		Hanabi35.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", hanabiImageSet(iMixResult)));
		GameObject svrImg = prefab.transform.FindChild("MainPanel/CharaImg").gameObject;
		// The unit image path takes the zero-based savior id and the class minus one, so class 3
		// gives 2.
		svrImg.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format(OHDefines.IMG_UNIT, baseSvrId, (int)getNewSavior["class"] - 1));

		GameObject bfLv = prefab.transform.FindChild("MainPanel/StatusImg/BeforeImg/BeforeLvTxt").gameObject;
		bfLv.GetComponent<Text>().text = beforLv;

		GameObject afLv = prefab.transform.FindChild("MainPanel/StatusImg/AfterImg/AfterLvTxt").gameObject;
		afLv.GetComponent<Text>().text = getNewSavior["level"].ToString();

		//prefabがきえるまで待って実行
		while (this.prefab != null){
			yield return null;
		}

		GameManager.ShowConnecting(true, true);
		
		yield return null;
		
		// The overlay is shown for one frame while the next page is built from the new savior row.
		changeSaviorScript.SynthesisPage(getNewSavior);
		
		GameManager.ShowConnecting(false, true);
	}
	/// <summary>
	/// Shows or hides the effect panel. prefab is set only in ExecSynthesis, so it must run first.
	/// </summary>
	public void setEffectActive (bool act)
	{
		this.prefab.SetActive(act);
	}

	/**
	 * ベースキャラクターのデータと素材キャラクターのデータから価格を算出
	 **/
	private int calcPrice (Hashtable baseSaviorData, List<Hashtable> materialSaviorData)
	{
		materialDataList.Where(data => data != null).ToList();
		float price = (int)baseSaviorData["level"] * (materialDataList.Where(data => data != null).ToList().Count*100);
		
		return (int)System.Math.Round(price);
	}

	/**
	 *  Mix_result漏れてるパターンの対応
	 **/
	private string mixResultImageSet (int mix_result)
	{
		switch(mix_result) {
			case 2: case 3: 
				return "al000105";
			case 1: default:
				return "al000104";
		}
	}

	/// <summary>
	/// Uses the same mapping as mixResultImageSet: 2 and 3 give one firework sprite, and every
	/// other value gives the other.
	/// </summary>
	private string hanabiImageSet (int mix_result)
	{
		switch(mix_result) {
			case 2: case 3:
				return "al000108";
			case 1: default:
				return "al000101";
		}
	}
	
	//EquipOKボタンがおされたら
	public void tapEquipOKBtn ()
	{
		// Sets EQUIP_OK in nowSeq.
		this.nowSeq = ExecSeq.EQUIP_OK;
	}

	//RarityOKボタンがおされたら
	public void tapRarityOKBtn ()
	{
		// Ends the page-1 wait in ExecSynthesis and lets the merge go ahead.
		this.nowSeq = ExecSeq.RARITY_OK;
	}

	//RarityNGボタンがおされたら
	public void tapRarityNGBtn ()
	{
		// Cancels from either confirmation dialog. Both polling loops treat RARITY_NG as their
		// exit that aborts the merge.
		this.nowSeq = ExecSeq.RARITY_NG;
	}
}
