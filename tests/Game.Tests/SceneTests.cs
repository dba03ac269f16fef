using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menu scenes from the scene table, with a returning player's data, and the purchase check on Title.</summary>
	public class SceneTests : IDisposable
	{
		public void Dispose() { Run.Server?.Stop(); Run.Server = null; }

		static void LoginToMain()
		{
			Run.Start();
			UserInfo.SetUserID("100001", "existingUserToken000000000000001");
			PlayerPrefs.SetInt(OHDefines.LEGAL_VER, 1);
			Assert.True(Run.UntilScene("Title"));
			Run.Tap("StartBtn");
			Assert.True(Run.Until(() => SceneManager.GetActiveScene().name == "Main"));
			Run.Frames(60);
		}

		[Fact]
		public void EachMenuSceneRuns60FramesWithoutAnException()
		{
			LoginToMain();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				foreach (string scene in new[] { "Quest", "DataBase", "Gatya", "Savior", "Communication", "Shop", "MyRoom", "Main", "MovieViewer" })
				{
					Console.WriteLine("> scene " + scene);
					SceneManager.LoadScene(scene);
					Run.Frames(61);
					Assert.Equal(scene, SceneManager.GetActiveScene().name);
				}
			}
			finally { Console.SetOut(console); }
			Assert.DoesNotContain("Exception:", log.ToString());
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
	}
}
