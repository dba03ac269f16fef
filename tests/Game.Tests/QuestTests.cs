/*
 * Plays quests for seeded users through typed lines and checks the results. It covers the scenario
 * quest and its story, area governance, event and tower quests, prisoner release, EN recovery at
 * the start and at retry, party editing from the quest page, and the result screen's friend
 * request. The fixed line arrays are joined in order, so each one assumes the screen the one
 * before it ends on. Play logs in and runs the joined lines, and Expedite always starts from
 * ToStage for user 100006. Checks read the captured log for API names and JSON parameters, the
 * local database, GameManager fields and UI text.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The quest screen's jobs beyond a stage's fight, and the result screen's, typed from a returning player's start.</summary>
	public class QuestTests : ServerRun
	{
		/// <summary>
		/// The token ends with the id's last three digits, following the same pattern as
		/// Run.Login's default for 100001.
		/// </summary>
		const string Expedition = "100006", ExpeditionToken = "existingUserToken000000000000006";
		// 100006 has read the open stage's story: Main's quest button opens that stage's quest list
		static readonly string[] ToStage = { "run", "click StartBtn", "frames 300", "click MainFooterPanel/BackBtn", "run", "run", "send Canvas OnTapQuest", "run" };
		/// <summary>
		/// Win starts the selected quest, turns on auto battle, waits 2500 frames for the fight,
		/// taps through to the result and runs once more. The tower test replaces only the start
		/// line.
		/// </summary>
		static readonly string[] Win = { "send Canvas OnTapQuestStart", "frames 600", "click UIButtonAuto", "frames 2500", "click Canvas/Screen", "frames 300", "run" };
		/// <summary>
		/// Opens the event page, the first event's banner and its first quest. The first two lines
		/// open the page, so callers already on it use Skip(2).
		/// </summary>
		static readonly string[] ToEventQuest = { "send Canvas EventPage", "run", "click EventContent/SaviorListBtn1/MainImg/BannerImg", "run",
			"click EventQuestListContent/SaviorListBtn1", "run" };
		/// <summary>
		/// The second entry of the stage's quest list; in the scenario test, this click alone leads
		/// to start_quest for quest 10202.
		/// </summary>
		static readonly string[] ScenarioQuest = { "click QuestListContent/SaviorListBtn2", "frames 400" };

		static string Play(string user, string token, params string[][] lines)
		{
			Run.Login(user, token);
			// SelectMany flattens the arrays in the order given, so the screens follow one
			// another.
			return Run.Lines(lines.SelectMany(l => l).ToArray());
		}

		static string Expedite(params string[][] lines) { return Play(Expedition, ExpeditionToken, new[] { ToStage }.Concat(lines).ToArray()); }

		[Fact]
		public void ScenarioQuestStartsAndFinishesThenPlaysItsStoryBeforeTheResult()
		{
			string log = Expedite(ScenarioQuest);
			// The [^\n]* part keeps the match inside the single log line of the start_quest
			// request.
			Assert.Matches("start_quest.php:param=\\{[^\n]*\"quest_id\":10202", log);
			// The quest is finished on the server before the story scene is loaded.
			Assert.True(log.IndexOf("API = finish_quest") < log.IndexOf("LoadScene BattleStory"));
			Assert.Equal("森の語り部が昔話を始めた。", Run.Text("talkN0"));
			// Three touches page through the story and reach the result scene, Rizarudo.
			Run.Lines("touch", "frames 100", "touch", "frames 100", "touch", "frames 100");
			Assert.Equal("Rizarudo", Scene);
			// The stored quest status is 2 once quest 10202 is finished.
			Assert.Equal(2, GameManager.GetSqlOne("get_quest", "quest_id = 10202")["status"]);
		}

		[Fact]
		public void TheConqueredAreaGetsAConsulAndShowsThem()
		{
			// no area governed yet: the page opens empty and the connecting indicator closes
			Expedite(new[] { "send Canvas GovernanceDetailPage", "run" });
			// A showcount of 0 means no connecting indicator is left open on the empty page.
			Assert.Equal(0, GameManager.GetConnecting().showcount);
			// After the scenario quest, OnSkip passes its story, and Page2Open and AreaBtn lead to
			// the area's saviour list.
			Run.Lines(new[] { "click MainFooterPanel/BackBtn", "run" }.Concat(ScenarioQuest).Concat(new[] { "send Canvas OnSkip", "run", "send Canvas Page2Open", "run", "click AreaBtn", "run" }).ToArray());
			string log = Run.Lines("click GovernanceSaviorList/layout/SaviorListBtn1", "run", "send Canvas TapExecConsulGeneral", "run",
				"send Canvas GovernanceDetailPage", "run");
			// The first listed saviour, 505, is sent, and the response assigns it to area 1.
			Assert.Matches("set_area_governance.php:param=\\{[^\n]*\"user_savior_id\":505", log);
			Assert.Contains("resstr={\"area_data\":{\"1\":{\"area_id\":1,\"user_savior_id\":505}}", log);
			Assert.Equal("エリア1", Run.Text("GovernanceDetailPanel/layout/SaviorListBtn1/AreaName"));
		}

		[Fact]
		public void EventQuestOpenByItsScheduleIsFoughtToItsResult()
		{
			Play("100001", "existingUserToken000000000000001", Run.ToQuestList, new[] { "send Canvas EventPage", "run" });
			// the ended event (schedule group 2) is not listed
			Assert.Equal("00:00～23:59", Run.Text("EventContent/SaviorListBtn1/MainImg/PeriodImg/PeriodTxt 2"));
			// Program.Lookup throws ArgumentException for a missing object, which proves only one
			// event is listed.
			Assert.Throws<ArgumentException>(() => Program.Lookup("EventContent/SaviorListBtn2"));
			// with another player's helper, whose saviour's id is not one of the party's
			string log = Run.Lines(ToEventQuest.Skip(2).Concat(new[] { "click GuestContent/SaviorListBtn1", "run" }).Concat(Win).ToArray());
			// The start request carries quest 90101 and helper user 100005.
			Assert.Matches("start_quest.php:param=\\{[^\n]*\"quest_id\":90101[^\n]*\"supporter_user_id\":100005", log);
			Assert.Contains("スライムを倒した！", log);
			Assert.Equal("Rizarudo", Scene);
			// eventData keeps the schedule group of the event just fought.
			Assert.Equal(1, GameManager.eventData["schedule_group_id"]);
			Assert.Equal(2, GameManager.GetSqlOne("get_quest", "quest_id = 90101")["status"]);
		}

		[Fact]
		public void AnEventQuestStartsOnlyWithinItsSchedule()
		{
			Play("100001", "existingUserToken000000000000001", new[] { "run", "click StartBtn", "frames 300" });
			// EventQuestCheck reads schedule_group_id from the hashtable: group 1 is open now, and
			// group 2 has ended.
			Assert.True(QuestFunction.EventQuestCheck(new Hashtable { { "schedule_group_id", 1 } }));
			Assert.False(QuestFunction.EventQuestCheck(new Hashtable { { "schedule_group_id", 2 } }));
		}

		[Fact]
		public void TowerQuestIsFoughtFromItsSettingsAndBackToTheTower()
		{
			Play("100001", "existingUserToken000000000000001", Run.ToQuestList, new[] { "send Canvas TowerEventPage", "run" });
			Assert.Equal("エスペランサ 1階", Run.Text("towerEventMainImg/TitleImg/TitleTxt"));
			// Select swaps OnTapQuestStart for OnTapTowerQuestStart and keeps every other Win
			// line.
			string log = Run.Lines(new[] { "click View/startButton", "run" }.Concat(Win).ToArray().Select(l => l == "send Canvas OnTapQuestStart" ? "send Canvas OnTapTowerQuestStart" : l).ToArray());
			Assert.Contains("API = get_tower_supporter", log);
			Assert.Contains("API = start_tower_quest", log);
			Assert.Contains("API = finish_tower_quest", log);
			Assert.Equal("Quest", Scene);
			// Winning floor 1 moves the tower to floor 2 and shows its first-clear reward.
			Assert.Equal("エスペランサ 2階", Run.Text("towerEventMainImg/TitleImg/TitleTxt"));
			Assert.Equal("10ダイヤ", Run.Text("FirstRewardPop(Clone)/FirstClear/BaseImg/FirstClearItem"));
		}

		[Fact]
		public void PrisonerTakenAlongIsFreedByTheWonQuest()
		{
			string log = Expedite(new[] { "send Canvas PrisonerPage", "run", "click SaviorListContent/SaviorListBtn1", "run",
				"click PrisonerMainPanel(Clone)/DialogPanel/OkBtn", "run", "click MainFooterPanel/BackBtn", "run", "send Canvas OnSelArea 1", "run",
				"send Canvas OnSelStage 1", "run", "click QuestListContent/SaviorListBtn1", "run" }, Win);
			// Saviour 504 is listed as a prisoner with status 1. After it is chosen, the player
			// goes back to area 1, stage 1 and the first quest, and start_quest carries it as
			// release_user_savior_id.
			Assert.Contains("\"4\":{\"user_savior_id\":504,\"status\":1}", log);
			Assert.Matches("start_quest.php:param=\\{[^\n]*\"release_user_savior_id\":504", log);
			Assert.Equal("Rizarudo", Scene);
			// After the win, the database no longer marks saviour 504 as a prisoner.
			Assert.Equal(0, GameManager.GetSqlOne("get_savior", "user_savior_id = 504")["prisoner"]);
		}

		/// <summary>
		/// From the result, NextQuest returns to the event quest list, and the same quest is
		/// started again.
		/// </summary>
		static readonly string[] AgainFromTheResult = { "send Canvas NextQuest", "run", "click EventQuestListContent/SaviorListBtn1", "run", "send Canvas OnTapQuestStart", "frames 200" };

		[Fact]
		public void TooLittleEnForAQuestIsRecoveredWithDiamondsElseTheShop()
		{
			// 7 EN left after the event quest of 15: the start offers a full recovery for 5 diamonds
			Expedite(ToEventQuest, Win, AgainFromTheResult);
			Assert.Equal("ENが不足しています。\nダイヤを5個消費し\nENを全回復しますか", Run.Text("ErorrDialogPanel(Clone)/DialogPanel/Panel/ErrorText"));
			string log = Run.Lines("click ErorrDialogPanel(Clone)/DialogPanel/RightBtn", "frames 600");
			// recover_act must come before start_quest in the log.
			Assert.True(log.IndexOf("API = recover_act") < log.IndexOf("API = start_quest"));
			// The user holds 115 diamonds after the 5-diamond recovery.
			Assert.Equal(115, GameManager.diamond);
			Assert.Equal("Battle/Scenes/Battle", Scene);

			// User 100003 follows the same path but has too few diamonds, so the dialog offers a
			// purchase instead.
			Play("100003", "existingUserToken000000000000003", Run.ToQuestList, ToEventQuest, Win, AgainFromTheResult);
			Assert.Equal("ダイヤを購入", Run.Text("ErorrDialogPanel(Clone)/DialogPanel/RightBtn/Text"));
			Run.Lines("click ErorrDialogPanel(Clone)/DialogPanel/RightBtn", "run");
			Assert.Equal("Shop", Scene);
		}

		[Fact]
		public void PartyEditButtonGoesToSaviorAndBackToTheQuest()
		{
			Play("100001", "existingUserToken000000000000001", Run.ToQuestList, new[] { "send Canvas OnSelStage 1", "run",
				"click QuestListContent/SaviorListBtn1", "run", "click PartyMemberNode1/SaviorListBtn1", "run" });
			Assert.Equal("Savior", Scene);
			Run.Lines("click MainFooterPanel/BackBtn", "frames 100", "run");
			Assert.Equal("Quest", Scene);
			// ConfirmationPanel is found again, so the quest's confirmation is reopened on return.
			Assert.NotNull(Program.Lookup("ConfirmationPanel"));
		}

		[Fact]
		public void ResultSendsAFriendRequestToTheHelperAndGoesToTheNextQuest()
		{
			// The helper is chosen so that the result's second page lists them with a friend
			// button.
			Expedite(ToEventQuest, new[] { "click GuestContent/SaviorListBtn1", "run" }, Win, new[] { "send Canvas Page2Open", "run" });
			Assert.Equal("フレンド申請", Run.Text("SaviorListBtn4/FriendBtn/Text"));
			string log = Run.Lines("click SaviorListBtn4/FriendBtn", "frames 200");
			// The request is sent with type 1, and the button then reads as already requested.
			Assert.Matches("request_friend.php:param=\\{[^\n]*\"type\":1", log);
			Assert.Equal("申請済み", Run.Text("SaviorListBtn4/FriendBtn/Text"));
			Run.Lines("send Canvas NextQuest", "run");
			Assert.Equal("Quest", Scene);
			// NextQuest returns to the event quest list, which shows the event's quest.
			Assert.Equal("スライム祭り", Run.Text("EventQuestListContent/SaviorListBtn1/TitleTxt"));
		}

		[Fact]
		public void RetryChecksEnAgainAndOffersItsRecoveryFirst()
		{
			Expedite(ToEventQuest, Win, new[] { "click ReStartBtn", "run" });
			// 7 EN left for a quest of 15: the recovery is offered, not the retry
			Assert.NotNull(Program.Lookup("Canvas/DialogPanel"));
			// Program.Lookup throws for RetryDialog because the retry is not offered until EN is
			// enough.
			Assert.Throws<ArgumentException>(() => Program.Lookup("RetryDialog"));
			string log = Run.Lines("click EnRecoverDialog/OkBtn", "frames 200", "click EnRecoverEndDialog/OkBtn", "click ReStartBtn", "run");
			Assert.Contains("API = recover_act", log);
			// EN is full at 22 after the recovery, so the next ReStartBtn shows the retry dialog.
			Assert.Equal(22, GameManager.now_act);
			Run.Lines("click RetryDialog/OkBtn", "frames 100", "run");
			Assert.Equal("Quest", Scene);
			Assert.NotNull(Program.Lookup("ConfirmationPanel"));
		}
	}
}
