using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menu scenes from the scene table, with a returning player's data, and the purchase check on Title.</summary>
	public class SceneTests : ServerRun
	{
		static void LoginToMain()
		{
			Run.Login();
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("StartBtn");
			Assert.True(Run.Until(() => SceneManager.GetActiveScene().name == "Main"));
			Run.Frames(60);
		}

		[Fact]
		public void EachMenuSceneRuns60FramesWithoutAnException()
		{
			LoginToMain();
			foreach (string scene in new[] { "Quest", "BattleStory", "DataBase", "Gatya", "Savior", "Communication", "Shop", "MyRoom", "Main", "MovieViewer" })
			{
				string log = Run.Lines("scene " + scene, "frames 60");
				Assert.DoesNotContain("Exception:", log);
				// BattleStory with no story queued goes back to Main, as the game does
				Assert.Equal(scene == "BattleStory" ? "Main" : scene, SceneManager.GetActiveScene().name);
			}
		}

		[Fact]
		public void PendingPurchaseFindsNothingToRestore()
		{
			Run.Start();
			PlayerPrefs.SetString(Billing.RECEIPT_KEY, "receipt-1");
			Assert.True(Run.Until(() => SceneManager.GetActiveScene().name == "Title" && Engine.SceneObjects().Any(g => g.activeInHierarchy && g.name == "RightBtn")));
			Run.Frames(30);
			Assert.Equal("決済が完了していません。\n決済を完了しますか？", Run.Text("ErrorText"));
			Run.Tap("RightBtn");
			Run.Frames(30);
			Assert.NotNull(GameObject.Find("Billing").GetComponent<Billing>());
			Assert.Equal("receipt-1", PlayerPrefs.GetString(Billing.RECEIPT_KEY));
		}

		[Fact]
		public void SaviorListShowsLaterRowsWithTheirOwnDataAfterScrolling()
		{
			Run.Login("100004", "existingUserToken000000000000004");
			Run.Lines("run", "click StartBtn", "frames 300", "scene Savior", "run", "send Canvas SelectListPageSaviorList", "run");
			// 30 saviors at levels 30 to 1, ordered by level: the first rows, then the later ones as the content moves, and back
			Assert.Equal("30", Run.Text("SaviorListBtn1/LayerLv2"));
			Assert.Equal("21", Run.Text("SaviorListBtn10/LayerLv2"));
			Assert.Throws<ArgumentException>(() => Program.Lookup("SaviorListBtn30"));
			Run.Lines("scroll SaviorListContent 0 700");
			Run.Frames(5);
			Assert.Equal("10", Run.Text("SaviorListBtn21/LayerLv2"));
			Assert.Equal("1", Run.Text("SaviorListBtn30/LayerLv2"));
			Assert.Throws<ArgumentException>(() => Program.Lookup("SaviorListBtn1"));
			Run.Lines("scroll SaviorListContent 0 -700");
			Run.Frames(5);
			Assert.Equal("30", Run.Text("SaviorListBtn1/LayerLv2"));
		}
	}
}
