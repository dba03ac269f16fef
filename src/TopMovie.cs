/*
 * Runs the startup sequence as a chain of coroutines. Start wires up the connection and download
 * components. On a fresh launch (gamestatus 0) it runs Initialize, which rebuilds the local SQLite
 * files, plays the intro movie only when no master version could be loaded, calls the server and
 * picks the next gamestatus from the tutorial state. Start then stops the movie, creates or
 * fetches the user and loads user data. While the tutorial-end preference is unset, it also runs a
 * fixed summon, deck setup and tutorial update. Server replies arrive through delegates that store
 * into a local res, which is read after the yield returns.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TopMovie : MonoBehaviour {
	//接続用
	public GameObject			ObjConnecting;
	public GameObject			ObjMediaPlayerCtrl;
	public GameObject			ObjMediaPlayerGUI;

	//ダウンロード用
	public GameObject			ObjDownloadDatas;

	/// <summary>
	/// Resolved in Start before any Ajax or download call, so every later step depends on Start
	/// having passed its first two frames.
	/// </summary>
	Connecting					m_con;
	DownloadDatas				m_dld;

	//GUI制御用
	public GameObject			progressObject=null;
	/// <summary>
	/// Can stay null if progressObject lacks the component, which is why every progress setter
	/// checks it first.
	/// </summary>
	LoadingLevelTips2			progress=null;

	/// <summary>
	/// progressVal is the fraction inside the current step and progressStep counts finished steps.
	/// progressMax starts at 1 so ratios are defined before SetProgressMax is called. Example: max
	/// 10, step 3, val 0.5 gives 0.35.
	/// </summary>
	float						progressVal=0;
	float						progressStep=0;
	string						progressMsg=OHDefines.LOADMSG_MASTER;
	float						progressMax=1;

	IEnumerator Start () {
		print("savior TopMovie.Start:st1");
		// The bar stays hidden during the movie. Progress reported meanwhile is only cached, and
		// OnMovieEnd shows it.
		progress=progressObject.GetComponent<LoadingLevelTips2>();
		progressObject.SetActive(false);
		yield return 0;
		m_con=ObjConnecting.GetComponent<Connecting>();
		m_dld=ObjDownloadDatas.GetComponent<DownloadDatas>();
		yield return 0;
		// The callback order is message, maximum, step, value. DownloadDatas drives the bar
		// through these four.
		m_dld.SetListener(SetProgressMsg,SetProgressMax,SetProgressStep,SetProgressVal);
		ObjMediaPlayerGUI.GetComponent<MediaPlayerGUI>().SetEndListener(OnMovieEnd);
		print("savior TopMovie.Start:st2");

		if (GameManager.gamestatus==0){
			//最初のビデオ再生
			print("savior TopMovie.Start:st3");
			yield return StartCoroutine(Initialize());
			print("savior TopMovie.Start:st4");
			// After Initialize, tutorialid 3 or 9 ends Start here, so gamestatus keeps whatever
			// Initialize set (for example 4 for nickname entry).
			if (GameManager.tutorialid==3 ||GameManager.tutorialid==9){
				//ユーザー作成する場合はここで終わり
				yield break;
			}
		}

		//------------------------
		yield return 0;

		//ビデオを止める
		try{
			// The movie is stopped inside a catch, so a failure is only logged and user loading
			// still goes ahead.
			ObjMediaPlayerGUI.GetComponent<MediaPlayerGUI>().OnEnd();
		}catch(Exception e){
			print("savior "+e);
		}

		Hashtable res=null;
		Hashtable data=new Hashtable();

		// With tutorialid 3 a user is created from the stored id and nickname. A non-200 status or
		// a false success stops the whole sequence. On success tutorialid moves to 4.
		if (GameManager.tutorialid==3){
			//新規作成
			data["user_id"]=GameManager.userid;
			data["nickname"]=GameManager.nickname;
			yield return StartCoroutine(m_con.Ajax("create_user",data,delegate(Hashtable r) {				res=r;			}));
			if ((int)res["status"]!=200 || !(bool)res["success"]){
				//エラー処理
				yield break;
			}
			GameManager.tutorialid=4;
		}else{
			//データを受け取る
			res=null;
			yield return StartCoroutine(m_con.Ajax("get_user",null,delegate(Hashtable r) {res=r;}));
			print("savior TopMovie:res[status="+res["status"]+":code="+res["code"]+":success="+res["success"]+":usermsg="+res["userMessage"]+":devmsg="+res["developerMessage"]);
			// Only a 200 with success false stops here. Any other status falls through and res is
			// passed on to UserDataLoader.
			if ((int)res["status"]==200 && !(bool)res["success"]){
				//エラーが発生した
				yield break;
			}
		}

		SetProgressMsg(OHDefines.LOADMSG_USER);
		// res is the create_user or get_user reply, whichever branch ran.
		yield return StartCoroutine(UserDataLoader.Execution(progress,m_con,m_dld,res));

		// An unset tutorial-end preference (0) triggers the fixed first-run setup: summon, savior
		// refresh, deck update, deck refresh and tutorial update. Each server call aborts the
		// setup on a non-200 status or a false success.
		if (PlayerPrefs.GetInt(OHDefines.TUTORIAL_END,0)==0){
			//サモン(SaviorID=1)
			data=new Hashtable();
			data["summon_id"]=1;
			data["count"]=1;
			res=null;
			yield return StartCoroutine(m_con.Ajax("do_summon",data,delegate(Hashtable r) {				res=r;			}));
			if ((int)res["status"]!=200 || !(bool)res["success"]){
				//エラー処理
				yield break;
			}
			
			//マスクデータゲット
			bool updateMaster;
			yield return StartCoroutine(m_con.DlApi("get_savior",null,delegate(bool r) {				updateMaster=r;			}));
			
			//デッキにSaviorIDの1をセットする
			data=new Hashtable();
			data["select_deck_id"]=1;
			List<Hashtable> lh=new List<Hashtable>();
			data["deck_data"]=lh;
			
			// The loop reads rows 0 to 3, so at least four savior rows must exist. Row 0 gets
			// member_type 1 and the others get 2. disp_order runs 1 to 4 (row 2 becomes
			// member_type 2, disp_order 3).
			List<Hashtable> svr=GameManager.GetSql("get_savior",null,null,0,0);
			//サーバーでソートされているので両方ソート済み
			for (int i=0;i<=3;i++){
				print("savior TopMovie.Start:i="+i+":user_savior_id="+svr[i]["user_savior_id"]);
				Hashtable dt=new Hashtable();
				dt["deck_id"]=1;
				dt["user_savior_id"]=svr[i]["user_savior_id"];
				dt["member_type"]=(i==0 ? 1 :2);
				dt["disp_order"]=i+1;
				lh.Add(dt);
			}

			res=null;
			yield return StartCoroutine(m_con.Ajax("update_deck",data,delegate(Hashtable r) {				res=r;			}));
			if ((int)res["status"]!=200 || !(bool)res["success"]){
				//エラー処理
				yield break;
			}
			
			//マスクデータゲット
			yield return StartCoroutine(m_con.DlApi("get_deck",null,delegate(bool r) {				updateMaster=r;			}));

			//チュートリアルエンド
			data=new Hashtable();
			data["tutorial_id"]=9;
			res=null;
			yield return StartCoroutine(m_con.Ajax("update_tutorial",data,delegate(Hashtable r) {				res=r;			}));
			if ((int)res["status"]!=200 || !(bool)res["success"]){
				//エラー処理
				yield break;
			}
		}

		// Gives 6 when the tutorial-end preference is nonzero, otherwise 5.
		GameManager.gamestatus=(PlayerPrefs.GetInt(OHDefines.TUTORIAL_END,0)!=0 ? 6 : 5);
	}

	//ムービーが終わったら
	public void OnMovieEnd(){
		// Redraws the bar from the cached values, so progress received while the movie played
		// appears at once.
		Screen.orientation=ScreenOrientation.Portrait;
		if (progress!=null){
			progressObject.SetActive(true);
			progress.SetMessage(progressMsg);
			progress.showProgressbar(progressVal/progressMax);
			// Shows a percentage with two decimals. progressVal 3 with progressMax 4 gives
			// "75.00".
			progress.SetLabel2(string.Format("{0:00.00}",((float)progressVal/progressMax)*(float)100));
		}
	}

	void SetProgressMsg(string msg){
		if (progress!=null){
			progress.SetMessage(msg);
		}
		progressMsg=msg;
	}

	void SetProgressMax(float max){
		progressMax=max;
	}

	/// <summary>
	/// A new step resets progressVal, so later SetProgressVal calls are measured from this step's
	/// start.
	/// </summary>
	void SetProgressStep(int step){
		progressStep=step;
		if (progress!=null){
			progress.showProgressbar(progressStep/progressMax);
			progress.SetLabel2(string.Format("{0:00.00}",((float)progressStep/progressMax)*(float)100));
		}
		progressVal=0;
	}

	void SetProgressVal(float val){
		if (progress!=null){
			// The fill is (step + val) / max. Step 2, val 0.5 and max 5 give 0.5 and the label
			// "50.00".
			progress.showProgressbar((progressStep+val)/progressMax);
			progress.SetLabel2(string.Format("{0:00.00}",(((float)progressStep+val)/progressMax)*(float)100));
		}
		progressVal=val;
	}

	IEnumerator Initialize(){
		// Any nonzero stored value counts as downloaded.
		GameManager.downloaded=(PlayerPrefs.GetInt(OHDefines.DOWNLOADED,0)==0 ? false : true);
		GameManager.userid=UserInfo.GetUserID();
		GameManager.usertoken=UserInfo.GetUserToken();
		try{
			// If reading fails, lastnews keeps its previous value.
			GameManager.lastnews=PlayerPrefs.GetInt(OHDefines.LAST_NEWS,0);
		}catch(Exception e){
			e=e;
		}

		// The directory must exist before the database files below are copied or written into it.
		if (!System.IO.Directory.Exists(GameManager.datapath)){
			System.IO.Directory.CreateDirectory(GameManager.datapath);
		}

		//master
		GameManager.mstlist=new Hashtable();
		yield return 0;
		string json=PlayerPrefs.GetString(OHDefines.MST_VER);
		yield return 0;
		if (!string.IsNullOrEmpty(json)){
			try{
				GameManager.mstver=Json.Decode(json);
			}catch(Exception e){
				print(""+e);
			}
			yield return 0;
		}
		// No usable master version: the movie plays and mstlist is reset to 0. Any nonzero
		// mstlist_version from the server then triggers DlMaster.
		if (GameManager.mstver==null){
			//DBファイルが無いので、Movieを再生する
			ObjMediaPlayerCtrl.GetComponent<MediaPlayerCtrl>().Play();

			// Unity treats yielding this object as a plain one-frame wait.
			yield return GameManager.mstver=new Hashtable();
			yield return 0;
			GameManager.mstver["mstlist"]=0;
			//カレントのデータベースを削除する
			try{
				// The master and file databases are replaced by copies of the empty.db template.
				// Delete and copy sit in separate try blocks, so a failed delete does not stop the
				// copy.
				System.IO.File.Delete(GameManager.masterdbpath);
			}catch(Exception e){
				print("savior TopMovie File.Delete:"+GameManager.masterdbpath+":"+e);
			}
			try{
				System.IO.File.Delete(GameManager.filedbpath);
			}catch(Exception e){
				print("savior TopMovie File.Delete:"+GameManager.filedbpath+":"+e);
			}
			try{
				System.IO.File.Copy(System.IO.Path.Combine(Application.streamingAssetsPath,"empty.db"),GameManager.masterdbpath);
				System.IO.File.Copy(System.IO.Path.Combine(Application.streamingAssetsPath,"empty.db"),GameManager.filedbpath);
			}catch(Exception e){
				print("savior TopMovie "+e);
			}
			yield return 0;
		}else{
			//DBファイルがあるので、Movieを再生しない
			ObjMediaPlayerGUI.GetComponent<MediaPlayerGUI>().OnEnd();
			yield return 0;
		}
		//USERデータベースをカレントのデータベースを削除する
		System.IO.File.Delete(GameManager.userdbpath);
		yield return 0;
		try{
			System.IO.File.Copy(System.IO.Path.Combine(Application.streamingAssetsPath,"empty.db"),GameManager.userdbpath);
		}catch(Exception e){
			print("savior TopMovie "+e);
		}
		yield return 0;

		//データベースのDLを行う
		if (!System.IO.File.Exists(GameManager.masterdbpath) ||
		    !System.IO.File.Exists(GameManager.userdbpath) ||
		    !System.IO.File.Exists(GameManager.filedbpath)){
			WWW www=new WWW(GameManager.assetsdbpath);
			yield return www;
			print("savior TopMovie initdb:isDone="+www.isDone+":size="+www.bytes.Length);
			if (!System.IO.File.Exists(GameManager.masterdbpath)){
				System.IO.File.WriteAllBytes(GameManager.masterdbpath,www.bytes);
				yield return 0;
			}
			if (!System.IO.File.Exists(GameManager.userdbpath)){
				System.IO.File.WriteAllBytes(GameManager.userdbpath,www.bytes);
				yield return 0;
			}
			if (!System.IO.File.Exists(GameManager.filedbpath)){
				System.IO.File.WriteAllBytes(GameManager.filedbpath,www.bytes);
				yield return 0;
			}
		}

		GameManager.filedb=new SqliteDatabase(GameManager.filedbpath);
		yield return 0;
		// Pass 0 creates the filelist table if it is absent. Pass 1 checks again and ends
		// Initialize with a log if the table is still missing.
		for (int i=0;i<2;i++){
			DataTable dt=GameManager.filedb.ExecuteQuery("select name from sqlite_master where type='table' and name='filelist'");
			yield return 0;
			if (dt.Rows.Count==0){
				if (i==0){
					GameManager.filedb.ExecuteNonQuery("create table filelist(_id int primary key,filename text,tblname text,whereprm text,keypath text,ver int,latest int,flag int,saved int)");
					yield return 0;
				}else{
					print("savior TopMovie Initialize Error create filedb.");
					yield break;
				}
			}
		}

		Hashtable data=new Hashtable();
		data["application_version"]=10019;
		data["store_id"]=2;
		data["locale"]=Application.systemLanguage.ToString();
		data["model"]=SystemInfo.deviceModel;
		data["device_name"]=SystemInfo.deviceName;
		data["os_name"]=SystemInfo.operatingSystem;
		// os_name and os_version both receive the full operatingSystem string.
		data["os_version"]=SystemInfo.operatingSystem;
		data["device_token"]=string.Empty;
		Hashtable res=null;
		//非同期Loadingアニメーション
		StartCoroutine(NowLoadingDot());

		///initialize
		yield return StartCoroutine(m_con.Ajax((!string.IsNullOrEmpty(GameManager.userid)?"initialize":"create_id"),data,delegate(Hashtable r) {				res=r;			}));
		if ((int)res["status"]==200){
			if (string.IsNullOrEmpty(GameManager.userid)){
				GameManager.userid=res["user_id"].ToString();
				GameManager.usertoken=(string)res["user_token"];
				print("savior TopMovie Initialize:id="+GameManager.userid);
				UserInfo.SetUserID(GameManager.userid,GameManager.usertoken);
			}
			if (!(bool)res["success"]){
				print("savior TopMovie Initialize:devmsg="+((Hashtable)res["error_data"])["developerMessage"]+":usrmsg="+((Hashtable)res["error_data"])["userMessage"]);
			}

			print("savior TopMovie Initialize:res[mstlist_version].GetType="+res["mstlist_version"].GetType().Name);
			// The version can arrive as an int or a string. Both become an int, so "12" is stored
			// as 12.
			if (res["mstlist_version"].GetType().Name.Equals("Int32")){
				GameManager.mstver["mstlistnew"]=res["mstlist_version"];
			}else{
				GameManager.mstver["mstlistnew"]=int.Parse((string)res["mstlist_version"]);
			}

			if (((int)GameManager.mstver["mstlistnew"])!=((int)GameManager.mstver["mstlist"])){
				//MASTERリストの更新
				yield return StartCoroutine(m_dld.DlMaster());
			}

			SetProgressMsg(OHDefines.LOADMSG_FILELIST);
			yield return FileListLoader.Execution(progress,true,0,1);
			if (!string.IsNullOrEmpty(FileListLoader.error)){
				//エラー処理
			}

			// Asset download runs only once per install, tracked by the downloaded flag.
			// gamestatus 2 is set afterwards.
			if (!GameManager.downloaded){
				//アセットDL
				print("savior TopMovie ChechMaster:DlDatas");
				yield return StartCoroutine(m_dld.DlDatas());

				GameManager.gamestatus=2;
			}

			//サーバー情報からチュートリアルデータを持ってくる
			res=null;
			yield return StartCoroutine(m_con.Ajax("get_tutorial",null,delegate(Hashtable r) {				res=r;			}));
			// tutorialid 4 sets gamestatus 3 and stops. Any other value of 4 or more except 9
			// stops with gamestatus unchanged. Values below 4 and 9 continue to the user check.
			if ((int)res["status"]==200 && (bool)res["success"]){
				GameManager.tutorialid=GameManager.GetInt(res["tutorial_id"]);
				print("savior TopMovie.Initialize tutorial="+GameManager.tutorialid);
				if (GameManager.tutorialid==4){
					//クエスト１をクリアした状態からなので、セーブデータをなげて、ホームへ
					GameManager.gamestatus=3;
					yield break;
				}else if (GameManager.tutorialid>=4 && GameManager.tutorialid!=9){
					yield break;
				}
			}

			print("savior TopMovie ChechMaster:ChackNewGame");
			//初心者かどうかのチェック
			res=null;
			yield return StartCoroutine(m_con.Ajax("get_user",null,delegate(Hashtable r) {res=r;}));
			print("savior TopMovie:res[status="+res["status"]+":code="+res["code"]+":success="+res["success"]+":usermsg="+res["userMessage"]+":devmsg="+res["developerMessage"]);
			// An existing user reloads user data and the file list, then moves to gamestatus 5 or
			// 6.
			if ((int)res["status"]==200 && (bool)res["success"]){
				SetProgressMsg(OHDefines.LOADMSG_USER);
				yield return StartCoroutine( UserDataLoader.Execution(progress,m_con,m_dld,res));
				SetProgressMsg(OHDefines.LOADMSG_FILELIST);
				yield return StartCoroutine(FileListLoader.Execution(progress,false,0,1));
				if (!string.IsNullOrEmpty(FileListLoader.error)){
					//エラー処理
				}
				GameManager.gamestatus=(PlayerPrefs.GetInt(OHDefines.TUTORIAL_END,0)!=0 ? 6 : 5);
				yield break;
			}else if ((int)res["status"]==200 && !(bool)res["success"]){
				//セーバー選択ができるようになる
				if (GameManager.tutorialid==1){
					data=new Hashtable();
					data["tutorial_id"]=2;
					res=null;
					yield return StartCoroutine(m_con.Ajax("update_tutorial",data,delegate(Hashtable r) {				res=r;			}));
					if ((int)res["status"]!=200 || !(bool)res["success"]){
						yield break;
					}
					GameManager.tutorialid=2;
				}

				if (GameManager.tutorialid==3){
					//ニィックネーム入力へ
					GameManager.gamestatus=4;
				}else{
					//セーバー選択へ
					data=new Hashtable();
					data["tutorial_id"]=3;
					res=null;
					yield return StartCoroutine(m_con.Ajax("update_tutorial",data,delegate(Hashtable r) {				res=r;			}));
					if ((int)res["status"]!=200 || !(bool)res["success"]){
						yield break;
					}
					GameManager.tutorialid=3;
					GameManager.gamestatus=4;
				}
				yield break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//非同期Loadingアニメーション
	IEnumerator NowLoadingDot ()
	{		
		// Without a progress component nothing animates. Otherwise the loop has no exit and runs
		// until the object's coroutines stop.
		if (progress != null) {
			float rotation = 0f;		
			string dotString = ".";
		
			while (true) {
				rotation += (float)(1 * Time.deltaTime);
				// Every 0.5 s of accumulated frame time the suffix cycles ".", "..", "..." and
				// back to ".". It is appended to the latest cached progressMsg.
				if (rotation > 0.5f) {
					if (dotString != "...") {
						dotString += ".";
					}else{
						dotString = ".";
					}
					progress.SetMessage( progressMsg + dotString );
					rotation = 0f;
				}
				yield return null;		
			}
		}
	}
}
