// The scene table's boot path and home (CheckOBB, InitDL, MovieViewer, Tutorial, Main; Title is in Scenes.Title.cs)
// and the prefabs they load whose components and links the code needs. Panels and labels that the code only finds by
// name are made by Find on first use and are not listed here.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The scene's EventSystem and its "Canvas", inactive until the scene is built so that Awake sees the links.</summary>
	static GameObject BootCanvas()
	{
		Add("EventSystem").AddComponent<EventSystem>();
		GameObject canvas = Add("Canvas");
		canvas.SetActive(false);
		canvas.AddComponent<Canvas>();
		return canvas;
	}

	/// <summary>A button under parent whose tap calls call (wired as in the inspector, so a prefab's copies keep it).</summary>
	static Button Tap(string name, Transform parent, UnityAction call)
	{
		Button button = Add(name, parent).AddComponent<Button>();
		UnityEventTools.AddPersistentListener(button.onClick, call);
		return button;
	}

	/// <summary>The object "Connecting" with the scene's Connecting and the DownloadDatas that uses it.</summary>
	static DownloadDatas Downloader()
	{
		GameObject con = Add("Connecting");
		con.AddComponent<Connecting>();
		DownloadDatas downloadDatas = con.AddComponent<DownloadDatas>();
		downloadDatas.ObjConnecting = con;
		return downloadDatas;
	}

	/// <summary>The loading screen (Prefabs/LoadingLevel3) placed in the scene.</summary>
	static LoadingLevelTips2 Loading(Transform parent)
	{
		GameObject loading = (GameObject)Object.Instantiate(Resources.Load("Prefabs/LoadingLevel3"), parent);
		loading.name = "LoadingLevel3";
		return loading.GetComponent<LoadingLevelTips2>();
	}

	static void CheckOBB()
	{
		GameObject canvas = BootCanvas();
		canvas.AddComponent<CheckOBB>().moviePlayerPrefabs = Resources.Load<GameObject>("MoviePlayer");
		canvas.SetActive(true);
	}

	static void InitDL()
	{
		GameObject canvas = BootCanvas();
		MovieSceneController controller = canvas.AddComponent<MovieSceneController>();
		controller.downloadDatas = Downloader();
		controller.connect = controller.downloadDatas.GetComponent<Connecting>();
		controller.progress = Loading(canvas.transform);
		controller.moviePlayerPrefabs = Resources.Load<Transform>("MoviePlayer");
		canvas.SetActive(true);
	}

	static void MovieViewer()
	{
		Add("EventSystem").AddComponent<EventSystem>();
		GameObject player = Add("MoviePlayer");
		player.SetActive(false);
		Prefab_MoviePlayer(player);
		// the player's skip button (its "Canvas")
		Tap("SkipBtn", Add("Canvas", player.transform).transform, player.transform.Find("VideoManager").GetComponent<MovieViewer>().OnSkip);
		player.SetActive(true);
	}

	// no "Canvas" here: the scenes that the tutorial adds (Main, Gatya, Savior) find theirs by that name
	static void Tutorial()
	{
		Add("Main Camera").AddComponent<Camera>().gameObject.AddComponent<AudioListener>();
		Add("EventSystem").AddComponent<EventSystem>();
		GameObject go = Add("TutorialSceneController");
		go.SetActive(false);
		TutorialSceneController controller = go.AddComponent<TutorialSceneController>();
		controller.downloadDatas = Downloader();
		controller.connect = controller.downloadDatas.GetComponent<Connecting>();
		controller.progress = Loading(null);
		go.SetActive(true);
	}

	static void Main()
	{
		GameObject canvas = BootCanvas();
		ChangeMain main = canvas.AddComponent<ChangeMain>();
		main.SelectPage = canvas;
		HomeBanner banner = canvas.AddComponent<HomeBanner>();
		banner.SelectPage = canvas;
		canvas.AddComponent<MyPagePopups>();
		ClickDecision click = canvas.AddComponent<ClickDecision>();
		HeaderPanel header = Add("MainHeaderPanel1", canvas.transform).AddComponent<HeaderPanel>();
		header.RankText = Add("RankText", header.transform).AddComponent<Text>();
		header.MoneyText = Add("MoneyText", header.transform).AddComponent<Text>();
		header.ExpText = Add("ExpText", header.transform).AddComponent<Text>();
		header.DiaText = Add("DiaText", header.transform).AddComponent<Text>();
		header.TimeText = Add("TimeText", header.transform).AddComponent<Text>();
		Add("MainTxt", canvas.transform).AddComponent<WebView>();
		// the header's EN: its gauge and label (ENDisplayController), a tap recovers it
		ENDisplayController en = Tap("ENBtn", header.transform, header.OnEnRecovery).gameObject.AddComponent<ENDisplayController>();
		en.gauge = Add("ENGauge", en.transform).AddComponent<Image>();
		en.label = Add("ENText", en.transform).AddComponent<Text>();
		// the banners: a tap on the banner, the previous and next ones, the dots
		banner.frame = Add("BannerFrame", canvas.transform);
		banner.banner = Tap("BannerImg", banner.frame.transform, banner.OnTapBanner).gameObject.AddComponent<Image>();
		banner.prev = Tap("PrevBtn", banner.frame.transform, banner.OnTapPrev).gameObject;
		banner.next = Tap("NextBtn", banner.frame.transform, banner.OnTapNext).gameObject;
		banner.dots = Add("DotsPanel", banner.frame.transform);
		banner.curdot = Add("CurDotImg", banner.dots.transform).transform;
		// the footer: the quest map (ChangeMain), the other menus (their page as ClickDecision sets it, then FadeScript)
		Transform footer = Add("MenuFooterPanel2", canvas.transform).transform;
		FadeScript fade = canvas.AddComponent<FadeScript>();
		Tap("EpicBtn", footer, main.OnTapQuest);
		foreach (string scene in new[] { "Gatya", "Savior", "DataBase" })
			Tap(scene + "Btn", footer, () => { click.OnClick((int)ClickDecision.BACK.NULL); fade.FadeOutIn(scene); });
		canvas.SetActive(true);
	}

	/// <summary>The help button on footer (ChangeMainFooter) and the help page's panel and web view under canvas.</summary>
	static void Help(Transform footer, Transform canvas)
	{
		Tap("HelpBtn", footer, footer.gameObject.AddComponent<ChangeMainFooter>().HelpPage);
		Add("HelpMainTxt", Add("HelpPanel", canvas).transform).AddComponent<WebView>();
	}

	// ---------- prefabs ----------

	static void Prefab_Prefabs_LoadingLevel3(GameObject template)
	{
		template.AddComponent<LoadingLevelTips2>();
		Add("ProgressBar", template.transform).AddComponent<ProgressBarController>();
	}

	// the movie player that CheckOBB, InitDL and Gatya link (MovieSceneController also finds its "Canvas", the skip button's)
	static void Prefab_MoviePlayer(GameObject template)
	{
		GameObject video = Add("VideoManager", template.transform);
		video.AddComponent<MovieViewer>().mediaCtrl = video.AddComponent<MediaPlayerCtrl>();
	}

	static void Prefab_Prefabs_ErorrDialogPanel(GameObject template)
	{
		ErrorDialog2 dialog = template.AddComponent<ErrorDialog2>();
		Transform panel = Add("DialogPanel", template.transform).transform;
		Tap("LeftBtn", panel, dialog.ClickLeftButton);
		Tap("CenterBtn", panel, dialog.ClickCenterButton);
		Tap("RightBtn", panel, dialog.ClickRightButton);
	}

	static void Prefab_Prefabs_NicknameDialog(GameObject template)
	{
		NicknameDialog dialog = template.AddComponent<NicknameDialog>();
		dialog.input = Add("InputField", template.transform).AddComponent<InputField>();
		Tap("OkBtn", template.transform, dialog.setname);
	}

	// the leader's pages, which TutoralLeader finds by name: a tab for each page, each page's decision button opens the
	// confirmation, whose YesBtn the tutorial listens to and whose NoBtn closes it
	static void Prefab_Prefabs_TutorialLeaderCanvas(GameObject template)
	{
		GameObject go = Add("TutoralLeader", template.transform);
		TutoralLeader leader = go.AddComponent<TutoralLeader>();
		UnityAction[] pages = { leader.Leader1Page, leader.Leader2Page, leader.Leader3Page };
		for (int i = 1; i <= 3; i++)
		{
			Tap("LeaderBtn " + i, go.transform, pages[i - 1]);
			Tap("DecisionBtn", Add("LeaderPanel " + i, go.transform).transform, leader.ConfirmationDialogPage);
		}
		Transform confirm = Add("ConfirmationDialog", Add("DialogPanel", go.transform).transform).transform;
		Add("YesBtn", confirm).AddComponent<Button>();
		Tap("NoBtn", confirm, leader.ConfirmationDialogEndPage);
	}

	static void Prefab_Prefabs_SystemTutorialAdvCanvas2(GameObject template)
	{
		template.AddComponent<Canvas>();
		SystemTutorialStory story = template.AddComponent<SystemTutorialStory>();
		story.messageText = Add("MessageText", template.transform).AddComponent<Text>();
		Tap("NextBtn", template.transform, story.Next);
	}

	// the tutorial's pop-ups: closed by their button (the tutorial waits for Pop4 to go)
	static void TutorialPop(GameObject template)
	{
		Tap("CloseBtn", template.transform, template.AddComponent<CloseDialog>().Close);
	}
	static void Prefab_Prefabs_Tutorial_TutorialPanelPop(GameObject template) { TutorialPop(template); }
	static void Prefab_Prefabs_Tutorial_TutorialPanelPop2(GameObject template) { TutorialPop(template); }
	static void Prefab_Prefabs_Tutorial_TutorialPanelPop3(GameObject template) { TutorialPop(template); }
	static void Prefab_Prefabs_Tutorial_TutorialPanelPop4(GameObject template) { TutorialPop(template); }
	static void Prefab_Prefabs_Tutorial_TutorialPanelPop5(GameObject template) { TutorialPop(template); }
}
