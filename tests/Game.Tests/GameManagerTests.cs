/*
 * Covers GameManager's storage, crypto and audio helpers, then the back stack and the error dialog
 * in a second class. NewMasterDb gives a test a fresh data directory with an empty item_mst table.
 * InsertItem writes encrypted rows with a checkkey, so GetSql and GetSqlOne are exercised on their
 * decrypt-and-verify path.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameManagerTests
	{
		static SqliteDatabase NewMasterDb()
		{
			Run.NewDataDir();
			Directory.CreateDirectory(GameManager.datapath);
			// masterdb is static on GameManager, so the GetSql calls below read this new database.
			GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
			GameManager.CreateDbTableEx(GameManager.masterdb, "item_mst", true);
			return GameManager.masterdb;
		}

		// a master row as the download stores it: index columns, _id, ref, and the encrypted JSON with its checkkey
		static void InsertItem(SqliteDatabase db, int id, int itemId, string name, int checkId)
		{
			Hashtable row = new Hashtable { { "item_id", itemId }, { "item_type", 1 }, { "item_name", name }, { "price", 120 } };
			row["checkkey"] = new Hashtable { { "_id", checkId }, { "ref", 0 }, { "item_id", itemId }, { "item_type", 1 } };
			// The JSON is encrypted with the item key, with the mst key in the IV position of
			// requestEncrypt.
			string data = GameManager.requestEncrypt(Json.Encode(row), GameManager.mstkey["item"], GameManager.mstkey["mst"]);
			// _id is stored as a column and again inside checkkey, and the two must agree for the
			// row to be read back.
			db.ExecuteNonQuery("insert into item_mst (item_id, item_type, _id, ref, data) values (?, ?, ?, 0, ?)", itemId, 1, id, data);
		}

		[Fact]
		public void RowsWrittenEncryptedReadBackThroughGetSql()
		{
			SqliteDatabase db = NewMasterDb();
			InsertItem(db, 1, 11, "ポーション \"小\"", 1);
			InsertItem(db, 2, 12, "エーテル", 2);

			Assert.Equal(new[] { 11, 12 }, GameManager.GetSql("item_mst", null, "order by item_id").Select(r => (int)r["item_id"]));
			Hashtable one = GameManager.GetSqlOne("item_mst", "item_id = 12");
			Assert.Equal("エーテル", one["item_name"]);
			Assert.Equal(120, one["price"]);
			// checkkey serves only for the check and is not returned with the row.
			Assert.False(one.ContainsKey("checkkey"));
			// A missing row gives null, not an exception.
			Assert.Null(GameManager.GetSqlOne("item_mst", "item_id = 99"));
			// INTEGER columns come back as int, as the callers cast them
			Assert.IsType<int>(GameManager.SimpleSqlSelect("item_mst", "item_id")[0]["item_id"]);
		}

		[Fact]
		public void RowWhoseCheckkeyDoesNotMatchIsRefused()
		{
			SqliteDatabase db = NewMasterDb();
			InsertItem(db, 1, 11, "ポーション", 7);
			// Column _id 1 against checkkey _id 7 makes GetSql throw.
			Assert.ThrowsAny<Exception>(() => GameManager.GetSql("item_mst"));
		}

		[Fact]
		public void EncryptionRoundTripsWithA32CharacterIv()
		{
			string iv = "0123456789abcdefghijklmnopqrstuv";
			string key = GameManager.phpkey["get_user"];
			string secret = GameManager.requestEncrypt("{\"user_id\":100001}", key, iv);
			// A different IV must change the ciphertext, and the same key and IV must decrypt back
			// to the plain text.
			Assert.NotEqual(secret, GameManager.requestEncrypt("{\"user_id\":100001}", key, "vutsrqponmlkjihgfedcba9876543210"));
			Assert.Equal("{\"user_id\":100001}", GameManager.responseDecrypt(secret, key, iv));
		}
	

		[Fact]
		public void BgmPlaysOnceAndTakesTheVolumeSetting()
		{
			Run.Scene("GameScene");
			GameManager.volume_bgm = 100;
			GameManager.playBgm("bgm00");
			AudioSource bgm = GameObject.Find("Sound/bgm00").GetComponent<AudioSource>();
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm00", bgm.clip.name);
			Run.Frames(90);
			// Asking again for the playing track after 90 frames keeps the same AudioSource alive
			// and playing.
			GameManager.playBgm("bgm00");
			Run.Frames(1);
			Assert.True(bgm && bgm.isPlaying);
			GameManager.volume_bgm = 40;
			// Setting volume_bgm applies at once: 40 becomes 0.4 without a frame passing.
			Assert.Equal(0.4f, bgm.volume, 3);
			GameManager.playBgm("bgm01");
			Run.Frames(1);
			// Switching to bgm01 destroys the old source, which Unity's bool conversion then reads
			// as false.
			Assert.False(bgm);
			GameManager.playBgm();
		}
	}
}

namespace Game.Tests
{
	public class SceneFlowTests : ServerRun
	{
		[Fact]
		public void BackReturnsToTheRegisteredPageElseMainOrTheSceneEntry()
		{
			Run.Start("Communication");
			Run.Frames(60);
			bool returned = false;
			// Each case clears backstack first, so only the entries it sets decide where Back
			// goes.
			GameManager.backstack.Clear();
			GameManager.SetBack(() => returned = true);
			Run.Tap("MainFooterPanel/BackBtn");
			// An entry with a callback runs the callback, and the scene stays Communication.
			Assert.True(Run.Until(() => returned, 300));
			Assert.Equal("Communication", Scene);

			GameManager.backstack.Clear();
			GameManager.SetBack(null, "Quest");
			Run.Tap("MainFooterPanel/BackBtn");
			// An entry with only a scene name loads that scene.
			Assert.True(Run.Until(() => Scene == "Quest", 300));

			// a mode entry on top goes back to the scene entry below it
			Run.Frames(60);
			GameManager.backstack.Clear();
			GameManager.SetBack(null, "Communication");
			GameManager.SetBack(null, "DataBase", 1);
			Run.Tap("MainFooterPanel/BackBtn");
			Assert.True(Run.Until(() => Scene == "Communication", 300));

			Run.Frames(60);
			GameManager.backstack.Clear();
			Run.Tap("MainFooterPanel/BackBtn");
			// With an empty stack, Back goes to Main.
			Assert.True(Run.Until(() => Scene == "Main", 300));
		}

		[Fact]
		public void ErrorDialogShowsTheMessageUntilItsButtonIsTapped()
		{
			Run.Scene("GameScene");
			GameScene host = UnityEngine.Object.FindObjectOfType<GameScene>();
			host.StartCoroutine(GameManager.ErrorDialog(host.transform).Show("通信に失敗しました。", "リトライ"));
			Run.Frames(30);
			Assert.Equal("通信に失敗しました。", Run.Text("DialogPanel/Panel/ErrorText"));
			Assert.Equal("リトライ", Run.Text("DialogPanel/CenterBtn/Text"));
			// The button is still there after 300 more frames, so the dialog does not close by
			// itself. Only the tap removes DialogPanel.
			Run.Frames(300);
			Assert.NotNull(Program.Lookup("DialogPanel/CenterBtn"));
			Run.Tap("DialogPanel/CenterBtn");
			Assert.True(Run.Until(() => !Engine.SceneObjects().Any(g => g.name == "DialogPanel"), 120));
		}
	}
}
