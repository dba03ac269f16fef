using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A new player's tutorial from the first start to home, and reading a story, by the typed lines of the start.</summary>
	public class TutorialTests : ServerRun
	{
		static readonly string[] ToFirstStory = { "run", "click StartBtn", "run", "send Canvas OnTapAgreeLegal", "frames 200" };

		/// <summary>Story 1, the tutorial battle (18 attacks, then the tap on the result), story 2: up to the nickname.</summary>
		static readonly string[] ToNickname = new[] { "touch", "frames 60", "touch", "frames 60", "touch", "frames 400", "click TutorialPanelPop(Clone)/CloseBtn" }
			.Concat(Enumerable.Repeat(new[] { "click UIWindowCommand/Panel1", "frames 300" }, 18).SelectMany(a => a))
			.Concat(new[] { "frames 300", "click Canvas/Screen", "frames 300", "touch", "frames 60", "touch", "frames 60", "touch", "frames 200" }).ToArray();

		/// <summary>From the nickname's story on: the leader, the free summon, the scout, the party edit, the last story.</summary>
		static readonly string[] ToMain = { "type NicknameDialog(Clone)/InputField ユウキ", "click NicknameDialog(Clone)/OkBtn", "frames 200",
			"touch", "frames 60", "touch", "frames 60", "touch", "frames 200",
			"click SystemTutorialAdvCanvas2(Clone)/NextBtn", "frames 5", "click SystemTutorialAdvCanvas2(Clone)/NextBtn", "frames 30",
			"click TutoralLeader/LeaderBtn 2", "click LeaderPanel 2/DecisionBtn", "frames 5", "click ConfirmationDialog/YesBtn", "frames 200",
			"click SystemTutorialAdvCanvas2(Clone)/NextBtn", "frames 200", "click ErorrDialogPanel(Clone)/DialogPanel/CenterBtn", "frames 500",
			"click etcList 1", "frames 200", "click SystemTutorialAdvCanvas2(Clone)/NextBtn", "frames 100",
			"click TutorialPanelPop4(Clone)/CloseBtn", "frames 60", "click ErorrDialogPanel(Clone)/DialogPanel/CenterBtn", "frames 60",
			"type angelInputField 10", "send Canvas FreePanelPage2", "frames 10", "send Canvas TapExecScout", "frames 300", "click OkBtn", "frames 200",
			"click SystemTutorialAdvCanvas2(Clone)/NextBtn", "frames 200", "click TutorialPanelPop5(Clone)/CloseBtn", "send Canvas PartyMemberPage", "frames 100",
			"click MainImg/SaviorListBtn3", "frames 100", "click SaviorListContent/SaviorListBtn1", "frames 100",
			"click MainFooterPanel/BackBtn", "frames 300", "click SystemTutorialAdvCanvas2(Clone)/NextBtn", "frames 300" };

		[Fact]
		public void NewPlayerPlaysTheTutorialToMainAndStartsAgainAtMain()
		{
			Run.Start();
			Run.Lines(ToFirstStory.Concat(ToNickname).ToArray());
			// an empty nickname is not taken: the dialog stays and nothing is sent
			string empty = Run.Lines("click NicknameDialog(Clone)/OkBtn", "frames 30");
			Assert.DoesNotContain("create_user", empty);
			Assert.NotEqual(3, GameManager.gamestatus);
			Program.Lookup("NicknameDialog(Clone)/OkBtn");
			string log = Run.Lines(ToMain);
			Assert.Contains("\"nickname\":\"ユウキ\"", log.Split('\n').First(l => l.Contains("create_user.php")));
			Assert.Contains("API = do_summon", log);
			Assert.Contains("API = do_scout", log);
			Assert.Contains("API = update_deck", log);
			Assert.Contains("LoadScene Main", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal(1, PlayerPrefs.GetInt(MyPagePopups.TUTORIAL_END));

			// a second start: the server's user has finished the tutorial and holds the nickname
			Run.Restart();
			log = Run.Lines("run", "click StartBtn", "frames 300");
			Assert.False(GameManager.isTutorial);
			Assert.Equal("ユウキ", GameManager.nickname);
			Assert.DoesNotContain("BattleStory", log);
			Assert.Contains("LoadScene Main", log);
		}

		/// <summary>A returning player taps the quest map from home: the open stage's story is new to them.</summary>
		static string ToStory()
		{
			Run.Login();
			return Run.Lines(Run.ToQuestList.Take(7).Concat(new[] { "frames 300" }).ToArray());
		}

		[Fact]
		public void StoryShowsEachLineAdvancesOnTapsIsRecordedAndReturns()
		{
			string log = ToStory();
			Assert.Contains("API = update_scenario", log);
			Assert.NotNull(GameManager.GetSqlOne("get_scenario", "scenario_id = 10201"));
			Assert.Equal("", Run.Text("Canvas/talkCh"));
			Assert.Equal("森の入口で何かが待っている。", Run.Text("Canvas/talkN0"));
			Run.Lines("touch", "frames 200");
			Assert.Equal("ベル", Run.Text("Canvas/talkCh"));
			Assert.Equal("気をつけて進もう。", Run.Text("Canvas/talkN0"));
			Assert.Equal("森の入口で何かが待っている。", Run.Text("Canvas/histN0"));
			Run.Lines("frames 100");
			Assert.Equal("BattleStory", Scene);
			Run.Lines("touch", "frames 100");
			Assert.Equal("Main", Scene);
		}

		[Fact]
		public void SkipEndsTheStory()
		{
			ToStory();
			Run.Lines("click skipBtn", "frames 100");
			Assert.Equal("Main", Scene);
		}
	}
}
