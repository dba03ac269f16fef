/*
 * Builds a scrollable list of the user's saviors followed by their mix materials, with one button
 * per entry. Init must run first: it stores the header, the return and click callbacks and the
 * button prefab, then calls SetButton. OnCreateList marks each entry with in_deck and is_material.
 * OnCreateButton and the tap handlers then branch on those flags. A normal tap passes the entry to
 * onclick, a savior whose prisoner value is not 0 opens a prisoner dialog instead, and a long
 * press opens a detail view.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;

public class ListPanelDbSaviorSelect : ListPanelIcon
{
    void Start()
    {
        // The list starts hidden when the component starts.
        HideList();
    }

    void Update()
    {
    }

    public virtual void Init(GameObject header, Action onret, Action<Hashtable> onclick = null)
    {
        this.header = header;
        this.onret = onret;
        this.onclick = onclick;
        this.tbtn = (GameObject)Resources.Load("Prefabs/SaviorListBtn", typeof(GameObject));
        SetButton();
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        var newList = new List<Hashtable>();
        var ssel = GameManager.GetSql("get_savior", null, "order by user_savior_id");
        var deck = GameManager.GetSql("get_deck", null, "order by disp_order");

        foreach (var savior in ssel)
        {
            var sdata = GameManager.GetSql("savior_mst", "savior_id = " + savior["savior_id"], null, 0, 1)[0];
            // A savior counts as in a deck when any get_deck row has the same user_savior_id.
            if (deck.Where(data => Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(savior["user_savior_id"])).Any())
            {
                savior["is_material"] = false;
                savior["in_deck"] = true;
            }
            else
            {
                savior["is_material"] = false;
                savior["in_deck"] = false;
            }

            newList.Add(savior);
        }

        // Sorting happens after the deck check, so only saviors are sorted; materials added below
        // stay in mix_material_id order at the end.
        newList = newList.OrderByDescending(data => (int)data["level"]).ThenByDescending(data => (int)data["class"]).ThenByDescending(data => (int)data["unit_id"]).ToList();

        var mmat = GameManager.GetSql("get_mix_material", null, "order by mix_material_id");

        foreach (Hashtable mat in mmat)
        {
            mat["is_material"] = true;
            mat["in_deck"] = false;
            mat["user_savior_id"] = mat["user_mix_material_id"];
            // Materials get favorite and prisoner set to 0, so OnBtnTap always sends a material
            // straight to onclick.
            mat["favorite"] = 0;
            mat["prisoner"] = 0;

            newList.Add(mat);
        }

        return newList;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        if (!(bool)list[i]["is_material"])
        {
            SaviorFunction.setButtonInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);
        }
        else
        {
            SaviorFunction.setMaterialInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);

            ListBtnIconSaviorSelect listBtnIcon = btn.GetComponent<ListBtnIconSaviorSelect>();

            // Materials are masked and disabled unless ChangeSavior reports that mix material
            // selection is in progress.
            if (!GetComponent<ChangeSavior>().isMixMaterialSelect)
            {
                listBtnIcon.LayerListBtnMask.SetActive(true);
                listBtnIcon.LayerNotChoiceTxt.SetActive(true);
                btn.GetComponent<Button>().interactable = false;
            }
        }

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;

        ListBtnIconSaviorSelect script = btn.GetComponent<ListBtnIconSaviorSelect>();

        script.Init(this, i);
        script.SetSaviorData(list[i]);
        btn.name = "SaviorListBtn" + (i + 1);
    }

    public override void OnBtnTap(int id)
    {
        if (!(bool)list[id]["is_material"])
        {
            // The prisoner value is refreshed from the button's own saviorData, so the check below
            // sees the button's current value rather than the one from list creation.
            ListBtnIconSaviorSelect BtnIconScript = ((GameObject)list[id]["GameObject"]).GetComponent<ListBtnIconSaviorSelect>();

            list[id]["prisoner"] = BtnIconScript.saviorData["prisoner"];
        }

        if ((int)list[id]["prisoner"] == 0)
        {
            onclick(list[id]);
        }
        else
        {
            // Creates the prisoner panel under this list and hooks it to ClickDecision. The tap
            // does not reach onclick.
            GameObject PrisonerMainPanel = (GameObject)Resources.Load("Prefabs/PrisonerMainPanel", typeof(GameObject));
            GameObject prefab = (GameObject)Instantiate(PrisonerMainPanel);
            prefab.transform.SetParent(transform);

            var clickDecision = this.GetComponent<ClickDecision>();
            clickDecision.SetAddListener(prefab);

            prefab.GetComponent<PrisonerMainPanel>().PrisonerDialogPage(list[id]);
        }
    }

    public override void OnBtnLong(int id)
    {
        if (!(bool)list[id]["is_material"])
        {
            SaviorFunction.CreateSaviorDetail(list[id], GameObject.Find("MainBodyPanel"));
        }
        else
        {
            SaviorFunction.CreateMixMaterialDetail(list[id], GameObject.Find("MainBodyPanel"));
        }
    }

    /// <summary>
    /// Does nothing here; the party-select subclass overrides it to act like a tap.
    /// </summary>
    public virtual void OnBtnRelease(int id)
    {
    }


    protected void setButtonInfo(ListBtnIconSaviorSelect btn, Hashtable saviorData)
    {
        SaviorFunction.setButtonInfo(btn, saviorData);
    }

    /// <summary>
    /// Expands the savior, copies it deeply through a JSON round trip so changes do not reach the
    /// expanded result, and attaches the matching dress_mst row, or null if there is none.
    /// </summary>
    public Hashtable convertSaviorData(Hashtable saviorData)
    {
        Connecting connecting = GameManager.GetConnecting();

        var fakeData = connecting.ExpandSavior(saviorData);

        //clone
        string jsonString = Json.Encode(fakeData);
        fakeData = Json.Decode(jsonString);

        fakeData["dress_mst"] = GameManager.GetSql("dress_mst", string.Format("dress_id = {0}", saviorData["dress_id"].ToString())).FirstOrDefault();

        return fakeData;
    }
}
