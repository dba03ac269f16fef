/*
 * Static helpers for screens that list and inspect saviors. They fill list-button icons from
 * savior hashtables, open detail panels, and derive numbers such as hit rate, experience progress,
 * level-up stats and equipment bonuses from master rows read through GameManager.GetSql.
 * ExecCheckPrisoner is a coroutine that asks the server through check_prisoner, clears the
 * prisoner flag inside the encrypted local get_savior rows, and re-sorts the open list when it was
 * called from sorting. calcLvUpStatus and EquipmentUpdate use the same stat formulas, so a change
 * to one makes previews disagree unless the other changes too. State shared with other screens
 * lives in GameManager statics such as sort_no, userid, prisoner_savior_id and the two databases.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class SaviorFunction : OHBehaviour {
	/// <summary>
	/// Parallel arrays indexed by GameManager.sort_no: the entry at an index in sort_savior_column
	/// is the label shown, and the entry at the same index in sort_savior_val is the hashtable key
	/// whose value is shown. Indexes 6 and 7 both fall back to level, and any sort_no outside 0..7
	/// throws when a sorted button is filled.
	/// </summary>
	static string[] sort_savior_column = { "Lv.", "LP.", "SP.", "ATK.", "DEF.", "SPD.", "Lv.", "Lv." };
	static string[] sort_savior_val   = { "level", "hp", "ap", "atk", "def", "agl", "level", "level" };
	/// <summary>
	/// Layout constants used only by the sorted branch of setButtonInfo: the label's fixed width,
	/// the leftward shift of the value text, and the per-character shift of the label.
	/// </summary>
	static float LayerLv_width = 75f;
	static float LayerLv2_diff_pos_x = 80f;
	static float LayerLv2_char_width = 20f;

	// 一覧の同じ項目か（素材の user_savior_id は user_mix_material_id なので、サーヴァントとは is_material で分ける）
	public static bool IsSameItem(Hashtable a, Hashtable b){
		// Convert.ToInt64 makes an int id and a long id compare equal. A missing is_material
		// counts as false, and object.Equals compares the boxed bools by value, so a servant and a
		// material that share an id number stay distinct.
		return Convert.ToInt64(a["user_savior_id"]) == Convert.ToInt64(b["user_savior_id"])
			&& object.Equals(a["is_material"] ?? false, b["is_material"] ?? false);
	}


	/// <summary>
	/// Expands the compact savior record through Connecting, deep-copies it, and attaches the dress
	/// master row; it hides the connecting overlay as its last step even though it never shows it.
	/// </summary>
	public static Hashtable convertSaviorData(Hashtable saviorData){
		
		Connecting connect = GameManager.GetConnecting();
		Hashtable newSaviorData = connect.ExpandSavior(saviorData);

		// 参照渡しなので、値渡し変換を行って初期化
		string encodestr = Json.Encode(newSaviorData);
		// Decoding the just-encoded JSON builds fresh hashtables, so later writes such as
		// dress_mst do not reach the expanded record.
		newSaviorData = Json.Decode(encodestr);

		// FirstOrDefault stores null when no dress row matches; dress_id must be present, or
		// ToString throws.
		newSaviorData ["dress_mst"] = GameManager.GetSql ("dress_mst", string.Format ("dress_id = {0}", saviorData ["dress_id"].ToString ())).FirstOrDefault();
		GameManager.ShowConnecting(false, true);
		return newSaviorData;
	}

	/// <summary>
	/// Fills one list button from a savior hashtable. Every (int) cast needs a boxed int, so a long
	/// or float value throws InvalidCastException.
	/// </summary>
	public static void setButtonInfo(ListBtnIconSaviorSelect btn, Hashtable saviorData, bool isSort = false){

		Image BtnImage = btn.GetComponent<Image>();
		Image LayerClass = btn.LayerClass.GetComponent<Image>();
		Image LayerFrame = btn.LayerFrame.GetComponent<Image>();
		Image LayerListBtnMask = btn.LayerListBtnMask.GetComponent<Image>();
		Image LayerLeaderMark = btn.LayerLeaderMark.GetComponent<Image>();
		Image LayerAssistMark = btn.LayerAssistMark.GetComponent<Image>();
		Text LayerLv = btn.LayerLv.GetComponent<Text>();
		Text LayerLv2 = btn.LayerLv2.GetComponent<Text>();
		Text LayerPOWTxt1 = btn.LayerPOWTxt1.GetComponent<Text>();
		Text LayerPOWTxt2 = btn.LayerPOWTxt2.GetComponent<Text>();

		btn.isSort = isSort;
		// savior_id is 1-based in the data and 0-based in the icon path; the raw class value, not
		// the clamped one below, goes into the chara icon.
		int charaIdx = ((int)saviorData["savior_id"]) - 1;
		// キャラ画像
		BtnImage.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, charaIdx, (int)(saviorData["class"])));
		BtnImage.gameObject.SetActive(true);

		int classNo = ((int)(saviorData["class"]) - 1);
		// Only the class icon index is clamped, so class 0 and class 1 both pick class icon 0.
		if ( classNo < 0 )
			classNo = 0;

		int awakeNo = ((int)saviorData["awake"]);

		// クラス
		LayerClass.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CLASS, classNo, awakeNo));
		LayerClass.gameObject.SetActive(true);

		// バトルタイプ
		int battleTypeNo = ((int)(saviorData["battle_type"]) - 1);
		LayerFrame.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_BTYPE, battleTypeNo));
		LayerFrame.gameObject.SetActive(true);

		// 並べ替えの場合
		if (isSort) {
			// レベル列
			LayerLv.text = sort_savior_column[GameManager.sort_no];
			// The value shown is whichever stat the current sort uses, for example sort_no 3 shows
			// the atk value beside the ATK. label.
			LayerLv2.text = saviorData[sort_savior_val[GameManager.sort_no]].ToString();

			Vector3 move = btn.LayerLv.transform.localPosition;
			// Positions are measured from the stored initial X, so repeated calls do not drift.
			// The label moves left 20 units per character after the first; a 4-character value
			// moves it 60 units.
			btn.LayerLv.transform.localPosition = new Vector3(btn.LayerLvInitPosX - ((LayerLv2.text.Length - 1) * LayerLv2_char_width), move.y, move.z);
			LayerLv.alignment = TextAnchor.MiddleRight;

			Vector2 defvec = btn.LayerLv.GetComponent<RectTransform>().sizeDelta;
			btn.LayerLv.GetComponent<RectTransform>().sizeDelta = new Vector2(LayerLv_width, defvec.y);

			Vector3 pos = btn.LayerLv2.transform.localPosition;
			btn.LayerLv2.transform.localPosition = new Vector3(btn.LayerLv2InitPosX - LayerLv2_diff_pos_x, pos.y, pos.z);
			LayerLv2.alignment = TextAnchor.MiddleRight;
		}
		else {
			// Without sorting only the text is set; position, width and alignment keep whatever
			// values they already have.
			LayerLv2.text = saviorData["level"].ToString();
		}
		LayerLv2.gameObject.SetActive(true);
		LayerLv.gameObject.SetActive(true);

		// 自分の神ではない場合、LP/SPを表示しない
		if (saviorData.ContainsKey("user_id") && ((int)saviorData["user_id"]) != Convert.ToInt32(GameManager.userid)) {
			return;
		}
		// The two POW texts are only switched on here, never off, so a prisoner value other than 1
		// leaves them as they were.
		if (((int)saviorData["prisoner"]) == 1) {
			LayerPOWTxt1.gameObject.SetActive(true);
			LayerPOWTxt2.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Material variant of setButtonInfo: icon and battle-type frame come from the nested
	/// mix_material_mst table, and the class, level, leader and POW layers are hidden.
	/// </summary>
	public static void setMaterialInfo(ListBtnIconSaviorSelect btn, Hashtable saviorData){

		Image BtnImage = btn.GetComponent<Image>();
		Image LayerClass = btn.LayerClass.GetComponent<Image>();
		Image LayerFrame = btn.LayerFrame.GetComponent<Image>();
		Image LayerListBtnMask = btn.LayerListBtnMask.GetComponent<Image>();
		Image LayerLeaderMark = btn.LayerLeaderMark.GetComponent<Image>();
		Image LayerAssistMark = btn.LayerAssistMark.GetComponent<Image>();
		Text LayerLv = btn.LayerLv.GetComponent<Text>();
		Text LayerLv2 = btn.LayerLv2.GetComponent<Text>();
		Text LayerPOWTxt1 = btn.LayerPOWTxt1.GetComponent<Text>();
		Text LayerPOWTxt2 = btn.LayerPOWTxt2.GetComponent<Text>();

		int materialidx = ((int)((Hashtable)saviorData["mix_material_mst"])["mix_material_id"]) - 1;
		// キャラ画像
		BtnImage.sprite = OHBehaviour.GetSprite(string.Format("image/icon/unit/00/ic010000999{0:D2}.png", materialidx));
		BtnImage.gameObject.SetActive(true);

		// バトルタイプ
		int battleTypeNo = ((int)(((Hashtable)saviorData["mix_material_mst"])["battle_type"]) - 1);
		LayerFrame.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_BTYPE, battleTypeNo));
		LayerFrame.gameObject.SetActive(true);

		LayerClass.gameObject.SetActive(false);
		LayerLv.gameObject.SetActive(false);
		LayerLeaderMark.gameObject.SetActive(false);
		LayerClass.gameObject.SetActive(false);
		LayerLv.gameObject.SetActive(false);
		LayerLv2.gameObject.SetActive(false);
		LayerPOWTxt1.gameObject.SetActive(false);
		LayerPOWTxt2.gameObject.SetActive(false);
	}

	
	/// <summary>
	/// Shows owned and maximum friend counts. The scene must hold objects named exactly CountTxt 2
	/// and CountTxt 4, or GetComponent is called on null. The owned count is the number of
	/// get_friend rows with ref = 0.
	/// </summary>
	public static void FriendTextInit () {
		Text countTxt   = GameObject.Find ("CountTxt 2").GetComponent <Text> ();
		Text countMaxTxt = GameObject.Find ("CountTxt 4").GetComponent <Text> ();

		List <Hashtable> getFriendSqlData = GameManager.GetSql ("get_friend", "ref = 0");
		countTxt.text    = getFriendSqlData.Count.ToString ();
		countMaxTxt.text = GameManager.friend_max_num.ToString ();
	}

	/// <summary>
	/// Loads and instantiates the detail panel prefab under parentObj, registers it with the
	/// ClickDecision on Canvas, then initialises it with the data, the callback and meyLock. Scale
	/// and position are reset because assigning transform.parent keeps world values.
	/// </summary>
	public static void CreateSaviorDetail ( Hashtable saviorData, GameObject parentObj, bool meyLock = true, Action<Hashtable> savior = null ) {
		GameObject SaviorDetailPanel = (GameObject)Resources.Load ("Prefabs/SaviorDetailPanel2", typeof(GameObject));
		GameObject Obj = UnityEngine.Object.Instantiate (SaviorDetailPanel);
		Obj.transform.parent = parentObj.transform;
		Obj.transform.localScale = Vector3.one;
		Obj.transform.localPosition = Vector3.zero;
		Obj.name = "SaviorDetailPanel";
		
		GameObject.Find ("Canvas").GetComponent <ClickDecision> ().SetAddListener (Obj);
		Obj.GetComponent <global::SaviorDetailPanel> ().Init (saviorData, savior, meyLock, false);
	}
	/// <summary>
	/// 命中率を計算
	/// </summary>
	/// <returns>命中率</returns>
	public static float calcHit(int dex, int agl, int weaponType) {
		float weightPercent = 0f;
		int weight = 0;
		switch (weaponType) {
			case 1:
				weightPercent = 0.2f;
				weight = 4;
				break;
			case 2:
				weightPercent = 0.14f;
				weight = 7;
				break;
			case 3:
				weightPercent = 0.08f;
				weight = 11;
				break;
			case 4:
				weightPercent = 0.05f;
				weight = 19;
				break;
			default:
				weightPercent = 0f;
				weight = 0;
				break;
		}
		
		float hit = 1f + ((dex * 0.7f + agl * 0.3f) - weight) * weightPercent;
		
		if (hit < 1) {
			return 1;
		} else {
			return hit;
		}
	}
	/// <summary>
	/// Experience progress within the current level. Rows come in ascending level order; the exp of
	/// each row before the one whose level is current level + 1 is summed into elemExp. With rows
	/// level 2: 100 and level 3: 150, a level-2 savior with exp 130 gets now_exp 30 and next_exp
	/// 150. If no row matches, both keys are absent until the cap check.
	/// </summary>
	public static Hashtable calcExp(Hashtable saviorData) {
		Hashtable calcData = new Hashtable();
		List<Hashtable> saviorGrowMst = GameManager.GetSql("savior_grow_mst", "class = " + saviorData["class"] + " and ref != 0", "order by level_data__level");

		int elemExp = 0;
		foreach(Hashtable grow in saviorGrowMst) {
			if((int)saviorData["level"] == ((int)grow["level"] - 1)) {
				calcData["now_exp"] = (int)saviorData["exp"] - elemExp;
				calcData["next_exp"] = (int)grow["exp"];
				break;
			}

			elemExp += (int)grow["exp"];
		}

		Hashtable savior_mst = (Hashtable)saviorData["savior_mst"];
 
		int strm_savior_status = 0;
		// The level cap depends on awake stage 0, 1 or 2; any other stage leaves the cap at 0, so
		// the capped branch below always runs.
		if((int)saviorData["awake"] == 0){
			strm_savior_status = (int)savior_mst["max_level"];
		}else if((int)saviorData["awake"] == 1){
			strm_savior_status = (int)savior_mst["awake_max_level1"];
		}else if((int)saviorData["awake"] == 2){
			strm_savior_status = (int)savior_mst["awake_max_level2"];
		}

		// At or above the cap both values become the cap row's exp, so the gauge reads full.
		if((int)saviorData["level"] >= strm_savior_status) {
			Hashtable grow = GameManager.GetSqlOne("savior_grow_mst", "class = " + saviorData["class"] + " and level_data__level = " + strm_savior_status + " and ref != 0");
			calcData["now_exp"] = (int)grow["exp"];
			calcData["next_exp"] = (int)grow["exp"];
 		}
		calcData["class"] = saviorData["class"];

		return calcData;
	}

 	/// <summary>
 	/// Predicts levels gained from getExp, starting from the start of the current level. Each
 	/// matching row's exp is subtracted in turn. Level 2, getExp 200, rows level 3: 150 and level
 	/// 4: 300: the first match leaves 50 and lv_up 1; the next gives -250, so after_exp is 50 and
 	/// after_next_exp is 300. Rows must be ascending, because lvUp only grows.
 	/// </summary>
 	public static Hashtable calcAfterExp(Hashtable saviorData, int getExp) {
 		Hashtable calcData = new Hashtable();
		List<Hashtable> saviorGrowMst = GameManager.GetSql("savior_grow_mst", "class = " + saviorData["class"] + " and ref != 0", "order by level_data__level");

		int afterExp = getExp;
		int lvUp = 0;
		foreach(Hashtable grow in saviorGrowMst) {
			if((int)saviorData["level"] + lvUp == ((int)grow["level"] - 1)) {
 				afterExp -= (int)grow["exp"];

 				if(afterExp < 0) {
					calcData["after_exp"] = getExp;
					calcData["after_next_exp"] = (int)grow["exp"];
 					break;
 				} else if (afterExp >= 0) {
 					// getExp now holds the remainder, so after_exp later reports what is left
 					// beyond the levels already gained, not the original gain.
 					getExp = afterExp;

 					lvUp +=1;

 				}
			}
		}


 		calcData["lv_up"] = lvUp;


		Hashtable savior_mst = (Hashtable)saviorData["savior_mst"];
 
		int strm_savior_status = 0;
		if((int)saviorData["awake"] == 0){
			strm_savior_status = (int)savior_mst["max_level"];
		}else if((int)saviorData["awake"] == 1){
			strm_savior_status = (int)savior_mst["awake_max_level1"];
		}else if((int)saviorData["awake"] == 2){
			strm_savior_status = (int)savior_mst["awake_max_level2"];
		}

		// When the predicted level reaches the cap, lv_up is cut to cap minus current level and
		// both exp fields become the cap row's exp. If gains run past the last row without
		// reaching the cap, the after_exp keys stay absent.
		if((int)saviorData["level"] + lvUp >= strm_savior_status) {
			Hashtable grow = GameManager.GetSqlOne("savior_grow_mst", "class = " + saviorData["class"] + " and level_data__level = " + strm_savior_status + " and ref != 0");

			calcData["lv_up"] = strm_savior_status - (int)saviorData["level"];

			calcData["after_exp"] = (int)grow["exp"];
			calcData["after_next_exp"] = (int)grow["exp"];
 		}

		return calcData;
	}
 

	/// <summary>
	/// Recomputes derived stats at level + lvUpCount. The level is a float so that nextLv / 2 is
	/// not integer division. For hp with vit 10, int 5 and level 10: 10 * 5 * 10.15 = 507.5, plus
	/// 400 is 907.5, halved is 453.75, plus 100 is 553.75, truncated to 553.
	/// </summary>
	public static Hashtable calcLvUpStatus(Hashtable saviorData, int lvUpCount) {
		float nextLv = Convert.ToInt32(saviorData["level"]) + lvUpCount;
		Hashtable newSaviorData = new Hashtable();
		newSaviorData["level"] = nextLv;
		newSaviorData["hp"]    = (int)((((Convert.ToSingle(saviorData["vit"]) * (nextLv / 2f) * 10.15f) + (Convert.ToSingle(saviorData["int"]) * 80.0f)) / 2) + (Convert.ToSingle(saviorData["vit"]) * 10));
		newSaviorData["ap"]    = (int)((((Convert.ToSingle(saviorData["mnd"]) * (nextLv / 2f) * 0.35f) + (Convert.ToSingle(saviorData["int"]) * 7.0f)) / 2) + (Convert.ToSingle(saviorData["mnd"]) * 10));
		newSaviorData["atk"]   = (int)((((Convert.ToSingle(saviorData["str"]) * (nextLv / 2f) * 4.50f) + (Convert.ToSingle(saviorData["int"]) * 30.0f)) / 2) + (Convert.ToSingle(saviorData["str"]) * 10));
		newSaviorData["def"]   = (int)((((Convert.ToSingle(saviorData["con"]) * (nextLv / 2f) * 4.50f) + (Convert.ToSingle(saviorData["int"]) * 30.0f)) / 2) + (Convert.ToSingle(saviorData["con"]) * 10));
		newSaviorData["agl"]   = (int)saviorData["agl"];
		
		// Indexing [0] throws when no weapon row matches weapon_id.
		Hashtable weaponData = GameManager.GetSql("weapon_mst", "weapon_id = " + saviorData["weapon_id"].ToString())[0];
		newSaviorData["hit"]   = (int)calcHit((int)saviorData["dex"], (int)saviorData["agl"], (int)weaponData["weapon_type_id"]);


		// Gains are taken against the savior's current values before SaviorRevisionStatus runs, so
		// they reflect the raw formula only.
		newSaviorData["hpUp"]  = Convert.ToInt32(newSaviorData["hp"]) - Convert.ToInt32(saviorData["hp"]);
		newSaviorData["spUp"]  = Convert.ToInt32(newSaviorData["ap"]) - Convert.ToInt32(saviorData["ap"]);
		newSaviorData["atkUp"] = Convert.ToInt32(newSaviorData["atk"]) - Convert.ToInt32(saviorData["atk"]);
		newSaviorData["defUp"] = Convert.ToInt32(newSaviorData["def"]) - Convert.ToInt32(saviorData["def"]);
		newSaviorData["spdUp"] = Convert.ToInt32(newSaviorData["agl"]) - Convert.ToInt32(saviorData["agl"]);
		newSaviorData["hitUp"] = Convert.ToInt32(newSaviorData["hit"]) - (int)calcHit((int)saviorData["dex"], (int)saviorData["agl"], (int)weaponData["weapon_type_id"]);

		// Base parameters and ids are copied so SaviorRevisionStatus has the inputs it reads.
		newSaviorData["vit"]   = saviorData["vit"];
		newSaviorData["mnd"]   = saviorData["mnd"];
		newSaviorData["str"]   = saviorData["str"];
		newSaviorData["int"]   = saviorData["int"];
		newSaviorData["con"]   = saviorData["con"];
		newSaviorData["dex"]   = saviorData["dex"];
		newSaviorData["agl"]   = saviorData["agl"];


		newSaviorData["user_savior_id"] = saviorData["user_savior_id"];
		newSaviorData["weapon_id"] = saviorData["weapon_id"];
		newSaviorData["dress_id"] = saviorData["dress_id"];

		newSaviorData = GameManager.SaviorRevisionStatus(newSaviorData, false, true);
		return newSaviorData;
	}

	/// <summary>
	/// With allCheckFlg the request carries only user_id; otherwise it names the single saviorData
	/// savior. The overlay shown at the start is hidden on every exit path, inside the error
	/// callback for a failed request.
	/// </summary>
	public static IEnumerator ExecCheckPrisoner(MonoBehaviour mono, Hashtable saviorData, bool allCheckFlg = true, bool isSort = false) {
		var connection = GameManager.ShowConnecting(true, true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		if (!allCheckFlg) {
			Hashtable userSaviorId = new Hashtable();
			List<Hashtable> saviorDataList = new List<Hashtable>();
			userSaviorId["user_savior_id"] = saviorData["user_savior_id"];
			saviorDataList.Add(userSaviorId);
			req["savior_data"] = saviorDataList;
		}
		yield return mono.StartCoroutine(connection.GetComponent<Connecting>().Ajax("check_prisoner", req, r => { res = r; }));
		Debug.Log(res["success"]);
		if (!(bool)res["success"]) {
			var errorDialog = GameManager.ErrorDialog(mono.transform);
			yield return mono.StartCoroutine(errorDialog.Show("通信が失敗しました", "一覧に戻る", null, null,
															  (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}
		Debug.Log("通信成功");
		// Databases are opened lazily so the local update below works even if no earlier screen
		// opened them.
		if (GameManager.userdb == null) {
			GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
		}
		if (GameManager.masterdb == null) {
			GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
		}
		int count = 1;
		Debug.Log(res["savior_data"].GetType());
		// savior_data comes back as a hashtable keyed "1" to "n", not as a list, so the loop reads
		// entries by the string form of count.
		Hashtable resSavior = (Hashtable)res["savior_data"];

		for (int i = 0; i < resSavior.Count; i++) {
			Hashtable resSaviorData = (Hashtable)resSavior[count.ToString()];

			// Status 2 is always cleared locally; status 0 is cleared only when a saviorData was
			// passed in.
			if ((int)resSaviorData["status"] == 2 || (saviorData != null && (int)resSaviorData["status"] == 0)) {
				Hashtable selectData = null;
				bool sqliteSuccess = false;
				// Each savior gets its own transaction: the row's data column is decrypted,
				// prisoner is set to 0, and it is encrypted again and written back; any exception
				// rolls back and ends the coroutine after an error dialog.
				try {
					GameManager.userdb.transactionStart();
					string selectSql = "select * from get_savior where user_savior_id = " + (int)resSaviorData["user_savior_id"] + " and ref = 0;";
					string updateSql = "update get_savior set prisoner = 0,data =";
					var dt = GameManager.userdb.ExecuteQueryEx(selectSql);
					string pkey = GameManager.phpkey["get_savior"];
					foreach (DataRow dr in dt.Rows) {
						selectData = Json.Decode(GameManager.responseDecrypt((string)dr["data"], pkey, GameManager.mstkey["mst"]));
						Debug.Log(Json.Encode(selectData));
						selectData["prisoner"] = 0;
						// The encrypted JSON is embedded in the SQL text between double quotes.
						updateSql += "\"" + GameManager.requestEncrypt(Json.Encode(selectData), pkey, GameManager.mstkey["mst"]) + "\"";
						updateSql += " where ref = 0 and user_savior_id = " + selectData["user_savior_id"].ToString();
						Debug.Log(updateSql);
						GameManager.userdb.ExecuteNonQueryEx(updateSql);
						Debug.Log(selectData);
						Debug.Log(Json.Encode(selectData));
					}
					GameManager.userdb.transactionCommit();
					sqliteSuccess = true;
				} catch (Exception ex) {
					GameManager.userdb.transactionRollBack();
					Debug.Log(ex.Message);
					sqliteSuccess = false;
				}
				if (!sqliteSuccess) {
					var errorDialog = GameManager.ErrorDialog(mono.transform);
					yield return mono.StartCoroutine(errorDialog.Show("データ更新に失敗しました", "一覧に戻る", null, null, null));
					GameManager.ShowConnecting(false, true);
					yield break;
				}
				// Only status-2 saviors are recorded, and only when called from sorting; the list
				// is not cleared here, so ids recorded earlier also trigger the re-sort below.
				if (isSort && (int)resSaviorData["status"] == 2) {
					GameManager.prisoner_savior_id.Add(Convert.ToInt64(resSaviorData["user_savior_id"]));
				}
			}
			count++;
		}
		// 一覧のソートからコールされた場合
		if (isSort) {
			// 囚われを更新した場合一覧をソートしなおす
			if (GameManager.prisoner_savior_id.Count > 0) {
				// The re-sort runs only if the Canvas has a ChangeSavior component.
				var Change_Savior = GameObject.Find ("Canvas").GetComponent<ChangeSavior>();
				if (Change_Savior != null) {
					Change_Savior.SortSaviorList ();
				}
			}
		}
		GameManager.ShowConnecting(false, true);
	}

	/// <summary>
	/// Same panel setup as CreateSaviorDetail, for a mix material, but without the ClickDecision
	/// registration.
	/// </summary>
	public static void CreateMixMaterialDetail (Hashtable saviorData, GameObject parentObj) {
		GameObject MixMaterialDetailPanel = (GameObject)Resources.Load ("Prefabs/MixMaterialDetailePanel", typeof(GameObject));
		GameObject Obj = UnityEngine.Object.Instantiate (MixMaterialDetailPanel);
		Obj.transform.parent = parentObj.transform;
		Obj.transform.localScale = Vector3.one;
		Obj.transform.localPosition = Vector3.zero;
		Obj.name = "MixMaterialDetailPanel";
		Obj.GetComponent <MixMaterialDetailePanel> ().Init (saviorData);
	}

	/// <summary>
	/// Returns the stat gains an accessory gives, or saviorData itself when equipmentData is null.
	/// Only the first proc entry is read, and its '@'-separated parameters map to stats by index.
	/// Types 101 and 102 scale or add atk, def, hp, ap and agl using indexes 1, 2, 3, 4 and 6;
	/// types 103 and 104 change the seven base parameters and then recompute the derived stats.
	/// </summary>
	public static Hashtable EquipmentRevisionStatus(Hashtable equipmentData = null, Hashtable saviorData = null){
		
		if (equipmentData != null) {
			// The shallow clone keeps saviorData unchanged so the differences below have a
			// baseline.
			Hashtable hash = (Hashtable)saviorData.Clone ();
			Hashtable accessory_mst = (Hashtable)equipmentData ["accessory_mst"];
			List<object> proc_Data = (List<object>)accessory_mst ["proc_data"];
			string[] sp_data = ((Hashtable)proc_Data [0])["proc_param"].ToString ().Split ('@');

			switch ((int)((Hashtable)proc_Data [0])["proc_type"]) {
			case 101: //ステータス増加率(%)
				// Percent example: atk 200 with parameter 10 gives 200 + 200 / 100 * 10 = 220, so
				// atkUp is 20.
				hash ["atk"] = Convert.ToSingle (hash ["atk"]) + (Convert.ToSingle (hash ["atk"]) / 100 * int.Parse (sp_data [1]));
				hash ["def"] = Convert.ToSingle (hash ["def"]) + (Convert.ToSingle (hash ["def"]) / 100 * int.Parse (sp_data [2]));
				hash ["hp"] = Convert.ToSingle (hash ["hp"]) + (Convert.ToSingle (hash ["hp"]) / 100 * int.Parse (sp_data [3]));
				hash ["ap"] = Convert.ToSingle (hash ["ap"]) + (Convert.ToSingle (hash ["ap"]) / 100 * int.Parse (sp_data [4]));
				hash ["agl"] = Convert.ToSingle (hash ["agl"]) + (Convert.ToSingle (hash ["agl"]) / 100 * int.Parse (sp_data [6]));
				break;
			case 102: //ステータス増加値
				hash ["atk"] = Convert.ToSingle (hash ["atk"]) + int.Parse (sp_data [1]);
				hash ["def"] = Convert.ToSingle (hash ["def"]) + int.Parse (sp_data [2]);
				hash ["hp"] = Convert.ToSingle (hash ["hp"]) + int.Parse (sp_data [3]);
				hash ["ap"] = Convert.ToSingle (hash ["ap"]) + int.Parse (sp_data [4]);
				hash ["agl"] = Convert.ToSingle (hash ["agl"]) + int.Parse (sp_data [6]);
				break;
			case 103: //基礎パラメータ(変化率)
				hash ["vit"] = Convert.ToSingle (hash ["vit"]) + (Convert.ToSingle (hash ["vit"]) / 100 * int.Parse (sp_data [0]));
				hash ["mnd"] = Convert.ToSingle (hash ["mnd"]) + (Convert.ToSingle (hash ["mnd"]) / 100 * int.Parse (sp_data [1]));
				hash ["str"] = Convert.ToSingle (hash ["str"]) + (Convert.ToSingle (hash ["str"]) / 100 * int.Parse (sp_data [2]));
				hash ["con"] = Convert.ToSingle (hash ["con"]) + (Convert.ToSingle (hash ["con"]) / 100 * int.Parse (sp_data [3]));
				hash ["dex"] = Convert.ToSingle (hash ["dex"]) + (Convert.ToSingle (hash ["dex"]) / 100 * int.Parse (sp_data [4]));
				hash ["agl"] = Convert.ToSingle (hash ["agl"]) + (Convert.ToSingle (hash ["agl"]) / 100 * int.Parse (sp_data [5]));
				hash ["int"] = Convert.ToSingle (hash ["int"]) + (Convert.ToSingle (hash ["int"]) / 100 * int.Parse (sp_data [6]));
				hash = EquipmentUpdate(hash);
				break;
			case 104: //基礎パラメータ(増加値)
				hash["vit"] = Convert.ToSingle (hash ["vit"]) + int.Parse (sp_data [0]);
				hash["mnd"] = Convert.ToSingle (hash ["mnd"]) + int.Parse (sp_data [1]);
				hash["str"] = Convert.ToSingle (hash ["str"]) + int.Parse (sp_data [2]);
				hash["con"] = Convert.ToSingle (hash ["con"]) + int.Parse (sp_data [3]);
				hash["dex"] = Convert.ToSingle (hash ["dex"]) + int.Parse (sp_data [4]);
				hash["agl"] = Convert.ToSingle (hash ["agl"]) + int.Parse (sp_data [5]);
				hash["int"] = Convert.ToSingle (hash ["int"]) + int.Parse (sp_data [6]);
				hash = EquipmentUpdate(hash);
				break;
			default:
				// Unknown types only convert values to float, so every gain is 0.
				hash ["atk"] = Convert.ToSingle (hash ["atk"]);
				hash ["def"] = Convert.ToSingle (hash ["def"]);
				hash ["hp"] = Convert.ToSingle (hash ["hp"]);
				hash ["ap"] = Convert.ToSingle (hash ["ap"]);
				hash ["agl"] = Convert.ToSingle (hash ["agl"]);
				break;

			}
			
			
			
			
			
			// The result holds only differences, never full stats; callers add them to their own
			// values.
			Hashtable UpStatus = new Hashtable ();
			UpStatus["hpUp"]  = Convert.ToSingle(hash["hp"]) - Convert.ToSingle(saviorData["hp"]);
			UpStatus["spUp"]  = Convert.ToSingle(hash["ap"]) - Convert.ToSingle(saviorData["ap"]);
			UpStatus["atkUp"] = Convert.ToSingle(hash["atk"]) - Convert.ToSingle(saviorData["atk"]);
			UpStatus["defUp"] = Convert.ToSingle(hash["def"]) - Convert.ToSingle(saviorData["def"]);
			UpStatus["spdUp"] = Convert.ToSingle(hash["agl"]) - Convert.ToSingle(saviorData["agl"]);
			UpStatus ["vitUp"] = Convert.ToSingle (hash ["vit"]) - Convert.ToSingle (saviorData ["vit"]);
			UpStatus ["mndUp"] = Convert.ToSingle (hash ["mnd"]) - Convert.ToSingle (saviorData ["mnd"]);
			UpStatus ["strUp"] = Convert.ToSingle (hash ["str"]) - Convert.ToSingle (saviorData ["str"]);
			UpStatus ["conUp"] = Convert.ToSingle (hash ["con"]) - Convert.ToSingle (saviorData ["con"]);
			UpStatus ["dexUp"] = Convert.ToSingle (hash ["dex"]) - Convert.ToSingle (saviorData ["dex"]);
			UpStatus ["intUp"] = Convert.ToSingle (hash ["int"]) - Convert.ToSingle (saviorData ["int"]);
			return UpStatus;
		}
		return saviorData;
	}
	/// <summary>
	/// Same stat formulas as calcLvUpStatus at the current level, plus the weapon's atk_addition
	/// and the dress's def_addition, written into a shallow clone so that other keys survive.
	/// </summary>
	public static Hashtable EquipmentUpdate(Hashtable saviorData){
		float nextLv = Convert.ToInt32 (saviorData ["level"]);
		//--武器、神衣の情報取得	
		Hashtable weaponData =  GameManager.GetSqlOne ("weapon_mst", "weapon_id = " + saviorData ["weapon_id"]);
		int weapon = Convert.ToInt32 (weaponData ["atk_addition"]);
		Hashtable dressData = GameManager.GetSqlOne ("dress_mst", "dress_id = " + saviorData ["dress_id"]);
		int dress = Convert.ToInt32 (dressData ["def_addition"]);
		//--

		//NOTE HASHに更新した神情報を持たせるために必要
		Hashtable hash = (Hashtable)saviorData.Clone ();
		hash ["hp"] = (int)((((Convert.ToSingle (saviorData ["vit"]) * (nextLv / 2f) * 10.15f) + (Convert.ToSingle (saviorData ["int"]) * 80.0f)) / 2) + (Convert.ToSingle (saviorData ["vit"]) * 10));
		hash ["ap"] = (int)((((Convert.ToSingle (saviorData ["mnd"]) * (nextLv / 2f) * 0.35f) + (Convert.ToSingle (saviorData ["int"]) * 7.0f)) / 2) + (Convert.ToSingle (saviorData ["mnd"]) * 10));
		hash ["atk"] = (int)((((Convert.ToSingle (saviorData ["str"]) * (nextLv / 2f) * 4.50f) + (Convert.ToSingle (saviorData ["int"]) * 30.0f)) / 2) + (Convert.ToSingle (saviorData ["str"]) * 10));
		hash ["def"] = (int)((((Convert.ToSingle (saviorData ["con"]) * (nextLv / 2f) * 4.50f) + (Convert.ToSingle (saviorData ["int"]) * 30.0f)) / 2) + (Convert.ToSingle (saviorData ["con"]) * 10));
		hash ["agl"] = Convert.ToInt32 (saviorData ["agl"]);

		hash["atk"] = Convert.ToInt32 (hash ["atk"]) + weapon;
		hash["def"] = Convert.ToInt32 (hash ["def"]) + dress;

		return hash;
	}

	/// <summary>
	/// Saviors and mix materials with ref = 0 are counted together, so both kinds count toward the
	/// same total.
	/// </summary>
	public static int GetSaviorCount() {
		List<Hashtable> savior = GameManager.SimpleSqlSelect ("get_savior", "_id", "ref = 0");
		List<Hashtable> material = GameManager.SimpleSqlSelect ("get_mix_material", "_id", "ref = 0");
		return savior.Count + material.Count;
	} 
}
