/*
 * Drives battles as typed command lines through the Run helper and checks the printed log, the
 * current Scene, GameManager fields and which objects are active. Play logs a seeded user in, goes
 * to the quest list and appends the test's lines. Game state carries across Run calls within one
 * test, so each later Run.Lines continues from wherever the previous lines left the scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>Fights reached from Main by the typed commands a tester would use, against the server stand-in.</summary>
	public class BattleTests : ServerRun
	{
		/// <summary>Logs in as a seeded finished user and opens the quest list, then runs the lines; returns what the game printed.</summary>
		static string Play(string userId, string token, params string[] lines)
		{
			Run.Login(userId, token);
			// Run.ToQuestList runs first, so the lines passed in always start from the quest list
			// screen.
			return Run.Lines(Run.ToQuestList.Concat(lines).ToArray());
		}

		/// <summary>
		/// Boss opens the first listed quest and waits 600 frames for the battle to load. Attack
		/// taps the first command panel and waits 400 frames for the turn to play out.
		/// </summary>
		static readonly string[] Boss = { "click QuestListContent/SaviorListBtn1", "run", "send Canvas OnTapQuestStart", "frames 600" };
		static readonly string[] Attack = { "click UIWindowCommand/Panel1", "frames 400" };

		[Fact]
		public void FightToAWinCallsFinishQuest()
		{
			string log = Play("100001", "existingUserToken000000000000001",
				"send Canvas OnSelStage 1", "run", "click QuestListContent/SaviorListBtn1", "run", "send Canvas OnTapQuestStart", "frames 600",
				"click UIWindowCommand/Panel1", "frames 400",
				"click UIWindowCommand/Panel3", "frames 60", "click UIWindowCommand/Panel1", "frames 30", "click UIButtonActionOK", "frames 400",
				"click UIWindowCommand/Panel2", "frames 400",
				"click UIButtonAuto", "frames 1500", "click Canvas/Screen", "frames 300", "frames 60");
			Assert.Contains("スライムに", log);
			// The damage number is matched only in full-width digits.
			Assert.Matches("(アリア|シオン|ベル)に[０-９]+のダメージ！", log);
			Assert.Contains("API = finish_quest", log);
			Assert.Equal("Rizarudo", Scene);
			Assert.DoesNotContain("Exception:", log);
			// the result's first-clear and mission-clear dialogs open and close with their pages
			foreach (string dialog in new[] { "FirstClear", "MissionClear" })
			{
				Run.Lines("send Canvas " + dialog + "DialogPage");
				Assert.NotNull(Program.Lookup(dialog + "Dialog"));
				Run.Lines("send Canvas " + dialog + "DialogEndPage");
				// Lookup throws ArgumentException for an object that is not in the scene, which is
				// how the closed dialog is detected.
				Assert.Throws<ArgumentException>(() => Program.Lookup(dialog + "Dialog"));
			}
		}

		/// <summary>Attacks the boss of quest 10201 until the party falls and the lose dialog asks to continue; then taps continue.</summary>
		static string LoseThenContinue(string userId, string token)
		{
			string log = Play(userId, token, Boss);
			// At most 12 attack rounds are tried. The loop stops as soon as an active RightBtn
			// appears, the button that the last line then taps to continue.
			for (int i = 0; i < 12 && !Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == "RightBtn"); i++)
				log += Run.Lines(Attack);
			return log + Run.Lines("frames 60", "click DialogPanel/RightBtn", "frames 400");
		}

		[Fact]
		public void LossOffersContinueForDiamondsElseTheShop()
		{
			string log = LoseThenContinue("100001", "existingUserToken000000000000001");
			Assert.Contains("リーダーが倒れた……", log);
			Assert.Contains("/1.0/continue_quest.php", log);
			// User 100001 shows 120 diamonds elsewhere in these tests, so 117 means the continue
			// took 3 and the battle resumed with its command window.
			Assert.Equal(117, GameManager.diamond);
			Assert.Equal("Battle/Scenes/Battle", Scene);
			Assert.True(Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == "UIWindowCommand"));

			log = LoseThenContinue("100003", "existingUserToken000000000000003");
			Assert.Contains("リーダーが倒れた……", log);
			// User 100003 follows the same path, but continue_quest is never called and the game
			// moves to the Shop.
			Assert.DoesNotContain("/1.0/continue_quest.php", log);
			Assert.Equal("Shop", Scene);
		}

		[Fact]
		public void PauseStopsTheTurnAndSettingsAreSentWithUpdateSetting()
		{
			string log = Play("100001", "existingUserToken000000000000001",
				"send Canvas OnSelStage 1", "run", "click QuestListContent/SaviorListBtn1", "run", "send Canvas OnTapQuestStart", "frames 600",
				"click UIButtonPause", "frames 400");
			Assert.Equal(0f, Time.timeScale);
			// No GetBattleMessage line shows that no turn ran during the 400 paused frames.
			Assert.DoesNotContain("GetBattleMessage:", log);
			string more = Run.Lines("click PausePanel(Clone)/OptionBtn", "send SettingPanel(Clone)/BGMSlider set_value 40",
				"send SettingPanel(Clone)/VoiceSlider set_value 20", "click BattleEffectPanel/PushOffBtn", "click SettingPanel(Clone)/BackBtn",
				"frames 30");
			// Opening and leaving the settings panel keeps the game paused.
			Assert.Equal(0f, Time.timeScale);
			more += Run.Lines("click PausePanel(Clone)/ExitBtn", "click UIWindowCommand/Panel1", "frames 400");
			// The regex keeps the match on the single update_setting line, and that line must
			// carry bgm 40.
			Assert.Matches("update_setting.php:param=\\{[^\n]*\"bgm\":40", more);
			Assert.Contains("\"voice\":20", more);
			Assert.Contains("GetBattleMessage:スライムに", more);
		}
	}
}
