/*
 * Runs the skill-choice step of a player's turn as a coroutine, in the same shape as the item
 * step. Run fills a four-slot command window with the acting unit's active skills, each disabled
 * when its ap cost exceeds the unit's sp, and keeps slot 2 for back. OnAction reads the picked
 * skill from active_skill_mst, shows its text and sets battle.skillId plus battle.target or the
 * target frames; OnTargetPlayer and OnTargetEnemy move the cursor and remember the pick. After
 * confirmation Run deducts the cost from sp, sets state to UnitExecute and picks the turn action
 * from skill_type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BattleUIBase;

namespace Battle {
	
public class Battle_TurnPlayerSkill {
	Battle mBattle;
	/// <summary>
	/// Set only by OnExcute once a skill panel is chosen; polled by Run.
	/// </summary>
	bool mExcute;
	string mSelectedSkill = string.Empty;
	
	public Battle_TurnPlayerSkill(Battle tBattle) {
		mBattle = tBattle;
	}
	
	/// <summary>
	/// Records the picked key and enables OK; for a skill it writes battle.skillId and sets up
	/// targeting according to effect_target and effect_range.
	/// </summary>
	void OnAction(string tAction) {
		var battle = mBattle;
		battle.PlaySe(Battle.Se.Click);
		
		var number = battle.unit[battle.turn].number;
		
		mSelectedSkill = tAction;
		battle.uiWindowCommand.Select(mSelectedSkill);
		battle.uiButtonActionOK.interactive = true;
		
		if(tAction.ToLower() != "back") {
			battle.skillId = int.Parse(tAction);

			Hashtable activeSkillData = null;
			
			var leftSkillList = GameManager.GetSql ("active_skill_mst", "active_skill_id = " + battle.skillId);
			// With no master row the method returns, keeping the selection and enabled OK button.
			if (leftSkillList == null || (leftSkillList != null && leftSkillList.Count == 0)) {
				return;
			}
			
			activeSkillData = leftSkillList[0];
			
			battle.uiWindowCommand.SetDescriptionData((string)activeSkillData["active_skill_name"],
			                                          (string)activeSkillData["description"]);
			var effectTarget = (int)activeSkillData["effect_target"];
			var effectRange = (int)activeSkillData["effect_range"];
			var attackCount = (int)activeSkillData["attack_count"];

			// effect_target 2 and 3 aim at the player side. With 2 and single range the actor
			// itself is the target, number serving as its player index; 2 with any other range
			// sets no target here.
			if(effectTarget == 2 || 
			   effectTarget == 3) {

				battle.uiWindowEnemy.HideTargetFrameAll();
				battle.uiWindowPlayer.HideTargetFrameAll();
				
				if(effectTarget == 2 && effectRange == Const.EffectRangeSingle) {
					battle.target = number;
				} else if(effectTarget == 3){
					if(effectRange == Const.EffectRangeSingle) {
						// Single range opens clickable frames on player units and starts the
						// cursor at the remembered target, shared or per acting unit depending on
						// targetIndividual.
						battle.uiWindowPlayer.SetTargetingStateAll(battle.unitPlayer, true, true, OnTargetPlayer);
						
						var previousTarget = -1;
						if(!battle.targetIndividual) {
							previousTarget = battle.previousTargetPlayer;
						} else {
							previousTarget = battle.unitPlayer[number].previousTargetPlayer;
						}
						
						battle.target = battle.uiWindowPlayer.ShowDefaultTargetFrame(battle.unitPlayer, true, previousTarget);
					} else if(effectRange == Const.EffectRangeAllParty) {
						battle.uiWindowPlayer.ShowTargetFrameAll(battle.unitPlayer, true);
					} else if(effectRange == Const.EffectRangeRandom) {
						// Random range keeps drawing indexes until one lands on a player unit that
						// exists with hp above zero; if slot 1 is down, a draw of 1 is simply
						// repeated.
						do {
							battle.target = Battle.GetRandom(0, battle.unitPlayer.Count-1);
						} while(!battle.unitPlayer[battle.target].exist || battle.unitPlayer[battle.target].hp == 0);
					}
				}
			} else {
				// effect_target 1, 4 and 5 aim at enemies with the same three ranges; any other
				// value only shows the description.
				switch (effectTarget) {
				case 1:
				case 4:
				case 5:

					battle.uiWindowPlayer.HideTargetFrameAll();
					battle.uiWindowEnemy.HideTargetFrameAll();
					
					if(effectRange == Const.EffectRangeSingle) {
						battle.uiWindowEnemy.SetTargetingStateAll(true, OnTargetEnemy);
						
						var previousTarget = -1;
						if(!battle.targetIndividual) {
							previousTarget = battle.previousTargetEnemy;
						} else {
							previousTarget = battle.unitPlayer[number].previousTargetEnemy;
						}
						
						battle.target = battle.uiWindowEnemy.ShowDefaultTargetFrame(previousTarget);
					} else if(effectRange == Const.EffectRangeAllParty) {
						battle.uiWindowEnemy.ShowTargetFrameAll();
					} else if(effectRange == Const.EffectRangeRandom) {
						do {
							battle.target = Battle.GetRandom(0, battle.unitEnemy.Count-1);
						} while(!battle.unitEnemy[battle.target].exist || battle.unitEnemy[battle.target].hp == 0);
					}
					break;
				}
			}
		} else {
			battle.uiWindowCommand.SetDescriptionData(string.Empty,string.Empty);
			battle.uiWindowPlayer.HideTargetFrameAll();
			battle.uiWindowEnemy.HideTargetFrameAll();
		}
	}
	
	/// <summary>
	/// With no current target the frame appears at once; otherwise the cursor glides from the old
	/// index, so it is passed before battle.target changes. The result becomes the remembered
	/// default.
	/// </summary>
	void OnTargetPlayer(int tTargetPlayer) {
		var battle = mBattle;
		if(battle.target < 0) {
			battle.target = tTargetPlayer;
			if(battle.target >= 0) {
				battle.uiWindowPlayer[battle.target].ShowTargetFrame(0.0f);
			}
		} else {
			battle.StartCoroutine(battle.uiWindowPlayer.MoveCursor(battle, battle.target, tTargetPlayer, 0.1f));
			battle.target = tTargetPlayer;
		}
		
		var number = battle.unit[battle.turn].number;
		if(!battle.targetIndividual) {
			battle.previousTargetPlayer = battle.target;
		}else{
			battle.unitPlayer[number].previousTargetPlayer = battle.target;
		}
	}

	/// <summary>
	/// Same flow as OnTargetPlayer on the enemy window, storing the enemy-side remembered target.
	/// </summary>
	void OnTargetEnemy(int tTargetEnemy) {
		var battle = mBattle;
		if(battle.target < 0) {
			battle.target = tTargetEnemy;
			if(battle.target >= 0) {
				battle.uiWindowEnemy[battle.target].ShowTargetFrame(0.0f);
			}
		} else {
			battle.StartCoroutine(battle.uiWindowEnemy.MoveCursor(battle, battle.target, tTargetEnemy, 0.1f));
			battle.target = tTargetEnemy;
		}

		var number = battle.unit[battle.turn].number;
		if(!battle.targetIndividual) {
			battle.previousTargetEnemy = battle.target;
		}else{
			battle.unitPlayer[number].previousTargetEnemy = battle.target;
		}
	}

	
	/// <summary>
	/// A press with nothing selected is ignored.
	/// </summary>
	void OnExcute() {
		if(!string.IsNullOrEmpty(mSelectedSkill)) {
			mExcute = true;
		}
	}
	
	public IEnumerator Run() {
		var battle = mBattle;
		battle.state = Battle.State.Unknown;
		
		var number = battle.unit[battle.turn].number;

		mSelectedSkill = null;
		UIWindowCommand.PanelData[] panelData = new UIWindowCommand.PanelData[4];
		
		// Skill panels come from the acting unit's own active skills.
		int[] tSkillIdArray = battle.unitPlayer[number].GetActiveSkillId();
		
		int cost = 0;
		int panelCount = tSkillIdArray.Length;
		int j = 0;
		bool tDisable = false;
		// Slots from the skill count up to 3 get blank disabled panels.
		for (int k = panelCount; k < 4; k++) {
			panelData[k] = new UIWindowCommand.PanelData(string.Empty, 
			                                             true, 
			                                             string.Empty, 
			                                             string.Empty, 
			                                             string.Empty, 
			                                             -1, 
			                                             null, 
			                                             new Rect(), 
			                                             null);
		}
		
		for (int i = 0; i < panelCount; i++) {
			var tSkillId = tSkillIdArray[i];
			var leftSkillList = GameManager.GetSql ("active_skill_mst", "active_skill_id = " + tSkillId);
			if (leftSkillList != null && leftSkillList.Count > 0) {
				var activeSkillData = leftSkillList[0];
				
				// Slot 2 belongs to back, so found skills land in slots 0, 1 and then 3.
				var index = j;
				if(index == 2) {
					index = 3;
				}
				
				// ap is the cost; a panel is enabled when cost is at most the current sp, so ap 30
				// against sp 25 disables it.
				cost = (int)activeSkillData["ap"];
				if (cost <= battle.unitPlayer[number].sp) {
					tDisable = false;
				}else{
					tDisable = true;
				}

				// The panel carries the skill name and its cost for display.
				panelData[index] = new UIWindowCommand.PanelData(tSkillId.ToString(),
				                                             tDisable,
				                                             string.Empty, 
				                                             string.Empty, 
				                                             (string)activeSkillData["active_skill_name"],
				                                             cost, 
				                                             null, 
				                                             new Rect(), 
				                                             null);
				j++;
			}
		}
		// Written last, so back overwrites anything placed in slot 2.
		panelData[2] = new UIWindowCommand.PanelData("back", false, 
		                                             "戻る",
		                                             "BACK",
		                                             null, 
		                                             0, 
		                                             null, 
		                                             new Rect(), 
		                                             null);
		
		battle.uiWindowCommand.Set(true, panelData);
		battle.uiWindowCommand.SetInformationType(UIWindowCommand.InformationType.Description);
		battle.uiWindowCommand.Select(mSelectedSkill);
		battle.uiWindowCommand.onSelected = OnAction;
		
		battle.uiWindowCommand.FadeIn(0.0f, 0.25f);
		battle.uiButtonActionOK.onClick = OnExcute;
		battle.uiButtonActionOK.interactive = false;
		mExcute = false;
		battle.uiButtonActionOK.FadeIn(0.0f, 0.25f);
		battle.uiWindowInfoBar.SetMessage("使用するスキルを選択してください", 0.0f, 0.25f);
		mSelectedSkill = null;
		
		battle._Canvas.blocksRaycasts = true;
		battle._Screen._image.raycastTarget = false;
		var tDone = false;
		// Checked once per frame and only while not paused.
		while(!tDone) {
			if(!battle.isPause) {
				// In motion test mode an AttackSkill or Skill command selects skill 2 or 1
				// directly and ends the wait without OK; other commands use the normal check.
				if(battle.isMotionTest){
					if(battle.motionTestCommand == Battle.MotionTestType.AttackSkill){
						mSelectedSkill = "2";
						battle.skillId = 2;
						tDone = true;
					} else if(battle.motionTestCommand == Battle.MotionTestType.Skill){
						mSelectedSkill = "1";
						battle.skillId = 1;
						tDone = true;
					} else {
						if(!string.IsNullOrEmpty(mSelectedSkill) && (mExcute || mSelectedSkill == "back")) {
							tDone = true;
						}
					}
				} else {
					if(!string.IsNullOrEmpty(mSelectedSkill) && (mExcute || mSelectedSkill == "back")) {
						tDone = true;
					}
				}
			}
			yield return null;
		}
		
		battle._Canvas.blocksRaycasts = false;
		
		battle.uiWindowPlayer.HideTargetFrameAll();
		battle.uiWindowEnemy.HideTargetFrameAll();
		battle.uiWindowInfoBar.FadeOutMessage(0.0f, 0.1f);
		battle.uiWindowCommand.FadeOut(0.0f, 0.1f);
		battle.uiButtonActionOK.FadeOut(0.0f, 0.1f);
		// Back waits out the fades and returns to the turn-command state without spending sp.
		if(mSelectedSkill == "back") {
			yield return new WaitForSeconds(0.1f);
			battle.state = Battle.State.TurnPlayer;
			yield break;
		}

		Hashtable selectedSkillData = null;
		
		// The cost is read again for the confirmed battle.skillId, because the panel loop leaves
		// cost at the last listed skill's value.
		var selectedSkillList = GameManager.GetSql ("active_skill_mst", "active_skill_id = " + battle.skillId);
		if (selectedSkillList != null && selectedSkillList.Count > 0) {
			selectedSkillData = selectedSkillList[0];
			cost = (int)selectedSkillData["ap"];
		}

		// Example: sp 40 with ap 15 leaves 25, which is also pushed to the unit's SP display.
		battle.unitPlayer[number].sp = battle.unitPlayer[number].sp - cost;
		battle.uiWindowPlayer[number].SetSp(battle.unitPlayer[number].sp, battle.unitPlayer[number].sp_Max);
		
		battle.PlaySe(Battle.Se.Click);
		
		battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
		battle.uiWindowPlayer[number].Up();
		battle.uiWindowTurn.FadeOut(0.0f, 0.1f);
		
		yield return new WaitForSeconds(0.1f);
		
		battle.state = Battle.State.UnitExecute;
		// skill_type 1 makes the turn an AttackSkill and any other value a plain Skill; with no
		// value, turnAction stays as it was.
		if(selectedSkillData["skill_type"] != null) {
			var skill_type = (int)selectedSkillData["skill_type"];
			Debug.Log("skill_type="+skill_type);
			if(skill_type == 1) {
				battle.turnAction = Battle.TurnAction.AttackSkill;
			}else{
				battle.turnAction = Battle.TurnAction.Skill;			
			}
		}

		
		yield return null;
	}
}
}
