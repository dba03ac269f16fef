/*
 * Fills a ListPanelIcon with savior buttons styled by mode. Init stores the callbacks and mode,
 * takes the SaviorListBtn child of layout as a hidden template and calls SetButton with a
 * savior_id ordering. OnCreateButton sets the sprites of one created button for entry i, parents
 * it under layout and attaches a SaviorListBtn that reports its events back with that index.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class SaviorListPanel : ListPanelIcon {
    public override void Init(GameObject header, System.Action onret, System.Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null)
    {
        this.header = header;
        this.onret = onret;
        this.onclick = onclick;
        this.mode = mode;
        this.onlist = onlist;

        // バトンUI
        tbtn = layout.Find("SaviorListBtn").gameObject;
        tbtn.SetActive(false);

        SetButton(null, "order by savior_id");
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        Image image;
        switch (this.mode)
        {
            case 2:
                image = btn.GetComponent<Image>();
                print("savior "+MethodBase.GetCurrentMethod().Name+":savior="+list[i]["savior_id"]+":used="+ list[i]["have"]);
                switch
                (
                    (int)list[i]["have"]//ref used
                )
                {
                    // In mode 2, have -1 and 0 share the icon ic010000000, while any other value
                    // appends savior_id, so savior 3 gives ic010000003; the frame and class layers
                    // are hidden.
                    case -1:
                        image.sprite = OHBehaviour.GetSprite("images/ic010000000");
                        break;
                    case 0:
                        image.sprite = OHBehaviour.GetSprite("images/ic010000000");
                        break;
                    default:
                        image.sprite = OHBehaviour.GetSprite("images/ic01000000" + list[i]["savior_id"]);
                        break;
                }
                btn.transform.Find("SaviorListBtnFrame").gameObject.SetActive(false);
                btn.transform.Find("SaviorListBtnClass").gameObject.SetActive(false);

                break;
            case 3:
                image = btn.GetComponent<Image>();
                switch
                (
                    (int)list[i]["have"]//ref used
                )
                {
                    // Mode 3 shows a single owned icon for every savior instead of a per-savior
                    // one.
                    case -1:
                        image.sprite = OHBehaviour.GetSprite("images/ic010000000");
                        break;
                    case 0:
                        image.sprite = OHBehaviour.GetSprite("images/ic010000000");
                        break;
                    default:
                        image.sprite = OHBehaviour.GetSprite("images/ic010000001");
                        break;
                }
                btn.transform.Find("SaviorListBtnFrame").gameObject.SetActive(false);
                btn.transform.Find("SaviorListBtnClass").gameObject.SetActive(false);
                break;
            default:
                // Mode 1 adds a check mark overlay, stored in the entry as GameObjectEx with
                // GameObjectCheck set to false, and starts hidden.
                if (mode == 1)
                {
                    GameObject ex = btn.transform.Find("SaviorListBtnEx").gameObject;
                    list[i]["GameObjectEx"] = ex;
                    list[i]["GameObjectCheck"] = false;
                    image = ex.GetComponent<Image>();
                    image.sprite = chkmark;
                    image.color = Color.white;
                    ex.SetActive(false);
                }
                image = btn.GetComponent<Image>();
                image.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, (int)list[i]["savior_id"]-1, (int)list[i]["class"]));
                image = btn.transform.Find("SaviorListBtnFrame").GetComponent<Image>();
                image.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_BTYPE, (int)list[i]["battle_type"]));
                image = btn.transform.Find("SaviorListBtnClass").GetComponent<Image>();
                // The class icon index combines class and awake as (class - 1) * 3 + awake, so
                // class 2 with awake 1 gives index 4.
                image.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CLASS, ((int)list[i]["class"] - 1) * 3 + (int)list[i]["awake"]));
                btn.transform.Find("SaviorListBtnNew").gameObject.SetActive(false);
                break;
        }
        // SetParent keeps the world transform by default, so the scale is reset to one after
        // moving the button under layout.
        btn.transform.SetParent(layout);
        btn.transform.localScale = Vector3.one;

        SaviorListBtn script = btn.GetComponent<SaviorListBtn>();
        // An existing SaviorListBtn is reused, or one is added, and it is bound to this panel with
        // index i so its events call back with that index.
        if (script == null) script = btn.AddComponent<SaviorListBtn>();
        script.Init(this, i);

        btn.name = "SaviorListBtn" + (i + 1);
    }
}
