/*
 * Lists helper candidates for a quest in two layouts, friends and guests. After Init sets onclick
 * and the SaviorStatus template, ExecGetHelper posts the user and quest ids to the API it is given
 * and flattens supporter_data into list. It then remembers the API name and, after a two-second
 * wait, calls SetButton. SetButton clears both layouts and rebuilds the buttons through
 * CreateButton, which picks each entry's layout from the local friend table, and OnCreateButton,
 * which merges master and owner fields into savior_structure and fills the status texts. A tap
 * passes that structure to onclick and a cancel passes null; both then go back to the party page
 * that matches the stored API name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class ListPanelDbHelperSelect : PartyPanel {

	public 	Transform FriendLayout;
	public 	Transform GuestLayout;
    public GameObject HelperCancelFriend;
    public GameObject HelperCancelGuest;
    private string helperApi;

	// Use this for initialization
	public override void Init (GameObject header , Action onret , Action<Hashtable> onclick = null )
	{
		// header and onret are not stored; only onclick and the template prefab are kept.
		this.onclick = onclick;

        //助っ人呼び出し画面とはちがうので助っ人扱いとしておく
        var sPartyPanel = GetComponent<SaviorPartyPanel>();
        sPartyPanel.HelperChange = true;

		tbtn = (GameObject)Resources.Load ("Prefabs/SaviorStatus", typeof(GameObject));
	}

    /// <summary>
    /// The empty override keeps PartyPanel's Awake from running, since base.Awake is never called.
    /// </summary>
    protected override void Awake()
    {
    }

	public IEnumerator  ExecGetHelper(string helperApi)
	{

		var obj = GameManager.ShowConnecting (true, true);

		var req = new Hashtable();
		var res = new Hashtable();

		res = new Hashtable();

		req = new Hashtable();
		req["user_id"] = GameManager.userid;
        req["quest_id"] = GameManager.quest_id;

		var connectScript = obj.GetComponent<Connecting>();
		yield return StartCoroutine(
			connectScript.Ajax(helperApi , req ,
				r => res = r
				)
			);	
		// On failure, helperApi and list keep their previous values and no buttons are rebuilt.
		if (!(bool)res["success"])
		{
			var dlg = GameManager.ErrorDialog(transform);
			yield return StartCoroutine(dlg.Show("通信が失敗しました" , "一覧に戻る" ,null, null , num =>{
			}));
			GameManager.ShowConnecting(false, true);
			yield break;
		}

        // Stored only after a successful response; OnBtnTap and OnBtnTapCancel navigate only for
        // "get_supporter" and "get_tower_supporter", and for any other name they only fire
        // onclick.
        this.helperApi = helperApi;

        var list = new List<Hashtable>();
        // If supporter_data is of any type other than Hashtable, list stays empty. Entries wrapped
        // in other_user_structure are unwrapped so every row has the same flat shape.
        if (res["supporter_data"].GetType().Name.StartsWith("Hashtable"))
        {
            foreach (DictionaryEntry data in (Hashtable)res["supporter_data"])
            {
                if (((Hashtable)data.Value).ContainsKey("other_user_structure"))
                {
                    list.Add((Hashtable)((Hashtable)data.Value)["other_user_structure"]);
                }else
                {
                    list.Add((Hashtable)data.Value);
                }
            }
        }

        this.list = list;

		//仮wait
		yield return new WaitForSeconds (2.0f);
		


		SetButton(null , null);
	}

	protected override List<Hashtable> OnCreateList (string where , string order) {


        return list;
	}


	protected override void CreateButton()
	{

        for (int i = 0; i < list.Count; i++)
		{
			var btn = Instantiate (tbtn);
			btn.SetActive (true);
          
            // Each row keeps a reference to its own button under the key GameObject.
            list [i] ["GameObject"] = btn;

			// One local get_friend query runs per entry; any matching row sends the button to
			// FriendLayout, and no match sends it to GuestLayout.
			var isFriend = GameManager.GetSql ("get_friend", string.Format("other_user_structure__user_id = {0}" , Convert.ToInt64(list[i]["user_id"]))).Any();

            GetComponent<ClickDecision>().SetAddListener(btn);

            // layout must be set before OnCreateButton, which parents the button to whatever
            // layout holds at that moment.
            layout = getLayout (isFriend);

			OnCreateButton (i , btn);
		}
	}


	protected override void OnCreateButton (int i, GameObject btn)
	{

		// ボタンにセーブされてるキャラクターを入れてます
		var partyBtn = btn.GetComponent <ListBtnIconSaviorStatus>();
        /////////master情報をここで入力
        var saviorData = (Hashtable)list[i]["savior_structure"];
        // First() throws when savior_mst has no row for this savior_id, so every helper needs a
        // master row.
        saviorData["savior_mst"] = GameManager.GetSql("savior_mst", string.Format("savior_id = {0}", Convert.ToInt64(saviorData["savior_id"]))).First();
        saviorData = convertSaviorData(saviorData);
        saviorData["user_id"] = list[i]["user_id"];
        saviorData["nickname"] = list[i]["nickname"];
        saviorData["rank"] = list[i]["rank"];
        saviorData["comment"] = list[i]["comment"];
        // The response key friendid is copied under friend_id.
        saviorData["friend_id"] = list[i]["friendid"];
        saviorData["establishment_date"] = list[i]["establishment_date"];
        saviorData["accessory_data"] = list[i]["accessory_data"];

        //助っ人のダイアログ
        if (Convert.ToInt32(list[i]["user_id"])==0) {
            // A row with user_id 0 is also pushed into SaviorPartyPanel, which is re-initialised
            // with HelperChange turned off.
            var sPartyPanel = GetComponent<SaviorPartyPanel>();
            sPartyPanel.SetHelper(saviorData);
            sPartyPanel.HelperChange = false;
            sPartyPanel.Init(null,null,null);
        }

        ////////savior_structureの中身を出力できるように
        list[i]["savior_structure"] = saviorData;

        setStatusData(partyBtn , saviorData);


		//ボタンの位置とか
		btn.transform.SetParent (layout);
		btn.transform.localPosition = Vector3.zero;
		btn.transform.localScale = Vector3.one;


		//ボタンに情報追加
		ListBtnIconSaviorStatus partyBtnComp = btn.GetComponent <ListBtnIconSaviorStatus>();
		partyBtnComp.Init (this ,i);

		//名前
		btn.name = "SaviorListBtn" + (i+1).ToString();
	}

	private Transform getLayout(bool isFriend)
	{

		return isFriend ? FriendLayout : GuestLayout;
	}


	protected override void SetButton (string where , string order)
	{


		// base.DeleteButton runs twice, once with layout pointing at GuestLayout and once at
		// FriendLayout, so both columns are emptied before rebuilding.
		DeleteButtonHelper();

		// リスト追加
		list = OnCreateList(where , order);

		CreateButton();

		GameManager.ShowConnecting (false, true);
		// Besides hiding the indicator, this destroys any object still named Connecting.
		Destroy (GameObject.Find ("Connecting"));
	}

	protected void DeleteButtonHelper()
	{
		//ゲストレイアウト
		layout = getLayout (false);
		base.DeleteButton ();

		//フレンドレイアウト
		layout = getLayout (true);
		base.DeleteButton ();

	}


	private void setStatusData(ListBtnIconSaviorStatus btnData, Hashtable saviorData)
	{
		//オブジェクト情報
		var SaviorList = btnData.LayerSaviorListBtn;
		var LvData     = btnData.LayerLvImg;
		var NameData   = btnData.LayerNameTxt;
		var StatusData = btnData.LayerStatusImg;
        var SelectData = btnData.LayerSelectTxt;

        //ボタンのデータインスタンス
        ListBtnIconSaviorSelect saviorDataComp = SaviorList.GetComponent<ListBtnIconSaviorSelect>();
        
        //表示データ初期化
        btnData.Reset();
        // Both displays are reset first so values from a previous entry never remain.
        saviorDataComp.Reset();

		if (saviorData != null) 
		{

          
			// The texts below show the values returned by SaviorRevisionStatus, not the raw entry.
			saviorData = GameManager.SaviorRevisionStatus(saviorData,false, true);

			SaviorList.SetActive (true);
			LvData.SetActive (true);
			NameData.SetActive (true);
			StatusData.SetActive (true);

			//名前設定
			NameData.GetComponent<Text> ().text = ((Hashtable)saviorData["savior_mst"])["savior_name"].ToString();
		
			//レベル設定
			LvData.transform.FindChild ("LvTxt 1").GetComponent<Text> ().text = saviorData ["level"].ToString();
			LvData.transform.FindChild ("LvTxt 3").GetComponent<Text> ().text = ((Hashtable)saviorData["savior_mst"])["max_level"].ToString();

			//パラメータ設定
			StatusData.transform.FindChild ("StatusTxt 2").GetComponent<Text> ().text = saviorData["hp"].ToString();
			StatusData.transform.FindChild ("StatusTxt 4").GetComponent<Text> ().text = saviorData["ap"].ToString();
			StatusData.transform.FindChild ("StatusTxt 6").GetComponent<Text> ().text = saviorData["atk"].ToString();
			StatusData.transform.FindChild ("StatusTxt 8").GetComponent<Text> ().text = saviorData["def"].ToString();
			StatusData.transform.FindChild ("StatusTxt 10").GetComponent<Text> ().text = saviorData["agl"].ToString();       
			//命中
			var weaponMst =
				GameManager.GetSql ("weapon_mst",
									"weapon_id = " + Convert.ToInt64(saviorData["weapon_id"]).ToString()).FirstOrDefault();

			// If the fallback row is also missing, First() throws.
			if (weaponMst == null) {
				//武器がなかったらマスターのグーを読み込む
				weaponMst =
					GameManager.GetSql ("weapon_mst",
									    "weapon_id = " + (30000001+10).ToString()).First();
			}
			saviorData ["weapon_mst"] = weaponMst;

			
			float tmpFloat = SaviorFunction.calcHit (   (int)saviorData["dex"],
														(int)saviorData["agl"],
														(int)((Hashtable)saviorData["weapon_mst"])["weapon_type_id"]
													);

            // Hit is shown as at least 1 and otherwise truncated: 0.4 shows "1+" and 57.8 shows
            // "57+".
            if (tmpFloat < 1f)
            {
                tmpFloat = 1f;
            }else
            {
                tmpFloat = (float)Math.Floor(tmpFloat);
            }

			StatusData.transform.FindChild ("StatusTxt 12").GetComponent<Text> ().text = tmpFloat.ToString() + "+";


            //ボタンにデータ設定
            setButtonInfo(saviorDataComp, saviorData);

            saviorDataComp.SetSaviorData(saviorData);


		} 
		else 
		{
			// With no data, the slot shows the select text and the blank sprite.
			SaviorList.SetActive (true);
			SelectData.SetActive (true);

			saviorDataComp.GetComponent<Image> ().sprite = brank;
		}
	
	}


	public override void OnBtnTap(int id)
	{

        // onclick must have been passed to Init; the tapped row's full enriched savior_structure
        // is handed over.
        onclick(((Hashtable)list[id]["savior_structure"]));
        switch (helperApi)
        {
            case "get_supporter":
                GetComponent<ChangeQuest>().BattlePartySelectPageOnBack();
                break;
            case "get_tower_supporter":
                GetComponent<ChangeQuest>().TowerPartySelectPageOnBack();
                break;
        }
    }

    public void OnBtnTapCancel()
    {
        // Passes null instead of a savior_structure, then navigates back in the same way as a
        // normal tap.
        onclick(null);
        switch (helperApi)
        {
            case "get_supporter":
                GetComponent<ChangeQuest>().BattlePartySelectPageOnBack();
                break;
            case "get_tower_supporter":
                GetComponent<ChangeQuest>().TowerPartySelectPageOnBack();
                break;
        }
    }
}
