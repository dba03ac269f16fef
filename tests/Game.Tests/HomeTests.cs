/*
 * Logs in seeded users, returns to Main and checks its header, banner carousel, present notice, EN
 * recovery and footer navigation. Each check reads UI text, the captured log or the active scene
 * name. Each test's later Run.Lines calls continue the session that the Home helper opened.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The home screen (Main) after a returning player's login: header, banners, presents, EN, the footer and help.</summary>
	public class HomeTests : ServerRun
	{
		/// <summary>Logs in as a seeded user and comes back to Main from the news that the first visit opens.</summary>
		static string Home(string user)
		{
			Run.Login(user, "existingUserToken000000000000" + user.Substring(3));
			// The first BackBtn leaves the news that opens on arrival at Main, and 200 frames let
			// Main settle.
			return Run.Lines("run", "click StartBtn", "frames 300", "click MainFooterPanel/BackBtn", "frames 200");
		}

		/// <summary>
		/// The current-page dot is moved among its siblings, so its index in DotsPanel is the shown
		/// banner's position, starting at 0.
		/// </summary>
		static int Dot { get { return Program.Lookup("DotsPanel/CurDotImg").transform.GetSiblingIndex(); } }

		[Fact]
		public void MainShowsTheHeaderBannersAndPresentsAndTheBannersLead()
		{
			string log = Home("100001");
			Assert.Equal("3", Run.Text("MainHeaderPanel1/RankText"));
			Assert.Equal("5000", Run.Text("MainHeaderPanel1/MoneyText"));
			Assert.Equal("120", Run.Text("MainHeaderPanel1/DiaText"));
			// EN is full at 22 of 22; StartsWith skips the timer that follows.
			Assert.StartsWith("22/22", Run.Text("ENBtn/ENText"));
			Assert.Contains("API = count_presentbox", log);
			Assert.True(Program.Lookup("CheckImg").activeSelf);
			Assert.Equal(3, GameManager.GetSql("get_top_banner").Count);
			// the summon banner first (priority), then the event's; the dot follows
			Run.Tap("BannerFrame/NextBtn");
			Assert.Equal(1, Dot);
			Run.Tap("BannerFrame/PrevBtn");
			Assert.Equal(0, Dot);
			Run.Lines("click BannerFrame/BannerImg", "frames 200");
			Assert.Equal("Gatya", Scene);
			// BackContents records that Gatya was entered from the banner.
			Assert.Equal("BannerSummon", GameManager.BackContents);
			// After returning from Gatya, NextBtn moves to the event banner, and that banner opens
			// Quest.
			Run.Lines("click MainFooterPanel/BackBtn", "frames 200", "click BannerFrame/NextBtn", "click BannerFrame/BannerImg", "frames 200");
			Assert.Equal("Quest", Scene);
		}

		[Fact]
		public void PresentsOverTheLimitLeadToThePresentPage()
		{
			// User 100093 has presents at the limit, so the notice appears on arrival and the Home
			// helper's news path is not used.
			Run.Login("100093", "existingUserToken000000000000093");
			Run.Lines("run", "click StartBtn", "frames 300");
			Assert.Equal("プレゼントが100件たまっています。\nプレゼントを受け取って下さい", Run.Text("ErrorText"));
			Run.Lines("click ErorrDialogPanel(Clone)/DialogPanel/CenterBtn", "frames 200");
			// The dialog's centre button goes to the present list in DataBase, where the first
			// present is diamonds.
			Assert.Equal("DataBase", Scene);
			Assert.Equal("ダイヤ", Run.Text("PresentListNode1/NameTxt"));
		}

		[Fact]
		public void EnRecoveryTakesDiamondsAndFillsEn()
		{
			Home("100091");
			// User 100091 starts with 3 of 22 EN.
			Assert.StartsWith("3/22", Run.Text("ENBtn/ENText"));
			string log = Run.Lines("click MainHeaderPanel1/ENBtn", "frames 30", "click ErorrDialogPanel(Clone)/DialogPanel/RightBtn", "frames 100");
			Assert.Contains("API = recover_act", log);
			Assert.Equal("115", Run.Text("MainHeaderPanel1/DiaText"));
			// After the recovery, EN is full and its timer reads 0:00.
			Assert.Equal("22/22(0:00)", Run.Text("ENBtn/ENText"));
		}

		[Fact]
		public void EnRecoveryWithoutDiamondsGoesToTheShop()
		{
			Home("100092");
			Run.Lines("click MainHeaderPanel1/ENBtn", "frames 30");
			// Without enough diamonds, the dialog's right button offers to buy diamonds instead of
			// recovering.
			Assert.Equal("ダイヤを購入", Run.Text("DialogPanel/RightBtn/Text"));
			string log = Run.Lines("click ErorrDialogPanel(Clone)/DialogPanel/RightBtn", "frames 100");
			// No recover_act is sent, and the right button leads to the Shop.
			Assert.DoesNotContain("recover_act", log);
			Assert.Equal("Shop", Scene);
		}

		[Fact]
		public void FooterButtonsReachTheirScenesAndHelpShowsTheirPages()
		{
			Home("100091");
			// Each row holds the footer button, the scene it opens and the end of its help page's
			// URL.
			string[][] menus = { new[] { "GatyaBtn", "Gatya", "sublist.php?id=4" }, new[] { "SaviorBtn", "Savior", "sublist.php?id=2" },
				new[] { "DataBaseBtn", "DataBase", "sublist.php?id=99" }, new[] { "EpicBtn", "Quest", "detail.php?id=101" } };
			foreach (string[] menu in menus)
			{
				Run.Lines("click MenuFooterPanel2/" + menu[0], "frames 200", "click MainFooterPanel/HelpBtn");
				Assert.Equal(menu[1], Scene);
				// HelpBtn opens help for the current scene, so each scene's own help page is
				// checked.
				Assert.EndsWith("/static/help/" + menu[2], Program.Lookup("HelpMainTxt").GetComponent<WebView>().url);
				// BackBtn is clicked and allowed 200 frames before the next row's footer button.
				Run.Lines("click MainFooterPanel/BackBtn", "frames 200");
			}
		}
	}
}
