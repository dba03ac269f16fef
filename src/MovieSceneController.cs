/*
 * Runs the startup sequence as one coroutine. Start wires DownloadDatas progress callbacks, then
 * Initialize resets GameManager state and loads the saved master version. When no version is
 * saved, it creates empty databases and flags the prologue movie. DownloadData then ensures the
 * database files and tables, registers or initializes the user with the server, checks master
 * schemas, and downloads masters, the file list and data while the movie may still be playing.
 * Start finally waits for playingMovie to clear and loads Title. Any step failure shows a dialog,
 * sets needreboot and loads CheckOBB instead.
 */
#define ENABLE_LOGOUT

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using UnityEngine;

public class MovieSceneController : MonoBehaviour
{
	public Connecting connect;
	public DownloadDatas downloadDatas;

	public LoadingLevelTips2 progress;
	public Transform moviePlayerPrefabs;

	private string progressMessage = string.Empty;
	/// <summary>
	/// The bar is split into three equal blocks (master, file list, files), and progressBlockSteps
	/// selects the block.
	/// </summary>
	private float progressBlockMax = 3.0F;
	private float progressBlockSteps;
	private float progressMax = 1.0F;
	private int progressStep;
	private float progressValue;

	/// <summary>
	/// needToPlayMovie is set by Initialize on first run. playingMovie is cleared by OnMovieEnd,
	/// and Start polls it before leaving the scene.
	/// </summary>
	private bool needToPlayMovie;
	private bool playingMovie;

	private GameObject background;
	private Transform player;

	private string StreamingAssetsPath
	{
		get { return "jar:file://" + Application.dataPath + "!/assets"; }
	}

	IEnumerator Start()
	{
		// マスターデータアップデート処理用リスナー
		downloadDatas.SetListener(
			SetProgressMessage,
			SetProgressMax,
			SetProgressStep,
			SetProgressValue
		);

		// The background is restored by OnMovieEnd.
		background = GameObject.Find("Background");
		if (background != null)
		{
			background.SetActive(false);	// 背景アニメを消すことで、無駄にレンダリングしないように
		}

		yield return null;


		// 基本のデータ構造を作成
		yield return Initialize();


		// 再生する事となる（マスターが無い時）場合は再生する
		if (needToPlayMovie)
		{
			playingMovie = true;
			progress.gameObject.SetActive(false);
			GameManager.movie = "prologue.mp4";
			GameManager.moviePortrait = false;
			// The prefab's MediaPlayerCtrl calls OnMovieEnd when playback finishes. MovieViewer
			// returns early for "prologue.mp4", so only this class reacts.
			player = (Transform)Instantiate(moviePlayerPrefabs);
			var controller = player.Find("VideoManager").GetComponent<MediaPlayerCtrl>();
			player.Find("Canvas").gameObject.SetActive(false);	// スキップボタンは表示しない
			controller.OnEnd = OnMovieEnd;
			yield return null;
		}
		else
		{	// そのまま終了
			// Without a movie, OnMovieEnd runs at once. playingMovie is still false, so no BGM
			// starts and the wait loop below passes immediately.
			OnMovieEnd();
		}

		// データをダウンロードしたりする
		yield return DownloadData();

		// ムービー再生の終了を待つ
		while (playingMovie)
		{
			yield return null;
		}

		// タイトルへ
		LoadingLevel.Execution("Title");
		yield break;
	}

	IEnumerator Initialize()
	{
		TutorialSceneController.InitPhase();

		GameManager.needreboot = false;	// LoadingLevelのエラーダイアログのリブート回数
		GameManager.connectorder = 0;
		GameManager.connectable = 0;

		// Any stored non-zero value counts as downloaded.
		GameManager.downloaded = (PlayerPrefs.GetInt(OHDefines.DOWNLOADED, 0) != 0);
		GameManager.userid = UserInfo.GetUserID();
		GameManager.usertoken = UserInfo.GetUserToken();
		GameManager.lastnews = PlayerPrefs.GetInt(OHDefines.LAST_NEWS, 0);
		GameManager.today = PlayerPrefs.GetString("today", string.Empty);

		if (!Directory.Exists(GameManager.datapath))
		{
			Directory.CreateDirectory(GameManager.datapath);
		}

		SetProgressMessage(OHDefines.LOADMSG_MASTER);
		GameManager.mstlist = new Hashtable();

		yield return null;

		GameManager.mstver = LoadMasterVersison();

		yield return null;

		// A null version means nothing was saved or the saved JSON failed to decode, and it is
		// treated as a first launch.
		if (GameManager.mstver == null)
		{
			// 初回起動時
			var thread = InitializeMasterVersion();
			object res = null;
			// The nested iterator is stepped by hand so each yielded value still reaches Unity,
			// including the CopyEmptyDB coroutines. The last value, the new version Hashtable, is
			// kept as the result.
			while (thread.MoveNext())
			{
				res = thread.Current;
				yield return res;
			}
			GameManager.mstver = (Hashtable)res;

			needToPlayMovie = true;	// プロローグ動画再生

			yield return null;
		}

		// データベースを非DL状態に戻す
		if (GameManager.userdb != null)
		{
			// The user database is closed before CopyEmptyDB deletes its file. If deletion fails,
			// CopyEmptyDB returns without copying.
			GameManager.userdb.Close();
			GameManager.userdb = null;
		}
		// The user database is replaced with the empty template on every launch.
		yield return CopyEmptyDB(GameManager.userdbpath);

		yield break;
	}

