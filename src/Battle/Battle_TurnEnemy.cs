/*
 * Plays one enemy unit's turn as a coroutine. Run adds to the unit's wait counter, ages its timed
 * skills, then handles three abnormal statuses in order. Any of these can end the turn, kill the
 * unit or win the battle. Otherwise Run reads the unit's AI rows from ai_mst and calls ai on each
 * row; ai tests up to five conditions through isAiTerms and picks a player through searchTarget
 * and its helpers. The decision is left in Battle's shared turnAction, target and skillId, and the
 * turn closes by setting State.UnitExecute.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Battle
{
	public class Battle_TurnEnemy : Battle_TurnBase
	{
		public Battle_TurnEnemy(Battle tBattle)
		{
			mBattle = tBattle;
		}

		public IEnumerator Run()
		{
			Battle b = mBattle;
			// State.Unknown marks the turn as in progress. Later steps set UnitExecute only while
			// the state is still Unknown, so a Win or Lose set along the way survives.
			b.state = Battle.State.Unknown;

			if (!b.uiWindowTurn.isVisible)
			{
				b.uiWindowTurn.FadeIn(0, 0.25f);
			}

			b.turnAction = Battle.TurnAction.Unknown;
			UnitEnemy enemy = (UnitEnemy)b.unit[b.turn];
			Debug.Log("enemy:name=" + enemy.name + " #" + enemy.turn.ToString("D2"));

			//Base_botが行動する前にターンを加算させる
			b.unit[b.turn].wait += b.GetCountValue(b.unit[b.turn].spd);
			//Base_botが行動する前にターンスキルを実行する
			yield return b.StartCoroutine(DeSkill());

			if (b.unit[b.turn].master["monster_passive_skill_data"] != null)
			{
				//バトル時のBot（毎ターン実行用）

				List<object> skill_data = (List<object>)b.unit[b.turn].master["monster_passive_skill_data"];

				for (int i = 0; i < skill_data.Count; ++i)
				{
					Hashtable ht = (Hashtable)skill_data[i];
					int skillId = (int)ht["skill_id"];
					Debug.Log("enemy:name=" + enemy.name + ", skillId" + skillId);
				}
			}

			//--------------------------------------------------------状態異常--------------------------------------------------------
			//状態異常チェック　
			bool statusDirty = false;

			// abnormalStatus holds per-status turn counters, and 0 means unaffected. Index 0 deals
			// damage each turn, index 1 costs the unit its action, and index 2 makes it attack a
			// random side.
			UnitBase tUnit = b.unit[b.turn];
			string s = string.Empty;
			if (tUnit.abnormalStatus[0] > 0)
			{

				// The recovery chance grows by 10 per turn spent. A counter of 3 recovers on a
				// roll below 30; otherwise the counter rises to 4 and damage follows.
				if (Battle.GetRandom(0, 100) < tUnit.abnormalStatus[0] * 10)
				{
					//回復
					tUnit.abnormalStatus[0] = 0;
					statusDirty = true;
					s = b.GetBattleMessage(110, new string[] { "{source}", tUnit.name });
				}
				else    //継続
				{
					tUnit.abnormalStatus[0]++;

					//10%ダメージをそのまま与える
					int damage = (int)(tUnit.hp_Max * 0.1f);

					// Damage is 10% of max HP, truncated: hp_Max 1234 costs 123. HP is floored at
					// 0.
					tUnit.hp = tUnit.hp - damage;
					if (tUnit.hp < 0)
						tUnit.hp = 0;

					b.uiWindowEnemy[tUnit.number].ShowState((UnitEnemy)tUnit);

					if (b.isBoss)
					{
						if (enemy.bossVoiceId > -1)
						{
							GameManager.playVoice(((UnitEnemy)tUnit).bossVoiceId, 
								9, 0, false, false);	// 戦闘_状態異常
						}
						yield return new WaitForSeconds(1);
					}

					s = b.GetBattleMessage(114, new string[] { "{source}", tUnit.name, "{damage}", Battle.ToLarge(damage) });
					// A unit killed by this damage goes through the whole defeat sequence here:
					// messages, fading its model, hiding its window and rolling its drop.
					if (tUnit.hp <= 0)
					{
						yield return b.StartCoroutine(showMessage(s));

						if (b.isBoss)
						{
							if (enemy.bossVoiceId > -1)
							{
								GameManager.playVoice(((UnitEnemy)tUnit).bossVoiceId, 
									14, 0, false, false);	// 戦闘_敗北
							}
							yield return new WaitForSeconds(2);
						}

						s = b.GetBattleMessage(115, new string[] { "{target}", tUnit.name });
						yield return b.StartCoroutine(showMessage(s));
						// Clearing s keeps the later message steps from showing the damage text
						// again.
						s = null;
						tUnit.exist = false;
						yield return new WaitForSeconds(0.5f);

						int tNumber = tUnit.number;
						if (b.space.enemy != null)
						{
							yield return b.StartCoroutine(b.space.enemy[tNumber].FadeOut(1));
						}

						b.uiWindowEnemy[tNumber].view.SetActive(false);
						yield return new WaitForSeconds(0.5f);

						yield return b.StartCoroutine(b.GetDrop((UnitEnemy)tUnit));

						// The battle is won once no enemy is both present and above 0 HP; Win ends
						// the turn at once.
						bool survivor = false;
						for (int i = 0; i < b.unitEnemy.Count; ++i)
						{
							if (b.unitEnemy[i].exist && b.unitEnemy[i].hp > 0)
							{
								survivor = true;
								break;
							}
						}

						if (!survivor)
						{
							b.state = Battle.State.Win;
							b.uiWindowTurn.FadeOut();
							yield break;
						}
					}
				}

				if (!string.IsNullOrEmpty(s))
				{
					yield return b.StartCoroutine(showMessage(s));
				}
			}

			if (tUnit.exist && tUnit.abnormalStatus[1] > 0)
			{
				// Same scheme at 20 per turn: a counter of 2 recovers on a roll below 40.
				// Otherwise the counter rises and the unit loses this action at the check further
				// down.
				if (Battle.GetRandom(0, 100) < tUnit.abnormalStatus[1] * 20)
				{
					//回復
					tUnit.abnormalStatus[1] = 0;
					statusDirty = true;
					s = b.GetBattleMessage(112, new string[] { "{source}", tUnit.name });
				}
				else
				{
					//継続
					tUnit.abnormalStatus[1]++;
					s = b.GetBattleMessage(109, new string[] { "{target}", tUnit.name });
				}

				yield return b.StartCoroutine(showMessage(s));
			}

			// Confusion recovers at 20 per turn. While it lasts, and the unit is not also held by
			// index 1, the unit attacks a random living unit.
			if (tUnit.exist && tUnit.abnormalStatus[2] > 0)
			{
				// 回復
				if (Battle.GetRandom(0, 100) < tUnit.abnormalStatus[2] * 20)
				{
					tUnit.abnormalStatus[2] = 0;
					statusDirty = true;
					s = b.GetBattleMessage(111, new string[] { "{source}", tUnit.name });
					yield return b.StartCoroutine(showMessage(s));
				}
				// 継続
				else
				{
					if (tUnit.abnormalStatus[1] == 0) // 1ターン行動不能ではない
					{
						if (tUnit.abnormalStatus[2] > 0) // 混乱中
						{
							tUnit.abnormalStatus[2]++; // 継続ターン数をカウントアップ
						}

						// 攻撃対象を決定
						List<int> li = new List<int>();

						int tTargetSide;
						// A roll below 4 from GetRandom(0, 10) turns the attack on the unit's own
						// side. Otherwise side ^ 1 flips 0 and 1 to pick the other side.
						if (Battle.GetRandom(0, 10) < 4)
						{
							tTargetSide = tUnit.side;
						}
						else
						{
							tTargetSide = tUnit.side ^ 1;
						}

						for (int i = 0; i < b.unitSide[tTargetSide].Count; ++i)
						{
							if (b.unitSide[tTargetSide][i].exist && b.unitSide[tTargetSide][i].hp > 0) // 死亡状態を除く
							{
								li.Add(i);
							}
						}

						// With nobody alive on the chosen side, the turn ends without an attack.
						if (li.Count < 1) // 生存者がいない場合はスキップ
						{
							b.state = Battle.State.UnitExecute;
							b.uiWindowTurn.FadeOut();
							yield break;
						}

						int tTargetNumber = li[Battle.GetRandom(0, li.Count - 1)];
						s = b.unit[b.turn].name + "の攻撃！";
						yield return b.StartCoroutine(showMessage(s));

						//攻撃回数取得
						int attackCount = b.GetAttackCountEnemy();

						// The attack runs through playDamage with the hit count from
						// GetAttackCountEnemy. Because confusion is still set, the turn then ends
						// at the check below without an AI action.
						yield return b.StartCoroutine(b.unitExecute.playDamage.Run(tTargetSide, 1, tTargetNumber, 1, null, attackCount));
					}
				}
			}

			// Any status text set this turn stays up for 3 s before the window fades.
			if (!string.IsNullOrEmpty(s))
			{
				yield return new WaitForSeconds(3);
				b.uiWindowMessage.FadeOut(0, 0.1f);
				yield return new WaitForSeconds(0.1f);
			}
			// The enemy window is refreshed only when a status was cleared.
			if (statusDirty)
			{
				b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
			}

			// A dead, blocked or confused unit takes no AI action. The state moves to UnitExecute
			// only if nothing above set another one.
			if (!tUnit.exist || tUnit.abnormalStatus[1] > 0 || tUnit.abnormalStatus[2] > 0)
			{
				if (b.state == Battle.State.Unknown)
				{
					b.state = Battle.State.UnitExecute;
				}
				b.uiWindowTurn.FadeOut();
				yield break;
			}


			//--------------------------------------------------------通常の行動--------------------------------------------------------
			//敵ユニットのAIによってアクション決定
			int aiId = (int)enemy.master["ai_id"];
			// Without an ai_mst row for the unit's ai_id, the turn ends with no action chosen.
			List<Hashtable> lh = GameManager.GetSql("ai_mst", "ai_id=" + aiId);
			if (lh == null || (lh != null && lh.Count < 1))
			{
				b.state = Battle.State.UnitExecute;
				b.uiWindowTurn.FadeOut();
				yield break;
			}

			//行動アルゴリズムが全てFalseの場合
			bool result = false;
			//ターゲット初期化
			b.target = -1;

			List<object> data = (List<object>)lh[0]["ai_data"];

			// Rows are tried in order, and the loop stops at the first row that passes and leaves
			// a target. A passing row without a target, such as guard or escape, keeps its
			// turnAction and lets later rows run. result keeps only the outcome of the last row
			// tried.
			for (int i = 0; i < data.Count; ++i)
			{
				Hashtable ht = data[i] as Hashtable;
				result = ai((int)ht["terms1"], (int)ht["value1"],
					(int)ht["terms2"], (int)ht["value2"],
					(int)ht["terms3"], (int)ht["value3"],
					(int)ht["terms4"], (int)ht["value4"],
					(int)ht["terms5"], (int)ht["value5"],
					(int)ht["action_target"], (int)ht["action_type"], (int)ht["action_value"], (int)ht["rate"], (int)ht["search_term"]);
				if (!result)
				{
					continue;
				}
				if (b.target != -1)
				{
					break;
				}
			}

			//ターゲット抽選が指定されている場合は
			if (result && b.target == -1)
			{
				// When the deciding row passed without naming a target, a random living player is
				// taken.
				searchTarget(1);
			}
			OHBehaviour.DebugLog("Battle_TurnEnemy:Run:#01:" + b.unit[b.turn] + ", turnAction=" + b.turnAction);

			if (b.state == Battle.State.Unknown)
			{
				b.state = Battle.State.UnitExecute;
			}
			yield return null;
		}

		/// <summary>
		/// Tests one AI row: a rate roll, then all five term pairs through isAiTerms. On success it
		/// sets the shared action fields for action_type and records turnAction as previousAction.
		/// Type 1 and unknown types pass without changing turnAction.
		/// </summary>
		private bool ai(int terms1, int value1, int terms2, int value2, int terms3, int value3, int terms4, int value4, int terms5, int value5, int action_target, int action_type, int action_value, int rate, int search_term)
		{
			OHBehaviour.DebugLog("Battle_TurnEnemy:ai:#01:action_type=" + action_type);
			//抽選確率ロジック
			if (Battle.GetRandom(0f, 100f) > (rate / 100f))
			{
				return false;
			}
			Battle b = mBattle;
			//条件判定項
			if (isAiTerms(terms1, value1) && isAiTerms(terms2, value2) && isAiTerms(terms3, value3) && isAiTerms(terms4, value4) && isAiTerms(terms5, value5))
			{
				switch (action_type)
				{
					case 1:
						break;
					case 2://単体攻撃
						searchTarget(search_term);
						// With no player to hit, the battle is lost and the row counts as failed.
						if (b.target == -1)
						{
							//プレイヤーが存在しない場合敗北
							b.state = Battle.State.Lose;
							return false;
						}
						b.turnAction = Battle.TurnAction.Attack;
						break;
					case 3://防御
						b.turnAction = Battle.TurnAction.Guard;
						break;
					case 4://スキル
						UnitEnemy enemy = (UnitEnemy)b.unit[b.turn];
						List<object> skillData = (List<object>)enemy.master["monster_skill_data"];
						if (skillData == null)
						{
							break;
						}
						// action_value picks a skill by its 1-based position in
						// monster_skill_data, so 1 means the first entry.
						b.skillId = (int)((Hashtable)skillData[action_value - 1])["skill_id"];

						//モンスタースキルのスキルIDからスキル種別を取得
						List<Hashtable> lh = GameManager.GetSql("monster_skill_mst", "monster_skill_id=" + b.skillId);
						// Skill type 1 maps to AttackSkill and other types to Skill. When several
						// rows come back, the last one decides.
						foreach (Hashtable ht in lh)
						{
							//スキル種別（1:攻撃ｽｷﾙ 2:回復ｽｷﾙ 3:ターンｽｷﾙ（戦闘開始時に発動されるスキル））
							int skill_type = (int)ht["skill_type"];
							if (skill_type == 1)
							{
								b.turnAction = Battle.TurnAction.AttackSkill;
							}
							else
							{
								b.turnAction = Battle.TurnAction.Skill;
							}
						}

						// The target search runs after turnAction is set. skillTurn then records
						// this turn for condition 4 of isAiTerms.
						searchTarget(search_term);

						((UnitEnemy)b.unit[b.turn]).skillTurn = b.unit[b.turn].turn;
						break;
					case 5://最後の一撃
						searchTarget(search_term);
						b.turnAction = Battle.TurnAction.Finisher;
						break;
					case 6://逃げる
						b.turnAction = Battle.TurnAction.Escape;
						break;
				}
			}
			else
			{
				return false;
			}
			((UnitEnemy)b.unit[b.turn]).previousAction = b.turnAction;
			return true;
		}

		/// <summary>
		/// Unknown term codes return false, so a row that uses one fails.
		/// </summary>
		private bool isAiTerms(int terms, int value)
		{
			Battle b = mBattle;
			bool result = false;
			switch (terms)
			{
				//常
				case 0:
					result = true;
					break;
				//ターンN回目
				case 1:
					// True only when the unit may use a skill and its turn counter equals value.
					result = ((UnitEnemy)b.unit[b.turn]).usebleSkill && b.unit[b.turn].turn == value;
					break;
				//ターンNで割って余り
				case 2:
					// With value 3 this holds on turns 2, 5, 8 and so on, one turn before each
					// multiple.
					result = b.unit[b.turn].turn % value == value - 1;
					break;
				//スキル候補
				case 3:
					result = (((UnitEnemy)b.unit[b.turn]).usebleSkill ? 1 : 0) == value;
					break;
				//前回実行ﾀｰﾝからNﾀｰﾝ経過
				case 4:
					// The test needs strictly more than value turns: at turn 7 after a skill on
					// turn 3, value 3 passes and value 4 does not.
					result = b.unit[b.turn].turn - ((UnitEnemy)b.unit[b.turn]).skillTurn > value;
					break;
				//自分のHPがN%以下
				case 5:
					// The HP percent is truncated: 459 of 1000 gives 45, so value 45 passes.
					result = ((int)((float)b.unit[b.turn].hp / (float)b.unit[b.turn].hp_Max * 100)) <= value;
					break;
			}
			return result;
		}

		//プレイヤー達団のAI
		private void searchTarget(int search_term)
		{
			Battle b = mBattle;
			switch (search_term)
			{
				case 0:
					//自分自身
					break;
				//ランダム
				case 1:
					List<int> li = new List<int>();
					{
						b.target = -1;
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
							{
								li.Add(i);
							}
						}
					}
					if (li.Count == 1)
					{
						b.target = li[0];
					}
					else if (li.Count > 1)
					{
						b.target = li[Battle.GetRandom(0, li.Count - 1)];
					}
					break;
				//HP最小
				case 2:
					// Takes the lowest HP among living players. The first one seeds the minimum,
					// and on a tie the earlier index wins.
					int minHp = 0;
					{
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
							{
								if (minHp == 0)
								{
									minHp = b.unitPlayer[i].hp;
									b.target = i;
								}
								else
								{
									if (b.unitPlayer[i].hp < minHp)
									{
										minHp = b.unitPlayer[i].hp;
										b.target = i;
									}
								}
							}
						}
					}
					break;
				//HP最大
				case 3:
					// Starting from 0 with a strict comparison skips units at 0 HP and keeps the
					// earlier index on ties.
					int maxHp = 0;
					{
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > maxHp)
							{
								maxHp = b.unitPlayer[i].hp;
								b.target = i;
							}
						}
					}
					break;
				//攻撃力最大
				case 4:
					// The max atk and max def searches only take values above 0. A living team
					// whose values are all 0 leaves the target unchanged.
					int maxAtk = 0;
					{
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0 && b.unitPlayer[i].atk > maxAtk)
							{
								maxAtk = b.unitPlayer[i].atk;
								b.target = i;
							}
						}
					}
					break;
				//攻撃力最小
				case 5:
					int minAtk = 0;
					{
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
							{
								if (minAtk == 0)
								{
									minAtk = b.unitPlayer[i].atk;
									b.target = i;
								}
								else
								{
									if (b.unitPlayer[i].atk < minAtk)
									{
										minAtk = b.unitPlayer[i].atk;
										b.target = i;
									}
								}
							}
						}
					}
					break;
				//防御力最大
				case 6:
					int maxDef = 0;
					{
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0 && b.unitPlayer[i].def > maxDef)
							{
								maxDef = b.unitPlayer[i].def;
								b.target = i;
							}
						}
					}
					break;
				//防御力最小
				case 7:
					int minDef = 0;
					{
						int l = b.unitPlayer.Count;
						for (int i = 0; i < l; ++i)
						{
							if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
							{
								if (minDef == 0)
								{
									minDef = b.unitPlayer[i].def;
									b.target = i;
								}
								else
								{
									if (b.unitPlayer[i].def < minDef)
									{
										minDef = b.unitPlayer[i].def;
										b.target = i;
									}
								}
							}
						}
					}
					break;
				//弱点攻撃（属性の弱点を探す）
				case 8:
					// Each attribute the enemy has above 0 runs searchWeaknessAttribute, which
					// clears the target and picks one weak player at random. Each pick is saved
					// before the next search, and the last pick is added after the loop. Then one
					// saved pick is drawn at random, so a player picked under two attributes is
					// twice as likely.
					List<int> listTarget = new List<int>();
					{
						UnitEnemy tEnemy = (UnitEnemy)b.unit[b.turn];
						Hashtable h = tEnemy.master;

						if ((int)h["fire"] > 0)
						{
							searchWeaknessAttribute("fire");
						}

						if ((int)h["ice"] > 0)
						{
							if (b.target != -1)
							{
								listTarget.Add(b.target);
							}
							searchWeaknessAttribute("ice");
						}

						if ((int)h["thunder"] > 0)
						{
							if (b.target != -1)
							{
								listTarget.Add(b.target);
							}
							searchWeaknessAttribute("thunder");
						}

						if ((int)h["earth"] > 0)
						{
							if (b.target != -1)
							{
								listTarget.Add(b.target);
							}
							searchWeaknessAttribute("earth");
						}

						if ((int)h["shine"] > 0)
						{
							if (b.target != -1)
							{
								listTarget.Add(b.target);
							}
							searchWeaknessAttribute("shine");
						}

						if ((int)h["dark"] > 0)
						{
							if (b.target != -1)
							{
								listTarget.Add(b.target);
							}
							searchWeaknessAttribute("dark");
						}

						if (b.target != -1)
						{
							listTarget.Add(b.target);
						}
						if (listTarget.Count > 1)
						{
							b.target = listTarget[Battle.GetRandom(0, listTarget.Count - 1)];
						}
						else if (listTarget.Count == 1)
						{
							b.target = listTarget[0];
						}
					}

					break;
				//最大HPの75％以上
				case 9:
					searchGreaterThanByHP(0.75f);
					break;
				//最大HPの75％以下
				case 10:
					searchLessThanByHP(0.75f);
					break;
				//最大HPの50％以上
				case 11:
					searchGreaterThanByHP(0.5f);
					break;
				//最大HPの50％以下
				case 12:
					searchLessThanByHP(0.5f);
					break;
				//最大HPの25％以上
				case 13:
					searchGreaterThanByHP(0.25f);
					break;
				//最大HPの25％以下
				case 14:
					searchLessThanByHP(0.25f);
					break;
				//リーダーの英傑
				case 15:
					// Targets the first living player with member_type 1; with none, the target
					// stays as it was.
					for (int i = 0, l = b.unitPlayer.Count; i < l; ++i)
					{
						if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0 &&
							b.unitPlayer[i].member_type == 1)
						{
							b.target = i;
							return;
						}
					}
					break;
			}
		}

		//最大HPに対する割合がN以上の英傑
		private void searchGreaterThanByHP(float referenceValue)
		{
			Battle b = mBattle;
			List<int> li = new List<int>();
			{
				int l = b.unitPlayer.Count;
				for (int i = 0; i < l; ++i)
				{
					if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
					{
						float rate = (float)b.unitPlayer[i].hp / (float)b.unitPlayer[i].hp_Max;
						//最大ＨＰに対する現在のＨＰを取得
						if (rate >= referenceValue)
						{
							li.Add(i);
						}
					}
				}
			}
			if (li.Count == 1)
			{
				b.target = li[0];
			}
			else if (li.Count > 1)
			{
				b.target = li[Battle.GetRandom(0, li.Count - 1)];
			}
		}

		//最大HPに対する割合がN以下の英傑
		private void searchLessThanByHP(float referenceValue)
		{
			Battle b = mBattle;
			List<int> li = new List<int>();
			{
				int l = b.unitPlayer.Count;
				for (int i = 0; i < l; ++i)
				{
					if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
					{
						float rate = (float)b.unitPlayer[i].hp / (float)b.unitPlayer[i].hp_Max;
						
						if (rate <= referenceValue)
						{
							li.Add(i);
						}
					}
				}
			}
			if (li.Count == 1)
			{
				b.target = li[0];
			}
			else if (li.Count > 1)
			{
				b.target = li[Battle.GetRandom(0, li.Count - 1)];
			}
		}

		//指定した属性で弱点のある英傑
		private void searchWeaknessAttribute(string attr)
		{
			Battle b = mBattle;
			b.target = -1;
			List<int> li = new List<int>();
			{
				int l = b.unitPlayer.Count;
				for (int i = 0; i < l; ++i)
				{
					if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
					{
						List<Hashtable> lh = GameManager.GetSql("dress_mst", "dress_id=" + b.unitPlayer[i].master["dress_id"]);
						if (lh == null || (lh != null && lh.Count == 0))
						{
							return;
						}
						Hashtable ht = lh[0];
						int def_addition = (int)ht["def_addition"];

						int resistance = (int)ht[attr + "_resistance"];
						if (resistance < 0)
						{
							li.Add(i);
						}
					}
				}
			}
			if (li.Count == 1)
			{
				b.target = li[0];
			}
			else if (li.Count > 1)
			{
				b.target = li[Battle.GetRandom(0, li.Count - 1)];
			}
		}
	}
}
