/*
 * Runs a resumable tutorial as a chain of phases. Each phase is a coroutine that does its work,
 * may report a step to the server, and stores the next phase in a static field before it returns.
 * Start asks the server for the saved step, maps it to a phase, then tests the phases in order, so
 * several phases can run in one pass; a phase that switches to the story scene ends the pass, and
 * the stored static phase is what Start reads when it runs again. Inside phases, scenes are loaded
 * and unloaded additively, and progress is followed by polling the shared
 * GameManager.tutorialState until another scene changes it. Server calls go through loops that
 * show an error dialog and repeat until the call succeeds; the symbol defined here keeps the
 * Logout calls compiled into this file.
 */
#define ENABLE_LOGOUT

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// チュートリアルシーンコントローラです。
/// </summary>
public class TutorialSceneController : MonoBehaviour
{
    /// <summary>
    /// 通信用のコンポーネントです。
    /// </summary>
    public Connecting connect = null;

    /// <summary>
    /// ファイルダウンロード用のコンポーネントです。
    /// </summary>
    public DownloadDatas downloadDatas = null;

    /// <summary>
    /// 進捗表示用のコンポーネントです。
    /// </summary>
    public LoadingLevelTips2 progress = null;

    /// <summary>
    /// チュートリアルの状態です。
    /// チュートリアルの状態はサーバー送信の状態とは異なる状態です。
    /// </summary>
    private GameManager.TutorialState currentTutorialState;

    /// <summary>
    /// パー表示用メッセージ
    /// </summary>
    private string progressMessage = string.Empty;

    /// <summary>
    /// パー表示用最大値
    /// </summary>
    private float progressMax = 1.0f;

    /// <summary>
    /// パー表示用値
    /// </summary>
    private float progressValue = 0.0f;

    /// <summary>
    /// パー表示用ステップ
    /// </summary>
    private int progressStep = 0;

    /// <summary>
    /// 一時的に無効にするAudioListener
    /// </summary>
    private AudioListener audioListener;

    /// <summary>
    /// タイトル画面へ遷移後に画面遷移した際の処理を分岐する変数
    /// </summary>
    private static Phase nextPhase = Phase.InitializePhase;
    //-----------------------------------------------------------
    // 静的メソッド
    //-----------------------------------------------------------
    /// <summary>
    /// 初期フェーズを設定します。
    /// </summary>
    public static void InitPhase()
    {
        // 最初はタイトル処理
        nextPhase = Phase.InitializePhase;
    }

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    IEnumerator Start()
    {
        // Registers the four progress setters below as callbacks on the downloader, so each report
        // it makes updates the cached values and, while progress exists, the progress bar.
        downloadDatas.SetListener(SetProgressMessage, SetProgressMax, SetProgressStep, SetProgressValue);

        // A max_act still at 0 is given 20 before any phase runs; any other value is kept as it
        // is.
        if (GameManager.max_act == 0)
        {
            GameManager.max_act = 20;
        }

        // Only a pass that starts at InitializePhase asks the server where to resume;
        // ExecutionInitializePhase rewrites nextPhase, and the checks below then begin from the
        // phase it picked.
        if (nextPhase.Equals(Phase.InitializePhase))
        {
            yield return ExecutionInitializePhase();
        }

        // Each check below runs its phase only if nextPhase equals it at that moment; because
        // every phase sets nextPhase to its successor before returning, one pass runs consecutive
        // phases until one of them is followed by a yield break.
        if (nextPhase.Equals(Phase.PrologueScenario))
        {
            // プロローグ。
            yield return ExecutionPrologueScenario();
            // The prologue requests the story scene, so this pass stops here with nextPhase
            // already at Battle for the next run of Start.
            yield break;
        }

        // Entered when a pass begins with nextPhase at Battle, the value the prologue leaves
        // behind.
        if (nextPhase.Equals(Phase.Battle))
        {
            yield return ExecutionBattle();
        }

        if (nextPhase.Equals(Phase.AfterBattleScenario))
        {
            // バトル後ストーリー。
            yield return ExecutionAfterBattleScenario();
            // The pass stops once the story scene is requested; InputName is the phase left
            // waiting in nextPhase.
            yield break;
        }

        if (nextPhase.Equals(Phase.InputName))
        {
            yield return ExecutionInputName();
        }

        if (nextPhase.Equals(Phase.AfterInputNameScenario))
        {
            // ネーム入力後ストーリー。
            yield return ExecutionAfterInputNameScenario();
            // The pass stops after the story scene request; SystemTutorialScenario is left waiting
            // in nextPhase.
            yield break;
        }

        // From here through the party editing phase the phases run one after another in a single
        // pass, because none of them is followed by a yield break.
        if (nextPhase.Equals(Phase.SystemTutorialScenario))
        {
            yield return ExecutionSystemTurotialScenario();
        }

        if (nextPhase.Equals(Phase.SelectLeader))
        {
            // リーダー選択。
            yield return ExecutionSelectLeader();
        }

        if (nextPhase.Equals(Phase.AfterSelectLeaderScenario))
        {
            // リーダー選択後ストーリー。
            yield return ExecutionAfterSelectLeaderScenario();
        }

        if (nextPhase.Equals(Phase.SummonDia))
        {
            // ダイヤ召喚。
            yield return ExecutionSummonDia();
        }

        if (nextPhase.Equals(Phase.AfterSummonDiaScenario))
        {
            // ダイヤ召喚後ストーリー。
            yield return ExecutionAfterSummonDiaScenario();
        }

        if (nextPhase.Equals(Phase.SummonMaterial))
        {
            // 素材召喚。
            yield return ExecutionSummonMaterial();
        }

        if (nextPhase.Equals(Phase.AfterSummonMaterialScenario))
        {
            // 素材召喚後ストーリー。
            yield return ExecutionAfterSummonMaterialScenario();
        }

        if (nextPhase.Equals(Phase.OrganizeParty))
        {
            // 編成更新。
            yield return ExecutionOrganizeParty();
        }

        if (nextPhase.Equals(Phase.AfterOrganizePartyScenario))
        {
            // 編成更新後ストーリー。
            yield return ExecutionAfterOrganizePartyScenario();
            // The final story phase loads Main by itself and leaves nextPhase at Completed, so
            // this pass ends here and the Completed branch below is not taken in the same pass.
            yield break;
        }

        // Reached directly only when the saved step is End, which InitializeTutorialPhase maps to
        // Completed; no tutorial phase runs and Main is loaded straight away.
        if (nextPhase.Equals(Phase.Completed))
        {
            // These are the same gamestatus and isLoginCheck values that the final story phase
            // sets before it loads Main.
            GameManager.gamestatus = 6;
            GameManager.isLoginCheck = true;
            LoadingLevel.Execution("Main");
        }

        // Resets the static phase so the next run of Start asks the server again; a pass that left
        // at one of the yield breaks above skips this reset. It is also reached when no saved step
        // matched and nextPhase stayed at InitializePhase, in which case no phase ran.
        nextPhase = Phase.InitializePhase;

        yield break;
    }

