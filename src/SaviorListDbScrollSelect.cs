/*
 * Builds the savior selection grid for an infinite scroll, with one entry per distinct savior in
 * savior_mst, each marked by whether any of its units is owned. Init queries the local tables,
 * fills the inherited list and max, then hands itself to InfiniteScrollGrid, which calls
 * OnUpdateItem to draw cells. Start must have loaded the gray material and blank sprite before
 * cells are drawn. A tap reaches the onclick callback only for entries with have = 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;


public class SaviorListDbScrollSelect : SaviorListScroll {
    private Material gray;
    private Sprite brank;
    void Start()
    {
        gray = (Material)Resources.Load("Shaders/UI-GrayScale");//グレースケールのマテリアルを読み込み
        brank = OHBehaviour.GetSprite(OHDefines.ICON_BLANK);

    }

    public override void Init(Action<Hashtable> onclick)
    {
        this.onclick = onclick;
        List<Hashtable> mainList = null;
        mainList = new List<Hashtable>();
        List<Hashtable> _list = GameManager.GetSql("savior_mst", "ref = 0", "group by savior_id order by savior_id");

        foreach(Hashtable row in _list)
        {
            int saviorId = (int)row["savior_id"];
            Hashtable savior = (Hashtable)row.Clone();
            List<Hashtable> cdList = GameManager.SimpleSqlSelect("get_savior_dictionary", "savior_id,unit_data__unit_id,unit_data__have,select_unit_id", 
                "savior_id = "+ saviorId + " and ref != 0", "order by unit_data__unit_id desc");
            Hashtable savior_table = new Hashtable();
            if (cdList.Count != 0) //サーバからデータが帰って来た場合
            {
                savior_table["savior_id"] = cdList[0]["savior_id"];
                savior_table["have"] = 0;
                savior_table["select_unit_id"] = cdList[0]["select_unit_id"];
                // Rows are sorted by unit_data__unit_id descending, so the first owned row is the
                // highest owned unit id, and it becomes the selected unit only when select_unit_id
                // is 0.
                Hashtable usd = cdList.Where(un => (int)un["unit_data__have"] == 1).FirstOrDefault();
                if (usd != null)
                {
                    savior_table["have"] = 1;
                    if ((int)savior_table["select_unit_id"] == 0) savior_table["select_unit_id"] = usd["unit_data__unit_id"];
                }
            }else//データが帰ってこない場合
            {
                // With no dictionary rows, the entry gets have -1 and savior_id 0, so its cell
                // shows the blank icon and ignores taps.
                savior_table = new Hashtable();   
                savior_table["have"] = -1;
                savior_table["savior_id"] = 0;
            }
            mainList.Add(savior_table);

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
        ((Graphic)image).material = null;

        // Cells are reused, so the material is cleared before each redraw: -1 shows the blank
        // sprite, 0 a grayed character icon, and any other value the plain icon. The icon index is
        // savior_id - 1, so savior 3 uses index 2.
        switch ((int)list[itemCount]["have"])
        {
            case -1:
                image.sprite = brank;
                break;
            case 0:
                image.sprite = OHBehaviour.GetSprite(String.Format(OHDefines.ICON_NAME_CHARA, (int)list[itemCount]["savior_id"] - 1));
                ((Graphic)image).material = gray;//グレースケールのマテリアルを読み込み
                break;
            default:
                image.sprite = OHBehaviour.GetSprite(String.Format(OHDefines.ICON_NAME_CHARA, (int)list[itemCount]["savior_id"] - 1));
                break;
        }
        list[itemCount]["GameObject"] = obj;

        InfiniteBtnIconSavior btn = obj.GetComponent<InfiniteBtnIconSavior>();
        btn.Init(this, itemCount);
        obj.name = "SaviorListBtn" + (itemCount + 1);
    }

    public override void OnBtnTap(int id)
    {
        GameManager.playSe("se00", "1");

        if ((int)list[id]["have"] == 1)
        {
            onclick(list[id]);
        }
    }
}
