/*
 * Drives a three-page, horizontally scrolled party editor. Init puts the scroll content on the
 * chosen deck's page and hands itself to InfiniteScrollParty; OnUpdateItem records each page
 * panel, and OnPostSetupItems builds one row per deck and slot from the get_deck query, padding
 * gaps with empty rows, then makes one status button per row under its deck's MainImg transform. A
 * tap stores that row in tapBtnData and passes it to the onclick callback. SetParty then fills,
 * replaces or clears the same row in place, redraws its button and sets isChange. ExecChange and
 * BackBattlePage send the filled rows with update_deck when isChange is set or tutorialid is below
 * 9, download the deck again, and only then navigate. Update and the party-select methods keep the
 * header sprites in step with InfiniteScrollParty.partyNum and push the scroll with velocity
 * impulses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Init, Update and the page methods all read InfiniteScrollParty from this same object, and the
/// attribute keeps that component present.
/// </summary>
[RequireComponent(typeof(InfiniteScrollParty))]
public class PartyScrollPanel : UIBehaviour, IInfiniteScrollSetup
{

    /// <summary>
    /// OnBtnTap calls this directly, so Init must receive a non-null handler before any button can
    /// be tapped.
    /// </summary>
    protected System.Action<Hashtable> onclick;
    /// <summary>
    /// Lower bound on how many SaviorListBtn names DeleteButtonParty removes per deck, even when
    /// list is shorter.
    /// </summary>
    public int btnmin=0;
    /// <summary>
    /// Shared cursor: CreateButton writes the row's deck transform here and OnCreateButton parents
    /// the new button to whatever it holds, so it must be set for the row before OnCreateButton
    /// runs.
    /// </summary>
    public Transform layout = null;
    /// <summary>
    /// Prefab loaded in Init; CreateButton clones it once per row.
    /// </summary>
    protected GameObject tbtn;
    /// <summary>
    /// Deck count and slots per deck; OnCreateList pads the list to partyMax × dispOrderMax rows,
    /// which is 3 × 4 = 12 when no query row falls outside that range.
    /// </summary>
    private int partyMax = 3;
    private int dispOrderMax = 4;
    /// <summary>
    /// One Hashtable per deck slot, sorted by deck_id then disp_order; the index into it is the
    /// button id used by OnBtnTap, OnBtnLong and SetParty.
    /// </summary>
    public List<Hashtable> list;
    public List<GameObject> partyMemberPanel;
    /// <summary>
    /// Filled by OnUpdateItem in the order the panels are reported; getLayout treats entry n as the
    /// parent for deck n+1.
    /// </summary>
    public List<Transform> layoutList; 
    /// <summary>
    /// Set by SetParty and cleared only after a full save; while it is false, ExecChangeCoroutine
    /// skips the server round trip unless tutorialid is below 9.
    /// </summary>
    private bool isChange = false;
    /// <summary>
    /// Holds the list row itself, not a copy, so SetParty's edits change list directly; OnBtnTap
    /// also writes an id key into it, and CreateButton has already stored a GameObject key.
    /// </summary>
    public Hashtable tapBtnData = null;
    /// <summary>
    /// Sprite shown on the button of an empty slot.
    /// </summary>
    public Sprite brank;
    public Image partyNumberImg;
    public Image[] PartySelectBtn;
    public Sprite party01, party02, party03;
    public Sprite partySelectOn, partySelectOff;
    /// <summary>
    /// Last partyNum that Update has seen; because it starts at 1, nothing is redrawn until
    /// partyNum first differs from 1.
    /// </summary>
    private int partyNumber = 1;
    /// <summary>
    /// Cleared by any failing step in ExecChangeCoroutine; BackBattlePageCol reads it to decide
    /// whether to load the quest scene.
    /// </summary>
    private bool isChangeSuccess = true;

    public void Init(System.Action<Hashtable> onclick = null)
    {
        // A non-zero deck_id_tmp overrides deck_id, and it is reset to 0 below, so it steers only
        // this one Init.
        GameManager.deck_id_tmp = GameManager.deck_id_tmp != 0 ? GameManager.deck_id_tmp : GameManager.deck_id;
        // Pages are 1000 units apart: deck 2 puts the content at x = -1000 and deck 3 at -2000,
        // and any other id shows the first page.
        switch (GameManager.deck_id_tmp)
        {
            case (int)eDeckID.FIRST:
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                break;
            case (int)eDeckID.SECOND:
                GetComponent<RectTransform>().anchoredPosition = new Vector2(-1000, 0);
                break;
            case (int)eDeckID.THIRD:
                GetComponent<RectTransform>().anchoredPosition = new Vector2(-2000, 0);
                break;
            default:
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                break;
        }
        GameManager.deck_id_tmp = 0;
        // Reset before InfiniteScrollParty.Init, because OnUpdateItem appends to these lists and
        // getLayout indexes them by deck.
        this.partyMemberPanel = new List<GameObject>();
        this.layoutList = new List<Transform>();
        this.onclick = onclick;
        this.isChange = false;
        this.tapBtnData = null;
        tbtn = (GameObject)Resources.Load("Prefabs/PartySaviorStatus", typeof(GameObject));
        PartySelectBtn[0].gameObject.SetActive(true);
        PartySelectBtn[1].gameObject.SetActive(true);
        PartySelectBtn[2].gameObject.SetActive(true);
        // Called last, after the lists, callback and prefab that OnUpdateItem and OnPostSetupItems
        // rely on are ready.
        GetComponent<InfiniteScrollParty>().Init(onclick, this);
    }

    public void OnPostSetupItems()
    {
        // Buttons are built here because getLayout needs layoutList to already hold every deck's
        // transform.
        GetComponentInParent<FixedScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
        SetButton();
    }

    public void OnUpdateItem(int itemCount, GameObject obj)
    {
        // Each call records one page panel and its MainImg child; getLayout assumes the n-th call
        // belongs to deck n.
        obj.name = "PartyMemberPanel" + itemCount;
        this.partyMemberPanel.Add(obj);
        layoutList.Add(obj.transform.FindChild("MainImg"));
    }

    /// <summary>
    /// Replaces list with fresh rows and builds buttons for them; earlier buttons are not removed
    /// here, since DeleteButtonParty does that.
    /// </summary>
    protected void SetButton(string where = null, string order = null)
    {
        // カスタムメソッドで、ボタン化するデータを生成
        this.list = OnCreateList(where, order);
        // ボタン生成
        CreateButton();

    }

    /// <summary>
    /// ボタン生成
    /// </summary>

    protected void CreateButton()
    {
        // Each row gets its own clone, and storing it under GameObject lets SetParty redraw that
        // row's button later.
        for (int i = 0; i < list.Count; ++i)
        {
            var btn = Instantiate<GameObject>(tbtn);
            btn.SetActive(true);
            list[i]["GameObject"] = btn;

            // Sets the shared layout field that OnCreateButton parents to, so the button lands on
            // its own deck's page.
            layout = getLayout((int)list[i]["deck_id"]);

            // Every status button also reports -1 to the ClickDecision component on the Canvas
            // object when clicked.
            btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                GameObject.Find("Canvas").GetComponent<ClickDecision>().OnClick(-1);
            });

            // カスタムメソッドで、生成したボタンの初期化
            OnCreateButton(i,btn);
        }
    }

    /// <summary>
    /// 生成するボタン用のデータを用意する処理
    /// </summary>
    /// <returns></returns>
    protected List<Hashtable> OnCreateList(string where = null, string order = null)
    {
        List<Hashtable> list = new List<Hashtable>();
        // Rows arrive ordered by deck and slot; Hashtable.Clone is shallow, so the nested
        // get_savior list is still shared with the query row, and SetParty replaces that list
        // instead of editing it.
        var rows = GameManager.GetSql ("get_deck", null, "order by deck_id,disp_order");
		foreach( var row in rows)
		{
			Hashtable data = (Hashtable)row.Clone ();
            Debug.Log("<color=red>" + Json.Encode(row) + "</color>");
            list.Add (data);
		}

        //データがない場合、代入
        for (int deckId = 1; deckId <= this.partyMax; ++deckId)
        {
            for (int dispOrder = 1; dispOrder <= this.dispOrderMax; ++dispOrder)
            {
                // Each missing deck and slot pair gets a placeholder whose get_savior holds a
                // single null, the empty-slot marker that every other method tests with
                // FirstOrDefault() == null. Example: if the query returns only deck 1 slots 1 and
                // 2, ten placeholders are added, for 12 rows in total.
                if (!list.Where((Hashtable data) =>
                    (int)data["deck_id"] == deckId &&
                    (int)data["disp_order"] == dispOrder).Any())
                {
                    Hashtable set = new Hashtable();
                    set["deck_id"] = deckId;
                    set["disp_order"] = dispOrder;
                    List<Hashtable> get_savior = new List<Hashtable>();
                    get_savior.Add(null);
                    set["get_savior"] = get_savior;
                    // A placeholder is a leader only when its slot number equals the Leader value;
                    // ExecChangeCoroutine later finds each deck's leader row by this field.
                    set["member_type"] = dispOrder == (int)eMemberCategory.Leader ? (int)eMemberCategory.Leader : (int)eMemberCategory.Member;
                    list.Add(set);
                }
            }
        }
      
        //リスト並び順
        list = list.OrderBy(data => data["deck_id"]).ThenBy(data => data["disp_order"]).ToList<Hashtable>();
       
        // After the sort the index runs deck by deck, slot by slot, so button names continue
        // across decks: with four slots per deck, deck 2's first slot is SaviorListBtn5.
        return list;
    }


    /// <summary>
    /// 所持状況リストのボタン削除（仲間をパーティに加入させる際に使用
    /// </summary>
    protected void DeleteButtonParty()
    {
        //全パーティ
        for (int decuId = 1; decuId <= partyMax; decuId++)
        {
            // Button names run across all decks, so every deck's layout is searched for the same
            // range of names.
            layout = getLayout(decuId);
            int i = 0;
            if (list != null)
            {
                // First pass removes names 1 up to the larger of list.Count and btnmin; with 12
                // rows and btnmin 0 it checks SaviorListBtn1 to SaviorListBtn12 under each deck.
                for (i = 0; i < list.Count || i < btnmin; ++i)
                {
                    Transform childtf = layout.Find("SaviorListBtn" + (i + 1));

                    if (childtf != null)
                    {
                        Destroy(childtf.gameObject);
                    }
                }
            }
            // Second pass continues from the next number and stops at the first missing name, so
            // it catches extra buttons only while their numbering has no gap.
            while (true)
            {
                Transform childtf = layout.Find("SaviorListBtn" + (i + 1));

                if (childtf == null)
                {
                    break;
                }
                else
                {
                    print("savior ListPanelIcon.SetButton:i=" + i + ":tf=" + childtf);
                    Destroy(childtf.gameObject);
                }
                ++i;
            }
        }
    }

    /// <summary>
    /// 生成したボタンを初期化する処理
    /// </summary>
    /// <param name="i"></param>

    protected void OnCreateButton(int i,GameObject btn)
    {
        //リストの仲間情報を格納しておく
        ListBtnIconSaviorStatus saviorInfo = btn.GetComponent<ListBtnIconSaviorStatus>();

        // Fills the button's texts and icons from the row before the button is parented and named.
        this.setStatusData(saviorInfo, this.list[i], i);

        //レイアウトの子供にくっつける型を変える。
        btn.transform.SetParent(layout, false);

        //元のサイズがばらけても、後で1.0にする。
        btn.transform.localScale = Vector3.one;

        ListBtnIconSaviorStatus listBtnIcon = btn.GetComponent<ListBtnIconSaviorStatus>();

        // The row index becomes the button's id, which later comes back to OnBtnTap and OnBtnLong.
        listBtnIcon.Init(this, i);

        // Names encode index + 1; DeleteButtonParty finds buttons by this pattern.
        btn.name = "SaviorListBtn" + (i + 1);
    }


    #region ステータスデータ反映
    /// <summary>
    /// 引数のデータを、生成してあるボタンのある、子のデータとして挿入する。
    /// </summary>
    /// <param name="btnData"></param>
    /// <param name="data"></param>

    void setStatusData(ListBtnIconSaviorStatus btnData, Hashtable data, int btnId)
    {
        //ボタンレイヤー
        GameObject LayerSaviorListBtn = btnData.LayerSaviorListBtn;
        //レベルレイヤー
        GameObject LayerLvImg = btnData.LayerLvImg;
        //名前レイヤー
        GameObject LayerNameTxt = btnData.LayerNameTxt;
        //ステータスレイヤー
        GameObject LayerStatusImg = btnData.LayerStatusImg;
        GameObject LayerSelectTxt = btnData.LayerSelectTxt;

        InfiniteBtnIconSaviorSelect SaviorButton = LayerSaviorListBtn.GetComponent<InfiniteBtnIconSaviorSelect>();
        // Only the first entry of get_savior is shown; null marks an empty slot.
        Hashtable savior = ((List<Hashtable>)data["get_savior"]).FirstOrDefault();

        // Both parts are reset first, so a redraw from SetParty starts from the reset state
        // whether the slot was filled or empty before.
        btnData.Reset();
        SaviorButton.Reset();

        if (savior != null)
        {
            // Only the local variable takes the adjusted stats; the row's get_savior entry is left
            // as it was.
            savior = GameManager.SaviorRevisionStatus(savior, true, true);
            LayerSaviorListBtn.SetActive(true);
            LayerLvImg.SetActive(true);
            LayerNameTxt.SetActive(true);
            LayerStatusImg.SetActive(true);
            LayerNameTxt.GetComponent<Text>().text = ((Hashtable)savior["savior_mst"])["savior_name"].ToString();
            LayerLvImg.transform.FindChild("LvTxt 1").GetComponent<Text>().text = savior["level"].ToString();
            // The level cap column depends on the awakening count; see setMaxLevel.
            string awake_max_level = setMaxLevel((int)savior["awake"]);
            LayerLvImg.transform.FindChild("LvTxt 3").GetComponent<Text>().text = ((Hashtable)savior["savior_mst"])[awake_max_level].ToString();
            LayerStatusImg.transform.FindChild("StatusTxt 2").GetComponent<Text>().text=savior["hp"].ToString();
            LayerStatusImg.transform.FindChild("StatusTxt 4").GetComponent<Text>().text = savior["ap"].ToString();
            LayerStatusImg.transform.FindChild("StatusTxt 6").GetComponent<Text>().text = savior["atk"].ToString();
            LayerStatusImg.transform.FindChild("StatusTxt 8").GetComponent<Text>().text = savior["def"].ToString();
            LayerStatusImg.transform.FindChild("StatusTxt 10").GetComponent<Text>().text = savior["agl"].ToString();
            // Takes the first weapon_mst row for the savior's weapon_id and attaches it to the
            // savior so calcHit can read its weapon_type_id.
            Hashtable weapon = GameManager.GetSql("weapon_mst", "weapon_id = " + savior["weapon_id"].ToString())[0];
            Debug.Log("<color=blue>" + Json.Encode(weapon) + "</color>");
            savior["weapon_mst"] = weapon;
            float hit = SaviorFunction.calcHit((int)savior["dex"], (int)savior["agl"], (int)((Hashtable)savior["weapon_mst"])["weapon_type_id"]);
            Debug.Log(hit);
            // Hit is shown as a whole number with a trailing plus and never below 1: 0.4 shows as
            // 1+, and 37.8 shows as 37+.
            if (hit < 1)
            {
                hit = 1;
            }
            else
            {
                hit = Mathf.Floor(hit);
            }
            LayerStatusImg.transform.FindChild("StatusTxt 12").GetComponent<Text>().text = hit.ToString() + "+";
            SaviorFunction.setButtonInfo(SaviorButton, savior,false);
			SaviorButton.SetSaviorData (savior);
            LongTapButton longTapCheck = SaviorButton.GetComponent<LongTapButton>();

            // Long tap is switched on for filled slots, so OnBtnLong has a savior in
            // get_savior[0].
            if (longTapCheck != null)
            {
                if (longTapCheck.enabled == false)
                {
                    longTapCheck.enabled = true;
                }
            }

            SaviorButton.Init(this, btnId);

        }
        else
        {
            // An empty slot shows only the button and its select prompt, with the brank sprite.
            LayerSaviorListBtn.SetActive(true);
            LayerSelectTxt.SetActive(true); 
            SaviorButton.GetComponent<Image>().sprite = brank;
            // Long tap is switched off for empty slots, whose get_savior[0] is null.
            LongTapButton longTapCheck = SaviorButton.GetComponent<LongTapButton>();

            if (longTapCheck != null)
            {
                if (longTapCheck.enabled == true)
                {
                    longTapCheck.enabled = false;
                }
            }

        }

        // The leader mark follows member_type, while the assist mark is chosen by comparing
        // disp_order with the Assist value; a slot gets at most one mark.
        if ((int)data["member_type"] == (int)eMemberCategory.Leader)
        {
            SaviorButton.LayerLeaderMark.SetActive(true);
        }
        else if ((int)data["disp_order"] == (int)eMemberCategory.Assist)
        {
            SaviorButton.LayerAssistMark.SetActive(true);
        }

    }
    #endregion

    /// <summary>
    /// Unknown awake counts fall back to max_level like zero; for example, awake 1 reads
    /// awake_max_level1 from savior_mst.
    /// </summary>
    private string setMaxLevel(int awake_count)
    {
        string awake_max_level=string.Empty;
        switch (awake_count)
        {
            case ((int)eAwakeCount.AwakeZero):
            default:
                awake_max_level = "max_level";
                break;
            case ((int)eAwakeCount.AwakeOne):
                awake_max_level = "awake_max_level1";
                break;
            case ((int)eAwakeCount.AwakeTwo):
                awake_max_level = "awake_max_level2";
                break;
        }
        return awake_max_level;
    }

    #region ボタン
    public void OnBtnTap(int id)
    {
        Debug.Log("OnBtnTap");

        GameManager.playSe("se00", "1");

        // tapBtnData is the list row itself; the id written here is read back by SetParty to
        // redraw the same button.
        this.tapBtnData = this.list[id];
        this.tapBtnData["id"] = id;
        onclick(this.list[id]);
    }

    public void OnBtnLong(int id)
    {
        // Only meaningful for filled rows; an empty row holds a single null here.
        List<Hashtable> hash = (List<Hashtable>)this.list[id]["get_savior"];
        SaviorFunction.CreateSaviorDetail(hash[0], GameObject.Find("MainBodyPanel"));

    }

    public void SetParty(Hashtable saviorData)
    {
        
        // Data without savior_mst is replaced by the full get_savior row looked up by _id.
        if (!saviorData.ContainsKey("savior_mst"))
        {
            saviorData = GameManager.GetSqlOne("get_savior", string.Format("_id = {0}",Convert.ToString(saviorData["_id"])));
        }
        // Marking a change here makes the next ExecChange send update_deck.
        this.isChange = true;

        // There are three outcomes: an empty slot takes the savior; choosing the same
        // user_savior_id again clears the slot back to the null placeholder; a different one
        // replaces it. Example: with a slot holding id 5, choosing 5 empties it and choosing 7
        // swaps it.
        if (((List<Hashtable>)tapBtnData["get_savior"]).FirstOrDefault() == null)
        {
            List<Hashtable> ary = new List<Hashtable>();
            ary.Add(saviorData);
            this.tapBtnData["get_savior"] = ary;
            this.tapBtnData["user_savior_id"] = saviorData["user_savior_id"];
            // The voice index is savior_id minus one.
            GameManager.playVoice((int)saviorData["savior_id"] - 1, (int)eVoice.JoinBattle);
        }
        else
        {
            Hashtable savior = ((List<Hashtable>)tapBtnData["get_savior"]).First();
            Debug.Log(savior);
            // Both ids are compared as Int64, so equal values match even when they are boxed as
            // different integer types.
            if (Convert.ToInt64(savior["user_savior_id"]) == Convert.ToInt64(saviorData["user_savior_id"]))
            {
                List<Hashtable> ary = new List<Hashtable>();
                ary.Add(null);
                this.tapBtnData["get_savior"] = ary;
                this.tapBtnData["user_savior_id"] = null;
            }
            else
            {
                List<Hashtable> ary = new List<Hashtable>();
                ary.Add(saviorData);
                this.tapBtnData["get_savior"] = ary;
                this.tapBtnData["user_savior_id"] = saviorData["user_savior_id"];
                GameManager.playVoice((int)saviorData["savior_id"] - 1, (int)eVoice.JoinBattle);
            }
        }
        // Redraws only the tapped button, using the GameObject and id stored on the row.
        this.setStatusData(((GameObject)this.tapBtnData["GameObject"]).GetComponent<ListBtnIconSaviorStatus>(), this.tapBtnData, (int)this.tapBtnData["id"]);
    }
    #endregion

    GameObject getPartyMemberPanel(int deckId)
    {
        return this.partyMemberPanel[deckId - 1];
    }

    protected virtual Transform getLayout(int deckId)
    {
        // Deck ids are 1-based, so deck 1 reads index 0; a deck beyond the registered panels
        // throws ArgumentOutOfRangeException.
        return this.layoutList[deckId - 1];
    }

    public List<Hashtable> getList()
    {
        return this.list;
    }

    public void ExecChange(GameObject btn)
    {
       // Runs as a coroutine because the save waits on network calls and dialogs.
       StartCoroutine(ExecChangeCoroutine(btn));
    }

    private IEnumerator ExecChangeCoroutine(GameObject btn)
    {
        // Reset on each run; every early exit below clears it again.
        isChangeSuccess = true;

        //変更があれば
        if (isChange || GameManager.tutorialid<9)
         {
            // Server work runs only when the party changed or tutorialid is below 9; otherwise
            // control drops straight to navigation.
            GameObject obj = GameManager.ShowConnecting(true, true);
            Hashtable req = new Hashtable();
            Hashtable res = new Hashtable();
            req["user_id"] = GameManager.userid;
            req["select_deck_id"] = GameManager.deck_id;
             req["deck_data"] = new List<Hashtable>();
             // Empty slots are skipped, so deck_data lists only filled slots with their deck_id,
             // user_savior_id, member_type and disp_order.
             foreach (Hashtable row in this.list)
             {
                 Hashtable tmpData = new Hashtable();

                 //空き枠は送信しない
                 if (((List<Hashtable>)row["get_savior"]).FirstOrDefault() == null) continue;

                 tmpData["deck_id"] = row["deck_id"];
                 tmpData["user_savior_id"] = row["user_savior_id"];
                 tmpData["member_type"] = row["member_type"];
                 tmpData["disp_order"] = row["disp_order"];

                 //パーティにリーダーがあるかをチェック
                 Hashtable leaderData = this.list.Where(data => (int)data["member_type"] == (int)eMemberCategory.Leader && (int)data["deck_id"] == (int)tmpData["deck_id"]).First();
                 // Each filled slot checks its own deck's leader row, and First() throws if a deck
                 // has no row with member_type Leader. A deck with no filled slots is never
                 // checked. On a missing leader, the dialog names the deck with two digits (deck 2
                 // shows as 02), and the coroutine stops before any request or navigation.
                 if (((List<Hashtable>)leaderData["get_savior"]).FirstOrDefault() == null)
                 {
                     isChangeSuccess = false;
                     ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                     yield return StartCoroutine(dlg.Show(string.Format("パーティ{0:D2}のリーダーがセットされていません", tmpData["deck_id"]), "戻る"));
                     GameManager.ShowConnecting(false, true);
                     yield break;
                 }

                 ((List<Hashtable>)req["deck_data"]).Add(tmpData);

             }

            bool chgDeckNum = false;
            // Checks the lowest slot of the selected deck; if it is empty, the request selects
            // deck 1, and GameManager.deck_id becomes 1 only after the server reports success.
            Hashtable chkDeck = this.list.Where(data => (int)data["deck_id"] == GameManager.deck_id).First();
            if (((List<Hashtable>)chkDeck["get_savior"]).FirstOrDefault() == null)
            {
                chgDeckNum = true;
                req["select_deck_id"] = 1;
            }

            // The callback writes res, and success is read only after the Ajax coroutine finishes.
            yield return StartCoroutine(obj.GetComponent<Connecting>().Ajax("update_deck", req, (Hashtable r) =>
             {
                 res = r;
             }));
             Debug.Log(res["success"]);
             // On failure the dialog's callback returns to the savior page, and no navigation
             // through btn happens.
             if (!(bool)res["success"])
             {
                 isChangeSuccess = false;
                 ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                 yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る",null,null,n =>
                 {
                     GameObject.Find("Canvas").GetComponent<ChangeSavior>().SaviorPage();
                 }));
                 GameManager.ShowConnecting(false, true);
                 yield break;
             }
            if (chgDeckNum)
            {
                GameManager.deck_id = 1;
            }
            Debug.Log("通信成功");
            bool sqliteSuccess = false;
            // Opens the local database if none is open yet.
            if (GameManager.userdb == null)
            {
                GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
            }

            try
            {
                sqliteSuccess = true;
            }
            catch (Exception e)
            {
                GameManager.userdb.transactionRollBack();
                Debug.Log(e.Message);
                sqliteSuccess = false;
            }
            if (!sqliteSuccess)
            {
                isChangeSuccess = false;
                ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る"));
                yield break;
            }

            res = new Hashtable();
            req = new Hashtable();
            req["user_id"] = GameManager.userid;

            Connecting connectScript = obj.GetComponent<Connecting>();
            bool isSuccess;
            // Downloads the deck again after the update.
            yield return StartCoroutine(connectScript.DlApi("get_deck", req, (bool r) =>
            {
                isSuccess = (bool)r;

            }));

            yield return new WaitForSeconds(2.0f);

            GameManager.ShowConnecting(false, true);
            // Cleared only on the full success path, so a failed save leaves the change pending
            // for the next try.
            this.isChange = false;

        }

        // Reached directly when nothing changed, or after a full save; a button named BackBtn
        // navigates through BackStack, and any other button through MenuFooterPanel.
        if (btn.name == "BackBtn")
        {
            BackStack backBtn = btn.GetComponent<BackStack>();
            backBtn.setCallback(null);
            backBtn.OnBack();
        }
        else
        {
            MenuFooterPanel back = btn.GetComponent<MenuFooterPanel>();
            back.setCallback(null);
            back.OnClick();
        }
    }

    public void NextParty()
    {
        
        var scroll = gameObject.transform.parent.GetComponent<FixedScrollRect>();

        // An impulse is added only when horizontal speed is at most 200, so repeated taps during a
        // swipe do not stack; negative x moves to the next page, matching Init's offset of -1000
        // per deck.
        if (Mathf.Abs(scroll.velocity.x) <= 200)
        {
            scroll.velocity += new Vector2(-2300, 0);
        }
    }

    public void LastParty()
    {
        var scroll = gameObject.transform.parent.GetComponent<FixedScrollRect>();

        if (Mathf.Abs(scroll.velocity.x) <= 200)
        {
            // A positive impulse scrolls back one page.
            scroll.velocity += new Vector2(2300, 0);
        }
    }

    public void Update()
    {
        // Polled every frame; the sprites change only when partyNum differs from the last value
        // seen.
        if (partyNumber != GetComponent<InfiniteScrollParty>().partyNum)
        {
            partyNumber = GetComponent<InfiniteScrollParty>().partyNum;

            // Values other than the three deck ids leave the sprites unchanged.
            switch (partyNumber)
            {
                case ((int)eDeckID.FIRST):
                    partyNumberImg.sprite = party01;
                    PartySelectBtn[0].sprite = partySelectOn;
                    PartySelectBtn[1].sprite = partySelectOff;
                    PartySelectBtn[2].sprite = partySelectOff;
 
                    break;       
                case ((int)eDeckID.SECOND):
                    partyNumberImg.sprite = party02;
                    PartySelectBtn[0].sprite = partySelectOff;
                    PartySelectBtn[1].sprite = partySelectOn;
                    PartySelectBtn[2].sprite = partySelectOff;
                
                    break;    
                case ((int)eDeckID.THIRD):
                    partyNumberImg.sprite = party03;
                    PartySelectBtn[0].sprite = partySelectOff;
                    PartySelectBtn[1].sprite = partySelectOff;
                    PartySelectBtn[2].sprite = partySelectOn;
                 
                    break;
            }
        }
    }

    public void PartySelectBtnTap(int btnNum)
    {
        var scroll = gameObject.transform.parent.GetComponent<FixedScrollRect>();

        // The impulse grows with the distance at 2300 per page, so going from the first page to
        // the third adds -4600 and going back adds +4600; tapping the current page adds nothing.
        if (Mathf.Abs(scroll.velocity.x) <= 200)
        {
            switch (partyNumber)
            {
                case ((int)eDeckID.FIRST):

                    if (btnNum == (int)eDeckID.SECOND)
                    {
                        scroll.velocity += new Vector2(-2300, 0);
                    }
                    if (btnNum == (int)eDeckID.THIRD)
                    {
                        scroll.velocity += new Vector2(-4600, 0);
                    }
                    break;
                case ((int)eDeckID.SECOND):
                    if (btnNum == (int)eDeckID.THIRD)
                    {
                        scroll.velocity += new Vector2(-2300, 0);
                    }
                    if (btnNum == (int)eDeckID.FIRST)
                    {
                        scroll.velocity += new Vector2(2300, 0);
                    }
                    break;
                case ((int)eDeckID.THIRD):
                    if (btnNum == (int)eDeckID.FIRST)
                    {
                        scroll.velocity += new Vector2(4600, 0);
                    }
                    if (btnNum == (int)eDeckID.SECOND)
                    {
                        scroll.velocity += new Vector2(2300, 0);
                    }
                    break;
            }
        }
    }

    public void BackBattlePage(GameObject btn)
    {
        StartCoroutine(BackBattlePageCol(btn));
    }

    public IEnumerator BackBattlePageCol(GameObject btn)
    {
        // Waits for the full save and its navigation; the quest scene loads only when no step
        // failed, after btn's own navigation has already run.
        yield return StartCoroutine(ExecChangeCoroutine(btn));
        if(isChangeSuccess)
        {
            GameObject.Find("Canvas").GetComponent<ChangeSavior>().isBattlePage = false;
            GameManager.BackContents = "BattleSetting_Btn";
            LoadingLevel.Execution("Quest");
        }
    }

}
