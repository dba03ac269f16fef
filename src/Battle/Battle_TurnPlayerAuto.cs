/*
 * Plays one automatic turn for the player unit at battle.turn, reading and writing the shared
 * Battle object throughout. It picks a random living enemy as the target and loads the unit's 3D
 * model if needed. It then adds to the unit's wait count, raises its finisher gauge and plays a
 * voice chosen by remaining HP. DeSkill and the passive skills that fire on action run next,
 * followed by burn, paralysis, sleep and confusion in that order. Those status steps can end the
 * battle as Win or Lose or end the turn early; otherwise Run finishes with state UnitExecute,
 * turnAction Attack and battle.target set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Holds no fields of its own: mBattle and helpers such as DeSkill and showMessage come from
    /// Battle_TurnBase.
    /// </summary>
    public class Battle_TurnPlayerAuto : Battle_TurnBase
    {
        public Battle_TurnPlayerAuto(Battle tBattle)
        {
            // Run and the private coroutines read the current turn unit and every UI window
            // through this one Battle reference.
            mBattle = tBattle;
        }

        //--------
        public IEnumerator Run()
        {
            Battle battle = mBattle;

            // The state stays Unknown while the target is chosen and the model loads, and becomes
            // UnitExecute only once the model is ready.
            battle.state = Battle.State.Unknown;

            // The turn window is faded in only when hidden, so back-to-back automatic turns don't
            // restart its fade.
            if (!battle.uiWindowTurn.isVisible)
            {
                battle.uiWindowTurn.FadeIn(0.0f, 0.25f);
            }

            battle.turnAction = Battle.TurnAction.Attack;

            // 攻撃の対象を決める
            List<int> tList = new List<int>();
            // Collects the indices of enemies that exist and have HP left. One candidate is used
            // directly, several are drawn from with Battle.GetRandom, and with none battle.target
            // keeps its previous value.
            int l = battle.unitEnemy.Count;
            for (int i = 0; i < l; ++i)
            {
                if (battle.unitEnemy[i].exist && battle.unitEnemy[i].hp > 0)
                {
                    tList.Add(i);
                }
            }
            if (tList.Count == 1)
            {
                battle.target = tList[0];
            }
            else if (tList.Count > 1)
            {
                // The random bound is Count - 1, so the draw indexes into tList rather than into
                // unitEnemy directly.
                battle.target = tList[Battle.GetRandom(0, tList.Count - 1)];
            }

            battle.actionName = "攻撃";

            // 未ロードなら3Dモデルをロードする
            bool loaded = false;
            // tNumber is the unit's slot in the player lists, and it indexes space.player,
            // unitPlayer and uiWindowPlayer alike.
            int tNumber = battle.unit[battle.turn].number;
            // A player container whose children all end in "Point" counts as not loaded, and the
            // first child with any other name counts as the loaded model. For example, children
            // "HeadPoint" and "FootPoint" alone trigger a load, while an extra "Body" child skips
            // it.
            for (int i = battle.space.player[tNumber].transform.childCount - 1; i >= 0; i--)
            {
                Transform tf = battle.space.player[tNumber].transform.GetChild(i);

                if (!tf.name.EndsWith("Point"))
                {
                    loaded = true;
                    break;
                }
            }

            // The load coroutine is awaited before SetLayer, so the children it creates are
            // present and receive the character camera's layer.
            if (!loaded)
            {
                yield return battle.StartCoroutine(battle.space.player[tNumber].Load(battle.space, battle.unitPlayer[tNumber]));
                battle.space.player[tNumber].SetLayer(battle.space.characterCamera.gameObject.layer);
            }

            // From here the turn counts as executing; the burn step may still replace this with
            // Lose, and the confusion step with Win.
            battle.state = Battle.State.UnitExecute;

            // カウントを加算
            battle.unit[battle.turn].wait += battle.GetCountValue(battle.unit[battle.turn].spd);

            // 必殺技ゲージ上昇
            battle.RaiseFinisherGauge((UnitPlayer)battle.unit[battle.turn], 5);

            // The voice option comes from the HP ratio: below 0.2 gives 2, below 0.51 gives 1,
            // otherwise 0. For example, 45 of 100 HP is 0.45, so the option is 1. The float casts
            // stop integer division from truncating the ratio to 0.
            int option = 0;
            float hp = (float) battle.unit[battle.turn].hp / (float) battle.unit[battle.turn].hp_Max;
            if (hp < 0.2f)
            {
                option = 2;
            }
            else if (hp < 0.51f)
            {
                option = 1;
            }
            // saviorId is shifted down by one before use as the voice index; this call passes 3 as
            // its second argument, while the escape turn passes 4.
            GameManager.playVoice(((UnitPlayer)battle.unit[battle.turn]).saviorId - 1, 3, option);

            // DeSkill and then the on-action passive skills each run to completion before any
            // status effect is checked.
            yield return battle.StartCoroutine(DeSkill());
            yield return battle.StartCoroutine(DoPassiveSkill());

            // statusDirty records that some status counter was reset to 0, so the status display
            // is refreshed once after all the checks.
            bool statusDirty = false;

            UnitBase tUnit = battle.unit[battle.turn];
            // s keeps the latest status message and stays empty when no status applies; that
            // decides later whether the 3-second message hold runs.
            string s = string.Empty;

            // 灼熱
            if (tUnit.abnormalStatus[0] > 0)
            {
                // Burn clears with a threshold of counter * 10 against GetRandom(0, 100). The
                // counter grows each turn the burn stays, so the chance rises: a counter of 3
                // gives a threshold of 30.
                if (Battle.GetRandom(0, 100) < (tUnit.abnormalStatus[0] * 10))
                {
                    tUnit.abnormalStatus[0] = 0;
                    statusDirty = true;
                    s = battle.GetBattleMessage(110, new string[] { "{source}", tUnit.name });
                }
                else
                {
                    // When the burn stays, the counter increases and the unit loses 10% of hp_Max,
                    // truncated, with HP clamped at 0. For example, hp_Max 1234 takes 123 damage.
                    tUnit.abnormalStatus[0]++;
                    int tOld = tUnit.hp;
                    int damage = (int)(tUnit.hp_Max * 0.1f);
                    tUnit.hp -= damage;
                    if (tUnit.hp < 0)
                    {
                        tUnit.hp = 0;
                    }
                    s = battle.GetBattleMessage(114, new string[] { "{source}", tUnit.name, "{damage}", Battle.ToLarge(damage) });
                    // The HP bar animates from the pre-damage value in tOld down to the new HP.
                    battle.uiWindowPlayer[tUnit.number].SetHpDamage(tOld, tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
                    // A burn knockout shows the damage message first, then switches s to the
                    // defeat message. The unit is removed, marked prisoner with the current wave,
                    // and its player window is faded out.
                    if (tUnit.hp <= 0)
                    {
                        yield return battle.StartCoroutine(showMessage(s));

                        s = battle.GetBattleMessage(115, new string[] { "{target}", tUnit.name });
                        tUnit.exist = false;
                        ((UnitPlayer)tUnit).prisoner = true;
                        ((UnitPlayer)tUnit).dropout_wave = battle.wave;
                        battle.uiWindowPlayer[tNumber].FadeOut(0.25f, 0.75f);

                        // Losing a member_type 1 unit loses the battle at once; losing any other
                        // unit loses it only when no player unit with HP is left.
                        if (battle.unit[battle.turn].member_type == 1)
                        {
                            battle.state = Battle.State.Lose;
                        }
                        else
                        {
                            // unexist counts the units before the first living one and stops
                            // there, so it equals the list count only when every player is gone.
                            // For example, with three players and the second still alive, it stops
                            // at 1.
                            int unexist = 0;

                            for (int i = 0; i < battle.unitPlayer.Count; ++i)
                            {
                                if (battle.unitPlayer[i].exist && battle.unitPlayer[i].hp > 0)
                                {
                                    break;
                                }
                                unexist++;
                            }

                            if (unexist == battle.unitPlayer.Count)
                            {
                                battle.state = Battle.State.Lose;
                            }
                        }

                    }
                }
                // The burn message is shown whether the burn cleared, dealt damage or knocked the
                // unit out.
                yield return battle.StartCoroutine(showMessage(s));
            }

            // A Lose from burn shows the defeat message and closes the turn window before the unit
            // can act.
            if (battle.state == Battle.State.Lose)
            {
                yield return battle.StartCoroutine(showMessage(battle.GetBattleMessage(116, new string[] { })));
                battle.uiWindowTurn.FadeOut(0.0f, 0.1f);
                yield break;
            }

            // 麻痺
            if (tUnit.exist && tUnit.abnormalStatus[1] > 0)
            {
                // Paralysis clears with a threshold of counter * 20, so a counter of 2 gives 40.
                // Otherwise the counter grows and message 109 is shown.
                if (Battle.GetRandom(0, 100) < (tUnit.abnormalStatus[1] * 20))
                {
                    tUnit.abnormalStatus[1] = 0;
                    statusDirty = true;
                    s = battle.GetBattleMessage(112, new string[] { "{source}", tUnit.name });
                }
                else
                {
                    tUnit.abnormalStatus[1]++;
                    s = battle.GetBattleMessage(109, new string[] { "{target}", tUnit.name });
                }
                yield return battle.StartCoroutine(showMessage(s));
            }

            // 眠り & 混乱
            if (tUnit.exist && (tUnit.abnormalStatus[2] > 0 || tUnit.abnormalStatus[3] > 0))
            {
                // Sleep can clear only while its counter is above 0, with a threshold of counter *
                // 20. A woken unit with no other status continues to the normal attack set up at
                // the start.
                if ((tUnit.abnormalStatus[2] > 0) && Battle.GetRandom(0, 100) < (tUnit.abnormalStatus[2] * 20))
                {
                    tUnit.abnormalStatus[2] = 0;
                    statusDirty = true;
                    s = battle.GetBattleMessage(111, new string[] { "{source}", tUnit.name });
                    yield return battle.StartCoroutine(showMessage(s));
                }
                else if (tUnit.abnormalStatus[1] == 0)
                {
                    if (tUnit.abnormalStatus[2] > 0)
                    {
                        tUnit.abnormalStatus[2]++;
                    }

                    // 攻撃対象の陣営を決める
                    List<int> li = new List<int>();

                    int tTargetSide;
                    // The unit hits its own side when GetRandom(0, 10) is below 4 and the other
                    // side otherwise; side ^ 1 flips 0 to 1 and 1 to 0.
                    if (Battle.GetRandom(0, 10) < 4)
                    {
                        tTargetSide = tUnit.side; // 自軍同士
                    }
                    else
                    {
                        tTargetSide = tUnit.side ^ 1; // 反対側
                    }

                    for (int i = 0; i < battle.unitSide[tTargetSide].Count; ++i)
                    {
                        if (battle.unitSide[tTargetSide][i].exist && battle.unitSide[tTargetSide][i].hp > 0)
                        {
                            li.Add(i);
                        }
                    }

                    // If side 1 is chosen and has no living unit, the battle is won before any
                    // attack is made.
                    if (li.Count == 0 && tTargetSide == 1)
                    {
                        // 敵が全滅なら勝利
                        battle.state = Battle.State.Win;
                        battle.uiWindowTurn.FadeOut(0.0f, 0.1f);
                        yield break;
                    }

                    // tTargetNumber indexes unitSide[tTargetSide] and is drawn only from the
                    // living indices gathered in li.
                    int tTargetNumber = li[Battle.GetRandom(0, li.Count - 1)];

                    battle.turnAction = Battle.TurnAction.Attack;
                    s = battle.unit[battle.turn].name + "の攻撃！";
                    yield return battle.StartCoroutine(showMessage(s));
                    int attackCount = battle.GetAttackCountPlayer();
                    // The attack goes through the shared playDamage routine with the player's
                    // attack count, and the turn waits for it to finish.
                    yield return battle.StartCoroutine(battle.unitExecute.playDamage.Run(tTargetSide, 1, tTargetNumber, 1, null, attackCount));
                }
            }

            // When any status message was produced, it stays up for 3 seconds and the message
            // window fades out before the turn goes on.
            if (!String.IsNullOrEmpty(s))
            {
                yield return new WaitForSeconds(3.0f);
                battle.uiWindowMessage.FadeOut(0.0f, 0.1f);
                yield return new WaitForSeconds(0.1f);
            }

            if (statusDirty)
            {
                // The status display is refreshed once, here, if any status was cleared above.
                battle.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
            }

            // The turn ends here when the unit is gone or still paralysed, asleep or confused: its
            // player window is raised with Up and the turn window fades out. The state becomes
            // UnitExecute only if it is still Unknown, so any state already set is kept.
            if (!tUnit.exist || tUnit.abnormalStatus[1] > 0 || tUnit.abnormalStatus[2] > 0 || tUnit.abnormalStatus[3] > 0)
            {
                battle.uiWindowPlayer[tNumber].Up();

                if(battle.state == Battle.State.Unknown)
                {
                    // ターン終了
                    battle.state = Battle.State.UnitExecute;
                }
             
                battle.uiWindowTurn.FadeOut(0.0f, 0.1f);
                yield break;
            }

            // Reaching this point means the unit acts normally, with the Attack action and the
            // target chosen at the start.
            yield return null;
        }
        //-------
        private IEnumerator DoPassiveSkill()
        {
            Battle battle = mBattle;

            // Scans the turn unit's skill_data for passive skills of type 1 or 2 and looks each
            // one up in passive_skill_mst. Every proc_data entry whose work_terms is 9 is run, one
            // after another. A missing master row or an empty proc_data skips that skill.
            if (battle.unit[battle.turn].master["skill_data"] != null)
            {
                Hashtable skill_data = (Hashtable)battle.unit[battle.turn].master["skill_data"];

                for (int i = 0; i < skill_data.Count; ++i)
                {
                    // Entries are keyed by their 1-based position as a string, so skill_data needs
                    // contiguous keys "1", "2" and so on up to its count.
                    Hashtable ht = (Hashtable)skill_data[(i + 1).ToString()];
                    int skillType = (int)ht["skill_type"];

                    if (skillType == 1 || skillType == 2) // 1:通常パッシブスキル、2:共通パッシブスキル
                    {
                        int skillId = (int)ht["skill_id"];
                        List<Hashtable> lh = GameManager.GetSql("passive_skill_mst", "passive_skill_id=" + skillId);

                        if (lh != null && lh.Count > 0)
                        {
                            List<object> pl = (List<object>)(lh[0]["proc_data"]);

                            if (pl != null && pl.Count > 0)
                            {
                                for (int j = 0; j < pl.Count; j++)
                                {
                                    // ht is reused for the proc entry; the outer skill entry is no
                                    // longer read at this point.
                                    ht = (Hashtable)pl[j];
                                    int proc_type = (int)ht["proc_type"];
                                    int work_terms = (int)ht["work_terms"];

                                    if (work_terms == 9) // 行動時
                                    {
                                        // HP回復&自己強化
                                        Debug.Log("行動時に実行するパッシブスキル:" + proc_type + ", " + work_terms + ", " + ht["proc_param"]);
                                        // Each matching proc is yielded in turn, so its message
                                        // timing finishes before the next proc starts.
                                        yield return ProcessPassiveSkill(ht, battle.unit[battle.turn]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            yield return null;
        }

        private IEnumerator ProcessPassiveSkill(Hashtable tData, UnitBase tUnit)
        {
            // A unit that is gone or at 0 HP gets no passive effect and no message.
            if (!tUnit.exist || tUnit.hp <= 0)
            {
                yield break;
            }

            string s = string.Empty;
            Battle battle = mBattle;
            int tProcessType = (int)tData["proc_type"];
            string[] tProcessParam = null;

            if(tData["proc_param"] != null)
            {
                // proc_param is an '@'-separated list whose positions depend on proc_type; without
                // proc_param the array stays null.
                tProcessParam = ((string)tData["proc_param"]).Split(new Char[] { '@' });
            }

            switch (tProcessType)
            {
                case (int)Battle.EffectIndex.NormalStatus:
                    {
                        if (!tUnit.exist || tUnit.hp <= 0)
                        {
                            break;
                        }

                        // For a stat change, params 0 to 2 are step changes for ATK, TEC and SPD,
                        // and param 3 is the chance in hundredths of a percent. For example, 2500
                        // becomes 25 and succeeds when GetRandom(0, 100) falls below it.
                        int value = int.Parse(tProcessParam[3]);

                        if (Battle.GetRandom(0.0f, 100.0f) < (value / 100.0f))
                        {
                            Battle.Se seId = Battle.Se.Click;

                            // seId is reset for each stat, so each changed stat plays its own up
                            // or down sound and unchanged stats play none.
                            for (int i = 0; i < 3; ++i)
                            {
                                seId = Battle.Se.Click;

                                if (tProcessParam[i] != "0")
                                {
                                    Battle.ProcType old = tUnit.buff[i];
                                    // The step is added to the buff enum value and then clamped:
                                    // anything below Down2 becomes StepUpMin and anything above
                                    // Up2 becomes StepUpMax.
                                    tUnit.buff[i] += int.Parse(tProcessParam[i]);

                                    if ((int)tUnit.buff[i] < (int)Battle.ProcType.Down2)
                                    {
                                        tUnit.buff[i] = Battle.ProcType.StepUpMin;
                                    }
                                    else if ((int)tUnit.buff[i] > (int)Battle.ProcType.Up2)
                                    {
                                        tUnit.buff[i] = Battle.ProcType.StepUpMax;
                                    }

                                    int id = 0;

                                    switch (i)
                                    {
                                        // A rise is cancelled when status_resistance is positive
                                        // and a drop when curse_resistance is positive; old is
                                        // restored and the inner break leaves the switch. A kept
                                        // change adds message 121 or 124 and stores the applied
                                        // step difference in tData under the stat index.
                                        case 0: // ATK
                                            if (old < tUnit.buff[i])
                                            {
                                                if ((int)tUnit.master["status_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                id = 121;
                                                s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                seId = Battle.Se.StatusUp;
                                                tData[i.ToString()] = (int)tUnit.buff[i] - (int)old;
                                            }
                                            else if (old > tUnit.buff[i])
                                            {
                                                if ((int)tUnit.master["curse_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                id = 124;
                                                s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                seId = Battle.Se.StatusDown;
                                                tData[i.ToString()] = (int)tUnit.buff[i] - (int)old;
                                            }

                                            // A change that brings the stat back to Normal adds
                                            // message 127 as well.
                                            if (old != tUnit.buff[i])
                                            {
                                                if (tUnit.buff[i] == Battle.ProcType.Normal)
                                                {
                                                    id = 127;
                                                    s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                }
                                            }
                                            break;
                                        // Same rules as ATK, with messages 122 and 125 for a rise
                                        // or drop and 128 for a return to Normal.
                                        case 1: // TEC
                                            if (old < tUnit.buff[i])
                                            {
                                                if ((int)tUnit.master["status_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                id = 122;
                                                s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                seId = Battle.Se.StatusUp;
                                                tData[i.ToString()] = (int)tUnit.buff[i] - (int)old;
                                            }
                                            else if (old > tUnit.buff[i])
                                            {
                                                if ((int)tUnit.master["curse_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                id = 125;
                                                s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                seId = Battle.Se.StatusDown;
                                                tData[i.ToString()] = (int)tUnit.buff[i] - (int)old;
                                            }

                                            if (old != tUnit.buff[i])
                                            {
                                                if (tUnit.buff[i] == Battle.ProcType.Normal)
                                                {
                                                    id = 128;
                                                    s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                }
                                            }
                                            break;
                                        // Same rules as ATK, with messages 123 and 126 for a rise
                                        // or drop and 129 for a return to Normal.
                                        case 2: // SPD
                                            if (old < tUnit.buff[i])
                                            {
                                                if ((int)tUnit.master["status_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                id = 123;
                                                s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                seId = Battle.Se.StatusUp;
                                                tData[i.ToString()] = (int)tUnit.buff[i] - (int)old;
                                            }
                                            else if (old > tUnit.buff[i])
                                            {
                                                if ((int)tUnit.master["curse_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                id = 126;
                                                s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                seId = Battle.Se.StatusDown;
                                                tData[i.ToString()] = (int)tUnit.buff[i] - (int)old;
                                            }

                                            if (old != tUnit.buff[i])
                                            {
                                                if (tUnit.buff[i] == Battle.ProcType.Normal)
                                                {
                                                    id = 129;
                                                    s = battle.MakeStatusMessage(s, id, tUnit.name);
                                                }
                                            }
                                            break;
                                    }
                                }

                                if (seId != Battle.Se.Click)
                                {
                                    battle.PlaySe(seId);
                                }
                            }

                            // A non-empty message means at least one change was kept, so the proc
                            // entry is registered with AddOrRemoveSkillList with proc_turn set to
                            // 1. tData is the proc hashtable itself, so these writes land on that
                            // object.
                            if (!String.IsNullOrEmpty(s))
                            {
                                tData["proc_turn"] = 1;

                                battle.AddOrRemoveSkillList(1, tUnit, tData);
                            }

                            // The status window is refreshed even when the roll failed or nothing
                            // changed.
                            battle.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                    }
                    break;
                // Heal restores hp_Max times a random percentage between param0/100 and
                // param1/100, scaled by recoveryEffectEnhancement. With hp_Max 1000, params 1000
                // and 2000 and no enhancement, that is 100 to 200 HP. The amount is capped at the
                // missing HP and is 0 for a full unit, so the message reports what was actually
                // restored.
                case (int)Battle.EffectIndex.Heal:
                    {
                        // HP回復
                        int tPoint = (int)((float)tUnit.hp_Max * Battle.GetRandom(int.Parse(tProcessParam[0]) / 100.0f, int.Parse(tProcessParam[1]) / 100.0f) / 100.0f * tUnit.recoveryEffectEnhancement);

                        if (tUnit.hp + tPoint > tUnit.hp_Max)
                        {
                            if (tUnit.hp < tUnit.hp_Max)
                            {
                                tPoint = tUnit.hp_Max - tUnit.hp;
                                tUnit.hp = tUnit.hp_Max;
                            }
                            else
                            {
                                tPoint = 0;
                            }
                        }
                        else
                        {
                            tUnit.hp += tPoint;
                        }

                        battle.PlaySe(Battle.Se.Healing);
                        s = battle.GetBattleMessage(118, new string[] { "{target}", tUnit.name, "{heal}", Battle.ToLarge(tPoint) });
                        battle.uiWindowPlayer[tUnit.number].SetHp(tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
                    }
                    break;
                // SP heal uses the same formula on sp_Max, without the enhancement factor, and is
                // capped the same way.
                case (int)Battle.EffectIndex.SpHeal:
                    {
                        // Sp回復
                        int tPoint = (int)((float)tUnit.sp_Max * Battle.GetRandom(int.Parse(tProcessParam[0]) / 100.0f, int.Parse(tProcessParam[1]) / 100.0f) / 100.0f);

                        if (tUnit.sp + tPoint > tUnit.sp_Max)
                        {
                            if (tUnit.sp < tUnit.sp_Max)
                            {
                                tPoint = tUnit.sp_Max - tUnit.sp;
                                tUnit.sp = tUnit.sp_Max;
                            }
                            else
                            {
                                tPoint = 0;
                            }
                        }
                        else
                        {
                            tUnit.sp += tPoint;
                        }

                        battle.PlaySe(Battle.Se.Healing);
                        s = battle.GetBattleMessage(120, new string[] { "{target}", tUnit.name, "{heal}", Battle.ToLarge(tPoint) });
                        battle.uiWindowPlayer[tUnit.number].SetSp(tUnit.sp, tUnit.sp_Max);
                    }
                    break;
                // Both params are in hundredths and the roll is divided by 100 again, so params
                // 500 and 1000 add 0.05 to 0.10 to the gauge. If either param is empty, nothing
                // happens and no message is shown.
                case (int)Battle.EffectIndex.FinisherGauge:
                    {
                        if (!String.IsNullOrEmpty(tProcessParam[0]) && !String.IsNullOrEmpty(tProcessParam[1]))
                        {
                            float min = (float.Parse(tProcessParam[0]) / 100.0f);
                            float max = (float.Parse(tProcessParam[1]) / 100.0f);

                            ((UnitPlayer)tUnit).finisherGauge += Battle.GetRandom(min, max) / 100.0f;
                            // The player window's gauge is set directly to the unit's new value.
                            battle.uiWindowPlayer[tUnit.number].finisherGauge = ((UnitPlayer)tUnit).finisherGauge;
                            battle.PlaySe(Battle.Se.Healing);
                            s = battle.GetBattleMessage(130, new string[] { "{target}", tUnit.name });
                        }
                    }
                    break;
                // With chance param1 in hundredths of a percent, the heal multiplier becomes 1 +
                // param0/10000; for example, 2500 gives 1.25. A failed roll resets it to 1.0. No
                // message is shown, and only Heal procs that run after this one use the new value.
                case (int)Battle.EffectIndex.RecoveryEffectEnhancement:
                    {
                        if (Battle.GetRandom(0.0f, 100.0f) < (int.Parse(tProcessParam[1]) / 100.0f))
                        {
                            tUnit.recoveryEffectEnhancement = 1.0f + (int.Parse(tProcessParam[0]) / 10000.0f);
                        }
                        else
                        {
                            tUnit.recoveryEffectEnhancement = 1.0f;
                        }
                    }
                    break;
            }

            if (!String.IsNullOrEmpty(s))
            {
                // isVisible is read before any fade-in, so only a window opened here is held for a
                // second and closed again. A window that was already open gets the text appended
                // and stays open for later messages.
                bool isVisible = battle.uiWindowMessage.isVisible;
                if (!battle.uiWindowMessage.isVisible)
                {
                    battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
                    yield return new WaitForSeconds(0.1f);
                    battle.uiWindowMessage.Play(s, 0.0f);
                }
                else
                {
                    battle.uiWindowMessage.PlayAdd(s, 0.0f);
                }

                if (!isVisible)
                {
                    yield return new WaitForSeconds(1.0f);
                    battle.uiWindowMessage.FadeOut(0.0f, 0.1f);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                // With no message, the coroutine still yields a single frame.
                yield return null;
            }
        }
    }
}
