/*
 * Shows what a savior needs for its next awakening and performs that awakening. Init reads the
 * awakening steps for the savior's class and the owned count of each awakening material. It fills
 * up to four item slots with have/need text and masks, and records the materials to consume in
 * useItemData. It enables the OK button only when materials, level and gold all suffice.
 * ExecArousal then calls the server, deducts the materials and deletes the old savior row in one
 * local SQLite transaction, inserts the server's new savior data and plays the ArousalEffectPanel.
 * It depends on the useItemData and arousalPrice that Init set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ArousalMainPanel : OHBehaviour 
{
    public GameObject prefab;
	public Text price;
	/// <summary>
	/// One clone of every awake_material_mst row, with "num" set to the owned count, or 0 when the
	/// player has no row for that material.
	/// </summary>
	public List<Hashtable> itemlist;
	public Hashtable saviorData;
    /// <summary>
    /// The four item slots; Init fills them in order from index 0 and stops after the fourth
    /// material.
    /// </summary>
    public Image[] useItem = new Image[4];
    public Text[] useItemText = new Text[4];
    public Image[] maskImg = new Image[4];
	public Button okBtn;
	/// <summary>
	/// Price of the matched awakening step; ExecArousal sends it to the server as awake_price.
	/// </summary>
	int arousalPrice;
    /// <summary>
    /// One {item_id, item_num} entry per matched material; ExecArousal subtracts these counts from
    /// the local material rows.
    /// </summary>
    List<Hashtable> useItemData;

    // Use this for initialization
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    // ステータスの表示データセット
    public void Init(Hashtable saviorData) 
    {
		// The list and price are rebuilt on every call, and the button starts disabled, so a call
		// that returns early leaves it unusable.
		itemlist = new List<Hashtable>();
        useItemData = new List<Hashtable>();
		arousalPrice = 0;
		okBtn.interactable = false;

		// Passing null reuses the savior already stored, which lets the panel refresh without new
		// data.
		if (saviorData != null) {
			this.saviorData = saviorData;
		} else {
			saviorData = this.saviorData;
		}


		// Selects every awakening step for the savior's class; the loop below uses only the step
		// whose awake_count is one above the savior's current awake value.
		List <Hashtable> as_list = GameManager.GetSql ("savior_awake_mst", "class = "+ saviorData ["class"]+" and ref = 0", null, 0, 0);
		List <Hashtable> ai_list = GameManager.GetSql ("awake_material_mst", "ref = 0", "order by awake_material_id", 0, 0);

		foreach (Hashtable itemdata in ai_list) {
            Debug.Log("<color=red>"+Json.Encode(itemdata) +"</color>");
            List<Hashtable> datalist = GameManager.GetSql("get_awake_material", "awake_material_id = " + itemdata["awake_material_id"], null, 0, 0);
            if (datalist.Count > 0)
            {
                Debug.Log("<color=blue>" + Json.Encode(datalist[0]) + "</color>");
                Hashtable data = datalist[0];
                itemdata["num"] = data["num"];
                Hashtable itemdata2 = (Hashtable)itemdata.Clone();
                itemlist.Add(itemdata2);
            }
            else
            {
                // An unowned material still gets an entry with count 0, so a required item the
                // player lacks shows as "0/n".
                itemdata["num"] = 0;
                Hashtable itemdata3 = (Hashtable)itemdata.Clone();
                itemlist.Add(itemdata3);
            }
		}

        // Blank icon for slots whose item_id is 0.
        Sprite item = (Sprite)Resources.Load("images/ic01000099999", typeof(Sprite));
        foreach (Hashtable savior_awake in as_list) {
			Debug.Log("<color=yellow>"+Json.Encode(savior_awake) +"</color>");
			if ((int)savior_awake["awake_count"] == (int)saviorData["awake"] + 1) {
				int[] needNum = new int[4];
				int[] haveNum = new int[4];
				int i = 0;

				foreach (Hashtable data in (List<object>)savior_awake["item_data"]) {
                    useItem[i].gameObject.SetActive(true);
                    // If no material row matches, need and have both stay 0, so the slot is
                    // unmasked and adds nothing to useItemData.
                    foreach (Hashtable itemdata in itemlist){
						if((int)itemdata["awake_material_id"] == (int)data["item_id"]){
                            needNum[i] = (int)data["item_num"];
                            haveNum[i] = (int)itemdata["num"];
                            Hashtable useitem = new Hashtable();
                            useitem["item_id"] = data["item_id"];
                            useitem["item_num"] = data["item_num"];
                            useItemData.Add(useitem);
						}
					}
                    if ((int)data["item_id"] != 0) {
                        useItemText[i].text = (haveNum[i]).ToString() + "/" + (needNum[i]).ToString();
                        // The icon file number is the item id minus one, zero-padded to two
                        // digits: item_id 3 gives "02".
                        useItem[i].sprite = GetSprite(string.Format("/image/icon/item/ic040000994{0:D2}.png", (int)data["item_id"] - 1));
                    } else {
                        useItemText[i].text = string.Empty;
                        useItem[i].sprite = item;
                    }
                    // Example: need 5, have 3 shows the mask over that slot.
                    if (needNum[i] > haveNum[i]) {
                        maskImg[i].gameObject.SetActive(true);
                    } else {
                        maskImg[i].gameObject.SetActive(false);
                    }
                    Debug.Log("<color=yellow>" + Json.Encode(data) + "</color>");
                    i++;
                    if (i >= 4) break;
				}
				// The price is shown even when a check below later leaves the button disabled.
				price.text = ((int)savior_awake ["price"]).ToString ();
				arousalPrice = (int)savior_awake ["price"];

				// Each return ends Init with okBtn still off; only a step that passes the
				// material, level and gold checks in turn enables it.
				for (int j = 0; j < i; j++) {
					if(needNum[j] > haveNum[j]){
						return;
					}
				}

				if((int)savior_awake ["level"] > (int)saviorData["level"]){
					return;
				}

				if((int)savior_awake ["price"] > GameManager.gold){
					return;
				}

				okBtn.interactable = true;
			}
		}


    }

    public IEnumerator ExecArousal()
    {
        // Captured before the server call, while saviorData still holds the pre-awakening awake
        // value, for the effect panel's "before" text.
        string beforMaxLv = resultDataSet((int)saviorData["awake"], (Hashtable)saviorData["savior_mst"]);
        ChangeSavior changeSaviorScript = GetComponent<ChangeSavior>();
        // 以降サーバー通信（進化処理）
        GameObject connection = GameManager.ShowConnecting(true);
        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        string key = GameManager.phpkey["awake_savior"];
        req["user_id"] = GameManager.userid;
        req["awake_price"] = arousalPrice;
        req["user_savior_id"] = saviorData["user_savior_id"];

        // Waits for the Ajax call to finish; the callback copies the response into res.
        yield return StartCoroutine(
            connection.GetComponent<Connecting>().Ajax(
                "awake_savior", req, (Hashtable r) =>
                {
                    res = r;
                }
            )
        );

        Debug.Log(res["success"]);
        // On failure, the connecting overlay is hidden only when the dialog's button callback
        // runs, and the coroutine ends without touching local data.
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(
                dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (int num) =>
                {
                    GameManager.ShowConnecting(false);
                })
            );
            yield break;
        }

        Debug.Log("通信成功");

        // Reopens the database handles if they are not open yet, because the transaction below
        // needs userdb.
        if (GameManager.userdb == null)
            GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);

        if (GameManager.masterdb == null)
            GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);

		Hashtable selectData = null;
        bool sqliteSuccess = false;
        Hashtable newBaseSaviorData = new Hashtable();
        // トランザクション開始
        try
        {
            // The material deductions and the deletion of the old savior are committed together;
            // any exception rolls back all of them.
            GameManager.userdb.transactionStart();
            // アイテム選択
            foreach (Hashtable useItem in useItemData) {
                Debug.Log("<color=blue>"+Json.Encode(useItem)+"</color>");
                // Each material row stores encrypted JSON: it is decrypted, "num" is reduced by
                // item_num, for example 5 minus 3 gives 2, and the row is written back encrypted
                // with the same keys.
                var selectSql = "select * from get_awake_material where awake_material_id = " + useItem["item_id"] + " and ref = 0;";
                var updateSql = "update get_awake_material set data =";
                DataTable dt = GameManager.userdb.ExecuteQueryEx(selectSql);
                string pkey = GameManager.phpkey["get_awake_material"];
                foreach (DataRow row in dt.Rows)
                {
                    selectData = Json.Decode(GameManager.responseDecrypt((string)row["data"],pkey,GameManager.mstkey["mst"]));
                    Debug.Log(Json.Encode(selectData));
                    selectData["num"] = (int)selectData["num"] - (int)useItem["item_num"];
                    updateSql = updateSql + "\"" + GameManager.requestEncrypt(Json.Encode(selectData),pkey,GameManager.mstkey["mst"]) + "\"";
                    updateSql = updateSql + " where ref = 0 and awake_material_id = " + selectData["awake_material_id"].ToString();
                    Debug.Log(updateSql);
                    GameManager.userdb.ExecuteNonQueryEx(updateSql);
                    Debug.Log(selectData);
                    Debug.Log(Json.Encode(selectData));
                }
            }
            // サーバー通信でゴールドの値だけ変えます
            GameManager.gold = (int)res["gold"];
			// The post-awakening savior is read from savior_data["1"]["savior_structure"] in the
			// server response.
			var getSaviorData = (Hashtable)res["savior_data"];
			var play_nomal = (Hashtable)getSaviorData["1"];
            // サーバーから送られてくる進化後の情報をここで格納してます
            newBaseSaviorData = (Hashtable)play_nomal["savior_structure"];
            // 進化前のサーバントを削除
            string deleteSql = "delete from get_savior where _id = " + saviorData["_id"].ToString() + ";";
            // Removes the pre-awakening row by its local _id; the server's version is inserted
            // again after the commit.
            GameManager.userdb.ExecuteNonQueryEx(deleteSql);
            GameManager.userdb.transactionCommit();

            sqliteSuccess = true;
        }
        catch (System.Exception e)
        {
            // コミット取りやめ(ロールバック)
            GameManager.userdb.transactionRollBack();
            Debug.Log(e.Message);
            sqliteSuccess = false;
        }

        if (!sqliteSuccess)
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(
                dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, (int num) =>
                {
                    GameManager.ShowConnecting(false);
                })
            );
            yield break;
        }

        // This one-second pause happens after a successful commit.
        yield return new WaitForSeconds(1);
        Debug.Log(Json.Encode(newBaseSaviorData));

        // 新しいサーバントの格納・サーバントリストに保存された情報だけログイン時の情報で上書きする(サーバント全体更新が挟まらないと状態が更新されないので）
        Connecting connectScript = connection.GetComponent<Connecting>();
        // The old row's _id minus one is passed as dbindex, e.g. _id 12 gives 11, before the
        // expanded savior is inserted into get_savior.
        connectScript.dbindex = (int)saviorData["_id"] - 1;
        connectScript.InsertUserData("get_savior", connectScript.ExpandSavior(newBaseSaviorData));

        // 進化前の情報とアイテムの持ち数を更新
        Hashtable getNewSavior = new Hashtable();
        List<Hashtable> svrList = GameManager.GetSql("get_savior", "user_savior_id = " + newBaseSaviorData["user_savior_id"].ToString(), null, 0, 0);
        // Reads the inserted row back by user_savior_id; indexing [0] requires that the insert
        // produced a row.
        getNewSavior = svrList[0];
        // サーバント情報が確実に処理されるのを保証するためにとりあえず挟んでます
        yield return new WaitForSeconds(1);
        price.text = "0";
        okBtn.interactable = false;

        Sprite blankImg = (Sprite)Resources.Load("images/ic01000099999", typeof(Sprite));

        // Resets all four slots and the price, since the requirements shown no longer apply to the
        // awakened savior.
        for (int i = 0; i < 4; i++) {
            useItemText[i].text = string.Empty;
            useItem[i].sprite = blankImg;
            maskImg[i].gameObject.SetActive(false);
        }
        if (getNewSavior != null) {
            saviorData = getNewSavior;
        }

        GameManager.ShowConnecting(false);

        // The effect panel is parented first, then given unit scale and zero local position, so it
        // sits exactly over this panel.
        prefab = GameManager.LoadPrefab("ArousalEffectPanel");
        // 親を設定
        prefab.transform.SetParent(transform);
        // 拡大倍率を1に設定
        prefab.transform.localScale = Vector3.one;
        // ローカル座標のパスを設定
        prefab.transform.localPosition = Vector3.zero;
		// Stored ids are one-based while sprite and voice ids are zero-based: savior_id 5 gives 4.
		int baseSvrId = (int)getNewSavior["savior_id"]-1;
		prefab.transform.FindChild("MainPanel").GetComponent<AnimEffect>().iSaviorId = baseSvrId;
		prefab.transform.FindChild("MainPanel").GetComponent<AnimEffect>().iVoiceId = 27;
		int iAwake = 0;
        if (getNewSavior["awake"] != null) {
            iAwake = (int)getNewSavior["awake"];
        }

		GameObject moziImg = prefab.transform.FindChild("MainPanel/MoziImg").gameObject;
		moziImg.GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", iAwake>=2 ? "al000107" : "al000107"));

		// The result flag is 0 while awake is below 2 and 1 from 2 upward.
		prefab.transform.FindChild("MainPanel").GetComponent<AnimEffect>().iResult = iAwake<2 ? 0 : 1;
		int iHanabiLength = 36;
        GameObject[] Hanabi = new GameObject[iHanabiLength];
        // The effect panel must contain 36 children MainPanel/Hanabi/f0 to f35; FindChild returns
        // null for any that is missing, and .gameObject then throws.
        for (int i = 0; i < iHanabiLength; i++) {
            Hanabi[i] = prefab.transform.FindChild(string.Format("MainPanel/Hanabi/f{0}", i)).gameObject;
            Hanabi[i].GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("images/{0}", iAwake>=2 ? "al000109" : "al000109"));
        }
		GameObject svrImg = prefab.transform.FindChild ("MainPanel/CharaImg").gameObject;
		// 立ち絵
		svrImg.GetComponent<Image> ().sprite = GameManager.GetSprite (string.Format (OHDefines.IMG_UNIT, baseSvrId, (int)getNewSavior["class"]-1));

		GameObject bfLv=prefab.transform.FindChild("MainPanel/StatusImg/BeforeImg/BeforeLvTxt").gameObject;
		bfLv.GetComponent<Text>().text = beforMaxLv;

		GameObject afLv=prefab.transform.FindChild("MainPanel/StatusImg/AfterImg/AfterLvTxt").gameObject;
		// The new awake value selects the cap shown as "after", e.g. awake 1 shows
		// awake_max_level1.
		afLv.GetComponent<Text>().text = resultDataSet((int)getNewSavior["awake"], (Hashtable)saviorData["savior_mst"]);
		// Polls once per frame until the panel is destroyed; Unity's null comparison is true for
		// destroyed objects.
		while (prefab != null)
		{
			yield return null;
		}
		GameManager.ShowConnecting(true);
        // コルーチン終了を待たずに一つ先のコルーチンを割り込んで処理するために一つ命令を挟む
        yield return null;
        // Rebuilds the awakening page for the new savior through the ChangeSavior component on
        // this object.
        changeSaviorScript.ArousalMainPage(getNewSavior);
        GameManager.ShowConnecting(false);
        yield break;
    }

    // 突破のMAXLv格納用
    private string resultDataSet(int awake, Hashtable mst)
    {
        // Maps an awake count to the matching level cap: 1 reads awake_max_level1, 2 reads
        // awake_max_level2, and any other value, including 0, reads max_level.
        string result;
        switch (awake)
        {
            case 1:
                result = ((int)mst["awake_max_level1"]).ToString();
                break;
            case 2:
                result = ((int)mst["awake_max_level2"]).ToString();
                break;
            default:
                result = ((int)mst["max_level"]).ToString();
                break;
        }
        return result;
    }
}
