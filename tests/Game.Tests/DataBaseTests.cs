/*
 * Exercises the DataBase menu pages by typed commands: presents, missions, memorial stories, the
 * unit dictionary, items, friends, the profile, settings and web pages. Results are checked in the
 * local tables read through GetSql and GetSqlOne, in on-screen texts and in API calls printed to
 * the log. Play logs in, taps start and jumps straight to the DataBase scene before running the
 * test's lines. The seeded user starts with 5000 gold, 120 diamonds and 5 potions, so the expected
 * numbers below are that start plus or minus what a page handed over.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The DataBase menu's pages reached by the typed commands a tester would use, as the seeded user 100001.</summary>
	public class DataBaseTests : ServerRun
	{
		/// <summary>Logs in, goes to DataBase and runs the lines; returns what the game printed.</summary>
		static string Play(params string[] lines)
		{
			Run.Login();
			// The scene command skips the menus and loads DataBase directly, after 300 frames for
			// the login to reach its first screen.
			return Run.Lines(new[] { "run", "click StartBtn", "frames 300", "scene DataBase", "frames 60" }.Concat(lines).ToArray());
		}

		static int Potions()
		{
			// Reads the count of item 1 from get_item. The cast expects the row to exist with an
			// int num.
			return (int)GameManager.GetSqlOne("get_item", "item_id = 1")["num"];
		}

		[Fact]
		public void PresentsAreReceivedOneThenAllAndLandInTheUserTables()
		{
			string log = Play("send Canvas PresentPage", "run");
			// the diamonds whose time is up are not offered
			Assert.Equal(new[] { "ルナ", "ゴールド", "ポーション" }, Enumerable.Range(1, 3).Select(i => Run.Text("PresentListNode" + i + "/NameTxt")));
			Assert.Throws<System.ArgumentException>(() => Program.Lookup("PresentListContent/PresentListNode4"));
			log += Run.Lines("click PresentListContent/PresentListNode3", "run");
			// Receiving the third present alone moves potions from 5 to 7 and leaves two nodes
			// active.
			Assert.Equal(7, Potions());
			Assert.Equal(2, Engine.SceneObjects().Count(g => g.activeInHierarchy && g.name.StartsWith("PresentListNode")));
			// Receiving the rest raises gold from 5000 to 6000 and adds unit 400. Diamonds stay at
			// 120, and the presentbox table ends empty.
			log += Run.Lines("send Canvas ReceiveDialogPage3", "run");
			Assert.Equal(6000, GameManager.gold);
			Assert.Equal(120, GameManager.diamond);
			Assert.Contains(GameManager.GetSql("get_savior"), s => (int)s["unit_id"] == 400);
			Assert.Empty(GameManager.GetSql("get_presentbox"));
			Assert.DoesNotContain("Exception:", log);
		}

		[Fact]
		public void AnExpiredPresentIsNotGivenWhenAskedFor()
		{
			Play("send Canvas PresentPage", "run");
			ChangeDataBase db = GameObject.Find("Canvas").GetComponent<ChangeDataBase>();
			// Skips the list and hands receivePresentbox the expired present 4 directly, in the
			// present_data shape it reads.
			Hashtable prm = new Hashtable { { "present_data", new List<Hashtable> { new Hashtable { { "present_id", 4 } } } } };
			db.StartCoroutine(db.receivePresentbox(prm));
			Run.Lines("run");
			// Diamonds still at 120 show that the expired present gave nothing.
			Assert.Equal(120, GameManager.diamond);
		}

		[Fact]
		public void MissionAndAchievementRewardsAreReceivedOneThenAll()
		{
			string log = Play("send Canvas AchievementPage", "run");
			// The first node can be claimed, while the second shows progress 1/3 in place of the
			// receive label.
			Assert.Equal("受取る", Run.Text("AchievementListScrollView1/AchievementListContent/AchievementListNode1/OkBtn/Text"));
			Assert.Equal("1/3", Run.Text("AchievementListScrollView1/AchievementListContent/AchievementListNode2/OkBtn/Text"));
			log += Run.Lines("click AchievementListNode1/OkBtn", "run");
			// Claiming node 1 adds 5 diamonds, from 120 to 125.
			Assert.Equal(125, GameManager.diamond);
			log += Run.Lines("send Canvas AchievementDialog1EndPage", "send Canvas AchievementPage1", "run", "send Canvas AchievementReceiptAllPage", "run");
			// Receiving all from AchievementPage1 adds 500 gold, from 5000 to 5500, and 3 potions,
			// from 5 to 8.
			Assert.Equal(5500, GameManager.gold);
			Assert.Equal(8, Potions());
			Assert.Equal("1/5", Run.Text("AchievementListScrollView2/AchievementListContent/AchievementListNode1/OkBtn/Text"));
			Assert.DoesNotContain("Exception:", log);
		}

		[Fact]
		public void AStoryOfTheMemorialReplaysAndComesBack()
		{
			string log = Play("send Canvas MemorialPage", "run", "click AreaListContent/MemorialAreaBtn1", "run",
				"click StageListContent/MemorialStageBtn1", "run", "send Canvas OnSkip", "run");
			// The story scene was loaded, and after OnSkip the game is back in DataBase.
			Assert.Contains("LoadScene BattleStory", log);
			Assert.Equal("DataBase", Scene);
			Assert.Equal("街はずれ", Run.Text("StageListContent/MemorialStageBtn1/StagePanel/StageName"));
			Assert.DoesNotContain("Exception:", log);
			// the read after the first is recorded once: a second replay sends nothing
			Assert.Contains("\"scenario_id\":10101,\"status\":2", log);
			Assert.DoesNotContain("update_scenario", Run.Lines("click StageListContent/MemorialStageBtn1", "run", "send Canvas OnSkip", "run"));
		}

		[Fact]
		public void TheDictionaryShowsTheChosenUnit()
		{
			string log = Play("send Canvas SaviorPage", "run", "click SaviorListContent/SaviorListBtn1", "run", "click UnitListContent/SaviorListBtn2", "run");
			Assert.Contains("API = set_savior_dictionary", log);
			// Picking the second unit in the list stores unit 101 as the choice for savior 1.
			Assert.Equal(101, (int)GameManager.GetSqlOne("get_savior_dictionary", "savior_id = 1")["select_unit_id"]);
			Assert.DoesNotContain("Exception:", log);
		}

		static string Sell(string count)
		{
			// Opens the first item, types the count into SaleInputField, checks it and confirms
			// the sale. The count is passed as text, so bad values can be tried.
			return Play("send Canvas PossessionPage", "run", "send Canvas ItemPage", "run", "click ItemListContent/ItemListBtn1", "run",
				"click ItemMainPanel/SellBtn", "run", "type SaleInputField " + count, "send Canvas SellValueCheck", "run", "send Canvas SellEndPage", "run");
		}

		[Fact]
		public void SellingItemsAddsTheirPrice()
		{
			string log = Sell("2");
			// Selling 2 of 5 leaves 3 and adds 100 gold, from 5000 to 5100, so each sells for 50.
			Assert.Equal(5100, GameManager.gold);
			Assert.Equal("3", Run.Text("ItemListContent/ItemListBtn1/NumText"));
			Assert.DoesNotContain("Exception:", log);
		}

		[Fact]
		public void ACountOf0IsNotSold()
		{
			Sell("0");
			// A count of 0 is refused with this message, and neither gold nor potions change.
			Assert.Equal("売却する数が正しくありません。", Run.Text("ErrorText"));
			Assert.Equal(5000, GameManager.gold);
			Assert.Equal(5, Potions());
		}

		[Fact]
		public void FriendsAreRemovedApprovedAndAsked()
		{
			string log = Play("send Canvas FriendMainPage", "run", "send Canvas FriendListPage", "run",
				"click FriendListContent/SaviorListBtn1/ReleaseBtn", "run", "send Canvas TapRereaseButton", "run",
				"send Canvas FriendUnapprovedPage", "run", "click UnapprovedListContent/SaviorListBtn1/OkBtn", "run", "click friendOkDialogButton", "run",
				"send Canvas FriendApplyingPage", "run", "click ApplyingListContent/SaviorListBtn1/CancelBtn", "run", "send Canvas TapNgRequestButton", "run",
				"send Canvas FriendMainPage", "run", "send Canvas FriendSearchPage", "run", "type searchId 100005", "send Canvas FriendSearch", "run", "click layout/SaviorListBtn1", "run",
				"send Canvas TapRequestButton", "run", "send Canvas FriendMainPage", "run");
			// 100003 removed, 100004 approved, the request to 100005 taken back and sent again
			Assert.Equal(new[] { 100004 }, GameManager.GetSql("get_friend", "ref = 0").Select(f => (int)((Hashtable)f["other_user_structure"])["user_id"]));
			Assert.Empty(GameManager.GetSql("get_friend_wait", "ref = 0"));
			Assert.Equal(new[] { 100005 }, GameManager.GetSql("get_friend_request", "ref = 0").Select(f => (int)((Hashtable)f["other_user_structure"])["user_id"]));
			// Exactly two request_friend calls must appear in the log.
			Assert.Equal(2, Regex.Matches(log, "API = request_friend").Count);
			Assert.DoesNotContain("Exception:", log);
		}

		[Fact]
		public void RefusingARequestMakesNoFriend()
		{
			Play("send Canvas FriendMainPage", "run", "send Canvas FriendUnapprovedPage", "run",
				"click UnapprovedListContent/SaviorListBtn1/NoBtn", "run", "click friendNgDialogButton", "run");
			// Refusing empties the waiting list and leaves the one friend already in get_friend.
			Assert.Empty(GameManager.GetSql("get_friend_wait", "ref = 0"));
			Assert.Single(GameManager.GetSql("get_friend", "ref = 0"));
		}

		[Fact]
		public void AnUnknownIdShowsTheServersMessage()
		{
			Play("send Canvas FriendMainPage", "run", "send Canvas FriendSearchPage", "run", "type searchId 999999", "send Canvas FriendSearch", "run");
			// An id the server does not know shows the server's message in ErrorText.
			Assert.Equal("該当するユーザーが見つかりません。", Run.Text("ErrorText"));
		}

		[Fact]
		public void TheProfileIsShownRenamedAndItsHomeBgmChosen()
		{
			string log = Play("send Canvas UserMenuPage", "run", "send Canvas UserPage", "run");
			Assert.Equal("テスト隊長", Run.Text("NameTxt"));
			Assert.Equal("よろしく", Run.Text("UserComment"));
			log += Run.Lines("send Canvas UserNamePage", "type InputField 新しい隊長", "send Canvas UpdateNickname", "run",
				"send Canvas SelectBGMPage 1", "send Canvas OnBgmSelected 2", "send Canvas SelectBGMEndPage", "run");
			Assert.Equal("新しい隊長", Run.Text("NameTxt"));
			// Choosing BGM entry 2 sets the home BGM to bgm01, and its title is shown.
			Assert.Equal("はじまりの朝", Run.Text("HomeBGMTxt"));
			Assert.Equal("bgm01", GameManager.home_bgm);
			Assert.DoesNotContain("Exception:", log);
		}

		[Fact]
		public void AnEmptyNameIsNotSent()
		{
			// Typing with no text leaves the field empty, and no update_nickname call may reach
			// the log.
			string log = Play("send Canvas UserMenuPage", "run", "send Canvas UserPage", "run", "send Canvas UserNamePage", "type InputField", "send Canvas UpdateNickname", "frames 30");
			Assert.Equal("プレイヤー名を入力して下さい。", Run.Text("ErrorText"));
			Assert.DoesNotContain("update_nickname", log);
		}

		[Fact]
		public void SettingsAreSentAndShownAgainAfterARestart()
		{
			string log = Play("send Canvas UserMenuPage", "run", "send Canvas SettingPage", "run", "send BGMSlider set_value 40", "send VoiceSlider set_value 20",
				"click FastBtn", "click AutoBattlePanel/PushOnBtn", "click BattleEffectPanel/PushOffBtn", "click MainFooterPanel/BackBtn", "frames 60");
			Assert.Contains("update_setting.php", log);
			// After the restart, the settings page must show what was sent, read back from the
			// sliders and the GameManager fields.
			Run.Restart();
			Run.Lines("run", "click StartBtn", "frames 300", "scene DataBase", "frames 60", "send Canvas UserMenuPage", "run", "send Canvas SettingPage", "run");
			Assert.Equal(40, GameObject.Find("BGMSlider").GetComponent<Slider>().value);
			Assert.Equal(20, GameObject.Find("VoiceSlider").GetComponent<Slider>().value);
			// FastBtn, auto on and effect off give text_speed 1, auto_battle 1 and battle_effect
			// 0.
			Assert.Equal(new[] { 1, 1, 0 }, new[] { GameManager.text_speed, GameManager.auto_battle, GameManager.battle_effect });
		}

		[Fact]
		public void TheWebPagesOpen()
		{
			string log = Play("send Canvas CreditPage", "send Canvas CreditEndPage", "send Canvas AgreementPage", "send Canvas AgreementEndPage",
				"send Canvas HelpPage", "send Canvas HelpEndPage", "send Canvas SupportPage", "send Canvas SupportEndPage",
				"send Canvas PrivacyPolicyPage", "send Canvas PrivacyPolicyEndPage", "send Canvas NotificationPage");
			// Each page name must appear in a WebView Load line of the log.
			foreach (string page in new[] { "news", "credit", "legal", "help", "faq", "policy" })
				Assert.Contains("WebView Load https://v1web.game-site.example/static/" + page + "/", log);
			Assert.DoesNotContain("Exception:", log);
		}
	}
}
