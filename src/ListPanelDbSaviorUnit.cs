/*
 * Shows the unit variants of one savior as an icon list. Init filters savior_mst by savior id.
 * OnCreateList merges each master row with the player's get_savior_dictionary unit_data, giving
 * each row a "have" value (-1 when no entry matches) and an "is_select" flag. OnCreateButton draws
 * a blank, grayed or normal icon from "have", and taps pass through only for rows with "have"
 * equal to 1. ExecSetSaviorDictionary sends the chosen unit, downloads the dictionary again,
 * stores a rolled-up have flag in saviorstt and switches ChangeDataBase to page 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サーバントのユニットIDmodal
/// </summary>
public class ListPanelDbSaviorUnit : ListPanelIcon
{
    /// <summary>
    /// 所持しているユニットは灰色化
    /// </summary>
    Material gray;

    /// <summary>
    /// Sprite assigned to rows whose "have" is -1; it is loaded in Start.
    /// </summary>
    Sprite brank;

    public Hashtable saviorstt = null;


    /// <summary>
    /// Savior id used by OnCreateList's dictionary query; Init defaults it to -1.
    /// </summary>
    int saviorId;

    // Use this for initialization
    void Start()
    {
        gray = (Material)Resources.Load("Shaders/UI-GrayScale");
        brank = GetSprite(OHDefines.ICON_BLANK);
        HideList();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Stores the callback and the id and builds the filter; for example, saviorId 12 gives "ref =
    /// 0 and savior_id = 12". The order text passed on is not used by OnCreateList, which sorts by
    /// unit_id.
    /// </summary>
    public void Init(Action<Hashtable> onclick = null, int saviorId = -1)
    {
        this.onclick = onclick;
        this.saviorId = saviorId;
        tbtn = (GameObject)Resources.Load("Prefabs/SaviorListBtn", typeof(GameObject));
        string where = string.Format("ref = 0 and savior_id = {0}", saviorId);
        SetButton(where, "order by savior_id");
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> li = null;
        li = new List<Hashtable>();
        List<Hashtable> sMstList = GameManager.GetSql("savior_mst", where, "order by unit_id", 0, 0);
        // Uses only the first dictionary entry for this savior. Without one, the list comes back
        // empty.
        var sDic = GameManager.GetSql("get_savior_dictionary", "savior_id = " + saviorId + " and unit_data__unit_id is null", null, 0, 0).FirstOrDefault();
        if (sDic != null)
        {
            var uData = (List<object>)sDic["unit_data"];

            // A select_unit_id of 0 is replaced by the highest unit_id in unit_data; for example,
            // units 1, 2 and 4 give 4.
            if ((int)sDic["select_unit_id"] == 0)
            {
                sDic["select_unit_id"] = uData.Select(row => (int)((Hashtable)row)["unit_id"]).OrderByDescending(row => row).First();
            }
            foreach (Hashtable mstData in sMstList)
            {
                Hashtable row = (Hashtable)mstData.Clone();
                // A master row matches unit_data only on an equal unit_id whose have is at least
                // 0; rows without a match get have -1.
                Hashtable ucd = (Hashtable)uData.Where(row2 => (int)((Hashtable)row2)["unit_id"] == (int)mstData["unit_id"] && (int)((Hashtable)row2)["have"] >= 0).FirstOrDefault();
                row["is_select"] = false;
                if (ucd != null)
                {
                    row["have"] = (int)ucd["have"];
                    if ((int)sDic["select_unit_id"] == (int)ucd["unit_id"])
                    {
                        row["is_select"] = true;
                    }
                }
                else
                {
                    row["have"] = -1;
                }
                li.Add(row);
            }
        }
        return li;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        var img = btn.GetComponent<Image>();
        var btnScript = btn.GetComponent<ListBtnIcon>();
        var li = (Hashtable)list[i].Clone();
        // Works on a clone whose dress_mst is reduced to its first element, because setButtonInfo
        // reads dress_mst as a single Hashtable; the list row itself is left as is.
        li["dress_mst"] = ((List<Hashtable>)(list[i]["dress_mst"]))[0];

        // A have of -1 shows only the blank sprite, 0 shows a grayed icon, and any other value
        // shows a normal one.
        switch ((int)list[i]["have"])
        {
            case -1:
                img.sprite = brank;
                break;
            case 0:
                setButtonInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), li, true);
                break;
            default:
                setButtonInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), li);
                break;
        }
        btn.transform.SetParent(layout);
        btn.transform.localPosition = Vector3.zero;
        btn.transform.localScale = Vector3.one;

        btnScript.Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);
    }

    /// <summary>
    /// Builds sprite names from savior_id minus one and from class. The battle type is read from
    /// weapon_mst, either as a Hashtable or, through the catch, as a list's first entry. The class
    /// index is clamped at 0, so class 0 maps to 0, the same as class 1.
    /// </summary>
    public void setButtonInfo(ListBtnIconSaviorSelect btn, Hashtable saviorData, bool isGray = false)
    {
        var bar = btn;
        var baseimg = bar.GetComponent<Image>();
        var frameimg = bar.LayerFrame.GetComponent<Image>();
        var classimg = bar.LayerClass.GetComponent<Image>();

        var uid = (int)saviorData["savior_id"] - 1;
        var utype = Convert.ToInt32(((Hashtable)saviorData["dress_mst"])["dress_type"]);

        baseimg.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, uid, (int)saviorData["class"]));
        baseimg.gameObject.SetActive(true);
        int btype = 0;
        try {
            btype = Convert.ToInt32(((Hashtable)saviorData["weapon_mst"])["battle_type"]) - 1; 
        }catch{
             btype = Convert.ToInt32(((List<Hashtable>)saviorData["weapon_mst"])[0]["battle_type"]) - 1; 
        }
        frameimg.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_BTYPE, btype));
        frameimg.gameObject.SetActive(true);
        int cidx = (int)saviorData["class"] - 1;
        if (cidx < 0)
        {
            cidx = 0;
        }
        int oidx = 0;
        classimg.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_CLASS, cidx, oidx));
        classimg.gameObject.SetActive(true);

        if (isGray)
        {
            baseimg.material = gray;
            frameimg.material = gray;
            classimg.material = gray;
        }
    }

    /// <summary>
    /// Only rows whose have is exactly 1 reach the base tap handler; blank and grayed rows ignore
    /// taps.
    /// </summary>
    public override void OnBtnTap(int id)
    {
        if ((int)list[id]["have"] == 1)
        {
            base.OnBtnTap(id);
        }
    }

    /// <summary>
    /// Overridden with an empty body, so a long press does nothing in this list.
    /// </summary>
    public override void OnBtnLong(int id)
    {
    }

    /// <summary>
    /// Sends set_savior_dictionary with the savior and unit ids and shows an error dialog on
    /// failure. On success it downloads get_savior_dictionary again before reading it from the
    /// local database.
    /// </summary>
    public IEnumerator ExecSetSaviorDictionary(int savior_id, int unit_id)
    {
        GameObject connecting = GameManager.ShowConnecting(true, true);

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        req["user_id"] = GameManager.userid;
        req["savior_id"] = savior_id;
        req["unit_id"] = unit_id;
        yield return StartCoroutine(connecting.GetComponent<Connecting>().Ajax("set_savior_dictionary", req, delegate (Hashtable r) { res = r; }));

        Debug.Log(res["success"]);
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, delegate (int num)
            {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }

        Debug.Log("通信成功");

        bool isCheck = false;
        yield return StartCoroutine(GetComponent<Connecting>().DlApi("get_savior_dictionary", req, delegate (bool r) { isCheck = r; }));
        yield return new WaitForSeconds(1);
        GameManager.ShowConnecting(false, true);
        // Rolls unit_data up into one flag: have becomes 1 if any unit has have 1 and otherwise 0.
        // The first such row is kept in saviorstt before the page changes.
        var used = GameManager.GetSql("get_savior_dictionary", "savior_id = " + savior_id, null, 0, 0);

        if (used.Count > 0)
        {
            used[0]["have"] = 0;
            print(("savior get_savior_dic:" + Json.Encode(used)));
            var units = (List<object>)used[0]["unit_data"];
            foreach (var un in units)
            {
                if ((int)((Hashtable)un)["have"] == 1)
                {
                    used[0]["have"] = 1;
                    break;
                }
            }
        }
        this.saviorstt = used.FirstOrDefault();
        GetComponent<ChangeDataBase>().SaviorUnitSetPage2();
    }
}
