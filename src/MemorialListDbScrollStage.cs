/*
 * Builds a scrolling list of stages for one area and decides, row by row, whether each stage can
 * be opened. Init takes the stage master rows whose area_id matches the given area from the
 * MemorialMainPanel on the Canvas, so that panel's lists must already be filled. OnUpdateItem
 * fills one row object and collects scenario ids from the get_scenario rows that match the stage's
 * own before/after scenario ids or those of its quests. The sorted list is stored in that stage's
 * hashtable under "scenario_data". OnBtnTap hands it to GameManager and loads BattleStory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MemorialListDbScrollStage : SaviorListScroll
{
	public void Init(Hashtable areaData)
	{
		list = GameObject.Find("Canvas").GetComponent<MemorialMainPanel>().stageDataMst
				.Where(data => Convert.ToInt32(data["area_id"]) == Convert.ToInt32(areaData["area_id"]))
				.ToList();

		// max bounds OnUpdateItem, so indices outside 0..max-1 hide the row, and an area with no
		// stages hides every row.
		max	= list.Count;
		GetComponent<InfiniteScrollGrid>().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		if (itemCount >= 0 && itemCount < max)
		{
			obj.SetActive(true);
			var main = GameObject.Find("Canvas").GetComponent<MemorialMainPanel>();
			var lock_def = obj.transform.FindChild("LockImg").GetComponent<Image>();
			var mask = obj.transform.FindChild("MaskImg").GetComponent<Image>();
			var panel = obj.transform.FindChild("StagePanel").GetComponent<Image>();
			var stageNumberText = obj.transform.FindChild("StagePanel/StageNumber").GetComponent<Text>();
			var stageNameText = obj.transform.FindChild("StagePanel/StageName").GetComponent<Text>();

			// Each call first puts the row in its locked state: button disabled, lock and mask
			// shown. It is unlocked below only when at least one scenario id was found.
			obj.GetComponent<Button>().interactable = false;
			panel.gameObject.SetActive(true);
			lock_def.gameObject.SetActive(true);
			mask.gameObject.SetActive(true);

			// Only the last two digits of the stage id are shown, e.g. stage_id 1203 gives "STAGE
			// 3". The (int) cast needs the stored value to be a boxed int.
			stageNumberText.text = "STAGE " + ((int)list[itemCount]["stage_id"] % 100).ToString();
			stageNameText.text = list[itemCount]["stage_name"].ToString();

			var questStageData = main.questDataMst.Where(data =>
				Convert.ToInt32(data["stage_id"]) == Convert.ToInt32(list[itemCount]["stage_id"])
			).ToList();

			var questScenarioIdList = new List<int>();

			// Duplicates are kept: if before and after ids are equal, or a quest names the same
			// scenario, the id is added again.
			foreach (var scenarioData in main.getScenarioData)
			{
				if(Convert.ToInt32(scenarioData["scenario_id"]) == Convert.ToInt32(list[itemCount]["before_scenario_id"]))
				{
					questScenarioIdList.Add(Convert.ToInt32(scenarioData["scenario_id"]));
				}
				if(Convert.ToInt32(scenarioData["scenario_id"]) == Convert.ToInt32(list[itemCount]["after_scenario_id"]))
				{
					questScenarioIdList.Add(Convert.ToInt32(scenarioData["scenario_id"]));
				}
			}

			// Each quest of this stage adds the scenario ids whose get_scenario rows match its
			// before or after scenario id.
			foreach (var getQuest in questStageData)
			{
				var scenarioData = new List<Hashtable>();
				scenarioData = main.getScenarioData
					.Where(data =>
						Convert.ToInt32(data["scenario_id"]) == Convert.ToInt32(getQuest["before_scenario_id"]) || 
						Convert.ToInt32(data["scenario_id"]) == Convert.ToInt32(getQuest["after_scenario_id"])
				).ToList();

				foreach (var scenario in scenarioData)
				{
					questScenarioIdList.Add(Convert.ToInt32(scenario["scenario_id"]));
				}
			}

			if (questScenarioIdList.Any())
			{
				obj.GetComponent<Button>().interactable = true;
				lock_def.gameObject.SetActive(false);
				mask.gameObject.SetActive(false);

				// Sorting puts the ids in ascending order, e.g. [305, 301] becomes [301, 305].
				questScenarioIdList.Sort();
			}
			// The list is stored even when empty, so OnBtnTap finds a list for any row; the button
			// stays disabled in that case.
			list[itemCount]["scenario_data"] = questScenarioIdList;

			GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);

			list[itemCount]["GameObject"] = obj;
			var scroller = obj.GetComponent<ListBtnIconMemorialSelect>();
	 		scroller.Init(this, itemCount);

			// Row names are 1-based: itemCount 0 becomes "MemorialStageBtn1".
			obj.name = "MemorialStageBtn" + (itemCount + 1);
		}
		else
		{	// 0件状態
			obj.SetActive(false);
		}
	}

	public override void OnBtnTap(int id)
	{
		// ret_story indexes OHDefines.ret_scene_name, which MovieViewer uses to pick the scene to
		// return to when no scenarios remain.
		GameManager.ret_story = 3;
		GameManager.scenario = (List<int>)list[id]["scenario_data"];
		LoadingLevel.Execution("BattleStory");
	}
}
