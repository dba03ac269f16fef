/*
 * Lets the player pick up to two accessories for one savior, previews the resulting stats, and
 * commits the change. Init snapshots the savior's equipped accessories into beforeEquipDataList
 * and loads the two EquipmentDetailBtn slots. EquipmentChangeStatus runs each slot through
 * calcEquipmentStatus on a cloned stat table and writes totals and gains into trainingStatus.
 * ExecChange compares the slots with the snapshot and sends only the differences to the server. It
 * then mirrors them into the encrypted get_accessory rows inside one transaction and navigates
 * away. saviorPlusPoint is shared state: PlusInit must run before calcEquipmentStatus adds to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using DeepCopyCSharp;
using UnityEngine.UI;

public class EquipmentSaviorPanel : OHBehaviour {

	/// <summary>
	/// Set by Init and read when building the equip request, so Init must run before ExecChange.
	/// </summary>
	public Hashtable saviorData;//装備が付けられるかを確認するためにこれが必要(カスタム)
	public GameObject equipmentDetail1;//アクセサリー表示用1
	public GameObject equipmentDetail2;//アクセサリー表示用2
	/// <summary>
	/// The previous state that ExecChangeCoroutine diffs against; after a successful server call it
	/// is reloaded from the local DB, so a second commit diffs against the new state.
	/// </summary>
	public List<Hashtable> beforeEquipDataList;//装備変更前のアクセサリーデータ
	public GameObject btnIconObj;
	public GameObject nameTxt;
	public GameObject trainingStatus;
	/// <summary>
	/// Gains keyed atkUp, defUp, hpUp, spUp, spdUp and hitUp, where spUp tracks ap and spdUp tracks
	/// agl; it is null until PlusInit first runs.
	/// </summary>
	private Hashtable saviorPlusPoint;//サビアのステータスの変化量

	public void Init(Hashtable saviorData){

		//アイコン
		this.saviorData = saviorData;
		SaviorFunction.setButtonInfo(this.btnIconObj.GetComponent<ListBtnIconSaviorSelect>(), saviorData, false);


		List<Hashtable> beforeEquipData = new List<Hashtable>();

		List<Hashtable> userAccessoryList = GameManager.GetSql("get_accessory", "user_savior_id = "+saviorData["user_savior_id"].ToString());//アクセサリーマスター表示用リスト
		// The deep copy keeps the snapshot apart from the row tables handed to the slot buttons
		// below, so editing a slot's data cannot change what the diff treats as the previous
		// state.
		this.beforeEquipDataList = (List<Hashtable>)DeepCopyUtils.DeepCopy(userAccessoryList);//装備変更前の状態にディープコピー
		foreach (Hashtable temp in userAccessoryList) UnityEngine.Debug.Log("<color=blue>" + Json.Encode(temp) + "</color>");

		// Only the first two rows fill slots and an empty slot gets null; with more than two rows
		// the extras stay in the snapshot without a slot, so ExecChange would send them with equip
		// 0.
		if (userAccessoryList.Count == 1) {
			//アクセサリー表示用
			equipmentDetail1.GetComponent<EquipmentDetailBtn>().Init(userAccessoryList[0], this.saviorData);
			equipmentDetail2.GetComponent<EquipmentDetailBtn>().Init(null, this.saviorData);
		} else if (userAccessoryList.Count >= 2) {
			//アクセサリー表示用
			equipmentDetail1.GetComponent<EquipmentDetailBtn>().Init(userAccessoryList[0], this.saviorData);
			equipmentDetail2.GetComponent<EquipmentDetailBtn>().Init(userAccessoryList[1], this.saviorData);
		} else{
			//アクセサリー表示用
			equipmentDetail1.GetComponent<EquipmentDetailBtn>().Init(null, this.saviorData);
			equipmentDetail2.GetComponent<EquipmentDetailBtn>().Init(null, this.saviorData);
		}
	}


	//付けた装備の情報をサーバーとローカルDBに送る
	public void ExecChange(GameObject btn){
		// Runs as a coroutine because the server call and the error dialogs are awaited with
		// yield.
		StartCoroutine(this.ExecChangeCoroutine(btn));
	}

	/// <summary>
	/// Builds one request entry per changed accessory, matched by user_accessory_id as Int64: equip
	/// 0 for one in the snapshot but in neither slot, equip 1 for one in a slot but not in the
	/// snapshot. Example: snapshot {A, B} and slots {A, C} send B with 0 and C with 1, and A is
	/// left out.
	/// </summary>
	private IEnumerator ExecChangeCoroutine(GameObject btn){

		List<Hashtable> accessoryDataList = new List<Hashtable>();//送信データ

		//付ける予定の装備をリストにまとめる
		List<Hashtable> equipDataList = new List<Hashtable>() { equipmentDetail1.GetComponent<EquipmentDetailBtn>().equipmentData, equipmentDetail2.GetComponent<EquipmentDetailBtn>().equipmentData };
		//変更前の状態に外した装備ID
		foreach (Hashtable beforeEquip in beforeEquipDataList) {
			// A null entry ends the scan, so snapshot entries after it are not compared.
			if (beforeEquip == null) break;
			UnityEngine.Debug.Log("<color=blue>" + Json.Encode(beforeEquip) + "</color>");
			bool isSet=false;

			//変更前の状態と今の状態で異なる装備があれば送る
			foreach(Hashtable equip in equipDataList){//確認
				// An empty slot matches nothing, so it never keeps a previous accessory counted as
				// equipped.
				if (equip == null) continue;
				UnityEngine.Debug.Log(equip);

				if (Convert.ToInt64(beforeEquip["user_accessory_id"]) == Convert.ToInt64(equip["user_accessory_id"])){
					isSet = true;
					break;
				}
			}
			if (!isSet) {
				Hashtable accessoryData = new Hashtable();
				accessoryData["user_accessory_id"] = beforeEquip["user_accessory_id"];//装備ID
				accessoryData["user_savior_id"] = saviorData["user_savior_id"];//紐づけ先のサビアID
				accessoryData["equip"] = 0;//0は外した、1は付けた
				accessoryDataList.Add(accessoryData);
			}
		}


		foreach (Hashtable equip in equipDataList) {//新しく付けた装備も送る
			if (equip == null) continue;
			bool isSet = false;
			foreach (Hashtable beforeEquip in beforeEquipDataList)
			{
				if (beforeEquip == null) continue;

				if (Convert.ToInt64(beforeEquip["user_accessory_id"]) == Convert.ToInt64(equip["user_accessory_id"]))
				{
					isSet = true;
					break;
				}
			}
			// Accessories already in the snapshot are skipped, so an unchanged slot adds no
			// request entry.
			if (isSet)continue;

			Hashtable accessoryData = new Hashtable();
			accessoryData["user_accessory_id"] = equip["user_accessory_id"];//装備ID
			accessoryData["user_savior_id"] = saviorData["user_savior_id"];//紐づけ先のサビアID
			accessoryData["equip"] = 1;//1は設置、0は取り外し
			accessoryDataList.Add(accessoryData);
		}

		// With no differences no request is made and the method goes straight to navigation.
		if (accessoryDataList.Count != 0) {
			GameObject connect = GameManager.ShowConnecting(true);
			//サーバーに送る部分

			Hashtable req = new Hashtable();
			Hashtable res = new Hashtable();
			req["user_id"] = GameManager.userid;
			req["accessory_data"] = accessoryDataList;
			// The callback replaces res, and the Ajax coroutine is awaited, so res is read only
			// after it has finished.
			yield return StartCoroutine(connect.GetComponent<Connecting>().Ajax("equip_accessory", req, delegate(Hashtable r) { res = r; }));
			Debug.Log(res["success"]);
			// On server failure the local DB is not touched, and the method returns after the
			// dialog without navigating.
			if ((bool)res["success"] == false)
			{
				ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
				yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る"));

				GameManager.ShowConnecting(false);
				yield break;
			}
			else {
				Debug.Log("通信成功");

				//ローカルDB
				Hashtable selectData = null;//user_accessoryの'data'を格納するHashtable型
				bool sqliteSuccess = false;
				// All row updates share one transaction: an exception in any of them rolls back
				// every row, so the local DB never keeps part of a change.
				try {
					GameManager.userdb.transactionStart();

					//装備情報をサーバーに送り成功した場合、ローカルのサビアと装備の情報の更新を行う
					foreach (Hashtable accessoryData in accessoryDataList) {
						// Each row is read first because user_savior_id is also stored inside the
						// encrypted data, which has to be decrypted, edited and encrypted again.
						string selectSql = ("select * from get_accessory where user_accessory_id = " + (int)accessoryData["user_accessory_id"] + ";");
						string updateSql = "update get_accessory set ";

						//サーバーから得た装備情報のデータベースと、デバイス内のものを取得し、それぞれfor文で回して条件を満たすものに値を入れる
						DataTable dt = GameManager.userdb.ExecuteQueryEx(selectSql);//selectSqlは一つしか取れない
						string pkey = GameManager.phpkey["get_accessory"];
						DataRow row = dt.Rows[0];

						selectData = Json.Decode(GameManager.responseDecrypt((string)row["data"], pkey, GameManager.mstkey["mst"]));
						//ハッシュテーブルの編集用sqliteの求め
						Debug.Log(Json.Encode(selectData));
						// equip 1 links the row to this savior and equip 0 writes 0; the same
						// value goes into the column and into data.
						if ((int)accessoryData["equip"] == 1) {//デバイスが保持している、装備に設定されているサビアIDの変更
							selectData["user_savior_id"] = accessoryData["user_savior_id"];
						} else {
							selectData["user_savior_id"] = 0;
						}
						updateSql += "user_savior_id = " + selectData["user_savior_id"].ToString() + ", ";
						// The column and the encrypted data are written together, so GetSql
						// filters on user_savior_id match the value inside data.
						updateSql += "data = \"" + GameManager.requestEncrypt(Json.Encode(selectData), pkey, GameManager.mstkey["mst"]) + "\"";//user_accessoryのdataを暗号化して格納
						updateSql += " where user_accessory_id = " + selectData["user_accessory_id"].ToString();

						Debug.Log(updateSql);
						GameManager.userdb.ExecuteNonQueryEx(updateSql);

						Debug.Log(selectData);
						Debug.Log(Json.Encode(selectData));
					}
					GameManager.userdb.transactionCommit();
					sqliteSuccess = true;
				} catch (System.Exception e) {
					GameManager.userdb.transactionRollBack();
					Debug.Log(e.Message);
					sqliteSuccess = false;
				}


				// Reloaded whatever the transaction outcome, so the snapshot reflects what the
				// local DB now holds.
				beforeEquipDataList = GameManager.GetSql("get_accessory", "user_savior_id = " + saviorData["user_savior_id"].ToString());//表示用リスト


				// A local failure after a server success still shows an error and returns without
				// navigating.
				if (!sqliteSuccess) {//localDB更新失敗
					ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
					yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る"));
					GameManager.ShowConnecting(false);
					yield break;
				}
				GameManager.ShowConnecting(false);

			}

		}


		//サビアの一覧もしくはメニューに戻る(引数でボタン取得)
		if (btn.name == "BackBtn") {
			BackStack back = btn.GetComponent<BackStack>();
			back.setCallback(null);
			back.OnBack();
		} else {
			MenuFooterPanel footer = btn.GetComponent<MenuFooterPanel>();
			footer.setCallback(null);
			footer.OnClick();
		}
		// Reopens the user database from userdbpath if the handle is null after navigation.
		if (GameManager.userdb == null) {
			GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
		}
	}



	//能力値の計算
	//equipmentが載っているアクセサリーの数
	//trainingStatusとはサビアの表示の欄である
	public void EquipmentChangeStatus(Hashtable saviorData = null){
		//ステータスの増加量を入れる変数を初期化
		PlusInit();
		//変更後のステータスを計算
		Hashtable tempSavior = (Hashtable) saviorData.Clone();//装備をつける前のステータスはsaviorData、つけた後はtempSaviorに入れる

		//アクセサリー１とアクセサリー２の間の優先度指定用フラグ
		bool priorityFlag = false;//アクセサリー１に優先したいアクセサリーを入れていたらtrueにする
		//アクセサリー１の効果が101か102であった場合、アクセサリーの計算順を入れ替えたい
		if(equipmentDetail1.GetComponent<EquipmentDetailBtn>().equipmentData != null && equipmentDetail2.GetComponent<EquipmentDetailBtn>().equipmentData != null){
			// Reordering is considered only when both slots hold an accessory; a single accessory
			// is applied alone.
			Hashtable accessoryData1 = (Hashtable) equipmentDetail1.GetComponent<EquipmentDetailBtn>().equipmentData["accessory_mst"];//選択肢1番のアクセサリーマスター
			List<object> procData1 = (List<object>) accessoryData1 ["proc_data"];//選択肢１番のアクセサリーの効果
			// Only the first proc_data entry decides. If slot 1 is type 101 or 102 it is applied
			// last, on top of slot 2's result. Example with atk 100, slot 1 type 101 at 10 percent
			// and slot 2 type 102 at +5: swapped gives 105 and then 115.5, while the normal order
			// would give 110 and then 115.
			if ((int)((Hashtable) procData1[0])["proc_type"] == 101 || (int)((Hashtable) procData1[0])["proc_type"] == 102){
				priorityFlag = true;//アクセサリー１の効能が該当したら入れ替え
			}

		}
		if(priorityFlag){//アクセサリー１が該当したらアクセサリー１と２の効果を入れ替え
			// Each call receives the previous result and adds only its own difference to
			// saviorPlusPoint, so the gains of both slots sum.
			tempSavior = calcEquipmentStatus(equipmentDetail2.GetComponent<EquipmentDetailBtn>().equipmentData, tempSavior);
			tempSavior = calcEquipmentStatus(equipmentDetail1.GetComponent<EquipmentDetailBtn>().equipmentData, tempSavior);
		}else{
			tempSavior = calcEquipmentStatus(equipmentDetail1.GetComponent<EquipmentDetailBtn>().equipmentData, tempSavior);
			tempSavior = calcEquipmentStatus(equipmentDetail2.GetComponent<EquipmentDetailBtn>().equipmentData, tempSavior);
		}
		// Receives the stats without accessories, because ChangeText adds the accumulated gains to
		// them itself.
		ChangeText(saviorData);//計算前のやつ

		// Gains are floored to whole numbers before ParamAddText shows them, so 15.5 becomes 15
		// and -0.5 becomes -1.
		saviorPlusPoint["atkUp"] = Convert.ToInt32(Math.Floor(Convert.ToSingle(saviorPlusPoint["atkUp"])));
		saviorPlusPoint["defUp"] = Convert.ToInt32(Math.Floor(Convert.ToSingle(saviorPlusPoint["defUp"])));
		saviorPlusPoint["hpUp"] = Convert.ToInt32(Math.Floor(Convert.ToSingle(saviorPlusPoint["hpUp"])));
		saviorPlusPoint["spUp"] = Convert.ToInt32(Math.Floor(Convert.ToSingle(saviorPlusPoint["spUp"])));
		saviorPlusPoint["spdUp"] = Convert.ToInt32(Math.Floor(Convert.ToSingle(saviorPlusPoint["spdUp"])));
		saviorPlusPoint["hitUp"] = Convert.ToInt32(Math.Floor(Convert.ToSingle(saviorPlusPoint["hitUp"])));
		//+10　というのを出現させる処理　引数1はステータスの増加量と+何かを出す親オブジェ　引数2はステータスの増減量を入れたHashtable型
		this.GetComponent<ChangeSavior>().ParamAddText(this.trainingStatus, saviorPlusPoint, true);

	}

	/// <summary>
	/// Applies one accessory to a clone of saviorData and returns the clone, adding the clone's
	/// change in atk, def, hp, ap and agl to saviorPlusPoint, which must already exist; a null
	/// accessory returns the input unchanged and adds nothing.
	/// </summary>
	public Hashtable calcEquipmentStatus(Hashtable equipmentData = null, Hashtable saviorData = null){
		if (equipmentData != null)//null出なければ、or nullだった場合は今までの値を返す
		{
			Hashtable tempSavior = (Hashtable) saviorData.Clone();//サビアの表示が中途半端に残らないようにクローン作って最後に返す	
			Hashtable accessoryData = (Hashtable) equipmentData["accessory_mst"];//選択中のアクセサリーマスター
			// Only proc_data[0] is used; proc_param is split on '@' and each stat parses its own
			// field with int.Parse. Types 101 and 102 read fields 1, 2, 3, 4 and 6 for atk, def,
			// hp, ap and agl, and field 5 is not read. Example for type 101 with field 1 set to 10
			// and atk 200: 200 + 200 / 100 * 10 = 220.
			List<object> procData = (List<object>) accessoryData["proc_data"];//選択中のアクセサリーの効果

			//アクセサリーの演算処理(食い違いがあればバグだと思ってたほうがいい)---------------------------
			switch ((int) ((Hashtable) procData[0])["proc_type"]) //アクセサリーマスター内proc_typeを元に表示ステータスを変える
			{
				//アクセサリーの効果に応じた効率上昇
				case 101:
					//以下は一つのアクセサリーで能力値を増やすタイプ（掛け算、足し算）
					tempSavior["atk"] = Convert.ToSingle(tempSavior["atk"]) + (Convert.ToSingle(tempSavior["atk"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[1]));//ATKの指定の場所の値取って計算
					tempSavior["def"] = Convert.ToSingle(tempSavior["def"]) + (Convert.ToSingle(tempSavior["def"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[2]));//DEFの指定の場所の値取って計算
					tempSavior["hp"] = Convert.ToSingle(tempSavior["hp"]) + (Convert.ToSingle(tempSavior["hp"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[3]));//HPの指定の場所の値取って計算
					tempSavior["ap"] = Convert.ToSingle(tempSavior["ap"]) + (Convert.ToSingle(tempSavior["ap"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[4]));//APの指定の場所の値取って計算
					tempSavior["agl"] = Convert.ToSingle(tempSavior["agl"]) + (Convert.ToSingle(tempSavior["agl"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[6]));//AGLの指定の場所の値取って計算
					break;
				// Type 102 adds the same fields as flat amounts, e.g. field 1 set to 5 turns atk
				// 200 into 205.
				case 102:
					tempSavior["atk"] = Convert.ToSingle(tempSavior["atk"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[1]));//ATKの指定の場所の値取って計算
					tempSavior["def"] = Convert.ToSingle(tempSavior["def"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[2]));//DEFの指定の場所の値取って計算
					tempSavior["hp"] = Convert.ToSingle(tempSavior["hp"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[3]));//HPの指定の場所の値取って計算
					tempSavior["ap"] = Convert.ToSingle(tempSavior["ap"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[4]));//APの指定の場所の値取って計算
					tempSavior["agl"] = Convert.ToSingle(tempSavior["agl"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[6]));//AGLの指定の場所の値取って計算
					break;
				// Type 103 raises vit, mnd, str, con, dex, agl and int by the percentages in
				// fields 0 to 6. SaviorFunction.EquipmentUpdate then recomputes the table, and the
				// displayed stats change through that result.
				case 103:
					tempSavior["vit"] = Convert.ToSingle(tempSavior["vit"]) + (Convert.ToSingle(tempSavior["vit"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[0]));//vitの指定の場所の値取って計算
					tempSavior["mnd"] = Convert.ToSingle(tempSavior["mnd"]) + (Convert.ToSingle(tempSavior["mnd"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[1]));//mndの指定の場所の値取って計算
					tempSavior["str"] = Convert.ToSingle(tempSavior["str"]) + (Convert.ToSingle(tempSavior["str"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[2]));//strの指定の場所の値取って計算
					tempSavior["con"] = Convert.ToSingle(tempSavior["con"]) + (Convert.ToSingle(tempSavior["con"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[3]));//conの指定の場所の値取って計算
					tempSavior["dex"] = Convert.ToSingle(tempSavior["dex"]) + (Convert.ToSingle(tempSavior["dex"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[4]));//dexの指定の場所の値取って計算
					tempSavior["agl"] = Convert.ToSingle(tempSavior["agl"]) + (Convert.ToSingle(tempSavior["agl"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[5]));//aglの指定の場所の値取って計算
					tempSavior["int"] = Convert.ToSingle(tempSavior["int"]) + (Convert.ToSingle(tempSavior["int"]) / 100 * int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[6]));//intの指定の場所の値取って計算
					tempSavior = SaviorFunction.EquipmentUpdate(tempSavior);//ここでステータスの再計算
					break;
				// Type 104 adds fields 0 to 6 to the same seven attributes as flat amounts before
				// the same recalculation.
				case 104:
					tempSavior["vit"] = Convert.ToSingle(tempSavior["vit"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[0]));//vitの指定の場所の値取って計算
					tempSavior["mnd"] = Convert.ToSingle(tempSavior["mnd"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[1]));//mndの指定の場所の値取って計算
					tempSavior["str"] = Convert.ToSingle(tempSavior["str"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[2]));//strの指定の場所の値取って計算
					tempSavior["con"] = Convert.ToSingle(tempSavior["con"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[3]));//conの指定の場所の値取って計算
					tempSavior["dex"] = Convert.ToSingle(tempSavior["dex"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[4]));//dexの指定の場所の値取って計算
					tempSavior["agl"] = Convert.ToSingle(tempSavior["agl"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[5]));//aglの指定の場所の値取って計算
					tempSavior["int"] = Convert.ToSingle(tempSavior["int"]) + (int.Parse (((Hashtable) procData[0])["proc_param"].ToString ().Split ('@')[6]));//intの指定の場所の値取って計算
					tempSavior = SaviorFunction.EquipmentUpdate(tempSavior);//ここでステータスの再計算
					break;
				// Any other type only converts the five stats to float, so all its differences are
				// zero.
				default:
					tempSavior["atk"] = Convert.ToSingle(tempSavior["atk"]);//procTypeが指定のもの以外なら計算しないで数字を返す
					tempSavior["def"] = Convert.ToSingle(tempSavior["def"]);
					tempSavior["hp"] = Convert.ToSingle(tempSavior["hp"]);
					tempSavior["ap"] = Convert.ToSingle(tempSavior["ap"]);
					tempSavior["agl"] = Convert.ToSingle(tempSavior["agl"]);
					break;
			}
			//加算されたステータスをクローンから取り出してから、saviorをdeconstructして値を+していくべきだった
			saviorPlusPoint["atkUp"] = Convert.ToSingle(saviorPlusPoint["atkUp"])  + (Convert.ToSingle(tempSavior["atk"]) - Convert.ToSingle(saviorData["atk"]));
			saviorPlusPoint["defUp"] = Convert.ToSingle(saviorPlusPoint["defUp"])  + (Convert.ToSingle(tempSavior["def"]) - Convert.ToSingle(saviorData["def"]));
			saviorPlusPoint["hpUp"] = Convert.ToSingle(saviorPlusPoint["hpUp"])  + (Convert.ToSingle(tempSavior["hp"]) - Convert.ToSingle(saviorData["hp"]));
			saviorPlusPoint["spUp"] = Convert.ToSingle(saviorPlusPoint["spUp"])  + (Convert.ToSingle(tempSavior["ap"]) - Convert.ToSingle(saviorData["ap"]));
			saviorPlusPoint["spdUp"] = Convert.ToSingle(saviorPlusPoint["spdUp"]) + (Convert.ToSingle(tempSavior["agl"]) - Convert.ToSingle(saviorData["agl"]));//procによって加算されたAGL
			// Set to 0 on every call, so no accessory type ever changes it.
			saviorPlusPoint["hitUp"] = 0;
			return tempSavior;
		}

		// Nothing was equipped in this slot, so the running table passes through and no gain is
		// added.
		return saviorData;

	}


	public void ChangeText(Hashtable saviorData){//サビアの表示の欄を再計算の値で書き換える
		// Each shown total is floor(base + accumulated gain); for example hp 120 with hpUp 7.8
		// shows 127.
		this.trainingStatus.transform.FindChild("StatusImg/LpTxt 2").GetComponent<Text>().text = Math.Floor(Convert.ToSingle(saviorPlusPoint["hpUp"])  + Convert.ToSingle(saviorData["hp"])).ToString();
		this.trainingStatus.transform.FindChild("StatusImg/SpTxt 2").GetComponent<Text>().text = (Math.Floor(Convert.ToSingle(saviorPlusPoint["spUp"])  + Convert.ToSingle(saviorData["ap"]))).ToString();
		this.trainingStatus.transform.FindChild("StatusImg/AtkTxt 2").GetComponent<Text>().text = (Math.Floor(Convert.ToSingle(saviorPlusPoint["atkUp"]) + Convert.ToSingle(saviorData["atk"]))).ToString();
		this.trainingStatus.transform.FindChild("StatusImg/DefTxt 2").GetComponent<Text>().text = (Math.Floor(Convert.ToSingle(saviorPlusPoint["defUp"]) + Convert.ToSingle(saviorData["def"]))).ToString();
		this.trainingStatus.transform.FindChild("StatusImg/SpdTxt 2").GetComponent<Text>().text = (Math.Floor(Convert.ToSingle(saviorPlusPoint["spdUp"]) + Convert.ToSingle(saviorData["agl"]))).ToString();

	}

	//データベースのようなもの、レベルアップした時saviorですでに作ってある似たような処理の流用で大丈夫
	public void PlusInit(){//指定のステータスは初期化されて
		// A fresh table, so gains from an earlier preview do not carry into the next one.
		saviorPlusPoint = new Hashtable();//初期化
		saviorPlusPoint["atkUp"] = 0;
		saviorPlusPoint["defUp"] = 0;
		saviorPlusPoint["hpUp"] = 0;
		saviorPlusPoint["spUp"] = 0;
		saviorPlusPoint["spdUp"] = 0;
		saviorPlusPoint["hitUp"] = 0;
	}
	public void buttonActive(){
		// Both slots must have a child named OkBtn; Start makes them visible.
		this.equipmentDetail1.transform.FindChild ("OkBtn").gameObject.SetActive (true);
		this.equipmentDetail2.transform.FindChild ("OkBtn").gameObject.SetActive (true);
	}
	// Use this for initialization
	void Start () {
		buttonActive ();
	}

	// Update is called once per frame
	void Update () {
	}
}
