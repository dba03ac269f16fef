/*
 * Builds the owned-accessory list for the infinite scroll grid from the local database. For each
 * master accessory it queries the owned copies. Each copy held by a character becomes its own
 * entry flagged is_equipment, and all unheld copies merge into one entry with a count. The total
 * owned count is shown next to GameManager.item_max_num. OnUpdateItem draws each recycled grid
 * cell from list by index, and a tap passes that entry to the callback given to Init.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class EquipmentListDbScroll : SaviorListScroll
{
    public Text possessionText;
    public Text maxPossessionText;

	void Start ()
	{
	}

	void Update ()
	{
	}
	
	public override void Init (Action<Hashtable> onclick = null)
	{
		this.onclick = onclick;	
		List<Hashtable> equipmentList = null;
		
		equipmentList = new List<Hashtable> ();
        int accesoryNum = 0;
        var dataBaseList = GameManager.GetSql("accessory_mst", "ref = 0", "order by accessory_id", 0, 0);

        /* 装備名リスト作成 */
		//取得ループ
		foreach (var dataBase in dataBaseList) {
			Debug.Log ("<color=blue>" + Json.Encode (dataBase) + "</color>");

            //DBの装備名と合致してるものを検索
            var accesoryList = GameManager.GetSql("get_accessory", "ref = 0 and accessory_id = " + ((int)dataBase["accessory_id"]).ToString());

            /* リストは空か確認 */
            Debug.Log("名前：" + dataBase["accessory_name"] + "  個数：" + accesoryList.Count);
            
            /* ない場合はそのまま、あった場合は個数を足しなが足す　　*/
            dataBase["all_num"] = accesoryList.Count;
            // Accessories with no owned copies add no entry. Example: 3 copies with one held by a
            // character give an entry with is_equipment true and num 1, plus an entry with num 2,
            // and add 3 to accesoryNum.
            if(accesoryList.Count > 0)
            {
                // These defaults stay on the merged unheld entry; held clones overwrite both keys.
                dataBase["is_equipment"] = false;
                dataBase["num"] = 0;
                int numIndex = 0;
                foreach(var list in accesoryList)
                {
                    // A nonzero user_savior_id means a character holds this copy; zero means it is
                    // unheld and is only counted.
                    if ((int)list["user_savior_id"] != 0)
                    {
                        Hashtable table = (Hashtable)dataBase.Clone();
                        table["is_equipment"] = true;
                        table["num"] = 1;
                        equipmentList.Add(table);
                        accesoryNum += (int)table["num"];
                    }
                    else
                    {
                        numIndex++;
                    }
                }
                if(numIndex != 0)
                {
                    dataBase["num"] = numIndex;
                    Hashtable table = (Hashtable)dataBase.Clone();
                    equipmentList.Add(table);
                }
                // num is 0 when every copy is held, so this adds only the unheld count, because
                // held copies were added one by one above.
                accesoryNum += (int)dataBase["num"];
            }  
		}
        possessionText.text = accesoryNum.ToString();
        maxPossessionText.text = GameManager.item_max_num.ToString();
        // OnUpdateItem and OnBtnTap read list and max; the grid is set up only after both are
        // filled.
        list = equipmentList;
		max = equipmentList.Count;
		
		GetComponent<InfiniteScrollGrid>().Init(onclick, this);
	}

	/*------------------------
		ScrollItemDelegate
	-------------------------*/
	public override void OnUpdateItem (int itemCount, GameObject obj)
	{
		// Indexes outside the list hide the cell.
		if (itemCount < 0 || itemCount >= max) {
			obj.SetActive (false);		
		} else {
			obj.SetActive (true);	
			InfiniteBtnIconEquipmentSelect btnIconEquipmentSelect = obj.GetComponent<InfiniteBtnIconEquipmentSelect> ();
			
			/*-----------------------------
			  画像変え
			------------------------------*/
			/* ボタンアイコンの画像変え */
			Image selectImage = btnIconEquipmentSelect.LayerFrame.GetComponent<Image> ();
			// Cells are reused for other indexes, so the equipped label, mask and count are reset
			// first, and the branch below turns on only what this entry needs.
			btnIconEquipmentSelect.LayerFrame.SetActive (true);
			
			/* 装備済みテキスト非表示 */
			obj.transform.FindChild ("EquipTxt").gameObject.SetActive (false);
            /* マスクを非表示にする */
            obj.transform.FindChild ("SaviorListBtnMask").gameObject.SetActive (false);
			btnIconEquipmentSelect.NumTxt.SetActive(false);
            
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

            /* 装備してるならアイコンを黒く半透明 */
            if ((bool)list[itemCount]["is_equipment"] == true)
            {
                {
                    /* 装備済みテキスト表示 */
                    obj.transform.FindChild("EquipTxt").gameObject.SetActive(true);

                    /* マスクを表示にする */
                    obj.transform.FindChild("SaviorListBtnMask").gameObject.SetActive(true);
                    
                    btnIconEquipmentSelect.NumTxt.SetActive(false);
                }
            }
            else
            {
                {
                    // Only the merged unheld entry shows its copy count.
                    btnIconEquipmentSelect.NumTxt.SetActive(true);
                    btnIconEquipmentSelect.NumTxt.GetComponent<Text>().text = list[itemCount]["num"].ToString();
                }
            }


            // The entry records the cell that currently shows it under the key GameObject.
            list[itemCount]["GameObject"] = obj;
			
			/* スクリプトのInit */
			btnIconEquipmentSelect.Init(this, itemCount);
			
			obj.name = "SaviorListBtn" + (itemCount + 1);
		}
	}
	
	/*------------------------
		ButtonDelegate
	-------------------------*/
	public override void OnBtnTap (int id)
	{
		// id is the index into list, so the callback passed to Init gets that entry's table.
		onclick (list [id]);		
	}
	
	public override void OnBtnLong (int id)
	{
	}

}
