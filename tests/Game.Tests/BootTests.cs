/*
 * Boots the game from its first scene and checks the download, login and error-dialog paths,
 * steering server answers through Run.Server before a Restart. FirstStart is the shared setup: it
 * starts fresh and waits for Title, so each later Restart boots over the data that the first start
 * downloaded.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The boot path from the start program's first scene, against the server stand-in.</summary>
	public class BootTests : ServerRun
	{
		static void FirstStart()
		{
			Run.Start();
			Assert.True(Run.UntilScene("Title"));
		}

		[Fact]
		public void FirstStartDownloadsTheMastersAndShowsTitle()
		{
			FirstStart();
			Assert.Equal(Application.version, Run.Text("VerTxt2"));
			Assert.NotEqual("", UserInfo.GetUserID());
			Assert.NotEmpty(GameManager.GetSql("savior_mst"));
			Assert.NotEmpty(GameManager.GetSql("quest_mst"));
			// The DOWNLOADED pref must read 1 once the masters are stored.
			Assert.Equal(1, PlayerPrefs.GetInt(OHDefines.DOWNLOADED));
		}

		[Fact]
		public void StartLeadsANewUserToTheFirstStory()
		{
			FirstStart();
			Run.Tap("StartBtn");
			// Waits until the scene leaves Title or the engine settles. If the scene is still
			// Title, the legal agreement is waiting and is accepted by message.
			Run.Until(() => Scene != "Title" || Engine.Settled);
			// terms not yet accepted: the agreement is shown, and accepting it goes on
			if (Scene == "Title") Program.Lookup("Canvas").SendMessage("OnTapAgreeLegal");
			Assert.True(Run.Until(() => Scene == "BattleStory"));
			Assert.Equal(1, GameManager.tutorialid);
		}

		[Fact]
		public void SecondStartDownloadsOnlyARaisedMaster()
		{
			FirstStart();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			// Console output is captured across both restarts because the fetched master paths
			// appear only in the printed log. The finally restores it even when an assert fails.
			Console.SetOut(log);
			try
			{
				Run.Restart();
				Assert.True(Run.UntilScene("Title"));
				// With unchanged versions, the second boot fetches no master file.
				Assert.DoesNotContain("resource/mst/", log.ToString());
				Run.Server.RaiseMasterVersion("item");
				Run.Restart();
				Assert.True(Run.UntilScene("Title"));
			}
			finally { Console.SetOut(console); }
			// Each log line that names a master file is cut to begin at resource/mst/, and
			// duplicates are dropped. All of them must be item_ files, the one master whose
			// version was raised.
			string[] fetched = log.ToString().Split('\n').Where(l => l.Contains("resource/mst/")).Select(l => l.Substring(l.IndexOf("resource/mst/"))).Distinct().ToArray();
			Assert.NotEmpty(fetched);
			Assert.All(fetched, l => Assert.StartsWith("resource/mst/item_", l));
		}

		[Fact]
		public void ReturningPlayerLogsInToMainWithTheHeader()
		{
			Run.Login();
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("StartBtn");
			Assert.True(Run.Until(() => Scene == "Main" && Program.Lookup("MainHeaderPanel1/RankText") != null && Run.Text("MainHeaderPanel1/RankText") != ""));
			Assert.Equal("3", Run.Text("MainHeaderPanel1/RankText"));
			Assert.Equal("5000", Run.Text("MainHeaderPanel1/MoneyText"));
			Assert.Equal("120", Run.Text("MainHeaderPanel1/DiaText"));
		}

		[Fact]
		public void ServerAnswering500IsRetriedThenTheRetryDialogShows()
		{
			FirstStart();
			// the client retries twice by itself, so the third failure shows the dialog
			Run.Server.FailNextStatus(500, 3);
			Run.Restart();
			// An active CenterBtn means the dialog is up. The 30 frames let its text appear before
			// it is read.
			Assert.True(Run.Until(() => Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == "CenterBtn")));
			Run.Frames(30);
			Assert.Equal("リトライ", Run.Text("CenterBtn/Text"));
			Run.Tap("CenterBtn");
			Assert.True(Run.UntilScene("Title"));
		}

		[Fact]
		public void AFailedBgmDownloadIsRetriedFromItsDialogAndTheBootGoesOn()
		{
			FirstStart();
			// Removing the bgm29 file leaves the restarted boot a BGM file to fetch again.
			File.Delete(GameManager.datapath + "sound/bgm/bgm29");
			Run.Server.FailNextStatus(500, 1);
			Run.Restart();
			Assert.True(Run.Until(() => Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == "CenterBtn")));
			Run.Frames(30);
			Run.Tap("CenterBtn");
			Assert.True(Run.UntilScene("Title"));
		}

		[Fact]
		public void RebootErrorShowsTheDialogThenGoesBackToCheckOBB()
		{
			FirstStart();
			Run.Server.FailNext("reboot");
			Run.Restart();
			// A failed reboot call leads to InitDL with the server-error dialog, and tapping its
			// button goes to CheckOBB instead of on to Title.
			Assert.True(Run.Until(() => Scene == "InitDL"));
			Assert.True(Run.Until(() => Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == "CenterBtn")));
			Run.Frames(30);
			Assert.Equal("サーバーからエラーが返されました。\nアプリを再起動して下さい。", Run.Text("ErrorText"));
			Run.Tap("CenterBtn");
			Assert.True(Run.Until(() => Scene == "CheckOBB"));
		}
	}
}
