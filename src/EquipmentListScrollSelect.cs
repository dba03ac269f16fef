/*
 * Lists owned accessories so the player can pick one for a single slot (equipBtn) of the character
 * held by that slot. Init reads both slot buttons on EquipmentSaviorPanel and puts this slot's
 * accessory first, marked for release. The other slot's accessory comes next, shown as in use,
 * then all the rest, and the list goes to the infinite grid. Tapping an entry opens an
 * EquipmentSelectPanel, whose confirm callback TapEquipButton returns from the page and fills
 * equipBtn; OnReleaseBtnTap empties the slot instead. equipBtn must hold character data before
 * Init runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class EquipmentListScrollSelect : SaviorListScroll {
    public EquipmentDetailBtn equipBtn;
    public EquipmentSaviorPanel  equipSaviorPanel;
    /// <summary>
    /// Clone taken in Init. It is used to spot accessories held by other characters, and is passed
    /// back when the slot is filled or emptied.
    /// </summary>
    private Hashtable saviorData;

    protected MakeList onlist;
    public GameObject equipmentPanelObj;

    public delegate List<Hashtable> MakeList();

    /*------------------------
		Unity Method
	-------------------------*/
    protected override void Start()
    {
        /* 装備選択Prefabを取得 */
        equipmentPanelObj = (GameObject)Resources.Load("Prefabs/EquipmentSelectPanel", typeof(GameObject));

        base.Start();
    }

    /*------------------------
		Unity Method
	-------------------------*/
    void Update() {
       
    }

    /*------------------------
		Init
	-------------------------*/
    public override void Init(Action<Hashtable> onclick = null)
    {
        equipSaviorPanel = GameObject.Find("Canvas").GetComponent<EquipmentSaviorPanel>();
        // A null equipBtn.saviorData throws here, so the slot must first be given character data.
        saviorData = (Hashtable)equipBtn.saviorData.Clone();
        
        /* リストの中身を入れる為に用意 */
        List<Hashtable> executeArray = null;
        executeArray = new List<Hashtable>();

        /* 所持している装備を入手 */
        var arry = GameManager.GetSql("get_accessory");
        //表示確認
        Debug.Log(equipBtn.saviorData["user_savior_id"]);
        //表示するキャラが装備している装備idを取得
        EquipmentDetailBtn eb1 = equipSaviorPanel.equipmentDetail1.GetComponent<EquipmentDetailBtn>();
        // -1 marks an empty slot; e1 and e2 are the user_accessory_id of the first and second
        // slot.
        int e1 = -1;
        if (eb1.equipmentData != null)
        {
            e1 = (int)eb1.equipmentData["user_accessory_id"];
        }

        EquipmentDetailBtn eb2 = equipSaviorPanel.equipmentDetail2.GetComponent<EquipmentDetailBtn>();
        int e2 = -1;
        if (eb2.equipmentData != null)
        {
            e2 = (int)eb2.equipmentData["user_accessory_id"];
        }

        // e3 is the accessory in the slot being edited and e4 is the one in the other slot.
        // Example: the slots hold 12 and 40 and equipBtn holds 40, so 12 doesn't match, giving e3
        // = 40 and e4 = 12. If equipBtn is empty, e3 stays -1 and e4 takes whichever slot is
        // filled, checking the first slot first.
        int e3 = -1;
        int e4 = -1;
        if (equipBtn.equipmentData != null)
        {
            if (e1 == (int)equipBtn.equipmentData["user_accessory_id"])
            {
                e3 = e1;
                e4 = e2;                
            }
            else
            {
                e3 = e2;
                e4 = e1;
            }   
        }
        else
        { 
            if (e1 != -1)
            {
                e4 = e1;
            }        
            else if (e2 != -1)            
            {
                e4 = e2;
            }  
        }

        Hashtable releaseTable = null;
        Hashtable otherTable = null;
        List<Hashtable> otherSaviorList = new List<Hashtable>();
        /* 装着してるかどうかを判定 */        
        foreach (Hashtable sa in arry)
        {

            /* 使ってるキャラのIDを取得して他キャラが装備しているかどうかホ判定 */
            if (Convert.ToInt64(sa["user_savior_id"]) != 0
                    && Convert.ToInt64(sa["user_savior_id"]) != Convert.ToInt64(saviorData["user_savior_id"]))
            {
                sa["otherUse"] = true;
            }
            else
            {
                sa["otherUse"] = false;
            }

            /* リスト作製 */
      
            if ((int)sa["user_accessory_id"] == e3)
            {
                // Clones leave the query rows as they are while flags are added.
                releaseTable = (Hashtable)sa.Clone();
                releaseTable["isReleaseBtn"] = true;
            }
            else if ((int)sa["user_accessory_id"] == e4)
            {
                otherTable = (Hashtable)sa.Clone();
                // Forced to true because this accessory belongs to the same character, so the
                // check above set it false. This masks it and blocks taps.
                otherTable["otherUse"] = true;
                otherTable["isReleaseBtn"] = false;
            }
            else
            {
                Hashtable table = (Hashtable)sa.Clone();
                table["isReleaseBtn"] = false;
                otherSaviorList.Add(table);
            }
        }
        // Order: the release entry, then the other slot's entry, then the rest in query order.
        if (releaseTable != null)
        {
            executeArray.Add(releaseTable);
        }
        if (otherTable != null)
        {
            executeArray.Add(otherTable);
        }

        foreach (Hashtable ot in otherSaviorList)
        {
            executeArray.Add(ot);
        }

        // OnUpdateItem, OnBtnTap and the other handlers read list and max.
        list = executeArray;
		max = executeArray.Count;
		
		GetComponent<InfiniteScrollGrid>().Init(onclick, this);
    }

    /*------------------------
		OnUpdateItem
	-------------------------*/
    public override void OnUpdateItem(int itemCount, GameObject obj)
    {
        // Indexes outside the list hide the cell.
        if (itemCount < 0 || itemCount >= max)
        {
            obj.SetActive(false);
        }
        else
        {
            // Cells are reused, so every overlay is reset and the button made tappable again
            // before this entry's flags turn them back on.
            obj.SetActive(true);
            // OnReleaseBtnTap later uses this stored cell to hide the entry's release label.
            list[itemCount]["GameObject"] = obj;
            /* unitBtnにインデックスを設定する。 */
            InfiniteBtnIconEquipmentSelect btnIconEquipmentSelect = obj.GetComponent<InfiniteBtnIconEquipmentSelect>();

            /* スクリプトのInit */
            btnIconEquipmentSelect.Init(this, itemCount);

            obj.name = "EquipmentListBtn" + (itemCount + 1);

            /* リリースボタンクリック時のリスナーに追加 */
            GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);

            /* 開放テキスト非表示 */
            btnIconEquipmentSelect.LayerRelease.SetActive(false);

            /*------------------------------------
                画像の明るさ変え
            -------------------------------------*/
            /* マスクを非表示 */
            btnIconEquipmentSelect.LayerMask.SetActive(false);

            /* 装備済みテキスト非表示 */
            btnIconEquipmentSelect.LayerEquipTxt.SetActive(false);

            /* ボタンを触れるようにする */
            btnIconEquipmentSelect.GetComponent<Button>().interactable = true;


            /* ボタンアイコンの画像変え */
            Image selectImage = btnIconEquipmentSelect.LayerFrame.GetComponent<Image>();
            btnIconEquipmentSelect.LayerFrame.SetActive(true);

            
            /* 装備の画像を変えたい */
            int accessory_id = (int)list[itemCount]["accessory_id"];
            // Same icon index mapping as EquipmentDetailBtn.Init.
            int Ctarisimin = 0;
            if (accessory_id > 10010)
            {
                Ctarisimin = (accessory_id - 10011) % 30;
            }
            else
            {
                Ctarisimin = accessory_id - 1;
            }
            selectImage.sprite = GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", Ctarisimin));

            Debug.Log(list[itemCount]["user_accessory_id"]);


            if ((bool)list[itemCount]["isReleaseBtn"] == true)
            {
                /* 開放テキスト表示 */
                btnIconEquipmentSelect.LayerRelease.SetActive(true);
            }
            // Entries held by another character, and the other slot's accessory, are masked,
            // labelled as equipped and made untappable.
            if ((bool)list[itemCount]["otherUse"] == true)
            {
                /* マスクを表示 */
                btnIconEquipmentSelect.LayerMask.SetActive(true);

                /* 装備済みテキスト表示 */
                btnIconEquipmentSelect.LayerEquipTxt.SetActive(true);

                /* ボタンを触れないようにする */
                btnIconEquipmentSelect.GetComponent<Button>().interactable = false;
            }
        }
    }
    
    /*------------------------
		ButtonDelegate
	-------------------------*/
    /* ひとつの装備ボタンを押した場合 */
    public override void OnBtnTap(int id)
    {
        //装備確認画面

        //動的に生成：生成
        GameObject copy = Instantiate(equipmentPanelObj);
        /* 親オブジェクトをシーンのCanvasにする */
        Transform tenmp = GameObject.Find("Canvas").transform;
        //座標、値情報を初期化
        copy.transform.SetParent(tenmp, false);
        // The panel is parented to the Canvas with worldPositionStays false. It gets the entry,
        // its index and TapEquipButton, to call when confirmed.
        copy.transform.localScale = Vector3.one;

        /* EquipmentSelectPanelコンポーネントを取得し初期化 */
        copy.GetComponent<EquipmentSelectPanel>().Init(list[id], id, TapEquipButton);

    }

    public override void OnBtnLong(int id)
    {
    }

  
    /* 装備の開放を試みた場合 */
    public void OnReleaseBtnTap(int id) 
    {
        Debug.Log(saviorData);
        // Empties the slot but keeps the character; EquipmentDetailBtn.Init also refreshes that
        // character's status.
        equipBtn.Init(null, saviorData);
        Debug.Log(saviorData);
        /* リストのデータから開放なしにする */
        list[id]["isReleaseBtn"] = false;
        // Needs the cell stored by OnUpdateItem. The entry stays in the list and only its release
        // label is hidden.
        GameObject other_obj = (GameObject)list[id]["GameObject"];
        InfiniteBtnIconEquipmentSelect other_btn = other_obj.GetComponent<InfiniteBtnIconEquipmentSelect>();
        other_btn.LayerRelease.SetActive(false);        
    }

    /* 装備を装備ボタンを押した場合 */
    public void TapEquipButton (int id)
    {
        /* ChangeSaviorにある、装備ページから戻る関数を呼び出します */
        GameObject.Find("Canvas").GetComponent<ChangeSavior>().EquipmentSaviorPageOnBack();

        // Returns from the list page first, then fills the slot. The slot keeps a clone of the
        // entry, including added keys such as GameObject and otherUse.
        equipBtn.Init(list[id], saviorData);
    }
}
