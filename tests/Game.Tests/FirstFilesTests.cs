/*
 * Checks pieces that run without a server: icon placement in GameScene, Json round-trips and
 * culture handling, and master CSV loading into a typed table, including the failure when the file
 * is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FirstFilesTests
	{
		[Fact]
		public void GameSceneSpawnsThreeIconsInARow()
		{
			Run.Scene("GameScene");
			Run.Frames(2);
			float[] xs = Engine.SceneObjects().Where(g => g.name == "IconImag(Clone)" && g.activeInHierarchy)
				.Select(g => g.transform.position.x).OrderBy(x => x).ToArray();
			// Sorted by x, the three icons sit 50 apart around 0.
			Assert.Equal(new[] { -50f, 0f, 50f }, xs);
		}

		[Fact]
		public void JsonEncodeThenDecodeGivesBackTheValues()
		{
			Hashtable inner = new Hashtable { { "level", 12 }, { "rate", 1.5f } };
			Hashtable data = new Hashtable
			{
				{ "name", "say \"hi\"\nbye" }, { "count", 3 }, { "big", 5000000000L }, { "on", true }, { "off", false },
				{ "inner", inner }, { "list", new List<object> { 1, "two", new Hashtable { { "k", "v" } } } },
			};
			Hashtable back = Json.Decode(Json.Encode(data));
			Assert.Equal("say \"hi\"\nbye", back["name"]);
			Assert.Equal(3, back["count"]);
			// 5000000000 is outside the int range and comes back as long, while 3 comes back as
			// int.
			Assert.Equal(5000000000L, back["big"]);
			Assert.Equal(true, back["on"]);
			Assert.Equal(false, back["off"]);
			Assert.Equal(12, ((Hashtable)back["inner"])["level"]);
			Assert.Equal(1.5f, ((Hashtable)back["inner"])["rate"]);
			List<object> list = (List<object>)back["list"];
			Assert.Equal(1, list[0]);
			Assert.Equal("two", list[1]);
			Assert.Equal("v", ((Hashtable)list[2])["k"]);

			// A DateTime value makes Encode throw FormatException.
			Assert.Throws<FormatException>(() => Json.Encode(new Hashtable { { "when", DateTime.Now } }));

			// numbers are written with a point whatever the device's culture
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// In de-DE, 1.5 is formatted as 1,5, so these asserts fail if Encode uses the current
			// culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				string json = Json.Encode(new Hashtable { { "rate", 1.5f }, { "list", new List<object> { 2.5 } } });
				Assert.Contains("\"rate\":1.5", json);
				Assert.Contains("\"list\":[2.5]", json);
			}
			finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
		}

		[Fact]
		public void MasterCsvLoadsIntoTypedTable()
		{
			Assert.True(MasterSkillData.Load());
			// table is keyed by id, and row 3 holds Heal with its cost and float data.
			MasterSkillData heal = MasterSkillData.table[3];
			Assert.Equal("Heal", heal.name);
			Assert.Equal(1, heal.cost);
			Assert.Equal(new[] { 0.3f, 0f, 2f }, heal.data);
			Assert.Equal(new[] { 1, 2, 3 }, MasterSkillData.id_all.OrderBy(i => i).ToArray());
		}

		class MissingMaster : MasterDataBase
		{
			public int id;
			public static bool Load()
			{
				Dictionary<int, MissingMaster> table = null;
				int[] ids = null;
				// table and ids are passed by ref, and the NoSuchTable file does not exist, so the
				// test expects false.
				return Load("NoSuchTable", ref table, ref ids);
			}
		}

		[Fact]
		public void MasterLoadFailsWithoutItsFile()
		{
			Assert.False(MissingMaster.Load());
		}
	}
}
