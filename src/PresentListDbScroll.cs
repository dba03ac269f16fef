/*
 * Shows one page of present box rows in an infinite scroll grid; each reused row is filled from
 * its Hashtable, and a tap starts a single receive request as a coroutine on ChangeDataBase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレゼント一覧 (表示中のページの分)
/// 行は get_presentbox の1件 (data_type, data_id, data_num, expire)。行のタップでその1件だけを受け取る (一括は ChangeDataBase.ReceiveDialogPage3)
/// </summary>
public class PresentListDbScroll : SaviorListScroll
{
	public void Init(List<Hashtable> presentList)
	{
		list = presentList;
		// max fixes the row count at Init; any index at or past it, or below 0, hides the row.
		max = list.Count;

		GetComponent<InfiniteScrollGrid> ().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		if (itemCount < 0 || itemCount >= max){
			obj.SetActive(false);
		}else{
			obj.SetActive(true);
			Hashtable present = list[itemCount];
			int dataType = Convert.ToInt32(present["data_type"]);
			int dataId = Convert.ToInt32(present["data_id"]);

			obj.transform.FindChild("IconImg").GetComponent<Image>().sprite = GameManager.GetDataIcon(dataType, dataId);
			obj.transform.FindChild("NameTxt").GetComponent<Text>().text = GameManager.getDataName(dataType, dataId);
			// The count is prefixed with a multiplication sign, for example data_num 3 shows as
			// ×3.
			obj.transform.FindChild("NumTxt").GetComponent<Text>().text = "×" + Convert.ToInt32(present["data_num"]);
			//受取期限
			obj.transform.FindChild("LimitTxt").GetComponent<Text>().text = GameManager.UnixTime.FromUnixTime(Convert.ToInt64(present["expire"])).ToString("yyyy/MM/dd HH:mm");

			// The row object now showing this present is stored on its entry.
			list [itemCount] ["GameObject"] = obj;
			obj.GetComponent<InfiniteBtnIconSavior>().Init(this, itemCount);
			obj.name = "PresentListNode" + (itemCount + 1);
		}
	}

	public override void OnBtnTap(int id){
		Hashtable prm = new Hashtable();
		Hashtable present = new Hashtable();
		// Only the present's id is sent; present_data is a list even for one present.
		present["present_id"] = list[id]["id"];
		prm["present_data"] = new List<Hashtable> { present };
		ChangeDataBase changeDataBase = GameObject.Find("Canvas").GetComponent<ChangeDataBase>();
		// The coroutine runs on ChangeDataBase, so it belongs to that component rather than to
		// this scroll.
		changeDataBase.StartCoroutine(changeDataBase.receivePresentbox(prm));
	}

	/// <summary>
	/// Long presses do nothing in this list.
	/// </summary>
	public override void OnBtnLong(int id){
	}
}
