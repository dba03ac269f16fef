/*
 * Lets the player pick up to eight synthesis materials from owned saviors, excluding the target
 * savior, and optionally from mix materials. The picks are kept in tempCheckList. Init copies
 * SynthesisMainPanel.materialDataList into tempCheckList, builds the list and applies the
 * eight-pick limit. OnCreateList swaps each earlier pick for its matching fresh row, so check
 * marks and later comparisons use current rows. Taps toggle picks and re-apply the limit when the
 * count crosses eight. OkButton writes the picks back to SynthesisMainPanel and calls onclick,
 * while NgButton clears them. SetCheckMark and SelectLimit reach each button through the row's
 * "GameObject" entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ListPanelDbSaviorMaterialSelect : ListPanelDbSaviorSelect
{
	/// <summary>
	/// This is the savior receiving the synthesis, and its user_savior_id is excluded from the
	/// list.
	/// </summary>
	private Hashtable saviorData;
	private List<Hashtable> settedSaviorDataList;
	private int tapBtnId;
	/// <summary>
	/// When true, mix materials are added after the saviors.
	/// </summary>
	private bool isMaterial;
	public GameObject okButton;
	public GameObject ngButton;
    /// <summary>
    /// Records whether the limit is applied, so OnBtnTap calls SelectLimit only when the count
    /// crosses eight.
    /// </summary>
    private bool isSelectLimit;

    // 選んだサーヴァントの情報
    private List<Hashtable> tempCheckList = new List<Hashtable>();

    // Use this for initialization
    void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// リストを初期化します
	/// </summary>
	public void Init(System.Action<Hashtable> onclick, Hashtable saviorData, int tapBtnId, List<Hashtable> settedDataList = null, bool isMaterial = false)
	{
		//選んだサーヴァントの情報代入
		tempCheckList = new List<Hashtable>(GetComponent<SynthesisMainPanel>().materialDataList);
		okButton.SetActive(true);
		ngButton.SetActive(true);
		this.onclick = onclick;
		this.saviorData = saviorData;
		this.settedSaviorDataList = settedDataList;
		this.tapBtnId = tapBtnId;
		this.isMaterial = isMaterial;
		tbtn = (GameObject)Resources.Load("Prefabs/SaviorListBtn", typeof(GameObject));
		SetButton();

        if (tempCheckList.Count == 8)
        {
            isSelectLimit = true;
            // SelectLimit(true) disables and masks every row without not-choice text, then
            // re-enables and unmasks the picked rows so they can still be unchecked. A count above
            // eight matches neither branch and leaves the state unchanged.
            SelectLimit(true);
        }
        else if (tempCheckList.Count < 8)
        {
            isSelectLimit = false;
            SelectLimit(false);
        }
    }

	/// <summary>
	/// リストを作成します
	/// </summary>
	/// <param name="where">WHERE条件</param>
	/// <param name="order">ORDER条件</param>
	/// <returns>サーヴァントと素材の情報</returns>
	protected override List<Hashtable> OnCreateList(string where, string order)
	{
		List<Hashtable> listData = new List<Hashtable>();
		string setWhere = string.Empty;

		if (this.saviorData != null)
		{
			// With no target savior, setWhere stays empty and every owned savior is fetched.
			setWhere = "user_savior_id != " + Convert.ToInt64(this.saviorData["user_savior_id"]);
		}

		//サーヴァントリストを取得
		List<Hashtable> t_saviors = GameManager.GetSql("get_savior", setWhere, "order by user_savior_id");
		
		// Saviors are sorted by level, class and unit_id, all descending. Materials are added
		// later in mix_material_id order, so they always come last.
		listData.AddRange( t_saviors.OrderByDescending((Hashtable data) => (int)data["level"]).ThenByDescending((Hashtable data) => (int)data["class"]).ThenByDescending((Hashtable data) => (int)data["unit_id"]).ToList());

		//編成情報をDBから取得
		List<Hashtable> t_deckData = GameManager.GetSql("get_deck", null, "order by disp_order");

		//サーヴァントに編成中かどうかのフラグを付けます
		foreach (Hashtable savior in listData)
		{	
			// is_material false routes the row to setButtonInfo and enables the favorite-lock
			// check.
			savior["is_material"] = false;

			if (t_deckData.Where(data => Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(savior["user_savior_id"])).Any())
			{	
				savior["in_deck"] = true;
			}
			else
			{
				savior["in_deck"] = false;
			}
		}
			
		if (isMaterial == true)
		{
			//合成マテリアルリストを取得
			List<Hashtable> getMaterial = GameManager.GetSql( "get_mix_material", null, "order by mix_material_id");

			foreach ( Hashtable material in getMaterial )
			{
				//listDataに挿入するためにハッシュテーブルを形成する
				material[ "is_material" ] = true;
				material[ "in_deck" ] = false;
				// Material rows get the same key field that savior rows carry.
				material[ "user_savior_id" ] = material[ "user_mix_material_id" ];
				listData.Add( material );
			}
		}

		// Each earlier pick is replaced by the first listData row that IsSameItem matches. The [0]
		// index requires a match for every pick, and after this tempCheckList holds rows of the
		// new list.
		List<Hashtable> tempTempList = new List<Hashtable>();
		List<Hashtable> tempList = new List<Hashtable>();

        // 選んだ素材を選択状態にしておく
        foreach (Hashtable oldList in tempCheckList)
        {
            // サーヴァントからチェックをつけていた素材と同じIDのものをピックアップする
            tempTempList = listData.Where(data => SaviorFunction.IsSameItem(data, oldList)).ToList();

            // 追加
            tempList.Add(tempTempList[0]);
        }

        // 再度枠に入れる
        tempCheckList = new List<Hashtable>(tempList);

        return listData;
	}

	protected override void OnCreateButton(int i, GameObject btn)
	{
        Hashtable tempData = list[i];

        // Saviors get full button info, while mix materials go to SaviorFunction.setMaterialInfo.
        if ((bool)tempData["is_material"] == false)
		{
			setButtonInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);
		}
		else
		{
			setMaterialInfo(btn.GetComponent<ListBtnIconSaviorSelect>(), list[i]);
		}

        ListBtnIconSaviorSelect listBtnIconSaviorSelect = btn.GetComponent<ListBtnIconSaviorSelect>();

		// 使用中のサーヴァントなら選択できない
		if ((bool)tempData["in_deck"] == true)
		{
			// In-deck rows get the mask and not-choice text and are disabled. SelectLimit skips
			// rows whose not-choice text is active, so these stay disabled.
			listBtnIconSaviorSelect.LayerListBtnMask.SetActive(true);
			listBtnIconSaviorSelect.LayerNotChoiceTxt.SetActive(true);
			listBtnIconSaviorSelect.GetComponent<Button>().interactable = false;
		}

		// サーヴァントでロックされているなら選択できない
		if ((bool)tempData["is_material"] == false && (int)tempData["favorite"] == 1)
		{
			// The is_material test comes first, so favorite is read only from savior rows.
			listBtnIconSaviorSelect.LayerLockMark.SetActive(true);
			listBtnIconSaviorSelect.LayerListBtnMask.SetActive(true);
			listBtnIconSaviorSelect.LayerNotChoiceTxt.SetActive(true);
			listBtnIconSaviorSelect.GetComponent<Button>().interactable = false;
		}

        // すでにチェック済みのサーヴァントならチェックマーク付きの状態にする
        if (tempCheckList.Where(data => SaviorFunction.IsSameItem(data, list[i])).Any())
        {
            // Picks carried in from Init appear checked because tempCheckList now holds matching
            // rows.
            SetCheckMark(i, true);
        }
        else
        {
            SetCheckMark(i, false);
        }

		btn.transform.SetParent(layout, false);
		btn.transform.localScale = Vector3.one;
		ListBtnIconSaviorSelect script = btn.GetComponent<ListBtnIconSaviorSelect>();
		script.Init(this, i);
		script.SetSaviorData(list[i]);
		btn.name = "SaviorListBtn" + (i + 1);
	}

	public void setMaterialInfo(ListBtnIconSaviorSelect btn, Hashtable saviorData)
	{
		SaviorFunction.setMaterialInfo(btn, saviorData);
	}

	public override void OnBtnTap(int id)
	{
		// まだチェックしていなければチェックし、チェック済みなら外す
		if (this.tempCheckList.Where(data => SaviorFunction.IsSameItem(data, this.list[id])).Any() == false)
		{
            // For example, with seven picks, tapping an unpicked row makes eight and applies the
            // limit. Tapping a picked row then brings the count back to seven and lifts the limit.
            tempCheckList.Add(list[id]);
            SetCheckMark(id, true);
        }
        else
        {
            tempCheckList.RemoveAll(data => SaviorFunction.IsSameItem(data, this.list[id]));
            SetCheckMark(id, false);
        }

        if (!isSelectLimit && tempCheckList.Count == 8)
        {
            isSelectLimit = true;
            SelectLimit(true);
        }
        else if (isSelectLimit && tempCheckList.Count < 8)
        {
            isSelectLimit = false;
            SelectLimit(false);
        }
    }

	public override void OnBtnLong(int id)
	{
		if ((bool)list[id]["is_material"] == false)
		{
			// A long press opens either the savior detail or the material detail under
			// MainBodyPanel.
			SaviorFunction.CreateSaviorDetail(list[id], GameObject.Find("MainBodyPanel"), false);
		}
		else
		{
			SaviorFunction.CreateMixMaterialDetail(list[id], GameObject.Find("MainBodyPanel"));
		}
	}

	/// <summary>
	/// Every release passes the tapped row to onclick, whether or not the tap checked or unchecked
	/// it.
	/// </summary>
	public override void OnBtnRelease(int id)
	{
		//レリーズ後
		onclick(list[id]);
	}

	private void SetCheckMark(int id, bool isCheck)
	{
		((GameObject)list[id]["GameObject"]).GetComponent<ListBtnIconSaviorSelect>().LayerSaviorListBtnCheckBox.SetActive(isCheck);
	}

	public void OkButton()
	{
		//選択されているサーヴァントを変数に格納
        this.GetComponent<SynthesisMainPanel>().materialDataList = new List<Hashtable>(tempCheckList);
        // onclick receives the first row of the list, so the list must not be empty here.
        onclick(list[0]);
	}

	/// <summary>
	/// 連携キャンセル処理
	/// </summary>
	public void NgButton ()
	{
        //選択されているサーヴァントをリセットする
        tempCheckList = new List<Hashtable>();

		//全件リセットさせる(ListBtnの責任)
		for (int i = 0; i < list.Count; i++)
		{
			// Clears the check mark on every row, not only on the rows that were picked.
			SetCheckMark(i, false);
		}

        isSelectLimit = false;
        // SelectLimit(false) re-enables and unmasks every row without not-choice text, so in-deck
        // and favorite rows remain disabled.
        SelectLimit(false);
	}

    /// <summary>
    /// 最大選択数
    /// </summary>
    public void SelectLimit(bool isLimit)
    {
        // 選択不可
        foreach (Hashtable data in list)
        {
            // アクティブ化していないものは選択可
            if (!((GameObject)data["GameObject"]).GetComponent<ListBtnIconSaviorSelect>().LayerNotChoiceTxt.activeSelf)
            {
                ((GameObject)data["GameObject"]).GetComponent<Button>().interactable = !isLimit;
                ((GameObject)data["GameObject"]).GetComponent<ListBtnIconSaviorSelect>().LayerListBtnMask.SetActive(isLimit);
            }
        }

        // 選択中は選択可能
        foreach (Hashtable data in tempCheckList)
        {
            ((GameObject)data["GameObject"]).GetComponent<Button>().interactable = true;
            ((GameObject)data["GameObject"]).GetComponent<ListBtnIconSaviorSelect>().LayerListBtnMask.SetActive(false);
        }
    }
}
