using System;
using System.IO;
using System.Reflection;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh run of the program as the start makes it: the engine reset, the scene table handed in, its own data folder.</summary>
	public static class Run
	{
		public static GameServer Server;

		public static string NewDataDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			NewProcess();
			return dir;
		}

		/// <summary>The game's statics as a new process has them (its own, not the engine's: Program.Boot resets that).</summary>
		static void NewProcess()
		{
			Type[] types = typeof(GameManager).Assembly.GetTypes();
			foreach (Type t in types)
			{
				if (t.ContainsGenericParameters) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			foreach (Type t in types) if (!t.ContainsGenericParameters) t.TypeInitializer?.Invoke(null, null);
		}

		public static void Scene(string name)
		{
			NewDataDir();
			Program.Boot(name);
		}

		/// <summary>A new data folder and a new server stand-in, then the start program's boot at that scene.</summary>
		public static void Start(string scene = Scenes.First)
		{
			NewDataDir();
			Server?.Stop();
			Server = Program.StartServer();
			Program.Boot(scene);
		}

		/// <summary>The same data folder and server, as a second start of the program.</summary>
		public static void Restart(string scene = Scenes.First)
		{
			NewProcess();
			Program.Boot(scene);
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

		public static bool Until(Func<bool> done, int max = 3000)
		{
			int i = 0;
			do Engine.Frame(); while (++i < max && !done());
			return done();
		}

		public static bool UntilScene(string name) { return Until(() => SceneManager.GetActiveScene().name == name && Engine.Settled); }

		/// <summary>A seeded finished user of the server stand-in (its PlayerPrefs as a returning player has them), booted to Title.</summary>
		public static void Login(string userId = "100001", string token = "existingUserToken000000000000001")
		{
			Start();
			UserInfo.SetUserID(userId, token);
			PlayerPrefs.SetInt(OHDefines.LEGAL_VER, 1);
		}

		/// <summary>The typed lines from a returning player's boot to the quest list (Main opens the news first, and the open stage's story once).</summary>
		public static readonly string[] ToQuestList = { "run", "click StartBtn", "frames 300", "click MainFooterPanel/BackBtn", "run", "run",
			"send Canvas OnTapQuest", "run", "send Canvas OnSkip", "run", "send Canvas OnTapQuest", "run" };

		/// <summary>Runs typed lines as the start program does and returns what the game printed meanwhile.</summary>
		public static string Lines(params string[] lines)
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try { foreach (string line in lines) Console.Write(Program.Run(line)); }
			finally { Console.SetOut(console); }
			return log.ToString();
		}

		public static string Text(string path) { return Program.Lookup(path).GetComponent<Text>().text; }

		public static void Tap(string path) { Assert.Equal("", Program.Click(Program.Lookup(path))); }
	}

	/// <summary>A test class whose runs start the server stand-in: it stops the server after each test.</summary>
	public abstract class ServerRun : IDisposable
	{
		public void Dispose() { Run.Server?.Stop(); Run.Server = null; }

		protected static string Scene { get { return SceneManager.GetActiveScene().name; } }
	}
}