	/// <summary>
	/// データをダウンロードする
	/// </summary>
	IEnumerator DownloadData()
	{
		// The dot animation loops forever and stops only when this object goes away.
		StartCoroutine(NowLoadingDot());

		// CreateDBFiles writes the same downloaded bytes from assetsdbpath into each database file
		// that is missing.
		if (!File.Exists(GameManager.masterdbpath)
		    || !File.Exists(GameManager.userdbpath)
		    || !File.Exists(GameManager.filedbpath))
		{
			yield return CreateDBFiles();
		}

		{
			var thread = CreateFileList();
			object res = null;
			while (thread.MoveNext())
			{
				res = thread.Current;
				yield return res;
			}
			// CreateFileList's last yield is true only when the filelist table exists afterwards.
			if (!(bool)res)
			{
				yield return GameManager.ErrorDialog(transform).Show("エラー：CreateFileList()", "OK");
				GameManager.needreboot = true;
				LoadingLevel.Execution("CheckOBB");
				yield break;
			}
		}
		{
			var thread = CreateMarkingNew();
			object res = null;
			while (thread.MoveNext())
			{
				res = thread.Current;
				yield return res;
			}
			if (!(bool)res)
			{
				yield return GameManager.ErrorDialog(transform).Show("エラー：CreateMarkingNew()", "OK");
				GameManager.needreboot = true;
				LoadingLevel.Execution("CheckOBB");
				yield break;
			}
		}

		// ユーザデータ初期化のエラー検出
		{
			var thread = InitializeUserData();
			object res = null;
			while (thread.MoveNext())
			{
				res = thread.Current;
				yield return res;
			}
			// InitializeUserData ends with a string on failure and true on success, so only a
			// string result aborts.
			if (res is string)
			{
				yield return GameManager.ErrorDialog(transform).Show((string)res, "OK");
				GameManager.needreboot = true;
				LoadingLevel.Execution("CheckOBB");
				yield break;
			}
		}

		if (GameManager.masterdb == null)
		{
			GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
		}

		// キーによってマスターを更新するか判断
		foreach (string mstname in GameManager.indexkey.Keys)
		{
			try {
				// Reads the table's CREATE statement and keeps the text after the first "(". Each
				// even-indexed entry of its indexkey list must appear as a column name, preceded
				// by a comma or at the start and followed by a space. For example, in "quest_id
				// int,stage_id int" the key "stage_id" is found, while the key "id" inside
				// "quest_id" is rejected and the search continues.
				DataTable dt = GameManager.masterdb.ExecuteQuery("select sql from sqlite_master where name = '" + mstname.Replace("'", "''") + "'");
				string sql = (string)dt.Rows[0]["sql"];
				sql = sql.Substring(sql.IndexOf("(") + 1);
				List<object> keys = (List<object>)GameManager.indexkey[mstname];
				bool update = false;
				for (int i = 0 ; i < keys.Count ; i += 2)
				{
					string key = (string)keys[i];
					int idx = -1;
					while(true)
					{
						idx = sql.IndexOf(key, idx + 1);
						if (idx < 0) break;
						if (idx > 0) {
							if (!sql.Substring(idx - 1, 1).Equals(",")) {
								continue;
							}
						}
						if (!sql.Substring(idx + key.Length, 1).Equals(" ")) {
							continue;
						}
						break;
					}
					if (idx < 0)
					{
						update = true;
						break;
					}
				}

				if (update)
				{
					// Zeroing mstlist and the version stored under the table name without its last
					// four characters forces the mismatch checked below, so masters are downloaded
					// again.
					GameManager.mstver["mstlist"] = 0;
					GameManager.mstver[mstname.Substring(0, mstname.Length - 4)] = 0;
				}
			}
			catch {
				// Any failure, such as no sqlite_master row for the name, only prints the name and
				// leaves the versions unchanged.
				print (mstname);
			}
		}
		// mstlistnew comes from the server in InitializeUserData. On a first run mstlist is 0, so
		// masters download unless the server also reports 0.
		if ((int)GameManager.mstver["mstlistnew"] != (int)GameManager.mstver["mstlist"])
		{
			yield return downloadDatas.DlMaster();
		}

		// The master database is opened again if it is null after DlMaster.
		if (GameManager.masterdb == null)
		{
			GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
		}

		SetProgressMessage(OHDefines.LOADMSG_FILELIST);

		// Retries the file list with no limit, showing a retry dialog after each failure.
		while(true)
		{
			yield return FileListLoader.Execution(progress, true, 1, 3);

			if (string.IsNullOrEmpty(FileListLoader.error))
				break;

			yield return GameManager.ErrorDialog(transform).Show(
				"通信エラーが発生しました。\n電波の良い場所で再度お試しください。",
				"リトライ");
		}

		// Sets gamestatus to 2 after DlDatas.
		if (!GameManager.downloaded)
		{	// データ未取得時のみ
			Logout("savior TopMovie ChechMaster:DlDatas");
			yield return downloadDatas.DlDatas();
			GameManager.gamestatus = 2;	// ダウンロード済みに設定
		}

		yield break;
	}