    /// <summary>
    /// 初期フェーズ。
    /// </summary>
    IEnumerator ExecutionInitializePhase()
    {
        Logout("ExecutionInitializePhase() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // チュートリアルの状態 (途中から再開用)
        if (GameManager.isTutorial)
        {
            // In tutorial mode the saved step comes from the server; otherwise tutorialid is
            // forced to End, so the mapping below picks Completed.
            yield return LoadTutorialStatus();
        }
        else
        {
            GameManager.tutorialid = (int)SendTutorialState.End;
        }

        // LoadUser can raise tutorialid to AfterInputName after a successful load, so the phase
        // mapping has to run after it.
        yield return LoadUser();
        InitializeTutorialPhase();

		Logout("nextPhase = {0}", nextPhase);
    }

    /// <summary>
    /// プロローグストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionPrologueScenario()
    {
        Logout("ExecutionPrologueScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // 「チュートリアル開始」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.Start);

        // 次の状態を設定。
        nextPhase = Phase.Battle;

        // ストーリー再生。
		GameManager.ret_story = 4;
		// These GameManager values are set before the scene change so they are already in place
		// when BattleStory loads.
		GameManager.scenario = new List<int>() { 1 };

        // ストーリー画面へ遷移。
        LoadingLevel.Execution("BattleStory");
    }

    /// <summary>
    /// バトルフェーズ。
    /// </summary>
    IEnumerator ExecutionBattle()
    {
        Logout("ExecutionBattle() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // チュートリアルバトルパラメータ。
        GameManager.quest_data = LoadJsonFromResources("tutorial_quest_data");
        // Each resource's "List" entry is cast to List<object> and every element is cast to
        // Hashtable; a resource without that key, or with elements of another type, throws here.
        GameManager.savior_data = ((List<object>)LoadJsonFromResources("tutorial_savior_data")["List"]).ConvertAll(x => (Hashtable)x);
        GameManager.item_data = ((List<object>)LoadJsonFromResources("tutorial_item_data")["List"]).ConvertAll(x => (Hashtable)x);
        // A fixed quest id and battle_effect are set together with the data above, before the
        // Battle scene is loaded.
        GameManager.quest_id = 10100;
        GameManager.battle_effect = 1;

        // 「チュートリアルバトル前」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.BeforeBattle);

        // バトルを開始。
        yield return AddScene("Battle");

        // The loop keeps running until the Battle scene reports Completed or UnknownError through
        // GameManager.tutorialState.
        bool executionBattle = true;
        while (executionBattle)
        {
            Logout("BattleState : {0}", (GameManager.TutorialState)GameManager.tutorialState);

            // Polls once per frame until another component moves tutorialState away from the last
            // value handled, so each new state is acted on once; setting the same value again is
            // not noticed.
            while (GameManager.tutorialState == (int)currentTutorialState) { yield return null; }

            // Storing the new value is what makes the next wait block until the state changes
            // again. All the polling loops in this class share currentTutorialState, so each loop
            // begins by comparing against whatever value the previous loop left, or the enum's
            // zero value on a fresh run.
            currentTutorialState = (GameManager.TutorialState)GameManager.tutorialState;

            switch ((GameManager.TutorialState)GameManager.tutorialState)
            {
                case GameManager.TutorialState.Wave1:
                    // The wave popups are only instantiated; this method keeps no reference to
                    // them and never destroys them.
                    Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPanelPop"));
                    break;
                case GameManager.TutorialState.Wave2:
                    Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPanelPop2"));
                    break;
                case GameManager.TutorialState.Wave3:
                    Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPanelPop3"));
                    break;
                case GameManager.TutorialState.Completed:
                    executionBattle = false;
                    break;
                // An error state ends the loop in the same way as Completed, so the phase still
                // reports AfterBattle and unloads Battle.
                case GameManager.TutorialState.UnknownError:
                    executionBattle = false;
                    break;
                default:
                    break;
            }
        }

        // 「チュートリアルバトル後」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.AfterBattle);

        // バトルを終了。
        yield return DeleteScene("Battle");

		// 次の状態を設定。
        nextPhase = Phase.AfterBattleScenario;
    }

    /// <summary>
    /// バトル後ストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionAfterBattleScenario()
    {
        Logout("ExecutionAfterBattleScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // 次の状態を設定。
        nextPhase = Phase.InputName;

        // ストーリー再生。
		GameManager.gamestatus = 4;
		// gamestatus 4 is set before the story scene; ExecutionInputName later waits for it to
		// become 3.
		GameManager.ret_story = 4;
		GameManager.scenario = new List<int>() { 2 };

        // ストーリー画面へ遷移。
        LoadingLevel.Execution("BattleStory");

        yield break;
    }

    /// <summary>
    /// ネーム入力フェーズ。
    /// </summary>
    IEnumerator ExecutionInputName()
    {
        Logout("ExecutionInputName() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // Three children of the progress display are looked up by name and hidden while the
        // nickname dialog is open; Find returns null for a missing child, and the SetActive calls
        // below would then throw.
        Transform progressBar = progress.transform.Find("ProgressBar");
        Transform label = progress.transform.Find("Label");
        Transform text = progress.transform.Find("Text");

        progressBar.gameObject.SetActive(false);
        label.gameObject.SetActive(false);
        text.gameObject.SetActive(false);

        bool err = true;
        // err starts as true, so the dialog is shown at least once; the loop repeats dialog and
        // create_user until the server accepts the nickname.
        while (err)
        {
            GameObject dialog = GameManager.LoadPrefab("NicknameDialog");

            // Blocks until gamestatus reaches 3. When create_user fails, CreateUser sets it back
            // to 4, so the next pass waits for the newly shown dialog again.
            yield return new WaitUntil(() => GameManager.gamestatus == 3);

            Destroy(dialog);

            // The progress children are shown again while the user is being created, and hidden
            // again only if the loop repeats.
            progressBar.gameObject.SetActive(true);
            label.gameObject.SetActive(true);
            text.gameObject.SetActive(true);

            // CreateUser reports back through the callback: true after a failed create_user keeps
            // the loop going, false ends it.
            yield return CreateUser((bool r) => err = r);
        }

        // 「ネーム入力後」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.AfterInputName);

        // 次の状態を設定。
        nextPhase = Phase.AfterInputNameScenario;
    }

    /// <summary>
    /// ネーム入力後ストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionAfterInputNameScenario()
    {
        Logout("ExecutionAfterInputNameScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // 次の状態を設定。
        nextPhase = Phase.SystemTutorialScenario;

        // ストーリー再生。
		GameManager.ret_story = 4;
        GameManager.scenario = new List<int>() { 3 };

        // ストーリー画面へ遷移。
        LoadingLevel.Execution("BattleStory");

        yield break;
    }
	
	/// <summary>
	/// Plays a system tutorial scenario over the Main scene; AddScene loads Main only if it is not
	/// loaded yet, so a Main left from an earlier phase is reused.
	/// </summary>
	IEnumerator ExecutionSystemTurotialScenario()
	{
        Logout("ExecutionSystemTurotialScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

		yield return AddScene("Main");
		yield return PlaySystemTutorialScenario("ad00999999913");
		
		nextPhase = Phase.SelectLeader;
	}

    /// <summary>
    /// リーダー選択フェーズ。
    /// </summary>
    IEnumerator ExecutionSelectLeader()
    {
        Logout("ExecutionSelectLeader() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        yield return AddScene("Main");

        // 選択されたリーダーを取得するために、パネルのイベントを作って監視。
        int leaderId = 0;

        // The chosen leader is read from which LeaderPanel child of this canvas is active at the
        // moment Yes is pressed.
        var select = Instantiate(Resources.Load<Transform>("Prefabs/TutorialLeaderCanvas"));

        var yesButton = select.Find("TutoralLeader/DialogPanel/ConfirmationDialog/YesBtn").GetComponent<Button>();

        yesButton.onClick.AddListener(() =>
        {
            GameManager.playSe("se00", "1");

            // Scans the ids from Star to Mslg and stops at the first "LeaderPanel <id>" child that
            // is active, skipping missing ones. Because the loop variable is the captured
            // leaderId, a break leaves the chosen id in it; if no panel is active, the scan ends
            // at Mslg + 1.
            for (leaderId = (int)LeaderUnitId.Star; leaderId <= (int)LeaderUnitId.Mslg; leaderId++)
            {
                var panel = select.Find("TutoralLeader/LeaderPanel " + leaderId);
                if (panel == null)
                {
                    continue;
                }

                if (panel.gameObject.activeSelf)
                {
                    break;
                }
            }
        });

        // Waits until the click handler leaves leaderId inside the Star to Mslg range; a scan with
        // no active panel leaves it out of range, so the wait continues until a later click.
        yield return new WaitUntil(() => (int)LeaderUnitId.Star <= leaderId && leaderId <= (int)LeaderUnitId.Mslg);

        // Listeners are removed before the canvas is destroyed, so the captured handler no longer
        // runs.
        yesButton.onClick.RemoveAllListeners();

        Destroy(select.gameObject);

        Logout("Selected Leader ID = {0}", leaderId);

        // 「リーダー選択後」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.AfterSelectLeader, leaderId);

        // After the leader is recorded on the server, savior, deck and savior dictionary data are
        // fetched, then deck 1 is selected.
        List<string> api = new List<string>();
		api.Add("get_savior");
        api.Add("get_deck");
		api.Add("get_savior_dictionary");
		yield return UserDataLoader.ExecutionAPIs(progress, connect, downloadDatas, api);

        GameManager.deck_id = 1;

        // 次の状態を設定。
        nextPhase = Phase.AfterSelectLeaderScenario;
    }

    /// <summary>
    /// リーダー選択後ストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionAfterSelectLeaderScenario()
    {
        Logout("ExecutionAfterSelectLeaderScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        yield return AddScene("Main");

        yield return PlaySystemTutorialScenario("ad00999999914");

        // 次の状態を設定。
        nextPhase = Phase.SummonDia;
    }

    /// <summary>
    /// ダイヤ召喚フェーズ。
    /// </summary>
    IEnumerator ExecutionSummonDia()
    {
        Logout("ExecutionSummonDia() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // 「ダイヤ召喚」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.BeforeSummonDia);

        // ガチャ画面に遷移。
        yield return AddScene("Gatya");

        // Main is removed only after Gatya has loaded. DeleteScene shows progress again, so it is
        // destroyed right after and set to null, which makes later helpers skip it.
        yield return DeleteScene("Main");

        // メインシーンの進捗バーが残ってしまうので、取り敢えず消す。
        if (progress != null)
        {
            Destroy(progress.gameObject);
            progress = null;
        }

        bool executionGatya = true;
        while (executionGatya)
        {
            Logout("GatyaState : {0}", (GameManager.TutorialState)GameManager.tutorialState);

            // Same once-per-frame polling of the shared state as in the battle loop.
            while (GameManager.tutorialState == (int)currentTutorialState) { yield return null; }

            currentTutorialState = (GameManager.TutorialState)GameManager.tutorialState;

            switch ((GameManager.TutorialState)GameManager.tutorialState)
            {
                case GameManager.TutorialState.GatyaTop:
                    // The bonus dialog is awaited, then tutorialState is moved to SummonProgress;
                    // that value differs from GatyaTop, so the next pass of the outer loop picks
                    // it up at once and takes the default branch.
                    yield return StartCoroutine(GameManager.ErrorDialog(transform).Show("チュートリアルボーナス！\n\n一度だけダイヤを使わずに\nスターレットを召喚できます！", "召喚する"));
                    GameManager.tutorialState = (int)GameManager.TutorialState.SummonProgress;
                    break;
                case GameManager.TutorialState.GatyaSummonEnd:
                    executionGatya = false;
                    break;
                // An error ends the loop just as GatyaSummonEnd does, and the phase moves on.
                case GameManager.TutorialState.UnknownError:
                    executionGatya = false;
                    break;
                default:
                    break;
            }
        }

        // 次の状態を設定。
        nextPhase = Phase.AfterSummonDiaScenario;
        yield break;
    }

    /// <summary>
    /// ダイヤ召喚後ストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionAfterSummonDiaScenario()
    {
        Logout("ExecutionAfterSummonDiaScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // メインシーンの進捗バーが残ってしまうので、取り敢えず消す。
        if (progress != null)
        {
            Destroy(progress.gameObject);
            progress = null;
        }

        // ガチャ画面に遷移。
        yield return AddScene("Gatya");

        // AddScene skips loading when Gatya is still loaded from the summon phase, so the scenario
        // plays over that scene.
        yield return PlaySystemTutorialScenario("ad00999999915");

        // 次の状態を設定。
        nextPhase = Phase.SummonMaterial;

        yield break;
    }

    /// <summary>
    /// 素材召喚フェーズ。
    /// </summary>
    IEnumerator ExecutionSummonMaterial()
    {
        Logout("ExecutionSummonMaterial() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // メインシーンの進捗バーが残ってしまうので、取り敢えず消す。
        if (progress != null)
        {
            Destroy(progress.gameObject);
            progress = null;
        }

        // ガチャ画面に遷移。
        yield return AddScene("Gatya");

        // Setting ScoutTop makes it the first state the loop sees whenever it differs from the
        // last value handled, which is GatyaSummonEnd after a full run of the diamond phase.
        GameManager.tutorialState = (int)GameManager.TutorialState.ScoutTop;

        bool executionGatya = true;
        while (executionGatya)
        {
            Logout("GatyaState : {0}", (GameManager.TutorialState)GameManager.tutorialState);

            while (GameManager.tutorialState == (int)currentTutorialState) { yield return null; }

            currentTutorialState = (GameManager.TutorialState)GameManager.tutorialState;

            switch ((GameManager.TutorialState)GameManager.tutorialState)
            {
                case GameManager.TutorialState.GatyaScoutStart:
                    bool summonMaterial_pop = true;
                    GameObject pop = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPanelPop4"));
                    while (summonMaterial_pop)
                    {
                        // Waits until the popup is destroyed by some other code; Unity's
                        // overloaded null check becomes true for a destroyed object, and that ends
                        // this wait.
                        while (pop != null)
                        {
                            yield return null;
                        }
                        // The dialog is shown only after the popup has closed; the surrounding
                        // while runs once, because summonMaterial_pop is cleared right after.
                        yield return StartCoroutine(GameManager.ErrorDialog(this.transform).Show("今回のみ素材使い放題！\n自由に組み合わせてみよう！", "確認"));
                        summonMaterial_pop = false;
                    }
                    break;
                case GameManager.TutorialState.GatyaScoutEnd:
                    executionGatya = false;
                    break;
                case GameManager.TutorialState.UnknownError:
                    executionGatya = false;
                    break;
                default:
                    break;
            }
        }

        // 次の状態を設定。
        nextPhase = Phase.AfterSummonMaterialScenario;
        yield break;
    }

    /// <summary>
    /// 素材召喚後ストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionAfterSummonMaterialScenario()
    {
        Logout("ExecutionAfterSummonMaterialScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // Savior, deck and mix material data are fetched again before returning to Main, and deck
        // 1 is then selected.
        List<string> api = new List<string>();
        api.Add("get_savior");
        api.Add("get_deck");
		api.Add("get_mix_material");
		yield return UserDataLoader.ExecutionAPIs(progress, connect, downloadDatas, api);

        GameManager.deck_id = 1;

        // メインシーンの進捗バーが残ってしまうので、取り敢えず消す。
        if (progress != null)
        {
            Destroy(progress.gameObject);
            progress = null;
        }

        // Gatya is unloaded before Main is added back; progress has just been destroyed, so
        // DeleteScene has no bar to show.
        yield return DeleteScene("Gatya");
        yield return AddScene("Main");

        yield return PlaySystemTutorialScenario("ad00999999916");

        // 次の状態を設定。
        nextPhase = Phase.OrganizeParty;
    }

    /// <summary>
    /// 編成更新フェーズ。
    /// </summary>
    IEnumerator ExecutionOrganizeParty()
    {
        Logout("ExecutionOrganizeParty() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // メインシーンの進捗バーが残ってしまうので、取り敢えず消す。
        if (progress != null)
        {
            Destroy(progress.gameObject);
            progress = null;
        }

        // マスター画面に遷移。
        yield return AddScene("Savior");

        // The popup is created after Savior has loaded and before Main is removed.
        Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPanelPop5"));

        yield return DeleteScene("Main");

        List<string> api = new List<string>();
        api.Add("get_savior");
        yield return UserDataLoader.ExecutionAPIs(progress, connect, downloadDatas, api);

        bool executionSavior = true;
        while (executionSavior)
        {
            Logout("SaviorState : {0}", (GameManager.TutorialState)GameManager.tutorialState);

            while (GameManager.tutorialState == (int)currentTutorialState) { yield return null; }

            currentTutorialState = (GameManager.TutorialState)GameManager.tutorialState;

            switch ((GameManager.TutorialState)GameManager.tutorialState)
            {
                // SaviorTop is moved straight on to PartyStart; the loop then ends only on
                // PartyEnd or UnknownError.
                case GameManager.TutorialState.SaviorTop:
                    GameManager.tutorialState = (int)GameManager.TutorialState.PartyStart;
                    break;
                case GameManager.TutorialState.PartyEnd:
                    executionSavior = false;
                    break;
                case GameManager.TutorialState.UnknownError:
                    executionSavior = false;
                    break;
                default:
                    break;
            }
        }

        // Deck data is fetched again after editing ends and before the AfterOrganizeParty step is
        // recorded.
        api = new List<string>();
        api.Add("get_deck");
        yield return UserDataLoader.ExecutionAPIs(progress, connect, downloadDatas, api);

        // 「編成更新」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.AfterOrganizeParty);

        // 次の状態を設定。
        nextPhase = Phase.AfterOrganizePartyScenario;

        yield break;
    }

    /// <summary>
    /// 編成更新後ストーリーフェーズ。
    /// </summary>
    IEnumerator ExecutionAfterOrganizePartyScenario()
    {
        Logout("ExecutionAfterOrganizePartyScenario() [{0}] id = {1}", nextPhase, GameManager.tutorialid);

        // メインシーンの進捗バーが残ってしまうので、取り敢えず消す。
        if (progress != null)
        {
            Destroy(progress.gameObject);
            progress = null;
        }

        // tutorialState is set to PartyStart before Savior is loaded again for the closing
        // scenario.
        GameManager.tutorialState = (int)GameManager.TutorialState.PartyStart;

        // マスター画面に遷移。
        yield return AddScene("Savior");

        yield return PlaySystemTutorialScenario("ad00999999917");

        // 「チュートリアル終了」を送信。
        yield return UpdateSendTutorialState(SendTutorialState.End);

        // チュートリアル終了タグを残す
        PlayerPrefs.SetInt(MyPagePopups.TUTORIAL_END, 1);

		GameManager.gamestatus = 6;

        nextPhase = Phase.Completed;

        // ユーザー情報を再取得。
        GameObject loadingLevel = Instantiate(Resources.Load<GameObject>("Prefabs/LoadingLevel3"));
        // A new loading prefab provides the progress display for LoadUser, because earlier phases
        // destroyed the previous one.
        progress = loadingLevel.GetComponent<LoadingLevelTips2>();
        // tutorialid is End at this point, so LoadUserImpl calls get_user instead of returning
        // early.
        yield return LoadUser();

        GameManager.isLoginCheck = true;
        GameManager.isBack = true;

        Partytrack.sendEvent(64240);

        LoadingLevel.Execution("Main");

        yield break;
    }

    /// <summary>
    /// チュートリアルフェーズを初期化します。
    /// </summary>
    void InitializeTutorialPhase()
    {
        // Maps the last saved step to the phase that resumes the tutorial. For example, a saved 5
        // (AfterSelectLeader) resumes at AfterSelectLeaderScenario. A step with no case here, such
        // as 0, leaves nextPhase at InitializePhase, and Start then runs no phase.
        switch ((SendTutorialState)GameManager.tutorialid)
        {
            // Start and BeforeBattle both go back to the prologue, so the battle is played again.
            case SendTutorialState.Start:
            case SendTutorialState.BeforeBattle:
                nextPhase = Phase.PrologueScenario;
                break;
            case SendTutorialState.AfterBattle:
                nextPhase = Phase.AfterBattleScenario;
                break;
            case SendTutorialState.AfterInputName:
                nextPhase = Phase.AfterInputNameScenario;
                break;
            case SendTutorialState.AfterSelectLeader:
                nextPhase = Phase.AfterSelectLeaderScenario;
                break;
            // A saved BeforeSummonDia resumes at the story after the diamond summon, and the
            // summon itself is not repeated.
            case SendTutorialState.BeforeSummonDia:
                nextPhase = Phase.AfterSummonDiaScenario;
                break;
            case SendTutorialState.BeforeSummonMaterial:
                nextPhase = Phase.AfterSummonMaterialScenario;
                break;
            case SendTutorialState.AfterOrganizeParty:
                nextPhase = Phase.AfterOrganizePartyScenario;
                break;
            case SendTutorialState.End:
                nextPhase = Phase.Completed;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ユーザーを送信 (ゲーム内でのステップを表す汎用コード) を送信します。
    /// </summary>
    IEnumerator UpdateSendTutorialState(SendTutorialState state, int leaderUnitID = 0)
    {
        Logout("SendTutorialState from {0} to {1}", GameManager.tutorialid, (int)state);

        // 途中から再開が可能なため、送信してない状態なら送信を行わない。
        if (GameManager.tutorialid >= (int)state)
        {
            yield break;
        }

        // DBへの送信が必要な状態なら、DBにコードを送る。
        if (state.Equals(SendTutorialState.BeforeBattle)
            || state.Equals(SendTutorialState.AfterBattle) 
            || state.Equals(SendTutorialState.AfterSelectLeader) 
            || state.Equals(SendTutorialState.End))
        {
            var data = new Hashtable();
            data["tutorial_id"] = (int)state;

            // Leader keys are added only for a positive id, which only the leader selection
            // passes; both keys carry the same value.
            if (leaderUnitID > 0)
            {
                data["leader_unit_id"] = leaderUnitID;
                data["leader_savior_id"] = leaderUnitID;
            }

            yield return ConnectAPI("update_tutorial", data);
        }

        // For the four sent steps, ConnectAPI repeats until the call succeeds, so tutorialid
        // advances only after the server has accepted the step.
        GameManager.tutorialid = (int)state;
    }

    /// <summary>
    /// チュートリアルステータスを読み込みます。
    /// </summary>
    IEnumerator LoadTutorialStatus()
    {
        yield return LoadTutorialStatusImpl();

        // A player who already has a nickname but whose saved step is before AfterBattle is moved
        // to AfterBattle with gamestatus 3. For example, saved step 2 becomes 3, and the resume
        // starts at AfterBattleScenario.
        if (!string.IsNullOrEmpty(GameManager.nickname) && GameManager.tutorialid < (int)SendTutorialState.AfterBattle)
        {
            GameManager.tutorialid = (int)SendTutorialState.AfterBattle;
            GameManager.gamestatus = 3;
        }

        // A saved AfterInputName step also sets gamestatus 3.
        if(GameManager.tutorialid == (int)SendTutorialState.AfterInputName)
        {
            Logout("GameManager.tutorialid == 4");
            GameManager.gamestatus = 3;
        }
    }

    /// <summary>
    /// チュートリアルステータスを読み込みます。
    /// サーバーから最新情報を取得できるまでループします。
    /// </summary>
    IEnumerator LoadTutorialStatusImpl()
    {
        Hashtable res = null;
        while (true)
        {
            res = null;
            // res is cleared before each attempt, so a response from an earlier attempt is never
            // read again.
            yield return connect.Ajax("get_tutorial", null, (Hashtable r) => res = r);

            string errorMessage = string.Empty;
            if (IsErrorOccurred(res, out errorMessage))
            {
                // The dialog is awaited and the request is then repeated, with no limit on the
                // number of attempts.
                yield return GameManager.ErrorDialog(transform).Show(errorMessage, "OK");
                continue;
            }

            // The response must carry int values under tutorial_id and leader_unit_id, because
            // both are unboxed with an (int) cast.
            GameManager.tutorialid = (int)res["tutorial_id"];
            GameManager.tutorialleader = (int)res["leader_unit_id"];

            Logout("tutorialid = {0}", GameManager.tutorialid);

            break;
        }
    }

    /// <summary>
    /// ユーザーデータを読み込みます。
    /// サーバーから最新情報を取得できるまでループします。
    /// </summary>
    IEnumerator LoadUser()
    {
        while (true)
        {
            // LoadUserImpl is stepped by hand instead of being yielded whole, so the last value it
            // yields can be read as its result; each value is also passed on to Unity unchanged.
            var coroutine = LoadUserImpl();

            object result = null;
            while (coroutine.MoveNext())
            {
                result = coroutine.Current;
                yield return result;
            }

            // null marks an HTTP or file list failure and leads to the retry dialog; false (no
            // user yet, or an API level failure) and true both end the loop.
            if (result != null)
            {
                // A true result lifts a tutorialid below AfterInputName up to AfterInputName; for
                // example 3 becomes 4, and InitializeTutorialPhase then resumes at
                // AfterInputNameScenario.
                if (GameManager.tutorialid < (int)SendTutorialState.AfterInputName && (bool)result)
                {
                    GameManager.tutorialid = (int)SendTutorialState.AfterInputName;
                }
                break;
            }

            yield return GameManager.ErrorDialog(transform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ");
        }
    }

    /// <summary>
    /// ユーザーデータを読み込みます。
    /// </summary>
    IEnumerator LoadUserImpl()
    {
        Hashtable res = null;
        // In tutorial mode before AfterInputName, no server call is made and false is yielded as
        // the result.
        if (GameManager.isTutorial && GameManager.tutorialid < (int)SendTutorialState.AfterInputName)
        {
            // チュートリアルでニックネーム入力前のため、ユーザ情報はない
            yield return false;
            yield break;
        }

        yield return connect.Ajax("get_user", null, (Hashtable r) => res = r);

        // The response fields are logged before the status is checked; a Hashtable returns null
        // for a missing key.
        Logout("get_user = res[status={0}, code={1}, success={2}, usermsg={3}, devmsg={4}]",
            res["status"], res["code"], res["success"], res["userMessage"], res["developerMessage"]);

        // A status other than 200 yields null, which LoadUser retries.
        if ((int)res["status"] != 200)
        {
            // HTTPError
            yield return null;
            yield break;
        }
        // success false yields false, which LoadUser accepts without retrying.
        if (!(bool)res["success"])
        {
            // APIの処理内部でエラー
            yield return false;
            yield break;
        }

        SetProgressMessage(OHDefines.LOADMSG_USER);
        yield return UserDataLoader.Execution(progress, connect, downloadDatas, res);

        SetProgressMessage(OHDefines.LOADMSG_FILELIST);
        yield return FileListLoader.Execution(progress, false, 0f, 1f);
        // A non-empty FileListLoader.error yields null, so LoadUser runs the whole load again.
        if (!string.IsNullOrEmpty(FileListLoader.error)) 
        {
            // filelist エラー
            Logout("Error FileListLoader");
            yield return null;
            yield break;
        }
        // gamestatus becomes 6 when the TUTORIAL_END preference is non-zero and 5 otherwise; true
        // is yielded last as the success result.
        GameManager.gamestatus = (PlayerPrefs.GetInt(OHDefines.TUTORIAL_END, 0) != 0) ? 6 : 5;

        yield return true;
    }

    /// <summary>
    /// ユーザーを作成（ニックネームを送信）します。
    /// </summary>
    IEnumerator CreateUser(Action<bool> error)
    {
        {
            var data = new Hashtable();
            data["user_id"] = GameManager.userid;
            data["nickname"] = GameManager.nickname;

            bool err = false;
            // ConnectAPI does not retry create_user: it shows the error and passes true to this
            // callback.
            yield return ConnectAPI("create_user", data, (bool r) => err = r);
            if (err)
            {
                // Setting gamestatus to 4 is what makes ExecutionInputName wait for the nickname
                // dialog again.
                GameManager.gamestatus = 4;
                error(true);
                yield break;
            }
            error(false);
        }

        {
            var data = new Hashtable();
            // Reached only after create_user has succeeded; the current local settings are sent
            // with update_setting, which ConnectAPI retries until it succeeds.
            data["bgm"] = GameManager.volume_bgm;
            data["se"] = GameManager.volume_se;
            data["voice"] = GameManager.volume_voice;
            data["text_speed"] = GameManager.text_speed;
            data["quality_3d"] = GameManager.quality_3d;
            data["quality_animation"] = GameManager.quality_animation;
            data["push_notification"] = GameManager.push_notification;
            data["play_movie"] = GameManager.play_movie;
            data["auto_battle"] = GameManager.auto_battle;
            data["battle_effect"] = GameManager.battle_effect;

            yield return ConnectAPI("update_setting", data);
        }
    }

    // <summary>
    // ダイヤガチャを実行します。
    // </summary>
    IEnumerator SummonDia()
    {
        var data = new Hashtable();
        // Sends do_summon for summon id 1 with count 1 through the retrying ConnectAPI.
        data["summon_id"] = 1;
        data["count"] = 1;

        yield return ConnectAPI("do_summon", data);
    }

    /// <summary>
    /// デッキ編成を更新します。
    /// </summary>
    IEnumerator UpdateDeck(int deckID, List<Hashtable> deckData)
    {
        var data = new Hashtable();
        // The chosen deck id and the deck entries are sent together in a single update_deck call.
        data["select_deck_id"] = deckID;
        data["deck_data"] = deckData;

        yield return ConnectAPI("update_deck", data);
    }

    /// <summary>
    /// APIに接続します。
    /// エラーが発生した場合、リトライします。
    /// create_user の場合、リトライをせずにエラーメッセージを表示するだけにします。
    /// </summary>
    /// <param name="api">API名</param>
    /// <param name="data">送信するデータ</param>
    /// <param name="error">エラー時の処理</param>
    IEnumerator ConnectAPI(string api, Hashtable data, System.Action<bool> error = null)
    {
        while (true)
        {
            // Same hand stepping as in LoadUser: the last value ConnectAPIImpl yields is the
            // result, a string message on failure or true on success.
            IEnumerator coroutine = ConnectAPIImpl(api, data);

            object result = null;
            while (coroutine.MoveNext())
            {
                result = coroutine.Current;
                yield return result;
            }

            // Any string result counts as a failure, even an empty one; the dialog is shown before
            // deciding whether to retry.
            var message = result as string;
            if (message != null)
            {
                yield return GameManager.ErrorDialog(transform).Show(message, "OK");

                // create_user is the only API that is not retried; the callback receives true and
                // the loop ends.
                if (api.Equals("create_user"))
                {
                    if (error != null)
                    {
                        error(true);
                    }
                    break;
                }
                // Every other API is requested again after the dialog closes, with no attempt
                // limit.
                continue;
            }
            else
            {
                // On success the callback, if one was given, receives false.
                if (error != null)
                {
                    error(false);
                }
            }

            break;
        }
    }

    /// <summary>
    /// APIに接続します。
    /// </summary>
    /// <param name="api">API名</param>
    /// <param name="data">送信するデータ</param>
    /// <returns>ループ処理用のコルーチン。戻り値がstringならエラーメッセージ。trueなら成功</returns>
    IEnumerator ConnectAPIImpl(string api, Hashtable data)
    {
        Logout("Connect API : {0}", api);

        Hashtable res = null;
        yield return connect.Ajax(api, data, (Hashtable r) => res = r);

        string errorMessage = string.Empty;

        if (IsErrorOccurred(res, out errorMessage))
        {
            yield return errorMessage;
        }
        else
        {
            yield return true;
        }
    }

    /// <summary>
    /// API通信の結果を取り出す
    /// </summary>
    /// <param name="result">通信結果</param>
    /// <param name="errorMessage">エラーメッセージ</param>
    /// <returns>エラー時はtrue、正常時はfalse</returns>
    bool IsErrorOccurred(Hashtable result, out string errorMessage)
    {
        errorMessage = string.Empty;

        // Success needs both status 200 and success true.
        if ((int)result["status"] == 200 && (bool)result["success"])
        {
            return false;
        }
        if ((int)result["status"] != 200)
        {
            // For example, status 500 gives "Error:http_status=500".
            errorMessage = String.Format("Error:http_status={0}", (int)result["status"]);
            return true;
        }

        // With status 200 but success false, the message is taken from error_data.userMessage when
        // present, and Regex.Unescape turns escape sequences such as \n into real characters.
        // Without that data the message stays empty, but true is still returned.
        if (result.ContainsKey("error_data"))
        {
            var errData = (Hashtable)result["error_data"];
            if (errData.ContainsKey("userMessage"))
            {
                var userMsg = (string)errData["userMessage"];
                errorMessage += Regex.Unescape(userMsg);
            }
        }

        return true;
    }

    /// <summary>
    /// JSONファイルを読み込み、Hashtableで返します。
    /// </summary>
    Hashtable LoadJsonFromResources(string path)
    {
        // The loaded TextAsset is instantiated as a copy, decoded, and the copy destroyed; the
        // loaded asset itself is left as it is.
        var jsoFile = Instantiate(Resources.Load<TextAsset>(path));
        var json = Json.Decode(jsoFile.text);
        Destroy(jsoFile);
        return json;
    }

    //-----------------------------------------------------------
    // メソッド
    //-----------------------------------------------------------
    /// <summary>
    /// システムチュートリアルのシナリオを再生します。
    /// </summary>
    IEnumerator PlaySystemTutorialScenario(string scenarioID)
    {
        // The progress bar is hidden while the scenario plays.
        if (progress != null)
        {
            progress.gameObject.SetActive(false);
        }

        var advCanvas = Instantiate(Resources.Load<GameObject>("Prefabs/SystemTutorialAdvCanvas2"));

        //---------------------------------------------
        //メインカメラの描写レイヤーのカリング設定・描写順設定を行う。
        //現状は3D描写レイヤーを非表示にし、UI描写レイヤーより奥に描写する設定。
        //---------------------------------------------
        var canvas = advCanvas.GetComponent<Canvas>();
        // The canvas is drawn by the main camera, one unit in front of it.
        canvas.worldCamera = Camera.main;
        canvas.planeDistance = 1;
        
        // The main camera then clears only depth, stops drawing two layers, and gets depth 0.
        Camera.main.clearFlags = CameraClearFlags.Depth;
        // Each statement clears one bit of the mask: with Default at layer 0, 1 << 0 is 1, and &
        // ~1 turns off bit 0; TransparentFX, layer 1, clears bit 1.
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Default"));
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("TransparentFX"));
        Camera.main.depth = 0;
        
        var scenario = advCanvas.GetComponent<SystemTutorialStory>();

        // The scenario is awaited until it ends, and its canvas is destroyed only after that.
        yield return scenario.StartScenario(scenarioID);

        Destroy(advCanvas);
    }

    /// <summary>
    /// シーンを追加します。
    /// </summary>
    /// <param name="sceneName">シーン名</param>
    IEnumerator AddScene(string sceneName)
    {
        // A scene that is already loaded is left alone, and the progress display is not touched.
        if (SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            yield break;
        }

        // メインカメラのAudioListenerを一時的に無効にする
        if (audioListener == null)
        {
            // The main camera's listener is looked up once and cached in the field.
            audioListener = Camera.main.GetComponent<AudioListener>();
        }
        if (audioListener != null)
        {
            // The listener is turned off before the additive load, as the original comment states.
            audioListener.enabled = false;
        }

        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // Progress is hidden only after the new scene has finished loading.
        if (progress != null)
        {
            progress.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// シーンを削除します。
    /// </summary>
    /// <param name="sceneName">シーン名</param>
    IEnumerator DeleteScene(string sceneName)
    {
        if (!SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            yield break;
        }

        // After unloading, unused assets are released and awaited before progress is shown again.
        SceneManager.UnloadScene(sceneName);

        yield return Resources.UnloadUnusedAssets();

        if (progress != null)
        {
            progress.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 進捗バーテキスト設定
    /// </summary>
    private void SetProgressMessage(string message)
    {
        // The message is cached even when there is no progress display.
        progressMessage = message;
        if (progress != null)
        {
            progress.SetMessage(progressMessage);
        }
    }

    /// <summary>
    /// 進捗バー最大値設定
    /// </summary>
    private void SetProgressMax(float max)
    {
        progressMax = max;
    }

    /// <summary>
    /// 進捗バーステップ設定
    /// </summary>
    private void SetProgressStep(int step)
    {
        progressStep = step;

        // The guard stops a division by zero when progressMax is 0 or negative.
        if (progress != null && 0 < progressMax)
        {
            // For example, max 4 and step 1 show 0.25.
            progress.showProgressbar(progressStep / progressMax);
        }
        // A new step resets the partial value, so the next SetProgressValue counts from that step.
        progressValue = 0;
    }

    /// <summary>
    /// 進捗バー値設定
    /// </summary>
    private void SetProgressValue(float value)
    {
        progressValue = value;

        if (progress != null && 0 < progressMax)
        {
            // For example, max 4, step 1 and value 0.5 give (1 + 0.5) / 4 = 0.375.
            progress.showProgressbar((progressStep + progressValue) / progressMax);
        }
    }

    /// <summary>
    /// ログを出力します。
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_LOGOUT")]
    void Logout(string message)
    {
        print(String.Format("<color=yellow>[Tutorial]</color> <color=magenta>{0}</color>", message));
    }

    /// <summary>
    /// ログを出力します。
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_LOGOUT")]
    void Logout(string format, params object[] objects)
    {
        // Because of the Conditional attribute, calls to either overload are dropped with their
        // arguments unless ENABLE_LOGOUT is defined; the define at the top of this file keeps
        // them.
        Logout(string.Format(format, objects));
    }

    //-----------------------------------------------------------
    // 構造体
    //-----------------------------------------------------------
    /// <summary>
    /// フェーズ定義。
    /// 進行度に従った番号をアサインする。
    /// </summary>
    private enum Phase
    {
        /// <summary>
        /// 初期フェーズ。
        /// </summary>
        InitializePhase = 0,

        /// <summary>
        /// 序章。
        /// </summary>
        PrologueScenario,

        /// <summary>
        /// バトル。
        /// </summary>
        Battle,

        /// <summary>
        /// バトル後ストーリー。
        /// </summary>
        AfterBattleScenario,

        /// <summary>
        /// ネーム入力。
        /// </summary>
        InputName,

        /// <summary>
        /// ネーム入力後ストーリー。
        /// </summary>
        AfterInputNameScenario,
		
        /// <summary>
        /// No saved step maps here, so this phase is reached only by running on from
        /// AfterInputNameScenario in the same pass.
        /// </summary>
        SystemTutorialScenario,

		/// <summary>
        /// リーダー選択。
        /// </summary>
        SelectLeader,

        /// <summary>
        /// リーダー選択後ストーリー。
        /// </summary>
        AfterSelectLeaderScenario,

        /// <summary>
        /// ダイヤ召喚。
        /// </summary>
        SummonDia,

        /// <summary>
        /// ダイヤ召喚後ストーリー。
        /// </summary>
        AfterSummonDiaScenario,

        /// <summary>
        /// 素材召喚。
        /// </summary>
        SummonMaterial,

        /// <summary>
        /// 素材召喚後ストーリー。
        /// </summary>
        AfterSummonMaterialScenario,

        /// <summary>
        /// 編成更新。
        /// </summary>
        OrganizeParty,

        /// <summary>
        /// 編成更新後ストーリー。
        /// </summary>
        AfterOrganizePartyScenario,

        /// <summary>
        /// チュートリアル終了。
        /// </summary>
        Completed,
    }

    /// <summary>
    /// チュートリアル送信状態タイプ定義。
    /// サーバーに送信する際に使用する値と一致させておく必要があります。
    /// </summary>
    private enum SendTutorialState
    {
        /// <summary>
        /// チュートリアル開始。
        /// </summary>
        Start = 1,

        /// <summary>
        /// チュートリアルバトル前。
        /// </summary>
        BeforeBattle,

        /// <summary>
        /// チュートリアルバトル後。
        /// </summary>
        AfterBattle,

        /// <summary>
        /// ネーム入力後。
        /// </summary>
        AfterInputName,

        /// <summary>
        /// リーダー選択後。
        /// </summary>
        AfterSelectLeader,

        /// <summary>
        /// ダイヤ召喚前。
        /// </summary>
        BeforeSummonDia,

        /// <summary>
        /// 素材召喚前。
        /// </summary>
        BeforeSummonMaterial,

        /// <summary>
        /// 編成更新後。
        /// </summary>
        AfterOrganizeParty,

        /// <summary>
        /// チュートリアル終了。
        /// </summary>
        End,
    };
}
