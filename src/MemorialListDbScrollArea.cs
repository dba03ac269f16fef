/*
 * Fills reused rows of an infinite scroll grid with areas taken from MemorialMainPanel, deciding
 * each row's lock state by joining the area's stages and quests to the viewed scenarios, and hands
 * the tapped area's Hashtable to the callback given to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// 思い出(ストーリー)のエリア一覧
/// エリアの中のステージかクエストのシナリオを一つでも見ていれば選べる。選んだエリアを onclick に渡す
/// </summary>
public class MemorialListDbScrollArea : SaviorListScroll
{
	public override void Init(Action<Hashtable> onclick)
	{
		this.onclick = onclick;
		list = GameObject.Find("Canvas").GetComponent<MemorialMainPanel>().areaDataMst;

		// max fixes the row count at Init; OnUpdateItem hides any index at or past it.
		max	= list.Count;
		GetComponent<InfiniteScrollGrid>().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		// Any index outside 0 to max-1, such as 5 with five areas, hides the row.
		if (itemCount >= 0 && itemCount < max)
		{
			obj.SetActive(true);
			var main = GameObject.Find("Canvas").GetComponent<MemorialMainPanel>();
			var lockImg = obj.transform.FindChild("LockImg").GetComponent<Image>();
			var maskImg = obj.transform.FindChild("MaskImg").GetComponent<Image>();
			var areaBanner = obj.transform.FindChild("AreaPanel").GetComponent<Image>();
			var areaNum = obj.transform.FindChild("AreaPanel/AreaNumber").GetComponent<Text>();
			var areaName = obj.transform.FindChild("AreaPanel/AreaName").GetComponent<Text>();

			// The row is locked on every update, so a reused object that showed an open area does
			// not stay open for a locked one.
			obj.GetComponent<Button>().interactable = false;
			areaBanner.gameObject.SetActive(true);
			lockImg.gameObject.SetActive(true);
			maskImg.gameObject.SetActive(true);

			areaNum.text = "AREA " + list[itemCount]["area_id"].ToString();
			areaName.text = list[itemCount]["area_name"].ToString();

			// エリアのステージとクエスト
			List<Hashtable> stageData = main.stageDataMst.Where(data => Convert.ToInt32(data["area_id"]) == Convert.ToInt32(list[itemCount]["area_id"])).ToList();
			// Quests join to the area only through the stage_id of the area's stages; ids go
			// through Convert.ToInt32 so boxed values of different numeric types still compare
			// equal.
			List<Hashtable> questData = main.questDataMst.Where(data => stageData.Any(stage => Convert.ToInt32(stage["stage_id"]) == Convert.ToInt32(data["stage_id"]))).ToList();

			// 見たシナリオがあればエリア解放
			bool open = main.getScenarioData.Any(scenario =>
				stageData.Any(stage => Convert.ToInt32(scenario["scenario_id"]) == Convert.ToInt32(stage["before_scenario_id"])
					|| Convert.ToInt32(scenario["scenario_id"]) == Convert.ToInt32(stage["after_scenario_id"]))
				|| questData.Any(quest => Convert.ToInt32(scenario["scenario_id"]) == Convert.ToInt32(quest["before_scenario_id"])));

			// Open when any viewed scenario id matches a stage's before or after scenario or a
			// quest's before scenario; for example viewed scenario 12 and a stage with
			// before_scenario_id 12 opens the area.
			if (open)
			{
				obj.GetComponent<Button>().interactable = true;
				lockImg.gameObject.SetActive(false);
				maskImg.gameObject.SetActive(false);
			}

			GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);

			// The row currently showing this area is stored on its entry.
			list[itemCount]["GameObject"] = obj;
			obj.GetComponent<ListBtnIconMemorialSelect>().Init(this, itemCount);

			// Row names are 1-based, so index 0 becomes MemorialAreaBtn1.
			obj.name = "MemorialAreaBtn" + (itemCount + 1);
		}
		else
		{	// 0件状態
			obj.SetActive(false);
		}
	}

	public override void OnBtnTap(int id)
	{
		// id indexes list directly, so it must lie from 0 to max-1.
		onclick(list[id]);
	}
}
