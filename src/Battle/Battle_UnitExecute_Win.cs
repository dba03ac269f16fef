/*
 * Plays the victory scene. If the turn currently belongs to an enemy, it moves b.turn to a player:
 * the last attacker if valid, otherwise the first living player with member_type 1. It loads that
 * player's model if needed, hides the unit's weapons, and eases the space camera from
 * cameraWinStart to cameraWinEnd. It then plays the Win0 motion and waits one second.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class Battle_UnitExecute_Win
	{
		private Battle mBattle;
		private Battle_Win mUnitWin;

		public Battle_UnitExecute_Win(Battle tBattle, Battle_Win tUnitExecute)

		{
			mBattle = tBattle;
			mUnitWin = tUnitExecute;
		}
		public IEnumerator Run()
		{
			Battle b = mBattle;

			int tNumber = b.unit [b.turn].number;

			if (b.unit [b.turn].side == Const.SideEnemy) {

				// b.turn is overwritten with the player index here, so every later b.unit[b.turn]
				// read in this method uses that index.
				if (b.lastAttack >= 0 && b.lastAttack < b.unitPlayer.Count) {
					tNumber = b.turn = b.lastAttack;
				} else {
					int l = b.unitPlayer.Count;
					for (int i = 0; i < l; i++) {
						if (b.unitPlayer [i].exist && b.unitPlayer [i].hp > 0 && b.unitPlayer [i].member_type == 1) {
							tNumber = b.turn = i;
							break;
						}
					}
				}

				bool loaded = false;

				// A model counts as loaded when its transform has any child whose name does not
				// end in "Point". Otherwise it is loaded and put on the character camera's layer.
				for (int i = b.space.player [tNumber].transform.childCount - 1; i >= 0; i--) {
					Transform tf = b.space.player [tNumber].transform.GetChild (i);
					if (!tf.name.EndsWith ("Point")) {
						loaded = true;
						break;
					}
				}

				if (loaded == false) {
					yield return b.StartCoroutine (b.space.player [tNumber].Load (
						b.space, 
						b.unitPlayer [tNumber]
					));
					b.space.player [tNumber].SetLayer (b.space.characterCamera.gameObject.layer);
				}
			}

			if (b.unit [b.turn].weaponR != null) {
				b.unit [b.turn].weaponR.SetActive (false);
			}
			if (b.unit [b.turn].weaponL != null) {
				b.unit [b.turn].weaponL.SetActive (false);
			}

			mBattle.space.spaceCamera.transform.localPosition = mBattle.cameraWinStart;

			b.space.player [tNumber].SetLayer (b.space.gameObject.layer);
			b.space.player [tNumber].SetActive (true);

			float tDuration = mBattle.cameraTimeWin;
			float tTime = 0f;

			// The factor is clamped at 1, so the last frame lands exactly on cameraWinEnd even
			// when deltaTime overshoots the duration.
			while(tTime < tDuration) {

				tTime += Time.deltaTime;
				float tFactor = tTime / tDuration;
				if (tFactor > 1.0f) {
					tFactor = 1.0f;
				}
				mBattle.space.spaceCamera.transform.localPosition = BattleUIBase.UITween.GetValue (
					mBattle.cameraWinStart, 
					mBattle.cameraWinEnd, 
					tFactor, 
					BattleUIBase.UITween.ProcessType.Ease, 
					BattleUIBase.UITween.EaseType.easeOutQuad);
				yield return null;
			}

			b.space.player [tNumber].PlayMotion (ModelBase.Motion.Win0);

			yield return new WaitForSeconds (1.0f);
		}
	}
}
