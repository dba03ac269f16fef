/*
 * Builds a grid of icon buttons from rows of Hashtable data and exposes tap, long-press and press
 * handlers that take a row index. Init stores the callbacks and mode, loads the button prefab and
 * calls SetButton. SetButton clears old buttons with DeleteButton, fetches rows through
 * OnCreateList, and then CreateButton makes one button per row and pads with blank buttons up to
 * btnmin. Each button is named SaviorListBtn plus its 1-based index, and that name is how
 * DeleteButton and OnRet find it again. The mode value picks the data source, the sprites and how
 * the handlers react, and subclasses override those hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;




using Define = OHDefines;



public class ListPanelIcon : OHBehaviour
{
    /// <summary>
    /// Minimum number of buttons shown. CreateButton fills the slots past list.Count up to this
    /// count with placeholder buttons, and the delete loops run to whichever of the two is larger.
    /// </summary>
    public int btnmin;
    public GameObject targetPanel;
    public Transform layout;

    /// <summary>
    /// Called at the end of OnRet, after the buttons have been destroyed.
    /// </summary>
    protected System.Action onret;
    /// <summary>
    /// When set, OnBtnTap passes the tapped row here instead of opening the MODE_NULL detail view.
    /// </summary>
    public System.Action<Hashtable> onclick;

    protected GameObject header;
    const int selects = 3;

    /// <summary>
    /// MODE_DIC builds its rows from the dictionary query and MODE_UNIT from the onlist delegate.
    /// The other modes use get_savior, and MODE_ORG also adds a single-choice check mark to each
    /// button.
    /// </summary>
    public const int MODE_NULL = 0;
    public const int MODE_ORG = 1;
    public const int MODE_DIC = 2;
    public const int MODE_UNIT = 3;
    protected int mode = MODE_NULL;

    /// <summary>
    /// Button prefab loaded in Init. CreateButton clones it for every row and every placeholder.
    /// </summary>
    protected GameObject tbtn;

    /// <summary>
    /// Rows currently on screen. Index i matches the button SaviorListBtn(i+1) and the value held
    /// in selsvr.
    /// </summary>
    protected List<Hashtable> list = null;
    protected string btnPath = "Prefabs/ListBtnIcon";

    protected Sprite chkmark = null;
    /// <summary>
    /// Index into list of the row checked in MODE_ORG, or -1 for none. It is reset whenever the
    /// list is rebuilt or reversed.
    /// </summary>
    private int selsvr = -1;

    void Start()
    {
        HideList();
    }

    /// <summary>
    /// Deactivates the DropList, OkBtn and NoBtn objects under targetPanel. DropList is also looked
    /// up from the panel's parent when it is not found inside the panel. Each lookup sits in its
    /// own try block, so an exception skips only that step.
    /// </summary>
    protected void HideList()
    {
        //スクロールリストを非表示化

        GameObject list;
        try
        {
            list = targetPanel.FindDeep("DropList");
            if (list == null)
            {
                list = targetPanel.transform.parent.gameObject.FindDeep("DropList");
            }

            if (list != null)
            {
                list.SetActive(false);
            }
        }
        catch { }

        try
        {
            list = targetPanel.FindDeep("OkBtn");
            if (list != null)
            {
                list.SetActive(false);
            }
        }
        catch { }

        try
        {
            list = targetPanel.FindDeep("NoBtn");
            if (list != null)
            {
                list.SetActive(false);
            }
        }
        catch { }
    }

    void Update()
    {

    }

    /// <summary>
    /// Must run before any list is built, because tbtn and mode are set here. The first build
    /// passes no filter and orders by savior_id.
    /// </summary>
    public virtual void Init(GameObject header, System.Action onret, System.Action<Hashtable> onclick = null, int mode = MODE_NULL, MakeList onlist = null)
    {
        this.header = header;
        this.onret = onret;
        this.onclick = onclick;
        this.mode = mode;
        this.onlist = onlist;
        tbtn = Resources.Load(btnPath, typeof(GameObject)) as GameObject;
        SetButton(null, "order by savior_id");
    }

    /// <summary>
    /// Returns the row checked in MODE_ORG, or null when no row is checked.
    /// </summary>
    public Hashtable GetSelSavior() { return (selsvr == -1) ? null : list[selsvr]; }
    public void DispMode(int md)
    {
        switch (mode)
        {
            case MODE_ORG:
                if (0 == md)
                {
                }
                break;
        }
    }

    /// <summary>
    /// Supplies the rows for MODE_UNIT. Without it, that mode returns a null list.
    /// </summary>
    public delegate List<Hashtable> MakeList();
    protected MakeList onlist;
    /// <summary>
    /// Returns the rows for the current mode. The where and order arguments reach only the default
    /// get_savior query.
    /// </summary>
    protected virtual List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> tlist = null;
        switch (mode)
        {
            case MODE_DIC:
                tlist = new List<Hashtable>();
                // Each base row becomes exactly one entry, so the output keeps the savior_id order
                // of this query.
                List<Hashtable> dlst = GameManager.GetSqlIndexes("savior_skill_mst", "ref = 0", "order by savior_id");
                int svr = 0;
                foreach (Hashtable lst in dlst)
                {
                    svr = (int)lst["savior_id"];
                    Hashtable data = (Hashtable)lst.Clone();
                    List<Hashtable> sql = GameManager.GetSql("get_savior_dictionary", "savior_id = " + svr);
                    if (sql.Count > 0)
                    {
                        // The first result's have value is reset to 0 and set to 1 as soon as any
                        // entry in unit_data has have equal to 1. For example, units with have 0,
                        // 1, 0 give 1.
                        print("savior " + MethodBase.GetCurrentMethod().Name + ":savior=" + svr + ":used=" + sql[0]["have"]);
                        //一旦表示消す
                        sql[0]["have"] = 0;
                        print("savior get_savior_dic:" + Json.Encode(sql));
                        List<object> units = (List<object>)sql[0]["unit_data"];
                        foreach (Hashtable unit in units)
                        {
                            if ((int)unit["have"] == 1)
                            {
                                sql[0]["have"] = 1;
                                break;
                            }
                        }
                        tlist.Add(sql[0]);
                    }
                    else
                    {
                        // With no dictionary row, a placeholder holding only have = -1 is added.
                        // It has no savior_id, and OnCreateButton draws it with the generic icon.
                        Hashtable tb = new Hashtable();
                        tb["have"] = -1;
                        tlist.Add(tb);
                    }
                }
                break;

            case MODE_UNIT:
                if (null != onlist)
                {
                    tlist = onlist();
                }
                break;

            default:

                tlist = GameManager.GetSql("get_savior", where, order);
                break;
        }
        return tlist;
    }

    /// <summary>
    /// Sets the sprites of button i from list[i] according to the mode. It then parents the button
    /// to layout, gives it a ListBtnIcon initialised with this panel and i, and names it so the
    /// delete loops can find it.
    /// </summary>
    protected virtual void OnCreateButton(int i, GameObject btn)
    {
        Image img;
        ListBtnIcon svr;

        switch (mode)
        {
            case MODE_DIC:
                img = btn.GetComponent<Image>();
                print("savior " + MethodBase.GetCurrentMethod().Name + ":savior=" + list[i]["savior_id"] + ":used=" + list[i]["have"]);
                // A have value of -1 or 0 shows the same generic icon. Any other value shows an
                // icon built from savior_id.
                switch ((int)list[i]["have"])
                {
                    case -1:
                        //未発見
                        //名前出さない
                        img.sprite = GetSprite("images/ic010000000");
                        break;

                    case 0:
                        //まだ持ってない
                        img.sprite = GetSprite("images/ic010000000");
                        break;

                    default:
                        img.sprite = GetSprite("images/ic01000000" + list[i]["savior_id"]);
                        break;
                }
                //クラスとレアリティ表示を消す
                btn.transform.Find("SaviorListBtnFrame").gameObject.SetActive(false);
                btn.transform.Find("SaviorListBtnClass").gameObject.SetActive(false);
                break;

            case MODE_UNIT:
                img = btn.GetComponent<Image>();
                print("savior " + MethodBase.GetCurrentMethod().Name + ":MODE_UNIT:" + list[i]["disp"]);

                switch ((int)list[i]["have"])
                {
                    //未取得は影絵を出す
                    case -1:
                        //未発見
                        img.sprite = GetSprite("images/ic010000000");
                        break;

                    case 0:
                        //まだ持ってない
                        img.sprite = GetSprite("images/ic010000000");
                        break;

                    default:
                        img.sprite = GetSprite("images/ic010000001");
                        break;
                }
                svr = btn.GetComponent<ListBtnIcon>();
                svr.LayerFrame.SetActive(false);
                svr.LayerClass.SetActive(false);
                break;

            default:
                // MODE_ORG stores the check-mark object and an unchecked flag in the row, so
                // OnBtnDown can toggle them later.
                if (mode == MODE_ORG)
                {
                    //チェックマークの初期化
                    GameObject ex = btn.transform.Find("SaviorListBtnEx").gameObject;
                    list[i]["GameObjectEx"] = ex;
                    list[i]["GameObjectCheck"] = false;
                    img = ex.GetComponent<Image>();
                    img.sprite = chkmark;
                    img.color = Color.white;
                    ex.SetActive(false);
                }

                img = btn.GetComponent<Image>();
                // The character and battle-type icon indices are the 1-based ids minus one.
                img.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, (int)list[i]["savior_id"] - 1, (int)list[i]["class"]));
                img = btn.transform.Find("SaviorListBtnFrame").GetComponent<Image>();
                img.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_BTYPE, (int)list[i]["battle_type"] - 1));
                img = btn.transform.Find("SaviorListBtnClass").GetComponent<Image>();
                // The class icon index combines class and awake as (class - 1) * 3 + awake. For
                // example, class 2 with awake 1 gives 4.
                img.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_CLASS, ((int)list[i]["class"] - 1) * 3 + (int)list[i]["awake"]));
                btn.transform.Find("SaviorListBtnNew").gameObject.SetActive(false);
                break;
        }

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;

        // Adds ListBtnIcon when the prefab lacks it, so every row button gets one initialised with
        // its row index.
        svr = btn.GetComponent<ListBtnIcon>();
        if (svr == null)
            svr = btn.AddComponent<ListBtnIcon>();
        (svr as ListBtnIcon).Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);
    }

    /// <summary>
    /// Old buttons are removed first, while the old list still sizes the delete loop. Then the new
    /// list replaces it and the selection is cleared.
    /// </summary>
    protected virtual void SetButton(string where = null, string order = null)
    {
        DeleteButton();

        list = OnCreateList(where, order);
        selsvr = -1;

        print("savior mode=" + mode);

        // The SelectBtn listeners are cleared before adding, so repeated rebuilds leave exactly
        // one reverse handler.
        GameObject selectBtn = GameObject.Find("SelectBtn");
        if (selectBtn != null)
        {
            selectBtn
                .GetComponent<UnityEngine.UI.Button>()
                .onClick
                .RemoveAllListeners();

            //OnClickイベント
            selectBtn
                .GetComponent<UnityEngine.UI.Button>()
                .onClick
                .AddListener(() => SetButtonReverse());
        }

        CreateButton();
    }

    /// <summary>
    /// Reverses the current rows in place and redraws them. Row indices shift, so the selection is
    /// dropped, and OnCreateButton resets MODE_ORG check flags.
    /// </summary>
    public void SetButtonReverse()
    {
        DeleteButton();
        //逆順表示
        list.Reverse();
        selsvr = -1;
        CreateButton();
    }

    /// <summary>
    /// Destroys the buttons, forgets the list and then calls onret.
    /// </summary>
    public virtual void OnRet()
    {
        //使用したデータは削除する
        if (null != list)
        {
            for (int i = 0; i < list.Count || i < btnmin; i++)
            {
                GameObject btn = layout.Find("SaviorListBtn" + (i + 1)).gameObject;
                if (null != btn)
                    Destroy(btn);
            }
            list = null;
        }

        onret();
    }

    /// <summary>
    /// With no onclick set, only MODE_NULL reacts, by opening the detail view.
    /// </summary>
    public virtual void OnBtnTap(int id)
    {

        if (null == onclick)
        {
            switch (mode)
            {
                case MODE_NULL:
                    //詳細表示
                    ShowDetail(GetSavior(id));
                    break;
            }
        }
        else
            onclick(GetSavior(id));
    }

    /// <summary>
    /// A long press opens the detail view in every mode except MODE_DIC and MODE_UNIT.
    /// </summary>
    public virtual void OnBtnLong(int id)
    {
        switch (mode)
        {
            case MODE_DIC:
            case MODE_UNIT:
                break;

            default:
                //詳細表示
                ShowDetail(GetSavior(id));
                break;
        }
    }

    /// <summary>
    /// In MODE_ORG, toggles the check mark of row id and keeps at most one row checked. Checking a
    /// row unchecks the previous selsvr row, and unchecking a row sets selsvr to -1. For example,
    /// with row 2 checked, pressing row 5 unchecks 2 and sets selsvr to 5.
    /// </summary>
    public void OnBtnDown(int id)
    {
        switch (mode)
        {
            case MODE_ORG:
                bool chk = !(bool)list[id]["GameObjectCheck"];
                list[id]["GameObjectCheck"] = chk;
                ((GameObject)list[id]["GameObjectEx"]).SetActive((bool)list[id]["GameObjectCheck"]);

                if (chk)
                {
                    if (selsvr != -1)
                    {
                        list[selsvr]["GameObjectCheck"] = false;
                        ((GameObject)list[selsvr]["GameObjectEx"]).SetActive(false);
                    }
                    selsvr = id;
                }
                else
                    selsvr = -1;
                break;
        }
    }

    public virtual void OnBtnDrag(int id) { }

    private Hashtable GetSavior(int id)
    {
        print("savior ListPanel:id=" + id);
        return list[id];
    }

    #region datail
    /// <summary>
    /// Instantiates the detail prefab and moves its SaviorDetail child under targetPanel's parent
    /// at local origin. It then hides targetPanel and destroys the rest of the instance; ShowAgain
    /// brings the panel back.
    /// </summary>
    void ShowDetail(Hashtable savior)
    {
        GameObject dtlpfb = Resources.Load("Prefabs/SaviorDetailPanel2") as GameObject;
        if (null != dtlpfb)
        {
            GameObject dtl = (GameObject)Instantiate(dtlpfb);
            if (null != dtl)
            {
                Transform pan = dtl.transform.Find("SaviorDetail");

                targetPanel.SetActive(false);


                pan.SetParent(targetPanel.transform.parent, false);
                pan.localScale = Vector3.one;
                pan.localPosition = Vector3.zero;

                pan.gameObject.SetActive(true);

                // SaviorDetail was reparented first, so destroying the instance root leaves it in
                // place.
                Destroy(dtl);
            }
        }
    }

    void ShowAgain()
    {
        targetPanel.SetActive(true);
    }
    #endregion



    /// <summary>
    /// The first loop covers indices up to the larger of list.Count and btnmin. The second loop
    /// continues from where the first stopped until a SaviorListBtn name is no longer found, which
    /// removes any buttons beyond that range. With a null list, the search starts at
    /// SaviorListBtn1.
    /// </summary>
    protected virtual void DeleteButton()
    {
        int i = 0;
        if (null != list)
            for (; i < list.Count || i < btnmin; i++)
            {
                Transform btn = layout.Find("SaviorListBtn" + (i + 1));
                if (btn != null)
                {
                    Destroy(btn.gameObject);
                }
            }

        Transform tf;
        while ((tf = layout.Find("SaviorListBtn" + (i + 1))) != null)
        {
            print("savior ListPanelIcon.SetButton:i=" + i + ":tf=" + tf);
            Destroy(tf.gameObject);
            ++i;
        }
    }

    /// <summary>
    /// Loads the check-mark sprite once, then creates one button per row and blank placeholders for
    /// the indices from list.Count to btnmin - 1. For example, 3 rows with btnmin 8 gives 5
    /// placeholders, named SaviorListBtn4 to SaviorListBtn8.
    /// </summary>
    protected virtual void CreateButton()
    {
        GameObject btn;
        if (chkmark == null)
            chkmark = GetSprite("images/ic00000000012");

        int i = 0;
        for (; i < list.Count; i++)
        {
            btn = Instantiate(tbtn) as GameObject;
            btn.SetActive(true);

            // The row keeps a reference to its own button.
            list[i]["GameObject"] = btn;

            if (null != btn.GetComponent<Button>())
            {
                // The listener calls ClickDecision on this panel's object, not on the button,
                // passing -1.
                btn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    GetComponent<ClickDecision>().OnClick(-1);
                });
            }

            OnCreateButton(i, btn);
        }

        //ボタンを閉じる為に空データを表示する
        for (; i < btnmin; i++)
        {
            // Placeholders are never given a row index through Init, and they only get a generic
            // class icon.
            btn = Instantiate(tbtn) as GameObject;
            btn.transform.Find("SaviorListBtnNew").gameObject.SetActive(false);
            btn.SetActive(true);
            Image img = btn.transform.Find("SaviorListBtnClass").GetComponent<Image>();
            img.sprite = GetSprite("images/ic010000000");

            btn.transform.SetParent(layout, false);
            btn.transform.localScale = Vector3.one;
            btn.name = "SaviorListBtn" + (i + 1);
        }
    }
}