	IEnumerator CreateDBFiles()
	{
		// The template is fetched once and its bytes reused for all three files.
		using (var www = new WWW(GameManager.assetsdbpath))
		{
			yield return www;

			Logout("savior TopMovie initdb:isDone={0}:size={1}", www.isDone, www.bytesDownloaded);

			if (!File.Exists(GameManager.masterdbpath))
			{
				File.WriteAllBytes(GameManager.masterdbpath, www.bytes);
				yield return null;
			}

			if (!File.Exists(GameManager.userdbpath))
			{
				File.WriteAllBytes(GameManager.userdbpath, www.bytes);
				yield return null;
			}

			if (!File.Exists(GameManager.filedbpath))
			{
				File.WriteAllBytes(GameManager.filedbpath, www.bytes);
				yield return null;
			}
		}

		yield break;
	}

	IEnumerator CreateFileList()
	{
		GameManager.filedb = new SqliteDatabase(GameManager.filedbpath);
		yield return null;
		GameManager.filedb.ExecuteNonQuery(
		      "create table if not exists filelist (_id int primary key,filename text,tblname text,whereprm text,keypath text,ver int,latest int,flag int,saved int)");
		yield return null;
		DataTable dt = GameManager.filedb.ExecuteQuery((string)QueryString.Builder.Select("name").From("sqlite_master").Where("type='table'").And("name='filelist'"));
		yield return null;
		// The caller reads this final boolean as the result.
		yield return dt.Rows.Count != 0;
	}

	IEnumerator CreateMarkingNew()
	{
		Logout("CREATE markingnew");
		// New画像用マーキング保存テーブル
		GameManager.filedb.ExecuteNonQuery(
			"create table if not exists markingnew (category_id int,unit_id int,status int,unique (category_id,unit_id))");
		yield return null;
		Logout("CHECK markingnew");
		DataTable dt = GameManager.filedb.ExecuteQuery((string)QueryString.Builder.Select("name").From("sqlite_master").Where("type='table'").And("name='markingnew'"));
		yield return null;
		Logout("COMPLETE markingnew");
		yield return dt.Rows.Count != 0;
	}

