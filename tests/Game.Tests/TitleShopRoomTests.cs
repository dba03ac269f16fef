/*
 * Exercises the Title screen's takeover, re-download and movie, then the Shop, MyRoom,
 * ChangeBattle and Experiment scenes, each driven through Run helpers against the server from
 * ServerRun. The takeover tests share one sequence. IssueTransferId logs the seeded user in and
 * gets an ID for the password abc123 on DataBase's transfer page. NewDeviceTakeoverPage then
 * either starts a run or, with a server already up, calls Run.NewDataDir and boots from
 * Scenes.First, and opens the takeover page on Title. So the ID must be issued before the new
 * device is booted.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Title's takeover, re-download and movie; the Shop's lists; MyRoom, the older battle page and Experiment.</summary>
	public class TitleShopRoomTests : ServerRun
	{
		/// <summary>
		/// The text the takeover page puts in ErrorText for a wrong code or password; it is
		/// compared whole, line break included.
		/// </summary>
		const string WrongCodeMessage = "機種変更コード、またはパスワードが\n正しくないか、入力されていません。";

		/// <summary>
		/// True only for an object with exactly this name that is active in the hierarchy; a
		/// missing or inactive one gives false rather than the ArgumentException that
		/// Program.Lookup throws in the other tests.
		/// </summary>
		static bool Active(string name) { return Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == name); }

		static void LoginToMain()
		{
			Run.Login();
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("StartBtn");
			Assert.True(Run.Until(() => Scene == "Main"));
			Run.Frames(60);
		}

		/// <summary>The seeded user's transfer ID, issued on DataBase's transfer page with the password "abc123".</summary>
		static string IssueTransferId()
		{
			LoginToMain();
			Run.Lines("scene DataBase", "frames 60", "send Canvas TransferPage", "run", "type passInput abc123", "click okButton");
			// Waits for the ID text to fill, since it appears only after okButton is clicked.
			Assert.True(Run.Until(() => Run.Text("modelChangeIdText") != ""));
			Assert.Equal("abc123", Run.Text("modelChangePasswordText"));
			Assert.StartsWith("有効期限：", Run.Text("limitTimeText"));
			return Run.Text("modelChangeIdText");
		}

		/// <summary>A new device on the same server: an empty data folder booted to Title, the takeover page open.</summary>
		static void NewDeviceTakeoverPage()
		{
			// With no server yet a fresh run is started; otherwise the same server stays up and
			// only the data folder and the boot are redone.
			if (Run.Server == null) Run.Start();
			else
			{
				Run.NewDataDir();
				Program.Boot(Scenes.First);
			}
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("TransferBtn");
		}

		[Fact]
		public void TransferIdTakesTheAccountOverOnANewDevice()
		{
			string id = IssueTransferId();
			NewDeviceTakeoverPage();
			Run.Lines("type ChangeIdInput " + id, "type PassInput abc123", "click OkBtn");
			Assert.True(Run.Until(() => Active("SuccessDialog")));
			// The new device now holds the account the ID was issued for.
			Assert.Equal("100001", UserInfo.GetUserID());
			Run.Tap("SuccessDialog/OkBtn");
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("StartBtn");
			// Start may stop on Title for the legal agreement; if Title is still showing once the
			// engine settles, the agreement is sent by hand.
			Run.Until(() => Scene != "Title" || Engine.Settled);
			if (Scene == "Title") Program.Lookup("Canvas").SendMessage("OnTapAgreeLegal");
			// Waits for the rank text, since the header fills after Main loads; 3 and 5000 are the
			// taken-over account's rank and money.
			Assert.True(Run.Until(() => Scene == "Main" && Run.Text("MainHeaderPanel1/RankText") != ""));
			Assert.Equal("3", Run.Text("MainHeaderPanel1/RankText"));
			Assert.Equal("5000", Run.Text("MainHeaderPanel1/MoneyText"));
		}

		[Fact]
		public void WrongTakeoverPasswordShowsTheCodesMessage()
		{
			string id = IssueTransferId();
			NewDeviceTakeoverPage();
			string user = UserInfo.GetUserID();
			Run.Lines("type ChangeIdInput " + id, "type PassInput abc124", "click OkBtn");
			Assert.True(Run.Until(() => Active("ErrorText")));
			Assert.Equal(WrongCodeMessage, Run.Text("ErrorText"));
			// A failed takeover leaves the device's own user ID as it was.
			Assert.Equal(user, UserInfo.GetUserID());
		}

		[Fact]
		public void EmptyTakeoverFieldKeepsTheOkButtonOff()
		{
			NewDeviceTakeoverPage();
			// The ID field is filled and then emptied, so the button must turn off again, not
			// merely start off.
			Run.Lines("type ChangeIdInput abc", "type PassInput abc123", "type ChangeIdInput ");
			Assert.False(Program.Lookup("TakeoverInputDialogPanel/OkBtn").GetComponent<Button>().interactable);
			// Even a click on the disabled button sends no do_model_change.
			Assert.DoesNotContain("do_model_change", Run.Lines("click TakeoverInputDialogPanel/OkBtn", "run"));
		}

		[Fact]
		public void ReDownLoadClearsTheDownloadsAndTheNextStartDownloadsAgain()
		{
			Run.Start();
			Assert.True(Run.UntilScene("Title"));
			string user = UserInfo.GetUserID();
			Run.Tap("ReDownLoadBtn");
			Assert.True(Run.Until(() => Active("RightBtn")));
			Run.Tap("RightBtn");
			Assert.True(Run.Until(() => Active("ErrorText") && Run.Text("ErrorText").StartsWith("ファイルを削除しました。")));
			// The master database file is gone, but the user ID stays in PlayerPrefs.
			Assert.False(File.Exists(GameManager.masterdbpath));
			Assert.Equal(user, PlayerPrefs.GetString("userid"));
			Run.Restart();
			// After the restart the master resources are fetched again, and savior_mst has rows.
			Assert.Contains("resource/mst/", Run.Lines("run"));
			Assert.Equal("Title", Scene);
			Assert.NotEmpty(GameManager.GetSql("savior_mst"));
		}

		[Fact]
		public void OpeningMovieReturnsToTitleWhenItEndsOrIsSkipped()
		{
			Run.Start();
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("MovieBtn");
			Assert.True(Run.Until(() => Scene == "MovieViewer"));
			// On the first play nothing is tapped: the movie ends by itself and returns to Title.
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("MovieBtn");
			Assert.True(Run.Until(() => Scene == "MovieViewer" && Active("SkipBtn")));
			Run.Tap("SkipBtn");
			Assert.True(Run.Until(() => Scene == "Title"));
		}

		[Fact]
		public void ShopListsTheMastersItemsAndBgmAndPlaysASample()
		{
			LoginToMain();
			Run.Lines("scene Shop", "run", "click ShopItemBtn", "click ShopBgmBtn", "frames 20");
			// Item rows are numbered from 1 in the master's order; row 1 costs 5.
			Assert.Equal(new[] { "ENドリンク", "ポーション×5" }, new[] { 1, 2 }.Select(i => Run.Text("ItemContent/SaviorListBtn" + i + "/ItemTxt")));
			Assert.Equal("5", Run.Text("ItemContent/SaviorListBtn1/CostImg/PriceText"));
			// BGM 3 is on sale; 1 and 2 are bought (get_bgm), so they show no buy button
			Assert.Equal("星降る夜", Run.Text("BgmContent/SaviorListBtn1/BgmTxt"));
			Assert.NotNull(Program.Lookup("BgmContent/SaviorListBtn1/OkBtn"));
			Assert.Throws<ArgumentException>(() => Program.Lookup("BgmContent/SaviorListBtn2/OkBtn"));
			// The play button toggles: the first tap plays bgm02, the second stops it and clears
			// mpBgm.
			Run.Tap("SaviorListBtn2/Play＿StopBtn");
			Assert.Equal("bgm02", GameManager.mpBgm.name);
			Run.Frames(20);
			Run.Tap("SaviorListBtn2/Play＿StopBtn");
			Assert.Null(GameManager.mpBgm);
		}

		[Fact]
		public void MyRoomPagesSwitchAndItsRoutesLoadTheirScenes()
		{
			LoginToMain();
			Run.Lines("scene MyRoom", "frames 60");
			Assert.True(Active("MyRoomPanel"));
			foreach (string[] page in new[] { new[] { "PartyMemberPage1", "PartyPanel" }, new[] { "SaviorLevelUpPage", "SaviorLevelUpPanel" },
				new[] { "SaviorEvolutionUpPage", "SaviorEvolutionUpPanel" }, new[] { "SaviorExplanationPage", "SaviorExplanationPanel" },
				new[] { "SaviorCommunityPage", "CommunityPanel" }, new[] { "UpRizarudoPage", "UpRizarudoPanel" } })
			{
				// Each page message shows its panel and hides MyRoomPanel.
				Run.Lines("send Canvas " + page[0], "frames 30");
				Assert.True(Active(page[1]), page[1]);
				Assert.False(Active("MyRoomPanel"));
			}
			// SelectReturn: the shop, the summons after the purchase button, the battle after the party button, else the room
			foreach (string[] route in new[] { new[] { "-1", "SelectShopReturn", "Shop" }, new[] { ((int)ClickDecision.BACK.PURCHASE_BTN).ToString(), "SelectShopReturn", "Gatya" },
				new[] { ((int)ClickDecision.BACK.CHANGEBATTLE_BTN).ToString(), "SelectPartyPage", "Battle" }, new[] { "0", "SelectPartyPage", "MyRoom" } })
			{
				// MyRoom is reloaded for each route, and the OnClick value is sent before the
				// route message that chooses by it.
				Run.Lines("scene MyRoom", "frames 10", "send Canvas OnClick " + route[0], "send Canvas " + route[1]);
				Assert.True(Run.Until(() => Scene == route[2] && Engine.Settled, 600), route[2]);
			}
		}

		[Fact]
		public void ChangeBattlePagesSwitchOnTheirButtonsAndFlicks()
		{
			Run.Scene("ChangeBattle");
			Run.Frames(2);
			Assert.True(Active("BattlePanel"));
			Assert.False(Active("CommandImg 11"));
			Run.Lines("send Canvas BattleCommandPage11");
			Assert.True(Active("CommandImg 11"));
			// A flick up closes command page 11 again.
			Run.Lines("send Player OnFlickUp");
			Assert.False(Active("CommandImg 11"));
			Run.Lines("send Canvas BattleWithdrawalDialogPage");
			Assert.True(Active("WithdrawalDialog"));
			Run.Lines("send Canvas BattleWithdrawalDialogPage1");
			Assert.False(Active("WithdrawalDialog"));
		}

		[Fact]
		public void ExperimentPlaysItsSoundsDownloadsAVoiceAndLoadsTitle()
		{
			Run.Start("Experiment");
			Run.Frames(2);
			Run.Tap("ExperimentBtn");
			Assert.True(Active("se/se001_#000"));
			// The sound test runs until the log shows a timeout within 100 frames.
			Assert.Contains("<<< TIMEOUT >>>", Run.Lines("frames 100"));
			Run.Lines("send Canvas ezdl bgm29", "run");
			// ezdl saves a voice under persistentDataPath in data/voice, and an unknown name logs
			// a 404 error instead.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "data/voice/bgm29.android.unity3d")));
			Assert.Contains("ezdl:#05:Error=404", Run.Lines("send Canvas ezdl nosuchvoice", "run"));
			Run.Lines("send Canvas LoadScene", "run");
			Assert.Equal("Title", Scene);
		}
	}
}
