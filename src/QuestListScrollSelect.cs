/*
 * Lists the quests of GameManager.stage_id in a recycled scroll grid. Init numbers the quest_mst
 * rows from 1 in quest_id order and adds each one's get_quest status, or 0 when there is none,
 * before handing the list to InfiniteScrollGrid. OnUpdateItem fills whichever row object the grid
 * gives for an index, and OnBtnTap passes the tapped row's idx to ChangeQuest.OnSelQuest.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 選んだステージ(GameManager.stage_id)のクエスト一覧
/// 行は quest_mst に番号(num)と get_quest のクリア状態(status)を付けたもの。タップしたクエストは OnSelQuest で始める
/// </summary>
public class QuestListScrollSelect : SaviorListScroll
{
	public void Init()
	{
		List<Hashtable> quests = GameManager.GetSql("quest_mst", "stage_id = " + GameManager.stage_id, "order by quest_id");

		int questNo = 1;
		foreach (Hashtable quest in quests)
		{
			// The number is the position in this list, so the third quest by quest_id shows
			// "no.3".
			quest["num"] = questNo++;
			Hashtable getQuest = GameManager.GetSqlOne("get_quest", "ref = 0 and quest_id = " + quest["quest_id"]);
			quest["status"] = (getQuest != null) ? getQuest["status"] : 0;
		}

		list = quests;
		max = list.Count;

		GetComponent<InfiniteScrollGrid>().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		// Indices outside the list hide the recycled row instead of filling it.
		if (itemCount < 0 || itemCount >= max) {
			obj.SetActive(false);
			return;
		}

		obj.SetActive(true);
		ChangeQuest changeQuest = GameObject.Find("Canvas").GetComponent<ChangeQuest>();
		obj.transform.FindChild("TitleTxt").GetComponent<Text>().text = list[itemCount]["quest_name"].ToString();
		obj.transform.FindChild("EnergyImg/EnergyTxt").GetComponent<Text>().text = list[itemCount]["dec_act"].ToString();
		obj.transform.FindChild("DifficultyImg/DifficultyTxt").GetComponent<Text>().text = changeQuest.setDifficulty((int)list[itemCount]["difficulty"]);
		obj.transform.FindChild("NumberLabel/SceneTxt").GetComponent<Text>().text = "no." + list[itemCount]["num"].ToString();
		// クリア済み (get_quest の status 2)
		obj.transform.FindChild("ClearImg").gameObject.SetActive(Convert.ToInt32(list[itemCount]["status"]) == 2);

		GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);
		// The data row keeps a reference to the object now showing it.
		list[itemCount]["GameObject"] = obj;
		obj.GetComponent<ListBtnIconEventQuest>().Init(this, itemCount);
		obj.name = "SaviorListBtn" + (itemCount + 1).ToString();
	}

	public override void OnBtnTap(int id)
	{
		GameObject.Find("Canvas").GetComponent<ChangeQuest>().OnSelQuest((int)list[id]["idx"]);
	}
}
