/*
 * Shows one button per governed area. Init loads the GovernanceDetail prefab and starts
 * ExecConsulGeneralDetail. That coroutine sends the ids of local areas whose status is 2 to
 * get_area_governance, rebuilds list from the returned area_data table, and only then calls
 * SetButton. OnCreateList ignores its filter and order arguments and returns that cached list. For
 * each entry, OnCreateButton matches the entry's user_savior_id against local savior rows to draw
 * the leader icon or a placeholder, and gives the row index to the change button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ListPanelDbGovernanceArea : ListPanelDbSaviorSelect{

    // Use this for initialization
    public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null)
    {
        this.header = header;
        this.onret = onret;
        this.onclick = onclick;
        tbtn = (GameObject)Resources.Load("Prefabs/GovernanceDetail", typeof(GameObject));
        // No buttons are created here; they appear only after the coroutine's request succeeds.
        StartCoroutine(ExecConsulGeneralDetail());
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        return list;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        Debug.Log(i);

        var Leader_img = btn.transform.FindChild ("LeaderIconImg").gameObject.GetComponent<Image> ();
        var AreaName_txt = btn.transform.FindChild ("AreaName").gameObject.GetComponent<Text> ();
        var SaviorListBtn = btn.transform.FindChild ("SaviorListBtn").gameObject;
        var ChangeBtn = btn.transform.FindChild ("ChangeBtn").gameObject;

        GameManager.ShowConnecting (false,true);


        // Every savior row is read again for each button, then filtered to the one whose
        // user_savior_id equals the area entry's; when none match, the else branch shows the
        // placeholder sprite.
        List<Hashtable> getSavior = GameManager.GetSql ("get_savior", "ref = 0", null, 0, 0);


        List<Hashtable> mySavior = getSavior.Where (data => Convert.ToInt32 (data ["user_savior_id"]) == Convert.ToInt32 (list [i] ["user_savior_id"])).ToList ();
      
        Leader_img.gameObject.SetActive (true);
       
        if (mySavior.Any ()) {
            // savior_id is stored starting from 1, so the icon path gets it minus one; for
            // example, savior_id 3 with class 2 formats ICON_UNIT_CHARA with 2 and 2.
            var savior_id = (int)mySavior[0]["savior_id"] - 1;

            int dressType = (int)((Hashtable)(mySavior[0]["dress_mst"]))["dress_type"];
            Leader_img.sprite = OHBehaviour.GetSprite (string.Format (OHDefines.ICON_UNIT_CHARA, savior_id, (int)mySavior [0] ["class"]));

            SaviorFunction.setButtonInfo (SaviorListBtn.GetComponent <ListBtnIconSaviorSelect>(), mySavior[0],false);
            setButtonInfo (SaviorListBtn.GetComponent <ListBtnIconSaviorSelect>(), mySavior[0]);

        } else {

            Sprite sp = (Sprite)Resources.Load ("images/ic01000099999", typeof(Sprite));//0桁にできないので999にしてます

            Leader_img.sprite = sp;


        }

        AreaName_txt.text = "エリア"+list [i] ["area_id"].ToString();

        btn.transform.SetParent (layout);
        btn.transform.localScale = Vector3.one;


        //ボタンに情報追加
        ListBtnIconGovernance ChangeBtnComp = ChangeBtn.GetComponent<ListBtnIconGovernance> ();
        // The index i lets the change button report which area row it belongs to.
        ChangeBtnComp.Init (this,i);

        //名前
        btn.name = "SaviorListBtn" + (i+1).ToString();




    }




    /// <summary>
    /// Sets the detail page as the Back target first, then leaves the tap itself to the base class.
    /// </summary>
    public override void OnBtnTap(int id)
    {
        //次のページ遷移時にBackで戻るようにするメソッド
        GameManager.SetBack(GetComponent<ChangeQuest>().GovernanceDetailPage);
        base.OnBtnTap(id);
    }

    IEnumerator ExecConsulGeneralDetail()
    {
        var connection = GameManager.ShowConnecting(true, true);
        var req = new Hashtable();
        var res = new Hashtable();


        List<Hashtable> areaDataList = new List<Hashtable>();
        List<Hashtable> getArea =  GameManager.GetSql("get_area", "ref = 0");
       
        foreach(Hashtable area in getArea) {
            Hashtable areaId = new Hashtable();

            areaId["area_id"] = area["area_id"];

            // Only areas with status 2 are sent, each as a fresh table that holds just area_id.
            if ((int)area["status"] == 2) 
            { 
                areaDataList.Add(areaId);
            }

        }

        req["user_id"] = GameManager.userid;
        req["area_data"] = areaDataList;

        yield return StartCoroutine(
            connection.GetComponent<Connecting>().Ajax("get_area_governance", req,
                r => res = r
            )
        );

        Debug.Log(res["success"]);

        // On failure the dialog's callback hides the connecting indicator and the coroutine ends,
        // so list keeps its earlier contents and no buttons are built.
        if (!(bool)res["success"])
        {
            var dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, num => {
                GameManager.ShowConnecting(false,true);
            }));
            yield break;
        }
        else
        {
            Debug.Log("通信成功");
       
            Hashtable areaData = (Hashtable)res ["area_data"];
            list = new List<Hashtable> ();
            Debug.Log (((Hashtable)res["area_data"]).Keys);


      

            // Entries follow Hashtable key enumeration, which has no defined order, so the buttons
            // are not sorted by area id.
            foreach (string key in (IEnumerable)areaData.Keys) {
                list.Add ((Hashtable)areaData [key]);
            }



        }






        GameManager.ShowConnecting (false, true);

        SetButton (null, null);

    }









}
