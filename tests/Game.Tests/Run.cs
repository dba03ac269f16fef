using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh run of the program as the start makes it: the engine reset, the scene table handed in, its own data folder.</summary>
	public static class Run
	{
		public static string NewDataDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			return dir;
		}

		public static void Scene(string name)
		{
			NewDataDir();
			Program.Boot(name);
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
	}
}
