/*
 * Sets up the quest scene when the component starts, binding every panel field by GameObject name
 * and allocating the per-area arrays. It then picks the first page from the string returned by
 * ClickDecision.getBackContents. Each known value opens a matching page, mostly through the
 * ChangeQuest on SelectPage, and some first restore the helper party member or reload tower data;
 * an unmatched value falls back to QuestPage. The lookups must come before any page call, since
 * the page methods call SetActive on these fields. After the page is chosen, Start plays the quest
 * BGM, checks the present box and keeps running until DataBaseFunction.checkPresentResult is no
 * longer -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public partial class ChangeQuest: MonoBehaviour
{
    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Reset on entry; QuestSelectPage and CheckEventQuestType set it again before leaving for
        // a story.
        GameManager.ret_story = 0;
        // The detail button is optional and is hidden only when it is found.
        GameObject questDetailBtn = GameObject.Find("QuestDetailBtn");
        if (questDetailBtn != null)
        {
            questDetailBtn.SetActive(false);
        }
        // All lookups happen while the panels are still active, since GameObject.Find skips
        // inactive objects; once a page hides a panel, looking it up again would return null.
        BG_Panel = GameObject.Find("BGPanel");
        Main_Panel = GameObject.Find("MainPanel");
        MainBody_Panel = GameObject.Find("MainBodyPanel");
        MainHeader_Panel = GameObject.Find("MainHeaderPanel3");
        MainFooter_Panel = GameObject.Find("MainFooterPanel");
        MenuFooter_Panel = GameObject.Find("MenuFooterPanel");
        Quest_Panel = GameObject.Find("QuestPanel");
        // Holds the panel's name as a string, not a GameObject.
        QuestTop_Panel = "QuestTopPanel";
        QuestSelect_Panel = GameObject.Find("QuestSelectPanel");
        QuestListScroll_Panel = GameObject.Find("QuestListScrollPanel");
        QuestArena_Panel = GameObject.Find("QuestArenaPanel");
        QuestGuild_Panel = GameObject.Find("QuestGuildPanel");
        Event_Panel = GameObject.Find("EventPanel");
        Event_Quest_Panel = GameObject.Find("EventQuestPanel");
        Confirmation_Panel = GameObject.Find("ConfirmationPanel");
        Profile_Panel = GameObject.Find("ProfilePanel");
        Skill_Panel = GameObject.Find("SkillPanel");
        Battle_Panel = GameObject.Find("BattlePanel");
        Information_Panel = GameObject.Find("InformationPanel");
        ClearDetail_Panel = GameObject.Find("ClearDetailPanel");
        MissionDetail_Panel = GameObject.Find("MissionDetailPanel");
        RewardDetail_Panel = GameObject.Find("RewardDetailPanel");
        DropDetail_Panel = GameObject.Find("DropDetailPanel");
        Dialog_Panel = GameObject.Find("DialogPanel");
        QuestAreaConfirmation_Panel = GameObject.Find("QuestAreaConfirmationPanel");
        QuestStageConfirmation_Panel = GameObject.Find("QuestStageConfirmationPanel");
        QuestSelectConfirmation_Panel = GameObject.Find("QuestSelectConfirmationPanel");
        EventStartDialog_Panel = GameObject.Find("EventStartDialog");
        EventShortagetDialog_Panel = GameObject.Find("EventShortagetDialog");
        // Names that end in a space and a number, such as "EventShortagetDialog 1" and
        // "ConfirmationPanel 2", must match the scene hierarchy exactly.
        EventShortagetDialog_Panel1 = GameObject.Find("EventShortagetDialog 1");
        HelperFriend_Panel = GameObject.Find("HelperFriendPanel");
        HelperFriendListImg_Panel = GameObject.Find("HelperFriendListImg");
        GuestListImg_Panel = GameObject.Find("GuestListImg");
        ErorrDialog_Panel = GameObject.Find("ErorrDialogPanel");
        PrisonerDialog_Panel = GameObject.Find("PrisonerDialog");
        DetailImg_Panel = GameObject.Find("DetailImg");
        ConfirmationDialog_Panel = GameObject.Find("ConfirmationDialog");
        RecaptureQuestImg_Panel = GameObject.Find("RecaptureQuestImg");
        RecaptureDiaImg_Panel = GameObject.Find("RecaptureDiaImg");
        Savior_DetailPanel = GameObject.Find("SaviorDetailPanel");
        EventQuestDetail_Panel = GameObject.Find("DetailPanel");
        TowerEvent_Panel = GameObject.Find("TowerEventPanel");
        TowerEventMain_Img = GameObject.Find("TowerEventMainImg");
        Confirmation_Panel2 = GameObject.Find("ConfirmationPanel 2");
        Information_Panel2 = GameObject.Find("InformationPanel 2");
        InformationDetail_Panel = GameObject.Find("InformationDetailPanel");
        TrendDetail_Panel = GameObject.Find("TrendDetailPanel");
        LimitDetail_Panel = GameObject.Find("LimitDetailPanel");
        RemunerationDetail_Panel = GameObject.Find("RemunerationDetailPanel");
        Item_Panel = GameObject.Find("ItemPanel");
        ItemList_Panel = GameObject.Find("ItemListPanel");
        ItemMain_Panel = GameObject.Find("ItemMainPanel");
        GovernanceDetail_Panel = GameObject.Find("GovernanceDetailPanel");
        GovernanceSaviorList_Panel = GameObject.Find("GovernanceSaviorList");
        GovernanceDialog_Panel = GameObject.Find("GovernanceDialog");
        GovernanceNgDialog_Panel = GameObject.Find("GovernanceNgDialog");
        FirstGovernanceDialog_Panel = GameObject.Find("FirstGovernanceDialog");
        Prisoner_panel = GameObject.Find("PrisonerPanel");

        // Each per-area array gets AREA_IMAGE_VOL slots; only QuestStage_Panel is filled in here.
        Area_Img = new GameObject[AREA_IMAGE_VOL];
        Planet_Img = new GameObject[AREA_IMAGE_VOL];
        QuestAreaExplanation_Img = new GameObject[AREA_IMAGE_VOL];
        QuestArea_Txt = new GameObject[AREA_IMAGE_VOL];
        QuestArea_Txt_text = new Text[AREA_IMAGE_VOL];
        AreaTitle_Txt = new GameObject[AREA_IMAGE_VOL];
        AreaTitle_Txt_text = new Text[AREA_IMAGE_VOL];
        Clear_Img = new GameObject[AREA_IMAGE_VOL];
        New_Img = new GameObject[AREA_IMAGE_VOL];
        QuestStage_Panel = new string[AREA_IMAGE_VOL];

        AreaConfirmation_Text = GameObject.Find("AreaConfirmationText");
        AreaConfirmation_Text_text = AreaConfirmation_Text.GetComponent<Text>();

        // Builds names with a two-digit area number: index 0 gives "QuestStagePanelArea01" and
        // index 9 gives "QuestStagePanelArea10".
        for (int i_n = 0; i_n < AREA_IMAGE_VOL; i_n++)
        {
            QuestStage_Panel[i_n] = "QuestStagePanelArea" + (i_n + 1).ToString().PadLeft(2, '0');
        }

        resultBackContents = ClickDecision.getBackContents();
        // prisoner_id is kept only on a return from the quest explanation or battle settings
        // button; every other entry resets it to 0.
        if (!resultBackContents.Equals("QuestSelectExplanation_Btn") && !resultBackContents.Equals("BattleSetting_Btn"))
        {
            GameManager.prisoner_id = 0;
        }
        //storyに戻る処理追加
        Debug.Log(resultBackContents);
        if (resultBackContents == "ChangeStory_Btn")
        {
            // Most cases use the ChangeQuest on SelectPage and only log a warning when there is
            // none, leaving the page unchanged.
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.QuestPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        //リザルトから戻る処理追加
        else if (resultBackContents == "ChangeRizarudo_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                // Coming back from a result reopens the quest list of the current stage.
                SelectPage.QuestSelectPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "MenuQuest_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.QuestPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        //Story選択処理
        else if (resultBackContents == "QuestSelStage")
        {
            // The story-selection cases call this instance's page methods directly.
            QuestStagePage();
        }
        else if (resultBackContents == "QuestSelQuest")
        {
            // A stored event reopens the event quest list; otherwise the stage quest list opens.
            if (GameManager.eventData == null)
            {
                QuestSelectPage();
            } else
            {
                EventQuestPage(GameManager.eventData);
            }
        }
        else if (resultBackContents == "QuestSelParty")
        {
            BattlePartySelectPage();
        }
        else if (resultBackContents == "TowerQuestSelParty")
        {
            // Both tower cases rely on state left in GameManager; this one passes quest_data to
            // the tower quest page.
            TowerEventSelectPage(GameManager.quest_data);
        }
        else if (resultBackContents == "TowerStageSelParty")
        {
            TowerEventPage();
        }
        // ステージ一覧戻るボタン
        else if (resultBackContents == "Epic_Btn")
        {
            // eventData is cleared, then stage_id 0 opens the stage list and any other value opens
            // that stage's quest list.
            GameManager.eventData = null;
            if (GameManager.stage_id == 0)
            {
                QuestStagePage();
            }
            else
            {
                QuestSelectPage();
            }
            // Set after the page call, so it affects the next QuestSelectPage call rather than
            // this one.
            GameManager.FadeMode = "No";
        }
        //Partyボタン
        else if (resultBackContents == "Party1")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.PartyMemberPage1();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        // エリア名説明ボタン
        else if (resultBackContents == "QuestAreaExplanation_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.QuestAreaConfirmationPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        // ステージ名説明ボタン
        else if (resultBackContents == "QuestStageExplanation_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.QuestStageConfirmationPage();
                // StageValueSet is reset only after the stage confirmation page has been shown.
                GameManager.StageValueSet = 0;
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        // クエスト名説明ボタン
        else if (resultBackContents == "QuestSelectExplanation_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.QuestSelectConfirmationPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        
        else if (resultBackContents == "Null")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.QuestPage();
                GameManager.FadeMode = "No";
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "NewGovernance")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                // Page遷移時にChangeQuestのインスタンスを消すため、ここで呼ぶ
                GameManager.SetBack(this.QuestPage);
                // GovernancePage receives only area_id; area 1 also opens the first governance
                // dialog on top of it.
                Hashtable baseData = new Hashtable();
                baseData["area_id"] = GameManager.area_id;
                SelectPage.GovernancePage(baseData);

                if(GameManager.area_id == 1)
                {
                    SelectPage.FirstGovernanceDialog();
                }

                GameManager.FadeMode = "No";
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "Result"){
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
              // A "Result" return opens the governance detail page.
              SelectPage.GovernanceDetailPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }

        }
        else if (resultBackContents == "ReturnQuest_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                //助っ人処理追加
                if (GameManager.helperSavior != null)
                {
                    // The saved helper is put back on the party panel, and isReturnQuest is set
                    // only when a helper was restored.
                    SaviorPartyScrollPanel saviorPartyScroll = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
                    saviorPartyScroll.HelperSaviorData = GameManager.helperSavior;
                    isReturnQuest = true;
                }
                // The main body and dialog panels are turned off before BattlePartySelectPage
                // runs.
                MainBody_Panel.SetActive(false);
                Dialog_Panel.SetActive(false);
                SelectPage.BattlePartySelectPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "BattleSetting_Btn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                //助っ人
                if (GameManager.helperSavior != null && GameManager.helperSavior.ContainsKey("nickname"))
                {
                    // A helper is restored only if it has a nickname; tower quests close
                    // Confirmation_Panel, other quests close Confirmation_Panel2.
                    if (GameManager.isTowerQuest)
                    {
                        Confirmation_Panel.SetActive(false);
                    }
                    else
                    {
                        Confirmation_Panel2.SetActive(false);
                    }
                    
                    SaviorPartyScrollPanel saviorPartyScroll = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
                    saviorPartyScroll.HelperSaviorData = GameManager.helperSavior;
                }

                // These flags are set whether or not a helper was restored.
                isReturnParty = true;
                isReturnQuest = false;
                // Tower quests return to the tower quest page; other quests return to the party
                // page.
                if (GameManager.isTowerQuest)
                {
                    SelectPage.TowerEventSelectPage(GameManager.quest_data);
                }
                else
                {
                    MainBody_Panel.SetActive(false);
                    Dialog_Panel.SetActive(false);
                    SelectPage.BattlePartySelectPage();
                }
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "PrisonerBtn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.PrisonerPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "EventBtn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.EventPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "EventQuest")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                SelectPage.EventQuestPage(GameManager.eventData);
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }

        else if (resultBackContents == "TrainingBtn")
        {
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            if (SelectPage != null)
            {
                // Training waits for ReloadApi to finish the tower quest request, then builds the
                // first-reward popup on the View object before opening the tower page.
                List<string> api_cue = new List<string>();
                api_cue.Add("get_tower_quest");
                yield return StartCoroutine(GameManager.ReloadApi(api_cue, null));

                GameObject.Find("View").GetComponent<TowerEventPanel>().FirstRewardPopCreate(this.gameObject);
                SelectPage.TowerEventPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else
        {
            // Any unmatched value opens QuestPage and sets FadeMode to "No".
            ChangeQuest SelectPage = this.SelectPage.GetComponent<ChangeQuest>();
            SelectPage.QuestPage();
            GameManager.FadeMode = "No";
        }


        // Cleared only once the first page has been chosen.
        isStagePageShown = false;
        GameManager.playBgm("bgm02");//bgm02はクエスト用
        // Waits one frame after the page setup, then runs the present box check.
        yield return null;
        yield return StartCoroutine(DataBaseFunction.CheckPresentBox(this, false));
        // Start keeps running frame by frame while the check result stays at -1.
        while (DataBaseFunction.checkPresentResult == -1)
        {
            yield return null;
        }
    }
}
