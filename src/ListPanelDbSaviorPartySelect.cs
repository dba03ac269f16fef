/*
 * Builds the savior list for filling one party slot and turns taps on it into party changes.
 * OnCreateList reads the tapped slot's data from the PartyPanel on the same object and keeps it in
 * tapBtnData. It puts the slot's current savior first, then the other saviors sorted, then the mix
 * materials. OnCreateButton reads the is_selected, in_deck and is_material flags set there to
 * choose how each button looks and whether it can be pressed. Tap and release both pass the entry
 * to onclick and then return to the party member page.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class ListPanelDbSaviorPartySelect : ListPanelDbSaviorSelect
{
    /// <summary>
    /// Set by each OnCreateList call and read later by OnCreateButton, so the list must be built
    /// before buttons are made.
    /// </summary>
    private Hashtable tapBtnData;

    void Start()
    {
    }

    void Update()
    {
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        var panel = GetComponent<PartyPanel>();
        var newList = new List<Hashtable>();
        var exList = new List<Hashtable>();

        tapBtnData = panel.tapBtnData;

        // Null when the tapped slot's get_savior list is empty, meaning an empty slot; the else
        // branch then lists every savior with nothing pinned.
        var tapSaviorData = ((List<Hashtable>)tapBtnData["get_savior"]).FirstOrDefault();

        var ssel = GameManager.GetSql("get_savior");

        if (tapSaviorData != null)
        {
            // First() throws if the slot's savior is missing from the get_savior query result.
            var disp = ssel.Where(data => Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(tapSaviorData["user_savior_id"])).First();

            // Sorts by level, then class, then unit_id, all descending; at level 10, a class 3
            // savior comes before a class 2 one.
            newList.AddRange(ssel.Where(data => Convert.ToInt64(data["user_savior_id"]) != Convert.ToInt64(disp["user_savior_id"])).OrderByDescending(data => (int)data["level"]).ThenByDescending(data => (int)data["class"]).ThenByDescending(data => (int)data["unit_id"]).ToList());

            // A clone goes to index 0, so the flags set below land on the copy rather than on the
            // row in ssel.
            newList.Insert(0, (Hashtable)disp.Clone());
        }
        else
        {
            newList.AddRange(ssel.OrderByDescending(data => (int)data["level"]).ThenByDescending(data => (int)data["class"]).ThenByDescending(data => (int)data["unit_id"]));
        }

        // Collects the first savior of every party entry that shares the tapped slot's deck_id; an
        // empty slot adds null, which the check below skips.
        var ext = panel.getList().Where(data => (int)tapBtnData["deck_id"] == (int)data["deck_id"]).Select(data => ((List<Hashtable>)data["get_savior"]).FirstOrDefault()).ToList();

        foreach (Hashtable savior in newList)
        {
            // Every flag is reset first, because OnCreateButton casts each one to bool and a
            // missing key would fail.
            savior["is_selected"] = false;
            savior["in_deck"] = false;
            savior["is_material"] = false;

            if (ext.Where(data => data != null && Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(savior["user_savior_id"])).Any())
            {
                savior["in_deck"] = true;
            }

            if (tapSaviorData != null)
            {
                Int64 id = Convert.ToInt64(tapSaviorData["user_savior_id"]);

                if (Convert.ToInt64(savior["user_savior_id"]) == id)
                {
                    savior["is_selected"] = true;
                }
            }
        }

        var mmat = GameManager.GetSql("get_mix_material", null, "order by mix_material_id");

        foreach (Hashtable mat in mmat)
        {
            mat["is_material"] = true;
            mat["in_deck"] = false;
            // Materials reuse the user_savior_id key, so code that reads that key works for both
            // kinds of entry.
            mat["user_savior_id"] = mat["user_mix_material_id"];
            mat["favorite"] = 0;
            mat["prisoner"] = 0;
            mat["is_selected"] = false;

            newList.Add(mat);
        }

        return newList;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        Hashtable data = list[i];

        ListBtnIconSaviorSelect listBtnIcon = btn.GetComponent<ListBtnIconSaviorSelect>();

        // A selected entry is the slot's current savior, so it is listed first.
        if ((bool)data["is_selected"])
        {
            // In deck 1, slot 1, the current savior is locked; every other slot gets a release
            // button instead.
            if ((int)tapBtnData["deck_id"] == 1 && (int)tapBtnData["disp_order"] == 1)
            {
                listBtnIcon.LayerListBtnMask.SetActive(true);
                listBtnIcon.LayerNotChoiceTxt.SetActive(true);

                btn.GetComponent<Button>().interactable = false;
            }
            else
            {
                listBtnIcon.LayerSaviorListBtnReleaseBtn.SetActive(true);

                Button SaviorReleaseButton = listBtnIcon.LayerSaviorListBtnReleaseBtn.GetComponent<Button>();

                SaviorReleaseButton.onClick.AddListener(() =>
                {
                    listBtnIcon.OnButtonRelease();
                });
            }
        }
        else if ((bool)data["in_deck"])
        {
            listBtnIcon.LayerListBtnMask.SetActive(true);
            listBtnIcon.LayerNotChoiceTxt.SetActive(true);
            listBtnIcon.GetComponent<Button>().interactable = false;
        }

        // Materials are always masked and disabled on this screen, whatever the flags above set.
        if ((bool)data["is_material"])
        {
            SaviorFunction.setMaterialInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);

            listBtnIcon.LayerListBtnMask.SetActive(true);
            listBtnIcon.LayerNotChoiceTxt.SetActive(true);
            btn.GetComponent<Button>().interactable = false;
        }
        else
        {
            setButtonInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);
        }

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;

        ListBtnIconSaviorSelect script = btn.GetComponent<ListBtnIconSaviorSelect>();

        script.Init(this, i);
        script.SetSaviorData(list[i]);

        // Button names are 1-based, so index 0 becomes SaviorListBtn1.
        btn.name = "SaviorListBtn" + (i + 1);
    }

    public override void OnBtnTap(int id)
    {
        onclick(list[id]);
        GetComponent<ChangeSavior>().PartyMemberPage();
    }

    public override void OnBtnLong(int id)
    {
        GetComponent<ChangeSavior>().SaviorDetailPage(list[id]);
    }

    /// <summary>
    /// Does the same as a tap: the entry goes to onclick and the party member page is shown again.
    /// </summary>
    public override void OnBtnRelease(int id)
    {
        onclick(list[id]);
        GetComponent<ChangeSavior>().PartyMemberPage();
    }
}
