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
		canvas.AddComponent<ChangeMain>().SelectPage = canvas;
		canvas.AddComponent<HomeBanner>().SelectPage = canvas;
		canvas.AddComponent<MyPagePopups>();
		canvas.AddComponent<ClickDecision>();
		HeaderPanel header = Add("MainHeaderPanel1", canvas.transform).AddComponent<HeaderPanel>();
		header.RankText = Add("RankText", header.transform).AddComponent<Text>();
		header.MoneyText = Add("MoneyText", header.transform).AddComponent<Text>();
		header.ExpText = Add("ExpText", header.transform).AddComponent<Text>();
		header.DiaText = Add("DiaText", header.transform).AddComponent<Text>();
		header.TimeText = Add("TimeText", header.transform).AddComponent<Text>();
		Add("MainTxt", canvas.transform).AddComponent<WebView>();
		canvas.SetActive(true);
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

	// the leader's pages, which TutoralLeader finds by name (the tester sends it Leader2Page, ConfirmationDialogPage ...)
	static void Prefab_Prefabs_TutorialLeaderCanvas(GameObject template)
	{
		GameObject leader = Add("TutoralLeader", template.transform);
		leader.AddComponent<TutoralLeader>();
		for (int i = 1; i <= 3; i++) Add("LeaderPanel " + i, leader.transform);
		Add("YesBtn", Add("ConfirmationDialog", Add("DialogPanel", leader.transform).transform).transform).AddComponent<Button>();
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
