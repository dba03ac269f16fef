/*
 * Runs the summon screen of one Unity scene. Start finds a fixed set of scene panels by name, and
 * each public page method then sets which panels are active, opens or closes dialog panels, and
 * may swap one prefab into CurPanel through SetCurPanel. A purchase starts on a list page
 * (GatyaSaviorPage or GatyaSummonsPage), goes through TollPanelPage, which sets summonId,
 * summonCount and diamond, and then reaches GatyaEffectPage. Its doSummon coroutine posts
 * do_summon, stores the reply in resultData, updates local data through UpdateDatas, and plays a
 * movie whose end callback opens the result page. The result and detail pages read resultData,
 * whose shape depends on summonType and summonCount. While the tutorial id is below 9,
 * CheckTutorial, TutoBackBtn and StopInput steer the same flow.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Unity component. Start fills the panel fields with GameObject.Find, so every page method that
/// toggles panels needs Start to have run on this same instance first.
/// </summary>
public class ChangeGatya : OHBehaviour
{
    /// <summary>
    /// Prefab names for SetCurPanel, resolved under Resources/Prefabs. SaviorRizarudoPanel and
    /// SaviorRizarudoPanel1 hold the same path, so either one loads the same prefab.
    /// </summary>
    private const string SaviorRizarudoPanel = "Gatya/SaviorRizarudoPanelEffect";
    private const string SaviorRizarudoPanel1 = "Gatya/SaviorRizarudoPanelEffect";
    private const string MaterialRizarudoPanel = "Gatya/MaterialRizarudoPanel";
    private const string FreePanel = "Gatya/FreePanel";
    private const string ItemRizarudoPanel = "Gatya/ItemRizarudoPanel";
    private const string ItemRizarudoPanel1 = "Gatya/ItemRizarudoPanel1";
    /// <summary>
    /// These two names have no Gatya/ folder prefix, so SetCurPanel loads them straight from
    /// Prefabs.
    /// </summary>
    private const string SaviorDetailPanel = "SaviorDetailPanel2";
    private const string ItemDetailPanel = "ItemDetailPanel";

    /// <summary>
    /// Largest number of results in one multi summon. TollPanelPage treats a count equal to this as
    /// the discounted pull, and SaviorRizarudoPage2 sizes its button arrays to it, so summonCount
    /// must stay at or below it.
    /// </summary>
    public const int SUMMON_COUNT_MAX = 11;


    /// <summary>
    /// Web pages shown by ShowWebView. SUMMON_URL and ACCESSORIES_URL get summonId appended as the
    /// query value; LAW_URL and FREE_URL are loaded as they are.
    /// </summary>
    private const string SUMMON_URL = "https://web.game-portal.example/static/summon/detail/?summon_id=";
    private const string ACCESSORIES_URL = "https://web.game-portal.example/static/summon/detail/?summon_id=";
    private const string LAW_URL = "https://web.game-portal.example/static/transaction/";
    private const string FREE_URL = "https://web.game-portal.example/static/scout/detail/";

    /// <summary>
    /// Must carry a ChangeGatya component. Start calls the free scout page and the default top page
    /// through that component, not through this one.
    /// </summary>
    public GameObject SelectScript;
    /// <summary>
    /// Instantiated once per summon animation by ShowMovie. A MovieViewer inside it receives the
    /// page callback that runs when the movie ends.
    /// </summary>
    public GameObject moviePlayerPrefabs;
    /// <summary>
    /// Copied into CutController.isAnimation on the result pages. GatyaSaviorPage resets it to
    /// false, and SaviorDetailsPage opens only when it is true or when the summon type is Material.
    /// </summary>
    public bool isGatyaAnimation = false;

    /// <summary>
    /// Value from ClickDecision.getBackContents, read once in Start. The banner values decide the
    /// first page shown and whether the list pages set GatyaPage as their back target.
    /// </summary>
    private string resultBackContents;
    /// <summary>
    /// Scene panels found once by name in Start. Page methods show and hide them with SetActive and
    /// do not load other scenes.
    /// </summary>
    private GameObject BG_Panel;
    private GameObject Main_Panel;
    private GameObject MainBody_Panel;
    private GameObject MainHeader_Panel;
    private GameObject MainFooter_Panel;
    private GameObject MenuFooter_Panel;
    private GameObject Gatya_Panel;
    private GameObject Buy_Panel;
    private GameObject GatyaSavior_Panel;
    private GameObject GatyaSummons_Panel;
    private GameObject GatyaEffect_Panel;
    private GameObject Free_Panel;
    /// <summary>
    /// Set from CurPanel's NewImg only on the static result path of ShowSummonSavior.
    /// </summary>
    private GameObject SaviorRizarudoNew_Img;
    private GameObject SortDialog_Panel;
    private GameObject Dialog_Panel;
    private GameObject LawDialog_Panel;
    private GameObject ConfirmationDialog_Panel;
    private GameObject DaiyaMain_Panel;
    private GameObject SaviorMain_Panel;
    private GameObject ItemMain_Panel;
    private GameObject SaviorDetail_Panel;
    private GameObject BuyFree_Panel;
    private GameObject Toll_Panel;
    private GameObject BuyToll_Panel;
    private GameObject ErorrDialog_Panel;
    /// <summary>
    /// The one prefab instance shown inside the main panels. SetCurPanel destroys it before loading
    /// a replacement, so any child reference taken from it is stale after the next page switch.
    /// </summary>
    private GameObject CurPanel;

    /// <summary>
    /// Last summon result. After a single pull it is one savior_structure or accessory_structure.
    /// After a multi pull it is the reply map keyed "1" to "n", where each entry holds a structure
    /// and a new_flag. Readers check summonCount or a 1-based index to know which shape they have.
    /// ScoutEffectPage also sets it directly.
    /// </summary>
    private Hashtable resultData;
    /// <summary>
    /// Chooses the request branch in doSummon, the result pages shown, and what BackPages and
    /// ShowDetail do. Diamond is the savior summon, Accessory the item summon, and Material the
    /// scout path.
    /// </summary>
    private OHDefines.SUMMON_TYPE summonType;
    /// <summary>
    /// Sent to the server as summon_id. The list and toll pages, the tutorial lookup, GatyaPage (3)
    /// and ScoutEffectPage (5) overwrite it.
    /// </summary>
    private int summonId;
    /// <summary>
    /// Sent as count. A value of 1 selects the single result pages; any other value selects the
    /// keyed multi result pages.
    /// </summary>
    private int summonCount;

    /// <summary>
    /// summon_mst rows of one summon type that are inside their date window, built by the list
    /// pages. TollPanelPage searches it by summon_id, so it must be filled before that method runs.
    /// </summary>
    private List<Hashtable> summonData;
    /// <summary>
    /// Master id (unit_id or accessory_id) of the entry on screen. The detail methods query master
    /// tables with it.
    /// </summary>
    private int currentDataId;

    /// <summary>
    /// Queue of voice clip names. onCompletion plays them in order and removes the head as each
    /// clip finishes.
    /// </summary>
    private List<string> voiceFiles;

    /// <summary>
    /// Blocks or restores UI input by deactivating or reactivating objects named EventSystem. On
    /// the first stop call it collects them: each found object is deactivated before the next
    /// search, because Find returns only active objects. That captures up to 10 distinct objects.
    /// The list is kept, so later calls can reactivate objects that Find can no longer see.
    /// </summary>
    private void StopInput(bool stop)
    {
        if (stop)
        {
            // Collects only when no list exists yet; later stop calls reuse the objects already
            // captured.
            if (eventbt == null || eventbt.Count == 0)
            {
                eventbt = new List<GameObject>();
                GameObject go = GameObject.Find("EventSystem");
                for (int i = 0; i < 10; ++i)
                {
                    if (go != null)
                    {
                        eventbt.Add(go);
                        // Deactivating first makes the next Find return a different active
                        // EventSystem, or null once none are left.
                        go.SetActive(false);
                        go = GameObject.Find("EventSystem");
                    }
                }
            }
        }

        // Applies to every captured object: stop true leaves them inactive and stop false
        // reactivates them.
        if (eventbt != null)
        {
            foreach (GameObject go in eventbt)
            {
                go.SetActive(!stop);
            }
        }
    }

    /// <summary>
    /// EventSystem objects captured by StopInput, kept across calls.
    /// </summary>
    private List<GameObject> eventbt;
    /// <summary>
    /// Set only when the tutorial id is below 9 at Start. Several pages use a non-null value as the
    /// tutorial-mode test.
    /// </summary>
    private UnityEngine.UI.Button TutoBackBtn;
    /// <summary>
    /// Tutorial state that CheckTutorial waits on and then acts on.
    /// </summary>
    private GameManager.TutorialState tutorialStt;
    private Transform gatyaSelectFrame;
    /// <summary>
    /// Plate objects found on the list pages and hidden on each visit.
    /// </summary>
    private GameObject gatyaSelectPlate;
    private Transform gatyaItemSelectFrame;
    private GameObject gatyaItemSelectPlate;
    /// <summary>
    /// Diamond cost of the chosen summon, set by TollPanelPage and multiplied by 10 for the
    /// SUMMON_COUNT_MAX pull. GatyaEffectPage refuses to summon when the player's balance is below
    /// it.
    /// </summary>
    private int diamond;

    /// <summary>
    /// Runs on every GatyaPage visit while the tutorial id is below 9. It fetches the id from the
    /// server and publishes a matching state to GameManager.tutorialState: 5 gives GatyaTop and 6
    /// gives GatyaSummonEnd. It then waits frame by frame until something else changes that state.
    /// The new state either opens the free scout page or starts a forced single summon. Any other
    /// id ends the coroutine at once.
    /// </summary>
    IEnumerator CheckTutorial()
    {
        // An id of 9 or above means the tutorial is finished, so the coroutine does nothing.
        if (GameManager.tutorialid >= 9) yield break;

        var con = GameManager.GetConnecting();

        Hashtable res = null;
        yield return StartCoroutine(con.Ajax("get_tutorial", null, r => { res = r; }));
        GameManager.ShowConnecting(false);
        // A failed request ends the coroutine and leaves the page as it is.
        if (!(bool)res["success"])
            yield break;

        GameManager.tutorialid = (int)res["tutorial_id"];
        if (GameManager.tutorialid == 5)
        {
            tutorialStt = GameManager.TutorialState.GatyaTop;
        }
        else if (GameManager.tutorialid == 6)
        {
            tutorialStt = GameManager.TutorialState.GatyaSummonEnd;
        }
        else yield break;

        // The loop below waits until another part of the game writes a different state into
        // GameManager.tutorialState.
        GameManager.tutorialState = (int)tutorialStt;
        while (GameManager.tutorialState == (int)tutorialStt)
        {
            yield return null;
        }
        // The state that was written is read back and acted on; states other than the two cases
        // below are ignored.
        tutorialStt = (GameManager.TutorialState)GameManager.tutorialState;

        switch(tutorialStt)
        {
            case GameManager.TutorialState.GatyaScoutStart:
                FreePanelPage();
                break;
            case GameManager.TutorialState.GatyaSummonStart:
                // Clears any cost left by an earlier TollPanelPage call, because this path summons
                // without a toll dialog.
                diamond = 0;
                summonType = OHDefines.SUMMON_TYPE.Diamond;
                summonId = -1;
                var now = GameManager.UnixTime.Now();
                // Searches for a summon_type 2 row that is open now. Passes 0 and 1 prefer rows
                // with priority 10; passes 2 and 3 use all type 2 rows. When the priority query
                // returns nothing, that pass uses all rows and lp jumps to 2, so only one more
                // pass follows. The loop stops as soon as summonId is set.
                for (var lp = 0; (lp < 4) && summonId == -1; ++lp)
                {
                    List<Hashtable> htl = null;
                    if (lp < 2)
                    {
                        htl = GameManager.GetSql("summon_mst", "summon_type = " + 2.ToString()
                            + " and priority = 10"
                            , "order by summon_id");
                    }
                    if (htl == null || htl.Count <= 0)
                    {
                        htl = GameManager.GetSql("summon_mst", "summon_type = " + 2.ToString()
                            , "order by summon_id");
                        if (lp < 2) lp = 2;
                    }
                    foreach (var ht in htl)
                    {
                        // When a row ends exactly at now, the pass waits one second, refreshes now
                        // and stops scanning, so the next pass checks again with the later time.
                        if (Convert.ToInt64(ht["end_date"]) == now)
                        {
                            yield return new WaitForSeconds(1);
                            now = GameManager.UnixTime.Now();
                            break;
                        }
                        // Both ends are inclusive: a row with start 100 and end 200 matches now =
                        // 100 and now = 200.
                        if (Convert.ToInt64(ht["start_date"]) <= now
                            && Convert.ToInt64(ht["end_date"]) >= now)
                        {
                            summonId = (int)ht["summon_id"];
                            break;
                        }
                    }
                }

                // No open summon was found. The error dialog is shown again each time it closes,
                // so the tutorial cannot go past this point.
                if (summonId == -1)
                {
                    while (true)
                    {
                        yield return StartCoroutine(GameManager.ErrorDialogCo(this, null,
                            "現在、開催中の召喚が見つかりません。\n運営までお問い合わせ願います。"));
                    }
                }

                // The tutorial pull is always a single summon, which leads to SaviorRizarudoPage1.
                summonCount = 1;
                StartCoroutine(doSummon());
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        // In tutorial mode BackBtn is kept as TutoBackBtn and the other listed buttons become
        // non-interactable. Each name must exist as an active object, since Find ignores inactive
        // ones.
        if (GameManager.tutorialid < 9)
        {
            var btns = new string[]
                    {
                    "BackBtn",
                    "GatyaImg 1",
                    "GatyaImg 2",
                    "GatyaImg 3",
                    "LawBtn",
                    "HelpBtn",
                    "TabImg",
                };
            TutoBackBtn = GameObject.Find(btns[0]).GetComponent<UnityEngine.UI.Button>();
            for (var i = 1; i < btns.Length; ++i)
            {
                GameObject.Find(btns[i]).GetComponent<UnityEngine.UI.Button>().interactable = false;
                GameManager.isBack = false;
            }
        }
        // Each panel is looked up once. Find only sees active objects, so every panel must be
        // active when the scene starts; afterwards the pages only toggle these references.
        BG_Panel = GameObject.Find("BGPanel");

        Main_Panel = GameObject.Find("MainPanel");

        MainBody_Panel = GameObject.Find("MainBodyPanel");

        MainHeader_Panel = GameObject.Find("MainHeaderPanel3");

        MainFooter_Panel = GameObject.Find("MainFooterPanel");

        MenuFooter_Panel = GameObject.Find("MenuFooterPanel");

        Gatya_Panel = GameObject.Find("GatyaPanel");

        Buy_Panel = GameObject.Find("BuyPanel");

        GatyaSavior_Panel = GameObject.Find("GatyaSaviorPanel");

        GatyaSummons_Panel = GameObject.Find("GatyaSummonsPanel");

        GatyaEffect_Panel = GameObject.Find("GatyaEffectPanel");

        Free_Panel = GameObject.Find("FreePanel");

        SortDialog_Panel = GameObject.Find("SortDialogPanel");

        Dialog_Panel = GameObject.Find("DialogPanel");

        LawDialog_Panel = GameObject.Find("LawDialogPanel");

        ConfirmationDialog_Panel = GameObject.Find("ConfirmationDialogPanel");

        DaiyaMain_Panel = GameObject.Find("DaiyaMainPanel");

        SaviorMain_Panel = GameObject.Find("SaviorMainPanel");

        ItemMain_Panel = GameObject.Find("ItemMainPanel");

        SaviorDetail_Panel = GameObject.Find("DetailPanel");

        BuyFree_Panel = GameObject.Find("BuyFreePanel");

        Toll_Panel = GameObject.Find("TollPanel");

        BuyToll_Panel = GameObject.Find("BuyTollPanel");

        ErorrDialog_Panel = GameObject.Find("ErorrDialogPanel");

        // Chooses the first page. BannerGatya opens the accessory list, Scout_Btn or BannerScout
        // opens the free scout page, and any other value opens GatyaPage.
        resultBackContents = ClickDecision.getBackContents();

        GameManager.playBgm("Bgm/bgm01");
        if (resultBackContents == "BannerGatya")
        {
            GatyaAccessoryPage();
        }
        else if (resultBackContents == "Scout_Btn" || resultBackContents == "BannerScout")
        {
            // The free page and the top page are opened through SelectScript's component rather
            // than this instance.
            ChangeGatya cg = SelectScript.GetComponent<ChangeGatya>();
            if (cg != null)
            {
                cg.FreePanelPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else
        {
            ChangeGatya cg = SelectScript.GetComponent<ChangeGatya>();
            cg.GatyaPage();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Replaces the current prefab panel. The old CurPanel is hidden and destroyed first, and a
    /// null name leaves no panel at all. Otherwise Prefabs/name is instantiated, its buttons are
    /// wired through ClickDecision, and it is parented to MainBody_Panel. With slim it is parented
    /// to Main_Panel instead and given a 2 by 1920 sizeDelta. Any StageScrollbar inside it is reset
    /// to 0.
    /// </summary>
    void SetCurPanel(string name, bool slim = false)
    {
        if (CurPanel != null)
        {
            // Destroy only takes effect at the end of the frame, so the panel is hidden first to
            // stop it showing, or being found, in the rest of this frame.
            CurPanel.SetActive(false);
            Destroy(CurPanel);
            CurPanel = null;
        }
        if (name == null) return;

        // A prefab that fails to load leaves CurPanel null.
        GameObject Panel = (GameObject)Resources.Load("Prefabs/" + name, typeof(GameObject));
        if (Panel != null)
        {
            CurPanel = (GameObject)Instantiate(Panel);
            if (CurPanel != null)
            {
                GetComponent<ClickDecision>().SetAddListener(CurPanel);
                CurPanel.name = name;
                if (slim)
                {
                    CurPanel.transform.parent = Main_Panel.transform;
                }
                else
                {
                    CurPanel.transform.parent = MainBody_Panel.transform;
                }
                // Setting transform.parent keeps the world transform, so scale and position are
                // reset to put the panel at the parent's origin at unit scale.
                CurPanel.transform.localScale = Vector3.one;
                CurPanel.transform.localPosition = Vector3.zero;
                if (slim)
                {
                    RectTransform rt = CurPanel.GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(2f, 1920f);
                }

                // Panels that have a StageScrollPanel/StageScrollbar child start with the
                // scrollbar value at 0.
                Transform vtf = CurPanel.transform.Find("StageScrollPanel/StageScrollbar");
                if (vtf != null)
                {
                    Scrollbar vscl = vtf.GetComponent<Scrollbar>();
                    if(vscl != null)
                    {
                        vscl.value = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Top summon menu. It restores the base panels, hides every sub page and dialog, clears the
    /// back handler, resets the default summon to Diamond, id 3, count 1, and starts CheckTutorial.
    /// The list and free pages use it as their back target.
    /// </summary>
    public void GatyaPage()
    {
        // In tutorial mode back stays disabled, and input blocked by StopInput is given back.
        if (TutoBackBtn != null)
        {
            GameManager.isBack = false;
            StopInput(false);
        }
        GameManager.SelectHelp = 3;
        GameManager.SetBack(null, null, 0);
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(true);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(null);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        summonType = OHDefines.SUMMON_TYPE.Diamond;
        summonId = 3;
        summonCount = 1;
        // Started on each visit, so coming back here during the tutorial queries the tutorial
        // state again.
        StartCoroutine(CheckTutorial());

        // Entry from the BannerSummon banner goes straight on to the savior list.
        if (resultBackContents == "BannerSummon")
        {
            GatyaSaviorPage();
        }

        //ピックアップ召喚を表示する 
        var baGameobj=  GameObject.Find("bunnerBtn");
        // The banner uses the summon_mst row with the highest priority. Its sprite index is
        // summon_id - 1, so summon 4 formats OHDefines.BANNER_SUMMON with 3.
        if(baGameobj != null)
        {
            var ht = GameManager.GetSqlOne("summon_mst", null, "order by priority desc", 0);
            if(ht != null)
            {
                var img=baGameobj.GetComponent<Image>();
                img.sprite = GameManager.GetSprite(string.Format(OHDefines.BANNER_SUMMON, (int)(ht["summon_id"])-1));
            }
        }
    }

    /// <summary>
    /// Loads url into the WebView component on DetailMainTxt, placed as a rectangle centred on the
    /// screen. The branches differ only in size. A 640-wide display resizes the rect to 588 by 722,
    /// widths strictly between 641 and 1079 resize it to 660 by 816, and any other width, including
    /// exactly 641 or 1079, keeps the prefab size. Init receives the left, top, right and bottom
    /// insets from the screen edges.
    /// </summary>
    private void ShowWebView(string url)
    {
        var route1 = false;

        if (UnityEngine.Screen.currentResolution.width == 640)
        {
            GameObject Panel = GameObject.Find("DetailMainTxt");
            RectTransform rt = Panel.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(588f, 722f);
            if (Panel == null)
            {
                return;
            }

            GameObject Canvas = GameObject.Find("Canvas");
            Vector3 s = Canvas.GetComponent<RectTransform>().localScale;
            // scaleX is fixed at 1, so the rect size in canvas units is passed through as pixels
            // without scaling.
            float scaleX = 1.0f;
            Debug.Log("<color=red>scaleX:" + scaleX + "</color>");

            Debug.Log("<color=red>ShowDialog:webView:#02</color>");

            Rect Bounds = Panel.GetComponent<RectTransform>().rect;
            Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
            Debug.Log("<color=red>Panel.bounds=" + Bounds.x + ", " + Bounds.y + ", " + Bounds.width + ", " + Bounds.height + "</color>");
            Debug.Log("<color=red>World position:x=" + Panel.transform.position.x + ", y=" + Panel.transform.position.y + "</color>");

            float width = Bounds.width * scaleX;
            float height = Bounds.height * scaleX;

            // Screen.width / 2 is integer division done before the float conversion, so an odd
            // width rounds down.
            float positionX = Screen.width / 2;
            float positionY = Screen.height / 2;

            Debug.Log("<color=red>width:" + width + ", height:" + height + "</color>");
            Debug.Log("<color=red>positionX:" + positionX + "positionY:" + positionY + "</color>");

            // With a 588 by 722 rect on a 640 by 1136 screen: positionX 320, positionY 568, left
            // 26, top 207, right 26 and bottom 207.
            int left = (int)(positionX - width / 2);
            int top = (int)(positionY - height / 2);
            // right and bottom are the margins that remain, so left + width + right equals the
            // screen width.
            int right = (int)(Screen.width - left - width);
            int bottom = (int)(Screen.height - top - height);
            Debug.Log("<color=red>左:" + left + ", 上:" + top + ", 右:" + right + ", 下:" + bottom + "</color>");

            Panel.GetComponent<WebView>().Init(left, top, right, bottom);
            Panel.GetComponent<WebView>().Load(url);
        }
        else if (641 < UnityEngine.Screen.currentResolution.width && UnityEngine.Screen.currentResolution.width < 1079)
        {
            GameObject Panel = GameObject.Find("DetailMainTxt");
            RectTransform rt = Panel.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(660f, 816f);
            if (Panel == null)
            {
                return;
            }

            GameObject Canvas = GameObject.Find("Canvas");
            Vector3 s = Canvas.GetComponent<RectTransform>().localScale;
            float scaleX = 1.0f;
            Debug.Log("<color=red>scaleX:" + scaleX + "</color>");

            Debug.Log("<color=red>ShowDialog:webView:#02</color>");

            Rect Bounds = Panel.GetComponent<RectTransform>().rect;
            Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
            Debug.Log("<color=red>Panel.bounds=" + Bounds.x + ", " + Bounds.y + ", " + Bounds.width + ", " + Bounds.height + "</color>");
            Debug.Log("<color=red>World position:x=" + Panel.transform.position.x + ", y=" + Panel.transform.position.y + "</color>");

            float width = Bounds.width * scaleX;
            float height = Bounds.height * scaleX;

            float positionX = Screen.width / 2;
            float positionY = Screen.height / 2;

            Debug.Log("<color=red>width:" + width + ", height:" + height + "</color>");
            Debug.Log("<color=red>positionX:" + positionX + "positionY:" + positionY + "</color>");

            int left = (int)(positionX - width / 2);
            int top = (int)(positionY - height / 2);
            int right = (int)(Screen.width - left - width);
            int bottom = (int)(Screen.height - top - height);
            Debug.Log("<color=red>左:" + left + ", 上:" + top + ", 右:" + right + ", 下:" + bottom + "</color>");

            Panel.GetComponent<WebView>().Init(left, top, right, bottom);
            Panel.GetComponent<WebView>().Load(url);
        }
        else
        {
            GameObject Panel = GameObject.Find("DetailMainTxt");
            if (Panel == null)
            {
                return;
            }

            GameObject Canvas = GameObject.Find("Canvas");
            Vector3 s = Canvas.GetComponent<RectTransform>().localScale;
            float scaleX = 1.0f;
            Debug.Log("<color=red>scaleX:" + scaleX + "</color>");

            Debug.Log("<color=red>ShowDialog:webView:#02</color>");

            Rect Bounds = Panel.GetComponent<RectTransform>().rect;
            Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
            Debug.Log("<color=red>Panel.bounds=" + Bounds.x + ", " + Bounds.y + ", " + Bounds.width + ", " + Bounds.height + "</color>");
            Debug.Log("<color=red>World position:x=" + Panel.transform.position.x + ", y=" + Panel.transform.position.y + "</color>");

            float width = Bounds.width * scaleX;
            float height = Bounds.height * scaleX;

            float positionX = Screen.width / 2;
            float positionY = Screen.height / 2;

            Debug.Log("<color=red>width:" + width + ", height:" + height + "</color>");
            Debug.Log("<color=red>positionX:" + positionX + "positionY:" + positionY + "</color>");

            int left = (int)(positionX - width / 2);
            int top = (int)(positionY - height / 2);
            int right = (int)(Screen.width - left - width);
            int bottom = (int)(Screen.height - top - height);
            Debug.Log("<color=red>左:" + left + ", 上:" + top + ", 右:" + right + ", 下:" + bottom + "</color>");

            Panel.GetComponent<WebView>().Init(left, top, right, bottom);
            Panel.GetComponent<WebView>().Load(url);
        }
    }

    /// <summary>
    /// Shows the base summon screen with the law dialog open, and loads LAW_URL into the web view.
    /// </summary>
    public void GatyaLawPage1()
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(true);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(null);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(true);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowWebView(LAW_URL);
    }

    /// <summary>
    /// Opens the confirmation dialog showing only the Daiya section. The Savior and Item versions
    /// below differ only in which of the three sections is active.
    /// </summary>
    public void ConfirmationDaiyaPage()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(true);
        DaiyaMain_Panel.SetActive(true);
        SaviorMain_Panel.SetActive(false);
        ItemMain_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    public void ConfirmationSaviorPage()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(true);
        DaiyaMain_Panel.SetActive(false);
        SaviorMain_Panel.SetActive(true);
        ItemMain_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    public void ConfirmationItemPage()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(true);
        DaiyaMain_Panel.SetActive(false);
        SaviorMain_Panel.SetActive(false);
        ItemMain_Panel.SetActive(true);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// The three End pages close every dialog panel in the same way, including the three
    /// confirmation sections.
    /// </summary>
    public void ConfirmationDaiyaEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        DaiyaMain_Panel.SetActive(false);
        SaviorMain_Panel.SetActive(false);
        ItemMain_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    public void ConfirmationSaviorEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        DaiyaMain_Panel.SetActive(false);
        SaviorMain_Panel.SetActive(false);
        ItemMain_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    public void ConfirmationItemEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        DaiyaMain_Panel.SetActive(false);
        SaviorMain_Panel.SetActive(false);
        ItemMain_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Entry from the scout flow with a savior already obtained. resultData is set directly and the
    /// summon type is Material with id 5, so GatyaEffectPage skips the server call, plays the class
    /// movie and then opens MaterialRizarudoPage.
    /// </summary>
    public void ScoutEffectPage(Hashtable saviorData = null)
    {
        resultData = saviorData;
        summonType = OHDefines.SUMMON_TYPE.Material;
        summonId = 5;
        GatyaEffectPage();
    }

    /// <summary>
    /// Check that runs before a summon. When the stored cost exceeds the player's diamonds, it
    /// offers the shop and stops. Otherwise it switches to the effect panel. Non-Material summons
    /// go to the shop when the balance is 0 or less, and run doSummon otherwise. Material summons
    /// already have their result, so they only play the movie chosen by class.
    /// </summary>
    public void GatyaEffectPage()
    {
        if (GameManager.diamond < diamond)
        {
            StartCoroutine(GameManager.ErrorDialog(transform).Show("ダイヤが不足しています。\n購入しますか？",
                "はい", "いいえ", null, idx =>
                {
                    // Index 0 is the first button; choosing it leaves this scene for Shop.
                    if (idx == 0)
                        LoadingLevel.Execution("Shop");
                }));
            return;
        }
        playSe();

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(false);
        MainFooter_Panel.SetActive(false);
        MenuFooter_Panel.SetActive(false);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(null);
        Free_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(true);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
        if (summonType != OHDefines.SUMMON_TYPE.Material)
        {
            // This check ignores the stored cost: even a free summon needs a balance above 0, or
            // the player is sent to Shop.
            if (GameManager.diamond <= 0)
            {
                LoadingLevel.Execution("Shop");
                return;
            }
            StartCoroutine(doSummon());
        }
        else
        {
            // Movie by class: class 5 and class 4 each have their own movie, and every other class
            // uses the default.
            switch ((int)resultData["class"])
            {
                case 5:
                    GameManager.movie = "an009102.mp4";
                    break;
                case 4:
                    GameManager.movie = "an009101.mp4";
                    break;
                default:
                    GameManager.movie = "an009100.mp4";
                    break;
            }
            ShowMovie(MaterialRizarudoPage);
        }
    }

    /// <summary>
    /// Performs one server summon. It first checks the master data version and, if a restart is
    /// needed, goes to the CheckOBB scene. Otherwise it posts summon_id and count to do_summon. On
    /// failure it shows the server message and returns to GatyaPage. On success it updates the
    /// diamond balance, sets resultData for the summonType and count, picks a movie, updates local
    /// data, and shows the movie with the matching result page as its end callback.
    /// </summary>
    private IEnumerator doSummon()
    {
        GameObject connection = GameManager.ShowConnecting();
        yield return StartCoroutine(GameManager.CheckMasterVer(this));
        // The restart is only forced when gamestatus is at least 6. The dialog wording changes for
        // Accessory summons.
        if (GameManager.needreboot && GameManager.gamestatus >= 6)
        {
            var kind = (summonType == OHDefines.SUMMON_TYPE.Accessory) ? "ガチャ" : "召喚";
            GameManager.ShowConnecting(false);
            yield return StartCoroutine(GameManager.ErrorDialogCo(this, null,
                "ゲーム情報が更新されました。\n" + kind + "を中止します。\n" +
                "アプリを再起動して下さい。", "起動画面へ"));
            GameManager.downloaded = false;
            UnityEngine.SceneManagement.SceneManager.LoadScene("CheckOBB");
            yield break;
        }

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        req["summon_id"] = summonId;
        req["count"] = summonCount;
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("do_summon", req, r => { res = r; }));
        Debug.Log(res["success"]);
        // A failed reply must carry error_data with userMessage. The connecting indicator is
        // hidden only after the dialog closes.
        if (!(bool)res["success"])
        {
            var errorData = (Hashtable)res["error_data"];
            var dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show(errorData["userMessage"].ToString(), "はい", null, null, num =>
                {
                    GatyaPage();
                    GameManager.ShowConnecting(false);
                }));

            yield break;
        }
        Debug.Log("通信成功");

        // Whenever the reply includes a diamond value, it replaces the local balance.
        if (res["diamond"] != null)
        {
            GameManager.diamond = (int)res["diamond"];
        }

        if (summonType == OHDefines.SUMMON_TYPE.Diamond)
        {
            if (summonCount == 1)
            {
                // A single pull takes the first value of savior_data and copies its new_flag onto
                // the structure, so ShowSummonSavior can read resultData["new_flag"].
                foreach (var dt in ((Hashtable)res["savior_data"]).Values)
                {
                    resultData = (Hashtable)((Hashtable)dt)["savior_structure"];
                    if (resultData != null)
                    {
                        resultData["new_flag"] = (bool)((Hashtable)dt)["new_flag"];
                    }
                    break;
                }
                // The single-pull movie follows the class of the pulled savior: 5, 4, or any other
                // class.
                switch ((int)resultData["class"])
                {
                    case 5:
                        GameManager.movie = "an009105.mp4";
                        break;
                    case 4:
                        GameManager.movie = "an009104.mp4";
                        break;
                    default:
                        GameManager.movie = "an009103.mp4";
                        break;
                }
                yield return StartCoroutine(UpdateDatas(connection));
                GameManager.playBgm (string.Empty);
                ShowMovie(SaviorRizarudoPage1);
            }
            else
            {
                // A multi pull keeps the whole savior_data map, keyed "1" to "n".
                // SaviorRizarudoPage2 and the detail pages index it by position.
                resultData = res["savior_data"] as Hashtable;
                {
                    // The movie reflects the highest class in the batch: results of class 3, 5 and
                    // 4 give clmx 5 and the class 5 movie.
                    int clmx = 0;
                    foreach (var dt in resultData.Values)
                    {
                        var cl = (int)(((Hashtable)((Hashtable)dt)["savior_structure"])["class"]);
                        if (clmx < cl) clmx = cl;
                    }

                    switch (clmx)
                    {
                        case 5:
                            GameManager.movie = "an009108.mp4";
                            break;
                        case 4:
                            GameManager.movie = "an009107.mp4";
                            break;
                        default:
                            GameManager.movie = "an009106.mp4";
                            break;
                    }
                }
                yield return StartCoroutine(UpdateDatas(connection));
                GameManager.playBgm (string.Empty);
                ShowMovie(SaviorRizarudoPage2);
            }
        }
        else if (summonType == OHDefines.SUMMON_TYPE.Material)
        {
            // A Material summon takes the first savior structure without its new_flag. It uses the
            // same movie table as ScoutEffectPage and the single result page.
            foreach (var dt in ((Hashtable)res["savior_data"]).Values)
            {
                resultData = (Hashtable)((Hashtable)dt)["savior_structure"];
                break;
            }
            switch ((int)resultData["class"])
            {
                case 5:
                    GameManager.movie = "an009102.mp4";
                    break;
                case 4:
                    GameManager.movie = "an009101.mp4";
                    break;
                default:
                    GameManager.movie = "an009100.mp4";
                    break;
            }
            yield return StartCoroutine(UpdateDatas(connection));
            ShowMovie(SaviorRizarudoPage1);
        }
        else if (summonType == OHDefines.SUMMON_TYPE.Accessory)
        {
            if (summonCount == 1)
            {
                // A single accessory pull takes the first accessory_structure; a multi pull keeps
                // the keyed map, as in the savior case.
                foreach (var dt in ((Hashtable)res["accessory_data"]).Values)
                {
                    resultData = (Hashtable)((Hashtable)dt)["accessory_structure"];
                    break;
                }
                GameManager.movie = "an009109.mp4";
                yield return StartCoroutine(UpdateDatas(connection));
                ShowMovie(ItemRizarudoPage);
            }
            else
            {
                resultData = res["accessory_data"] as Hashtable;
                yield return StartCoroutine(UpdateDatas(connection));
                GameManager.movie = "an009112.mp4";
                ShowMovie(ItemRizarudoPage2);
            }
        }
    }

    /// <summary>
    /// Brings local data in line with the summon. Accessory summons reload the get_accessory API.
    /// Savior summons insert the new savior structures locally one at a time, stopping once the
    /// owned count reaches GameManager.savior_max_num.
    /// </summary>
    private IEnumerator UpdateDatas(GameObject connection)
    {
        bool remst = false;
        List<string> apis = new List<string>();
        if (summonType == OHDefines.SUMMON_TYPE.Accessory)
        {
            var statusData = new Hashtable();
            statusData["status"] = 0;
            apis.Add("get_accessory");
            yield return StartCoroutine(GameManager.ReloadApi(apis));
            GameManager.ShowConnecting(false);
        }
        else
        {
            var statusData = new Hashtable();
            statusData["status"] = 0;
            GameManager.ShowConnecting(false);
            // A single structure is recognised by its top-level savior_id key; a keyed multi
            // result has no such key.
            if (resultData.ContainsKey("savior_id"))
            {
                // 保有数の確認
                var savcnt = SaviorFunction.GetSaviorCount();
                // At capacity the single savior is not stored locally.
                if (savcnt >= GameManager.savior_max_num)
                {
                    yield break;
                }
                yield return StartCoroutine(GameManager.InsertSingleSaviorStruct(this, (Hashtable)resultData));
            }
            else if (resultData != null)
            {
                // The count is raised before each insert. With a limit of 100 and 95 owned, an 11
                // pull stores 5 and then stops. Rows are taken in Hashtable enumeration order, not
                // in key order.
                var savcnt = SaviorFunction.GetSaviorCount();
                foreach (Hashtable row in resultData.Values)
                {
                    // 保有数の確認
                    if (savcnt >= GameManager.savior_max_num)
                    {
                        break;
                    }
                    ++savcnt;
                    yield return StartCoroutine(GameManager.InsertSingleSaviorStruct(this, (Hashtable)row["savior_structure"]));
                }
            }
        }
    }

    /// <summary>
    /// Spawns the movie player prefab in portrait mode and gives act to its MovieViewer as the end
    /// callback. If the prefab has no MovieViewer, act runs at once, so the flow still reaches the
    /// result page. Callers set GameManager.movie before calling.
    /// </summary>
    private void ShowMovie(System.Action act)
    {
        GameManager.moviePortrait = true;
        var go = (GameObject)Instantiate(moviePlayerPrefabs);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 0, go.transform.localPosition.z);
        MovieViewer mv = go.transform.GetComponentInChildren<MovieViewer>();
        if (mv != null)
        {
            mv.onEnd = act;
        }
        else
        {
            act();
        }
    }

    /// <summary>
    /// Starts doSummon with the current summonId and summonCount, without the balance checks in
    /// GatyaEffectPage.
    /// </summary>
    public void SaviorRizarudoPage()
    {
        playSe();
        StartCoroutine(doSummon());
    }

    /// <summary>
    /// Single savior result page. It loads the result prefab into CurPanel and fills it through the
    /// animated path of ShowSummonSavior. In tutorial mode it enables back again.
    /// </summary>
    public void SaviorRizarudoPage1()
    {
        BG_Panel.SetActive(false);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(false);
        MainFooter_Panel.SetActive(false);
        MenuFooter_Panel.SetActive(false);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(SaviorRizarudoPanel);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowSummonSavior(true);
        if (TutoBackBtn != null)
        {
            GameManager.isBack = true;
        }
    }

    /// <summary>
    /// Fills the single accessory result. It reads accessory_id from resultData and requires a
    /// matching accessory_mst row; it then puts the icon into ItemImg and hides NewImg.
    /// </summary>
    private void ShowSummonAccessory()
    {
        currentDataId = (int)resultData["accessory_id"];
        var lh = GameManager.GetSql("accessory_mst", "accessory_id = " + currentDataId);
        if (lh == null || (lh != null && lh.Count == 0))
        {
            Debug.Log("<color='red'>" + currentDataId + " lh is Null!</color>");
            return;
        }
        var dt = lh[0];
        foreach (string key in dt.Keys)
        {
            Debug.Log("[" + key + "]=" + dt[key]);
        }
        // The icon index is the id minus 1, padded to three digits: id 12 gives 011 at the end of
        // the file name.
        Sprite spt = GameManager.GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", currentDataId - 1));
        Image img = CurPanel.FindDeep("ItemImg").GetComponent<Image>();
        if (img == null || spt == null) return;
        img.sprite = spt;
        var newObj = CurPanel.FindDeep("NewImg");
        if (newObj != null)
        {
            newObj.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the savior result in CurPanel from resultData, looked up by unit_id in savior_mst.
    /// With anm true it configures the CutController animation (new flag and star count) and the
    /// charaImg portrait. With anm false it sets Chara2DImg, the RareImg class image and NewImg
    /// visibility directly.
    /// </summary>
    private void ShowSummonSavior(bool anm)
    {
        Debug.Log("=============================== [[[ShowSummonSavior]]] ===============================");
        currentDataId = (int)resultData["unit_id"];
        var lh = GameManager.GetSql("savior_mst", "unit_id = " + currentDataId);
        if (lh == null || (lh != null && lh.Count == 0))
        {
            Debug.Log("<color='red'>" + currentDataId + " lh is Null!</color>");
            return;
        }
        var dt = lh[0];

        // The animated path expects a CutController on the prefab; the sound effects play only
        // when one is found.
        var cut = CurPanel.GetComponent<CutController>();
        if (cut != null)
        {
            cut.isSingleGatya = true;
            cut.isAnimation = isGatyaAnimation;

            GameManager.playSe();
            GameManager.playSe("se044");
        }

        if (anm == true)
        {
            if (resultData["new_flag"] != null)
            {
                cut.isNew = (bool)resultData["new_flag"];
            }
        }
        else
        {
            if (resultData["new_flag"] != null)
            {
                Debug.Log("new_flag=" + dt["new_flag"] + ", (" + resultData["new_flag"].GetType() + ")");
                if (CurPanel != null)
                {
                    SaviorRizarudoNew_Img = CurPanel.FindDeep("NewImg");
                }
                SaviorRizarudoNew_Img.SetActive((bool)resultData["new_flag"]);
            }
        }
        // Sprite indices are zero-based: savior_id 7 with class 4 formats OHDefines.IMG_UNIT with
        // 6 and 3.
        var unitID = (int)resultData["savior_id"];
        var unitClass = (int)resultData["class"];

        Image img = null;
        if (CurPanel != null)
        {
            img = CurPanel.FindDeep(anm == false ? "Chara2DImg" : "charaImg").GetComponent<Image>();
        }
        if (img != null)
        {
            img.sprite = GetSprite(string.Format(OHDefines.IMG_UNIT, unitID - 1, unitClass - 1));
        }
        if (anm == true)
        {
            if (CurPanel != null)
            {
                cut.countStar = unitClass;
            }
        }
        else
        {
            if (CurPanel != null)
            {
                img = CurPanel.FindDeep("RareImg").GetComponent<Image>();
            }
            if (img != null)
            {
                img.sprite = GetSprite(string.Format(OHDefines.IMG_CLASS, unitClass - 1));
            }
        }
    }

    /// <summary>
    /// Completion listener that plays voiceFiles in order. It drops the clip that just finished,
    /// then plays the next one and registers itself again. After the last clip it destroys the
    /// player object. A null or empty queue does nothing.
    /// </summary>
    private void onCompletion(MediaPlayer mp)
    {
        if (voiceFiles == null || (voiceFiles != null && voiceFiles.Count == 0))
        {
            return;
        }
        voiceFiles.RemoveAt(0);
        if (voiceFiles.Count > 0)
        {
            GameManager.setMpCompletionListener(onCompletion);
            GameManager.playVoice("voice/" + voiceFiles[0], false);
        }
        else
        {
            Destroy(mp.gameObject);
            Destroy(mp);
        }
    }

    /// <summary>
    /// Multi savior result page. For each of summonCount results it creates a SaviorListBtnEffect
    /// button under BasePanel named "SaviorImg n". It sets the button's icon, battle type frame and
    /// class images, passes star count and new flag to its BtnController, and registers it with the
    /// CutController. New results of class 4 or higher also get their portrait in charaImg n.
    /// </summary>
    public void SaviorRizarudoPage2()
    {
        Debug.Log("=============================== [[[SaviorRizarudoPage2]]] ===============================");
        BG_Panel.SetActive(false);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(false);
        MainFooter_Panel.SetActive(false);
        MenuFooter_Panel.SetActive(false);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(SaviorRizarudoPanel);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        // Drops voices still queued from an earlier result.
        if (voiceFiles == null)
        {
            voiceFiles = new List<string>();
        }
        else
        {
            voiceFiles.RemoveRange(0, voiceFiles.Count);
        }

        GameObject BasePanel = CurPanel.FindDeep("BasePanel");
        GameObject Panel = (GameObject)Resources.Load("Prefabs/SaviorListBtnEffect");
        if (Panel == null)
        {
            Debug.Log("Prefabs/SaviorDetailPanel is Null");
            return;
        }
        var cut = CurPanel.GetComponent<CutController>();
        // Both arrays hold SUMMON_COUNT_MAX entries and are indexed by result position, so
        // summonCount must not exceed it.
        cut.btnList = new GameObject[SUMMON_COUNT_MAX];
        cut.isSingleGatya = false;
        cut.isAnimation = isGatyaAnimation;

        var btnCutList = new BtnController[SUMMON_COUNT_MAX];

        Image img = null;

        GameManager.playSe();
        GameManager.playSe("se044");

        for (int i = 0; i < summonCount; i++)
        {
            // Names are 1-based so they match the resultData keys. An existing object with the
            // same name is destroyed before the new one is created.
            var objName = "SaviorImg " + (i + 1);
            GameObject obj = BasePanel.FindDeep(objName);
            if (obj != null)
            {
                Destroy(obj);
            }
            obj = (GameObject)Instantiate(Panel, new Vector2(0, 0), Quaternion.identity);
            if (obj == null)
            {
                Debug.Log("SaviorDetailPanel is Null");
                return;
            }
            GetComponent<ClickDecision>().SetAddListener(obj);
            obj.transform.SetParent(BasePanel.transform, false);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            obj.name = objName;
            obj.SetActive(true);
            cut.btnList[i] = obj;
            btnCutList[i] = obj.GetComponent<BtnController>();

            // The key is the 1-based position as text, so i = 0 reads entry "1".
            var hash1 = (Hashtable)resultData[(i + 1).ToString()];
            var hash2 = (Hashtable)(((Hashtable)resultData[(i + 1).ToString()])["savior_structure"]);

            img = obj.GetComponent<Image>();
            if (img != null)
            {
                img.sprite = GameManager.GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, (int)hash2["savior_id"] - 1, hash2["class"]));
            }

            var alob = obj.transform.Find("SaviorListBtnFrame");
            img = alob.GetComponent<Image>();
            if (img != null)
            {
                img.sprite = GameManager.GetSprite(string.Format(OHDefines.ICON_UNIT_BTYPE, ((int)hash2["battle_type"]) - 1));
                alob.gameObject.SetActive(true);
            }

            alob = obj.transform.Find("SaviorListBtnClass");
            img = alob.GetComponent<Image>();
            if (img != null)
            {
                img.sprite = GameManager.GetSprite(string.Format(OHDefines.ICON_UNIT_CLASS, ((int)hash2["class"]) - 1, (int)hash2["awake"]));
                alob.gameObject.SetActive(true);
                btnCutList[i].countStar = (int)hash2["class"];
            }

            if (hash1["new_flag"] != null)
            {
                if ((bool)hash1["new_flag"])
                {
                    btnCutList[i].isNew = true;
                }
            }

            // init is called only after countStar and isNew have been assigned for this result.
            btnCutList[i].init();

            if (btnCutList[i].isNew && btnCutList[i].countStar >= 4)
            {
                img = CurPanel.FindDeep("charaImg" + (i + 1)).GetComponent<Image>();
                if (img != null)
                {
                    img.sprite = GetSprite(string.Format(OHDefines.IMG_UNIT, (int)hash2["savior_id"] - 1, (int)hash2["class"] - 1));
                }
            }

            // The handler gets the index back from the object name: "SaviorImg 3" gives the
            // substring " 3", which Int32.Parse accepts despite the leading space, so
            // SaviorDetailsPage receives 3.
            obj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    var aname = obj.name.Substring(obj.name.IndexOf(" "));
                    Debug.Log("Hit " + aname);
                    SaviorDetailsPage(Int32.Parse(aname));
                });
        }
    }

    /// <summary>
    /// Takes the result at a 1-based index of the keyed multi map and shows its master detail:
    /// unit_id through ShowSaviorDetail for Diamond, accessory_id through ShowAccessoryDetail for
    /// Accessory. Other summon types do nothing.
    /// </summary>
    public void SaviorRizarudoStatusPage(int index)
    {
        Debug.Log("SaviorRizarudoStatusPage: " + index);
        playSe();

        if (summonType == OHDefines.SUMMON_TYPE.Diamond)
        {
            var dt = (Hashtable)(((Hashtable)resultData[index.ToString()])["savior_structure"]);
            if (dt != null)
            {
                currentDataId = (int)dt["unit_id"];
                ShowSaviorDetail();
            }
        }
        else if (summonType == OHDefines.SUMMON_TYPE.Accessory)
        {
            var dt = (Hashtable)(((Hashtable)resultData[index.ToString()])["accessory_structure"]);
            if (dt != null)
            {
                currentDataId = (int)dt["accessory_id"];
                ShowAccessoryDetail();
            }
        }
    }

    /// <summary>
    /// Material result page. It uses the static path of ShowSummonSavior, so it shows images
    /// without the CutController animation.
    /// </summary>
    public void MaterialRizarudoPage()
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(false);
        MainFooter_Panel.SetActive(false);
        MenuFooter_Panel.SetActive(false);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(MaterialRizarudoPanel);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowSummonSavior(false);
        if (TutoBackBtn != null)
        {
            GameManager.isBack = true;
        }
    }

    /// <summary>
    /// Single accessory result page. Unlike the savior result pages it leaves the Buy panel
    /// visible.
    /// </summary>
    public void ItemRizarudoPage()
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(false);
        MainFooter_Panel.SetActive(false);
        MenuFooter_Panel.SetActive(false);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(true);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(ItemRizarudoPanel);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowSummonAccessory();
    }

    /// <summary>
    /// Multi accessory result page. It fills the ItemIcon1 to ItemIconN objects already in the
    /// prefab instead of creating them, and hides each NewImg. The loop returns at the first
    /// missing structure or sprite, so later icons keep their prefab images.
    /// </summary>
    public void ItemRizarudoPage2()
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(false);
        MainFooter_Panel.SetActive(false);
        MenuFooter_Panel.SetActive(false);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(true);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(ItemRizarudoPanel1);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        GameObject BasePanel = CurPanel.FindDeep("BasePanel");
        for (int i = 0; i < summonCount; i++)
        {
            string btnObjName = "ItemIcon" + (i + 1);
            GameObject btnObj = BasePanel.FindDeep(btnObjName);
            GameObject newObj = btnObj.FindDeep("NewImg");
            if (newObj != null)
            {
                newObj.SetActive(false);
            }

            var dt = (Hashtable)(((Hashtable)resultData[(i + 1).ToString()])["accessory_structure"]);
            if (dt == null)
            {
                return;
            }

            Sprite spt = GameManager.GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", (int)dt["accessory_id"] - 1));

            Image img = btnObj.GetComponent<Image>();
            if (img == null || spt == null) return;
            img.sprite = spt;
        }
    }

    /// <summary>
    /// Savior summon list. In tutorial mode it captures the EventSystem objects through
    /// StopInput(true) and then shows GatyaPage, which reactivates them. Otherwise back goes to
    /// GatyaPage unless the page was entered from BannerSummon. It loads summon_type 2 rows by
    /// priority, removes those outside their date window, and passes the rest to
    /// GatyaListScrollSavior. An empty list shows an error and then returns to GatyaPage.
    /// </summary>
    public void GatyaSaviorPage()
    {
        isGatyaAnimation = false;
        GameManager.playBgm("Bgm/bgm01");
        if (TutoBackBtn != null)
        {
            StopInput(true);
            BG_Panel.SetActive(true);
            GatyaPage();
            return;
        }

        if (resultBackContents == "BannerSummon")
        {
            GameManager.SetBack(null, null, 0);
        }
        else
        {
            GameManager.SetBack(GatyaPage, null, 0);
        }

        GameManager.SelectHelp = 0;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(true);
        SaviorDetail_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(null);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        gatyaSelectPlate = GameObject.Find("GatyaSaviorPlate");
        if(gatyaSelectPlate != null)
        {
            gatyaSelectPlate.SetActive(false);
        }
        summonData = null;
        summonData = GameManager.GetSql("summon_mst", "summon_type = " + 2.ToString(), "order by priority desc");
        long now = ChangeDataBase.Now();
        // Iterates backwards so RemoveAt does not shift rows still to be visited. A row is kept
        // when start_date <= now <= end_date.
        for(var lp = summonData.Count -1; lp >= 0; --lp)
        {
            var ht = summonData[lp];
            long sdt = Convert.ToInt64(ht["start_date"]);
            long edt = Convert.ToInt64(ht["end_date"]);
            if (sdt > now || now > edt)
            {
                summonData.RemoveAt(lp);
            }
        }

        if (summonData == null || (summonData != null && summonData.Count == 0))
        {
            StartCoroutine(ErrorDialog("現在、利用可能な召喚はありません。", GatyaPage));
            return;
        }
        GameObject Content = GameObject.Find("GatyaSaviorContent");
        var lst = Content.GetComponent<GatyaListScrollSavior>();
        lst.Init(summonData);
    }

    /// <summary>
    /// Stores summon_id and opens the detail dialog with SUMMON_URL followed by that id.
    /// </summary>
    public void SaviorDetailPage(int summon_id)
    {
        summonId = summon_id;
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(true);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowWebView(SUMMON_URL + summonId);
    }

    /// <summary>
    /// Closes the dialogs and destroys the object named WebViewObject if one exists.
    /// </summary>
    public void SaviorDetailEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        var webViewObj = GameObject.Find("WebViewObject");
        if (webViewObj != null)
        {
            Destroy(webViewObj);
        }
    }

    /// <summary>
    /// Opens the detail dialog with FREE_URL, without any id.
    /// </summary>
    public void FreeDetailPage()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(true);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowWebView(FREE_URL);
    }

    /// <summary>
    /// Uses summonId as last set, for example by GatyaSummonsPage or TollPanelPage.
    /// </summary>
    public void AccessoriesDetailPage()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(true);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        ShowWebView(ACCESSORIES_URL + summonId);
    }

    /// <summary>
    /// Accessory summon list. It sets the Accessory type and summonId, then lists summon_type 3
    /// rows filtered by date as GatyaSaviorPage does, and passes them to GatyaListScrollAccessory.
    /// Back goes to GatyaPage unless the page was entered from BannerGatya.
    /// </summary>
    public void GatyaSummonsPage(int inSummonId)
    {
        summonType = OHDefines.SUMMON_TYPE.Accessory;
        summonId = inSummonId;
        if (resultBackContents == "BannerGatya")
        {
            GameManager.SetBack(null, null, 0);
        }
        else
        {
            GameManager.SetBack(GatyaPage, null, 0);
        }

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(true);
        SetCurPanel(null);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        gatyaItemSelectPlate = GameObject.Find("GatyaItemPlate");
        if(gatyaItemSelectPlate != null)
        {
            gatyaItemSelectPlate.SetActive(false);
        }
        summonData = null;
        summonData = GameManager.GetSql("summon_mst", "summon_type = " + 3.ToString(), "order by priority desc");
        long now = ChangeDataBase.Now();
        for(var lp = summonData.Count -1; lp >= 0; --lp)
        {
            var ht = summonData[lp];
            long sdt = Convert.ToInt64(ht["start_date"]);
            long edt = Convert.ToInt64(ht["end_date"]);
            if (sdt > now || now > edt)
            {
                summonData.RemoveAt(lp);
            }
        }

        if (summonData == null || (summonData != null && summonData.Count == 0))
        {
            StartCoroutine(ErrorDialog("現在、利用可能なガチャはありません。", GatyaPage));
            return;
        }
        GameObject Content = GameObject.Find("GatyaAccessoryContent");
        var lst = Content.GetComponent<GatyaListScrollAccessory>();
        lst.Init(summonData);
    }

    /// <summary>
    /// Opens the full savior detail prefab for one result. It acts only after an animated result or
    /// for a Material summon. Index 0 means the single result in resultData, with back set to the
    /// single result page for the current type. A positive index takes that keyed entry, sets back
    /// to SaviorRizarudoPage2 and clears queued voices.
    /// </summary>
    public void SaviorDetailsPage(int index = 0)
    {
        if (isGatyaAnimation == true || summonType == OHDefines.SUMMON_TYPE.Material)
        {
            GameManager.playVoice();
            Hashtable dt = null;
            if (index == 0)
            {
                if (summonType == OHDefines.SUMMON_TYPE.Diamond)
                {
                    GameManager.SetBack(SaviorRizarudoPage1, null, 0);
                }
                else
                {
                    GameManager.SetBack(MaterialRizarudoPage, null, 0);
                }
                dt = resultData;
            }
            else
            {
                GameManager.SetBack(SaviorRizarudoPage2, null, 0);
                dt = (Hashtable)(((Hashtable)resultData[index.ToString()])["savior_structure"]);
                if (voiceFiles != null && voiceFiles.Count > 0)
                {
                    voiceFiles.RemoveRange(0, voiceFiles.Count);
                }
            }

            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);
            Gatya_Panel.SetActive(true);
            Buy_Panel.SetActive(false);
            GatyaSavior_Panel.SetActive(false);
            GatyaSummons_Panel.SetActive(false);
            SetCurPanel(SaviorDetailPanel);
            Free_Panel.SetActive(false);
            GatyaEffect_Panel.SetActive(false);
            SortDialog_Panel.SetActive(false);
            Dialog_Panel.SetActive(false);
            LawDialog_Panel.SetActive(false);
            ConfirmationDialog_Panel.SetActive(false);
            SaviorDetail_Panel.SetActive(false);
            BuyFree_Panel.SetActive(false);
            Toll_Panel.SetActive(false);
            ErorrDialog_Panel.SetActive(false);
            // The component is added if the prefab lacks it. notDestroy is set before Init is
            // called.
            var saviorDetail = CurPanel.GetComponent<SaviorDetailPanel>();
            if (saviorDetail == null)
            {
                saviorDetail = CurPanel.AddComponent<SaviorDetailPanel>();
                if (saviorDetail == null)
                {
                    return;
                }
            }

            saviorDetail.notDestroy = true;
            saviorDetail.Init(dt);
        }
    }

    /// <summary>
    /// Accessory detail for a result index, where 0 means the single result. Back goes to the
    /// matching result page. It hides BuyBtn and fills the icon, name and description from
    /// accessory_mst. It then labels the panel and shows the owned count, which is the number of
    /// local get_accessory rows with this id.
    /// </summary>
    public void ItemDetailPage(int index)
    {
        if (index == 0)
        {
            GameManager.SetBack(ItemRizarudoPage, null, 0);
        }
        else
        {
            GameManager.SetBack(ItemRizarudoPage2, null, 0);
        }

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(ItemDetailPanel);
        Free_Panel.SetActive(false);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
        {
            GameObject go = CurPanel.FindDeep("BuyBtn");
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        Hashtable dt = null;
        if (index == 0)
        {
            dt = resultData;
        }
        else
        {
            dt = (Hashtable)(((Hashtable)resultData[index.ToString()])["accessory_structure"]);
        }
        if (dt == null)
        {
            return;
        }
        currentDataId = (int)dt["accessory_id"];
        Sprite spt = GameManager.GetSprite(string.Format(OHDefines.ICON_ACCESSORY, currentDataId - 1));
        GameObject go1 = GameObject.Find("ItemIconImg");
        Image img = go1.GetComponent<Image>();
        if (img == null || spt == null) return;
        img.sprite = spt;
        var lh = GameManager.GetSql("accessory_mst", "accessory_id = " + currentDataId);
        if (lh == null || (lh != null && lh.Count == 0))
        {
            Debug.Log("<color='red'>" + currentDataId + " lh is Null!</color>");
            return;
        }
        var ya = lh[0];
        GameObject.Find("ItemName").GetComponent<Text>().text = (string)ya["accessory_name"];
        GameObject.Find("DescriptionText").GetComponent<Text>().text = (string)ya["description"];

        GameObject Item_Txt = CurPanel.FindDeep("LabelTxt");
        Text txt = Item_Txt.GetComponent<Text>();
        txt.text = "アクセサリー詳細";

        // A null query result is treated as 0 owned.
        var getAccessoryList = GameManager.GetSql("get_accessory",
            "accessory_id = " + currentDataId);
        if (getAccessoryList == null)
        {
            getAccessoryList = new List<Hashtable>();
        }
        GameObject Bag_Txt = CurPanel.FindDeep("PossessionTxt");
        Text btxt = Bag_Txt.GetComponent<Text>();
        btxt.text = getAccessoryList.Count.ToString();
    }

    /// <summary>
    /// Fills the five material rows of Free_Panel with the owned count and description for
    /// summon_material_id 1 to 5. The first row is named MaterialPanel and the others MaterialPanel
    /// 1 to MaterialPanel 4, so id 3 (i = 2) goes into MaterialPanel 2. A material with no local
    /// row shows 99 during the tutorial and 0 otherwise, with empty text.
    /// </summary>
    public void FreeMaterialVal()
    {
        string stName = "MainImg/RecipeScrollView/Viewport/Content/MaterialPanel", findName1 = "PossessionNumber/NumberTxt", findName2 = "ItemDetailTxt";

        GameObject getObject;
        Text Num;
        Int32 displayNum;
        Text DetailTxt;

        for (int i = 0; i < 5; i++)
        {
            int num = 0;
            string strText = string.Empty;
            List<Hashtable> ht = GameManager.GetSql("get_summon_material", "summon_material_id = " + (i + 1));
            // GetSql must return a list here. An empty list or an empty first row counts as not
            // owned.
            if (ht.Count > 0 && ht[0].Count > 0)
            {
                Hashtable ya = (Hashtable)ht[0]["summon_material_mst"];
                num = (int)ht[0]["num"];
                strText = ya["description"].ToString();
            }
            else
            {
                if (GameManager.tutorialid < 9)
                {
                    num = 99;
                }
                else
                {
                    num = 0;
                }
            }
            if (i == 0)
            {
                getObject = Free_Panel.transform.FindChild(stName).gameObject;
            }
            else
            {
                string stName2 = stName + " " + i.ToString();
                getObject = Free_Panel.transform.FindChild(stName2).gameObject;
            }
            Num = getObject.transform.FindChild(findName1).GetComponent<Text>();
            displayNum = num;
            Num.text = displayNum.ToString();

            DetailTxt = getObject.transform.FindChild(findName2).GetComponent<Text>();
            DetailTxt.text = strText;
        }
    }

    /// <summary>
    /// Runs FreePanelPageExec as a coroutine, because in tutorial mode it waits for the server
    /// first.
    /// </summary>
    public void FreePanelPage()
    {
        StartCoroutine(FreePanelPageExec());
    }

    /// <summary>
    /// Free scout page. In tutorial mode it first fetches the tutorial id. At id 7 it only sets the
    /// state to GatyaSaviorTop and leaves the page unchanged; a failed request also returns early.
    /// Otherwise it shows Free_Panel filled by FreeMaterialVal, disables the help and tab buttons
    /// below id 9, and initialises ScoutMainPanel.
    /// </summary>
    private IEnumerator FreePanelPageExec()
    {
        if (TutoBackBtn != null)
        {
            var con = GameManager.GetConnecting();

            Hashtable res = null;
            yield return StartCoroutine(con.Ajax("get_tutorial", null, r => { res = r; }));
            GameManager.ShowConnecting(false);
            if (!(bool)res["success"])
                yield break;

            GameManager.tutorialid = (int)res["tutorial_id"];
            if (GameManager.tutorialid == 7)
            {
                GameManager.tutorialState = (int)GameManager.TutorialState.GatyaSaviorTop;
                yield break;
            }
        }

        GameManager.SetBack(GatyaPage, null, 0);
        GameManager.SelectHelp = 1;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Gatya_Panel.SetActive(true);
        Buy_Panel.SetActive(false);
        GatyaSavior_Panel.SetActive(false);
        GatyaSummons_Panel.SetActive(false);
        SetCurPanel(null);
        FreeMaterialVal();
        Free_Panel.SetActive(true);
        GatyaEffect_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        var btns = new string[]
                    {
                    "HelpBtn",
                    "TabImg",
                };
        if (GameManager.tutorialid < 9)
        {
            foreach (var btn in btns)
            {
                GameObject.Find(btn).GetComponent<UnityEngine.UI.Button>().interactable = false;
                GameManager.isBack = false;
            }
        }

        // Init runs only while the summonMaterial list is empty, so a later visit keeps the
        // existing state.
        var smp = GetComponent<ScoutMainPanel>();
        if(smp != null && smp.summonMaterial.Count == 0)
        {
            smp.Init();
        }
    }

    /// <summary>
    /// Opens the BuyFree dialog and has ScoutMainPanel fill it. That component must be on this
    /// object.
    /// </summary>
    public void FreePanelPage2()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(true);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);

        GetComponent<ScoutMainPanel>().DialogPage();
    }

    public void FreePanelEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Accessory list for summon id 6, with help topic 2.
    /// </summary>
    public void GatyaAccessoryPage()
    {
        GatyaSummonsPage(6);
        GameManager.SelectHelp = 2;
    }

    /// <summary>
    /// Purchase confirmation for a listed summon. It finds the summonData row with this summon_id,
    /// so the list page must have loaded it. It fills the title, the description with a count
    /// label, the cost, the balance and how many pulls the balance covers. summonCount is updated
    /// only when the player can afford the cost; otherwise the yes button becomes a purchase
    /// prompt.
    /// </summary>
    public void TollPanelPage(int summon_id, int inSummonCount)
    {
        // ガチャ情報からsummon_idを検索
        Hashtable summonDetails = null;
        summonId = summon_id;
        foreach (Hashtable rgch in summonData)
        {
            if ((int)rgch["summon_id"] == summon_id)
            {
                summonDetails = rgch;
                break;
            }
        }
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(true);
        BuyToll_Panel.SetActive(true);
        ErorrDialog_Panel.SetActive(false);
        Text TollTitleTxt = Toll_Panel.FindDeep("TollTitleTxt 1").GetComponent<Text>();
        Text TollTxt = Toll_Panel.FindDeep("TollTxt 1").GetComponent<Text>();
        TollTitleTxt.text = (string)summonDetails["summon_name"];
        // The count label stays "1" for a single pull, and 11 becomes "10+1". It replaces {0} in
        // the description format.
        string strNum = inSummonCount == 1 ? "1" : (inSummonCount - 1).ToString() + "+1";
        TollTxt.text = string.Format((string)summonDetails["description"], strNum) + "。";

        Text YesBtnTxt = GameObject.Find("YesBtn").FindDeep("Text").GetComponent<Text>();
        diamond = (int)summonDetails["diamond"];
        if (inSummonCount == SUMMON_COUNT_MAX)
        {
            // The SUMMON_COUNT_MAX pull costs ten single prices, so a price of 300 becomes 3000
            // for 11 results.
            diamond *= 10;
        }
        GameObject.Find("TollTxt 6").GetComponent<Text>().text = diamond.ToString();
        GameObject.Find("TollTxt 9").GetComponent<Text>().text = GameManager.diamond.ToString();
        // Pulls covered by integer division: 3500 / 3000 gives 1. A free summon shows 999 instead
        // of dividing by zero.
        GameObject.Find("TollTxt 12").GetComponent<Text>().text = diamond != 0 ? (GameManager.diamond / diamond).ToString() : "999";
        GameObject newObj = GameObject.Find("BuyTollPanel").transform.Find("TollTxt 16").gameObject;
        // diamond stays set in both branches, and GatyaEffectPage compares the balance against it
        // before summoning.
        if (GameManager.diamond >= diamond)
        {
            newObj.SetActive(false);
            summonCount = inSummonCount;
            YesBtnTxt.text = "はい";
        }
        else
        {
            newObj.SetActive(true);
            newObj.GetComponent<Text>().text = "ダイヤが不足しています";
            YesBtnTxt.text = "購入";
        }
    }

    public void TollPanelEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    public void SortDialogPage()
    {
        SortDialog_Panel.SetActive(true);
    }

    public void SortDialogEndPage()
    {
        SortDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Opens the dialog layer with only the error panel shown; ErorrDialogEndPage closes all of
    /// them again.
    /// </summary>
    public void ErorrDialogPage()
    {
        Dialog_Panel.SetActive(true);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(true);
    }

    public void ErorrDialogEndPage()
    {
        Dialog_Panel.SetActive(false);
        LawDialog_Panel.SetActive(false);
        ConfirmationDialog_Panel.SetActive(false);
        SaviorDetail_Panel.SetActive(false);
        BuyFree_Panel.SetActive(false);
        Toll_Panel.SetActive(false);
        ErorrDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Shows detail for currentDataId according to summonType; a Material summon does nothing.
    /// </summary>
    public void ShowDetail()
    {
        playSe();
        if (summonType == OHDefines.SUMMON_TYPE.Diamond)
        {
            ShowSaviorDetail();
        }
        else if (summonType == OHDefines.SUMMON_TYPE.Accessory)
        {
            ShowAccessoryDetail();
        }
    }

    /// <summary>
    /// Shows level and HP for the result whose unit_id equals currentDataId. They go into a
    /// SaviorDetail child of CurPanel, which is created from Prefabs/SaviorDetailPanel2 on first
    /// use. The savior_mst row supplies max_level.
    /// </summary>
    public void ShowSaviorDetail()
    {
        var lh = GameManager.GetSql("savior_mst", "unit_id = " + currentDataId);
        if (lh == null || (lh != null && lh.Count == 0))
        {
            Debug.Log("<color='red'>" + currentDataId + " lh is Null!</color>");
            return;
        }
        var ya = lh[0];
        GameObject goDetail = CurPanel.FindDeep("SaviorDetail");
        if (goDetail == null)
        {
            GameObject detailPanel = (GameObject)Resources.Load("Prefabs/SaviorDetailPanel2");
            if (detailPanel == null)
            {
                Debug.Log("Prefabs/SaviorDetailPanel is Null");
                return;
            }
            goDetail = (GameObject)Instantiate(detailPanel, new Vector2(0, 0), Quaternion.identity);
            if (goDetail == null)
            {
                Debug.Log("SaviorDetailPanel is Null");
                return;
            }

            // The position is set to half of the panel's sizeDelta before parenting. SetParent
            // with false keeps it as the local position under CurPanel.
            var rc = CurPanel.GetComponent<RectTransform>();
            var sz = rc.sizeDelta;
            var w = sz.x / 2;
            var h = rc.sizeDelta.y / 2;
            goDetail.transform.localPosition = new Vector3(w, h, 0);
            if (summonCount == 1)
            {
                goDetail.transform.SetParent(CurPanel.transform, false);
            }
            else
            {
                goDetail.transform.SetParent(CurPanel.transform, false);
            }
            goDetail.transform.localScale = new Vector3(1f, 1f, 1f);
            goDetail.name = "SaviorDetail";
            goDetail.SetActive(true);
        }

        Hashtable dt2 = null;
        // A single pull uses resultData itself. A multi pull scans keys "1" to Count and stops at
        // the first structure with this unit_id, so the earliest matching result wins.
        if (summonCount == 1)
        {
            dt2 = resultData;
        }
        else
        {
            for (var k = 1; k <= resultData.Count; ++k)
            {
                dt2 = (Hashtable)(((Hashtable)resultData[k.ToString()])["savior_structure"]);
                if ((int)dt2["unit_id"] == currentDataId) break;
            }
        }

        if (dt2 == null)
        {
            return;
        }

        if (dt2["level"] != null)
        {
            goDetail.FindDeep("SaviorIconText 2").GetComponent<Text>().text = dt2["level"] + " / " + ya["max_level"];
        }
        var curHP = (int)dt2["hp"];
        goDetail.FindDeep("SaviorIconText 4").GetComponent<Text>().text = curHP.ToString();
    }

    /// <summary>
    /// Looks up the accessory_mst row for currentDataId and logs each column; it changes nothing in
    /// the UI.
    /// </summary>
    public void ShowAccessoryDetail()
    {
        var lh = GameManager.GetSql("accessory_mst", "accessory_id = " + currentDataId);
        if (lh == null || (lh != null && lh.Count == 0))
        {
            Debug.Log("<color='red'>" + currentDataId + " lh is Null!</color>");
            return;
        }
        var dt = lh[0];
        if (dt == null)
        {
            Debug.Log("<color='red'>" + currentDataId + " lh is Null!</color>");
            return;
        }

        foreach (string key in dt.Keys)
        {
            Debug.Log("ShowAccessoryDetail[" + key + "]=" + dt[key]);
        }
    }

    /// <summary>
    /// Shows the connecting indicator and starts the get_savior download through Connecting.DlApi;
    /// GetAccessory does the same for get_accessory.
    /// </summary>
    public void GetSavior()
    {
        var connection = GameManager.ShowConnecting();
        var con = connection.GetComponent<Connecting>();
        var updateMaster = false;
        StartCoroutine(con.DlApi("get_savior", null, r => updateMaster = r));
    }

    public void GetAccessory()
    {
        var connection = GameManager.ShowConnecting();
        var con = connection.GetComponent<Connecting>();
        var updateMaster = false;
        StartCoroutine(con.DlApi("get_accessory", null, r => updateMaster = r));
    }

    private void playSe()
    {
    }

    /// <summary>
    /// Shows msg with a single OK button, waits until the dialog closes, and then runs method, for
    /// example GatyaPage after an empty list.
    /// </summary>
    private IEnumerator ErrorDialog(string msg, System.Action method)
    {
        yield return StartCoroutine(GameManager.ErrorDialog(transform).Show(msg, "OK", null, null, null));
        method();
    }

    /// <summary>
    /// Goes back from a result to where it came from: Diamond returns to the savior list and
    /// Material to the free scout page. Accessory summons do nothing here.
    /// </summary>
    public void BackPages()
    {
        if (summonType == OHDefines.SUMMON_TYPE.Diamond)
        {
            GatyaSaviorPage();
        }
        else if (summonType == OHDefines.SUMMON_TYPE.Material)
        {
            FreePanelPage();
        }
    }


}
