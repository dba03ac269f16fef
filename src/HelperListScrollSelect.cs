/*
 * Lists helper candidates for a quest party in an infinite scroll and reports the chosen one
 * through the onclick callback. ExecGetHelper first adds a cancel entry when the party already has
 * a helper. With isUpdate set, it then fetches supporter data from the given API and sorts it into
 * the static friendList and guestList. Finally it appends clones of one of those lists to list.
 * OnUpdateItem turns each row's savior_structure into display data and setStatusData draws its
 * stats. Taps call onclick, then return to the battle or tower party page chosen by the last API
 * name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

// ヘルパー用list＆infinitescroll
public class HelperListScrollSelect : SaviorListScroll 
{
    public Sprite brank;
    public GameObject HelperCancelFriend;
    public GameObject HelperCancelGuest;


    /// <summary>
    /// Static, and set only after a successful fetch; OnBtnTap and the cancel path read it to pick
    /// the page to return to.
    /// </summary>
    private static string helperApi;
    /// <summary>
    /// Static, so a later call with isUpdate false can rebuild list from the previous fetch without
    /// a request.
    /// </summary>
    public static List<Hashtable> guestList = new List<Hashtable>();
    public static List<Hashtable> friendList = new List<Hashtable>();

    // Init
    public override void Init( Action<Hashtable> onclick = null )
    {
        this.onclick = onclick;
        // Puts the party panel into helper-change mode; OnUpdateItem clears that flag for a row
        // whose user_id is 0.
        SaviorPartyScrollPanel partyMemberContent = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
        partyMemberContent.HelperChange = true;
    }

    /// <summary>
    /// Overrides the base Awake with an empty body, so none of the base Awake logic runs for this
    /// list.
    /// </summary>
    protected override void Awake()
    {
    }

    public IEnumerator ExecGetHelper(string helperApiString, bool isFriend, bool isUpdate)
    {
        GameObject obj = GameManager.ShowConnecting(true, true);
        list = new List<Hashtable>();
        // The cancel entry goes in first, so it takes index 0 whenever a helper is already set.
        if (GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>().HelperSaviorData != null)
        {
            Hashtable cancel = new Hashtable();
            cancel["isCancel"] = true;
            this.list.Add(cancel);
        }
        yield return null;
        if (isUpdate)
        {
            Connecting connection = obj.GetComponent<Connecting>();
            Hashtable data = new Hashtable();
            data["status"] = 0;
            // The static lists are reset only when refetching, so entries from an older response
            // never mix with a new one.
            guestList = new List<Hashtable>();
            friendList = new List<Hashtable>();
            Hashtable req = new Hashtable();
            Hashtable res = new Hashtable();
            res = new Hashtable();
            req = new Hashtable();
            req["user_id"] = GameManager.userid;
            req["quest_id"] = GameManager.quest_id;
            Connecting connectScript = obj.GetComponent<Connecting>();
            yield return StartCoroutine(connectScript.Ajax(helperApiString, req, (r) => { res = r; }));
            // On failure the dialog is shown before the connecting UI closes, and the grid is
            // never initialised.
            if (!(bool)res["success"])
            {
                ErrorDialog2 dlg = GameManager.ErrorDialog(this.transform);
                yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (num) => { }));
                GameManager.ShowConnecting(false, true);
                yield break;
            }
            helperApi = helperApiString;
            // supporter_data is read only when it parsed as a Hashtable; a value of any other type
            // adds no rows.
            if (res["supporter_data"].GetType().Name.StartsWith("Hashtable"))
            {
                foreach (DictionaryEntry helperData in (Hashtable)res["supporter_data"])
                {
                    // Entries with other_user_structure go to friends or guests depending on
                    // establishment_date. Entries without it go straight into list, whatever
                    // isFriend says.
                    if (((Hashtable)helperData.Value).ContainsKey("other_user_structure"))
                    {
                        Hashtable other = (Hashtable)((Hashtable)helperData.Value)["other_user_structure"];
                        Hashtable friend = new Hashtable();
                        if (other.ContainsKey("establishment_date"))
                        {
                            friendList.Add(other);
                        }
                        else
                        {
                            guestList.Add(other);
                        }
                    }
                    else
                    {
                        this.list.Add((Hashtable)helperData.Value);
                    }
                }
            }
        }
        // The clones are shallow: top-level keys that OnUpdateItem sets, such as GameObject, stay
        // out of the static lists, but nested tables are still shared.
        if (isFriend)
        {
            foreach (Hashtable friend2 in friendList)
            {
                this.list.Add((Hashtable)friend2.Clone());
            }
        }
        else
        {
            foreach (Hashtable friend2 in guestList)
            {
                this.list.Add((Hashtable)friend2.Clone());
            }
        }
        yield return null;
        // max must match list before the grid is initialised, since OnUpdateItem bounds indices
        // with it.
        this.max = list.Count;
        base.GetComponent<InfiniteScrollGrid>().Init(this.onclick, this);
    }

    //アイテム更新
    public override void OnUpdateItem(int itemCount, GameObject obj)
    {
        if (itemCount < 0 || itemCount >= max)
        {
            obj.gameObject.SetActive(false);
            return;
        }
        obj.SetActive(true);

        // The cancel row is recognised by its isCancel key and shows only the HelperCancel child.
        // Its listeners are cleared before adding one, so a reused object does not fire twice.
        if (list[itemCount]["isCancel"] != null)
        {
            obj.transform.FindChild("HelperCancel").gameObject.SetActive(true);

            obj.transform.FindChild("HelperCancel").GetComponent<Button>().onClick.RemoveAllListeners();
            obj.transform.FindChild("HelperCancel").GetComponent<Button>().onClick.AddListener(() => this.OnBtnTapCancel());
        }
        else
        {
            obj.transform.FindChild("HelperCancel").gameObject.SetActive(false);
            ListBtnIconSaviorStatus btnData = obj.GetComponent<ListBtnIconSaviorStatus>();
            // After the first draw, savior_structure already holds the converted table stored back
            // below, so conversion runs again on that result.
            Hashtable cloneData = (Hashtable)list[itemCount]["savior_structure"];

            // The master row is looked up by unit_id with ref = 0 and attached before conversion.
            cloneData["savior_mst"] = GameManager.GetSqlOne("savior_mst", string.Format("ref = 0 and unit_id = {0}", cloneData["unit_id"].ToString()), null, 0);

            cloneData = SaviorFunction.convertSaviorData(cloneData);

            // Owner fields from the row are copied onto the converted table, so the one Hashtable
            // later passed to onclick carries both unit and owner data; friendid is stored as
            // friend_id.
            cloneData["user_id"] = list[itemCount]["user_id"];
            cloneData["nickname"] = list[itemCount]["nickname"];
            cloneData["rank"] = list[itemCount]["rank"];
            cloneData["comment"] = list[itemCount]["comment"];
            cloneData["friend_id"] = list[itemCount]["friendid"];
            cloneData["establishment_date"] = list[itemCount]["establishment_date"];
            cloneData["accessory_data"] = list[itemCount]["accessory_data"];

            // A row with user_id 0 is also pushed into the party panel as its helper; the panel is
            // rebuilt and helper-change mode is cleared.
            if (Convert.ToInt32(list[itemCount]["user_id"]) == 0)
            {
                SaviorPartyScrollPanel partyMemberContent = UnityEngine.GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
                partyMemberContent.SetHelper(cloneData);
                partyMemberContent.HelperChange = false;
                partyMemberContent.Init(null);
            }

            list[itemCount]["savior_structure"] = cloneData;

            setStatusData(btnData, cloneData);
            UnityEngine.GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);

            list[itemCount]["GameObject"] = obj;

            ListBtnIconSaviorStatus saviorButtonInfo = obj.GetComponent<ListBtnIconSaviorStatus>();
            saviorButtonInfo.Init(this, itemCount);

            // Object names are 1-based: index 0 becomes SaviorListBtn1.
            obj.name = "SaviorListBtn" + (itemCount + 1);
        }
    }

    //ステータス情報を描画
    private void setStatusData(ListBtnIconSaviorStatus btnData, Hashtable saviorData)
    {
        GameObject saviorpanel = btnData.LayerSaviorListBtn;
        GameObject layerlv = btnData.LayerLvImg;
        GameObject layername = btnData.LayerNameTxt;
        GameObject layerstatus = btnData.LayerStatusImg;
        GameObject layerselect = btnData.LayerSelectTxt;

        ListBtnIconSaviorSelect selectscript = saviorpanel.GetComponent<ListBtnIconSaviorSelect>();

        // Both parts are reset before drawing because grid objects are reused for different rows.
        btnData.Reset();
        selectscript.Reset();

        // Drawing works on a clone, so the corrected stats and the weapon_mst key added below stay
        // off saviorData.
        Hashtable clone = (Hashtable)saviorData.Clone();
        if (clone != null)
        {
            //現在減らされた装備の補正値を引いたステータス値にする
            clone = GameManager.SaviorRevisionStatus(clone, false, true);

            saviorpanel.SetActive(true);
            layerlv.SetActive(true);
            layername.SetActive(true);
            layerstatus.SetActive(true);

            layername.GetComponent<Text>().text = ((Hashtable)clone["savior_mst"])["savior_name"].ToString();
            
            layerlv.transform.FindChild("LvTxt 1").GetComponent<Text>().text = clone["level"].ToString();
            layerlv.transform.FindChild("LvTxt 3").GetComponent<Text>().text = ((Hashtable)clone["savior_mst"])["max_level"].ToString();


            layerstatus.transform.FindChild("StatusTxt 2").GetComponent<Text>().text = clone["hp"].ToString();
            layerstatus.transform.FindChild("StatusTxt 4").GetComponent<Text>().text = clone["ap"].ToString();

            layerstatus.transform.FindChild("StatusTxt 6").GetComponent<Text>().text = clone["atk"].ToString();
            layerstatus.transform.FindChild("StatusTxt 8").GetComponent<Text>().text = clone["def"].ToString();
            layerstatus.transform.FindChild("StatusTxt 10").GetComponent<Text>().text = clone["agl"].ToString();

            // 武器情報の取得
            Hashtable weaponStructure = GameManager.GetSql("weapon_mst", "weapon_id = " + clone["weapon_id"].ToString(), null, 0, 0).FirstOrDefault();
            // An unknown weapon_id falls back to the weapon_mst row with a fixed id, so the hit
            // calculation still gets a weapon type.
            if (weaponStructure == null)
            {
                weaponStructure = GameManager.GetSql("weapon_mst", "weapon_id = " + 30000011, null, 0, 0)[0];
            }

            clone["weapon_mst"] = weaponStructure;

            //命中計算
            float hit = SaviorFunction.calcHit((int)clone["dex"], (int)clone["agl"], (int)((Hashtable)clone["weapon_mst"])["weapon_type_id"]);
            // A hit below 1 shows as 1 and anything else is floored: 0.4 shows "1+", 87.9 shows
            // "87+".
            if (hit < 1.0f)
            {
                hit = 1.0f;                
            }else
            {
                hit = Mathf.Floor(hit);
            }

            layerstatus.transform.FindChild("StatusTxt 12").GetComponent<Text>().text = hit.ToString() + "+";

            SaviorFunction.setButtonInfo(selectscript, clone, false);

            selectscript.SetSaviorData(clone);
        }
        else
        {
            saviorpanel.SetActive(true);
            layerselect.SetActive(true);
            selectscript.GetComponent<Image>().sprite = brank;
        }
    }

    //Btnタップ
    public override void OnBtnTap(int id)
    {
        // Passes the row's converted savior_structure to the caller, then returns to the party
        // page that matches helperApi. Any other API name stays on this page.
        onclick((Hashtable)list[id]["savior_structure"]);

        switch (helperApi)
        {
            case "get_supporter":
                UnityEngine.GameObject.Find("Canvas").GetComponent<ChangeQuest>().BattlePartySelectPageOnBack();
                break;
            case "get_tower_supporter":
                UnityEngine.GameObject.Find("Canvas").GetComponent<ChangeQuest>().TowerPartySelectPageOnBack();
                break;
            default:
                break;
        }
    }

    //取り消しボタンタップ
    public void OnBtnTapCancel()
    {
        GameManager.playSe("se00", "1");
        StartCoroutine(OnBtnTapCancelCo());
    }

    private IEnumerator OnBtnTapCancelCo()
    {
        GameManager.ShowConnecting(true, true);
        // The connecting UI covers the wait for the tap sound; onclick then gets null to report
        // that no helper was chosen.
        yield return StartCoroutine(GameManager.WaitTapSe());

        onclick(null);

        switch (helperApi)
        {
            case "get_supporter":
                UnityEngine.GameObject.Find("Canvas").GetComponent<ChangeQuest>().BattlePartySelectPageOnBack();
                break;
            case "get_tower_supporter":
                UnityEngine.GameObject.Find("Canvas").GetComponent<ChangeQuest>().TowerPartySelectPageOnBack();
                break;
            default:
                break;
        }
            

        GameManager.ShowConnecting(false, true);
    }

}
