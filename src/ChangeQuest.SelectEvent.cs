/*
 * Switches the quest screen between its pages by turning panel GameObjects on and off. It reads
 * and writes navigation state held in static fields on GameManager, such as stage, scenario, event
 * data, fade mode and the back action. QuestSelectPage first resolves the stage row and may load
 * BattleStory instead when the stage's prerequisite scenario has no status record. Event taps go
 * through EventQuestPageOnClick, which plays a sound and waits one frame before EventQuestPage;
 * quest taps on that page go to CheckEventQuestType. Both quest-start handlers read the chosen
 * party and optional helper from the party panel, then run QuestStart with a different request
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;


public partial class ChangeQuest : MonoBehaviour
{
	/// <summary>
	/// クエスト選択ページ
	/// </summary>
	public void QuestSelectPage ()
	{
		// Reset at the very top so it is cleared even when the method leaves early, through the
		// system error or the story redirect.
		GameManager.SelectHelp = 0;


		// ステージの読み込み
		List<Hashtable> stageData = GameManager.GetSql ("stage_mst","idx=" + GameManager.stage_num + " and area_id=" + GameManager.area_id);
		// No row means the index and area pair has no stage, so GameManager.SystemError is called
		// and no panel is touched.
		if (stageData.Count < 1) {
			GameManager.SystemError();
			return;
		}
		// The cast assumes the column holds a boxed int; any other boxed type throws
		// InvalidCastException here.
		GameManager.stage_id = (int)stageData[0]["stage_id"];


		//☆表示用のクエストIDのシナリオがまだ呼ばれていないか
		// シナリオがまだ通っていなかったらストーリーバトルを呼ぶ
		if((int)stageData[0]["before_scenario_id"] > 0) {

			// A positive before_scenario_id names a scenario that must be seen before this stage's
			// quests; zero or a negative value skips the check.
			int nextScenarioId = (int)stageData[0]["before_scenario_id"];
			Hashtable nextScenarioData = GameManager.GetSqlOne("get_scenario","scenario_id = "+nextScenarioId);

			// A missing row, or a row without a status key, is treated as the scenario not yet
			// played.
			if(nextScenarioData == null || !nextScenarioData.ContainsKey("status")) {

				// The scenario queue is replaced with just this one id, and ret_story and
				// BackContents are set before BattleStory loads; "QuestSelQuest" is also one of
				// the values Start handles to reopen the quest list.
				GameManager.scenario = new List<int>();
				GameManager.scenario.Add(nextScenarioId);
				GameManager.ret_story = 1;
				GameManager.BackContents = "QuestSelQuest";
				LoadingLevel.Execution("BattleStory");

				// Returns so none of the quest panels below are set up when the story is shown
				// instead.
				return;
			}
		}





		// The connecting indicator turned on here is turned off again in both branches below.
		GameManager.ShowConnecting (true, true);
      
		// FadeMode "No" shows the page without a fade; both branches end by setting it to "Yes",
		// so only the first call after a "No" skips the fade.
		if (GameManager.FadeMode == "No") {

			// Back from the quest list leads to BackQuestStagePage; it is registered before
			// QuestCheck and the panel switch.
			GameManager.SetBack (() => {BackQuestStagePage ();}, null, 0);
			QuestCheck ();

			// Quest list and scroll panels are on, while the quest confirmation, arena and guild
			// panels are off; the background and the main frame with header and footers stay
			// visible.
			Quest_Panel.SetActive (true);
			LoadPrefab(null);
			QuestSelect_Panel.SetActive (true);
			QuestListScroll_Panel.SetActive (true);
			QuestSelectConfirmation_Panel.SetActive (false);
			QuestArena_Panel.SetActive (false);
			QuestGuild_Panel.SetActive (false);
			BG_Panel.SetActive (true);

			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (true);
			MainFooter_Panel.SetActive (true);
			MenuFooter_Panel.SetActive (true);

			// Every other top-level page is switched off so only the quest selection remains.
			Event_Panel.SetActive (false);
			Event_Quest_Panel.SetActive (false);
			Confirmation_Panel.SetActive (false);
			Savior_DetailPanel.SetActive (false);
			TowerEvent_Panel.SetActive (false);
			Confirmation_Panel2.SetActive (false);
			Dialog_Panel.SetActive (false);
			Item_Panel.SetActive (false);
			GovernanceDetail_Panel.SetActive (false);
			GovernanceSaviorList_Panel.SetActive (false);
			Prisoner_panel.SetActive (false);


			// Set directly here because this branch has no fade callback.
			GameManager.FadeMode = "Yes";
			GameManager.ShowConnecting (false, true);

		} else {

			// Same panel layout as the no-fade branch; only the ending differs.
			GameManager.SetBack (() => {BackQuestStagePage ();} , null, 0);
			QuestCheck ();

			Quest_Panel.SetActive (true);
			LoadPrefab(null);
			QuestSelect_Panel.SetActive (true);
			QuestListScroll_Panel.SetActive (true);
			QuestSelectConfirmation_Panel.SetActive (false);
			QuestArena_Panel.SetActive (false);
			QuestGuild_Panel.SetActive (false);
			BG_Panel.SetActive (true);

			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (true);
			MainFooter_Panel.SetActive (true);
			MenuFooter_Panel.SetActive (true);

			Event_Panel.SetActive (false);
			Event_Quest_Panel.SetActive (false);
			Confirmation_Panel.SetActive (false);
			Savior_DetailPanel.SetActive (false);
			TowerEvent_Panel.SetActive (false);
			Confirmation_Panel2.SetActive (false);
			Dialog_Panel.SetActive (false);
			Item_Panel.SetActive (false);
			GovernanceDetail_Panel.SetActive (false);
			GovernanceSaviorList_Panel.SetActive (false);
			Prisoner_panel.SetActive (false);

			// The indicator is hidden before the fade starts, and FadeMode becomes "Yes" only when
			// the FadeIn callback runs, not at once.
			ScreenFadeManager ins = ScreenFadeManager.Instance;
			GameManager.ShowConnecting (false, true);
			ins.FadeIn (0.2f, Color.black, () => {
				GameManager.FadeMode = "Yes";
			});
		}
	}


	/// <summary>
	/// クエストスタートダイアログページ
	/// </summary>
	public void QuestStartDialogPage ()
	{
		// Keeps the quest selection frame but hides the list scroll, header and main footer,
		// leaving only the menu footer; no back action or fade is set.
		Quest_Panel.SetActive (true);
		LoadPrefab(null);
		QuestSelect_Panel.SetActive (true);
		QuestListScroll_Panel.SetActive (false);
		QuestArena_Panel.SetActive (false);
		QuestGuild_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (false);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);

		Event_Panel.SetActive (false);
		Event_Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);
	}

	/// <summary>
	/// クエスト不足ダイアログページ
	/// </summary>
	public void QuestShortagetDialogPage ()
	{
		// Sets the same panels as QuestStartDialogPage.
		Quest_Panel.SetActive (true);
		LoadPrefab(null);
		QuestSelect_Panel.SetActive (true);
		QuestListScroll_Panel.SetActive (false);
		QuestArena_Panel.SetActive (false);
		QuestGuild_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (false);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);

		Event_Panel.SetActive (false);
		Event_Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);
	}

	public void QuestShortagetDialogPage1 ()
	{
		// Sets the same panels as QuestShortagetDialogPage.
		Quest_Panel.SetActive (true);
		LoadPrefab(null);
		QuestSelect_Panel.SetActive (true);
		QuestListScroll_Panel.SetActive (false);
		QuestArena_Panel.SetActive (false);
		QuestGuild_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (false);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);

		Event_Panel.SetActive (false);
		Event_Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);
	}




	/// <summary>
	/// イベント選択ページ
	/// </summary>
	public void EventPage ()
	{
		// With eventData cleared, OnTapQuestStartCo skips the event check, and the "QuestSelQuest"
		// case in Start opens the stage quest list until an event is stored again.
		GameManager.eventData = null;
		GameManager.SetBack (() => {
			BackQuestPage ();
		});

		Event_Panel.SetActive (true);
		Event_Quest_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);

		Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);

		ScreenFadeManager ins = ScreenFadeManager.Instance;
		// Runs after the panel switch because GameObject.Find only returns active objects; each
		// tapped event's Hashtable is passed to EventQuestPageOnClick.
		GameObject.Find ("EventContent").GetComponent<EventListScrollSelect>().Init ((eventData) => {
			EventQuestPageOnClick(eventData);
		});

		// The callback is empty, so unlike EventQuestPage this fade leaves FadeMode unchanged.
		ins.FadeIn (1, Color.black, () => {
		});
	}

    /// <summary>
    /// Plays the tap sound first; yield return null then defers building the event quest page to
    /// the next frame.
    /// </summary>
    IEnumerator EventQuestPageCo (Hashtable eventData) {
        
        GameManager.playSe ("se00", "1");
        yield return null;

        EventQuestPage (eventData);
    }


    /// <summary>
    /// Wraps the coroutine so the event list can call a plain callback with the event Hashtable.
    /// </summary>
    public void EventQuestPageOnClick (Hashtable eventData)
    {
        StartCoroutine(EventQuestPageCo(eventData));
    }

	/// <summary>
	/// イベントクエスト選択ページ
	/// </summary>
	public void EventQuestPage (Hashtable eventData)
	{
        // Cleared on each fresh visit; Start sets it to true only when a helper is restored on a
        // "ReturnQuest_Btn" return.
        isReturnQuest = false;
		// Back from here goes to the event list instead of the stage list.
		GameManager.SetBack (() => {
			EventPage ();
		});

		// Quest_Panel is off while its selection and list panels are on; Event_Quest_Panel is the
		// page made visible.
		Quest_Panel.SetActive (false);
		QuestSelect_Panel.SetActive (true);
		QuestListScroll_Panel.SetActive (true);
		QuestSelectConfirmation_Panel.SetActive (false);
		QuestArena_Panel.SetActive (false);
		QuestGuild_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);

		Event_Panel.SetActive (false);
		Event_Quest_Panel.SetActive (true);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);

		ScreenFadeManager ins = ScreenFadeManager.Instance;
		// Looked up after Event_Quest_Panel is activated; each tapped quest's Hashtable goes to
		// CheckEventQuestType.
		GameObject.Find ("EventQuestListContent").GetComponent<EventListScrollQuestSelect>().Init (eventData, (questData) => {
			CheckEventQuestType(questData);
		});

		// A fade of length 0, whose callback sets FadeMode to "Yes".
		ins.FadeIn (0, Color.black, () => {
			GameManager.FadeMode = "Yes";
		});
	}

	/// <summary>
	/// タップしたイベントクエストのタイプ別処理
	/// </summary>
	public void CheckEventQuestType(Hashtable questData)
	{
		// quest_type 1 opens party selection, and 2 queues the quest's before_scenario_id as the
		// only scenario with ret_story 6 before ExecScenarioQuest; any other value only plays the
		// sound.
		GameManager.playSe ("se00", "1");
		switch((int)questData["quest_type"])
		{
			case 1:
				//通常クエスト
				BattlePartySelectPage ();
				break;
			case 2:
				GameManager.scenario = new List<int>();
				GameManager.scenario.Add((int)questData["before_scenario_id"]);
				GameManager.ret_story = 6;
				//準備が終わった共通関数で呼ぶ
				StartCoroutine(ExecScenarioQuest());
				break;
			default:
				break;
		}
	}

	//イベント選択に戻る
	public void EventQuestBack()
	{
		// Rebuilds the event quest list from the event held in GameManager.eventData.
		EventQuestPage (GameManager.eventData);
	}

	/// <summary>
	/// イベントスタートダイアログページ
	/// </summary>
	public void EventStartDialogPage ()
	{
		// Keeps the event list behind Dialog_Panel and turns on EventStartDialog_Panel as the only
		// dialog child shown.
		Event_Panel.SetActive (true);
		Event_Quest_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);

		Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (true);
		QuestAreaConfirmation_Panel.SetActive (false);
		QuestStageConfirmation_Panel.SetActive (false);
		QuestSelectConfirmation_Panel.SetActive (false);
		EventStartDialog_Panel.SetActive (true);
		EventShortagetDialog_Panel.SetActive (false);
		EventShortagetDialog_Panel1.SetActive (false);
		HelperFriend_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDialog_Panel.SetActive (false);
		GovernanceNgDialog_Panel.SetActive (false);
        FirstGovernanceDialog_Panel.SetActive (false);
		PrisonerDialog_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		EventQuestDetail_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);
	}

	/// <summary>
	/// イベント不足ダイアログページ
	/// </summary>
	public void EventShortagetDialogPage ()
	{
		// Same layout as EventStartDialogPage, except EventShortagetDialog_Panel is the dialog
		// shown.
		Event_Panel.SetActive (true);
		Event_Quest_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);

		Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (true);
		QuestAreaConfirmation_Panel.SetActive (false);
		QuestStageConfirmation_Panel.SetActive (false);
		QuestSelectConfirmation_Panel.SetActive (false);
		EventStartDialog_Panel.SetActive (false);
		EventShortagetDialog_Panel.SetActive (true);
		EventShortagetDialog_Panel1.SetActive (false);
		HelperFriend_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDialog_Panel.SetActive (false);
		GovernanceNgDialog_Panel.SetActive (false);
        FirstGovernanceDialog_Panel.SetActive (false);
		PrisonerDialog_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		EventQuestDetail_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);
	}

	public void EventShortagetDialogPage1 ()
	{
		// Same layout again, with EventShortagetDialog_Panel1 as the dialog shown.
		Event_Panel.SetActive (true);
		Event_Quest_Panel.SetActive (false);
		BG_Panel.SetActive (true);

		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);

		Quest_Panel.SetActive (false);
		Confirmation_Panel.SetActive (false);
		Savior_DetailPanel.SetActive (false);
		TowerEvent_Panel.SetActive (false);
		Confirmation_Panel2.SetActive (false);
		Dialog_Panel.SetActive (true);
		QuestAreaConfirmation_Panel.SetActive (false);
		QuestStageConfirmation_Panel.SetActive (false);
		QuestSelectConfirmation_Panel.SetActive (false);
		EventStartDialog_Panel.SetActive (false);
		EventShortagetDialog_Panel.SetActive (false);
		EventShortagetDialog_Panel1.SetActive (true);
		HelperFriend_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		GovernanceDialog_Panel.SetActive (false);
		GovernanceNgDialog_Panel.SetActive (false);
        FirstGovernanceDialog_Panel.SetActive (false);
		PrisonerDialog_Panel.SetActive (false);
		GovernanceDetail_Panel.SetActive (false);
		GovernanceSaviorList_Panel.SetActive (false);
		EventQuestDetail_Panel.SetActive (false);
		Prisoner_panel.SetActive (false);
    }

    /// <summary>
    /// Runs the start sequence as a coroutine so it can wait for the tap sound.
    /// </summary>
    public void OnTapQuestStart(){
        StartCoroutine ( OnTapQuestStartCo() );
    }

    IEnumerator OnTapQuestStartCo(){

        // The connecting indicator covers both the tap sound wait and the event check.
        GameManager.ShowConnecting (true,true);

        yield return StartCoroutine ( GameManager.WaitTapSe () );

        // Defaults to true so a normal quest, which has no eventData, always proceeds.
        bool isEvent = true;

        Hashtable eventData = GameManager.eventData;
        // Only event flows are checked by QuestFunction.EventQuestCheck; a false result means the
        // event has ended.
        if(eventData != null){
            // イベントクエストチェック
            isEvent = QuestFunction.EventQuestCheck(eventData);
        }

        GameManager.ShowConnecting (false,true);

        if(isEvent){// 通常クエストかイベント中
            // Reads the deck number and optional helper from the party panel; helperSavior is
            // cleared first so a helper from an earlier start is not reused when none is picked.
            SaviorPartyScrollPanel partyData = GameObject.Find ("PartyMemberContent").GetComponent<SaviorPartyScrollPanel> ();
            deck_num = partyData.GetParty ();
            GameManager.helperSavior = null;
            
            if(partyData.HelperSaviorData != null)
            {
                helper_data = partyData.HelperSaviorData;
                // helper_data and GameManager.helperSavior refer to the same Hashtable, so the
                // member_type 2 mark is seen through both.
                helper_data["member_type"] = 2;
                Debug.LogFormat("<color=red>{0}</color>",Json.Encode(helper_data));
                GameManager.helperSavior = helper_data;//どこか違う場所でクエスト選択しましたといったやつの処理で使う
            }

            StartCoroutine(QuestStart("start_quest"));
        }else{// イベント終了
            // When the event has ended, the dialog's button callback returns to the event list.
            ErrorDialog2 dlg = GameManager.ErrorDialog (transform);
            StartCoroutine (dlg.Show ("このイベントは終了しています\nイベントクエスト選択へ戻ります",
                "確認",
                null,
                null,
                (num) => {
                    GetComponent<ChangeQuest> ().EventPage ();
                }));
        }

    }

    public void OnTapTowerQuestStart()
    {
        // Same party and helper handling as OnTapQuestStartCo, but with no sound wait, connecting
        // indicator or event check, and with the tower start request.
        SaviorPartyScrollPanel partyData = GameObject.Find ("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
        deck_num = partyData.GetParty ();
        GameManager.helperSavior = null;
        
        if (partyData.HelperSaviorData != null)
        {
            helper_data = partyData.HelperSaviorData;
            helper_data["member_type"] = 2;
            Debug.LogFormat("<color=red>{0}</color>",Json.Encode(helper_data));
            GameManager.helperSavior = helper_data;//どこか違う場所でクエスト選択しましたといったやつの処理で使う
        }

        StartCoroutine(QuestStart("start_tower_quest"));
    }
}
