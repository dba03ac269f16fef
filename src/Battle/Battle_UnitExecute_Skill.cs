/*
 * Runs one unit's active skill as a coroutine. It looks up the skill row in the player or monster
 * skill table, depending on the caster's side, and maps the row's effect_target and effect_range
 * onto a target side, number and range type. It then shows the skill name and plays the skill's
 * presentation. Last, it feeds each proc_data entry to the shared recover or support runner held
 * by Battle_UnitExecute. b.turn selects the caster throughout, and b.state is cleared first so
 * that a support step can set it to BattleFinished and stop the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class Battle_UnitExecute_Skill
	{
		private Battle mBattle;
		private Battle_UnitExecute mUnitExecute;

		public Battle_UnitExecute_Skill(Battle tBattle, Battle_UnitExecute tUnitExecute)

		{
			mBattle = tBattle;
			mUnitExecute = tUnitExecute;
		}
		public IEnumerator Run()
		{
			Battle b = mBattle;
			b.state = Battle.State.Unknown;

			int tSide = b.unit [b.turn].side;
			int tNumber = b.unit [b.turn].number;

			// Only player-side casters (side 0) trigger a voice line; monster casters stay silent
			// here.
			if (tSide == 0) {
				GameManager.playVoice (((UnitPlayer)b.unit [b.turn]).saviorId - 1, 7, Battle.GetRandom (0, 2));
			}

			Hashtable tSkillData = null;
			List<Hashtable> lh = null;

			string skill_name = null;

			// Side 0 reads active_skill_mst and side 1 reads monster_skill_mst. skill_name holds
			// the column used later to print the skill name from the same row.
			if (tSide == 0) {
				lh = GameManager.GetSql ("active_skill_mst", "active_skill_id = " + b.skillId, null, 0, 0);
				skill_name = "active_skill_name";
			} else {
				skill_name = "monster_skill_name";
				lh = GameManager.GetSql ("monster_skill_mst", "monster_skill_id = " + b.skillId, null, 0, 0);
			}

			// If no skill row is found, the coroutine ends before any message, sound or effect,
			// and b.state stays Unknown.
			if (lh == null || (lh != null && lh.Count == 0)) {
				yield break;
			}

			tSkillData = lh [0];

			int tTargetSide = (int)tSkillData ["effect_target"];

			int tTargetNumber = -1;

			// For a player caster, effect_target 1 becomes enemy side 1 with no fixed number, 2
			// targets the caster itself, and 3 targets b.target, both on side 0. For a monster, 1
			// becomes player side 0, 2 targets itself on side 1, and 3 becomes side 1 with the
			// number still -1. Other values such as 4 or 5 pass through unchanged and are resolved
			// per entry in the proc_data loop.
			if (tSide == 0) {

				if (tTargetSide == 1) {

					// (TEST)敵全体
					tTargetSide = 1;

				}else if (tTargetSide == 2 || tTargetSide == 3) {

					if (tTargetSide == 2) {
						tTargetNumber = tNumber;
					}

					if (tTargetSide == 3) {
						tTargetNumber = b.target;
					}

					//自分か単体
					tTargetSide = 0;

				}

			} else {

				// (TEST)味方全体
				if (tTargetSide == 1) {

					tTargetSide = 0;

				}else if (tTargetSide == 2 || tTargetSide == 3) {

					if (tTargetSide == 2) {
						tTargetNumber = tNumber;
					}

					tTargetSide = 1;

				}

			}

			// 範囲タイプ
			int tTargetType = (int)tSkillData ["effect_range"];

			// Range type 3 picks one random living unit (exist and hp > 0) on the resolved side,
			// then continues as single-target type 1. It needs at least one living unit there,
			// because nums is indexed directly.
			if (tTargetType == 3) {

				List<int> nums = new List<int>();

				if (tTargetSide == 0) {

					for (int j = 0; j < b.unitPlayer.Count; j++) {
						if (b.unitPlayer [j].exist && b.unitPlayer [j].hp > 0) {
							nums.Add (j);
						}
					}
						
					tTargetNumber = b.unitPlayer [nums [Battle.GetRandom (0, nums.Count - 1)]].number;

				} else {

					for (int j = 0; j < b.unitEnemy.Count; j++) {
						if (b.unitEnemy [j].exist && b.unitEnemy [j].hp > 0) {
							nums.Add (j);
						}
					}

					tTargetNumber = b.unitEnemy [nums [Battle.GetRandom (0, nums.Count - 1)]].number;

				}

				tTargetType = 1;

			}

			// A single target with no number yet uses b.target when it passes the range check, and
			// otherwise falls back to the caster's own number.
			if (tTargetType == 1 && tTargetNumber == -1) {
				if (b.target < 0 || b.target >= b.unit.Count - 1) {
					tTargetNumber = tNumber;
				} else {
					tTargetNumber = b.target;
				}
			}

			// スキル名表示
			b.uiWindowMessage.Play (
				b.unit [b.turn].name + "の" + (string)tSkillData [skill_name] + "！"
			);

			b.PlaySe (b.unit [b.turn].seSkillHit);

			OHBehaviour.DebugLog ("Battle_UnitExecute_Skill:Run:#01(" + GameManager.battle_effect + ")" + b.unit [b.turn].name + "の" + (string)tSkillData [skill_name] + "！");
			// With battle_effect 1, players play a skill motion (2 for skill_type 2, otherwise 1)
			// and enemies flash their window. Otherwise there is only a short 0.1 s pause.
			if (GameManager.battle_effect == 1) {
				// 演出
				if (tSide != 1) {
					// 味方
					ModelPlayer m = b.space.player [tNumber];
					yield return b.StartCoroutine (m.PlaySkill ((int)tSkillData ["skill_type"] == 2 ? 2 : 1));
					yield return b.StartCoroutine (m.PlaySkillEnd ());
				} else {
					// 敵

					if (b.isBoss) {
						#region //ボスのボイス追加
						if (((UnitEnemy)b.unitSide [tSide] [tNumber]).bossVoiceId > -1) {
							GameManager.playVoice (((UnitEnemy)b.unitSide [tSide] [tNumber]).bossVoiceId, 33, 0);
						}
						#endregion
						yield return new WaitForSeconds (1.5f);
					}

					yield return b.StartCoroutine (b.uiWindowEnemy [tNumber].Blank (0xFFFF00FF, 0.5f));
				}
			} else {
				yield return new WaitForSeconds (0.1f);
			}

			int tProcess = (int)tSkillData ["skill_type"];

			List<object> list = (List<object>)tSkillData ["proc_data"];

			OHBehaviour.DebugLog("Battle_UnitExecute_Skill:Run:#02:" + tSide);
			int tTargetFlag = tTargetSide;
			// With target flag 4 or 5, the first proc_data entry aims at the caster's own side and
			// every later entry aims at the opposing side. skill_type values other than 2 and 3
			// run no entry at all.
			for (int i = 0; i < list.Count; i++) {

				// (TEST)ターゲット単体フラグに対応
				if (tSide == 0) {
					if (tTargetFlag == 4 || tTargetFlag == 5) {
						tTargetSide = i == 0 ? 0 : 1;
					}
				} else {
					if (tTargetFlag == 4 || tTargetFlag == 5) {
						tTargetSide = i == 0 ? 1 : 0;
					}
				}

				Hashtable ht = list [i] as Hashtable;

				if (tProcess == 2) {// 回復

					yield return b.StartCoroutine (mUnitExecute.playRecover.Run (tTargetSide, tTargetType, tTargetNumber, ht));

				} else if (tProcess == 3) {// 補助

					//回数指定
					if (tSkillData ["attack_count"] != null) {
						// attackCount is reset on every entry, from attack_count or to 0, before
						// the support runner reads it.
						b.unit [b.turn].attackCount = (int)tSkillData ["attack_count"];
					} else {
						b.unit [b.turn].attackCount = 0;
					}

					yield return b.StartCoroutine (mUnitExecute.playSupport.Run (tTargetSide, tTargetType, tTargetNumber, 1, ht));
					// A support step can end the battle, and the remaining entries are then
					// skipped.
					if (b.state == Battle.State.BattleFinished) {
						break;
					}

				}
			}
			OHBehaviour.DebugLog("Battle_UnitExecute_Skill:Run:#03");
		}
	}
}
