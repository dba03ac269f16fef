/*
 * Carries out the chosen action of the unit at battle.turn and then decides the battle outcome.
 * The constructor builds one handler per action kind, each given the battle and this object, and
 * exposes four playback helpers as properties. Run dispatches on battle.turnAction, counts the
 * unit's turn, checks the wave's winning terms and the player-wipe rule, and sets state to Win,
 * Lose or UnitActivate before unloading unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BattleUIBase;

namespace Battle {
	
public class Battle_UnitExecute {
	
	Battle mBattle;
	Battle_UnitExecute_Attack mAttack = null;
	Battle_UnitExecute_Guard mGuard = null;
	Battle_UnitExecute_Skill mSkill = null;
	Battle_UnitExecute_Item mItem = null;
	Battle_UnitExecute_Finisher mFinisher = null;
	Battle_UnitExecute_AttackSkill mAttackSkill = null;
	Battle_UnitExecute_PlayAnimation mPlayAnimation = null;
	Battle_UnitExecute_PlayDamage mPlayDamage = null;
	Battle_UnitExecute_PlayRecover mPlayRecover = null;
	Battle_UnitExecute_PlaySupport mPlaySupport = null;
	
	public Battle_UnitExecute(Battle tBattle) {
		mBattle = tBattle;
		mAttack = new Battle_UnitExecute_Attack(tBattle, this);
		mGuard = new Battle_UnitExecute_Guard(tBattle, this);
		mSkill = new Battle_UnitExecute_Skill(tBattle, this);
		mItem = new Battle_UnitExecute_Item(tBattle, this);
		mFinisher = new Battle_UnitExecute_Finisher(tBattle, this);
		mPlayAnimation = new Battle_UnitExecute_PlayAnimation(tBattle, this);
		mPlayDamage = new Battle_UnitExecute_PlayDamage(tBattle, this);
		mPlayRecover = new Battle_UnitExecute_PlayRecover(tBattle, this);
		mAttackSkill = new Battle_UnitExecute_AttackSkill(tBattle, this);
		mPlaySupport = new Battle_UnitExecute_PlaySupport(tBattle,this);
	}
	
	public Battle_UnitExecute_PlayAnimation playAnimation {get{return mPlayAnimation;}}
	public Battle_UnitExecute_PlayDamage playDamage {get{return mPlayDamage;}}
	public Battle_UnitExecute_PlayRecover playRecover {get{return mPlayRecover;}}
	public Battle_UnitExecute_PlaySupport playSupport {get{return mPlaySupport;}}

	public IEnumerator Run() {
		var battle = mBattle;
		battle.state = Battle.State.Unknown;
		battle.uiWindowEnemy.HideStatusAll();

		var tSide = battle.unit[battle.turn].side;
		var tNumber = battle.unit[battle.turn].number;
		
		if(battle.unit[battle.turn].exist && battle.unit[battle.turn].hp > 0){

			if(battle.unit[battle.turn].exist && battle.unit[battle.turn].hp > 0){
				// A living unit with any of abnormalStatus slots 1 to 3 above zero skips its
				// action and hands control back to UnitActivate.
				if(battle.unit[battle.turn].abnormalStatus[1] > 0 || battle.unit[battle.turn].abnormalStatus[2] > 0 || battle.unit[battle.turn].abnormalStatus[3] > 0){
					battle.state = Battle.State.UnitActivate;
					yield break;
				}
			}
			
			if(tSide == Const.SidePlayer) {
				battle.uiWindowPlayer[tNumber].SetActionName(battle.actionName);
			}
			
			//ブロックレイキャストをオンにするためネットワーク遅延とかで１フレームかかっているのでここだけはオンにしておく
			battle._Canvas.blocksRaycasts = true;
			battle._Screen._image.raycastTarget = true;
			
			if(battle.turnAction == Battle.TurnAction.Attack) {
				yield return battle.StartCoroutine(mAttack.Run());
			} else if(battle.turnAction == Battle.TurnAction.Guard) {
				// Player guards add 20 to the finisher gauge and player attack skills add 5, both
				// before the action runs.
				if(tSide == Const.SidePlayer){
					battle.RaiseFinisherGauge((UnitPlayer)battle.unit[battle.turn], 20);
				}
				yield return battle.StartCoroutine(mGuard.Run());
			} else if(battle.turnAction == Battle.TurnAction.Skill) {
				yield return battle.StartCoroutine(mSkill.Run());
			} else if(battle.turnAction == Battle.TurnAction.Item) {
				yield return battle.StartCoroutine(mItem.Run());
			} else if(battle.turnAction == Battle.TurnAction.Finisher) {
				yield return battle.StartCoroutine(mFinisher.Run());
			} else if(battle.turnAction == Battle.TurnAction.AttackSkill) {
				if(tSide == Const.SidePlayer){
					battle.RaiseFinisherGauge((UnitPlayer)battle.unit[battle.turn], 5);
				}
				yield return battle.StartCoroutine(mAttackSkill.Run());
			}
			
			battle._Canvas.blocksRaycasts = false;
			battle._Screen._image.raycastTarget = false;
			
			if(tSide == Const.SidePlayer) {
				battle.uiWindowPlayer[tNumber].SetActionName(string.Empty);
			}

			// A handler that set no new state leaves the message window cleared.
			if(battle.state == Battle.State.Unknown) {
				battle.uiWindowMessage.Play(string.Empty);
			}
			
			// Motion test restores battle.turn to the saved unit before the turn count below is
			// incremented, so that unit receives the increment.
			if(mBattle.isMotionTest) {
				mBattle.isMotionTest = false;
				mBattle.motionTestCommand = Battle.MotionTestType.None;
				mBattle.turn = mBattle.motionTestBeforeUnitIndex;
				
				mBattle.ShowDebugPanel();
			}
			
			battle.unit[battle.turn].turn++;

		}
		
		var victory = false;
		var winningTermsData = (Hashtable)battle.waveData["winning_terms_data"];
		int j;
		
		// Terms are read from keys "1", "2" and so on; before each term, having no living enemy
		// ends the scan as a victory.
		for(int i=0; i<winningTermsData.Count; i++) {

			var l = battle.unitEnemy.Count;
			for(j=0; j<l; j++) {
				if(battle.unitEnemy[j].exist && battle.unitEnemy[j].hp > 0) {
					break;
				}
			}
			if(j >= l) {
				victory = true;
				break;
			}
			
			var ht = (Hashtable)winningTermsData[(i+1).ToString()];
			var winningTerms = (int)ht["winning_terms"];
			var winningValue = (int)ht["winning_value"];
			var logicalTerms = (int)ht["logical_terms"];//1:AND 2:OR 3:OR *
			// From the second term on, an AND term (1) stops the scan when the result so far is
			// false, and an OR term (2) stops once it is true; an AND term then resets the result
			// so that term alone decides it.
			if((i > 0) && ((victory == false && logicalTerms == 1) || (victory && logicalTerms == 2))) {
				break;
			}
			if(logicalTerms == 1) {
				victory = false;
			}
			
			// Term 1 adds nothing; term 2 needs a living leader whose turn count has reached
			// winning_value; term 3 needs a defeated enemy whose monster_id equals winning_value.
			switch(winningTerms) {
			case 1:
				continue;
			case 2:
				l = battle.unitPlayer.Count;
				for(j=0; j<l; j++) {
					if(battle.unitPlayer[j].exist && battle.unitPlayer[j].hp > 0 && 
					   battle.unitPlayer[j].member_type == 1 && 	// leader
					   battle.unitPlayer[j].turn >= winningValue) {
						victory = true;
						break;
					}
				}
				continue;
			case 3:
				l = battle.unitEnemy.Count;
				for(j=0; j<l; j++) {
					if(battle.unitEnemy[j].hp == 0 && 
					   battle.unitEnemy[j].monster_id == winningValue) {
						victory = true;
						break;
					}
				}
				continue;
			}
		}
		
		if(victory) {
			battle.uiButtonPause.FadeOut(0.0f, 0.1f);
			battle.CancelAutoBattle();

			BattleUIBase.AudioManager.StopAll ();

			// The win message and Win state apply only if the action set no state of its own.
			if(battle.state == Battle.State.Unknown) {
				battle.uiWindowMessage.Play(battle.unitPlayer[0].name + "達は戦闘に勝利した！");
				battle.state = Battle.State.Win;
			}
		}
		
		if(tSide == Const.SidePlayer && !victory) {
			// Removes every child of the acting player's space object except those named ending in
			// Point; walking backwards and detaching first keeps the indexes valid, since Destroy
			// takes effect later.
			var l = battle.space.player[tNumber].transform.childCount;
			for(int k=l-1; k>=0; k--) {
				var tf = battle.space.player[tNumber].transform.GetChild(k);
				if(!tf.name.EndsWith("Point")) {
					tf.parent = null;
					UnityEngine.Object.Destroy(tf.gameObject);
				}
			}
		}
		
		// A loss is declared when no living player is found, or when an index with member_type 1
		// in battle.unit is reached before any living player; adding m pushes j past the end to
		// mark it. It runs after the victory check, so it overwrites Win.
		var m = battle.unitPlayer.Count;
		for(j=0; j<m; j++) {
			if(battle.unitPlayer[j].exist && battle.unitPlayer[j].hp > 0) {
				break;
			}

			if(battle.unit[j].member_type == 1) {
				j += m;
				break;
			}
		}
		if(j >= m) {
			battle.uiButtonPause.FadeOut(0.0f, 0.1f);
			battle.CancelAutoBattle();

			BattleUIBase.AudioManager.StopAll ();

			battle.uiWindowMessage.Play(battle.GetBattleMessage(116));
			battle.state = Battle.State.Lose;
		}
		
		// With no win or loss, control returns to UnitActivate to pick the next unit.
		if(battle.state == Battle.State.Unknown) {
			battle.state = Battle.State.UnitActivate;
		}
		
		// The turn bar fades out for auto-played player turns and for enemy turns.
		if((battle.unit[battle.turn].side == Const.SidePlayer && battle.auto) ||	// Auto
		   battle.unit[battle.turn].side == Const.SideEnemy){							// Enemy
			
			battle.uiWindowTurn.FadeOut(0.0f, 0.1f);
		}
		
		// The coroutine finishes only after the unused-asset unload completes.
		yield return Resources.UnloadUnusedAssets();
	}
}
}
