/*
 * Covers party formation and helper selection for quests, plus a flow that finishes a scenario
 * quest without a battle. ExecScenarioQuest works in four steps: it sends deck 1's saviors to
 * "check_prisoner", starts the quest, immediately posts a win with zeroed wave stats, and loads
 * "BattleStory". The party pages reload quest data and set GameManager's supporter API and tower
 * flag. HelperUpdate and the helper pages read those back to fill the guest or friend list. The
 * isFriendPage field records which list is shown, and both lists report a chosen helper through
 * the party panel's SetHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ChangeQuest : MonoBehaviour
{
	/// <summary>
	/// Coroutine that runs a scenario quest end to end without a battle. It stops early on a failed
	/// prisoner check, a captive savior, or a reboot request.
	/// </summary>
	private IEnumerator ExecScenarioQuest()
	{
		Connecting con = GameManager.GetConnecting();

		// Deck 1 is read from the local store. Each savior is keyed by its 1-based position as a
		// string, so three rows give keys "1", "2" and "3".
		List<Hashtable> lh = GameManager.GetSql("get_deck", "deck_id = 1");
		Hashtable prs = new Hashtable();
		for (int i = 0; i < lh.Count; i++)
		{
			Hashtable prsp = new Hashtable();
			prsp["user_savior_id"] = lh[i]["user_savior_id"];
			prs[Convert.ToString(i + 1)] = prsp;
		}

		Hashtable req = new Hashtable();
		Hashtable res = null;

		req["savior_data"] = prs;
		yield return StartCoroutine(con.Ajax("check_prisoner", req, r => res = r));
		// A missing response or a missing "savior_data" key ends the flow quietly: the connecting
		// indicator is hidden and no dialog is shown.
		if (res == null || !res.ContainsKey("savior_data"))
		{
			GameManager.ShowConnecting(false);
			yield break;
		}
		foreach (Hashtable r in ((Hashtable)res["savior_data"]).Values)
		{
			int stt = 0;
			// A status that cannot be converted counts as 0 (not captive). Only a status of
			// exactly 1 blocks the sortie.
			try { stt = Convert.ToInt32(r["status"]); } catch { }
			if (stt == 1)
			{
				GameManager.ShowConnecting(false);
				// The first captive savior found shows the "prisoners cannot sortie" dialog. The
				// coroutine waits for that dialog and then ends before the quest starts.
				yield return StartCoroutine(GameManager.ErrorDialogCo(this, null, "捕虜は出撃できません", "閉じる", null));
				yield break;
			}
		}

		// The quest row is loaded and deck 1 is forced with no helper before QuestStart, so the
		// start request uses this party.
		GameManager.quest_data = GameManager.GetSqlOne("quest_mst", "quest_id=" + GameManager.quest_id);
		deck_num = 1;
		GameManager.helperSavior = null;

		yield return StartCoroutine(QuestStart("start_quest"));
		// If QuestStart set needreboot, the finish request is never sent.
		if (GameManager.needreboot)
		{
			yield break;
		}

		Hashtable reqf = new Hashtable();
		reqf["quest_id"] = GameManager.quest_id;
		// Reports the quest as won (result 1), with every party member present and none fled,
		// captured or dropped out.
		reqf["result"] = 1;
		Hashtable ptdt = new Hashtable();
		// Party keys run "1" to savior_data.Count, taken from the party GameManager.savior_data
		// holds after QuestStart.
		for (int i = 1; i <= GameManager.savior_data.Count; i++)
		{
			string idx = i.ToString();
			Hashtable dt = new Hashtable();
			dt["user_savior_id"] = GameManager.savior_data[i - 1]["user_savior_id"];
			dt["supporter"] = GameManager.savior_data[i - 1]["supporter"];
			dt["getaway"] = false;
			dt["prisoner"] = false;
			dt["dropout_wave"] = 0;
			ptdt[idx] = dt;
		}
		reqf["party_data"] = ptdt;

		Hashtable btdt = new Hashtable();
		// A Hashtable returns null for a missing key, so a quest without "wave_scenario_data"
		// takes the single-wave branch below.
		List<object> btdata = (List<object>)GameManager.quest_data["wave_scenario_data"];
		if (btdata != null)
		{
			// One zeroed stats entry per scenario wave, keyed from "1". Each entry keeps that
			// wave's own "wave" value.
			for (int i = 0; i < btdata.Count; i++)
			{
				int b = i + 1;
				string idx = b.ToString();
				Hashtable dt = new Hashtable();
				dt["wave"] = ((Hashtable)btdata[i])["wave"];
				dt["time"] = 0;
				dt["turn"] = 0;
				dt["max_damage"] = 0;
				dt["battle_score"] = 0;
				dt["max_combo"] = 0;
				dt["max_combo_skill"] = 0;
				dt["defense_monster_finisher"] = 0;
				btdt[idx] = dt;
			}
		}
		else
		{
			// Without wave data, a single entry for wave 1 is reported.
			string idx = 1.ToString();
			Hashtable dt = new Hashtable();
			dt["wave"] = 1;
			dt["time"] = 0;
			dt["turn"] = 0;
			dt["max_damage"] = 0;
			dt["battle_score"] = 0;
			dt["max_combo"] = 0;
			dt["max_combo_skill"] = 0;
			dt["defense_monster_finisher"] = 0;
			btdt[idx] = dt;
		}
		reqf["battle_data"] = btdt;

		// res is reset to an empty table so the checks below do not see the "check_prisoner"
		// response.
		res = new Hashtable();
		yield return StartCoroutine(con.Ajax("finish_quest", reqf, r => res = r));
		GameManager.ShowConnecting(false);

		// Success must be a real bool true; a missing key yields null and fails the `is bool`
		// test. On success, the response is kept in GameManager.finish_quest before the
		// "BattleStory" scene loads.
		if (res["success"] is bool && (bool)res["success"])
		{
			GameManager.finish_quest = res;
			LoadingLevel.Execution("BattleStory");
		}
		else if (res.ContainsKey("error_data") && ((Hashtable)res["error_data"]).ContainsKey("userMessage"))
		{
			// Only failures that carry an error_data.userMessage show a dialog. Any other failure
			// ends with no message.
			GameManager.ErrorDialog(this, transform, (string)((Hashtable)res["error_data"])["userMessage"]);
		}
	}

	/// <summary>
	/// Entry point for UI events; it only starts BattlePartySelectPageCoroutine.
	/// </summary>
	public void BattlePartySelectPage()
	{
		StartCoroutine(BattlePartySelectPageCoroutine());
	}

	//ヘルパーリスト取得
	public IEnumerator CheckApi(string helperApi)
	{
		// Re-checks prisoner status first. After a return quest (isReturnQuest), that check and
		// hiding the connecting indicator are the only steps.
		yield return StartCoroutine(SaviorFunction.ExecCheckPrisoner(this, null, true, false));

		if (!isReturnQuest)
		{
			SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();

			// Waits one frame after looking up the party panel, before any dialog panel is
			// activated.
			yield return null;

			Dialog_Panel.SetActive(true);
			HelperFriend_Panel.SetActive(true);
			GuestListImg_Panel.SetActive(true);

			// The BG_Panel index is saved so it can be restored once the helper list has loaded.
			// Meanwhile Dialog_Panel takes BG_Panel's current slot among its siblings.
			int sib = BG_Panel.transform.GetSiblingIndex();
			Dialog_Panel.transform.SetSiblingIndex(BG_Panel.transform.GetSiblingIndex());
			// Coming from these two buttons, BG_Panel is also moved to MenuFooter_Panel's slot.
			// resultBackContents is cleared so the move is not repeated.
			if (resultBackContents == "ReturnQuest_Btn" || resultBackContents == "BattleSetting_Btn")
			{
				BG_Panel.transform.SetSiblingIndex(MenuFooter_Panel.transform.GetSiblingIndex());
				resultBackContents = string.Empty;
			}

			isFriendPage = false;
			// The guest list is bound to the party panel's SetHelper before the fetch starts. The
			// fetch is awaited, so the sibling changes below wait for it.
			GuestContent.GetComponent<HelperListScrollSelect>().Init(partyPanel.SetHelper);
			yield return StartCoroutine(GuestContent.GetComponent<HelperListScrollSelect>().ExecGetHelper(helperApi, isFriendPage, true));

			// Afterwards Dialog_Panel sits just after MenuFooter_Panel and BG_Panel returns to its
			// saved index.
			Dialog_Panel.transform.SetSiblingIndex(MenuFooter_Panel.transform.GetSiblingIndex() + 1);
			BG_Panel.transform.SetSiblingIndex(sib);
		}

		GameManager.ShowConnecting(false);
	}

	/// <summary>
	/// バトル勝利条件表示のページ送り
	/// </summary>
	/// <param name="dir"></param>
	public void OnNextWaveWinElement(int dir)
	{
		// Pages through the waves and wraps at both ends. With dispwaves 3, stepping forward from
		// 3 gives 1 and stepping back from 1 gives 3. Any result above dispwaves becomes 1 and any
		// result below 1 becomes dispwaves.
		dispwave += dir;
		if (dispwave > dispwaves) { dispwave = 1; }
		else if (dispwave < 1) { dispwave = dispwaves; }

		DispWinElement();
	}

	/// <summary>
	/// バトル勝利条件表示
	/// </summary>
	private void DispWinElement()
	{
		Hashtable h = null;
		// Linear search for the first scenario entry whose wave equals dispwave. The cast throws
		// if the quest has no "wave_scenario_data".
		foreach (Hashtable hh in (List<object>)GameManager.quest_data["wave_scenario_data"])
		{
			if ((int)hh["wave"] == dispwave)
			{
				h = hh; break;
			}
		}
		// If no wave matches, the previous win-condition text stays, but the page number below
		// still updates.
		if (h != null)
		{
			ClearDetail_Panel.transform.FindChild("BaseImg/ClearDetailTxt").GetComponent<Text>().text = (string)h["win_terms_message"];
		}
		ClearDetail_Panel.transform.FindChild("PageImg/PageTxt 1").GetComponent<Text>().text = dispwave.ToString();
	}

	/// <summary>
	/// ミッションクリア？
	/// </summary>
	/// <param name="quest_id"></param>
	/// <param name="mission_id"></param>
	/// <returns></returns>
	private bool IsMissionClear(int quest_id, int mission_id)
	{
		// Reads the quest's record with ref = 0 from the local store. No record means the mission
		// is reported as not cleared.
		Hashtable h = GameManager.GetSqlOne("get_quest", "ref = 0 and quest_id = " + quest_id);
		if (h == null) return false;

		foreach (Hashtable hh in ((Hashtable)h["mission_data"]).Values)
		{
			// The first mission whose idx matches decides the result, and only clear == 1 counts
			// as cleared. A mission_id with no match returns false.
			if ((int)hh["idx"] == mission_id)
			{
				return ((int)hh["clear"] == 1);
			}
		}
		return false;
	}

	//パーティ編成画面への切り替え(戻る処理)
	public void BattlePartySelectPageOnBack()
	{
		Debug.Log("savior BattlePartySelectPage:quest_id=" + GameManager.quest_id);

		// Reloads the normal quest's master row and marks the party page as a non-tower quest that
		// fetches helpers through "get_supporter".
		List<Hashtable> lh = GameManager.GetSql("quest_mst", "quest_id=" + GameManager.quest_id);
		GameManager.quest_data = lh[0];

		GameManager.quest_type_api = "get_supporter";
		GameManager.isTowerQuest = false;

        // Categories 3 and 5 return to the event quest screen; every other category returns to
        // quest selection.
        if ((int)lh[0]["quest_category"] == 5
            || (int)lh[0]["quest_category"] == 3)
        {
            GameManager.SetBack(() => EventQuestBack());
        }
		else
		{
			GameManager.SetBack(QuestSelectPage);
		}


		// Confirmation_Panel is activated before "PartyMemberContent" is looked up, because
		// GameObject.Find only sees active objects.
		Confirmation_Panel.SetActive(true);

		SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		// The party list is rebuilt with Init(null) each time this page is re-entered.
		partyPanel.Init(null);

		Debug.Log(this.name);
		Confirmation_Panel.SetActive(true);
		Information_Panel.SetActive(true);
		ClearDetail_Panel.SetActive(true);
		MissionDetail_Panel.SetActive(false);
		RewardDetail_Panel.SetActive(false);
		DropDetail_Panel.SetActive(false);

		BG_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);

		Savior_DetailPanel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
		Confirmation_Panel2.SetActive(false);
		Dialog_Panel.SetActive(false);
		Quest_Panel.SetActive(false);
		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		GovernanceDetail_Panel.SetActive(false);
		GovernanceSaviorList_Panel.SetActive(false);
		Prisoner_panel.SetActive(false);

		// The party page methods all record "ChangeParty1" as the current contents.
		GameManager.BackContents = "ChangeParty1";
	}

	//タワーパーティ編成画面への切り替え(戻る処理)
	public void TowerPartySelectPageOnBack()
	{
		Debug.Log("savior BattlePartySelectPage:quest_id=" + GameManager.quest_id);

		// The tower counterpart reads tower_quest_mst and sets GameManager so helper fetches use
		// "get_tower_supporter" and the quest is marked as a tower quest.
		List<Hashtable> lh = GameManager.GetSql("tower_quest_mst", "quest_id=" + GameManager.quest_id);
		GameManager.quest_data = lh[0];

		GameManager.quest_type_api = "get_tower_supporter";
		GameManager.isTowerQuest = true;

		// Unlike the normal back path, no back action is set here, and the party panel is looked
		// up before the panels below are switched.
		SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		partyPanel.Init(null);

		Debug.Log(this.name);
		Confirmation_Panel.SetActive(false);
		Confirmation_Panel2.SetActive(true);
		Information_Panel.SetActive(false);
		Information_Panel2.SetActive(true);
		InformationDetail_Panel.SetActive(true);
		TrendDetail_Panel.SetActive(false);
		LimitDetail_Panel.SetActive(false);
		RemunerationDetail_Panel.SetActive(false);

		BG_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);

		Savior_DetailPanel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
		Dialog_Panel.SetActive(false);
		Quest_Panel.SetActive(false);
		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		GovernanceDetail_Panel.SetActive(false);
		GovernanceSaviorList_Panel.SetActive(false);
		Prisoner_panel.SetActive(false);
		
		GameManager.BackContents = "ChangeParty1";
	}


	//パーティ編成画面への切り替え
	public void PartyMemberPage1()
	{
		// Shows the normal party page with its clear-conditions tab. Unlike
		// BattlePartySelectPageOnBack, it does not reload quest data or change the supporter API.
		GameManager.SetBack(QuestSelectPage);

		Confirmation_Panel.SetActive(true);

		Information_Panel.SetActive(true);
		ClearDetail_Panel.SetActive(true);
		MissionDetail_Panel.SetActive(false);
		RewardDetail_Panel.SetActive(false);
		DropDetail_Panel.SetActive(false);


		BG_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);

		Savior_DetailPanel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
		Confirmation_Panel2.SetActive(false);
		Dialog_Panel.SetActive(false);
		Quest_Panel.SetActive(false);
		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		GovernanceDetail_Panel.SetActive(false);
		GovernanceSaviorList_Panel.SetActive(false);
		Prisoner_panel.SetActive(false);

		GameManager.BackContents = "ChangeParty1";
	}

	//出陣条件へ
	public void InformationPage1()
	{
		// タブ画像を切り替え
		Image tabImage1;
		// Each InformationPage method gives its own tab the sprite ending in 0 and the other three
		// the sprite ending in 1. Here tab 1 is selected.
		tabImage1 = Information_Panel.FindDeep("TabImg 1").GetComponent<Image>();
		tabImage1.sprite = Resources.Load<Sprite>("images/bt005030");

		Image tabImage2;
		tabImage2 = Information_Panel.FindDeep("TabImg 2").GetComponent<Image>();
		tabImage2.sprite = Resources.Load<Sprite>("images/bt005041");

		Image tabImage3;
		tabImage3 = Information_Panel.FindDeep("TabImg 3").GetComponent<Image>();
		tabImage3.sprite = Resources.Load<Sprite>("images/bt005051");

		Image tabImage4;
		tabImage4 = Information_Panel.FindDeep("TabImg 4").GetComponent<Image>();
		tabImage4.sprite = Resources.Load<Sprite>("images/bt005061");



		ClearDetail_Panel.SetActive(true);
		MissionDetail_Panel.SetActive(false);
		RewardDetail_Panel.SetActive(false);
		DropDetail_Panel.SetActive(false);
	}

	//出撃ボーナスへ
	public void InformationPage2()
	{
		// タブ画像を切り替え
		Image tabImage1;
		tabImage1 = Information_Panel.FindDeep("TabImg 1").GetComponent<Image>();
		// Tab 2 selected, showing the mission panel.
		tabImage1.sprite = Resources.Load<Sprite>("images/bt005031");

		Image tabImage2;
		tabImage2 = Information_Panel.FindDeep("TabImg 2").GetComponent<Image>();
		tabImage2.sprite = Resources.Load<Sprite>("images/bt005040");

		Image tabImage3;
		tabImage3 = Information_Panel.FindDeep("TabImg 3").GetComponent<Image>();
		tabImage3.sprite = Resources.Load<Sprite>("images/bt005051");

		Image tabImage4;
		tabImage4 = Information_Panel.FindDeep("TabImg 4").GetComponent<Image>();
		tabImage4.sprite = Resources.Load<Sprite>("images/bt005061");

		ClearDetail_Panel.SetActive(false);
		MissionDetail_Panel.SetActive(true);
		RewardDetail_Panel.SetActive(false);
		DropDetail_Panel.SetActive(false);
	}

	//報酬へ
	public void InformationPage3()
	{
		// タブ画像を切り替え
		Image tabImage1;
		tabImage1 = Information_Panel.FindDeep("TabImg 1").GetComponent<Image>();
		// Tab 3 selected, showing the reward panel.
		tabImage1.sprite = Resources.Load<Sprite>("images/bt005031");

		Image tabImage2;
		tabImage2 = Information_Panel.FindDeep("TabImg 2").GetComponent<Image>();
		tabImage2.sprite = Resources.Load<Sprite>("images/bt005041");

		Image tabImage3;
		tabImage3 = Information_Panel.FindDeep("TabImg 3").GetComponent<Image>();
		tabImage3.sprite = Resources.Load<Sprite>("images/bt005050");

		Image tabImage4;
		tabImage4 = Information_Panel.FindDeep("TabImg 4").GetComponent<Image>();
		tabImage4.sprite = Resources.Load<Sprite>("images/bt005061");

		ClearDetail_Panel.SetActive(false);
		MissionDetail_Panel.SetActive(false);
		RewardDetail_Panel.SetActive(true);
		DropDetail_Panel.SetActive(false);
	}

	//ドロップへ
	public void InformationPage4()
	{
		// タブ画像を切り替え
		Image tabImage1;
		tabImage1 = Information_Panel.FindDeep("TabImg 1").GetComponent<Image>();
		// Tab 4 selected, showing the drop panel.
		tabImage1.sprite = Resources.Load<Sprite>("images/bt005031");

		Image tabImage2;
		tabImage2 = Information_Panel.FindDeep("TabImg 2").GetComponent<Image>();
		tabImage2.sprite = Resources.Load<Sprite>("images/bt005041");

		Image tabImage3;
		tabImage3 = Information_Panel.FindDeep("TabImg 3").GetComponent<Image>();
		tabImage3.sprite = Resources.Load<Sprite>("images/bt005051");

		Image tabImage4;
		tabImage4 = Information_Panel.FindDeep("TabImg 4").GetComponent<Image>();
		tabImage4.sprite = Resources.Load<Sprite>("images/bt005060");

		ClearDetail_Panel.SetActive(false);
		MissionDetail_Panel.SetActive(false);
		RewardDetail_Panel.SetActive(false);
		DropDetail_Panel.SetActive(true);
	}

	/// <summary>
	/// Re-fetches whichever helper list is showing, as isFriendPage records, using the API stored
	/// in GameManager.quest_type_api.
	/// </summary>
	public void HelperUpdate()
	{
		SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		// The list objects are found by name here, not through the GuestContent and FriendContent
		// fields used elsewhere, so they must be active when this runs.
		if (!isFriendPage)
		{
			GameObject.Find("GuestContent").GetComponent<HelperListScrollSelect>().Init(partyPanel.SetHelper);
			StartCoroutine(GameObject.Find("GuestContent").GetComponent<HelperListScrollSelect>().ExecGetHelper(GameManager.quest_type_api.ToString(), isFriendPage, true));
		}
		else
		{
			GameObject.Find("FriendContent").GetComponent<HelperListScrollSelect>().Init(partyPanel.SetHelper);
			StartCoroutine(GameObject.Find("FriendContent").GetComponent<HelperListScrollSelect>().ExecGetHelper(GameManager.quest_type_api.ToString(), isFriendPage, true));
		}
	}

	//助っ人ページ
	public void HelperFriendPage(bool isUpdate = false)
	{
		if (!isReturnQuest)
		{
			if (GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>().HelperChange == false)
			{
				ErrorDialog2 dialog = GameManager.ErrorDialog(transform);
				StartCoroutine(dialog.Show("助っ人は変更できません", "戻る", null, null, num => { }));
				return;
			}

			Dialog_Panel.SetActive(true);

			// The guest list is marked as the visible one, with both helper cancel buttons hidden.
			isFriendPage = false;
			HelperListScrollSelect scrollSelect = GuestContent.GetComponent<HelperListScrollSelect>();
			scrollSelect.HelperCancelFriend.SetActive(false);
			scrollSelect.HelperCancelGuest.SetActive(false);

			GuestListImg_Panel.SetActive(true);

            // Only with isUpdate is the list re-fetched, and then always with "get_supporter"
            // rather than GameManager.quest_type_api. Otherwise the earlier contents are shown.
            if (isUpdate)
			{
				SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
				GuestContent.GetComponent<HelperListScrollSelect>().Init(partyPanel.SetHelper);
				StartCoroutine(GuestContent.GetComponent<HelperListScrollSelect>().ExecGetHelper("get_supporter", isFriendPage, false));
			}

			QuestAreaConfirmation_Panel.SetActive(false);
			QuestStageConfirmation_Panel.SetActive(false);
			QuestSelectConfirmation_Panel.SetActive(false);
			EventStartDialog_Panel.SetActive(false);
			EventShortagetDialog_Panel.SetActive(false);
			EventShortagetDialog_Panel1.SetActive(false);
			HelperFriend_Panel.SetActive(true);
			HelperFriendListImg_Panel.SetActive(false);
			ErorrDialog_Panel.SetActive(false);
			GovernanceDialog_Panel.SetActive(false);
			GovernanceNgDialog_Panel.SetActive(false);
			FirstGovernanceDialog_Panel.SetActive(false);
			PrisonerDialog_Panel.SetActive(false);
			EventQuestDetail_Panel.SetActive(false);
			TowerEvent_Panel.SetActive(false);

			// The button sprites mark the guest tab as selected.
			AssistFriendButton.sprite = AssistFriendDisable;
			AssistGuestButton.sprite = AssistGuestEnable;
		}
	}

	/// <summary>
	/// Switches back to the guest list without fetching and without changing isFriendPage or the
	/// tab sprites.
	/// </summary>
	public void HelperFriendPageBack()
	{
		Dialog_Panel.SetActive(true);

		QuestAreaConfirmation_Panel.SetActive(false);
		QuestStageConfirmation_Panel.SetActive(false);
		QuestSelectConfirmation_Panel.SetActive(false);
		EventStartDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel1.SetActive(false);
		HelperFriend_Panel.SetActive(true);
		HelperFriendListImg_Panel.SetActive(false);
		GuestListImg_Panel.SetActive(true);
		ErorrDialog_Panel.SetActive(false);
		GovernanceDialog_Panel.SetActive(false);
		GovernanceNgDialog_Panel.SetActive(false);
		FirstGovernanceDialog_Panel.SetActive(false);
		PrisonerDialog_Panel.SetActive(false);
		EventQuestDetail_Panel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
	}

	//フレンド検索へ
	public void HelperFriendPage2()
	{
		// Shows the friend list, sets isFriendPage so HelperUpdate refreshes this list, and
		// fetches it through "get_supporter".
		Dialog_Panel.SetActive(true);
		QuestAreaConfirmation_Panel.SetActive(false);
		QuestStageConfirmation_Panel.SetActive(false);
		QuestSelectConfirmation_Panel.SetActive(false);
		EventStartDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel1.SetActive(false);
		HelperFriend_Panel.SetActive(true);
		HelperFriendListImg_Panel.SetActive(true);
		GuestListImg_Panel.SetActive(false);
		ErorrDialog_Panel.SetActive(false);
		GovernanceDialog_Panel.SetActive(false);
		GovernanceNgDialog_Panel.SetActive(false);
		FirstGovernanceDialog_Panel.SetActive(false);
		PrisonerDialog_Panel.SetActive(false);
		EventQuestDetail_Panel.SetActive(false);
		TowerEvent_Panel.SetActive(false);

		isFriendPage = true;

		SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		FriendContent.GetComponent<HelperListScrollSelect>().Init(partyPanel.SetHelper);
		StartCoroutine(FriendContent.GetComponent<HelperListScrollSelect>().ExecGetHelper("get_supporter", isFriendPage, false));

		AssistFriendButton.sprite = AssistFriendEnable;
		AssistGuestButton.sprite = AssistGuestDisable;
	}

	//助っ人画面終了
	public void HelperFriendEndPage()
	{
		// Closes the helper dialog and every sibling dialog, then tells the party panel the helper
		// choice was cancelled.
		Dialog_Panel.SetActive(false);
		QuestAreaConfirmation_Panel.SetActive(false);
		QuestStageConfirmation_Panel.SetActive(false);
		QuestSelectConfirmation_Panel.SetActive(false);
		EventStartDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel1.SetActive(false);
		HelperFriend_Panel.SetActive(false);
		ErorrDialog_Panel.SetActive(false);
		GovernanceDialog_Panel.SetActive(false);
		GovernanceNgDialog_Panel.SetActive(false);
		FirstGovernanceDialog_Panel.SetActive(false);
		PrisonerDialog_Panel.SetActive(false);
		EventQuestDetail_Panel.SetActive(false);
		TowerEvent_Panel.SetActive(false);

		SaviorPartyScrollPanel partyPanel = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		partyPanel.SetHelperCancel();
	}

	//クエスト画面(アリーナ闘技場)
	public void QuestArenaPage()
	{
		// Quest_Panel is active before LoadPrefab(null) runs. The arena page hides the header and
		// main footer but keeps the menu footer.
		Quest_Panel.SetActive(true);
		LoadPrefab(null);
		QuestSelect_Panel.SetActive(false);
		QuestListScroll_Panel.SetActive(false);

		QuestArena_Panel.SetActive(true);
		QuestGuild_Panel.SetActive(false);

		BG_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainHeader_Panel.SetActive(false);
		MainFooter_Panel.SetActive(false);
		MenuFooter_Panel.SetActive(true);

		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);

		Confirmation_Panel.SetActive(false);
		Savior_DetailPanel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
		Confirmation_Panel2.SetActive(false);
		Dialog_Panel.SetActive(false);

		// One-second fade in from black with an empty completion callback.
		ScreenFadeManager.Instance.FadeIn(1, Color.black, () => { });
	}

	public void QuestGuildPage()
	{
		// Same layout as the arena page but with the guild panel. It also hides the item,
		// governance and prisoner panels, which the arena page does not touch.
		Quest_Panel.SetActive(true);
		LoadPrefab(null);
		QuestSelect_Panel.SetActive(false);
		QuestListScroll_Panel.SetActive(false);

		QuestArena_Panel.SetActive(false);
		QuestGuild_Panel.SetActive(true);

		BG_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainHeader_Panel.SetActive(false);
		MainFooter_Panel.SetActive(false);
		MenuFooter_Panel.SetActive(true);

		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);

		Confirmation_Panel.SetActive(false);
		Savior_DetailPanel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
		Confirmation_Panel2.SetActive(false);
		Dialog_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		GovernanceDetail_Panel.SetActive(false);
		GovernanceSaviorList_Panel.SetActive(false);
		Prisoner_panel.SetActive(false);

		ScreenFadeManager.Instance.FadeIn(1, Color.black, () => { });
	}

	public void ErorrDialogPage()
	{
		// Shows the dialog layer with only the error dialog among the listed sub-panels.
		// TowerEvent_Panel is left as it was.
		Dialog_Panel.SetActive(true);

		QuestAreaConfirmation_Panel.SetActive(false);
		QuestStageConfirmation_Panel.SetActive(false);
		QuestSelectConfirmation_Panel.SetActive(false);
		EventStartDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel1.SetActive(false);
		HelperFriend_Panel.SetActive(false);
		ErorrDialog_Panel.SetActive(true);

		GovernanceDialog_Panel.SetActive(false);
		GovernanceNgDialog_Panel.SetActive(false);
		FirstGovernanceDialog_Panel.SetActive(false);
		PrisonerDialog_Panel.SetActive(false);
		EventQuestDetail_Panel.SetActive(false);

	}

	public void ErorrDialogEndPage()
	{
		// Hides the dialog layer and each listed sub-panel, leaving TowerEvent_Panel as it was.
		Dialog_Panel.SetActive(false);

		QuestAreaConfirmation_Panel.SetActive(false);
		QuestStageConfirmation_Panel.SetActive(false);
		QuestSelectConfirmation_Panel.SetActive(false);
		EventStartDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel.SetActive(false);
		EventShortagetDialog_Panel1.SetActive(false);
		HelperFriend_Panel.SetActive(false);
		ErorrDialog_Panel.SetActive(false);

		GovernanceDialog_Panel.SetActive(false);
		GovernanceNgDialog_Panel.SetActive(false);
		FirstGovernanceDialog_Panel.SetActive(false);
		PrisonerDialog_Panel.SetActive(false);
		EventQuestDetail_Panel.SetActive(false);

	}


	/// <summary>
	/// エリアを選択した時
	/// </summary>
	public void OnSelArea(int num)
	{
		// The chosen area is stored in GameManager before the stage page opens.
		GameManager.area_num = num;
		QuestStagePage();
	}
}
