/*
 * Drives the event and tower (エスペランサ) screens of the quest scene by switching which panels are
 * active. ShowWebView sizes the "DetailMainTxt" panel for two screen widths and opens a WebView on
 * it with equal margins on each side. The event detail pages open and close that view.
 * TowerEventPage only proceeds while GameManager reports a tower event running; it then shows the
 * tower panel and initialises the "View" object's TowerEventPanel. The confirmation and
 * information pages switch four tabs by swapping sprites and showing one detail panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class ChangeQuest : MonoBehaviour
{
	#region ＷＥＢビュー。		
	/// <summary>
	/// Lays a WebView over the "DetailMainTxt" object and loads url into it. The view is placed by
	/// its margins from each screen edge rather than by its size.
	/// </summary>
	private void ShowWebView(string url)
    {
        //サイズチェック用のパネルオブジェクトを
        GameObject obj = GameObject.Find("DetailMainTxt");

        // GameObject.Find returns only active objects, so this returns early whenever the detail
        // panel is hidden or missing, and nothing is loaded.
        if (obj == null)
        {
            return;
        }

		// Only the resolution width is tested. Exactly 640 gets 588x722, widths from 642 to 1078
		// get 660x816, and any other width keeps the size set in the scene.
		if (Screen.currentResolution.width == 640)
		{
			RectTransform rectTransform = obj.GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(588, 722);
		}
		else if (Screen.currentResolution.width > 641 && Screen.currentResolution.width < 1079)
		{
			RectTransform rectTransform = obj.GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(660, 816);
		}

		// The canvas scale is read, but the view is sized with a fixed scaleX of 1.0.
		GameObject canvasObj = GameObject.Find("Canvas");
        Vector3 scale = canvasObj.GetComponent<RectTransform>().localScale;
        var scaleX = 1.0f;
        UnityEngine.Debug.Log("<color=red>scaleX:" + scaleX + "</color>");

        //オブジェクトのサイズを取得しています
        UnityEngine.Debug.Log("<color=red>ShowDialog:webView:#02</color>");

        //WebViewを表示する際の左上の位置を調整しています
        //Screen.width：画面の横幅を表します。Screen.height：縦の長さを表します。

        // 位置、大きさ情報
        Rect bounds = obj.GetComponent<RectTransform>().rect; //四角形
        // The rect is read after the resize above, so the margins below come from the adjusted
        // size.
        UnityEngine.Debug.Log("<color=red>Bounds:" + bounds + "</color>");
        //位置は　中心が０
        UnityEngine.Debug.Log("<color=red>Panel.bounds=" + bounds.x + ", " + bounds.y + ", " + bounds.width + ", " + bounds.height + "</color>");
        UnityEngine.Debug.Log("<color=red>World position:x=" + obj.transform.position.x + ", y=" + obj.transform.position.y + "</color>");

        // Both dimensions use the same factor, scaleX, which is 1.0 here, so width and height are
        // the rect size in pixels.
        var width = bounds.width * scaleX;
        var height = bounds.height * scaleX;

        // Integer halves of the screen. This is the centre point the view is positioned around.
        int positionX = Screen.width / 2;
        int positionY = Screen.height / 2;

        UnityEngine.Debug.Log("<color=red>width:" + width + ", height:" + height + "</color>");
        UnityEngine.Debug.Log("<color=red>positionX:" + positionX + "positionY:" + positionY + "</color>");

        // Left and top margins centre the rect on the screen. For example, on a 1080x1920 screen
        // with a 660x816 rect, positionX is 540 and positionY is 960. That gives x = 540 - 330 =
        // 210 and y = 960 - 408 = 552.
        int x = (int)(positionX - (width / 2));
        int y = (int)(positionY - (height / 2));
        // y2 is the right margin and x2 the bottom margin, despite their names, as the log below
        // labels them. Continuing the example, y2 = 1080 - 210 - 660 = 210 and x2 = 1920 - 552 -
        // 816 = 552, so opposite margins are equal.
        int y2 = (int)(Screen.width - x - width);
        int x2 = (int)(Screen.height - y - height);

        // Init receives the margins in left, top, right, bottom order. It runs before Load so the
        // view has its bounds before the page is requested.
        UnityEngine.Debug.Log("<color=red>左:" + x + ", 上:" + y + ", 右:" + y2 + ", 下:" + x2 + "</color>");
        //WebViewの幅と高さを設定しています
        obj.GetComponent<WebView>().Init(x, y, y2, x2);
        //表示するURLをコールしてあげます
        obj.GetComponent<WebView>().Load(url);
    }

    /// <summary>
    /// Opens the detail page for the current event's stage. The cast unboxes eventData["stage_id"]
    /// and throws if that value is not a boxed int.
    /// </summary>
    public void EventQusetDetailPage()
    {
        EventQusetDetailPage2((int)GameManager.eventData["stage_id"]);
    }

    /// <summary>
    /// Closes every other dialog sub-panel, then shows the event quest detail panel and loads the
    /// page for id inside it.
    /// </summary>
    public void EventQusetDetailPage2(int id)
    {
        Dialog_Panel.SetActive(true);
        QuestAreaConfirmation_Panel.SetActive(false);
        QuestStageConfirmation_Panel.SetActive(false);
        QuestSelectConfirmation_Panel.SetActive(false);
        EventStartDialog_Panel.SetActive(false);
        EventShortagetDialog_Panel.SetActive(false);
        EventShortagetDialog_Panel1.SetActive(false);
        HelperFriend_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
        GovernanceDialog_Panel.SetActive(false);
        GovernanceNgDialog_Panel.SetActive(false);
        FirstGovernanceDialog_Panel.SetActive(false);
        PrisonerDialog_Panel.SetActive(false);

        //イベントクエストの詳細
        EventQuestDetail_Panel.SetActive(true);

        // The id is appended to EVENTQUEST_URL as-is. For example, id 12 requests EVENTQUEST_URL
        // followed by "12".
        string url = EVENTQUEST_URL + id;
        this.ShowWebView(url);
    }
    /// <summary>
    /// Hides the dialog layer and all its sub-panels, including the event detail panel, and then
    /// removes the web view.
    /// </summary>
    public void EventQusetDetailEndPage()
    {
        Dialog_Panel.SetActive(false);
        QuestAreaConfirmation_Panel.SetActive(false);
        QuestStageConfirmation_Panel.SetActive(false);
        QuestSelectConfirmation_Panel.SetActive(false);
        EventStartDialog_Panel.SetActive(false);
        EventShortagetDialog_Panel.SetActive(false);
        EventShortagetDialog_Panel1.SetActive(false);
        HelperFriend_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
        GovernanceDialog_Panel.SetActive(false);
        GovernanceNgDialog_Panel.SetActive(false);
        FirstGovernanceDialog_Panel.SetActive(false);
        PrisonerDialog_Panel.SetActive(false);

        //イベントクエストの詳細
        EventQuestDetail_Panel.SetActive(false);

        // The web view is torn down by destroying the object named "WebViewObject". Find returns
        // null when it is already gone, so a second close just skips the Destroy.
        var win = GameObject.Find("WebViewObject");
        if (win != null)
		{
            Destroy(win);
		}
    }
    #endregion


	#region エスペランサ参加情報
	/// <summary>
	/// エスペランサ参加情報ＰＡＮＥＬを表示する。
	/// ここは直でLoadするから。
	/// </summary>
	public void TowerEventPage()
    {

		// Checked before any panel or back action changes, so outside the event period the screen
		// stays as it was and only the error dialog appears.
		if (!GameManager.IsActTowerQuest())
		{
			GameManager.ErrorDialog(this, null, "エスペランサ開催期間ではありません", "閉じる", null, null, null);
			return;
		}

		// Registers BackQuestPage as the back action for this screen.
		GameManager.SetBack(BackQuestPage);

		// SelectHelp is 4 on this page, while TowerEventSelectPage uses 3.
		GameManager.SelectHelp = 4;

		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);

		Quest_Panel.SetActive(false);
		QuestSelect_Panel.SetActive(false);
		QuestArena_Panel.SetActive(false);
		QuestGuild_Panel.SetActive(false);

		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);
		Confirmation_Panel.SetActive(false);
		Dialog_Panel.SetActive(false);
		Savior_DetailPanel.SetActive(false);
		Item_Panel.SetActive(false);
		GovernanceDetail_Panel.SetActive(false);
		GovernanceSaviorList_Panel.SetActive(false);
		GovernanceDialog_Panel.SetActive(false);
		GovernanceNgDialog_Panel.SetActive(false);
		FirstGovernanceDialog_Panel.SetActive(false);
		Prisoner_panel.SetActive(false);
		// TowerEvent_Panel is activated before the "View" lookup below, because GameObject.Find
		// cannot see inactive objects.
		TowerEvent_Panel.SetActive(true);

		Confirmation_Panel2.SetActive(false);

		LoadPrefab(null);

		// Init runs last, after LoadPrefab(null), so the panel is set up on the fully switched
		// screen.
		GameObject.Find("View").GetComponent<TowerEventPanel>().Init();
	}

	//エスペランサ選択画面
	public void TowerEventSelectPage(Hashtable questData)
	{
		// Shows the party and quest setup for a tower quest by handing questData to
		// TowerBattleSettingPanel.Init as a coroutine.
		GameManager.SetBack(BackQuestPage);

		// Only when the previous contents were "TowerQuestSelParty" are the other panels hidden
		// first. On other entries they keep their current state.
		if (resultBackContents == "TowerQuestSelParty")
		{
			Item_Panel.SetActive(false);
			Savior_DetailPanel.SetActive(false);
			Quest_Panel.SetActive(false);
			Event_Panel.SetActive(false);
			Event_Quest_Panel.SetActive(false);
			Confirmation_Panel.SetActive(false);
			GovernanceSaviorList_Panel.SetActive(false);
			GovernanceDetail_Panel.SetActive(false);
			Prisoner_panel.SetActive(false);
			TowerEvent_Panel.SetActive(false);
			Confirmation_Panel2.SetActive(false);
			Dialog_Panel.SetActive(false);
		}

		//TOP:遠征部隊選択
		//BACK:BackQuestPage
		GameManager.SelectHelp = 3;

		//タワーのエスペランサの一番上のロビー
		TowerEventMain_Img.SetActive(true);

		
		//クエストパーティーを選択してね。
		MainBody_Panel.SetActive(true);
		// Confirmation_Panel2 is made active but collapsed to zero scale. Its children therefore
		// exist for the setup coroutine but are drawn at zero size.
		Confirmation_Panel2.SetActive(true);

		Confirmation_Panel2.transform.localScale = Vector2.zero;

		//Confirmationは非表示のしといて
		Confirmation_Panel.SetActive(false);

		// The TowerBattleSettingPanel is taken from this same GameObject, and its Init coroutine
		// runs on this MonoBehaviour.
		StartCoroutine(GetComponent<TowerBattleSettingPanel>().Init(questData));
	}

    ///選択を決定して遠征確認
    public void TowerEventConfirmationPage()
    {
        // Builds the tower confirmation screen: main frame on, every other content panel off, and
        // Confirmation_Panel2 on with its first information tab selected.
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        
        Quest_Panel.SetActive(false);
        QuestSelect_Panel.SetActive(false);
        QuestArena_Panel.SetActive(false);
        QuestGuild_Panel.SetActive(false);
        Event_Panel.SetActive(false);
        Event_Quest_Panel.SetActive(false);
        Confirmation_Panel.SetActive(false);
        Savior_DetailPanel.SetActive(false);
        Item_Panel.SetActive(false);
        GovernanceDetail_Panel.SetActive(false);
        GovernanceSaviorList_Panel.SetActive(false);
        GovernanceDialog_Panel.SetActive(false);
        GovernanceNgDialog_Panel.SetActive(false);
        FirstGovernanceDialog_Panel.SetActive(false);
        Prisoner_panel.SetActive(false);

        TowerEvent_Panel.SetActive(false);
        Confirmation_Panel2.SetActive(true);

        //InformationDetail_Panel
        UnityEngine.UI.Image img1 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 1", false).GetComponent<UnityEngine.UI.Image>();
        // In all four tab methods, the chosen tab gets the sprite name ending in 0 and the others
        // the name ending in 1. Here that is tab 1.
        img1.sprite = Resources.Load<Sprite>("images/" + "bt005100");

        UnityEngine.UI.Image img2 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 2", false).GetComponent<UnityEngine.UI.Image>();
        img2.sprite = Resources.Load<Sprite>("images/" + "bt005111");

        UnityEngine.UI.Image img3 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 3", false).GetComponent<UnityEngine.UI.Image>();
        img3.sprite = Resources.Load<Sprite>("images/" + "bt005121");

        UnityEngine.UI.Image img4 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 4", false).GetComponent<UnityEngine.UI.Image>();
        img4.sprite = Resources.Load<Sprite>("images/" + "bt005131");

        
        InformationDetail_Panel.SetActive(true);
        //影響力上昇表
        TrendDetail_Panel.SetActive(false);
        //エスペランサ階層制限
        LimitDetail_Panel.SetActive(false);
        //遠征報酬
        RemunerationDetail_Panel.SetActive(false);

        //fadeIn正常
        ScreenFadeManager scrMgr = ScreenFadeManager.Instance;
        Color FADE_COL = Color.black;
        // Fades in from black over one second. The completion callback does nothing.
        scrMgr.FadeIn(1f, FADE_COL, new ScreenFadeManager.OnComplete(() => { return; }));
    }

    /// <summary>
    /// Selects information tab 1 and shows InformationDetail_Panel, hiding the other three detail
    /// panels.
    /// </summary>
    public void TowerEventInformationPage1()
    {
        
        // GameObjectから子供のImageコンポーネントを探します

        UnityEngine.UI.Image img1 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 1", false).GetComponent<UnityEngine.UI.Image>();
        img1.sprite = Resources.Load<Sprite>("images/" + "bt005100");

        UnityEngine.UI.Image img2 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 2", false).GetComponent<UnityEngine.UI.Image>();
        img2.sprite = Resources.Load<Sprite>("images/" + "bt005111");

        UnityEngine.UI.Image img3 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 3", false).GetComponent<UnityEngine.UI.Image>();
        img3.sprite = Resources.Load<Sprite>("images/" + "bt005121");

        UnityEngine.UI.Image img4 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 4", false).GetComponent<UnityEngine.UI.Image>();
        img4.sprite = Resources.Load<Sprite>("images/" + "bt005131");

        //InformationDetail_Panel
        InformationDetail_Panel.SetActive(true);
        //影響力上昇表
        TrendDetail_Panel.SetActive(false);
        //エスペランサ階層制限
        LimitDetail_Panel.SetActive(false);
        //遠征報酬
        RemunerationDetail_Panel.SetActive(false);
	}

	///影響力上昇表
	public void TowerEventInformationPage2()
    {
        // Tab 2 gets the name ending in 0, so it is drawn as the selected tab.
        UnityEngine.UI.Image img1 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 1", false).GetComponent<UnityEngine.UI.Image>();
        img1.sprite = Resources.Load<Sprite>("images/" + "bt005101");

        UnityEngine.UI.Image img2 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 2", false).GetComponent<UnityEngine.UI.Image>();
        img2.sprite = Resources.Load<Sprite>("images/" + "bt005110");

        UnityEngine.UI.Image img3 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 3", false).GetComponent<UnityEngine.UI.Image>();
        img3.sprite = Resources.Load<Sprite>("images/" + "bt005121");

        UnityEngine.UI.Image img4 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 4", false).GetComponent<UnityEngine.UI.Image>();
        img4.sprite = Resources.Load<Sprite>("images/" + "bt005131");

        // Exactly one of the four detail panels is active after each tab method. Here it is
        // TrendDetail_Panel.
        InformationDetail_Panel.SetActive(false);
        //影響力上昇表
        TrendDetail_Panel.SetActive(true);
        //エスペランサ階層制限
        LimitDetail_Panel.SetActive(false);
        //遠征報酬
        RemunerationDetail_Panel.SetActive(false);
	}

    ///エスペランサ階層制限
    public void TowerEventInformationPage3()
    {

        // Tab 3 becomes the selected sprite, and LimitDetail_Panel is the only detail panel shown.
        UnityEngine.UI.Image img1 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 1", false).GetComponent<UnityEngine.UI.Image>();
        img1.sprite = Resources.Load<Sprite>("images/" + "bt005101");

        UnityEngine.UI.Image img2 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 2", false).GetComponent<UnityEngine.UI.Image>();
        img2.sprite = Resources.Load<Sprite>("images/" + "bt005111");

        UnityEngine.UI.Image img3 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 3", false).GetComponent<UnityEngine.UI.Image>();
        img3.sprite = Resources.Load<Sprite>("images/" + "bt005120");

        UnityEngine.UI.Image img4 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 4", false).GetComponent<UnityEngine.UI.Image>();
        img4.sprite = Resources.Load<Sprite>("images/" + "bt005131");

        //InformationDetail_Panel
        InformationDetail_Panel.SetActive(false);
        //影響力上昇表
        TrendDetail_Panel.SetActive(false);
        //エスペランサ階層制限
        LimitDetail_Panel.SetActive(true);
        //遠征報酬
        RemunerationDetail_Panel.SetActive(false);
	}

    ///遠征報酬
    public void TowerEventInformationPage4()
    {
        // Tab 4 becomes the selected sprite, and RemunerationDetail_Panel is the only detail panel
        // shown.
        UnityEngine.UI.Image img1 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 1", false).GetComponent<UnityEngine.UI.Image>();
        img1.sprite = Resources.Load<Sprite>("images/" + "bt005101");

        UnityEngine.UI.Image img2 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 2", false).GetComponent<UnityEngine.UI.Image>();
        img2.sprite = Resources.Load<Sprite>("images/" + "bt005111");

        UnityEngine.UI.Image img3 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 3", false).GetComponent<UnityEngine.UI.Image>();
        img3.sprite = Resources.Load<Sprite>("images/" + "bt005121");

        UnityEngine.UI.Image img4 = GameObjectExtensions.FindDeep(Information_Panel2, "TabImg 4", false).GetComponent<UnityEngine.UI.Image>();
        img4.sprite = Resources.Load<Sprite>("images/" + "bt005130");

        //InformationDetail_Panel
        InformationDetail_Panel.SetActive(false);
        //影響力上昇表
        TrendDetail_Panel.SetActive(false);
        //エスペランサ階層制限
        LimitDetail_Panel.SetActive(false);
        //遠征報酬
        RemunerationDetail_Panel.SetActive(true);
	}
    
	#endregion
}
