/*
 * Drives the home scene. On start it locks buttons during the early tutorial, caches panels by
 * name, picks the first page from the stored back target, plays home music and checks the present
 * box. The page methods then toggle the cached panels, so they rely on Start having filled those
 * fields first. Tapping quest walks the area and stage masters in order to find the furthest
 * reachable stage, may detour into a story scene, and then loads the quest scene. GameManager
 * holds the shared state these steps read and set, such as tutorial progress, quest position and
 * the back target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class  ChangeMain : MonoBehaviour
{
	/// <summary>
	/// SelectPage must carry both a ChangeMain and a MyPagePopups, because Start and MyPage fetch
	/// them from it.
	/// </summary>
	public GameObject		SelectPage;
	/// <summary>
	/// Back target read from ClickDecision in Start, which decides whether MyPage or MinePage is
	/// shown first.
	/// </summary>
	private string			resultBackContents;

	private GameObject		Main_Panel;
	private GameObject		MainBody_Panel;
	private GameObject		MainHeader_Panel;
	private GameObject		MenuFooter_Panel;
	private GameObject		MyPage_Panel;
	private GameObject		Directional_light;
	private GameObject		Bunner_Panel1;
	private GameObject		Bunner_Panel2;
	private GameObject		Bunner_Panel3;
	private	GameObject		PresentInfo;
	private GameObject		Dialog_Panel;
	/// <summary>
	/// MyPage keeps this popup helper so that GotoInfo can wait for its popups before leaving the
	/// scene, and GotoInfo clears it once it has waited.
	/// </summary>
	private MyPagePopups	mpp;

	private IEnumerator Start()
	{
		// Below tutorial step 9 these buttons are locked by name. GameObject.Find only returns
		// active objects, so each named button must exist and be active at this point.
		if(GameManager.tutorialid < 9)
		{
			string[] killbtns = new string[]{"BoxBtn"
				,"MailBtn"
				,"SaviorBtn"
				,"EpicBtn"
				,"TabImg"
			};
			foreach(string btn in killbtns)
			{
				GameObject.Find(btn).GetComponent<Button>().interactable = false;
			}
		}
		GameObject battleButton = GameObject.Find("DEBUGButton");
		if(battleButton != null)
		{
			battleButton.SetActive(false);
		}
		// The connecting overlay stays up through start-up, and both exits after this point hide
		// it again.
		GameManager.ShowConnecting(true,true);
		
		Main_Panel = GameObject.Find("MainPanel");
		MainBody_Panel = GameObject.Find("MainBodyPanel");
		MainHeader_Panel = GameObject.Find("MainHeaderPanel1");
		MenuFooter_Panel = GameObject.Find("MenuFooterPanel2");
		MyPage_Panel = GameObject.Find("MyPagePanel");
		Directional_light = GameObject.Find("Directional light");
		Bunner_Panel1 = GameObject.Find("BunnerPanel");
		Bunner_Panel2 = GameObject.Find("BunnerPanel 2");
		Bunner_Panel3 = GameObject.Find("BunnerPanel 3");
		PresentInfo = GameObject.Find("CheckImg");
		// Banner panels and the present marker are found while still active and cached before
		// being hidden, because Find cannot locate them once they are inactive. The BunnerPage
		// methods depend on these cached references.
		if(Bunner_Panel1 != null)
		{
			Bunner_Panel1.SetActive(false);
		}
		if(Bunner_Panel2 != null)
		{
			Bunner_Panel2.SetActive(false);
		}
		if(Bunner_Panel3 != null)
		{
			Bunner_Panel3.SetActive(false);
		}
		if(PresentInfo != null)
		{
			PresentInfo.SetActive(false);
		}

		Dialog_Panel = GameObject.Find("DialogPanel");
		HomeBanner hb = GetComponent<HomeBanner>();
		if(hb != null)
		{
			StartCoroutine(hb.UpdateDisp());
		}
		// "MenuMenu_Btn" opens my page, "Mine_Btn" opens the mine page, and any other value falls
		// back to my page.
		resultBackContents = ClickDecision.getBackContents();
		if(resultBackContents == "MenuMenu_Btn")
		{
			ChangeMain changemain = SelectPage.GetComponent<ChangeMain>();
            if(changemain != null)
            {
                changemain.MyPage();
            }
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "Mine_Btn")
		{
			ChangeMain changemain = SelectPage.GetComponent<ChangeMain>();
            if(changemain != null)
            {
                changemain.MinePage();
            }
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else
		{
			ChangeMain changemain = SelectPage.GetComponent<ChangeMain>();
			changemain.MyPage();
		}
		GameManager.playBgm(GameManager.home_bgm);
		// CheckPresentBox leaves its outcome in checkPresentResult, and -1 ends start-up early,
		// skipping the tutorial hand-off.
		yield return StartCoroutine(DataBaseFunction.CheckPresentBox(this, true));
		if(DataBaseFunction.checkPresentResult == -1)
		{
			GameManager.ShowConnecting(false,true);
			yield break;
		}
		// At tutorial step 9, on the first visit only, the buttons are locked again and GotoInfo
		// takes the player to the DataBase scene with the mail button as back target.
		if(GameManager.tutorialid == 9 && !GameManager.infoFirstOpenFlag)
		{
			string[] killbtns = new string[]{"BoxBtn"
				,"MailBtn"
				,"SaviorBtn"
				,"EpicBtn"
				,"TabImg"
			};
			foreach(string btn in killbtns)
			{
				GameObject.Find(btn).GetComponent<Button>().interactable = false;
			}
			StartCoroutine(GotoInfo());
		}
		GameManager.ShowConnecting(false,true);
	}

	IEnumerator GotoInfo()
	{
		// Waits for any popup opened by MyPage so that the scene change does not cut it off.
		if(mpp != null)
		{
			yield return StartCoroutine(mpp.WaitForEnd());
			mpp = null;
		}
		// Polls once per frame for up to 15 real-time seconds until the overlay count drops to 1.
		// If it has not dropped by then, the count is forced to 1 before the overlay is hidden.
		float timeout = Time.realtimeSinceStartup + 15;
		Connecting con = GameManager.GetConnecting();
		while(con.showcount > 1 && timeout > Time.realtimeSinceStartup)
		{
			yield return null;
		}
		if(con.showcount > 1)
		{
			con.showcount = 1;
		}
		// Disabling the event system blocks taps during the two-second pause before the scene
		// loads.
		GameObject ey = GameObject.Find("EventSystem");
		if(ey != null)
		{
			ey.SetActive(false);
		}
		GameManager.ShowConnecting(false,true);
		yield return new WaitForSeconds(2f);
		GameManager.BackContents = "Mail_Btn";
		LoadingLevel.Execution("DataBase");
	}

	private void Update()
	{
    }

	/// <summary>
	/// Shows the my-page layout with header, my-page panel and light on and the dialog off. From
	/// tutorial step 8 on, it also asks MyPagePopups to check for popups and keeps that component
	/// in mpp.
	/// </summary>
	public void MyPage()
	{
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);

		MainHeader_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		MyPage_Panel.SetActive(true);

		Directional_light.SetActive(true);

		Dialog_Panel.SetActive(false);
		if(GameManager.tutorialid < 8)
		{
			return;
		}
		mpp = SelectPage.GetComponent<MyPagePopups>();
		mpp.CheckPopup();
	}

	/// <summary>
	/// Mine layout has header, my-page panel and light off and the footer on, followed by a
	/// one-second fade in from black with an empty completion callback.
	/// </summary>
	public void MinePage()
	{
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);

		MainHeader_Panel.SetActive(false);
		MenuFooter_Panel.SetActive(true);
		MyPage_Panel.SetActive(false);

		Directional_light.SetActive(false);

		Dialog_Panel.SetActive(false);

        ScreenFadeManager.Instance.FadeIn(1f, Color.black, new ScreenFadeManager.OnComplete(() =>
            {
            }));
	}

	/// <summary>
	/// Each BunnerPage method shows one of the three cached banner panels and hides the other two,
	/// so all three must have been found in Start.
	/// </summary>
	public void BunnerPage1()
	{
		Bunner_Panel1.SetActive(true);
		Bunner_Panel2.SetActive(false);
		Bunner_Panel3.SetActive(false);
	}

	public void BunnerPage2()
	{
		Bunner_Panel1.SetActive(false);
		Bunner_Panel2.SetActive(true);
		Bunner_Panel3.SetActive(false);
	}

	public void BunnerPage3()
	{
		Bunner_Panel1.SetActive(false);
		Bunner_Panel2.SetActive(false);
		Bunner_Panel3.SetActive(true);
	}

    /// <summary>
    /// Places a WebView over the "MainTxt" panel, centred on screen, and loads the url. A 640-wide
    /// resolution sizes the panel to 588×722, widths 642 to 1078 size it to 660×816, and other
    /// widths keep its current size. Margins come from centring: on a 640×1136 screen with a
    /// 588×722 rect, left = 320−294 = 26, top = 568−361 = 207, right = 640−26−588 = 26, and bottom
    /// = 1136−207−722 = 207.
    /// </summary>
    void ShowWebView(string url)
    {
		Resolution rs = Screen.currentResolution;
		if(640 == rs.width)
		{
			GameObject panel = GameObject.Find("MainTxt");
			RectTransform rectTransform = panel.GetComponent<RectTransform>();
			// 横幅、縦幅を設定する
			rectTransform.sizeDelta = new Vector2 (588f, 722f);

			// シーンから探し当てた場合のチェック
			if (panel == null){
				return;
			}

			// 画面のScaleを取得
			GameObject obj = GameObject.Find("Canvas");
			Vector3 scale = obj.GetComponent<RectTransform>().localScale;

            float scaleX = 1f;

			Debug.Log("<color=red>scaleX:" + scaleX +"</color>");

			Debug.Log("<color=red>ShowDialog:webView:#02</color>");
			Rect Bounds = panel.GetComponent<RectTransform>().rect;
			Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
			Debug.Log("<color=red>Panel.bounds=" + Bounds.x + ", " + Bounds.y + ", " + Bounds.width + ", " + Bounds.height + "</color>");
			Debug.Log("<color=red>World position:x=" + panel.transform.position.x
					+ ", y=" + panel.transform.position.y
					+ "</color>");

			float width = Bounds.width * scaleX;
			float height = Bounds.height * scaleX;

			// Screen.width / 2 is integer division, so an odd width loses half a pixel before the
			// value becomes a float.
			float positionX = Screen.width / 2;
			float positionY = Screen.height / 2;

			Debug.Log("<color=red>width:"
					+ width + ", height:" + height + "</color>");
			Debug.Log("<color=red>positionX:"
					+ positionX + "positionY:" + positionY + "</color>");
			// Init takes distances from each screen edge, not a size, and the int casts truncate
			// toward zero.
			int px = (int)(positionX - (width / 2));
			int py = (int)(positionY - (height / 2));

			int pr = (int)(Screen.width - px - width);
			int pb = (int)(Screen.height - py - height);
			Debug.Log("<color=red>左:" + px + ", 上:" + py
					+ ", 右:" + pr + ", 下:" + pb + "</color>");
			panel.GetComponent<WebView>().Init(px, py, pr, pb);

			panel.GetComponent<WebView>().Load(url);
		}
		else if(641 < Screen.currentResolution.width && 1079 > Screen.currentResolution.width)
		{
			GameObject panel = GameObject.Find("MainTxt");
			RectTransform rectTransform = panel.GetComponent<RectTransform>();
			// 横幅、縦幅を設定する
			rectTransform.sizeDelta = new Vector2 (660f, 816f);

			// シーンから探し当てた場合のチェック
			if (panel == null){
				return;
			}

			// 画面のScaleを取得
			GameObject obj = GameObject.Find("Canvas");
			Vector3 scale = obj.GetComponent<RectTransform>().localScale;

            float scaleX = 1f;

			Debug.Log("<color=red>scaleX:" + scaleX +"</color>");

			Debug.Log("<color=red>ShowDialog:webView:#02</color>");
			Rect Bounds = panel.GetComponent<RectTransform>().rect;
			Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
			Debug.Log("<color=red>Panel.bounds=" + Bounds.x + ", " + Bounds.y + ", " + Bounds.width + ", " + Bounds.height + "</color>");
			Debug.Log("<color=red>World position:x=" + panel.transform.position.x
					+ ", y=" + panel.transform.position.y
					+ "</color>");

			float width = Bounds.width * scaleX;
			float height = Bounds.height * scaleX;

			float positionX = Screen.width / 2;
			float positionY = Screen.height / 2;

			Debug.Log("<color=red>width:"
					+ width + ", height:" + height + "</color>");
			Debug.Log("<color=red>positionX:"
					+ positionX + "positionY:" + positionY + "</color>");
			int px = (int)(positionX - (width / 2));
			int py = (int)(positionY - (height / 2));

			int pr = (int)(Screen.width - px - width);
			int pb = (int)(Screen.height - py - height);
			Debug.Log("<color=red>左:" + px + ", 上:" + py
					+ ", 右:" + pr + ", 下:" + pb + "</color>");
			panel.GetComponent<WebView>().Init(px, py, pr, pb);

			panel.GetComponent<WebView>().Load(url);
		}
		else
		{
			GameObject panel = GameObject.Find("MainTxt");

			// シーンから探し当てた場合のチェック
			if (panel == null){
				return;
			}

			// 画面のScaleを取得
			GameObject obj = GameObject.Find("Canvas");
			Vector3 scale = obj.GetComponent<RectTransform>().localScale;

            float scaleX = 1f;

			Debug.Log("<color=red>scaleX:" + scaleX +"</color>");

			Debug.Log("<color=red>ShowDialog:webView:#02</color>");
			Rect Bounds = panel.GetComponent<RectTransform>().rect;
			Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
			Debug.Log("<color=red>Panel.bounds=" + Bounds.x + ", " + Bounds.y + ", " + Bounds.width + ", " + Bounds.height + "</color>");
			Debug.Log("<color=red>World position:x=" + panel.transform.position.x
					+ ", y=" + panel.transform.position.y
					+ "</color>");

			float width = Bounds.width * scaleX;
			float height = Bounds.height * scaleX;

			float positionX = Screen.width / 2;
			float positionY = Screen.height / 2;

			Debug.Log("<color=red>width:"
					+ width + ", height:" + height + "</color>");
			Debug.Log("<color=red>positionX:"
					+ positionX + "positionY:" + positionY + "</color>");
			int px = (int)(positionX - (width / 2));
			int py = (int)(positionY - (height / 2));

			int pr = (int)(Screen.width - px - width);
			int pb = (int)(Screen.height - py - height);
			Debug.Log("<color=red>左:" + px + ", 上:" + py
					+ ", 右:" + pr + ", 下:" + pb + "</color>");
			panel.GetComponent<WebView>().Init(px, py, pr, pb);

			panel.GetComponent<WebView>().Load(url);
		}
    } // ShowWebView

	/// <summary>
	/// Shows the dialog and opens the HomeBanner url in the web view, which requires a HomeBanner
	/// component on this object.
	/// </summary>
	public void DialogPanelPage()
	{
		Dialog_Panel.SetActive(true);

		HomeBanner hb = GetComponent<HomeBanner>();
        ShowWebView(hb.url);
	}

	/// <summary>
	/// Hides the dialog and destroys the object named "WebViewObject" if it is found.
	/// </summary>
	public void DialogPanelEndPage()
	{
		Dialog_Panel.SetActive(false);
		GameObject wvobj = GameObject.Find("WebViewObject");
	
		if(wvobj != null)
		{
			GameObject.Destroy(wvobj);
		}
	}

   public void OnTapQuest()
    {
        StartCoroutine(TapQuest());
    }
    /// <summary>
    /// Resets the quest position in GameManager, then walks the areas of galaxy 1 in idx order. A
    /// missing get_area row ends the walk at the previous area, or raises a system error if it is
    /// the first area. A status below 2 stops the walk at that area, and a status below 1 first
    /// plays the area's before-scenario. The same walk then runs over that area's stages, skipping
    /// idx 0.
    /// </summary>
    private IEnumerator TapQuest()
    {
        GameManager.ShowConnecting(true, true); // ローディング開始
        int areaid = 0;
        int stageid = 0;
        int questid = 0;

		GameManager.area_num = 0;
		GameManager.area_id = 0;
		GameManager.stage_num = 0;
		GameManager.stage_id = 0;
		GameManager.quest_num = 0;
		GameManager.quest_id = 0;

		// 前に進められるエリアを見つける
        int areabk = 0;
		// Example: if area A has status 2 and area B has status 1, A is recorded and kept in
		// areabk. B is then recorded and the loop breaks with areaid B, with no story played
		// because its status is not below 1.
		List<Hashtable> lhm = GameManager.GetSql("area_mst", "galaxy_id = " + 1 + " and idx > 0", "order by idx", 0, 0);
        foreach (Hashtable area in lhm)
        {
		    areaid = (int)area["area_id"];
		    List<Hashtable> lh = GameManager.GetSql("get_area", "area_id=" + areaid, null, 0, 0);
		    if(lh.Count < 1)
		    {
				if (areabk == 0)
				{
					GameManager.ShowConnecting(false, true); // ローディング終了
                    GameManager.SystemError();
                    yield break;
				}
				else
				{
				    areaid = areabk;
					break;
				}
		    }
			print("savior ChangeMain.OnTapQuest:area=" + areaid + ":status=" + lh[0]["status"]);
            GameManager.area_num = (int)area["idx"];
            GameManager.area_id = areaid;
            // 開放されていない場合は
            if ((int)lh[0]["status"] < 2)
            {
				//大エリアの開放前ストーリー
				if((int)lh[0]["status"] < 1)
				{
					int res = 0;
					// This local function lets GotoStory report back through res. A value of 0
					// means carry on; any other value stops this coroutine, because GotoStory
					// either had no connection or has already started loading the story scene.
					void c(int r){ res = r; }
					yield return StartCoroutine(GotoStory((int)area["before_scenario_id"], c));
					if(res != 0)
					{
						GameManager.ShowConnecting(false, true); // ローディング終了
						yield break;
					}
		        }
                break;
            }
            areabk = areaid;
        }

		// 前に進められるステージを見つける
        int stagebk = 0;
        // If the stage loop ends without breaking, stage_id keeps the last stage seen, so a fully
        // opened area enters the quest scene at its final stage.
        lhm = GameManager.GetSql("stage_mst", "area_id=" + areaid, "order by idx", 0, 0);
		foreach (Hashtable stage in lhm)
		{
			print("idx=" + (int)stage["idx"]);
			if((int)stage["idx"] == 0)
			{
				continue;
			}
		    stageid = (int)stage["stage_id"];
		    List<Hashtable> lh = GameManager.GetSql("get_stage", "stage_id=" + stageid, null, 0, 0);
		    if(lh.Count < 1)
		    {
				if (stagebk == 0)
				{
					GameManager.ShowConnecting(false, true); // ローディング終了
                    GameManager.SystemError();
					yield break;
				}
				else
				{
				    stageid = stagebk;
					break;
				}
		    }
			print("savior ChangeMain.OnTapQuest:stage=" + stageid + ":status=" + lh[0]["status"]);
            GameManager.stage_num = (int)stage["idx"];
            GameManager.stage_id = stageid;
            // 開放されていない場合は
            if ((int)lh[0]["status"] < 2)
            {
                int res = 0;
                void c(int r){ res = r; }
                yield return StartCoroutine(GotoStory((int)stage["before_scenario_id"], c));
                if (res != 0)
                {
                    GameManager.ShowConnecting(false, true); // ローディング終了
                    yield break;
                }
                break;
            }
            stagebk = stageid;
        }

		GameManager.ShowConnecting(false, true); // ローディング終了
		GameManager.BackContents = "Epic_Btn";
		LoadingLevel.Execution("Quest");
    } // TapQuest

    /// <summary>
    /// Reports 0 when sid is 0, or when get_scenario already holds a row for sid after the
    /// download, and in both cases no story plays. Reports -1 without a connection. Otherwise it
    /// sets up the BattleStory scene with this single scenario and reports 1.
    /// </summary>
    private IEnumerator GotoStory(int sid, System.Action<int> res)
    {
        if (sid == 0)
        {
            res(0);
            yield break;
        }
		bool mst = false;
		Connecting con = GameManager.GetConnecting();
		if(con == null)
		{
			GameManager.ShowConnecting(false, true); // ローディング終了
            res(-1);
            yield break;
		}
		// Downloads the scenario table before looking sid up, and hides the overlay whatever the
		// outcome.
		yield return StartCoroutine(con.DlApi("get_scenario", null, (bool r) => {mst = r;}));
		GameManager.ShowConnecting(false, true); // ローディング終了
        Hashtable ht = GameManager.GetSqlOne("get_scenario", "scenario_id = " + sid, null, 0);
        if (ht != null)
        {
                res(0);
                yield break;
        }
        GameManager.ret_story = 0;
        GameManager.BackContents = "Epic_Btn";
        GameManager.scenario = new List<int>() { sid };
        LoadingLevel.Execution("BattleStory");
        res(1);
    }

	/// <summary>
	/// Counts presents whose expire value is at or after ChangeDataBase.Now() and shows the present
	/// marker only when at least one remains. A missing or unsuccessful response counts as zero
	/// presents.
	/// </summary>
	public IEnumerator CheckPresent()
	{
		Connecting con = GameManager.GetConnecting();
		Hashtable res = null;
		yield return StartCoroutine(con.Ajax("get_presentbox", null, (Hashtable r) => {res = r;}));
		int presents = 0;
		if(res != null && (int)res["status"] == 200 && (bool)res["success"] 
				&& res.ContainsKey("present_data"))
		{
			long now = ChangeDataBase.Now();
			foreach(Hashtable p in ((Hashtable)res["present_data"]).Values)
			{
				if(System.Convert.ToInt64(p["expire"]) >= now)
				{
					presents ++;
				}
			}
		}
		GameManager.ShowConnecting(false,true);
		if(PresentInfo != null)
		{
			PresentInfo.SetActive(presents > 0);
		}
	}
	/// <summary>
	/// Removes "CanvasPanel" and loads the battle scene directly; Start hides the object named
	/// DEBUGButton whenever it is found.
	/// </summary>
	public void DEBUGProc()
	{
		Destroy(GameObject.Find("CanvasPanel"));
		LoadingLevel.Execution("Battle/Scenes/Battle");
	}
}