	/// <summary>
	///   <para>ユーザー情報を初期化する</para>
	/// </summary>
	IEnumerator InitializeUserData()
	{
		var data = new Hashtable();

		// Fixed application version sent with every initialize or create_id request.
		data["application_version"] = 10019;	// APKファイルのバージョンを渡す

		var userid = UserInfo.GetUserID();
		var usertoken = UserInfo.GetUserToken();
		data["store_id"] = 2;

		// デバイス情報
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// Device identifiers are read through Android JNI from the current Unity activity.
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
		string androidId = secure.CallStatic<string>("getString", contentResolver, "android_id");
		AndroidJavaObject TM = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
		String imei = TM.Call<string>("getDeviceId");
		String simId = TM.Call<string>("getSimSerialNumber");

		data["locale"] = Application.systemLanguage.ToString();
		data["model"] = SystemInfo.deviceModel;					// デバイス
		data["device_name"] = SystemInfo.deviceName;			// デバイス名
		data["os_name"] = SystemInfo.operatingSystem;			// OS名
		data["os_version"] = SystemInfo.operatingSystem;		// OSバージョン
		data["device_token"] = string.Empty;					// デバイストークン

		Hashtable res = null;

		yield return null;

		// ユーザー情報をロード
		yield return connect.Ajax(!string.IsNullOrEmpty(GameManager.userid) ? "initialize" : "create_id", data, delegate(Hashtable r) { res = r; });
		// The callback must have set res before this point; a non-200 status ends with an error
		// string.
		if ((int)(res["status"]) != 200)
		{	// 何らかの事情でエラーってた
			yield return string.Format("Error:http_status={0}", (int)res["status"]);
			yield break;
		}

		// A newly issued id and token are persisted through UserInfo for later launches.
		if (string.IsNullOrEmpty(GameManager.userid))
		{	// ユーザーIDを新規発行された場合
			GameManager.userid = res["user_id"].ToString();
			GameManager.usertoken = (string)res["user_token"];
			Logout("savior TopMovie Initialize:id={0}", GameManager.userid);

			UserInfo.SetUserID(GameManager.userid, GameManager.usertoken);
		}

		// チュートリアル実行確認
		if (res.ContainsKey("tutorial"))
		{
			GameManager.isTutorial = (bool)res["tutorial"];
		}

		// 戻り値のチェック
		if (!(bool) res["success"])
		{
			// The error text joins the unescaped developer message and then the user message, each
			// only when present.
			Hashtable errorData = (Hashtable) res["error_data"];
			// ユーザーID認証に失敗したら
			var errorMessage = string.Empty;

			// デバッグ用メッセージ
			if (errorData.ContainsKey("developerMessage"))
			{
				var developerMessage = (string)errorData["developerMessage"];
				errorMessage += Regex.Unescape(developerMessage);
			}

			// 表示用メッセージ
			if (errorData.ContainsKey("userMessage"))
			{
				var userMessage = (string)errorData["userMessage"];
				errorMessage += Regex.Unescape(userMessage);
			}

			Logout("savior MovieSceneController InitializeUserData:devmsg={0}:usrmsg={1}", errorData["developerMessage"], errorData["userMessage"]);
			yield return errorMessage;
			yield break;
		}



		Logout("savior TopMovie Initialize:res[mstlist_version].GetType={0}", res["mstlist_version"].GetType().Name);

		// legal_version may arrive as an int or a string: a type name starting with "Int" is
		// unboxed, and anything else is parsed as a string.
		print(res["legal_version"].GetType().Name);

		// 規約バージョン同期
		GameManager.legalver = res["legal_version"].GetType().Name.StartsWith("Int") ? (int) res["legal_version"] : int.Parse((string) res["legal_version"]);

		// マスターバージョン同期
		if (res["mstlist_version"] is int)
		{	// integer形式によってまちがい、どうやっても強制的に成功するパターン書かないと動きやがらねぇ
			// mstlist_version gets the same int-or-string handling and becomes mstlistnew for the
			// check in DownloadData.
			GameManager.mstver["mstlistnew"] = res["mstlist_version"];
		}
		else
		{
			GameManager.mstver["mstlistnew"] = int.Parse((string) res["mstlist_version"]);
		}
		// Signals success to DownloadData.
		yield return true;
	}

	//////////////////////////////////
	// マスターバージョンをロード
	///////////////////////////////////
	Hashtable LoadMasterVersison()
	{
		// Returns null on an empty string or a decode exception, which Initialize treats as first
		// launch.
		var mst_str = PlayerPrefs.GetString(OHDefines.MST_VER);
		if (string.IsNullOrEmpty(mst_str)) return null;

		try
		{
			return Json.Decode(mst_str);
		}
		catch (Exception e)
		{
			print(e.ToString());
		}
		return null;
	}

	/// <summary>
	///   <para>マスターバージョン情報を初期構築する</para>
	/// </summary>
	IEnumerator InitializeMasterVersion()
	{
		// マスターテーブル用空ファイルを作成
		yield return CopyEmptyDB(GameManager.masterdbpath);
		// ファイルテーブル用空ファイルを作成
		yield return CopyEmptyDB(GameManager.filedbpath);

		var mstver = new Hashtable();

		// Only mstlist is set; mstlistnew is filled later from the server.
		mstver["mstlist"] = 0;
		yield return mstver;
	}

	IEnumerator CopyEmptyDB(string outputPath)
	{
		// File.Delete does not throw for a missing file, so only real deletion errors stop the
		// copy.
		var isError = false;
		try
		{	// ファイル削除
			File.Delete(outputPath);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning(e);
			isError = true;
		}
		if (isError)
		{	// ファイルの削除に失敗したらそのまま終了
			yield break;
		}

		var inputPath = StreamingAssetsPath + "/empty.db";
		using (var www = new WWW(inputPath))
		{
			yield return www;

			// On a WWW error nothing is written, and the output file stays deleted.
			if (string.IsNullOrEmpty(www.error))
			{
				File.WriteAllBytes(outputPath, www.bytes);
			}
		}
	}


