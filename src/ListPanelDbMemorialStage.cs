/*
 * Shows the memorial stages of one area as buttons. A stage unlocks when any of its scenarios
 * appear in the player's scenario data, and tapping it starts the BattleStory scene with that
 * stage's scenario ids. Init filters the stage master held by the sibling MemorialMainPanel, loads
 * the MemorialEpicNode prefab into tbtn and then calls SetButton. OnCreateButton stores each
 * stage's sorted scenario ids in the row under "scenario_data", and OnBtnTap later reads that key,
 * so a tap depends on the button having been built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ListPanelDbMemorialStage : ListPanelIcon
{
	
	

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Init ( Hashtable areaData )
	{
		
		// Both sides go through Convert.ToInt32, so ids held as different numeric types still
		// compare equal.
		list = GetComponent<MemorialMainPanel>().stageDataMst.Where(data => Convert.ToInt32(data["area_id"]) == Convert.ToInt32(areaData["area_id"])).ToList();
		tbtn = (GameObject)Resources.Load("Prefabs/MemorialEpicNode", typeof(GameObject));
		SetButton();
	}

	protected override List<Hashtable> OnCreateList ( string where, string order )
	{
		// The where and order arguments are ignored; the list comes from Init, which fills it
		// before SetButton runs.
		return list;
	}

	protected override void OnCreateButton ( int i, GameObject btn )
	{
		MemorialMainPanel main = GetComponent<MemorialMainPanel>();

		Image lockImg = btn.transform.FindChild("LockImg").GetComponent<Image>();
		Image mask = btn.transform.FindChild("MaskImg").GetComponent<Image>();
		Image stagePanel = btn.transform.FindChild("StagePanel").GetComponent<Image>();
		Text stageNumber = btn.transform.FindChild("StagePanel/StageNumber").GetComponent<Text>();
		Text stageName = btn.transform.FindChild("StagePanel/StageName").GetComponent<Text>();

		// Every button starts disabled, locked and masked, and is unlocked below only if at least
		// one scenario id is found.
		btn.GetComponent<Button>().interactable = false;
		stagePanel.gameObject.SetActive(true);
		lockImg.gameObject.SetActive(true);
		mask.gameObject.SetActive(true);

		// Only the last two digits of the stage id are shown, so stage_id 1203 gives "STAGE 3".
		stageNumber.text = "STAGE " + ( (int) list[i]["stage_id"] % 100 ).ToString();
		stageName.text = list[i]["stage_name"].ToString();


		List<Hashtable> getQuest = main.questDataMst.Where( data => Convert.ToInt32( data["stage_id"] ) == Convert.ToInt32( list[i]["stage_id"] )).ToList();

		List<int> scenarioData = new List<int>();

		// Adds the stage's before and after scenario ids only when they appear in getScenarioData;
		// an id listed there twice is added twice.
		foreach ( Hashtable data in main.getScenarioData )
		{
			if ( Convert.ToInt32( data["scenario_id"] ) == Convert.ToInt32( list[i]["before_scenario_id"] ) )
			{
				scenarioData.Add( Convert.ToInt32( data["scenario_id"] ) );
			}

			if ( Convert.ToInt32( data["scenario_id"] ) == Convert.ToInt32( list[i]["after_scenario_id"] ) )
			{
				scenarioData.Add( Convert.ToInt32( data["scenario_id"] ) );
			}
		}

		// The before-scenario of each quest in this stage is also added when getScenarioData holds
		// it.
		foreach ( Hashtable getQuests in getQuest )
		{
			List<Hashtable> getScenario = new List<Hashtable>();
			getScenario = main.getScenarioData.Where( data => Convert.ToInt32( data["scenario_id"] ) == Convert.ToInt32( getQuests["before_scenario_id"] ) ).ToList();

			if ( getScenario.Any() )
			{
				scenarioData.Add( Convert.ToInt32( getQuests["before_scenario_id"] ) );
			}
		}

		if ( scenarioData.Any() )
		{
			btn.GetComponent<Button>().interactable = true;
			lockImg.gameObject.SetActive(false);
			mask.gameObject.SetActive(false);

			scenarioData.Sort();
		}

		// The list is stored even when it is empty, but in that case the button stays
		// non-interactable.
		list[i]["scenario_data"] = scenarioData;

		btn.transform.SetParent(layout, false);
		btn.transform.localScale = Vector3.one;
		ListBtnIconMemorialSelect info = btn.GetComponent<ListBtnIconMemorialSelect>();
		info.Init(this, i);
		btn.name = "SaviorListBtn" + (i + 1);
	}

	public override void OnBtnTap ( int id )
	{
		GameManager.ret_story = 3;
		// The ids reach GameManager.scenario in ascending order because of the earlier Sort.
		GameManager.scenario = (List<int>) list[id]["scenario_data"];
		LoadingLevel.Execution("BattleStory");
	}
}
