/*
 * Runs as a coroutine that downloads the file list, decodes it, and upserts each entry into
 * file.db's filelist table inside one transaction. Progress is reported per entry, and the list
 * version is stored only once the transaction has committed.
 */
using System.Collections;
using UnityEngine;

// ダウンロードするファイルの一覧をサーバーから受け取り、filedb の filelist に入れる（DownloadDatas.DlDatas が使う）。
// 一覧は静的ファイル resource/filelist.json：{"filelist_version":n,"filelist":{"1":{"filename":..,"ver":..,"flag":..},..}}（tblname/whereprm/keypath もあれば入れる）
// ファイルの latest にその版を入れ、saved と違うものが次のダウンロードの対象になる。
// all が false なら、一覧の版が前回（PlayerPrefs の OHDefines.FILELIST_VER）と同じ時は何もしない。
// 進捗は全体を blocks 区切りにした block 番目の区間に出す。失敗したら error にメッセージが入る。
public static class FileListLoader
{
	public static string error;

	public static IEnumerator Execution(LoadingLevelTips2 progress, bool all, float block, float blocks)
	{
		// Cleared at the start so a caller that checks error after the coroutine sees only this
		// run's failure.
		error = null;
		WWW www = new WWW("https://v1static.service.example/resource/filelist.json");
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			error = www.error;
			yield break;
		}
		Hashtable list = Json.Decode(www.text);
		// The cast assumes the decoder returns filelist_version as a boxed int.
		int version = (int)list["filelist_version"];
		if (!all && version == PlayerPrefs.GetInt(OHDefines.FILELIST_VER, 0))
		{
			yield break;
		}

		if (GameManager.filedb == null)
		{
			GameManager.filedb = new SqliteDatabase(GameManager.filedbpath);
		}
		ICollection files = ((Hashtable)list["filelist"]).Values;
		int count = 0;
		GameManager.filedb.transactionStart();
		foreach (Hashtable file in files)
		{
			string filename = (string)file["filename"];
			// An existing row gets only its latest column updated and keeps its ver, so the two
			// differ until the file is downloaded again. A new row starts with ver and latest both
			// set to the list's version.
			if (GameManager.filedb.ExecuteQueryEx("select _id from filelist where filename = ?", filename).Rows.Count > 0)
			{
				GameManager.filedb.ExecuteNonQueryEx("update filelist set latest = ? where filename = ?", file["ver"], filename);
			}
			else
			{
				// The new _id is one above the current maximum, or 1 when the table is empty. A
				// missing flag is stored as 0.
				GameManager.filedb.ExecuteNonQueryEx(
					"insert into filelist (_id, filename, tblname, whereprm, keypath, ver, latest, flag) values ((select ifnull(max(_id), 0) + 1 from filelist), ?, ?, ?, ?, ?, ?, ?)",
					filename, file["tblname"], file["whereprm"], file["keypath"], file["ver"], file["ver"], file["flag"] ?? 0);
			}
			count++;
			if (progress != null)
			{
				// For example, block 1, blocks 3, and 5 of 10 entries done gives (1 + 0.5) / 3 =
				// 0.5.
				progress.showProgressbar((block + (float)count / files.Count) / blocks);
			}
		}
		GameManager.filedb.transactionCommit();
		// Saved only after commit, so a run that stops partway compares unequal next time and is
		// repeated.
		PlayerPrefs.SetInt(OHDefines.FILELIST_VER, version);
	}
}
