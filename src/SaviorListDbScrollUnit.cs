/*
 * Builds the unit grid for one savior from every ref = 0 row of savior_mst for that savior, each
 * joined to the dictionary's unit_data to get have and whether it is the selected unit. Init fills
 * the inherited list and max and starts InfiniteScrollGrid, whose OnUpdateItem calls draw cells
 * through setButtonInfo. Taps reach onclick only for owned units. ExecSetSaviorDictionary posts a
 * new selected unit, reloads the dictionary, stores the refreshed row in saviorstt and tells
 * ChangeDataBase to switch pages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaviorListDbScrollUnit : SaviorListScroll {
    private Material gray;
    private Sprite brank;
    /// <summary>
    /// Set by ExecSetSaviorDictionary, with have recomputed as 1 if any unit is owned and 0
    /// otherwise.
    /// </summary>
    public Hashtable saviorstt;
    private int saviorId;//サビオールID
    void Start()
    {
        gray = (Material)Resources.Load("Shaders/UI-GrayScale");//グレースケールのマテリアルを読み込み
        brank = OHBehaviour.GetSprite(OHDefines.ICON_BLANK);

    }
    void Update()
    {

    }
    public void Init(Action<Hashtable> onclick = null, int saviorId = -1)
    {
        this.onclick = onclick;
        this.saviorId = saviorId;

        string where = string.Format("ref = 0 and savior_id = {0}", saviorId);
        List<Hashtable> mainList = null;
        mainList = new List<Hashtable>();
        List<Hashtable> _list = GameManager.GetSql("savior_mst", where, "order by unit_id");
        // Only the dictionary row whose unit_data__unit_id is null is read; if there is none, list
        // stays empty and max is 0, so no cells show.
        Hashtable cdtable = GameManager.GetSql("get_savior_dictionary", "savior_id = " + saviorId + " and unit_data__unit_id is null", null).FirstOrDefault();
        if (cdtable != null)
        {
            List<object> usedList = (List<object>)cdtable["unit_data"];
            // With no stored selection, the highest unit_id in unit_data becomes selected, so
            // units 101, 103 and 102 give 103; First throws if unit_data is empty.
            if ((int)cdtable["select_unit_id"] == 0)
            {
                cdtable["select_unit_id"] = usedList.Select(row => (int)((Hashtable)row)["unit_id"]).OrderByDescending(row => row).First();
            }
            foreach (Hashtable mstData in _list)
            {
                
                Hashtable tmp = (Hashtable)mstData.Clone();
                // Entries with have below 0 are ignored, so such a unit, like one with no entry,
                // gets have -1 and a blank cell.
                Hashtable used = (Hashtable)usedList.Where(row => 
                    ((int)((Hashtable)row)["unit_id"] == (int)mstData["unit_id"])
                    && ((int)((Hashtable)row)["have"] >= 0)
                ).FirstOrDefault();
                tmp["is_select"] = false;
                if (used != null)
                {
                    tmp["have"] = (int)used["have"];
                    if ((int)cdtable["select_unit_id"] == (int)used["unit_id"]) tmp["is_select"] = true;
                }
                else {
                    tmp["have"] = -1;
                }
                mainList.Add(tmp);
            }
        }
            
        list = mainList;
        max = mainList.Count;
        GetComponent<InfiniteScrollGrid>().Init(onclick, this);
    }

    public override void OnUpdateItem(int itemCount, GameObject obj) {

        if (itemCount < 0 || itemCount >= max) {
            obj.SetActive(false);
            return;
        }

        obj.SetActive(true);
        Image image = obj.GetComponent<Image>();
        // A shallow copy whose dress_mst list is swapped for its first element, because
        // setButtonInfo casts dress_mst to a single Hashtable.
        Hashtable saviorData = (Hashtable)list[itemCount].Clone();
        saviorData["dress_mst"] = ((List<Hashtable>)list[itemCount]["dress_mst"]).First();
        // -1 draws the blank sprite and hides the frame and class layers, 0 draws the unit grayed,
        // and any other value draws it in color.
        switch ((int)list[itemCount]["have"])
        {
            case -1:
                image.sprite = brank;
                image.material = null;
                InfiniteBtnIconSaviorSelect blankBtn = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
                blankBtn.LayerFrame.GetComponent<Image>().gameObject.SetActive(false);
                blankBtn.LayerClass.GetComponent<Image>().gameObject.SetActive(false);
                break;
            case 0:
                setButtonInfo(obj.GetComponent<InfiniteBtnIconSaviorSelect>(), saviorData,true);
                break;
            default:
                setButtonInfo(obj.GetComponent<InfiniteBtnIconSaviorSelect>(), saviorData);
                break;
        }

        // Each drawn cell is registered with the ClickDecision on the object named Canvas, which
        // GameObject.Find looks up on every call.
        GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);
        list[itemCount]["GameObject"] = obj;

        InfiniteBtnIconSaviorSelect btn = obj.GetComponent<InfiniteBtnIconSaviorSelect>();
        btn.Init(this, itemCount);
        obj.name = "SaviorListBtn" + (itemCount + 1);
    }

    public void setButtonInfo(InfiniteBtnIconSaviorSelect btn, Hashtable saviorData, bool isGray = false)
    {
        ListBtnIconSaviorSelect icon = btn;
        Image btnImage = icon.GetComponent<Image>();
        Image frameImage = icon.LayerFrame.GetComponent<Image>();
        Image classImage = icon.LayerClass.GetComponent<Image>();
        //画像ファイル

        int id = (int)saviorData["savior_id"] - 1;
        var dress_data = (Hashtable)saviorData["dress_mst"];
        int dressType = Convert.ToInt32(dress_data["dress_type"]);

        btnImage.sprite = OHBehaviour.GetSprite(String.Format(OHDefines.ICON_UNIT_CHARA, id, (int)saviorData["class"]));
        btnImage.gameObject.SetActive(true);

        //マーカー
        int b_type = 0;
        // weapon_mst may be a single Hashtable or a List of them; a failed cast falls to the
        // catch, which reads the first entry. battle_type is 1-based, so type 1 selects icon index
        // 0.
        try
        {
            b_type = Convert.ToInt32(((Hashtable)saviorData["weapon_mst"])["battle_type"]) - 1;
        }
        catch
        {
            b_type = Convert.ToInt32(((List<Hashtable>)saviorData["weapon_mst"])[0]["battle_type"]) - 1;
        }
        frameImage.sprite = OHBehaviour.GetSprite(String.Format(OHDefines.ICON_UNIT_BTYPE, b_type));
        frameImage.gameObject.SetActive(true);

        //ランク
        int classId = (int)saviorData["class"] - 1;
        // A class of 0 or below is clamped to index 0, and the awake index passed is always 0.
        if (classId < 0) classId = 0;
        int awake = 0;
        classImage.sprite = OHBehaviour.GetSprite(String.Format(OHDefines.ICON_UNIT_CLASS, classId, awake));
        classImage.gameObject.SetActive(true);
        //未所持

        if (isGray)
        {
            ((Graphic)btnImage).material = gray;
            ((Graphic)frameImage).material = gray;
            ((Graphic)classImage).material = gray;
        }
        else
        {
            ((Graphic)btnImage).material = null;
            ((Graphic)frameImage).material = null;
            ((Graphic)classImage).material = null;
        }

    }

    public override void OnBtnTap(int id)
    {
        GameManager.playSe("se00", "1");
        if ((int)list[id]["have"] == 1)
        {
            onclick(list[id]);
        }
    }

    public override void OnBtnLong(int id)
    {
    }

    /// <summary>
    /// The loading indicator stays up through both requests; on a failed post an error dialog hides
    /// it from its callback and the coroutine stops without reloading.
    /// </summary>
    public IEnumerator ExecSetSaviorDictionary(int savior_id, int unit_id)
    {

        GameObject connection = GameManager.ShowConnecting(true);

        var req = new Hashtable();
        var res = new Hashtable();
        req["user_id"] = GameManager.userid;
        req["savior_id"] = savior_id;
        req["unit_id"] = unit_id;
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("set_savior_dictionary", req,
            r => {
                res = r;
            }));

        Debug.Log(res["success"]);
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null,
                num => {
                    GameManager.ShowConnecting(false);
                }));

            yield break;
        }
        Debug.Log("通信成功");
        bool isCheck = false;
        yield return StartCoroutine(connection.GetComponent<Connecting>().DlApi("get_savior_dictionary", req,
            r => {
                isCheck = r;
            }));
        //ローダー削除
        yield return new WaitForSeconds(1.0f);
        GameManager.ShowConnecting(false);

        // have is rebuilt on the fetched row: 1 as soon as any unit_data entry has have 1,
        // otherwise 0.
        List<Hashtable> used = GameManager.GetSql("get_savior_dictionary", "savior_id = " + savior_id, null);
        if (used.Count > 0)
        {
            used[0]["have"] = 0;
            print("savior get_savior_dic:" + Json.Encode(used));
            List<object> units = (List<object>)used[0]["unit_data"];
            foreach (Hashtable un in units)
            {
                if ((int)un["have"] == 1)
                {
                    used[0]["have"] = 1;
                    break;
                }
            }
        }

        // If no row came back, saviorstt keeps its previous value and the page does not change.
        if (used.Count == 0) yield break;
        saviorstt = used[0];
        GameObject.Find("Canvas").GetComponent<ChangeDataBase>().SaviorUnitSetPage2();
    }
}
