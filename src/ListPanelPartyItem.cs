/*
 * Lists owned items as equipment buttons and greys out the item ids held in IgnoreList.
 * OnCreateList keeps each item_mst row whose get_item count is nonzero and copies num into it.
 * OnCreateButton picks an icon from item_id and marks ignored items as not selectable. Taps go
 * straight to onclick, and long presses do nothing. SetIgnoreList must run before the buttons are
 * built, because OnCreateButton reads IgnoreList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class ListPanelPartyItem : ListPanelIcon
{
    public List<int> IgnoreList;

    // Use this for initialization
    void Start()
    {
        // Init loads tbtn from btnPath, so it picks up this prefab only if Start has already run.
        btnPath = "Prefabs/EquipmentBtn";
        HideList();
    }

    // Update is called once per frame
    void Update() { }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> tlist = null;

        tlist = new List<Hashtable>();
        List<Hashtable> dlst = GameManager.GetSql("item_mst", "ref = 0", "order by item_id");

        foreach (var item in dlst)
        {
            Debug.Log("<color=red>" + Json.Encode(item) + "</color>");
            List<Hashtable> sql = GameManager.GetSql("get_item", "ref = 0 and item_id = " + item["item_id"].ToString());
            item["is_material"] = false;
            if (sql.Count > 0)
            {
                Debug.Log("<color=blue>" + Json.Encode(sql[0]) + "</color>");
                Hashtable hashTable = sql[0];
                // Items with a count of zero are skipped, and items with no get_item row are left
                // out as well.
                if ((int)hashTable["num"] == 0) continue;

                item["num"] = hashTable["num"];

                Hashtable data = (Hashtable)item.Clone();
                tlist.Add(data);
            }
        }

        return tlist;
    }

    public void SetIgnoreList(List<Hashtable> itemDataList)
    {
        // Null entries are dropped, and each remaining entry contributes its item_id.
        IgnoreList = itemDataList.Where(data => data != null).Select(data => (int)data["item_id"]).ToList();
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        //画像
        //background、frame、グレー

        ListBtnIconEquipmentSelect listBtnIconEquipmentSelect = btn.GetComponent<ListBtnIconEquipmentSelect>();
        Image img = listBtnIconEquipmentSelect.LayerFrame.GetComponent<Image>();
        listBtnIconEquipmentSelect.LayerFrame.SetActive(true);

        int itemId = (int)list[i]["item_id"];

        int tempItemId = 0;

        // The icon index is computed as follows: ids below 10000 minus 1, ids from 10000 to 10018
        // minus 10001, and higher ids minus 20001 plus 18. For example, 10005 gives 4 and 20003
        // gives 20, formatted as three digits.
        if (itemId < 10000)
        {
            tempItemId = itemId - 1;
        }
        else if (itemId <= 10018)
        {
            tempItemId = itemId - 10001;
        }
        else
        {
            tempItemId = itemId - 20001 + 18;
        }

        img.sprite = GetSprite(string.Format(@"/image/icon/item/ic04000099{0:D3}.png", tempItemId));

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;

        listBtnIconEquipmentSelect.Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);

        //選択不可アイテム一覧
        if (IgnoreList.Where(row => row == itemId).Any())
        {
            //グレイアウト
            listBtnIconEquipmentSelect.LayerMask.SetActive(true);
            listBtnIconEquipmentSelect.LayerEquipTxt.SetActive(true);
            listBtnIconEquipmentSelect.LayerEquipTxt.GetComponent<Text>().text = "選択不可";
            //押せなくする
            btn.GetComponent<Button>().interactable = false;
        }
    }

    public override void OnBtnTap(int id)
    {
        onclick(list[id]);
    }

    public override void OnBtnLong(int id) { }
}
