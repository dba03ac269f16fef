/*
 * Lets the player pick saviors and mix materials to dismiss and sell, keeping running price
 * totals, and then runs the sale. Rows come from the base list. In-deck and favorite rows are
 * masked and disabled, and prisoner rows are hidden. Each tap toggles a row in checkSaviorList and
 * updates the two subtotals and the sell button. The sell button starts ExecSell, which sells
 * saviors first and materials second and then calls Init again. The savior step waits on a
 * confirmation dialog by polling nowSeq, which the dialog's OK and NG handlers set, before calling
 * the server and updating the local user database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 解雇処理用ListPanelDbSaviorSelect
/// </summary>
public class ListPanelDbSaviorSellSelect : ListPanelDbSaviorSelect
{
    /// <summary>
    /// 選択したサーバントListHashtable参照
    /// </summary>
    public List<Hashtable> checkSaviorList;
    /// <summary>
    /// 解雇価格合計
    /// </summary>
    public int sellPriceSum;
    /// <summary>
    /// サーバント解雇価格合計
    /// </summary>
    public int sellSaviorPriceSum;
    /// <summary>
    /// 錬成素材解雇価格合計
    /// </summary>
    public int sellMixMaterialPriceSum;
    /// <summary>
    /// 解雇価格合計表示テキスト
    /// </summary>
    public Text sellPriceSumText;
    /// <summary>
    /// 解雇実行ボタン
    /// </summary>
    public Button sellBtn;
    /// <summary>
    /// 全対象解除ボタン
    /// </summary>
    public Button deselectBtn;
    /// <summary>
    /// 所有枠変化表示用
    /// </summary>
    public Text saviorPossessionText;
    /// <summary>
    /// 全体進行管理用、重複動作禁止用として使用
    /// </summary>
    ExecSeq nowSeq;

    /// <summary>
    /// States of the sell flow stored in nowSeq. ExecSellSavior sets RARITY_CHECK, and the dialog
    /// buttons set RARITY_OK or RARITY_NG. After a refusal the state is NONE, which makes ExecSell
    /// skip the material sale. DEFAULT is set by Init and at the end of ExecSell.
    /// </summary>
    enum ExecSeq
    {
        NONE,
        RARITY_CHECK,
        RARITY_OK,
        RARITY_NG,
        DEFAULT
    }


    /// <summary>
    /// Resets the selection and all three totals, then rewires both buttons. RemoveAllListeners
    /// runs first so that repeated calls, such as the one at the end of ExecSell, don't stack
    /// handlers. The sell button stays disabled until something is picked. The possession text
    /// counts only rows without the prisoner flag, because those are the rows shown; for example,
    /// 12 rows with 2 prisoners and a max of 50 shows "10/50".
    /// </summary>
    public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null)
    {
        checkSaviorList = new List<Hashtable>();
        sellPriceSum = 0;
        sellSaviorPriceSum = 0;
        sellMixMaterialPriceSum = 0;
        nowSeq = ExecSeq.DEFAULT;
        sellPriceSumText.text = sellPriceSum.ToString();
        deselectBtn.onClick.RemoveAllListeners();
        sellBtn.onClick.RemoveAllListeners();
        deselectBtn.onClick.AddListener(() => { AllReset(); } );
        sellBtn.onClick.AddListener(() => {
            OnTapExecButton();
        });
        sellBtn.interactable = false;
        base.Init(header, onret, onclick);

       
        var saviorLi = list.Where(data => (int)data["prisoner"] != 1).ToList();
        saviorPossessionText.text = saviorLi.Count.ToString() + "/" + GameManager.savior_max_num.ToString();
    }

    /// <summary>
    /// Sets up one row's button. It is masked and disabled when the row is in a deck or is a
    /// favorite. Materials use the material icon layout instead of the savior one. The check box is
    /// set from whether checkSaviorList already holds an entry matching this row's user_savior_id.
    /// </summary>
    protected override void OnCreateButton(int i, GameObject btn)
    {
        var btnScript = btn.GetComponent<ListBtnIconSaviorSelect>();
        if ((bool)list[i]["in_deck"] == true)
        {
            btnScript.LayerListBtnMask.SetActive(true);
            btnScript.LayerNotChoiceTxt.SetActive(true);
            btnScript.GetComponent<Button>().interactable = false;
        }
        if ((bool)list[i]["is_material"] == false)
        {
            setButtonInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);
        }
        else {
            
            SaviorFunction.setMaterialInfo(btn.GetComponent<ListBtnIconSaviorSelect>(),list[i]);
        }
        // Passing false to SetParent keeps the button's local layout values instead of its world
        // position; the scale is then forced to one.
        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;
        var sscr = btn.GetComponent<ListBtnIconSaviorSelect>();
        sscr.Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);
        if ((int)list[i]["favorite"] == 1)
        {
            btnScript.LayerLockMark.SetActive(true);
            btnScript.LayerListBtnMask.SetActive(true);
            btnScript.LayerNotChoiceTxt.SetActive(true);
            btnScript.GetComponent<Button>().interactable = false;
        }
        // Prisoner rows are still created and initialised, only deactivated, which matches the
        // rows Init leaves out of the possession count.
        if ((int)list[i]["prisoner"] == 1)
        {
            btn.SetActive(false);
        }
        if (!checkSaviorList.Where(data => data["user_savior_id"] == list[i]["user_savior_id"]).Any())
        {
            SetCheckMark(i, false);
        }
        else
        {
            SetCheckMark(i, true);
        }
    }

    /// <summary>
    /// id is a list index. The button is found through the row's "GameObject" entry, and only its
    /// check box layer is toggled.
    /// </summary>
    void SetCheckMark(int id, bool isCheck)
    {
        ((GameObject)list[id]["GameObject"]).GetComponent<ListBtnIconSaviorSelect>().LayerSaviorListBtnCheckBox.SetActive(isCheck);
    }

    /// <summary>
    /// Toggles one row in or out of checkSaviorList. It adds or subtracts the row's master price on
    /// the savior or material subtotal, then recomputes sellPriceSum as their sum. For example,
    /// picking a savior priced 300 and then a material priced 50 gives 350, and tapping the savior
    /// again leaves 50. The sell button is enabled only while the selection is non-empty.
    /// </summary>
    public override void OnBtnTap(int id)
    {
        if (!checkSaviorList.Where(data => data["user_savior_id"] == list[id]["user_savior_id"]).Any())
        {
            checkSaviorList.Add(list[id]);
            if ((bool)list[id]["is_material"] == false)
            {
                // Saviors are priced from savior_mst and materials from mix_material_mst. The two
                // subtotals are kept apart because each sale request sends only its own subtotal.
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
            checkSaviorList.Remove(list[id]);
            if ((bool)list[id]["is_material"] == false)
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
        if (checkSaviorList.Count == 0)
        {
            sellBtn.interactable = false;
        }
        else
        {
            sellBtn.interactable = true;
        }
    }

    /// <summary>
    /// A long press opens a detail view. For saviors, LockCheck is handed over as the callback; it
    /// re-reads the row's favorite flag and updates this button.
    /// </summary>
    public override void OnBtnLong(int id)
    {
        if ((bool)list[id]["is_material"] == false)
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
    /// Splits the selection into saviors and materials and sells them in that order, waiting on
    /// each coroutine. If only materials are selected, nowSeq is still DEFAULT and the material
    /// sale runs. If the savior dialog was refused, nowSeq is NONE and materials are skipped. Init
    /// then clears the selection and totals.
    /// </summary>
    public IEnumerator ExecSell()
    {
        var sellSaviorList = checkSaviorList.Where(data => (bool)data["is_material"] == false).ToList();
        var sellMixMaterialList = checkSaviorList.Where(data => (bool)data["is_material"] == true).ToList();
        if (sellSaviorList.Any())
        {
            yield return StartCoroutine(ExecSellSavior(sellSaviorList));
            yield return null;
        }
        if (sellMixMaterialList.Any() && nowSeq != ExecSeq.NONE)
        {
            yield return StartCoroutine(ExecSellMixMaterial(sellMixMaterialList));
        }
        nowSeq = ExecSeq.DEFAULT;
        Init(null, null, null);
    }

    /// <summary>
    /// Shows a confirmation dialog and polls until OK or NG is chosen. After OK it sends
    /// sell_savior with the selected ids and the savior subtotal. On server success it detaches
    /// accessories, deletes the savior rows in one local transaction and takes gold from the
    /// response.
    /// </summary>
    public IEnumerator ExecSellSavior(List<Hashtable> sellSaviorList)
    {
        var changeSaviorScript = GetComponent<ChangeSavior>();
        bool isRarity = false;
        // Null rows are ignored. For example, classes 1, 2 and 3 selected include a class of 3 or
        // more, so dialog page 2 is shown; classes 1 and 2 alone show page 1.
        if (sellSaviorList.Where(data => data != null && Convert.ToInt32(data["class"]) >= 3).Any())
        {
            isRarity = true;
        }
        Debug.Log(isRarity);
        if (isRarity)
        {
            nowSeq = ExecSeq.RARITY_CHECK;
            changeSaviorScript.FarewellDialogPage2();
            // Yields one frame per pass, and only tapRarityOKBtn or tapRarityNGBtn can end the
            // loop. On NG the dialog is closed and nowSeq becomes NONE before the coroutine ends.
            while (true)
            {
                if (nowSeq == ExecSeq.RARITY_NG)
                {
                    changeSaviorScript.FarewellDialogEndPage2();
                    nowSeq = ExecSeq.NONE;
                    yield break;
                }
                if (nowSeq == ExecSeq.RARITY_OK)
                {
                    changeSaviorScript.FarewellDialogEndPage2();
                    break;
                }
                yield return null;
            }
        }
        else
        {
            nowSeq = ExecSeq.RARITY_CHECK;
            changeSaviorScript.FarewellDialogPage1();
            while (true)
            {
                if (nowSeq == ExecSeq.RARITY_NG)
                {
                    changeSaviorScript.FarewellDialogEndPage1();
                    nowSeq = ExecSeq.NONE;
                    yield break;
                }
                if (nowSeq == ExecSeq.RARITY_OK)
                {
                    changeSaviorScript.FarewellDialogEndPage1();
                    break;
                }
                yield return null;
            }
        }
        // The connecting overlay stays up until either the error dialog's callback or the end of
        // this method hides it.
        GameObject connecting = GameManager.ShowConnecting(true, true);

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        List<Hashtable> sellSaviorData = new List<Hashtable>();
        foreach (Hashtable data in sellSaviorList)
        {
            Hashtable row = new Hashtable();
            row["user_savior_id"] = Convert.ToInt64(data["user_savior_id"]);
            sellSaviorData.Add(row);
        }
        string key = GameManager.phpkey["sell_savior"];
        req["user_id"] = GameManager.userid;
        req["sell_price"] = sellSaviorPriceSum;
        req["sell_savior_data"] = sellSaviorData;
        // res is replaced inside the callback, and its success flag decides between the error
        // dialog and the local update.
        yield return StartCoroutine(connecting.GetComponent<Connecting>().Ajax("sell_savior", req, delegate (Hashtable r) { res = r; }));

        Debug.Log(res["success"]);
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, delegate (int num)
            {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }

        Debug.Log("通信成功");

        // Opens the user and master databases lazily, only when their static handles are still
        // null.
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
        try
        {
            // All row changes for every sold savior run inside one transaction. Any exception
            // rolls them all back, and the error dialog is shown instead of the normal finish.
            GameManager.userdb.transactionStart();
            //サーバント解雇実行
            foreach (Hashtable savior in sellSaviorList.Where(data => data != null).ToList())
            {
                // Only rows with ref = 0 are touched. A savior's accessories are detached before
                // its get_savior row is deleted.
                var selectSql = "select * from get_accessory where user_savior_id = " + Convert.ToInt64(savior["user_savior_id"]).ToString() + " and ref = 0;";
                DataTable dt = GameManager.userdb.ExecuteQueryEx(selectSql);
                string pkey = GameManager.phpkey["get_accessory"];
                foreach (DataRow row in dt.Rows)
                {
                    //get_accessoryの構造を利用して配下のアクセサリーの装備状況は外す→get_saviorのdataのjsonをdecode→user_savior_idだけ0にしてエンコード
                    var updateSql = "update get_accessory set data =";
                    // The accessory's data column holds encrypted JSON. It is decrypted with the
                    // get_accessory key, user_savior_id is set to 0, and it is re-encrypted and
                    // written back together with the plain user_savior_id column so that both hold
                    // 0.
                    selectData = Json.Decode(GameManager.responseDecrypt((string)row["data"], pkey, GameManager.mstkey["mst"]));
                    Debug.Log(Json.Encode(selectData));
                    selectData["user_savior_id"] = 0;
                    updateSql += "\"" + GameManager.requestEncrypt(Json.Encode(selectData), pkey, GameManager.mstkey["mst"]) + "\"";

                    updateSql += " , user_savior_id =" + selectData["user_savior_id"];
                    updateSql += " where ref = 0 and accessory_id = " + Convert.ToInt64(selectData["accessory_id"]).ToString();
                    Debug.Log(updateSql);
                    GameManager.userdb.ExecuteNonQueryEx(updateSql);
                    Debug.Log(selectData);
                    Debug.Log(Json.Encode(selectData));
                }
                //ユーザー所持中のサーバントから該当サーバントを削除
                var deleteSql = "delete from get_savior where user_savior_id = " + Convert.ToInt64(savior["user_savior_id"]).ToString() + " and ref = 0;";
                GameManager.userdb.ExecuteNonQueryEx(deleteSql);
            }
            //ゴールド更新
            GameManager.gold = (int)res["gold"];
            GameManager.userdb.transactionCommit();
            sqliteSuccess = true;
        }
        catch (Exception e)
        {
            GameManager.userdb.transactionRollBack();
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            sqliteSuccess = false;
        }
        if (!sqliteSuccess)
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, delegate (int num)
            {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }
        yield return new WaitForSeconds(1);
        GameManager.ShowConnecting(false, true);
    }

        /// <summary>sell_mix_material関数で錬成素材売却
        /// </summary>
    public IEnumerator ExecSellMixMaterial(List<Hashtable> sellMixMaterialList)
    {
        // No confirmation dialog is shown and no local rows are deleted. After the server
        // succeeds, gold is set from the response and DlApi is called for get_mix_material with
        // status 0 before the overlay is hidden.
        GameObject connecting = GameManager.ShowConnecting(true, true);

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        List<Hashtable> sellMixMaterialData = new List<Hashtable>();
        foreach (Hashtable sellData in sellMixMaterialList)
        {
            Hashtable row = new Hashtable();
            row["user_mix_material_id"] = Convert.ToInt64(sellData["user_mix_material_id"]);
            sellMixMaterialData.Add(row);
        }

        req["user_id"] = GameManager.userid;
        req["sell_price"] = sellMixMaterialPriceSum;
        req["sell_mix_material_data"] = sellMixMaterialData;
        yield return StartCoroutine(connecting.GetComponent<Connecting>().Ajax("sell_mix_material", req, delegate (Hashtable r) { res = r; }));

        Debug.Log(res["success"]);
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, delegate (int num)
            {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }

        Debug.Log("通信成功");

        yield return null;
        GameManager.gold = (int)res["gold"];

        Hashtable data = new Hashtable();
        data["status"] = 0;
        yield return StartCoroutine(connecting.GetComponent<Connecting>().DlApi("get_mix_material", data, null));
        GameManager.ShowConnecting(false, true);
    }

    /// <summary>
    /// Wired to the dialog's OK button. It only sets nowSeq, which the polling loop in
    /// ExecSellSavior reads on its next frame.
    /// </summary>
    public void tapRarityOKBtn()
    {
        nowSeq = ExecSeq.RARITY_OK;
    }

    /// <summary>
    /// Wired to the dialog's NG button. Once the polling loop sees this state it closes the dialog
    /// and cancels the whole sale.
    /// </summary>
    public void tapRarityNGBtn()
    {
        nowSeq = ExecSeq.RARITY_NG;
    }

    /// <summary>
    /// Re-applies lock state from the row's favorite flag. Locking masks and disables the button;
    /// if the row was checked, it is removed from the selection, its savior price is subtracted,
    /// and the total and sell button are refreshed. Unlocking removes the mask only for rows not in
    /// a deck, since in-deck rows stay blocked.
    /// </summary>
    public void LockCheck(Hashtable savior)
    {
        GameObject btn = (GameObject)savior["GameObject"];
        var btnScript = btn.GetComponent<ListBtnIconSaviorSelect>();
        if ((int)savior["favorite"] == 1)
        {
            btnScript.LayerLockMark.SetActive(true);
            btnScript.LayerListBtnMask.SetActive(true);
            btnScript.LayerNotChoiceTxt.SetActive(true);
            btnScript.GetComponent<Button>().interactable = false;
            if (btnScript.LayerSaviorListBtnCheckBox.activeSelf)
            {
                checkSaviorList.Remove(savior);
                sellSaviorPriceSum -= (int)((Hashtable)savior["savior_mst"])["price"];
                sellPriceSum = sellSaviorPriceSum + sellMixMaterialPriceSum;
                btnScript.LayerSaviorListBtnCheckBox.SetActive(false);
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
            btnScript.LayerLockMark.SetActive(false);
            if (!(bool)savior["in_deck"])
            {
                btnScript.LayerListBtnMask.SetActive(false);
                btnScript.LayerNotChoiceTxt.SetActive(false);
                btnScript.GetComponent<Button>().interactable = true;
            }

        }
    }

    /// <summary>
    /// Clears the selection and the totals, then unchecks every row by index without rebuilding the
    /// buttons.
    /// </summary>
    public void AllReset()
    {
        checkSaviorList = new List<Hashtable>();
        sellPriceSum = 0;
        sellSaviorPriceSum = 0;
        sellMixMaterialPriceSum = 0;
        sellPriceSumText.text = sellPriceSum.ToString();
        sellBtn.interactable = false;
        for (int i = 0; i < list.Count; i++)
        {
            SetCheckMark(i, false);
        }

    }
}
