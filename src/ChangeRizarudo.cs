/*
 * Drives the quest result screen once a quest ends, using GameManager.finish_quest and the current
 * quest and stage ids. Start looks up every panel, button and dialog by name, hides most of them,
 * and plays a voice line for a randomly chosen rescued savior. It then starts ExecResult, which
 * syncs savior data, frees a carried-out prisoner, and reloads the changed data sets. Once the
 * reload is done it shows page 1 and fills the level panel. The public page methods are UI
 * handlers that toggle a shared set of dialog objects under Dialog_Panel. Retry, EN recovery and
 * NextQuest branch on GameManager.eventData, which Start sets for event-type quests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects ResultUnitPanel and EnRecover components on the same GameObject, since Page2Open and
/// DiaNumCheck fetch them with GetComponent and use the result without a null check.
/// </summary>
public class ChangeRizarudo: OHBehaviour
{
    /// <summary>
    /// Set in Start by GameObject.Find. Each lookup must run while its object is still active,
    /// because Find does not return inactive objects.
    /// </summary>
    private GameObject BG_Panel;
    private GameObject Main_Panel;
    private GameObject MainBody_Panel;
    private GameObject MainHeader_Panel;
    private GameObject MainFooter_Panel;
    private GameObject MenuFooter_Panel;

    private GameObject Rizarudo_Panel;

    private GameObject Page1;
    private GameObject Page2;

    private GameObject Return_Btn;
    private GameObject QuestSelect_Btn;
    private GameObject Clear_Btn;
    private GameObject AreaSelect_Btn;
    private GameObject POW_Btn;

    private GameObject Dialog_Panel;
    private GameObject RankUp_Dialog;
    private GameObject FriendApplication_Dialog;
    private GameObject MyErorrDialog_Panel;
    private GameObject FirstClear_Dialog;
    private GameObject MissionClear_Dialog;
    private GameObject Retry_Dialog;
    private GameObject EnRecover_Dialog;
    private GameObject EnRecoverEnd_Dialog;
    private GameObject SellDia_Dialog;
    private GameObject FirstClearItem_Txt;
    private GameObject NumberTxt_Txt;
    private GameObject MissionClearItem_Txt;
    private Text FirstClearItem_Txt_text;
    private Text NumberTxt_Txt_text;
    private Text MissionClearItem_Txt_text;
    private GameObject Clear_Data_Panel;
    private GameObject ExpGauge;
    private float expGaugeValue;
    private float ExpGaugeWidthOrg;
    private float expGaugeStep;
    private float expGaugeStepTime;
    private float expGaugeEndTime;

    /// <summary>
    /// Assigned in the inspector rather than looked up. ExecResult waits on its UserLevelSetToPanel
    /// as the final step.
    /// </summary>
    [SerializeField]
    private ResultMainPanel panel1;
    
    private void Start()
    {
        BG_Panel = GameObject.Find("BGPanel");
        Main_Panel = GameObject.Find("MainPanel");
        MainBody_Panel = GameObject.Find("MainBodyPanel");

        Rizarudo_Panel = GameObject.Find("RizarudoPanel");
        
        Page1 = GameObject.Find("Page1");
        Page2 = GameObject.Find("Page2");

        Return_Btn = GameObject.Find("ReturnBtn");
        QuestSelect_Btn = GameObject.Find("QuestSelectBtn");
        Clear_Btn = GameObject.Find("ClearBtn");
        AreaSelect_Btn = GameObject.Find("AreaSelectBtn");
        POW_Btn = GameObject.Find("POWBtn");

        Dialog_Panel = GameObject.Find("DialogPanel");
        RankUp_Dialog = GameObject.Find("RankUpDialog");
        FriendApplication_Dialog = GameObject.Find("FriendApplicationDialog");
        MyErorrDialog_Panel = GameObject.Find("ErorrDialogPanel");
        FirstClear_Dialog = GameObject.Find("FirstClearDialog");
        MissionClear_Dialog = GameObject.Find("MissionClearDialog");
        Retry_Dialog = GameObject.Find("RetryDialog");
        EnRecover_Dialog = GameObject.Find("EnRecoverDialog");
        EnRecoverEnd_Dialog = GameObject.Find("EnRecoverEndDialog");
        SellDia_Dialog = GameObject.Find("SellDiaDialog");

        Clear_Data_Panel = GameObject.Find("ClearDataPanel");

        // Hiding happens only after every Find above, because an object that is already inactive
        // could not be found. The main panels stay hidden until ExecResult finishes the reload.
        BG_Panel.SetActive(false);
        Main_Panel.SetActive(false);
        MainBody_Panel.SetActive(false);

        Rizarudo_Panel.SetActive(false);

        Page1.SetActive(false);
        Page2.SetActive(false);

        Return_Btn.SetActive(false);
        QuestSelect_Btn.SetActive(false);
        Clear_Btn.SetActive(false);
        AreaSelect_Btn.SetActive(false);
        POW_Btn.SetActive(false);

        Dialog_Panel.SetActive(false);
        FirstClear_Dialog.SetActive(false);
        MissionClear_Dialog.SetActive(false);
        // Must come after EnRecover_Dialog is resolved, because it searches that dialog's children
        // for the text object.
        changeResultDialog();

        Debug.Log("<color=red>" + Json.Encode(GameManager.finish_quest) + "</color>");

        // Holds savior_id minus one for each rescued savior whose prisoner flag is 0. For example,
        // savior_id 3 is stored as 2 and passed to playVoice as the voice owner.
        List<int> savers = new List<int>();

        // When finish_quest has no savior_data, the list stays empty and no voice plays. Rows with
        // a null savior_structure are skipped below.
        if (GameManager.finish_quest.ContainsKey("savior_data"))
        foreach(Hashtable row in ((Hashtable)GameManager.finish_quest["savior_data"]).Values){
            Hashtable saveiorData = (Hashtable)row["savior_structure"];

            if(saveiorData != null && (int)saveiorData["prisoner"] == 0){
                savers.Add((int)saveiorData["savior_id"]-1);

            }
        }

        if (savers.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so with 3 savers the
            // index is 0, 1 or 2.
            int saver = savers[UnityEngine.Random.Range (0, savers.Count)];
            GameManager.playVoice(saver,17,0);
        }

        // Start does not wait for this coroutine. The BGM and event lookup below run as soon as
        // the coroutine reaches its first yield.
        StartCoroutine(ExecResult());

        GameManager.playBgm("bgm02");
        // Cleared so that an event from an earlier quest does not carry over. It is set again
        // below only for categories 5 and 3, and RetryPage and NextQuest branch on whether it is
        // null.
        GameManager.eventData = null;
        {
            Hashtable wQuestData = GameManager.GetSqlOne("quest_mst","quest_id = " + GameManager.quest_id);
            // For categories 5 and 3, the clear-data panel is hidden and the first schedule row
            // with the same schedule_group_id becomes eventData. The quest's category is copied
            // into that row. If no row matches, eventData stays null.
            if( (int)wQuestData["quest_category"] == 5 || 
                (int)wQuestData["quest_category"] == 3
            ) {
                Clear_Data_Panel.SetActive(false);

                List<Hashtable> eventList = GameManager.GetSql("schedule_mst");
                foreach(Hashtable chkEvent in eventList) {
                    if( (int)chkEvent["schedule_group_id"] == (int)wQuestData["schedule_group_id"] ) {
                        chkEvent["quest_category"] = (int)wQuestData["quest_category"];
                        GameManager.eventData = chkEvent;
                        break;
                    }
                }
            } else {
               Clear_Data_Panel.SetActive(true);
            }
            // This overrides the hide above: a category 3 quest with quest_type 1 still shows the
            // clear-data panel.
            if( (int)wQuestData["quest_category"] == 3 && (int)wQuestData["quest_type"] == 1 ) {
                Clear_Data_Panel.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Reads the diamond cost from define_mst row 4 and writes it into the EN recovery prompt,
    /// which asks whether to use that many diamonds to fully recover EN.
    /// </summary>
    private void changeResultDialog(){
        Hashtable hash = GameManager.GetSqlOne("define_mst","id = 4");
        int howMuchDia = (int)hash["value"];
        GameObject Retry_Txt = GameObjectExtensions.FindDeep(EnRecover_Dialog, "RetryTxt");
        Retry_Txt.GetComponent<Text>().text = "ENが足りませんダイヤを" + howMuchDia  +"個使用してENを全回復しますか？";
    }

    private IEnumerator ExecResult()
    {
        Hashtable hts = GameManager.GetSqlOne("quest_mst","quest_id = " + GameManager.quest_id);
        // Each flag is false when its row is missing. The stage counts as cleared at status 2, but
        // the quest counts as cleared at status 1.
        bool isScenarioQuest = ( hts != null && (int)hts["quest_type"] == 2 );
        bool isGuerrillaQuest = ( hts != null && (int)hts["quest_category"] == 5 );

        Hashtable hstg = GameManager.GetSqlOne("get_stage","stage_id = " + GameManager.stage_id);
        bool isClearStage = ( hstg != null && (int)hstg["status"] == 2 );

        Hashtable hqst = GameManager.GetSqlOne("get_quest","quest_id = " + GameManager.quest_id);
        bool isClearQuest = ( hqst != null && (int)hqst["status"] == 1 );



        // Collects the names of the data sets that ReloadApi fetches after the quest.
        List<string> ls = new List<string>();

        //救出者情報取得
        if (GameManager.finish_quest.ContainsKey("savior_data"))
        {
            foreach (Hashtable row in ((Hashtable)GameManager.finish_quest["savior_data"]).Values)
            {
                string user_savior_id = row["user_savior_id"].ToString();
                Debug.Log("Update user_savior_id = " + user_savior_id);
                Hashtable savertable = (Hashtable)row["savior_structure"];
                // Each savior structure update is awaited in turn, so they never overlap, and the
                // reload below starts only after all of them are done.
                yield return StartCoroutine(GameManager.UpdateSingleSaviorStruct(this,savertable));
                
            }
        }

        //連れ出した捕虜の救出処理をする
        if (GameManager.prisoner_id != 0)
        {
            // The rescue runs only when the carried-out savior still exists with ref = 0 and is
            // still flagged as a prisoner. Otherwise nothing happens.
            Hashtable getSavior = GameManager.GetSqlOne("get_savior", "ref = 0 and user_savior_id = " + GameManager.prisoner_id);
            if (getSavior != null && (int)getSavior["prisoner"] == 1)
            {
                Hashtable saviorData = new Hashtable();
                saviorData["user_savior_id"] = GameManager.prisoner_id;
                yield return StartCoroutine(SaviorFunction.ExecCheckPrisoner(this, saviorData,false));
            }
        }

        
        //getするあいてむ
        ls.Add("get_item");
        
        //get
        if (GameManager.finish_quest.ContainsKey("unlock_data")) {
            // Each unlock key maps to one reload name. Without unlock_data, only a scenario quest
            // (quest_type 2) still reloads get_quest.
            Hashtable data = (Hashtable)GameManager.finish_quest["unlock_data"];
            if (data.ContainsKey("area_data")) { ls.Add("get_area"); }
            if (data.ContainsKey("stage_data")) { ls.Add("get_stage"); }
            if (data.ContainsKey("quest_data")) { ls.Add("get_quest"); }
        } else {
            if (isScenarioQuest) { ls.Add("get_quest"); }
        }
        
        //ゲリラ
        if (isGuerrillaQuest) { ls.Add("get_quest"); }

        //get
        if (!isClearStage) { ls.Add("get_stage"); }
        // A stage or quest that was not cleared before may have just changed status, so its data
        // is reloaded as well.
        if (!isClearQuest) { ls.Add("get_quest"); }

        
        // Removes duplicates and keeps first-seen order. For example, get_item, get_quest,
        // get_stage, get_quest becomes get_item, get_quest, get_stage.
        List<string> lsTmp = new List<string>();

        //重複排除
        foreach (string s in ls)
        {
            if (!lsTmp.Contains(s))
            {
                lsTmp.Add(s);
            }
        }

        ls.Clear();
        ls = lsTmp;


        //手に入れた所持金を増やす
        GameManager.gold = GameManager.gold + Convert.ToInt32(GameManager.finish_quest["get_gold"]);

        // The screen becomes visible only after the reload, so page 1 shows the refreshed data.
        yield return StartCoroutine(GameManager.ReloadApi(ls));
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        Rizarudo_Panel.SetActive(true);
        Page1.SetActive(true);
        Page2.SetActive(false);
        Return_Btn.SetActive(false);
        QuestSelect_Btn.SetActive(false);
        Clear_Btn.SetActive(false);
        AreaSelect_Btn.SetActive(false);
        POW_Btn.SetActive(false);
        Dialog_Panel.SetActive(false);

        yield return StartCoroutine(panel1.UserLevelSetToPanel());
    }

    /// <summary>
    /// Switches from page 1 to page 2, shows the Return and Clear buttons, and sets up the unit
    /// panel with null arguments in CENTER layout before fading in from black with an empty
    /// callback.
    /// </summary>
    public void Page2Open()
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        Rizarudo_Panel.SetActive(true);
        Page1.SetActive(false);
        Page2.SetActive(true);
        Return_Btn.SetActive(true);
        QuestSelect_Btn.SetActive(false);
        Clear_Btn.SetActive(true);
        AreaSelect_Btn.SetActive(false);
        POW_Btn.SetActive(false);
        Dialog_Panel.SetActive(false);


        ScreenFadeManager fade = ScreenFadeManager.Instance;

        GetComponent<ResultUnitPanel>().Init(null, null, null,LIST_TYPE.CENTER);

        fade.FadeIn(1, Color.black, () =>
        {

        });
    }
    
    /// <summary>
    /// Each XPage method shows Dialog_Panel with one child dialog, and each XEndPage hides the
    /// container and its children. FirstClear_Dialog and MissionClear_Dialog are changed only by
    /// their own page pairs and Start, so the other methods leave them as they are.
    /// </summary>
    public void RankUpPage()
    {
        Dialog_Panel.SetActive(true);
        RankUp_Dialog.SetActive(true);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);

    }

    public void RankUpEndPage()
    {
        Dialog_Panel.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void FriendApplicationPage()
    {
        Dialog_Panel.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(true);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);

    }

    public void FriendApplicationEndPage()
    {
        Dialog_Panel.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void ErorrDialogPage()
    {
        Dialog_Panel.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(true);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void ErorrDialogEndPage()
    {
        Dialog_Panel.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void FirstClearDialogPage()
    {
        Dialog_Panel.SetActive(true);
        FirstClear_Dialog.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void FirstClearDialogEndPage()
    {
        Dialog_Panel.SetActive(false);
        FirstClear_Dialog.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void MissionClearDialogPage()
    {
        Dialog_Panel.SetActive(true);
        MissionClear_Dialog.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void MissionClearDialogEndPage()
    {
        Dialog_Panel.SetActive(false);
        MissionClear_Dialog.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    /// <summary>
    /// Retry is allowed by default, and an event quest must also pass EventQuestCheck. Then EN
    /// decides the path: with dec_act 10 and now_act 8, the EN recovery dialog opens instead of the
    /// retry dialog.
    /// </summary>
    public void RetryPage()
    {
        bool retrycheck = true;
        if( GameManager.eventData != null ) {
            retrycheck = QuestFunction.EventQuestCheck(GameManager.eventData);
        }
        if( retrycheck == true ) {
            if ((int)GameManager.quest_data["dec_act"] <= GameManager.now_act)
            {
                Dialog_Panel.SetActive(true);
                RankUp_Dialog.SetActive(false);
                FriendApplication_Dialog.SetActive(false);
                MyErorrDialog_Panel.SetActive(false);
                Retry_Dialog.SetActive(true);
                EnRecover_Dialog.SetActive(false);
                EnRecoverEnd_Dialog.SetActive(false);
                SellDia_Dialog.SetActive(false);
            }
            else
            {
                EnRecoverPage();
            }
        } else {
            ErrorDialog2 obj = GameManager.ErrorDialog(this.transform);
            // Tells the player the event has ended and they are returning to event quest
            // selection. Confirming sets BackContents to EventBtn and loads the Quest scene.
            StartCoroutine(obj.Show("このイベントは終了しています\nイベントクエスト選択へ戻ります","確認", null, null,(int num) =>
            {
                GameManager.BackContents = "EventBtn";

                LoadingLevel.Execution("Quest");
            }));
        }
    }

    public void RetryEndPage()
    {
        Dialog_Panel.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    public void EnRecoverPage()
    {
        Dialog_Panel.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(true);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }

    /// <summary>
    /// Unlike the other End methods, this one keeps Dialog_Panel open and switches to the
    /// recovery-complete dialog.
    /// </summary>
    public void EnRecoverEndPage()
    {
        Dialog_Panel.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(true);
        SellDia_Dialog.SetActive(false);
    }

    /// <summary>
    /// Handles three cases. If EN already covers dec_act, a message says full recovery is not
    /// needed and the dialogs close. With zero diamonds, the diamond-sale dialog opens. Any other
    /// diamond count goes to EnRecover.TapExecEnRecover.
    /// </summary>
    public void DiaNumCheck()
    {
        if ((int)GameManager.quest_data["dec_act"] <= GameManager.now_act)
        {
            ErrorDialog2 obj = GameManager.ErrorDialog(this.transform);
            StartCoroutine(obj.Show("ENが足りています。全回復は不要です。","確認", null, null,(int num) =>
            {
                DialogEndPage();
            }));
        }
        else if (GameManager.diamond == 0)
        {
            SellDiaPage();
        }
        else
        {
            GetComponent<EnRecover>().TapExecEnRecover();
        }
    }

    public void SellDiaPage()
    {
        Dialog_Panel.SetActive(true);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(true);
    }

    /// <summary>
    /// Serves as a general close, used by the callback in DiaNumCheck.
    /// </summary>
    public void DialogEndPage()
    {
        Dialog_Panel.SetActive(false);
        RankUp_Dialog.SetActive(false);
        FriendApplication_Dialog.SetActive(false);
        MyErorrDialog_Panel.SetActive(false);
        Retry_Dialog.SetActive(false);
        EnRecover_Dialog.SetActive(false);
        EnRecoverEnd_Dialog.SetActive(false);
        SellDia_Dialog.SetActive(false);
    }
    
    /// <summary>
    /// Without an event, it looks for the quest with the next idx in the same stage. For example,
    /// idx 3 looks for idx 4 with the current stage_id. If that quest exists, quest selection
    /// opens; if not, stage selection opens. Event quests return to EventQuest. Every path loads
    /// the Quest scene.
    /// </summary>
    public void NextQuest()
    {
        if( GameManager.eventData == null ) {

            Hashtable sqlData = GameManager.GetSqlOne("quest_mst", "quest_id = "+GameManager.quest_id);
            int tmpIdx = (int)sqlData["idx"] + 1;
            Hashtable sqlData2 = GameManager.GetSqlOne("quest_mst", "idx = "+ tmpIdx +" and stage_id="+GameManager.stage_id);
            if( sqlData2 == null || sqlData2.Count < 1 ) {
                GameManager.BackContents = "QuestSelStage";
            } else {
                GameManager.BackContents = "QuestSelQuest";
            }
        } else {
            GameManager.BackContents = "EventQuest";
        }
        LoadingLevel.Execution("Quest");
    }

}
