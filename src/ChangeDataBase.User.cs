/*
 * Drives the account screen and its pop-up dialogs, including the profile view, nickname editing,
 * the support and copy dialogs, per-scene BGM selection with preview, and the settings toggle
 * drawing. Screens are switched by turning whole sets of panels on and off, then filling UI Text
 * from GameManager state, local SQL tables read through GameManager.GetSql/GetSqlOne, or server
 * replies. Server calls go through GameManager.Ajax callbacks or Connecting coroutines, and UI is
 * only updated once the reply reports success. The BGM dialog keeps bgmIds, curBgmName, curBgmId,
 * selBgmType and playBgmCur as shared state across SelectBGMPage, SetBgmSelSw, OnBgmSelected,
 * OnBgmPlay and SelectBgmEnd, so SelectBGMPage must run before the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ChangeDataBase : OHBehaviour
{
  /// <summary>
  /// Asks the server for the full user record and writes its fields into Text labels found by
  /// GameObject name. The request is asynchronous, so the labels are filled only when the callback
  /// runs. Each label is looked up in turn, and the first missing object or Text component ends the
  /// callback, which leaves every later label unchanged.
  /// </summary>
  private void getUserAll()
    {
        GameManager.Ajax("get_user_all", null, delegate (Hashtable req, Hashtable res)
        {
            MonoBehaviour.print("get_user_all=" + Json.Encode(res));
            Debug.Log("getUserAll:#00:status=" + res["status"] + ", success=" + res["success"]);
            // Both a 200 status and a true success flag are required; any other reply, including a
            // 200 without success, is passed to the error dialog.
            if ((int)res["status"] == 200 && (bool)res["success"])
            {
                GameObject obj = GameObject.Find("UserLv");
                if (obj == null) {
                    Debug.Log("getUserAll:#01");
                    return;
                }
                Text label = obj.GetComponent<Text>();
                if (label == null)
                {
                    Debug.Log("getUserAll:#0" + ((int)res["rank"]).ToString());
                    return;
                }
                label.text = ((int)res["rank"]).ToString();
                obj = GameObject.Find("NameTxt");
                if (obj == null) {
                    Debug.Log("getUserAll:#02");
                    return;
                }
                label = obj.GetComponent<Text>();
                if (label == null) {
                    Debug.Log("getUserAll:#03");
                    return;
                }
                label.text = (string)res["nickname"];
                obj = GameObject.Find("UserID");
                if (obj == null) {
                    Debug.Log("getUserAll:#04");
                    return;
                }
                label = obj.GetComponent<Text>();
                if (label == null)
                {
                    Debug.Log("getUserAll:#05");
                    return;
                }
                // The user ID comes from the locally held GameManager.userid and not from the
                // server reply.
                label.text = GameManager.userid;
                obj = GameObject.Find("UserHP");
                if (obj == null)
                {
                    Debug.Log("getUserAll:#06");
                    return;
                }
                label = obj.GetComponent<Text>();
                if (label == null) {
                    return;
                }
                label.text = ((int)res["now_act"]).ToString();
                obj = GameObject.Find("UserAttack");
                if (obj == null) {
                    Debug.Log("getUserAll:#07");
                    return;
                }
                label = obj.GetComponent<Text>();
                if (label == null) {
                    return;
                }
                label.text = ((int)res["exp"]).ToString();
                obj = GameObject.Find("UserDefense");
                if (obj == null) {
                    Debug.Log("getUserAll:#08");
                    return;
                }
                label = obj.GetComponent<Text>();
                if (label == null) {
                    return;
                }
                label.text = ((int)res["now_act"]).ToString();
                obj = GameObject.Find("UserComment");
                if (obj == null) {
                    return;
                }
                label = obj.GetComponent<Text>();
                if (label == null) {
                    return;
                }
                label.text = (string)res["comment"];
            } else
            {
                ErorrDialogPage(res);
            }
        });
    }

    //Account Page-----------------
    public void UserPage()
    {
        Debug.Log("UserPage:CountOn=" + CountOn);
        // Registers UserMenuPage as the back target, so going back from this screen returns to the
        // user menu.
        GameManager.SetBack(UserMenuPage, null);

        Name_Txt_text.text = GameManager.nickname;
        ID_Txt_text.text = GameManager.friend_id;

        Rank_Txt_text.text = GameManager.rank.ToString();
        // Experience is shown against the threshold of the next rank. For example, rank 4 with 350
        // exp looks up rank 5; if that row holds exp 1200 the label reads "350/1200", and if no
        // row exists the label shows only "350".
        int nowRank = GameManager.rank + 1;
        var player_rank_mst = GameManager.GetSql("player_rank_mst", "rank = " + nowRank);
        Exp_Txt_text.text = (player_rank_mst != null && player_rank_mst.Count > 0) ? GameManager.exp.ToString()+"/"+ player_rank_mst[0]["exp"].ToString() : GameManager.exp.ToString();
        En_Txt_text.text = GameManager.now_act.ToString() + "/" + GameManager.max_act.ToString();

        // Possession and friend counts are the row counts of the local tables, shown against the
        // per-user maxima held in GameManager.
        var getSavior= GameManager.GetSql("get_savior");
        int getSaviorCount = getSavior.Count;
        Possession_Txt_text.text = getSaviorCount.ToString() + "/" + GameManager.savior_max_num.ToString();
        var getfriend = GameManager.GetSql("get_friend");
        int getfriendCount = getfriend.Count;
        Friend_Txt_text.text = getfriendCount.ToString() + "/" + GameManager.friend_max_num.ToString();

        // A CountOn of 1 switches panels behind a one-second fade to black and back, and any other
        // value switches at once. Both paths end with CountOn set to 3, so the fade is played only
        // on the first entry that finds it at 1.
        if (CountOn==1) {
            ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
            fadeManager.FadeOut(1f, Color.black,  // 1秒かけて黒い画面にフェードアウトさせる
                () => {
                    BG_Panel.SetActive(true);
                    Main_Panel.SetActive(true);
                    MainBody_Panel.SetActive(true);
                    MainHeader_Panel.SetActive(true);
                    MainFooter_Panel.SetActive(true);
                    MenuFooter_Panel.SetActive(true);
                    DBMenu_Panel.SetActive(false);

                    Achievement_Panel.SetActive(false);
                    Present_Panel.SetActive(false);
                    Notification_Panel.SetActive(false);
                    Savior_Panel.SetActive(false);

                    Equipment_Panel.SetActive(false);
                    Item_Panel.SetActive(false);
                    Possession_Panel.SetActive(false);
                    SupportMenu_Panel.SetActive(false);

                    //Accout--------
                    User_Panel.SetActive(true);
                    UserMenu_Panel.SetActive(false);
                    InfoView_Panel.SetActive(true);

                    Setting_Panel.SetActive(false);
                    Transfer_Panel.SetActive(false);
                    Friend_Panel.SetActive(false);
                    Credit_Panel.SetActive(false);                    
                    Agreement_Panel.SetActive(false);
                    Help_Panel.SetActive(false);
                    Support_Panel.SetActive(false);
                    // TransferGuid_Panel is the only panel here tested for null before use, so
                    // this screen still works when it is not assigned.
                    if (TransferGuid_Panel != null)
                    {
                        TransferGuid_Panel.SetActive(false);
                    }
                    PrivacyPolicy_Panel.SetActive(false);

                    SortDialog_Panel.SetActive(false);
                    Dialog_Panel.SetActive(false);

                    CountOn = 3;
                    // getUserAll is started only after the fade-in finishes, so the server values
                    // land on labels that are already visible.
                    fadeManager.FadeIn(1f, Color.black,
                      () => {
                            getUserAll();
                      }
                    );
                }
            );

        }else
        {            
            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);
            DBMenu_Panel.SetActive(false);

            Achievement_Panel.SetActive(false);
            Present_Panel.SetActive(false);
            Notification_Panel.SetActive(false);
            Savior_Panel.SetActive(false);

            Equipment_Panel.SetActive(false);
            Item_Panel.SetActive(false);
            Possession_Panel.SetActive(false);
            SupportMenu_Panel.SetActive(false);

            //Accout--------
            User_Panel.SetActive(true);
            UserMenu_Panel.SetActive(false);
            InfoView_Panel.SetActive(true);

            Setting_Panel.SetActive(false);
            Transfer_Panel.SetActive(false);
            Friend_Panel.SetActive(false);
            Credit_Panel.SetActive(false);
            Agreement_Panel.SetActive(false);
            Help_Panel.SetActive(false);
            Support_Panel.SetActive(false);
            if (TransferGuid_Panel != null)
            {
                TransferGuid_Panel.SetActive(false);
            }

            PrivacyPolicy_Panel.SetActive(false);

            SortDialog_Panel.SetActive(false);
            Dialog_Panel.SetActive(false);
            CountOn = 3;
            // In the no-fade path the server request is sent right after the panels are switched,
            // and its labels fill in whenever the reply arrives.
            getUserAll();
        }
    }
   // SupportDialog-----------------
    public void SupportDialogPage()
    {
        // Dialog_Panel is the shared dialog host; each dialog page turns it on and hides its
        // sibling sub-panels so that only one dialog shows at a time.
        Dialog_Panel.SetActive(true);
        Savior_Panel2.SetActive(false);
        Memorial_Panel2.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(true);

        // Shows the contact ID, which SupportDialogWebPage later appends to the support URL.
        InquiryID_Txt_text.text = GameManager.contact_id;
    }

    public void SupportDialogEndPage()
    {
        Dialog_Panel.SetActive(false);
        Savior_Panel2.SetActive(false);
        Memorial_Panel2.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);
    }

    public void SupportDialogWebPage()
    {
        // The contact ID is concatenated directly after SUPPORTDIALOG_URL with no separator, then
        // the dialog is closed whether or not the URL opened.
        Application.OpenURL(SUPPORTDIALOG_URL + GameManager.contact_id);
        SupportDialogEndPage();
    }


    //Copy-----------------
    public void CopyPage()
    {
        Dialog_Panel.SetActive(true);
        Savior_Panel2.SetActive(false);
        Memorial_Panel2.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(true);
        PlayerNameDialog_Panel.SetActive(false);
        CopyDialog_Panel.SetActive(true);
        SelectBGMDialog_Panel.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);
    }

    public void CopyEndPage()
    {
        Dialog_Panel.SetActive(false);
        Savior_Panel2.SetActive(false);
        Memorial_Panel2.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(false);
        PlayerNameDialog_Panel.SetActive(false);
        CopyDialog_Panel.SetActive(false);
        SelectBGMDialog_Panel.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Opens the BGM picker for one scene. A sel of 1 means the home BGM; any other value means the
    /// battle BGM, and the same rule is used for the default file and the scene number sent to the
    /// server.
    /// </summary>
    public void SelectBGMPage(int sel)
    {
        Dialog_Panel.SetActive(true);
        Savior_Panel2.SetActive(false);
        Memorial_Panel2.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(true);
        PlayerNameDialog_Panel.SetActive(false);
        CopyDialog_Panel.SetActive(false);
        SelectBGMDialog_Panel.SetActive(true);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);

        // curBgmName holds the file name of the selected track. Selection is tracked by file name,
        // and SetBgmSelSw maps it back to a slot index.
        curBgmName = (sel == 1) ? GameManager.home_bgm : GameManager.battle_bgm;
        selBgmType = sel;

        // Slot 0 is always the built-in default, stored as id 0, and owned tracks from get_bgm
        // follow in table order, so slot index i maps to bgmIds[i].
        bgmIds = new List<int>();
        bgmIds.Add(0);
        var list = GameManager.GetSql("get_bgm");
        if (list != null)
        {
            foreach (var row in list)
            {
                bgmIds.Add((int)row["bgm_id"]);
            }
        }
        int i;
        // Each pass fills UI slot BGMSelectImg(i+1). An id with no bgm_mst row is removed from
        // bgmIds and the index is stepped back so the next id takes the same slot. For example,
        // ids [0, 5, 7, 9] with no row for 7 become [0, 5, 9] and fill slots 1 to 3.
        for (i=0; i<bgmIds.Count; i++)
        {
            Hashtable row = null;
            if (i == 0)
            {
                row = new Hashtable();
                row["bgm_name"] = "〈デフォルト〉";
                row["bgm_filename"] = (selBgmType == 1) ? OHDefines.BGM_HOME : OHDefines.BGM_ZAKO;
            }
            else
            {
                row = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + bgmIds[i]);
                if (row == null)
                {
                    bgmIds.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            // FindDeep is called on the dialog panel with true, which lets slots hidden by an
            // earlier opening be found and shown again; GameObject.Find would not return an
            // inactive object.
            GameObject img = SelectBGMDialog_Panel.FindDeep("BGMSelectImg" + (i+1).ToString(), true);
            img.SetActive(true);
            img.transform.Find("Play_StopBtn").GetComponent<Image>().sprite = GameManager.GetSprite("images/in011030");
            img.transform.Find("BGMNameTxt").GetComponent<Text>().text = (string)row["bgm_name"];
        }
        // After the loop, i equals bgmIds.Count, so this hides any of the four slots left unused.
        // GameObject.Find only returns active objects, and slots that are already hidden are
        // skipped by the null check.
        for ( ; i<4; i++)
        {
            GameObject img = GameObject.Find("BGMSelectImg" + (i+1).ToString());
            if (img != null)
            {
                img.SetActive(false);
            }
        }
        SetBgmSelSw();
    }
    /// <summary>
    /// Redraws the set/unset button of each slot by comparing each slot's file name with
    /// curBgmName. curBgmId is set to the index of the matching slot, and it keeps its previous
    /// value if no slot matches. It repeats the same missing-row pruning as SelectBGMPage, so both
    /// keep bgmIds in line with the slots.
    /// </summary>
    private void SetBgmSelSw()
    {
        for (int i=0; i<bgmIds.Count; i++)
        {
            Hashtable row = null;
            if (i == 0)
            {
                row = new Hashtable();
                // The default slot matches through the scene's default file name. If the current
                // BGM is the default, slot 0 is marked and curBgmId becomes 0, so id 0 is sent to
                // the server.
                row["bgm_filename"] = (selBgmType == 1) ? OHDefines.BGM_HOME : OHDefines.BGM_ZAKO;
            }
            else
            {
                row = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + bgmIds[i]);
                if (row == null)
                {
                    bgmIds.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            GameObject img = GameObject.Find("BGMSelectImg" + (i+1).ToString());
            if (((string)row["bgm_filename"]).Equals(curBgmName))
            {
                img.transform.Find("SettingBtn").GetComponent<Image>().sprite = GameManager.GetSprite("images/bt000020");
                img.transform.Find("SettingBtn/TextOff").gameObject.SetActive(true);
                img.transform.Find("SettingBtn/TextOn").gameObject.SetActive(false);
                curBgmId = i;
            }
            else
            {
                img.transform.Find("SettingBtn").GetComponent<Image>().sprite = GameManager.GetSprite("images/bt000010");
                img.transform.Find("SettingBtn/TextOff").gameObject.SetActive(false);
                img.transform.Find("SettingBtn/TextOn").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Closes the picker and commits the choice. The server update runs as a coroutine because it
    /// waits on network replies.
    /// </summary>
    public void SelectBGMEndPage()
    {
        Dialog_Panel.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(false);
        PlayerNameDialog_Panel.SetActive(false);
        CopyDialog_Panel.SetActive(false);
        SelectBGMDialog_Panel.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);

        StartCoroutine(SelectBgmEnd());
    }
    private IEnumerator SelectBgmEnd()
    {
        // If a preview is still playing, calling playBgm with no argument is used to end it before
        // saving, and playBgmCur is reset to -1, meaning no preview.
        if (playBgmCur != -1)
        {
            GameManager.playBgm();
            playBgmCur = -1;
        }
        Connecting con = GameManager.GetConnecting();
        Hashtable res = null;
        Hashtable req = new Hashtable();
        // Sends the id of the marked slot. For example, bgmIds [0, 5, 9] with slot 2 marked sends
        // 9, and the default slot sends 0. Home maps to scene 1 and battle to scene 3.
        req["bgm_id"] = bgmIds[curBgmId];
        req["scene"] = (selBgmType == 1) ? 1 : 3;  //(home)1 (battle)3
        yield return StartCoroutine(con.Ajax("update_bgm", req, delegate (Hashtable r) { res = r; }));
        if ((bool)res["success"])
        {
            bool master = false;
            // After a successful update, get_bgm_scene is fetched again and awaited so that
            // DrawBgm reads the new scene assignments.
            yield return StartCoroutine(con.DlApi("get_bgm_scene", null, delegate (bool r) { master = r; }));
            GameManager.ShowConnecting(false);
            DrawBgm();
        }
        else
        {
            GameManager.ShowConnecting(false);
            // On failure, the server's user message and developer message are shown together, one
            // per line.
            GameManager.ErrorDialog(this, transform, (string)((Hashtable)res["error_data"])["userMessage"] + "\n" + (string)((Hashtable)res["error_data"])["developerMessage"], "OK");
        }
    }

    /// <summary>
    /// Writes the current home (scene 1) and battle (scene 3) track names into their labels when
    /// those labels exist. A scene row that is missing, has a null id, or has an id of 0, or a
    /// bgm_mst row without a name, all show the default label.
    /// </summary>
    private void DrawBgm() {
        GameObject bgmTxt = GameObject.Find("HomeBGMTxt");
        if (bgmTxt != null) {
            Hashtable getBgmScene = GameManager.GetSqlOne("get_bgm_scene", "scene = 1");
            if (getBgmScene == null || getBgmScene["bgm_id"] == null || (int)getBgmScene["bgm_id"] == 0) {
                getBgmScene = null;
            } else {
                getBgmScene = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + getBgmScene["bgm_id"].ToString());
                if (getBgmScene == null || getBgmScene["bgm_name"] == null) {
                    getBgmScene = null;
                }
                else {
                    bgmTxt.GetComponent<Text>().text = (string)getBgmScene["bgm_name"];
                }
            }
            if (getBgmScene == null) {
                bgmTxt.GetComponent<Text>().text = "〈デフォルト〉";
            }
        }
        bgmTxt = GameObject.Find("BattleBGMTxt");
        if (bgmTxt != null) {
            Hashtable getBgmScene2 = GameManager.GetSqlOne("get_bgm_scene", "scene = 3");
            if (getBgmScene2 == null || getBgmScene2["bgm_id"] == null || (int)getBgmScene2["bgm_id"] == 0) {
                getBgmScene2 = null;
            } else {
                getBgmScene2 = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + getBgmScene2["bgm_id"].ToString());
                if (getBgmScene2 == null || getBgmScene2["bgm_name"] == null) {
                    getBgmScene2 = null;
                }
                else {
                    bgmTxt.GetComponent<Text>().text = (string)getBgmScene2["bgm_name"];
                }
            }
            if (getBgmScene2 == null) {
                bgmTxt.GetComponent<Text>().text = "〈デフォルト〉";
            }
        }
    }

    /// <summary>
    /// Called when a slot's set button is pressed. It only changes the pending choice in curBgmName
    /// and redraws; nothing is saved until SelectBGMEndPage.
    /// </summary>
    public void OnBgmSelected(int sel)
    {
        if (sel == 0)
        {
            curBgmName = (selBgmType == 1) ? OHDefines.BGM_HOME : OHDefines.BGM_ZAKO;
        }
        else
        {
            Hashtable row = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + bgmIds[sel]);
            curBgmName = (string)row["bgm_filename"];
        }
        SetBgmSelSw();
    }
    /// <summary>
    /// Toggles the preview for a slot; playBgmCur holds the slot being previewed, or -1. Any
    /// running preview is first ended by calling playBgm with no argument, and its icon is reset.
    /// Pressing the same slot again stops there. For example, while slot 2 plays, pressing slot 2
    /// sets -1, and pressing slot 1 switches the preview to slot 1.
    /// </summary>
    public void OnBgmPlay(int sel)
    {
        if (playBgmCur != -1)
        {
            GameManager.playBgm();
            GameObject img = GameObject.Find("BGMSelectImg" + (playBgmCur+1).ToString());
            img.transform.Find("Play_StopBtn").GetComponent<Image>().sprite = GameManager.GetSprite("images/in011030");
        }
        if (sel == playBgmCur)
        {
            playBgmCur = -1;
            return;
        }
        playBgmCur = sel;
        GameObject img2 = GameObject.Find("BGMSelectImg" + (sel+1).ToString());
        // The icon swaps to the playing sprite; the earlier branch and SelectBGMPage restore the
        // idle sprite.
        img2.transform.Find("Play_StopBtn").GetComponent<Image>().sprite = GameManager.GetSprite("images/in011040");
        // Slot 0 plays the scene default chosen from selBgmType, and other slots play the file
        // named in bgm_mst.
        if (sel != 0)
        {
            Hashtable row = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + bgmIds[sel]);
            GameManager.playBgm((string)row["bgm_filename"]);
        }
        else if (selBgmType == 1)
        {
            GameManager.playBgm(OHDefines.BGM_HOME);
        }
        else
        {
            GameManager.playBgm(OHDefines.BGM_ZAKO);
        }
    }

    //NicknameDialog-----------------
    public void UserNamePage()
    {
        Dialog_Panel.SetActive(true);
        Savior_Panel2.SetActive(false);
        Memorial_Panel2.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(true);
        PlayerNameDialog_Panel.SetActive(true);
        CopyDialog_Panel.SetActive(false);
        SelectBGMDialog_Panel.SetActive(false);
        Friend_Panel2.SetActive(false);
        TransferBase_Panel.SetActive(false);
        SupportDialog_Panel.SetActive(false);

        // Reads the label only to log it. A missing label or input field ends the method early,
        // which leaves the button states below unchanged.
        GameObject obj = GameObject.Find("NameTxt");
        if (obj == null)
        {
            Debug.Log("UserNamePage:#01");
            return;
        }
        Text Name_text = obj.GetComponent<Text>();
        if (Name_text == null)
        {
            Debug.Log("UserNamePage:#02");
            return;
        }
        Debug.Log("UserNamePage:#03:UserName=" + Name_text.text);
        {//フィールド検索
            GameObject inputobj = GameObject.Find("InputField");
            if (inputobj == null)
            {
                return;
            }
            InputField inputField = inputobj.GetComponent<InputField>();
            if (inputField == null)
            {
                Debug.Log("UserNamePage:#04");
                return;
            }
            // The input starts from the stored nickname, so UpdateNickname can tell when nothing
            // changed.
            inputField.text = GameManager.nickname;
        }
        GameObject comBtnObj = GameObject.Find("ComBtn");
        if (comBtnObj == null)
        {
            Debug.Log("UserNamePage:#05");
            return;
        }
        Button combBtn = comBtnObj.GetComponent<Button>();
        if (combBtn == null)
        {
            Debug.Log("UserNamePage:#06");
            return;
        }
        // Setting enabled to false on both Button components keeps them visible but not clickable
        // while the dialog is open. UpdateNickname turns NameBtn back on, but not ComBtn.
        combBtn.enabled = false;
        GameObject nameBtnObj = GameObject.Find("NameBtn");
        if (nameBtnObj == null)
        {
            Debug.Log("UserNamePage:#07");
            return;
        }
        Button nameBtn = nameBtnObj.GetComponent<Button>();
        if (nameBtn == null)
        {
            Debug.Log("UserNamePage:#08");
            return;
        }
        nameBtn.enabled = false;

        Debug.Log("<-UserNamePage:" + Name_text.text);
    }

    /// <summary>
    /// Checks the typed name, then either closes the dialog at once when the name matches the
    /// current label, or sends it to the server and updates the label and GameManager.nickname only
    /// on success.
    /// </summary>
    public void UpdateNickname()
    {
        GameObject inputobj = GameObject.Find("InputField");
        if (inputobj == null)
        {
            Debug.Log("UpdateNickname:#01");
            return;
        }
        InputField inputField = inputobj.GetComponent<InputField>();
        if (inputField == null)
        {
            Debug.Log("UpdateNickname:#02");
            return;
        }     
        // An empty or null name and a name longer than MAX_NICKNAME_LENGTH characters are rejected
        // with a message, and the dialog stays open for correction.
        if (string.IsNullOrEmpty(inputField.text))
        {
            ShowDialog("プレイヤー名を入力して下さい。", "OK", string.Empty, string.Empty, null);
            return;
        }
        if (inputField.text.Length > MAX_NICKNAME_LENGTH)
        {
            ShowDialog("プレイヤー名の文字数が長すぎます。\n" + MAX_NICKNAME_LENGTH + " 文字以内にして下さい。", "OK", string.Empty, string.Empty, null);
            return;
        }
        Button nameBtn = GameObject.Find("NameBtn").GetComponent<Button>();
        if (nameBtn == null)
        {
            Debug.Log("UpdateNickname:#02.2");
            return;
        }
        GameObject obj = GameObject.Find("NameTxt");
        if (obj == null)
        {
            Debug.Log("UpdateNickname:#03");
            return;
        }
        Text updateName = obj.GetComponent<Text>();
        if (updateName == null)
        {
            Debug.Log("UpdateNickname:#04");
            return;
        }
        Debug.Log("UpdateNickname:#02.3:" + GameManager.nickname + " == " + inputField.text);
        // Compares against the NameTxt label and not GameManager.nickname, so an unchanged name
        // closes the dialog without a server call.
        if (updateName.text == inputField.text)
		{
			nameBtn.enabled = true;
            Dialog_Panel.SetActive(false);
            Sell_Panel.SetActive(false);
            User_Panel2.SetActive(false);
            PlayerNameDialog_Panel.SetActive(false);
            CopyDialog_Panel.SetActive(false);
            SelectBGMDialog_Panel.SetActive(false);
            Friend_Panel2.SetActive(false);
            return;
        }
        var reqData = new Hashtable();
        reqData["nickname"] = inputField.text;
        // The callback captures nameBtn, updateName and inputField, so it still works on those
        // objects when the reply arrives later.
        GameManager.Ajax("update_nickname", reqData, delegate(Hashtable req, Hashtable res)
        {
            MonoBehaviour.print("update_nickname=" + Json.Encode(res));
            Debug.Log("UpdateNickname:#00:status=" + res["status"] + ", success=" + res["success"]);
            if ((int)res["status"] == 200 && (bool)res["success"])
            {
				nameBtn.enabled = true;
                Dialog_Panel.SetActive(false);
                Sell_Panel.SetActive(false);
                User_Panel2.SetActive(false);
                PlayerNameDialog_Panel.SetActive(false);
                CopyDialog_Panel.SetActive(false);
                SelectBGMDialog_Panel.SetActive(false);
                Friend_Panel2.SetActive(false);
                // GameManager.nickname is set from the label after the label is updated, so both
                // hold the name sent.
                updateName.text = inputField.text;
                GameManager.nickname = updateName.text;
                Debug.Log("UpdateNickname:#05:nicname=" + updateName.text);
            }
            else
            {
                // On failure the name button is re-enabled, but the name dialog panels are left as
                // they are while the error dialog shows.
                nameBtn.enabled = true;
                ErorrDialogPage(res);
            }
        });
    }

    public void cancelNickName()
    {
        Dialog_Panel.SetActive(false);
        Sell_Panel.SetActive(false);
        User_Panel2.SetActive(false);
        PlayerNameDialog_Panel.SetActive(false);
        CopyDialog_Panel.SetActive(false);
        SelectBGMDialog_Panel.SetActive(false);
        Friend_Panel2.SetActive(false);
    }

    /// <summary>
    /// Builds a Sprite from a texture under Resources/images. The pivot (0.5, 0) is the bottom
    /// centre, and one pixel maps to one world unit. It returns null when no texture loads under
    /// that name.
    /// </summary>
    private Sprite getSpriteByName(string name)
    {
        Debug.Log("getSpriteByName:name= " + name);
        Texture2D image = (Texture2D)Resources.Load("images/"+ name);
        if (image == null)
        {
            Debug.Log("image is null");
            return null;
        }
        Sprite sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.0f), 1.0f);
        return sprite;
    }
    /// <summary>
    /// Shows the on sprite for the button whose index equals text_speed and the off sprite for all
    /// others. A text_speed outside the array range leaves every button off.
    /// </summary>
    void drawTextSpeedBtns()
    {        
        for (int i = 0; i < textSpeedBtns.Length; i++)
        {
            if (i == text_speed)
            {
                textSpeedBtns[i].GetComponent<Image>().sprite = buttonImageOn;
            }
            else
            {
                textSpeedBtns[i].GetComponent<Image>().sprite = buttonImageOff;
            }
            Debug.Log("button[" + i + "] image name:" + textSpeedBtns[i].GetComponent<Image>().sprite.name);
        }
    }

    void drawPushNotificationBtns()
    {
        // When the settings panel and its Other panel children are found, the push notification
        // row is hidden and the method returns without drawing the push toggles. The panel's
        // minimum height drops by 110, and the title, battle effect and auto battle rows each move
        // down 55, half of that amount. The adjustment is relative to the current values, so every
        // call that reaches it changes the layout again.
        GameObject configPanel = GameObject.Find("ConfigMainPanel");
        if (configPanel != null)
        {
            Transform othrPanel = configPanel.transform.Find("Scroll View/Viewport/Content/OthrPanel");
            Transform title = othrPanel.Find("TitleImg");
            Transform battleEffectPanel = othrPanel.Find("BattleEffectPanel");
            Transform autoBattlePanel = othrPanel.Find("AutoBattlePanel");
            Transform pushPanel = othrPanel.Find("PushPanel");
            if (title != null && battleEffectPanel != null && autoBattlePanel != null && pushPanel != null)
            {
                LayoutElement othrPanelLayoutElement = othrPanel.GetComponent<LayoutElement>();
                if (othrPanelLayoutElement != null)
                {
                    othrPanelLayoutElement.minHeight = (othrPanelLayoutElement.minHeight - 110);
                    title.localPosition = new Vector3(title.localPosition.x, (title.localPosition.y - 55), title.localPosition.z);
                    battleEffectPanel.localPosition = new Vector3(battleEffectPanel.localPosition.x, (battleEffectPanel.localPosition.y - 55), battleEffectPanel.localPosition.z);
                    autoBattlePanel.localPosition = new Vector3(autoBattlePanel.localPosition.x, (autoBattlePanel.localPosition.y - 55), autoBattlePanel.localPosition.z);
                    pushPanel.gameObject.SetActive(false);
                    return;
                }
            }
        }

        // The two-button toggles share one rule: a value of 0 lights button 1 and dims button 0,
        // and any nonzero value does the reverse. Each index uses its own pair of on and off
        // sprites.
        if (push_notification == 0)
        {
            pushNotificationBtns[0].GetComponent<Image>().sprite = toggleBtnImageOff[0];
            pushNotificationBtns[1].GetComponent<Image>().sprite = toggleBtnImageOn[1];
        }
        else
        {
            pushNotificationBtns[0].GetComponent<Image>().sprite = toggleBtnImageOn[0];
            pushNotificationBtns[1].GetComponent<Image>().sprite = toggleBtnImageOff[1];
        }
    }

    /// <summary>
    /// Uses the same two-button rule for play_movie.
    /// </summary>
    void drawPlayMovieBtns()
    {
        if (play_movie == 0)
        {
            playMovieBtns[0].GetComponent<Image>().sprite = toggleBtnImageOff[0];
            playMovieBtns[1].GetComponent<Image>().sprite = toggleBtnImageOn[1];
        }
        else
        {
            playMovieBtns[0].GetComponent<Image>().sprite = toggleBtnImageOn[0];
            playMovieBtns[1].GetComponent<Image>().sprite = toggleBtnImageOff[1];
        }
    }

    /// <summary>
    /// Uses the same two-button rule for battle_effect.
    /// </summary>
    void drawBattleEffectBtns()
    {
        if (battle_effect == 0)
        {
            battleEffectBtns[0].GetComponent<Image>().sprite = toggleBtnImageOff[0];
            battleEffectBtns[1].GetComponent<Image>().sprite = toggleBtnImageOn[1];
        }
        else
        {
            battleEffectBtns[0].GetComponent<Image>().sprite = toggleBtnImageOn[0];
            battleEffectBtns[1].GetComponent<Image>().sprite = toggleBtnImageOff[1];
        }
    }
}
