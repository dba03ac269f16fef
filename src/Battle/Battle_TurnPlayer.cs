/*
 * Runs one player unit's turn in a battle as a Unity coroutine, all through the shared Battle
 * object held in mBattle. Run first settles start-of-turn effects when the unit's wait counter is
 * zero: it plays a voice, applies passive skills through DoPassiveSkill and ProcessPassiveSkill,
 * then resolves abnormal statuses. It then shows the command window and polls each frame until a
 * command is chosen, auto battle is on, or a motion test decides. The private On* handlers are
 * wired as UI callbacks and only write selectedCommand, target and mExcute, which the polling loop
 * reads. Run ends by setting Battle.state so the caller can move on to the next state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Battle
{
	/// <summary>
	/// Player-side turn logic; it keeps no state of its own apart from the confirm flag and works
	/// on the fields of the Battle passed to the constructor.
	/// </summary>
	public class Battle_TurnPlayer : Battle_TurnBase
	{
		/// <summary>
		/// Set by OnExcute when the OK button is pressed with a command selected; Run clears it
		/// before showing the button and checks it only when actionButtonEnabled is true.
		/// </summary>
		private bool mExcute;

		/// <summary>
		/// The battle reference is stored in the base-class field mBattle, which every method
		/// reads.
		/// </summary>
		public Battle_TurnPlayer(Battle tBattle)
		{
			mBattle = tBattle;
		}

		/// <summary>
		/// Callback for the command window. It records the command and, when the separate OK button
		/// is in use, restores the item and escape buttons and updates targeting. It always
		/// deactivates the escape button and the extended player window.
		/// </summary>
		private void OnAction(string tAction)
		{
			Battle b = mBattle;
			b.selectedCommand = tAction;
			if (b.actionButtonEnabled)
			{
				// The Select, button and targeting updates run only with the OK button, because
				// without it the polling loop in Run ends on the next frame once selectedCommand
				// is non-empty.
				b.uiWindowCommand.Select(b.selectedCommand);
				b.uiButtonItem.interactive = true;
				b.uiButtonItem.Move(true);
				if (b.uiButtonEscape.isActive)
				{
					b.uiButtonEscape.interactive = true;
					b.uiButtonEscape.Move(true);
				}
				SetTargetFrameState(b.selectedCommand);
			}
			b.uiButtonEscape.SetActive(false);
			b.uiWindowPlayerExt.SetActive(false);
		}

		/// <summary>
		/// Item button callback. It mirrors OnAction, but it turns the item button off and moves it
		/// with false so it cannot be pressed again. Picking any other command turns it back on.
		/// </summary>
		private void OnItem(string tIdentity)
		{
			Battle b = mBattle;
			b.selectedCommand = "item";
			if (b.actionButtonEnabled)
			{
				b.uiWindowCommand.Select(b.selectedCommand);
				b.uiButtonItem.interactive = false;
				b.uiButtonItem.Move(false);
				if (b.uiButtonEscape.isActive)
				{
					b.uiButtonEscape.interactive = true;
					b.uiButtonEscape.Move(true);
				}
				SetTargetFrameState(b.selectedCommand);
			}
			b.uiButtonEscape.SetActive(false);
			b.uiWindowPlayerExt.SetActive(false);
		}

		/// <summary>
		/// Turns enemy targeting on for attack and finisher and hides every target frame for any
		/// other command. A null or empty command counts as attack, and the comparison ignores
		/// case, so "Attack" also enables targeting.
		/// </summary>
		private void SetTargetFrameState(string tCommand)
		{
			Battle b = mBattle;
			if (string.IsNullOrEmpty(tCommand))
			{
				tCommand = "attack";
			}
			tCommand = tCommand.ToLower();
			if (tCommand == "attack" || tCommand == "finisher")
			{
				// OnTargetEnemy becomes the tap callback for every enemy window, so later taps
				// change b.target while Run is waiting for a command.
				b.uiWindowEnemy.SetTargetingStateAll(true, OnTargetEnemy);
				// A target of -1 means none is set yet, so no frame is drawn.
				if (b.target >= 0)
				{
					b.uiWindowEnemy[b.target].ShowTargetFrame(0f);
				}
			}
			else
			{
				b.uiWindowEnemy.HideTargetFrameAll();
			}
		}

		/// <summary>
		/// Handles a tap on an enemy. With no current target the frame is drawn at once. Otherwise
		/// a click sound plays and the cursor animates from the old target to the new one over 0.1
		/// seconds, and only then is the target replaced. The result is saved as the remembered
		/// target, either shared or for this player.
		/// </summary>
		private void OnTargetEnemy(int tTargetEnemy)
		{
			Battle b = mBattle;
			if (b.target < 0)
			{
				b.target = tTargetEnemy;
				if (b.target >= 0)
				{
					b.uiWindowEnemy[b.target].ShowTargetFrame(0f);
				}
			}
			else
			{
				b.PlaySe(Battle.Se.MoveTarget);
				// MoveCursor receives the old index before b.target is overwritten on the next
				// line, so this order is required for the animation to start from the right enemy.
				b.StartCoroutine(b.uiWindowEnemy.MoveCursor(b, b.target, tTargetEnemy, 0.1f));
				b.target = tTargetEnemy;
			}
			int tNumber = b.unit[b.turn].number;
			// targetIndividual chooses where the last target is remembered: one value shared by
			// the whole party, or one per player unit. Run reads the same choice back when it
			// picks the default target.
			if (!b.targetIndividual)
			{
				b.previousTargetEnemy = b.target;
			}
			else
			{
				b.unitPlayer[tNumber].previousTargetEnemy = b.target;
			}
		}

		/// <summary>
		/// Escape button callback. It disables the escape button in the same way OnItem disables
		/// the item button. Unlike the other two handlers it leaves the escape button and the
		/// extended player window active.
		/// </summary>
		private void OnEscape(string tIdentity)
		{
			Battle b = mBattle;
			b.selectedCommand = "escape";
			if (b.actionButtonEnabled)
			{
				b.uiWindowCommand.Select(b.selectedCommand);
				b.uiButtonItem.interactive = true;
				b.uiButtonItem.Move(true);
				if (b.uiButtonEscape.isActive)
				{
					b.uiButtonEscape.interactive = false;
					b.uiButtonEscape.Move(false);
				}
				SetTargetFrameState(b.selectedCommand);
			}
		}

		/// <summary>
		/// Confirms the choice only if a command is selected; pressing OK with nothing selected
		/// does nothing.
		/// </summary>
		private void OnExcute()
		{
			Battle b = mBattle;
			if (!string.IsNullOrEmpty(b.selectedCommand))
			{
				mExcute = true;
			}
		}

		/// <summary>
		/// Main turn coroutine. The caller must wait for it to finish and then read b.state. That
		/// is Lose, Win, UnitExecute, one of the TurnPlayer* states, or PlayerUnitOther. It may
		/// stay Unknown when a motion-test branch exits early.
		/// </summary>
		public IEnumerator Run()
		{
			Battle b = mBattle;
			// Unknown marks the turn as still in progress. Later steps test for it so they do not
			// overwrite a Lose or Win set earlier in this turn.
			b.state = Battle.State.Unknown;
			if (b.uiWindowMessage.isVisible)
			{
				b.uiWindowMessage.FadeOut(0f, 0.1f);
				yield return new WaitForSeconds(0.1f);
			}
			int tNumber = b.unit[b.turn].number;
			b.uiWindowEnemy.ShowStatusAll(b.unitEnemy);
			b.uiWindowPlayer[tNumber].Down();

			// モデルが読み込み済みか確認
			bool loaded = false;
			// Any child of the player's scene object whose name does not end in "Point" is taken
			// as a model already loaded. If only such point objects exist, the model is loaded and
			// moved to the character camera's layer before the turn continues.
			for (int i = b.space.player[tNumber].transform.childCount - 1; i >= 0; i--)
			{
				Transform tf = b.space.player[tNumber].transform.GetChild(i);
				if (!tf.name.EndsWith("Point"))
				{
					loaded = true;
					break;
				}
			}
			if (!loaded)
			{
				yield return b.StartCoroutine(b.space.player[tNumber].Load(b.space, b.unitPlayer[tNumber]));
				b.space.player[tNumber].SetLayer(b.space.characterCamera.gameObject.layer);
			}

			// Start-of-turn effects run only when the wait counter is zero. The counter is raised
			// by a value derived from speed right away, so re-entering Run for the same unit
			// before it counts down again skips this block.
			if (b.unit[b.turn].wait == 0)
			{
				b.unit[b.turn].wait += b.GetCountValue(b.unit[b.turn].spd);
				b.RaiseFinisherGauge((UnitPlayer)b.unit[b.turn], 5);
				int option = 0;
				// Picks the voice variant from the HP ratio. For example hp 30 of hp_Max 100 gives
				// 0.3, which is at least 0.2 but below 0.51, so option is 1. Below 0.2 gives 2,
				// and otherwise 0. hp_Max is assumed non-zero.
				float hpRate = (float)b.unit[b.turn].hp / (float)b.unit[b.turn].hp_Max;
				if (hpRate < 0.2f)
				{
					option = 2;
				}
				else if (hpRate < 0.51f)
				{
					option = 1;
				}
				GameManager.playVoice(((UnitPlayer)b.unit[b.turn]).saviorId - 1, 3, option, false, false);
				yield return b.StartCoroutine(DeSkill());
				yield return b.StartCoroutine(DoPassiveSkill());

				// statusDirty records whether any status slot changed, so the player panel is
				// refreshed once after all the checks. s holds the last message shown, and decides
				// the three-second pause further down.
				bool statusDirty = false;
				UnitBase tUnit = b.unit[b.turn];
				string s = string.Empty;

				// 毒
				if (tUnit.abnormalStatus[0] > 0)
				{
					// The chance of clearing status slot 0 grows by 10 points for each turn it has
					// lasted. For example a value of 3 clears it when GetRandom(0, 100) returns
					// below 30. If it does not clear, the counter goes up and the unit loses 10
					// percent of hp_Max, truncated, so hp_Max 250 costs 25 HP.
					if (Battle.GetRandom(0, 100) < tUnit.abnormalStatus[0] * 10)
					{
						tUnit.abnormalStatus[0] = 0;
						statusDirty = true;
						s = b.GetBattleMessage(110, new string[]{"{source}", tUnit.name});
					}
					else
					{
						tUnit.abnormalStatus[0]++;
						statusDirty = true;
						int tOld = tUnit.hp;
						int damage = (int)(tUnit.hp_Max * 0.1f);
						tUnit.hp -= damage;
						// HP is clamped at zero so the damage bar and the defeat check below never
						// see a negative value.
						if (tUnit.hp <= 0)
						{
							tUnit.hp = 0;
						}
						s = b.GetBattleMessage(114, new string[]{"{source}", tUnit.name, "{damage}", Battle.ToLarge(damage)});
						b.uiWindowPlayer[tUnit.number].SetHpDamage(tOld, tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
						// On defeat the damage message is shown first and s is then replaced by
						// the defeat message. The unit is marked as gone and as a prisoner, and
						// the current wave is recorded.
						if (tUnit.hp <= 0)
						{
							yield return b.StartCoroutine(showMessage(s));
							s = b.GetBattleMessage(115, new string[]{"{target}", tUnit.name});
							tUnit.exist = false;
							((UnitPlayer)tUnit).prisoner = true;
							((UnitPlayer)tUnit).dropout_wave = b.wave;
							// Losing a unit whose member_type is 1 ends the battle as a loss
							// outright. For other units it is a loss only when the scan finds no
							// party member still present with HP above zero, which leaves i equal
							// to the count.
							if (b.unit[b.turn].member_type == 1)
							{
								b.state = Battle.State.Lose;
							}
							else
							{
								int i = 0;
								while (i < b.unitPlayer.Count)
								{
									if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0)
									{
										break;
									}
									i++;
								}
								if (i == b.unitPlayer.Count)
								{
									b.state = Battle.State.Lose;
								}
							}
						}
					}
					yield return b.StartCoroutine(showMessage(s));
				}
				// A loss shows one more message and ends the coroutine at once, skipping the
				// remaining status checks and the command window.
				if (b.state == Battle.State.Lose)
				{
					yield return b.StartCoroutine(showMessage(b.GetBattleMessage(116, new string[0])));
					yield break;
				}

				// 気絶
				if (tUnit.exist && tUnit.abnormalStatus[1] > 0)
				{
					// Status slot 1 clears with a chance of 20 points for each turn it has lasted,
					// for example a value of 2 gives a chance of about 40 in 100. If it stays, the
					// counter rises and the unit loses this turn through the check after the
					// status block.
					if (Battle.GetRandom(0, 100) < tUnit.abnormalStatus[1] * 20)
					{
						tUnit.abnormalStatus[1] = 0;
						statusDirty = true;
						s = b.GetBattleMessage(112, new string[]{"{source}", tUnit.name});
					}
					else
					{
						tUnit.abnormalStatus[1]++;
						s = b.GetBattleMessage(109, new string[]{"{target}", tUnit.name});
						statusDirty = true;
					}
					yield return b.StartCoroutine(showMessage(s));
				}

				// 混乱
				if (tUnit.exist && (tUnit.abnormalStatus[2] > 0 || tUnit.abnormalStatus[3] > 0))
				{
					// Slot 2 can clear by chance like slot 1, but slot 3 never clears here. The
					// random action below runs only if the unit is not also under slot 1. When
					// only slot 3 is set, the action runs and no counter changes.
					if (tUnit.abnormalStatus[2] > 0 && Battle.GetRandom(0, 100) < tUnit.abnormalStatus[2] * 20)
					{
						tUnit.abnormalStatus[2] = 0;
						statusDirty = true;
						s = b.GetBattleMessage(111, new string[]{"{source}", tUnit.name});
						yield return b.StartCoroutine(showMessage(s));
					}
					else if (tUnit.abnormalStatus[1] == 0)
					{
						statusDirty = true;
						if (tUnit.abnormalStatus[2] > 0)
						{
							tUnit.abnormalStatus[2]++;
						}
						List<int> li = new List<int>();
						int tTargetSide;
						// About 4 in 10 rolls target the unit's own side. Otherwise side ^ 1 flips
						// side 0 to 1 and side 1 to 0, so the other side is attacked.
						if (Battle.GetRandom(0, 10) < 4)
						{
							tTargetSide = tUnit.side;
						}
						else
						{
							tTargetSide = tUnit.side ^ 1;
						}
						// Collects the indexes of living, present units on the chosen side. If
						// that side is 1 and nobody is left, the battle is won at once.
						for (int i = 0; i < b.unitSide[tTargetSide].Count; i++)
						{
							if (b.unitSide[tTargetSide][i].exist && b.unitSide[tTargetSide][i].hp > 0)
							{
								li.Add(i);
							}
						}
						if (li.Count == 0 && tTargetSide == 1)
						{
							b.state = Battle.State.Win;
							yield break;
						}
						// An attack against a random living index runs right away through the
						// damage player, using the normal number of player attacks.
						int tTargetNumber = li[Battle.GetRandom(0, li.Count - 1)];
						b.turnAction = Battle.TurnAction.Attack;
						s = b.unit[b.turn].name + "の攻撃！";
						yield return b.StartCoroutine(showMessage(s));
						int attackCount = b.GetAttackCountPlayer();
						yield return b.StartCoroutine(b.unitExecute.playDamage.Run(tTargetSide, 1, tTargetNumber, 1, null, attackCount));
					}
				}
				// Any status message stays on screen for three seconds before the message window
				// fades out.
				if (!string.IsNullOrEmpty(s))
				{
					yield return new WaitForSeconds(3f);
					b.uiWindowMessage.FadeOut(0f, 0.1f);
					yield return new WaitForSeconds(0.1f);
				}
				if (statusDirty)
				{
					b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
				}
				// A unit that is gone, or still carries status 1, 2 or 3, takes no command this
				// turn. Its panel is lowered and, unless a result is already set, the state moves
				// to UnitExecute.
				if (!tUnit.exist || tUnit.abnormalStatus[1] > 0 || tUnit.abnormalStatus[2] > 0 || tUnit.abnormalStatus[3] > 0)
				{
					b.uiWindowPlayer[tNumber].Up();
					if (b.state == Battle.State.Unknown)
					{
						b.state = Battle.State.UnitExecute;
					}
					yield break;
				}
			}

			// The default target comes from the stored previous target in the same place
			// OnTargetEnemy saves it. ShowDefaultTargetFrame returns -1 when no enemy can be
			// targeted, which is treated as a win.
			int tTargetEnemy = -1;
			if (!b.targetIndividual)
			{
				tTargetEnemy = b.previousTargetEnemy;
			}
			else
			{
				tTargetEnemy = b.unitPlayer[tNumber].previousTargetEnemy;
			}
			b.target = b.uiWindowEnemy.ShowDefaultTargetFrame(tTargetEnemy);
			if (b.target == -1)
			{
				b.uiWindowMessage.Play(b.unitPlayer[0].name + "達は戦闘に勝利した！", 0f, false);
				b.state = Battle.State.Win;
				yield break;
			}
			if (!b.targetIndividual)
			{
				b.previousTargetEnemy = b.target;
			}
			else
			{
				b.unitPlayer[tNumber].previousTargetEnemy = b.target;
			}

			// Four command panels are built in a fixed order, and index 3 is the finisher entry
			// made selectable here. A command chosen through the item or escape buttons does not
			// come from these panels.
			UIWindowCommand.PanelData[] tPanelData = new UIWindowCommand.PanelData[]
			{
				new UIWindowCommand.PanelData("attack", false, "攻 撃", "ATTACK", null, 0, null, default(Rect), null),
				new UIWindowCommand.PanelData("guard", false, "防 御", "GUARD", null, 0, null, default(Rect), null),
				new UIWindowCommand.PanelData("skill", false, "スキル", "SKILL", null, 0, null, default(Rect), null),
				new UIWindowCommand.PanelData("finisher", false, "SD", "STAR DRIVE", null, 0, null, default(Rect), null)
			};
			tPanelData[3].disable = false;
			b.uiWindowCommand.Set(b.actionButtonEnabled, tPanelData);
			b.uiWindowCommand.SetInformationType(UIWindowCommand.InformationType.Character);
			// With the OK button, the player's previous command is preselected and targeting is
			// hidden when that command needs no target. Without it, nothing is preselected, so the
			// first tap in OnAction ends the wait.
			if (b.actionButtonEnabled)
			{
				b.selectedCommand = b.unitPlayer[tNumber].previousAction;
				b.uiWindowCommand.Select(b.selectedCommand);
				if (b.selectedCommand != "attack" && b.selectedCommand != "finisher")
				{
					b.uiWindowEnemy.HideTargetFrameAll();
				}
				b.uiWindowCommand.onSelected = OnAction;
			}
			else
			{
				b.selectedCommand = null;
				b.uiWindowCommand.Select(b.selectedCommand);
				b.uiWindowCommand.onSelected = OnAction;
			}
			b.uiWindowCommand.FadeIn(0f, 0.25f);
			if (b.actionButtonEnabled)
			{
				b.uiButtonActionOK.onClick = OnExcute;
				b.uiButtonActionOK.interactive = true;
				// mExcute is cleared before the button appears, so a press left over from an
				// earlier turn cannot confirm this one.
				mExcute = false;
				b.uiButtonActionOK.FadeIn(0f, 0.25f);
			}
			b.uiButtonDrop.FadeIn(0f, 0.25f);
			if (GameManager.tutorialid == 9)
			{
				if (!b.uiButtonAuto.isVisible)
				{
					b.uiButtonAuto.FadeIn(0f, 0.25f);
				}
				b.uiButtonAuto.view._button.interactable = true;
			}
			if (GameManager.tutorialid == 9 && !b.uiButtonPause.isVisible)
			{
				b.uiButtonPause.FadeIn(0f, 0.25f);
			}
			b.uiButtonItem.FadeIn(0f, 0.25f);
			// The item button gets a handler only outside tower quests and when item data holds at
			// least one entry; otherwise it is disabled.
			if (!GameManager.isTowerQuest && GameManager.item_data != null && GameManager.item_data.Count > 0)
			{
				b.uiButtonItem.onButtonClick = OnItem;
			}
			else
			{
				b.uiButtonItem.Disable();
			}
			b.uiButtonItem.interactive = true;
			if (!b.uiWindowTurn.isVisible)
			{
				b.uiWindowTurn.FadeIn(0f, 0.25f);
			}
			yield return new WaitForSeconds(0.25f);
			// Showing the character model waits until the command window's fade tweens have
			// finished.
			yield return new WaitWhile(() => b.uiWindowCommand.isAnyTweenPlaying);

			b.uiWindowCommand.ShowModel(tNumber);
			if (b.unit[b.turn].isAlert)
			{
				b.uiWindowCommand.SetCharacterAlert(true);
			}
			else
			{
				b.uiWindowCommand.SetCharacterAlert(false);
			}
			b.uiButtonEscape.onButtonClick = OnEscape;
			b.uiButtonEscape.SetActive(GameManager.tutorialid == 9);
			b.uiWindowPlayerExt.SetActive(true);
			b.uiWindowPlayerExt.ShowState(b.unit[b.turn]);
			b.auto = b.autoBattle;
			if (!b.auto)
			{
				b.uiWindowInfoBar.SetMessage("行動を選択してください", 0f, 0.25f);
			}
			// Input is turned on only at this point, after every handler is wired, and the screen
			// image stops catching raycasts.
			b._Canvas.blocksRaycasts = true;
			b._Screen._image.raycastTarget = false;
			SetTargetFrameState(b.selectedCommand);
			// The pinch motion uses the same 0.2 HP ratio limit as the voice option above.
			bool isPinch = (float)b.unitPlayer[tNumber].hp / (float)b.unitPlayer[tNumber].hp_Max < 0.2f;
			b.space.player[tNumber].PlayPinchMotion(isPinch);

			// コマンド選択待ち
			while (true)
			{
				// Polls once per frame. While paused, auto is switched off and the selection
				// cleared, so after resuming the player has to choose again even if auto was on.
				if (!b.isPause)
				{
					// In motion test mode the command is forced from the test type. The
					// enemy-attack types tear the UI down and leave without setting a state, the
					// win types leave straight away, and every other type ends the wait.
					if (mBattle.isMotionTest)
					{
						if (mBattle.motionTestCommand == Battle.MotionTestType.Atack)
						{
							b.selectedCommand = "attack";
						}
						else if (mBattle.motionTestCommand == Battle.MotionTestType.Skill || mBattle.motionTestCommand == Battle.MotionTestType.AttackSkill)
						{
							b.selectedCommand = "skill";
						}
						else if (mBattle.motionTestCommand == Battle.MotionTestType.Finisher)
						{
							b.selectedCommand = "finisher";
						}
						else
						{
							if (mBattle.motionTestCommand == Battle.MotionTestType.EAttack || mBattle.motionTestCommand == Battle.MotionTestType.EAttackSkill)
							{
								b.uiWindowEnemy.SetTargetingStateAll(false, null);
								b._Canvas.blocksRaycasts = false;
								b.PlaySe(Battle.Se.Click);
								b.uiWindowEnemy.HideTargetFrameAll();
								b.uiWindowCommand.HideModel();
								b.uiWindowCommand.FadeOut(0f, 0.1f);
								b.uiWindowEnemy.HideStatusAll();
								b.uiWindowTurn.FadeOut(0f, 0.1f);
								b.uiWindowPlayer[tNumber].Up();
								b.uiButtonAuto.FadeOut(0f, 0.1f);
								b.uiWindowMessage.Play(string.Empty, 0f, false);
								b.uiButtonDrop.FadeOut(0f, 0.1f);
								b.uiButtonItem.FadeOut(0f, 0.1f);
								b.uiWindowInfoBar.FadeOutMessage(0f, 0.1f);
								if (b.unit[b.turn].isAlert)
								{
									b.uiWindowCommand.SetCharacterAlert(false);
								}
								yield break;
							}
							if (mBattle.motionTestCommand == Battle.MotionTestType.Win0 || mBattle.motionTestCommand == Battle.MotionTestType.Win1 || mBattle.motionTestCommand == Battle.MotionTestType.Win2)
							{
								yield break;
							}
						}
						break;
					}
					if (b.auto)
					{
						break;
					}
					if (b.actionButtonEnabled)
					{
						// With the OK button the wait ends only when mExcute is set and a command
						// is selected. Without it, any selected command ends the wait.
						if (mExcute && !string.IsNullOrEmpty(b.selectedCommand))
						{
							break;
						}
					}
					else if (!string.IsNullOrEmpty(b.selectedCommand))
					{
						break;
					}
				}
				else
				{
					b.auto = false;
					b.selectedCommand = null;
				}
				yield return null;
			}

			// Targeting and input are switched off and the command UI is hidden before the chosen
			// command is turned into a state.
			b.uiWindowEnemy.SetTargetingStateAll(false, null);
			b._Canvas.blocksRaycasts = false;
			b.PlaySe(Battle.Se.Click);
			b.uiWindowEnemy.HideTargetFrameAll();
			b.uiWindowCommand.HideModel();
			b.uiWindowCommand.FadeOut(0f, 0.1f);
			if (b.actionButtonEnabled)
			{
				b.uiButtonActionOK.FadeOut(0f, 0.1f);
			}
			// The enemy status, turn window and player panel are put away for auto and for every
			// command except skill and item. For skill and item they stay on screen.
			if (b.auto || !b.auto && !string.IsNullOrEmpty(b.selectedCommand) && b.selectedCommand.ToLower() != "skill" && b.selectedCommand.ToLower() != "item")
			{
				b.uiWindowEnemy.HideStatusAll();
				if (!b.auto)
				{
					b.uiWindowTurn.FadeOut(0f, 0.1f);
				}
				b.uiWindowPlayer[tNumber].Up();
			}
			b.uiWindowMessage.Play(string.Empty, 0f, false);
			b.uiButtonDrop.FadeOut(0f, 0.1f);
			b.uiButtonItem.FadeOut(0f, 0.1f);
			b.uiWindowInfoBar.FadeOutMessage(0f, 0.1f);
			if (b.unit[b.turn].isAlert)
			{
				b.uiWindowCommand.SetCharacterAlert(false);
			}
			// A manual choice sets turnAction, actionName and the next state. Skill and finisher
			// leave turnAction as it was, and escape and unknown commands are not saved as
			// previousAction. Auto switches the auto button image and hands the turn to
			// TurnPlayerAuto.
			if (!b.auto)
			{
				b.uiButtonAuto.FadeOut(0f, 0.1f);
				string tCommand = b.selectedCommand.ToLower();
				if (tCommand == "attack")
				{
					b.uiWindowMessage.FadeIn(0f, 0.1f);
					b.turnAction = Battle.TurnAction.Attack;
					b.unitPlayer[tNumber].previousAction = b.selectedCommand;
					b.actionName = "攻撃";
					b.state = Battle.State.UnitExecute;
				}
				else if (tCommand == "guard")
				{
					b.uiWindowMessage.FadeIn(0f, 0.1f);
					b.turnAction = Battle.TurnAction.Guard;
					b.unitPlayer[tNumber].previousAction = b.selectedCommand;
					b.actionName = "防御";
					b.state = Battle.State.UnitExecute;
				}
				else if (tCommand == "skill")
				{
					b.unitPlayer[tNumber].previousAction = b.selectedCommand;
					b.actionName = "スキル";
					b.state = Battle.State.TurnPlayerSkill;
				}
				else if (tCommand == "item")
				{
					b.turnAction = Battle.TurnAction.Item;
					b.unitPlayer[tNumber].previousAction = b.selectedCommand;
					b.actionName = "アイテム";
					b.state = Battle.State.TurnPlayerItem;
				}
				else if (tCommand == "finisher")
				{
					b.unitPlayer[tNumber].previousAction = b.selectedCommand;
					b.actionName = "SD";
					b.state = Battle.State.TurnPlayerFinisher;
				}
				else if (tCommand == "escape")
				{
					b.turnAction = Battle.TurnAction.Escape;
					b.actionName = "離脱";
					b.state = Battle.State.TurnPlayerEscape;
				}
				else
				{
					b.turnAction = Battle.TurnAction.Unknown;
					b.state = Battle.State.PlayerUnitOther;
				}
			}
			else
			{
				b.uiButtonAuto.view._transition.ReplaceImage("UIButtonAuto_Play");
				b.uiWindowMessage.FadeIn(0f, 0.1f);
				b.state = Battle.State.TurnPlayerAuto;
				b.uiWindowPlayerExt.SetActive(false);
				b.uiButtonEscape.SetActive(false);
			}
			// The short wait lets the 0.1-second fades started above finish before the caller
			// moves to the next state.
			yield return new WaitForSeconds(0.2f);
			yield return null;
		}
		
		/// <summary>
		/// Collects passive effects for the acting unit. Every proc_data entry of each accessory
		/// runs first. Then come the entries with work_terms 9 from skills whose skill_type is 1 or
		/// 2, read from passive_skill_mst. Each effect is yielded in turn, so their messages play
		/// one after another.
		/// </summary>
		private IEnumerator DoPassiveSkill()
		{
			if (mBattle.unit[mBattle.turn].master["accessory_data"] != null)
			{
				Hashtable accessory_data = (Hashtable)mBattle.unit[mBattle.turn].master["accessory_data"];
				// Accessories and skills are read with the string keys "1" up to Count, so the
				// tables must use keys numbered from 1 without gaps.
				for (int i = 0; i < accessory_data.Count; i++)
				{
					Hashtable h = (Hashtable)accessory_data[(i + 1).ToString()];
					List<object> proc_data = (List<object>)h["proc_data"];
					if (proc_data != null && proc_data.Count > 0)
					{
						for (int j = 0; j < proc_data.Count; j++)
						{
							yield return ProcessPassiveSkill((Hashtable)proc_data[j], mBattle.unit[mBattle.turn]);
						}
					}
				}
			}
			
			if (mBattle.unit[mBattle.turn].master["skill_data"] != null)
			{
				Hashtable skillData = (Hashtable)mBattle.unit[mBattle.turn].master["skill_data"];
				for (int i = 0; i < skillData.Count; i++)
				{
					Hashtable h1 = (Hashtable)skillData[(i + 1).ToString()];
					int skillType = (int)h1["skill_type"];
					if (skillType == 1 || skillType == 2)
					{
						int skillId = (int)h1["skill_id"];
						List<Hashtable> l = GameManager.GetSql("passive_skill_mst", "passive_skill_id=" + skillId);
						if (l != null && l.Count > 0)
						{
							List<object> list = (List<object>)l[0]["proc_data"];
							if (list != null && list.Count > 0)
							{
								for (int j = 0; j < list.Count; j++)
								{
									Hashtable ht = (Hashtable)list[j];
									int proc_type = (int)ht["proc_type"];
									int work_terms = (int)ht["work_terms"];
									if (work_terms == 9)
									{
										Debug.Log("行動時に実行するパッシブスキル:" + proc_type + ", " + work_terms + ", " + ht["proc_param"]);
										yield return ProcessPassiveSkill(ht, mBattle.unit[mBattle.turn]);
									}
								}
							}
						}
					}
				}
			}
			yield return null;
		}
		
		/// <summary>
		/// Applies one passive effect to a living unit according to proc_type, builds a message
		/// when something changed, and shows it. Parameters come from proc_param split on '@'. The
		/// unit is cast to UnitPlayer for the finisher gauge and the status panel.
		/// </summary>
		private IEnumerator ProcessPassiveSkill(Hashtable tData, UnitBase tUnit)
		{
			if (!tUnit.exist || tUnit.hp <= 0)
			{
				yield break;
			}
			
			string s = string.Empty;
			
			Battle b = mBattle;
			int tProcessType = (int)tData["proc_type"];
			string[] tProcessParam = null;
			if (tData["proc_param"] != null)
			{
				tProcessParam = ((string)tData["proc_param"]).Split('@');
			}
			switch (tProcessType)
			{
				case 201: // HPを回復する
					// The ratio is drawn between param0/100 and param1/100, applied to hp_Max,
					// divided by 100 and scaled by the recovery multiplier. For example
					// "1000@1000" with hp_Max 1000 gives 1000 × 10 / 100 = 100.
					int hp = (int)(tUnit.hp_Max * Battle.GetRandom((int.Parse(tProcessParam[0]) / 100.0f), (int.Parse(tProcessParam[1]) / 100.0f)) / 100 * tUnit.recoveryEffectEnhancement);
					// Healing is capped at hp_Max, and the message reports the amount actually
					// gained. For example hp 950 with a roll of 150 sets hp to 1000 and reports
					// 50. A unit already at full HP stays unchanged and reports 0.
					if (tUnit.hp + hp > tUnit.hp_Max)
					{
						if (tUnit.hp < tUnit.hp_Max)
						{
							hp = tUnit.hp_Max - tUnit.hp;
							tUnit.hp = tUnit.hp_Max;
						}
						else
						{
							hp = 0;
						}
					}
					else
						tUnit.hp += hp;
					
					b.PlaySe(Battle.Se.Healing);
					s = b.GetBattleMessage(118, new string[]{"{target}", tUnit.name, "{heal}", Battle.ToLarge(hp)});
					b.uiWindowPlayer[tUnit.number].SetHp(tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
					break;
				case 202: // SPを回復する
					// Same formula and cap as the HP case, without the recovery multiplier. For
					// example "1000@1000" with sp_Max 200 gives 200 × 10 / 100 = 20.
					int sp = (int)(tUnit.sp_Max * Battle.GetRandom((int.Parse(tProcessParam[0]) / 100.0f), (int.Parse(tProcessParam[1]) / 100.0f)) / 100);
					if (tUnit.sp + sp > tUnit.sp_Max)
					{
						if (tUnit.sp < tUnit.sp_Max)
						{
							sp = tUnit.sp_Max - tUnit.sp;
							tUnit.sp = tUnit.sp_Max;
						}
						else
						{
							sp = 0;
						}
					}
					else
						tUnit.sp += sp;

					b.PlaySe(Battle.Se.Healing);
					s = b.GetBattleMessage(120, new string[]{"{target}", tUnit.name, "{heal}", Battle.ToLarge(sp)});
					b.uiWindowPlayer[tUnit.number].SetSp(tUnit.sp, tUnit.sp_Max);
					break;
				case 203: // SDカウントを回復する
					// Both bounds are divided by 100 twice. For example "500@500" adds 5 / 100 =
					// 0.05 to the finisher gauge, which is then copied to the player panel.
					if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]))
					{
						float min = float.Parse(tProcessParam[0]) / 100.0f;
						float max = float.Parse(tProcessParam[1]) / 100.0f;
						var tUnit2 = (UnitPlayer)tUnit;
						tUnit2.finisherGauge += Battle.GetRandom(min, max) / 100.0f;
						b.uiWindowPlayer[tUnit.number].finisherGauge = tUnit2.finisherGauge;

						b.PlaySe(Battle.Se.Healing);
						s = b.GetBattleMessage(130, new string[]{"{target}", tUnit.name});
					}
					break;
				case 224: // 回復効果を強化
					// With a passing roll the recovery multiplier becomes 1 + param0/10000, for
					// example 2500 gives 1.25. A failed roll resets it to 1. The threshold is
					// param1/100, so the chance is tested afresh each time this runs.
					if (Battle.GetRandom(0, 100.0f) < int.Parse(tProcessParam[1])/100.0f)
					{
						tUnit.recoveryEffectEnhancement = 1+ (int.Parse(tProcessParam[0])) / 10000.0f;
					}
					else
					{
						tUnit.recoveryEffectEnhancement = 1;
					}
					break;
				case 125:
                    if (tUnit.exist && tUnit.hp > 0)
                    {
                        // Parameters 0 to 2 are step changes for buff slots 0 to 2, and parameter
                        // 3 divided by 100 is the threshold for a single roll that decides all
                        // three.
                        int value = int.Parse(tProcessParam[3]);
                            if (Battle.GetRandom(0, 100.0f) < value/100.0f)
                            {
                                Battle.Se seId = Battle.Se.Click;

                                for (int j = 0; j < 3; j++)
                                {
                                    seId = Battle.Se.Click;
                                    if (tProcessParam[j] != "0")
                                    {
                                        // Each slot moves by its step and is clamped to StepUpMin
                                        // below -2 or StepUpMax above 2. A unit with
                                        // status_resistance undoes any rise, and one with
                                        // curse_resistance undoes any fall.
                                        Battle.ProcType old = tUnit.buff[j];
                                        tUnit.buff[j] += int.Parse(tProcessParam[j]);
                                        if ((int)tUnit.buff[j] < -2)
                                        {
                                            tUnit.buff[j] = Battle.ProcType.StepUpMin;
                                        }
                                        else if ((int)tUnit.buff[j] > 2)
                                        {
                                            tUnit.buff[j] = Battle.ProcType.StepUpMax;
                                        }
                                        int id = 0;
                                        switch (j)
                                        {
                                            case 0: // 攻撃力変化
                                                if (old < tUnit.buff[j])
                                                {
                                                    if ((int)tUnit.master["status_resistance"] > 0)
                                                    {
                                                        tUnit.buff[j] = old;
                                                        break;
                                                    }
                                                    id = 121;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                    seId = Battle.Se.StatusUp;

                                                    // The step actually applied after clamping is
                                                    // written back into tData under the slot index, so
                                                    // the entry handed to AddOrRemoveSkillList records
                                                    // the real change.
                                                    tData[j.ToString()] = (int)tUnit.buff[j] - (int)old;
                                                }
                                                else if (old > tUnit.buff[j])
                                                {
                                                    if ((int)tUnit.master["curse_resistance"] > 0)
                                                    {
                                                        tUnit.buff[j] = old;
                                                        break;
                                                    }
                                                    id = 124;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                    seId = Battle.Se.StatusDown;

                                                    tData[j.ToString()] = (int)tUnit.buff[j] - (int)old;
                                                }
                                                // When a change brings a slot back to 0, a further
                                                // message is appended through MakeStatusMessage,
                                                // which builds on the text already in s.
                                                if (old != tUnit.buff[j] && tUnit.buff[j] == 0)
                                                {
                                                    id = 127;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                }
                                                break;
                                            case 1: // 防御力変化
                                                if (old < tUnit.buff[j])
                                                {
                                                    if ((int)tUnit.master["status_resistance"] > 0)
                                                    {
                                                        tUnit.buff[j] = old;
                                                        break;
                                                    }
                                                    id = 122;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                    seId = Battle.Se.StatusUp;
                                                    tData[j.ToString()] = (int)tUnit.buff[j] - (int)old;
                                                }
                                                else if (old > tUnit.buff[j])
                                                {
                                                    if ((int)tUnit.master["curse_resistance"] > 0)
                                                    {
                                                        tUnit.buff[j] = old;
                                                        break;
                                                    }
                                                    id = 125;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                    seId = Battle.Se.StatusDown;

                                                    tData[j.ToString()] = (int)tUnit.buff[j] - (int)old;
                                                }
                                                if (old != tUnit.buff[j] && tUnit.buff[j] == 0)
                                                {
                                                    id = 128;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                }
                                                break;
                                            case 2: // 命中力変化
                                                if (old < tUnit.buff[j])
                                                {
                                                    if ((int)tUnit.master["status_resistance"] > 0)
                                                    {
                                                        tUnit.buff[j] = old;
                                                        break;
                                                    }
                                                    id = 123;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                    seId = Battle.Se.StatusUp;
                                                    tData[j.ToString()] = (int)tUnit.buff[j] - (int)old;
                                                }
                                                else if (old > tUnit.buff[j])
                                                {
                                                    if ((int)tUnit.master["curse_resistance"] > 0)
                                                    {
                                                        tUnit.buff[j] = old;
                                                        break;
                                                    }
                                                    id = 126;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                    seId = Battle.Se.StatusDown;

                                                    tData[j.ToString()] = (int)tUnit.buff[j] - (int)old;
                                                }
                                                if (old != tUnit.buff[j] && tUnit.buff[j] == 0)
                                                {
                                                    id = 129;
                                                    s = b.MakeStatusMessage(s, id, tUnit.name);
                                                }
                                                break;
                                        }
                                    }
                                    // seId is reset to Click on each pass and used to mean no
                                    // sound, so a sound plays only for a slot whose rise or fall
                                    // was applied.
                                    if (seId != Battle.Se.Click)
                                        b.PlaySe(seId);
                                }
                                // When any change produced a message, the effect is registered
                                // with a one-turn duration through AddOrRemoveSkillList.
                                if (!string.IsNullOrEmpty(s))
                                {
                                    tData["proc_turn"] = 1;
                                    b.AddOrRemoveSkillList(1, tUnit, tData);
                                }

                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                    }
                    }
                    break;
			}

                // If the message window was hidden, it fades in, shows the text, holds it for one
                // second and fades out. If it was already visible, the text is appended and the
                // window stays. With no message only one frame passes.
                if (!string.IsNullOrEmpty(s))
                {
                    bool isVisible = b.uiWindowMessage.isVisible;
                    if (!isVisible)
                    {
                        b.uiWindowMessage.FadeIn(0f, 0.1f);
                        yield return new WaitForSeconds(0.1f);
                        b.uiWindowMessage.Play(s, 0f, false);
                    }
                    else
                    {
                        b.uiWindowMessage.PlayAdd(s, 0f, false);
                    }
                    if (!isVisible)
                    {
                        yield return new WaitForSeconds(1.0f);
                        b.uiWindowMessage.FadeOut(0f, 0.1f);
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                else
                {
                    yield return null;
                }
		}
	}
}
