/*
 * Shows memorial areas from MemorialMainPanel.areaDataMst as banner nodes that start locked.
 * MemorialMainPanel on the same GameObject must already hold area, stage, quest and scenario data,
 * since OnCreateList and OnCreateButton read them directly. An area is unlocked when the player's
 * scenario data contains the before or after scenario of one of its stages, or the before scenario
 * of a quest in those stages.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class ListPanelDbMemorialArea : ListPanelIcon
{
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 一覧初期化
	/// </summary>
	/// <param name="onret">戻るボタンが押されたら呼ばれる</param>
	/// <param name="onclick">項目をタップしたら呼ばれる</param>
	public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null)
	{
		this.header		= header;
		this.onret		= onret;
		this.onclick	= onclick;
		this.mode		= mode;
		this.onlist		= onlist;
		tbtn = (GameObject)Resources.Load("Prefabs/MemorialEpicNode", typeof(GameObject));	

		SetButton(null , null);
	}

	override protected List<Hashtable> OnCreateList (string where , string order) {
		// list becomes the panel's own List object, not a copy.
		list = base.GetComponent<MemorialMainPanel>().areaDataMst;

		return list;
	}

	protected override void OnCreateButton (int i , GameObject btn)
	{
		var MemPanel = base.GetComponent<MemorialMainPanel> ();

		Image LockImg = btn.transform.FindChild ("LockImg").GetComponent<Image>();
		Image MaskImg = btn.transform.FindChild ("MaskImg").GetComponent<Image>();

		Image AreaBanner     = btn.transform.FindChild ("AreaPanel").GetComponent<Image>();	//バナー
		Text  AreaNum        = btn.transform.FindChild ("AreaPanel/AreaNumber").GetComponent<Text>();//アラビア数字
		Text  AreaName       = btn.transform.FindChild ("AreaPanel/AreaName").GetComponent<Text>();//エリア名

		// Nodes start disabled, locked and masked; only an unlocked area turns these back.
		btn.GetComponent<Button>().interactable = false;

		//名前
		AreaBanner.gameObject.SetActive (true);
		LockImg.gameObject.SetActive (true);
		MaskImg.gameObject.SetActive (true);

		AreaNum.text   = "AREA " + list[i]["area_id"].ToString();
		AreaName.text =  list [i]["area_name"].ToString ();


		//リスト中検索
		List<Hashtable> shareStageData = MemPanel.stageDataMst.Where(data => Convert.ToInt32(data["area_id"]) == Convert.ToInt32(list[i]["area_id"])).ToList();

		List<Hashtable> ScenarioData = new List<Hashtable>();

		// Collects every quest of every stage in this area for the second unlock check.
		foreach(Hashtable getStage in shareStageData) {

			List<Hashtable> getQuest = MemPanel.questDataMst.Where(data => Convert.ToInt32(data["stage_id"]) == Convert.ToInt32(getStage["stage_id"])).ToList();

			foreach( Hashtable getOne in getQuest) {

				ScenarioData.Add(getOne);
			
			}

		}



		//エリア解放しているかテスト
		bool FlashFlag = false;
		// First check: any seen scenario equal to a stage's before_scenario_id or
		// after_scenario_id unlocks the area; the inner break plus the FlashFlag check end both
		// loops on the first match.
		foreach (Hashtable getBefore in MemPanel.getScenarioData) {
			foreach (Hashtable getStage in shareStageData) {
				if (Convert.ToInt32 (getBefore ["scenario_id"]) == Convert.ToInt32 (getStage ["before_scenario_id"]) 
				    || Convert.ToInt32 (getBefore ["scenario_id"]) == Convert.ToInt32 (getStage ["after_scenario_id"])
				    
				    ) {
				
					FlashFlag = true;
					break;
				}
			}
			if (FlashFlag) {
				break;
			}
		}
		// Second check, run only when the first fails: a quest whose before_scenario_id is among
		// the seen scenarios also unlocks the area; for example, a quest with before_scenario_id
		// 12 unlocks it when scenario 12 is present.
		if (!FlashFlag) {
			foreach (Hashtable getQuest in ScenarioData) {
				var  parseData = MemPanel.getScenarioData.Where(data => Convert.ToInt32(data["scenario_id"]) == Convert.ToInt32(getQuest["before_scenario_id"])).ToList();

			    if(parseData.Any ()) {
					FlashFlag = true;
					break;
				}
			}
		}

		if (FlashFlag) {
			btn.GetComponent<Button>().interactable = true;
			LockImg.gameObject.SetActive (false);
			MaskImg.gameObject.SetActive (false);
		}


		//ボタンの位置とか
		btn.transform.SetParent (layout , false);
		btn.transform.localScale = Vector3.one;	

		//ボタンに情報追加
		ListBtnIconMemorialSelect partyBtnComp = btn.GetComponent <ListBtnIconMemorialSelect>();
		// The index i ties the node to its list row.
		partyBtnComp.Init (this ,i);

		//名前
		btn.name = "SaviorListBtn" + (i+1).ToString();

	}
			

}
