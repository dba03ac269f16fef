/*
 * Drives a tower-event quest screen built on the infinite scroll base. Init finds the stage whose
 * start and end times bracket the current Unix time, then either sends the player to a pre-stage
 * story scene or rebuilds one node per quest of that stage. Each node is marked locked, unlocked
 * or current from the player's tower-quest rows. ChangeDetail fills the detail panel and records
 * questData and selectId, which QuestStartButton later reads, and TowerQuestBtn calls it on taps.
 * Update shows a countdown to the stage end once getStageMst is filled, and FirstRewardPopCreate
 * builds a first-clear reward popup from GameManager.finish_quest.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class TowerEventPanel : InfiniteScroll 
{
	[SerializeField] private ChangeQuest 		changeQuest;
	[SerializeField] private Transform 			towerEventMainImg;
	[SerializeField] private RectTransform 		scrollPanel;
	[SerializeField] private GameObject 		FirstRewardPop;
	[SerializeField] private Sprite 			offNode;
	[SerializeField] private Sprite 			nomalNode;
	[SerializeField] private Sprite 			onNode;
	public Button 			startButton;
	public RectTransform	selectNode;

	public 	Text 	stageTimer;
	public 	float 	timeCount;

	/// <summary>
	/// Quest rows of the active stage in idx order; a node's id and ChangeDetail's argument are
	/// indices into this list.
	/// </summary>
	private List<Hashtable> 	list 		= new List<Hashtable>();
	/// <summary>
	/// questData and selectId are set together by ChangeDetail and read by QuestStartButton.
	/// </summary>
	private Hashtable 			questData 	= new Hashtable();
	private int 				selectId 	= 0;
	/// <summary>
	/// Every node instantiated by OnCreateButton, kept so Init can destroy them before rebuilding.
	/// </summary>
	private List<GameObject> 	nodeList 	= new List<GameObject>();
	/// <summary>
	/// Stages active at the last Init; a non-empty list turns the countdown on, and
	/// QuestStartButton empties it to turn it off.
	/// </summary>
	private List<Hashtable>		getStageMst = new List<Hashtable>();

	protected override void Start()
	{
		stageTimer = GameObject.Find("ResetTxt").GetComponent<Text>();
	}

	protected override void Update()
	{
		base.Update();

		if( getStageMst.Count != 0 )
		{
			// Accumulates frame time so the label is refreshed about once a second; resetting to
			// zero drops any surplus beyond one second.
			timeCount += Time.deltaTime;

			if( timeCount > 1 )
			{
				timeCount = 0;

				int 	nowTime = ( int )GameManager.UnixTime.Now();
				// Seconds left until the first active stage ends, held as a double so the
				// divisions below keep their fractions.
				double 	endTime = ( int )getStageMst[0]["end_date"] - nowTime;

				if( endTime >= 0 )
				{
					// Minutes round up and so can reach 60, which the checks below carry into
					// hours and then days. Example: 86399 seconds gives 0 days, floor(23.9997) =
					// 23 hours and ceil(59.98) = 60 minutes, carried to 24 hours and 0 minutes,
					// then to 1 day and 0 hours.
					double 	Days	= Math.Floor( endTime / 60 / 60 / 24 );
					double 	Hours	= Math.Floor( endTime / 60 / 60 % 24 );
					double 	Minutes	= Math.Ceiling( endTime / 60 % 60 );

					if( Minutes >= 60 )
					{
						Hours += 1;
						Minutes = 0;
					}
					if( Hours >= 24 )
					{
						Days += 1;
						Hours = 0;
					}

					string tmp = string.Format( "リセットまで" + ( int )Days + "日" + ( int )Hours + "時間" + ( int )Minutes + "分" );
					
					stageTimer.GetComponent<Text>().text = tmp;
				}
				else
				{
					// Once the end time has passed, the label stays at zero instead of showing
					// negative values.
					stageTimer.GetComponent<Text>().text = "リセットまで" + 0 + "日" + 0 + "時間" + 0 + "分";
				}
			}
		}
	}

	public void Init()
	{
		// Restores the start button's enabled look, which a tap on a locked node may have switched
		// off.
		startButton.interactable = true;
		startButton.transform.FindChild( "OnText" ).gameObject.SetActive( true );
		startButton.transform.FindChild( "OffText" ).gameObject.SetActive( false );

		getStageMst = CheckTowerEvent();

		if( getStageMst.Count != 0 )
		{
			// A non-zero before_scenario_id whose scenario has no row with a status key sends the
			// player to the BattleStory scene first, returning to TowerStageSelParty; in that case
			// no list is built.
			int scenarioId 	= ( int )getStageMst[0]["before_scenario_id"];
			
			if( scenarioId != 0 )
			{
				Hashtable sindOrKome = GameManager.GetSqlOne( "get_scenario", "scenario_id = " + scenarioId );
				
				if( sindOrKome == null || !sindOrKome.ContainsKey( "status" ) )
				{
					GameManager.scenario = new List<int>();
					GameManager.scenario.Add( scenarioId );
					GameManager.ret_story   = 1;
					GameManager.BackContents = "TowerStageSelParty";
					GameManager.quest_data   = questData;
					
					LoadingLevel.Execution( "BattleStory" );
					return;
				}
			}
			
			// Old nodes are destroyed and the base scroll state is reset before OnCreateList, so a
			// rebuild starts from item zero at the starting position.
			foreach( var node in nodeList )
			{
				Destroy( node );
			}
			nodeList.Clear();
			
			m_currentItemNo 			= 0;
			m_diffPreFramePosition 		= 0.0f;
			base.transform.localPosition = new Vector2( 0.0f, -1920 - ItemScale );
			m_itemList = new List<RectTransform>();
			
			OnCreateList( getStageMst[0] );
		}
	}

	public void OnCreateList( Hashtable towerStage )
	{
		// Clearing selectNode lets OnCreateButton pick the first current node as the highlighted
		// one.
		selectNode 	= null;
		list 	= GameManager.GetSql( "tower_quest_mst", "stage_id = " + towerStage[ "stage_id" ], "order by idx" );
		
		OnCreateButton();
	}

	public void OnCreateButton()
	{
		// Gathers every setup component on this object so that each created item, and then the
		// finished list, is passed to them.
		var infiniteScrollSetups 	= this.GetComponents<MonoBehaviour>().Where(item => item is IInfiniteScrollSetup).Select(item => item as IInfiniteScrollSetup).ToList();
		var scrollRect 				= this.GetComponentInParent<ScrollRect>();
		
		scrollRect.horizontal 		= direction == Direction.Horizontal;
		scrollRect.vertical 		= direction == Direction.Vertical;
		scrollRect.content 			= this._RectTransform;
		
		m_ItemBase.gameObject.SetActive( false );
		
		// The player's tower-quest rows; a quest at list index k counts as unlocked when more than
		// k rows exist.
		List<Hashtable> 	questState 	= GameManager.GetSql( "get_tower_quest", null, "order by quest_id" );
		
		// checkComp is the index of the newest unlocked quest, which becomes the current one. With
		// no rows it stays 0, so the first quest is always treated as current. Example: 3 rows
		// give checkComp 2, so indices 0 to 2 unlock and index 2 is highlighted.
		int checkComp = questState.Count;
		
		if( checkComp != 0 )
		{
			checkComp -= 1;
		}
		
		m_instantateItemCount 	= list.Count;
		int panelTotal 			= 12;
		int repral 				= 0;
		
		// The whole quest list is laid out repeatedly until at least panelTotal slots are filled.
		// Example: 5 quests give passes at slots 0-4, 5-9 and 10-14, so repral and the final item
		// count become 15. An empty list creates nothing.
		while( repral < panelTotal && m_instantateItemCount > 0 )
		{
			// Quest indices run backward within each pass: item i shows quest count-1-i, so the
			// last quest sits at the first slot.
			int Un_LockCheck = m_instantateItemCount - 1;

			for ( int i = 0; i < m_instantateItemCount; i++ )
			{
				var item 			= Instantiate(m_ItemBase);
				nodeList.Add( item.gameObject );
				
				item.SetParent ( transform, false );
				item.name 			= i.ToString ();
				// The slot offset i + repral places each repeated pass after the earlier ones; the
				// zero-valued direction stacks items downward by ItemScale, and any other lays
				// them out to the right.
				item.anchoredPosition = (int)direction == 0 ? new Vector2 ( 0f, -ItemScale * ( i + repral ) ) : new Vector2 ( ItemScale * ( i + repral ), 0f );
				
				m_itemList.Add ( item );
				item.gameObject.SetActive ( true );
				
				foreach ( IInfiniteScrollSetup infiniteScrollSetup in infiniteScrollSetups )
				{
					infiniteScrollSetup.OnUpdateItem( i, item.gameObject );
				}
				
				Image 	clearImg 		= item.transform.FindChild( "ClearImg" ).GetComponent<Image>();
				Image 	lockImg 		= item.transform.FindChild( "LockImg" ).GetComponent<Image>();
				Image 	itemBaseImg 	= item.transform.FindChild( "ItemBaseImg" ).GetComponent<Image>();
				Button 	clickImg 		= item.transform.FindChild( "ClickImg" ).GetComponent<Button>();
				Text 	stateTxt 		= item.transform.FindChild( "StateTxt" ).GetComponent<Text>();
				
				stateTxt.gameObject.SetActive( true );
				
				// Locked nodes use the off sprite and hide the clear mark. Unlocked ones keep the
				// item base's own sprite and hide the clear mark unless the row's status is 2.
				if( questState.Count <= Un_LockCheck )
				{
					lockImg.gameObject.SetActive( true );
					
					stateTxt.text 			= "LOCK";
					itemBaseImg.sprite 		= offNode;
					clearImg.gameObject.SetActive( false );
				}
				else
				{
					lockImg.gameObject.SetActive( false );
					stateTxt.text 			= "UNLOCK";
					
					if( ( int )questState[ Un_LockCheck ]["status"] != 2 )
					{
						clearImg.gameObject.SetActive( false );
					}
				}
				
				// The current quest is forced unlocked with the normal sprite. Only its first copy
				// becomes selectNode with the on sprite, while ChangeDetail runs again for every
				// copy with the same index.
				if( Un_LockCheck == checkComp )
				{
					lockImg.gameObject.SetActive( false );
					stateTxt.text 			= "UNLOCK";
					itemBaseImg.sprite 		= nomalNode;
					
					if( selectNode == null )
					{
						selectNode 				= item;
						itemBaseImg.sprite 		= onNode;
					}
					
					ChangeDetail( checkComp );
				}
				
				// Each node's button gets this panel and its quest index, so a tap can call
				// ChangeDetail.
				TowerQuestBtn towerQuestBtn = item.transform.FindChild ( "ClickImg" ).GetComponent<TowerQuestBtn>();
				towerQuestBtn.Init ( this, Un_LockCheck );
				
				Un_LockCheck--;
			}
			repral += m_instantateItemCount;
			Un_LockCheck = m_instantateItemCount - 1;
		}
		
		// Reports the total slot count, repeats included, to the base scroll.
		m_instantateItemCount = repral;
		
		foreach( IInfiniteScrollSetup infiniteScrollSetup in infiniteScrollSetups )
		{
			infiniteScrollSetup.OnPostSetupItems();
		}
	}

	public List<Hashtable> CheckTowerEvent()
	{
		int 			time 			= Convert.ToInt32( GameManager.UnixTime.Now() );
		List<Hashtable> towerSTageMst	= GameManager.GetSql( "tower_stage_mst" );
		List<Hashtable> stage 			= new List<Hashtable>();
		
		foreach( Hashtable tower_stage_mst in towerSTageMst )
		{
			// Both bounds are strict, so a stage is not active at its exact start or end second.
			if( time > ( int )tower_stage_mst["start_date"] && time < ( int )tower_stage_mst["end_date"] )
			{
				stage.Add( tower_stage_mst );
			}
		}
		
		return stage;
	}

	public void ChangeDetail( int id )
	{
		Text 	title 			= towerEventMainImg.FindChild( "TitleImg/TitleTxt" ).GetComponent<Text>();
		Text 	information 	= towerEventMainImg.FindChild( "InformationImg/InformationTxt" ).GetComponent<Text>();
		Text 	trend 			= towerEventMainImg.FindChild( "TrendImg/TrendTxt" ).GetComponent<Text>();
		Text 	limit 			= towerEventMainImg.FindChild( "LimitImg/LimitTxt" ).GetComponent<Text>();
		Text 	remuneration 	= towerEventMainImg.FindChild( "RemunerationImg/RemunerationTxt" ).GetComponent<Text>();
		Image 	remunerationImg = towerEventMainImg.FindChild( "RemunerationImg/IconImg/Image" ).GetComponent<Image>();
		Image 	supeImg 		= towerEventMainImg.FindChild( "RemunerationImg/IconImg/Mask" ).GetComponent<Image>();
		Text 	actTxt 			= towerEventMainImg.FindChild( "ENImg/ENTxt" ).GetComponent<Text>();
		Text 	enemyTxt 		= towerEventMainImg.FindChild( "WaveImg/WaveTxt" ).GetComponent<Text>();
		
		// id must be a valid index into list; these two fields are what QuestStartButton uses.
		questData 		= list[ id ];
		selectId 		= id;

		title.text 		= questData[ "quest_name" ].ToString();
		information.text= questData[ "description" ].ToString();
		trend.text 		= questData[ "enemy_description" ].ToString();
		limit.text 		= "無し";
		
		// The player's row for this quest, if one exists; a status of 2 shows the mask over the
		// reward icon.
		Hashtable state = GameManager.GetSqlOne( "get_tower_quest", "quest_id = " + questData[ "quest_id" ] );

		// Each first-reward entry overwrites the icon and text, so only the last entry stays
		// visible.
		foreach( Hashtable firstRewardData in ( List<object> )questData["first_reward_data"] )
		{
			remunerationImg.sprite 	= GameManager.GetDataIcon( ( int )firstRewardData["data_type"], ( int )firstRewardData["data_id"] );
			remuneration.text 		= GameManager.getDataName( ( int )firstRewardData["data_type"], ( int )firstRewardData["data_id"] ) + " × " + firstRewardData["data_num"];
			
			if( state != null && ( int )state["status"] == 2 )
			{
				supeImg.gameObject.SetActive( true );
			}
			else
			{
				supeImg.gameObject.SetActive( false );
			}
		}

		actTxt.text 	= questData[ "dec_act" ].ToString();
		// The wave figure is the number of entries in wave_scenario_data.
		enemyTxt.text 	= ( ( List<object> )questData["wave_scenario_data"] ).Count.ToString();
	}

	public void QuestStartButton()
	{
		// Emptying getStageMst stops the countdown in Update.
		getStageMst = new List<Hashtable>();
		
		int scenarioId = ( int )list[ selectId ][ "before_scenario_id" ];
		Hashtable sindOrKome = GameManager.GetSqlOne( "get_scenario", "scenario_id = " + scenarioId );
		
		// Same story gate as Init but for the selected quest, returning to TowerQuestSelParty;
		// when the gate does not apply, questData goes to changeQuest.
		if( scenarioId != 0 )
		{
			if( sindOrKome == null || ! sindOrKome.ContainsKey( "status" ) )
			{
				GameManager.scenario 	= new List<int>();
				GameManager.scenario.Add( scenarioId );
				GameManager.ret_story   = 1;
				GameManager.BackContents = "TowerQuestSelParty";
				GameManager.quest_data   = questData;
				
				LoadingLevel.Execution( "BattleStory" );
				return;
			}
		}
		
		changeQuest.TowerEventSelectPage( questData );
	}

	public void FirstRewardPopCreate( GameObject Parent )
	{
		// The popup is added under Parent only when finish_quest exists and carries reward data.
		if ( GameManager.finish_quest != null )
		{
			Hashtable 	quest_reward_data 	= ( Hashtable )GameManager.finish_quest[ "quest_reward_data" ];
			if ( quest_reward_data != null )
			{
				// The popup is created before any reward is read, so it still appears, with an
				// empty name, if no entry matches a known key.
				GameObject 	FirstRewardPop 		= ( GameObject )Instantiate( this.FirstRewardPop, Vector3.zero, Quaternion.identity );
				int 		rewardDataInt    	= 1;
				Sprite 		RewardIcon			= new Sprite();
				string		RewardName			= string.Empty;
				
				// Reward entries are keyed "1", "2" and so on, and are read until the first
				// missing key, so a gap ends the scan. Every matched entry and nested item
				// overwrites the icon and name, so the popup shows only the last one.
				while ( true )
				{
					if ( quest_reward_data == null )
					{
						break;
					}
					
					Hashtable reward_data = ( Hashtable )quest_reward_data[ rewardDataInt.ToString () ];
					
					if ( reward_data == null )
					{
						break;
					}
					
					foreach ( string dataName in reward_data.Keys )
					{
						switch ( dataName )
						{
						case "gold":
							string gold_str = string.Format( "{0:D}" + "ゴールド", reward_data[ dataName ] );
							
							RewardIcon 	= GameManager.GetDataIcon( 7, 0 );
							RewardName 	= gold_str;
							break;
						case "diamond":
							string diamond_str = string.Format( "{0:D}" + "ダイヤ", reward_data[ dataName ] );
							
							RewardIcon 	= GameManager.GetDataIcon( 8, 0 );
							RewardName 	= diamond_str;
							break;
						case "item_data":
							Hashtable item_data = ( Hashtable )reward_data[ dataName ];
							// Nested item tables are keyed "1" up to their count; First throws
							// when the master query returns no row.
							for ( int itemDataInt = 1; itemDataInt <= item_data.Count; itemDataInt++ )
							{
								Hashtable wrap_itemdata 		= ( Hashtable )item_data[ itemDataInt.ToString () ];
								Hashtable itemStructure 		= ( Hashtable )wrap_itemdata[ "item_structure" ];
								int item_id 					= ( int )itemStructure[ "item_id" ];
								Hashtable firstOrDefaultItem 	= GameManager.GetSql( "item_mst", string.Format( "ref = 0 and item_id = {0:D}", item_id ) ).First ();
								
								RewardIcon 	= GameManager.GetDataIcon( 2, item_id );
								RewardName 	= ( string )firstOrDefaultItem[ "item_name" ] + "\n× " + itemStructure[ "num" ];
							}
							break;
						case "mix_material_data":
							Hashtable mix_material_data 			= ( Hashtable )reward_data[ dataName ];
							for ( int mixMaterialDataInt = 1; mixMaterialDataInt <= mix_material_data.Count; mixMaterialDataInt++ )
							{
								Hashtable wrap_mixMaterialData 		= ( Hashtable )mix_material_data[ mixMaterialDataInt.ToString () ];
								Hashtable mixMaterialStructure 		= ( Hashtable )wrap_mixMaterialData[ "mix_material_structure" ];
								int mix_material_id 				= ( int )mixMaterialStructure[ "mix_material_id" ];
								Hashtable firstOrDefaultMixMaterial	= GameManager.GetSql( "mix_material_mst", string.Format( "ref = 0 and mix_material_id = {0:D}", mix_material_id ) ).First ();
								
								RewardIcon 	= GameManager.GetDataIcon( 3, mix_material_id );
								RewardName 	= ( string )firstOrDefaultMixMaterial[ "mix_material_name" ];
							}
							break;
						case "awake_material_data":
							Hashtable awake_material_data 			= ( Hashtable )reward_data[ dataName ];
							for ( int awakeMaterialDataInt = 1; awakeMaterialDataInt <= awake_material_data.Count; awakeMaterialDataInt++ )
							{
								Hashtable wrap_awakeMaterialData 	= ( Hashtable )awake_material_data[ awakeMaterialDataInt.ToString () ];
								Hashtable awakeMaterialStructure 	= ( Hashtable )wrap_awakeMaterialData[ "awake_material_structure" ];
								int awake_material_id 				= ( int )awakeMaterialStructure[ "awake_material_id" ];
								Hashtable firstOrDefaultAwakeMaterial = GameManager.GetSql( "awake_material_mst", string.Format( "ref = 0 and awake_material_id = {0:D}", awake_material_id ) ).First ();
								
								RewardIcon 	= GameManager.GetDataIcon( 4, awake_material_id );
								RewardName 	= ( string )firstOrDefaultAwakeMaterial[ "awake_material_name" ] + "\n× " + awakeMaterialStructure[ "num" ];
							}
							break;
						case "summon_material_data":
							Hashtable summon_material_data 			= ( Hashtable )reward_data[ dataName ];
							for ( int summonMaterialDataInt = 1; summonMaterialDataInt <= summon_material_data.Count; summonMaterialDataInt++ )
							{
								Hashtable wrap_summonMaterialData 	= ( Hashtable )summon_material_data[ summonMaterialDataInt.ToString () ];
								Hashtable summonMaterialStructure 	= ( Hashtable )wrap_summonMaterialData[ "summon_material_structure" ];
								int summon_material_id 				= ( int )summonMaterialStructure[ "summon_material_id" ];
								Hashtable firstOrDefaultSummonMaterial 	= GameManager.GetSql( "summon_material_mst", string.Format( "ref = 0 and summon_material_id = {0:D}", summon_material_id ) ).First ();
								
								RewardIcon 	= GameManager.GetDataIcon( 5, summon_material_id );
								RewardName 	= ( string )firstOrDefaultSummonMaterial[ "summon_material_name" ] + "\n× " + summonMaterialStructure[ "num" ];
							}
							break;
						case "savior_data":
							Hashtable savior_data 			= ( Hashtable )reward_data[ dataName ];
							for ( int saviorDataInt = 1; saviorDataInt <= savior_data.Count; saviorDataInt++ )
							{
								Hashtable wrap_SaviorData 	= ( Hashtable )savior_data[ saviorDataInt.ToString () ];
								Hashtable saviorStructure 	= ( Hashtable )wrap_SaviorData[ "savior_structure" ];
								int savior_id 				= ( int )saviorStructure[ "savior_id" ];
								Hashtable firstOrDefaultSavior 	= GameManager.GetSql( "savior_mst", string.Format( "ref = 0 and savior_id = {0:D}", savior_id ) ).First ();
								
								// The unit icon path is built from savior_id minus one together
								// with the class value.
								int unit_id 						= savior_id - 1;
								int battle_type 					= ( int )saviorStructure[ "battle_type" ];
								
								RewardIcon 	= OHBehaviour.GetSprite( string.Format( OHDefines.ICON_UNIT_CHARA, unit_id, ( int )saviorStructure[ "class" ] ) );
								RewardName = ( string )firstOrDefaultSavior[ "savior_name" ];
							}
							break;
						case "accessory_data":
							Hashtable accessory_data 			= ( Hashtable )reward_data[ dataName ];
							for ( int accessoryDataInt = 1; accessoryDataInt <= accessory_data.Count; accessoryDataInt++ )
							{
								Hashtable wrap_AccessoryData = ( Hashtable )accessory_data[ accessoryDataInt.ToString () ];
								Hashtable accessoryStructure = ( Hashtable )wrap_AccessoryData[ "accessory_structure" ];
								int accessory_id 			 = ( int )accessoryStructure[ "accessory_id" ];
								Hashtable firstOrDefaultAccessory 	= GameManager.GetSql( "accessory_mst", string.Format( "ref = 0 and accessory_id = {0:D}", accessory_id ) ).First ();
								
								RewardIcon  = GameManager.GetDataIcon( 6, accessory_id );
								RewardName 	= ( string )firstOrDefaultAccessory[ "accessory_name" ];
							}
							break;
						case "bgm_data":
							Hashtable bgm_data 			= ( Hashtable )reward_data[ dataName ];
							for ( int bgmDataInt = 1; bgmDataInt <= bgm_data.Count; bgmDataInt++ )
							{
								Hashtable wrap_BGMData 	= ( Hashtable )bgm_data[ bgmDataInt.ToString () ];
								Hashtable bgmStructure 	= ( Hashtable )wrap_BGMData[ "bgm_structure" ];
								int bgm_id 				= ( int )bgmStructure[ "bgm_id" ];
								Hashtable firstOrDefaultBGM 	= GameManager.GetSql( "bgm_mst", string.Format( "ref = 0 and bgm_id = {0:D}", bgm_id ) ).First ();
								
								RewardIcon 	= GameManager.GetDataIcon( 9, 0 );
								RewardName 	= ( string )firstOrDefaultBGM[ "bgm_name" ];
							}
							break;
						default:
							break;
						}
					}
					
					rewardDataInt++;
				}
				
				// Passing false keeps the popup's local layout values under the new parent.
				FirstRewardPop.transform.SetParent ( Parent.transform, false );
				FirstRewardPop.transform.FindChild ( "FirstClear/BaseImg/IconImg/Image" ).GetComponent<Image> ().sprite = RewardIcon;
				FirstRewardPop.transform.FindChild ( "FirstClear/BaseImg/FirstClearItem" ).GetComponent<Text> ().text = RewardName;
			}
		}
	}
}
