/*
 * Chooses the next unit to act. It sorts living units by wait, subtracts the smallest wait from
 * every living unit, stores in battle.turn the first battle.unit index left at zero, fills the
 * turn-order bar, and sets the state for a player, auto-player or enemy turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BattleUIBase;

namespace Battle {
	
public class Battle_UnitActivate {
	Battle mBattle;
	
	public Battle_UnitActivate(Battle tBattle) {
		mBattle = tBattle;
	}
	
	public IEnumerator Run() {
		var battle = mBattle;
		battle.state = Battle.State.Unknown;
		
		var l = battle.unit.Count;
		var tAlive = new List<UnitBase>();
		for(int i=0; i<l; i++) {
			if(battle.unit[i].exist && battle.unit[i].hp > 0) {
				tAlive.Add(battle.unit[i]);
			}
		}
		var tTurn = tAlive.ToArray();
		
		l = tTurn.Length;
		// Only on the first activation (turn -1) waits are seeded from speed, players adding
		// maxSpd when it is positive.
		if(battle.turn == -1) {
			for(int i=0; i<l; i++) {

				if(battle.maxSpd > 0){
					if(tTurn[i].side == Const.SidePlayer){
						tTurn[i].wait = battle.GetCountValue(tTurn[i].spd + battle.maxSpd);
					}else{
						tTurn[i].wait = battle.GetCountValue(tTurn[i].spd );
					}
				}else{
					tTurn[i].wait = battle.GetCountValue(tTurn[i].spd );
				}
				
				tTurn[i].order = i;
			}
		}
		
		l = tTurn.Length;
		UnitBase tSwap;
		// Smaller wait first; ties go to the lower side*10+number, so key 12 precedes key 20.
		for(int i=0; i<l; i++) {
			for(int j=(l-1); j>=i; j--) {
				if(tTurn[j].wait < tTurn[i].wait) {
					tSwap = tTurn[i];
					tTurn[i] = tTurn[j];
					tTurn[j] = tSwap;
				}
				if((tTurn[j].wait == tTurn[i].wait)) {
					if((tTurn[j].side*10+tTurn[j].number) < (tTurn[i].side*10+tTurn[i].number)) {
						tSwap = tTurn[i];
						tTurn[i] = tTurn[j];
						tTurn[j] = tSwap;
					}
				}
			}
		}
		
		var lengthUnit = battle.unit.Count;
		var chackEqualCountValue = new List<int>();
		var numberOfEqualUnit = 0;
		var min = tTurn[0].wait;
		for(int j=0; j<lengthUnit; j++) {
			if(battle.unit[j].exist && battle.unit[j].hp > 0) {
				battle.unit[j].wait -= min;
				if(battle.unit[j].wait == 0) {
					chackEqualCountValue.Add(j);
				}
			}
		}
		// Ties at zero go to the lowest battle.unit index.
		battle.turn = chackEqualCountValue[0];
		
		var tUnit = new List<UnitBase>();
		l = tTurn.Length;
		
		var nextWait = battle.GetCountValue(tTurn[0].spd);
		var nextInserted = false;
		// The actor appears a second time before the first unit whose wait exceeds its next wait:
		// waits 0, 3, 7 with next wait 5 give A, B, A, C.
		for(int i=0; i<l; i++) {
			if(i > 0 && !nextInserted && nextWait < tTurn[i].wait){
				tUnit.Add(tTurn[0]);
				nextInserted = true;
			}
			
			tUnit.Add(tTurn[i]);
		}
		
		battle.uiWindowTurn.Set(tUnit);
		if(battle.unit[battle.turn] is UnitPlayer) {
			if(!battle.auto) {
				battle.state = Battle.State.TurnPlayer;
			} else {
				battle.state = Battle.State.TurnPlayerAuto;
			}
		} else if(battle.unit[battle.turn] is UnitEnemy) {
			battle.state = Battle.State.TurnEnemy;
		}
		
		yield break;
	}
}
}