	private void SetProgressMessage(string message)
	{
		progressMessage = message;

		if (progress != null)
		{
			progress.SetMessage(progressMessage);
		}

		if (message != null)
		{
			// Picks block 0, 1 or 2 from the message; any other message keeps the current block.
			if (message.Equals(OHDefines.LOADMSG_MASTER))
			{
				progressBlockSteps = 0;
			}
			else if (message.Equals(OHDefines.LOADMSG_FILELIST))
			{
				progressBlockSteps = 1;
			}
			else if (message.Equals(OHDefines.LOADMSG_FILES))
			{
				progressBlockSteps = 2;
			}
		}
	}

	private void SetProgressMax(float max)
	{
		progressMax = max;
	}

	private void SetProgressStep(int step)
	{
		progressStep = step;

		if (progress != null && progressMax > 0)
		{
			// Example: progressMax 10, step 4, block 1 gives 4/10/3 + 1/3 = 0.4667, shown as
			// "46.67".
			progress.showProgressbar(progressStep / progressMax / progressBlockMax + (progressBlockSteps / progressBlockMax));
			float percentge = (progressStep / progressMax / progressBlockMax + (progressBlockSteps / progressBlockMax)) * 100;
			progress.SetLabel2(percentge.ToString("00.00"));
		}
		// The in-step fraction restarts at each new step.
		progressValue = 0;
	}

	private void SetProgressValue(float value)
	{
		progressValue = value;

		if (progress != null && progressMax > 0)
		{
			// Example: step 4, value 0.5, max 10, block 1 gives 4.5/10/3 + 1/3 = 0.4833, shown as
			// "48.33".
			progress.showProgressbar((progressStep + progressValue) / progressMax / progressBlockMax + (progressBlockSteps / progressBlockMax));
			float percentge = ((progressStep + progressValue) / progressMax / progressBlockMax + (progressBlockSteps / progressBlockMax)) * 100;
			progress.SetLabel2(percentge.ToString("00.00"));
		}
	}

	/// <summary>
	/// ムービー終了時の処理
	/// </summary>
	private void OnMovieEnd()
	{
		Screen.orientation = ScreenOrientation.Portrait;

		// ムービープレーヤーが終了した場合の処理
		if (background != null)
		{
			background.SetActive(true);
		}

		// 暗くなるのを回避するため前の値を入れておく
		if (progress != null)
		{
			progress.SetMessage(progressMessage);
			progress.showProgressbar(progressValue / progressMax / progressBlockMax + (progressBlockSteps / progressBlockMax));
			float percentge = (progressValue / progressMax / progressBlockMax + (progressBlockSteps / progressBlockMax)) * 100;
			progress.SetLabel2(percentge.ToString("00.00"));
		
			progress.gameObject.SetActive(true);
			progress.Restart();
		}

		if (playingMovie)
		{	// タイトル再生を開始
			// BGM starts only after a real movie, 12 seconds later.
			StartCoroutine(playBgm());
		}
		playingMovie = false;
		if (player != null)
		{	// 操作を行うコントローラーを削除する
			// The player prefab is destroyed 10 seconds later.
			Destroy(player.gameObject, 10.0F);
		}
	}

	private IEnumerator playBgm()
	{
		yield return new WaitForSeconds(12.0F);
		GameManager.playBgm("bgm29");
	}

	// ステータス表記に...を！
	private IEnumerator NowLoadingDot()
	{
		if (progress == null)
		{
			yield break;
		}

		WaitForSeconds wait = new WaitForSeconds(0.5F);
		// The message gains one, two, then three dots, changing every half second.
		string[] dots = new[] { ".", "..", "..." };

		int index = 0;
		while (true)
		{
			progress.SetMessage(progressMessage + dots[index++]);
			index %= dots.Length;

			yield return wait;
		}
	}

	/// <summary>
	/// Calls are compiled out wherever ENABLE_LOGOUT is not defined; this file defines it.
	/// </summary>
	[Conditional("ENABLE_LOGOUT")]
	private void Logout(string message)
	{
		print(string.Format("<color=cyan>[Movie]</color> {0}", message));
	}

	[Conditional("ENABLE_LOGOUT")]
	private void Logout(string format, params object[] objects)
	{
		Logout(string.Format(format, objects));
	}
}
