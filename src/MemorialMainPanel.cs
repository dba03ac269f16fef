/*
 * Loads four master tables through GameManager.SimpleSqlSelect into public lists that the memorial
 * stage list reads. Start does nothing, so the lists stay null until Init is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MemorialMainPanel : MonoBehaviour
{
	public List<Hashtable> questDataMst;
	public List<Hashtable> stageDataMst;
	public List<Hashtable> areaDataMst;
	public List<Hashtable> getScenarioData;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void Init()
	{
		questDataMst = GameManager.SimpleSqlSelect("quest_mst", "stage_id,before_scenario_id,after_scenario_id", null, "order by quest_id", 0, 0);
		// Rows with idx 0 are excluded from both stage and area lists.
		stageDataMst = GameManager.SimpleSqlSelect("stage_mst", "area_id,stage_id,before_scenario_id,after_scenario_id,stage_name", "idx != 0", "order by stage_id", 0, 0);
		areaDataMst = GameManager.SimpleSqlSelect("area_mst", "area_id,area_name", "idx != 0", "order by area_id", 0, 0);
		// These scenario ids are what the stage list matches against to unlock rows.
		getScenarioData = GameManager.SimpleSqlSelect("get_scenario", "scenario_id", null, "order by scenario_id", 0, 0);
	}
}
