/*
 * Lists every item_mst row with item_type 2 as an ItemDetail panel. Each panel shows the icon,
 * name, description and owned count, plus a count input. Init loads the ItemDetail prefab directly
 * rather than btnPath and orders the rows by item_id. Items without a get_item row get num 0,
 * which disables their input. Each input's ListBtnTrainingIcon receives the panel and row index,
 * and OnTxtChange forwards edits to the ItemDetailPanel on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;




using Define = OHDefines;

public class ListPanelTrainingItem : ListPanelIcon
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns the live row list itself, so changes to it affect the panel.
    /// </summary>
    public List<Hashtable> GetList()
    {
        return list;
    }
    /// <summary>
    /// Every parameter is optional here, unlike in the base class, so the method can be called with
    /// no arguments.
    /// </summary>
    public override void Init(GameObject header = null, System.Action onret = null, System.Action<Hashtable> onclick = null, int mode = MODE_NULL, MakeList onlist = null)
    {
        this.header = header;
        this.onret = onret;
        this.onclick = onclick;
        this.mode = mode;
        this.onlist = onlist;
        this.tbtn = Resources.Load("Prefabs/ItemDetail", typeof(GameObject)) as GameObject;
        SetButton(null, "order by item_id");
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> tlist = null;

        tlist = new List<Hashtable>();
        List<Hashtable> dlst = GameManager.GetSql("item_mst", "ref = 0 and item_type = 2", "order by item_id");

        foreach (Hashtable lst in dlst)
        {
            Debug.Log("<color=red>" + Json.Encode(lst) + "</color>");
            List<Hashtable> sql = GameManager.GetSql("get_item", "ref = 0 and item_id = " + lst["item_id"].ToString());
            // Both branches add the row, so the output has one entry per master row. A missing
            // get_item row means num is 0.
            if (sql.Count > 0)
            {
                Debug.Log("<color=blue>" + Json.Encode(sql[0]) + "</color>");
                lst["num"] = sql[0]["num"];
                Hashtable data = (Hashtable)lst.Clone();
                tlist.Add(data);
            }
            else
            {
                lst["num"] = 0;
                Hashtable data = (Hashtable)lst.Clone();
                tlist.Add(data);
            }
        }
        return tlist;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        //item_icon
        Image iconImage = btn.transform.FindChild("ItemIcon").gameObject.GetComponent<Image>();
        //名前
        Text itemName = btn.transform.FindChild("ItemName").gameObject.GetComponent<Text>();
        //解説文
        Text itemDetail = btn.transform.FindChild("ItemDetailTxt").gameObject.GetComponent<Text>();
        //所持数
        Text possessionNumber = btn.transform.FindChild("PossessionNumber/NumberTxt").gameObject.GetComponent<Text>();
        //使用数
        InputField useNumber = btn.transform.FindChild("CountInputField").gameObject.GetComponent<InputField>();
        // An owned count of 0 or less disables the use-count input.
        if ((int)list[i]["num"] <= 0) {
            useNumber.interactable = false;
        }
        else { useNumber.interactable = true; }

        int id = (int)list[i]["item_id"];
        int tempId = 0;
        // The icon index is computed as follows: ids below 10000 are used unchanged, ids from
        // 10000 to 10018 minus 10001, and higher ids minus 20001 plus 18. For example, 20001 gives
        // 18, formatted as 018.
        if (id < 10000) {
            tempId = id;
        }
        else if (id <= 10018) {
            tempId = id - 10001;
        }
        else {
            tempId = id - 20001 + 18;
        }
        
        iconImage.sprite = GetSprite(string.Format(@"/image/icon/item/ic04000099{0:D3}.png", tempId));
        itemName.text = list[i]["item_name"].ToString();
        itemDetail.text = list[i]["description"].ToString();
        possessionNumber.text = list[i]["num"].ToString();

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;

        // The row index goes to the input field's ListBtnTrainingIcon rather than to the button
        // root.
        var script = btn.transform.FindChild("CountInputField").GetComponent<ListBtnTrainingIcon>();
        script.Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);
    }
    /// <summary>
    /// Passes the row id, the typed text and the field to ItemDetailPanel.ChangeNum. That component
    /// must sit on this panel's object.
    /// </summary>
    public void OnTxtChange(int id, string useNum,GameObject inputField)
    {
        base.GetComponent<ItemDetailPanel>().ChangeNum(id , useNum, inputField);
    }

}
