/*
 * Startup checks for the my-page screen. CheckPopup records the tutorial as finished when
 * gamestatus is 6. CheckEvent then refreshes the home banner master data if its version changed,
 * redraws HomeBanner on Canvas and starts ChangeMain.CheckPresent. inprocess stays true until the
 * banner data is handled, and WaitForEnd lets other coroutines wait for that.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class MyPagePopups : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key set to 1 when the tutorial ends.
    /// </summary>
    public static readonly string TUTORIAL_END = "tutorialend";

    private bool inprocess;

    public MyPagePopups()
    {
    }

    public GameObject thisObject;

    void Start()
    {
      
    }

    void Update()
    {
    }

	public void CheckPopup(){
		inprocess = true;

		if (GameManager.gamestatus == 6) {
			PlayerPrefs.SetInt (TUTORIAL_END, 1);
			GameManager.gamestatus = 7;
		} 
		//チュートリアル終わり

		StartCoroutine(CheckInfo());

	}

	private IEnumerator CheckInfo(){
		// CheckEvent runs as its own coroutine, so CheckInfo finishes at once.
		StartCoroutine(CheckEvent());
		yield break;
	}
	

	private IEnumerator CheckEvent(){
		//	HomeBanner(リンクバナー)のマスタ更新
		Connecting con = GameManager.GetConnecting();
		Hashtable req = new Hashtable();
		
		//更新チェック
		int ver = -1;
		// A lasthomelink of 0 leaves ver at -1, which differs from 0, so the full download below
		// always runs.
		if (GameManager.lasthomelink != 0){
			ver = GameManager.lasthomelink;
			// Before nexthomelinktime, ver stays equal to lasthomelink, so nothing is downloaded.
			if (GameManager.UnixTime.Now() > GameManager.nexthomelinktime){
				req["top_banner_version"] = GameManager.lasthomelink;
				
				Hashtable res = null;
				yield return StartCoroutine(
					con.Ajax (
					"get_top_banner",
					req,
					(Hashtable r) => {
						res = r;
					}
					)
				);

				// On failure ver is unchanged and nexthomelinktime is not advanced, so the next
				// call asks again.
				if (res != null && (int)res["status"] == 200){
					if ( (bool)res["success"]){
						ver = (int)res["top_banner_version"];
						//時間のカウントは成功の時に
						GameManager.nexthomelinktime = GameManager.UnixTime.Now() + OHDefines.HOME_BANNER_INTERVALS;
					}
				}
			}
		}
					
		// Downloads only when the server reported a different version; version 0 is sent to
		// request the full data.
		if (GameManager.lasthomelink != ver){

			//エラー発生時もマスターデータを更新
			bool mst = false;
			req["top_banner_version"] = 0;	//更新時は0
			yield return StartCoroutine(
				con.DlApi("get_top_banner", req, (bool r)=>{mst = r;})
			);
		}	
		
		GameManager.ShowConnecting(false);
		// Cleared before the banner redraw and present check, so WaitForEnd returns before those
		// finish.
		inprocess = false;

		GameObject go = GameObject.Find("Canvas");
		if (go != null){
			HomeBanner hB = go.GetComponent<HomeBanner>();
			if (hB != null){
				yield return StartCoroutine(hB.UpdateDisp());
			}
		}

		ChangeMain cM = this.GetComponent<ChangeMain>();
		if (cM != null){
			StartCoroutine(cM.CheckPresent());
		}
	}

    public IEnumerator WaitForEnd(){
        while(this.inprocess){
            yield return null;
        }
    }
}
