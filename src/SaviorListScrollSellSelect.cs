/*
 * Lets the player pick up to 10 adventurers or synthesis materials from a scrolling list, keeps
 * running sale totals, and sells the picked rows through the server. Init clears the selection and
 * wires the buttons. OnUpdateItem paints each recycled row, and OnBtnTap toggles a row in
 * checkSaviorList while adjusting the price sums. ExecSell splits the selection and runs
 * ExecSellSavior, which waits on a confirmation dialog through nowSeq. It then runs
 * ExecSellMixMaterial unless that dialog was cancelled, and finally calls Init again.
 * checkSaviorList and the three sums are shared state that OnBtnTap, LockCheck, AllReset2 and Init
 * keep in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SaviorListScrollSellSelect : SaviorListScroll
{
    /// <summary>
    /// Selection membership is tested by comparing user_savior_id, but removal uses the row
    /// Hashtable itself, so the same object must be added and removed.
    /// </summary>
    public List<Hashtable> checkSaviorList;//選択したキャラクターを入れるリスト
    /// <summary>
    /// Recomputed after every change as sellSaviorPriceSum plus sellMixMaterialPriceSum, and shown
    /// in sellPriceSumText.
    /// </summary>
    public int sellPriceSum;//売却金額合計
    public int sellSaviorPriceSum;//遭遇した冒険者の売却金額合計
    public int sellMixMaterialPriceSum; // 合成素材の売却金額合計
    public Text sellPriceSumText;//合計金額表示テキスト
    public Button sellBtn;//売却ボタン
    public Button deselectBtn;//選択解除ボタン
    public Text saviorPossessionText;//所持数

    /// <summary>
    /// Shared between the polling loop in ExecSellSavior and the tap handlers. NONE after a cancel
    /// tells ExecSell to skip the material sale.
    /// </summary>
    private ExecSeq nowSeq;

    private enum ExecSeq
    {
        NONE = 0,
        RARITY_CHECK = 1,
        RARITY_OK = 2,
        RARITY_NG = 3,
        /// <summary>
        /// DEFAULT is the idle value. It takes the implicit value 4 and is restored by Init and at
        /// the end of ExecSell.
        /// </summary>
        DEFAULT
    }

    //リストスタートメソッド
    //onclick:ボタンをタップしたときに呼ぶメソッド
    public void Init(GameObject header, System.Action onret, System.Action<Hashtable> onclick = null)
    {
        // Also runs after every sale, so it discards the previous selection and totals.
        checkSaviorList = new List<Hashtable>();
        sellPriceSum = 0;
        sellSaviorPriceSum = 0;
        sellMixMaterialPriceSum = 0;
        nowSeq = ExecSeq.DEFAULT;
        sellPriceSumText.text = sellPriceSum.ToString();
        // Listeners are cleared before being added so that repeated Init calls don't stack
        // handlers and run a tap twice.
        deselectBtn.onClick.RemoveAllListeners();
        sellBtn.onClick.RemoveAllListeners();
        deselectBtn.onClick.AddListener(() =>
        {
            AllReset();
        });
        sellBtn.onClick.AddListener(() =>
        {
            OnTapExecButton();
        });
        // Selling stays disabled until OnBtnTap adds the first row.
        sellBtn.interactable = false;
        base.Init(onclick, true);

        // 所持数表示
        var savior_list = list.Where(data => (int)data["prisoner"] != 1).ToList();
        saviorPossessionText.text = savior_list.Count.ToString() + "/" + GameManager.savior_max_num.ToString();
    }

    /// <summary>
    /// Rows are recycled, so every overlay layer and the interactable flag are reset first, before
    /// this entry's state is applied. Indexes outside 0..max-1 just hide the object.
    /// </summary>
    public override void OnUpdateItem(int itemCount, GameObject obj)
    {
        if (itemCount < 0 || itemCount >= max)
        {
            obj.SetActive(false);
            return;
        }
        obj.SetActive(true);

        InfiniteBtnIconSaviorSelect infiniteBtn = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
        infiniteBtn.LayerListBtnMask.SetActive(false);
        infiniteBtn.LayerNotChoiceTxt.SetActive(false);
        obj.GetComponent<Button>().interactable = true;
        infiniteBtn.LayerSaviorListBtnReleaseBtn.SetActive(false);
        infiniteBtn.LayerLockMark.SetActive(false);
        // In-deck rows are masked and made untappable so they cannot be sold.
        if ((bool)list[itemCount]["in_deck"] == true)
        {
            //選択できないようにマスクをかける
            infiniteBtn.LayerListBtnMask.SetActive(true);
            infiniteBtn.LayerNotChoiceTxt.SetActive(true);
            infiniteBtn.GetComponent<Button>().interactable = false;
        }

        // Adventurer and material rows are filled by different helpers. isSort only matters to the
        // adventurer one.
        if (!(bool)list[itemCount]["is_material"])
        {
            SaviorFunction.setButtonInfo(obj.GetComponent<InfiniteBtnIconSaviorSelect>(), list[itemCount], isSort);
        }
        else
        {
            SaviorFunction.setMaterialInfo(obj.GetComponent<InfiniteBtnIconSaviorSelect>(), list[itemCount]);
        }

        // Storing the widget in the row lets SetCheckMark and LockCheck reach the on-screen button
        // from the data alone.
        list[itemCount]["GameObject"] = obj;
        var infiniteBtnIconSaviorSelect = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
        infiniteBtnIconSaviorSelect.Init(this, itemCount);
        infiniteBtnIconSaviorSelect.SetSaviorData(list[itemCount]);
        obj.name = "SaviorListBtn" + (itemCount + 1);

        // Favourite (locked) rows get the lock mark plus the same mask as in-deck rows.
        if ((int)list[itemCount]["favorite"] == 1)
        {
            infiniteBtn.LayerLockMark.SetActive(true);
            infiniteBtn.LayerListBtnMask.SetActive(true);
            infiniteBtn.LayerNotChoiceTxt.SetActive(true);
            infiniteBtn.GetComponent<Button>().interactable = false;
        }

        // Prisoner rows stay in list but are hidden, matching their exclusion from the possession
        // count.
        if ((int)list[itemCount]["prisoner"] == 1)
        {
            obj.SetActive(false);
        }
        //リストへ追加
        if (!checkSaviorList.Where(data => (int)data["user_savior_id"] == (int)list[itemCount]["user_savior_id"]).Any())
        {
            //リストには入っていない
            SetCheckMark(itemCount, false);
        }
        else
        {
            //リストに入っている
            SetCheckMark(itemCount, true);
        }
    }

    /// <summary>
    /// Does nothing for an index at or past list.Count, a null row, or a row with no widget or
    /// component yet. A Hashtable returns null for a missing "GameObject" key, so rows never drawn
    /// are skipped.
    /// </summary>
    private void SetCheckMark(int id, bool isCheck)
    {
        if (id < list.Count)
        {
            var savior = list[id];
            if (savior == null)
            {
                return;
            }
            var obj = (GameObject)savior["GameObject"];
            if (obj == null)
            {
                return;
            }
            var script = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
            if (script == null)
            {
                return;
            }

            script.LayerSaviorListBtnCheckBox.SetActive(isCheck);
        }
    }

    /// <summary>
    /// Toggles one row in or out of the selection, adjusting the matching subtotal and the Sell
    /// button.
    /// </summary>
    public override void OnBtnTap(int id) {
        GameManager.playSe("se00", "1");
        //リストに無ければ足す
        if (!checkSaviorList.Where(data => (int)data["user_savior_id"] == (int)list[id]["user_savior_id"]).Any())
        {
            // Adding an 11th row shows an error and returns before any state changes.
            if (checkSaviorList.Count + 1 > 10)
            {
                var dialog = GameManager.ErrorDialog(transform);
                StartCoroutine(dialog.Show("一度に可能な解任は10名までです", "戻る", null, null, (int num) => { return; }));
                return;
            }
            // Adventurer rows without savior_mst are replaced by the full get_savior record.
            // in_deck, GameObject and is_material are carried over because the fetched row lacks
            // them, and later code casts them.
            if (!(bool)list[id]["is_material"] && !list[id].ContainsKey("savior_mst"))
            {
                // 冒険者データを取得
                var savior_data = list[id]["GameObject"];
                var in_deck = (bool)list[id]["in_deck"];
                list[id] = GameManager.GetSqlOne("get_savior",
                    string.Format("user_savior_id = {0}", Convert.ToInt64(list[id]["user_savior_id"])));
                list[id]["is_material"] = false;
                list[id]["in_deck"] = in_deck;
                list[id]["GameObject"] = savior_data;
            }
            // In sort mode the row is passed through ChangeSavior.CorrectSaviorList before it is
            // stored and priced.
            if (!(bool)list[id]["is_material"] && isSort == true) {
                ChangeSavior Change_Savior = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
                if (Change_Savior != null) {
                    list[id] = Change_Savior.CorrectSaviorList(list[id]);
                }
            }
            // The same object now in list[id] is what goes into the selection, so the
            // reference-based Remove below finds it. E.g. picking an adventurer priced 300 and a
            // material priced 50 gives a total of 350.
            checkSaviorList.Add(list[id]);
            if (!(bool)list[id]["is_material"])
            {
                sellSaviorPriceSum += (int)((Hashtable)list[id]["savior_mst"])["price"];
            }
            else
            {
                sellMixMaterialPriceSum += (int)((Hashtable)list[id]["mix_material_mst"])["price"];
            }
            sellPriceSum = sellSaviorPriceSum + sellMixMaterialPriceSum;
            SetCheckMark(id, true);
        }
        else
        {
            //リストにあるなら外す
            checkSaviorList.Remove(list[id]);
            if (!(bool)list[id]["is_material"])
            {
                sellSaviorPriceSum -= (int)((Hashtable)list[id]["savior_mst"])["price"];
            }
            else
            {
                sellMixMaterialPriceSum -= (int)((Hashtable)list[id]["mix_material_mst"])["price"];
            }
            sellPriceSum = sellSaviorPriceSum + sellMixMaterialPriceSum;
            SetCheckMark(id, false);
        }
        sellPriceSumText.text = sellPriceSum.ToString();
        // Selling is enabled only while the selection is non-empty.
        if(checkSaviorList.Count == 0)
        {
            sellBtn.interactable = false;
        }
        else
        {
            sellBtn.interactable = true;
        }
    }

    /// <summary>
    /// Opens the detail panel. For adventurers, LockCheck is passed as a callback so a favourite
    /// change made there updates the row and the selection.
    /// </summary>
    public override void OnBtnLong(int id)
    {
        if (!(bool)list[id]["is_material"])
        {
            SaviorFunction.CreateSaviorDetail(list[id], GameObject.Find("MainBodyPanel"), true, LockCheck);
        }
        else
        {
            SaviorFunction.CreateMixMaterialDetail(list[id], GameObject.Find("MainBodyPanel"));
        }
    }

    public void OnTapExecButton()
    {
        StartCoroutine(ExecSell());
    }

    /// <summary>
    /// Adventurers are sold first because their sale may be cancelled at the confirmation dialog.
    /// Materials are sold second, and both are skipped only in the cases checked below.
    /// </summary>
    public IEnumerator ExecSell()
    {
        GameManager.playSe("se00", "1");

        var sellSaviorList = checkSaviorList.Where(data =>
        {
            return !(bool)data["is_material"];
        }).ToList();

        var sellMixMaterialList = checkSaviorList.Where(data =>
        {
            return (bool)data["is_material"];
        }).ToList();

        if ((sellSaviorList.Any()))
        {
            yield return StartCoroutine(ExecSellSavior(sellSaviorList));
            yield return null;
        }

        // NONE is set only when the adventurer dialog was cancelled. With no adventurers selected
        // nowSeq is still DEFAULT, so materials are sold.
        if (sellMixMaterialList.Any() && nowSeq != ExecSeq.NONE)
        {
            yield return StartCoroutine(ExecSellMixMaterial(sellMixMaterialList));
        }

        nowSeq = ExecSeq.DEFAULT;

        // リスト再表示
        Init(null, null);

        // 追放後のリスト作り直し
        if (isSort == true) {
            ChangeSavior Change_Savior = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
            if (Change_Savior != null) {
                Change_Savior.FarewellSellAfter(list);
            }
        }
    }

    /// <summary>
    /// Shows a confirmation dialog, then, if confirmed, tells the server and removes the sold
    /// adventurers from the local database.
    /// </summary>
    public IEnumerator ExecSellSavior(List<Hashtable> sellSaviorList)
    {
        //レアリティが☆3以上を含んでいるか
        var Change_Savior = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
        var isRarity = false;
        // Any selected adventurer with class 3 or more switches to the second dialog page; e.g.
        // classes 1, 2 and 3 show Page2, while 1 and 2 show Page1.
        if (sellSaviorList.Where(data => data != null && Convert.ToInt32(data["class"]) >= 3).Any())
        {
            isRarity = true;
        }

        Debug.Log(isRarity);
        if (isRarity)
        {
            nowSeq = ExecSeq.RARITY_CHECK;

            // 会話確認表示
            Change_Savior.FarewellDialogPage2();
            // Polls once per frame until tapRarityOKBtn or tapRarityNGBtn changes nowSeq from
            // RARITY_CHECK.
            while (true)
            {
                // Cancelling closes the dialog and leaves nowSeq at NONE, which ExecSell reads to
                // skip the material sale.
                if (nowSeq == ExecSeq.RARITY_NG)
                {
                    // 戻る
                    GameManager.playSe("se00", "1");
                    Change_Savior.FarewellDialogEndPage2();
                    nowSeq = ExecSeq.NONE;
                    yield break;
                }
                if (nowSeq == ExecSeq.RARITY_OK)
                {
                    // 追放実行
                    GameManager.playSe("se00", "1");
                    Change_Savior.FarewellDialogEndPage2();
                    break;
                }
                yield return null;
            }
        }
        else
        {
            nowSeq = ExecSeq.RARITY_CHECK;

            // 会話確認表示
            Change_Savior.FarewellDialogPage1();
            while (true)
            {
                if (nowSeq == ExecSeq.RARITY_NG)
                {
                    // 戻る
                    GameManager.playSe("se00", "1");
                    Change_Savior.FarewellDialogEndPage1();
                    nowSeq = ExecSeq.NONE;
                    yield break;
                }
                if (nowSeq == ExecSeq.RARITY_OK)
                {
                    // 追放実行
                    GameManager.playSe("se00", "1");
                    Change_Savior.FarewellDialogEndPage1();
                    break;
                }
                yield return null;
            }
        }

        GameObject connection = GameManager.ShowConnecting(true);

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        var sellSaviorData = new List<Hashtable>();
        // The request carries only the ids, with the adventurer subtotal sent separately as
        // sell_price.
        foreach (var data in sellSaviorList)
        {
            var row = new Hashtable();
            row["user_savior_id"] = Convert.ToInt64(data["user_savior_id"]);

            sellSaviorData.Add(row);
        }

        var key = GameManager.phpkey["sell_savior"];

        req["user_id"] = GameManager.userid;
        req["sell_price"] = sellSaviorPriceSum;
        req["sell_savior_data"] = sellSaviorData;
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("sell_savior", req,r => { res = r;}));
        Debug.Log(res["success"]);
        // On a server failure the local database is not touched, and the dialog callback hides the
        // connecting indicator.
        if (!(bool) res["success"])
        {
            var dlg = GameManager.ErrorDialog(transform);
            yield return
                StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (int num) => { GameManager.ShowConnecting(false); }));
            yield break;
        }
        Debug.Log("通信成功");
        // Both databases are opened lazily if not already open.
        if (GameManager.userdb == null)
        {
            GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
        }
        if (GameManager.masterdb == null)
        {
            GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
        }
        Hashtable selectData = null;
        bool sqliteSuccess = false;

        // All local changes run in one transaction and are committed once after the loop, so any
        // exception rolls back every accessory update and deletion together.
        try
        {
            GameManager.userdb.transactionStart();//トランザクション開始

            foreach (var savior in sellSaviorList.Where(data => data != null).ToList())
            {
                #region 着用している冒険者の魔貨所持アクセサリの紐付けを初期値戻し処理

                // Accessories with ref = 0 that point at the sold adventurer are unlinked before
                // the adventurer row is deleted.
                var selectSql = "select " + "* " + "from get_accessory " + "where user_savior_id = " +
                                Convert.ToInt64(savior["user_savior_id"]) + " and ref = 0;";
                DataTable dt = GameManager.userdb.ExecuteQueryEx(selectSql);
                var pkey = GameManager.phpkey["get_accessory"];
                foreach (DataRow row in dt.Rows)
                {
                    // 対象冒険者のsavior_idが0に更新
                    var updateSql = "update get_accessory set data =";
                    // The accessory record is stored as encrypted JSON. It is decrypted, has
                    // user_savior_id set to 0, and is re-encrypted with the same keys.
                    selectData = Json.Decode(GameManager.responseDecrypt(
                        (String) row["data"],
                        pkey,
                        GameManager.mstkey["mst"]
                        ));
                    Debug.Log(Json.Encode(selectData));
                    selectData["user_savior_id"] = 0;


                    updateSql += "\"" + GameManager.requestEncrypt(Json.Encode(selectData),
                        pkey,
                        GameManager.mstkey["mst"]
                        ) + "\"";
                    // The plain user_savior_id column is updated to match the value inside the
                    // encrypted blob.
                    updateSql += " , user_savior_id =" + selectData["user_savior_id"];
                    updateSql += " where ref = 0 and accessory_id = " + Convert.ToInt64(selectData["accessory_id"]);
                    Debug.Log(updateSql);
                    GameManager.userdb.ExecuteNonQueryEx(updateSql);

                    Debug.Log(selectData);
                    Debug.Log(Json.Encode(selectData));
                }

                #endregion

                //sqlite冒険者処理
                var deleteSql = "delete from get_savior where user_savior_id = " + Convert.ToInt64(savior["user_savior_id"]) +
                                " and ref = 0;";
                GameManager.userdb.ExecuteNonQueryEx(deleteSql);
                //トランザクションでのコミットはループで反映されないので、ループの外でコミットしています。
            }
            // Gold is taken from the server response inside the try, before the commit.
            GameManager.gold = (int)res["gold"];
            GameManager.userdb.transactionCommit();//変更をコミット　commitしないと変更は行われない
            sqliteSuccess = true;
        }
        catch (Exception e)
        {
            GameManager.userdb.transactionRollBack();//トランザクションで行った変更をすべて元に戻す
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            sqliteSuccess = false;
        }

        if (!sqliteSuccess)
        {
            var dlg = GameManager.ErrorDialog(transform);
            yield return
                StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, (int num) => { GameManager.ShowConnecting(false); }));
            yield break;
        }

        // The connecting indicator is kept for one second after a successful update, then hidden.
        yield return new WaitForSeconds(1f);
        GameManager.ShowConnecting(false);
    }

    /// <summary>
    /// Sells materials with no confirmation dialog. On success it updates gold and re-downloads the
    /// material data through DlApi instead of editing the local database here.
    /// </summary>
    public IEnumerator ExecSellMixMaterial(List<Hashtable> sellMixMaterialList)
    {
        GameObject connection = GameManager.ShowConnecting(true);

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        var sellMixMaterialData = new List<Hashtable>();
        foreach (var sellData in sellMixMaterialList)
        {
            var row = new Hashtable();
            row["user_mix_material_id"] = Convert.ToInt64(sellData["user_mix_material_id"]);

            sellMixMaterialData.Add(row);
        }
        req["user_id"] = GameManager.userid;
        // Only the material subtotal is sent, separate from the adventurer sale.
        req["sell_price"] = sellMixMaterialPriceSum;
        req["sell_mix_material_data"] = sellMixMaterialData;

        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("sell_mix_material", req, r => { res = r; }));
        Debug.Log(res["success"]);
        if (!(bool)res["success"])
        {
            var dlg = GameManager.ErrorDialog(transform);
            yield return
                StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (int num) => { GameManager.ShowConnecting(false); }));
            yield break;
        }
        Debug.Log("通信成功");
        yield return null;
        GameManager.gold = (int)res["gold"];

        Hashtable data = new Hashtable();
        data["status"] = 0;

        // Requests get_mix_material with status 0 to refresh local material data after the sale.
        yield return StartCoroutine(connection.GetComponent<Connecting>().DlApi("get_mix_material", data));
        GameManager.ShowConnecting(false);
    }

    /// <summary>
    /// Sets RARITY_OK, which makes the polling loop in ExecSellSavior proceed with the sale.
    /// </summary>
    public void tapRarityOKBtn()
    {
        nowSeq = ExecSeq.RARITY_OK;
    }

    /// <summary>
    /// Sets RARITY_NG, which makes ExecSellSavior close the dialog and stop.
    /// </summary>
    public void tapRarityNGBtn()
    {
        nowSeq = ExecSeq.RARITY_NG;
    }

    /// <summary>
    /// Reapplies lock state after a favourite change. Locking a selected row deselects it, using
    /// the check box as the sign it was selected, and subtracts its adventurer price.
    /// </summary>
    public void LockCheck(Hashtable savior)
    {
        GameObject obj = (GameObject)savior["GameObject"];
        InfiniteBtnIconSaviorSelect infiniteBtn = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
        if ((int)savior["favorite"] == 1)
        {
            // ロック
            infiniteBtn.LayerLockMark.SetActive(true);
            infiniteBtn.LayerListBtnMask.SetActive(true);
            infiniteBtn.LayerNotChoiceTxt.SetActive(true);
            infiniteBtn.GetComponent<Button>().interactable = false;
            if (infiniteBtn.LayerSaviorListBtnCheckBox.activeSelf)
            {
                checkSaviorList.Remove(savior);
                sellSaviorPriceSum -= (int)((Hashtable)savior["savior_mst"])["price"];
                sellPriceSum = sellSaviorPriceSum + sellMixMaterialPriceSum;
                infiniteBtn.LayerSaviorListBtnCheckBox.SetActive(false);
                sellPriceSumText.text = sellPriceSum.ToString();
                if (checkSaviorList.Count == 0)
                {
                    sellBtn.interactable = false;
                }
                else
                {
                    sellBtn.interactable = true;
                }
            }
        }
        else
        {
            infiniteBtn.LayerLockMark.SetActive(false);

            // Unlocking removes the mask only for rows not in the deck, since in-deck rows must
            // stay unselectable.
            if ((bool)savior["in_deck"] == false)
            {
                infiniteBtn.LayerListBtnMask.SetActive(false);
                infiniteBtn.LayerNotChoiceTxt.SetActive(false);
                infiniteBtn.GetComponent<Button>().interactable = true;
            }
        }
    }

    public void AllReset()
    {
        StartCoroutine(AllReset2());
    }

    /// <summary>
    /// Clears the selection and totals one frame after the tap, then clears check marks one row per
    /// frame over the whole list.
    /// </summary>
    IEnumerator AllReset2()
    {
        GameManager.playSe("se00", "1");

        yield return null;
        checkSaviorList = new List<Hashtable>();
        sellPriceSum = 0;
        sellSaviorPriceSum = 0;
        sellMixMaterialPriceSum = 0;
        sellPriceSumText.text = sellPriceSum.ToString();
        sellBtn.interactable = false;
        for (int i = 0; i < list.Count; i++)
        {
            SetCheckMark(i, false);
            yield return null;
        }
    }
}
