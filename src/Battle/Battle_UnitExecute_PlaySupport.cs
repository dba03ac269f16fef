/*
 * Applies the effects of skill and status entries to battle units as coroutines run by the Battle
 * object. Run picks the living targets, either one unit or a whole side, and waits on
 * ExecuteByProcType for each one in turn. ExecuteByProcType reads proc_type and the '@'-separated
 * proc_param from the entry Hashtable, changes the unit's stats, flags or buffs, refreshes the
 * player or enemy window and builds a message. tType 1 applies an effect; -1 skips most effects
 * and, in the cases that handle it, reverts them; any non-zero tType is then passed to
 * Battle.AddOrRemoveSkillList. Some cases write values back into the entry table (applied deltas,
 * clamped params, a follow-up heal) for a later call on the same entry to read.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


namespace Battle
{
    /// <summary>
    /// Keeps no battle data of its own: every effect reads and writes the units, UI windows and
    /// entry tables owned by the Battle it was given.
    /// </summary>
    public class Battle_UnitExecute_PlaySupport
    {
        /// <summary>
        /// Battle that owns the unit lists, UI windows and sound playback, and whose StartCoroutine
        /// runs every nested coroutine here; set once in the constructor.
        /// </summary>
        private Battle mBattle;


        public Battle_UnitExecute_PlaySupport(Battle tBattle, Battle_UnitExecute tUnitExecute)
        {
            mBattle = tBattle;
        }


        /// <summary>
        /// tTargetType 1 hits only the unit at tTargetNumber on side tTargetSide, 2 hits every unit
        /// on that side in list order, and any other value does nothing. Each effect is awaited
        /// before the next target starts, so messages and fades play one unit at a time. Side 0 is
        /// handled as the player side further down.
        /// </summary>
        public IEnumerator Run(int tTargetSide, int tTargetType, int tTargetNumber, int tType, Hashtable tData)
        {
            Battle b = mBattle;

            if (tTargetType == 1)
            {
                // The index is not checked here, so tTargetNumber must be a valid slot in that
                // side's list.
                UnitBase unit = b.unitSide[tTargetSide][tTargetNumber];
                // Absent units and units at 0 HP are skipped, so an effect never lands on a
                // defeated unit.
                if (unit.exist && unit.hp > 0)
                {
                    yield return b.StartCoroutine(ExecuteByProcType(tTargetSide, tType, tData, unit));
                }
            }
            else if (tTargetType == 2)
            {
                for (int i = 0; i < b.unitSide[tTargetSide].Count; i++)
                {
                    UnitBase unit = b.unitSide[tTargetSide][i];
                    // The living check runs just before each unit, so it sees the state left by
                    // the targets handled earlier in the loop.
                    if (unit.exist && unit.hp > 0)
                    {
                        yield return b.StartCoroutine(ExecuteByProcType(tTargetSide, tType, tData, unit));
                    }
                }
            }

            // Final yield, so the caller resumes a frame later even when no target qualified.
            yield return null;
        }


        /// <summary>
        /// tData must hold proc_type and proc_turn as boxed ints, since both are unboxed at once;
        /// proc_param is optional, and every case that indexes tProcessParam needs it present. Many
        /// failure paths end with yield break, which also skips the skill list update and the
        /// message at the end, so a failed roll or a resisted effect leaves the entry unregistered.
        /// </summary>
        private IEnumerator ExecuteByProcType(int tTargetSide, int tType, Hashtable tData, UnitBase tUnit)
        {
            Battle b = mBattle;
            // Collects the message text; if it is still empty at the end, no message is shown.
            string s = string.Empty;
            int id = 0;

            int tProcType = (int)tData["proc_type"];
            int procTurn = (int)tData["proc_turn"];
            string[] tProcessParam = null;
            // The params arrive as one '@'-joined string, e.g. "1000@2000" becomes {"1000",
            // "2000"}; most values are percentages scaled by 100.
            if (tData["proc_param"] != null)
            {
                tProcessParam = ((string)tData["proc_param"]).Split('@');
            }

            switch (tProcType)
            {

                //*** ステータス ***
                //HP回復
                case 201:
                    // The heal is hp_Max times a percentage picked by GetRandom between the two
                    // params divided by 100, scaled by recoveryEffectEnhancement and rounded half
                    // up by adding 0.5 before the cast. Example: params 1000@2000 give a range of
                    // 10 to 20; a pick of 15 with hp_Max 500 and enhancement 1 heals 500 * 15 /
                    // 100 = 75.
                    if (tType != -1)
                    {
                        if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]))
                        {
                            float min = int.Parse(tProcessParam[0]) / 100f;
                            float max = int.Parse(tProcessParam[1]) / 100f;

                            int hp = (int)(tUnit.hp_Max * Battle.GetRandom(min, max) / 100f * tUnit.recoveryEffectEnhancement + 0.5);

                            // Overheal is trimmed so hp never passes hp_Max and the message shows
                            // only what was gained: at 480/500 a heal of 75 becomes 20, and a unit
                            // already full gets 0 with hp left unchanged.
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
                            {
                                tUnit.hp += hp;
                            }

                            b.PlaySe(Battle.Se.Healing);

                            s = b.GetBattleMessage(118, new string[] { "{target}", tUnit.name, "{heal}", Battle.ToLarge(hp) });

                            // Side 0 updates the player's HP bar directly; any other side redraws
                            // the enemy window from the unit.
                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer[tUnit.number].SetHp(tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
                            }
                            else
                            {
                                b.uiWindowEnemy[tUnit.number].ShowState((UnitEnemy)tUnit);
                            }
                        }
                    }

                    break;

                //SP回復
                case 202:
                    if (tType != -1)
                    {
                        // SP is handled only for side 0, with the same percentage scaling as the
                        // HP heal but truncated rather than rounded and with no recovery
                        // enhancement.
                        if (tTargetSide == 0)
                        {
                            int sp = (int)(tUnit.sp_Max * Battle.GetRandom(int.Parse(tProcessParam[0]) / 100f, int.Parse(tProcessParam[1]) / 100f) / 100f);

                            // Same trimming as the HP heal, so sp never passes sp_Max and the
                            // message shows the SP actually gained.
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
                            {
                                tUnit.sp += sp;
                            }

                            b.PlaySe(Battle.Se.Healing);

                            s = b.GetBattleMessage(120, new string[] { "{target}", tUnit.name, "{heal}", Battle.ToLarge(sp) });

                            b.uiWindowPlayer[tUnit.number].SetSp(tUnit.sp, tUnit.sp_Max);
                        }
                    }
                    break;

                //フィニッシャーゲージ回復
                case 203:
                    if (tType != -1)
                    {
                        // The params are parsed as floats here and the gauge gain is the random
                        // pick divided by 100, so params 5000@5000 add 0.5; the cast to UnitPlayer
                        // means this case needs a player target.
                        if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]))
                        {
                            float min = float.Parse(tProcessParam[0]) / 100f;
                            float max = float.Parse(tProcessParam[1]) / 100f;

                            ((UnitPlayer)tUnit).finisherGauge += Battle.GetRandom(min, max) / 100f;
                            // The window's gauge is copied from the unit after the change so both
                            // show the same value.
                            b.uiWindowPlayer[tUnit.number].finisherGauge = ((UnitPlayer)tUnit).finisherGauge;

                            b.PlaySe(Battle.Se.Healing);

                            s = b.GetBattleMessage(130, new string[] { "{target}", tUnit.name });
                        }
                    }
                    break;

                //状態異常回復
                case 204:
                    if (tType != -1)
                    {
                        if (!string.IsNullOrEmpty(tProcessParam[0]))
                        {
                            // Param 0 clears statuses 0 to 2 together, but only when
                            // abnormalStatus[3] is non-zero; otherwise the coroutine ends at once
                            // with no message and no skill list update. Params 1 to 3 clear only
                            // abnormalStatus[param - 1].
                            int value = int.Parse(tProcessParam[0]);
                            if (value == 0)
                            {
                                if (tUnit.abnormalStatus[3] == 0)
                                {
                                    yield break;
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    tUnit.abnormalStatus[i] = 0;
                                }
                            }
                            else
                            {
                                tUnit.abnormalStatus[value - 1] = 0;
                            }

                            // Turns the param into the message ID shown below; each of the four
                            // values has its own ID.
                            switch (value)
                            {
                                case 0:
                                    id = 113;
                                    break;
                                case 1:
                                    id = 110;
                                    break;
                                case 2:
                                    id = 112;
                                    break;
                                case 3:
                                    id = 111;
                                    break;
                            }

                            b.PlaySe(Battle.Se.Healing);

                            s = b.GetBattleMessage(id, new string[] { "{source}", tUnit.name });

                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                            else
                            {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                    }
                    break;

                //状態異常・能力低下回復
                case 205:
                    if (tType != -1)
                    {
                        // Params 0 to 2 are flags, one per abnormal status index: a flag of 1
                        // clears that status only if it is set, and each clear appends its own
                        // message line, joined to earlier lines by a newline.
                        for (int i = 0; i < 3; i++)
                        {
                            if (!string.IsNullOrEmpty(tProcessParam[i]) && int.Parse(tProcessParam[i]) == 1 && tUnit.abnormalStatus[i] != 0)
                            {
                                tUnit.abnormalStatus[i] = 0;
                                if (!string.IsNullOrEmpty(s))
                                {
                                    s += "\n";
                                }

                                switch (i)
                                {
                                    case 0:
                                        id = 110;
                                        break;
                                    case 1:
                                        id = 112;
                                        break;
                                    case 2:
                                        id = 111;
                                        break;
                                }

                                s += b.GetBattleMessage(id, new string[] { "{source}", tUnit.name });
                            }
                        }

                        // Param 3 set to 1 also resets every negative buff slot to SetpUpIni and
                        // drops every proc 125 entry from the unit's skill list.
                        if (!string.IsNullOrEmpty(tProcessParam[3]) && int.Parse(tProcessParam[3]) == 1)
                        {
                            // Tracks whether any buff was actually reset, so the message line is
                            // added only when something changed.
                            bool dirty = false;
                            for (int i = 0; i < 3; i++)
                            {
                                if (tUnit.buff[i] < 0)
                                {
                                    tUnit.buff[i] = Battle.ProcType.SetpUpIni;
                                    dirty = true;
                                }
                            }

                            if (dirty)
                            {
                                if (!string.IsNullOrEmpty(s))
                                {
                                    s += "\n";
                                }
                                s += b.GetBattleMessage(142, new string[] { "{target}", tUnit.name });
                            }

                            if (tUnit.skillList != null)
                            {
                                // Walks from the end so that, if AddOrRemoveSkillList(-1, ...)
                                // takes the entry out of skillList, the entries still to visit
                                // keep their indexes.
                                for (int i = tUnit.skillList.Count - 1; i >= 0; i--)
                                {
                                    Hashtable ht = tUnit.skillList[i];
                                    if (ht != null && ht["proc_type"] != null)
                                    {
                                        int procType = (int)ht["proc_type"];
                                        if (procType == 125)
                                        {
                                            b.AddOrRemoveSkillList(-1, tUnit, ht);
                                        }
                                    }
                                }
                            }
                        }

                        // The sound and window refresh happen only when at least one message line
                        // was added, that is, when a status or a buff was actually cleared.
                        if (!string.IsNullOrEmpty(s))
                        {
                            b.PlaySe(Battle.Se.Healing);

                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                            else
                            {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                    }
                    break;

                //物理攻撃
                case 210:
                    // With tType 1 the physical attack multiplier is scaled by param / 100 (150
                    // gives x1.5, compounding with any earlier multiplier); every other call,
                    // including the ending one, resets it to 1 instead of dividing it back.
                    if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[0]))
                    {
                        UnityEngine.Debug.Log("A_物理攻撃:" + tProcessParam[0]);
                        tUnit.physicalAttack *= int.Parse(tProcessParam[0]) / 100f;
                    }
                    else
                    {
                        tUnit.physicalAttack = 1f;
                    }
                    break;

                //継続ダメージ
                case 212:
                    // The unit must still be alive, so a continuing-damage tick never runs on a
                    // unit already at 0 HP.
                    if (tType != -1 && tUnit.hp > 0)
                    {
                        if (!string.IsNullOrEmpty(tProcessParam[0]))
                        {
                            int damage = 0;
                            // On side 0 the damage is param percent of hp_Max, truncated and
                            // capped at the current hp: 10 with hp_Max 500 deals 50, or only 30 if
                            // 30 HP remain.
                            if (tTargetSide == 0)
                            {
                                int tOld = tUnit.hp;
                                damage = (int)((float)tUnit.hp_Max * int.Parse(tProcessParam[0]) / 100f);
                                if (tUnit.hp - damage < 0)
                                {
                                    damage = tUnit.hp;
                                }
                                tUnit.hp -= damage;
                                if (tUnit.hp < 0)
                                {
                                    tUnit.hp = 0;
                                }

                                // The old hp is passed along with the new one so the player window
                                // can show the drop.
                                b.uiWindowPlayer[tUnit.number].SetHpDamage(tOld, tUnit.hp, tUnit.hp_Max, tUnit.isAlert);

                                s = b.GetBattleMessage(101, new string[] { "{target}", tUnit.name, "{damage}", Battle.ToLarge(damage) });

                                // Taking damage feeds the finisher gauge: 10 if the player's
                                // previous action was "guard", 15 otherwise; a zero-damage tick
                                // adds nothing.
                                if (damage > 0)
                                {
                                    b.RaiseFinisherGauge((UnitPlayer)tUnit, ((UnitPlayer)tUnit).previousAction == "guard" ? 10 : 15);
                                }
                            }
                            else
                            {
                                // On any other side the whole remaining hp is removed, so the tick
                                // always defeats the enemy.
                                damage = tUnit.hp;
                                tUnit.hp = 0;
                                b.uiWindowEnemy[tUnit.number].ShowState((UnitEnemy)tUnit);
                            }

                            if (tUnit.hp <= 0)
                            {
                                if (tTargetSide == 1)
                                {
                                    // The fight ends here only for the last enemy standing in the last wave;
                                    // otherwise the turn's end decides (next wave or go on).
                                    bool lastEnemy = b.wave == b.waveCount && !b.unitEnemy.Exists(e => e.exist && e.hp > 0);
                                    if (lastEnemy)
                                    {
                                        // The closing line and result 1 are set before the fade,
                                        // and only for the last enemy of the last wave.
                                        yield return b.StartCoroutine(showMessage("戦いが終わった……"));
                                        b.result = 1;
                                    }

                                    if (b.space.enemy == null)
                                    {
                                        yield return null;
                                    }

                                    // Every defeated enemy fades out over one second, has its
                                    // window hidden, waits half a second and then goes through
                                    // GetDrop.
                                    yield return b.StartCoroutine(b.space.enemy[tUnit.number].FadeOut(1f));
                                    b.uiWindowEnemy[tUnit.number].view.SetActive(false);
                                    yield return new WaitForSeconds(0.5f);
                                    yield return b.StartCoroutine(b.GetDrop((UnitEnemy)tUnit));
                                    // For any other enemy the coroutine ends here, which also
                                    // skips the skill list update and the message at the end.
                                    if (!lastEnemy)
                                    {
                                        yield break;
                                    }

                                    // Closing the fight: the state is set to finished, the pause
                                    // button fades out, auto battle is canceled and all audio
                                    // stops before the coroutine ends.
                                    b.state = Battle.State.BattleFinished;
                                    b.uiButtonPause.FadeOut(0f, 0.1f);
                                    b.CancelAutoBattle();
                                    BattleUIBase.AudioManager.StopAll();
                                    b.state = Battle.State.BattleFinished;
                                    yield break;
                                }

                                // A player brought to 0 HP only has its status window redrawn
                                // here; the damage message is shown at the end as usual.
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                        }
                    }
                    break;

                //状態異常付与
                case 214:
                    if (tType != -1)
                    {
                        // Needs a living target, both params and no status immunity (set by case
                        // 403); the roll from GetRandom(0, 100) must be below param 1 divided by
                        // 100, so 3000 gives a threshold of 30. Any failure ends the coroutine
                        // without registering the entry.
                        if (tUnit.hp > 0 && !string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]) && !tUnit.statusAbnormalInvalid)
                        {
                            float ransd = Battle.GetRandom(0f, 100f);
                            float rate = int.Parse(tProcessParam[1]) / 100f;
                            if (ransd < rate)
                            {
                                int value = int.Parse(tProcessParam[0]);

                                // When the acting unit, b.unit[b.turn], is an enemy whose
                                // monster_resource_mst row has an entry_camera value,
                                // abnormalStatus[3] is set on the target before the resistance
                                // check below, so it stays set even if the status itself is
                                // resisted.
                                if (b.unit[b.turn].side == Const.SideEnemy)
                                {
                                    List<Hashtable> lh = GameManager.GetSql("monster_resource_mst", "resource_id=" + b.unitEnemy[b.unit[b.turn].number].monster_id, null, 0, 0);
                                    if (lh != null && lh.Count > 0 && lh[0]["entry_camera"] != null)
                                    {
                                        tUnit.abnormalStatus[3] = 1;
                                    }
                                }

                                // Params 1 to 4 choose the message; 3 and 4 share one ID.
                                switch (value)
                                {
                                    case 1:
                                        id = 107;
                                        break;
                                    case 2:
                                        id = 109;
                                        break;
                                    case 3:
                                    case 4:
                                        id = 108;
                                        break;
                                }

                                // Turns the param into the abnormalStatus index 0 to 3; indexes 0
                                // to 2 are blocked by the matching resistance in the unit's master
                                // data, while index 3 has no resistance check.
                                value--;

                                if (value == 0 && (int)tUnit.master["hurt_resistance"] > 0 ||
                                    value == 1 && (int)tUnit.master["madness_resistance"] > 0 ||
                                    value == 2 && (int)tUnit.master["palsy_resistance"] > 0)
                                {
                                    yield break;
                                }

                                // Only reached when no resistance applied, so a resisted status
                                // leaves no message and no skill list entry.
                                tUnit.abnormalStatus[value] = 1;

                                s = b.GetBattleMessage(id, new string[] { "{target}", tUnit.name });

                                if (tTargetSide == 0)
                                {
                                    b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                                }
                                else
                                {
                                    b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                                }
                            }
                            else
                            {
                                yield break;
                            }
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    break;

                //ダメージ補正解除
                case 217:
                    // Runs for every tType, including the ending call, and clears damageCorrect to
                    // 0.
                    tUnit.damageCorrect = 0f;
                    break;


                //再生
                case 119:
                    // tType -1 ends regeneration with its own message. tType 1 with a roll below
                    // param 1 divided by 100 turns regeneration on and stores a one-turn HP heal
                    // aimed at this unit alone. Every other call, a failed roll included, exits
                    // without touching the skill list.
                    if (tType == -1)
                    {
                        //終了時機能
                        s = b.GetBattleMessage(139, new string[] { "{target}", tUnit.name });
                        tUnit.regeneration = false;
                    }
                    else if (tType == 1 &&
                        !string.IsNullOrEmpty(tProcessParam[1]) &&
                        Battle.GetRandom(0f, 100f) < (int.Parse(tProcessParam[1]) / 100f))
                    {
                        Hashtable ht = new Hashtable();
                        ht["proc_type"] = 201;

                        // The nested heal has range 0 to param 0, so param 2000 heals between 0
                        // and 20 percent of hp_Max when case 201 runs it.
                        string procParam = "0" + "@" + int.Parse(tProcessParam[0]);
                        ht["proc_param"] = procParam;
                        ht["proc_turn"] = 1;
                        // The heal and its single-unit target are written into the same entry
                        // table that is later handed to AddOrRemoveSkillList, so the registered
                        // entry carries them.
                        tData["proc_data"] = ht;
                        tData["target_side"] = tTargetSide;
                        tData["target_type"] = 1;
                        tData["target_number"] = tUnit.number;

                        s = b.GetBattleMessage(138, new string[] { "{target}", tUnit.name });
                        tUnit.regeneration = true;
                    }
                    else
                    {
                        yield break;
                    }
                    if (tTargetSide == 0)
                    {
                        b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                    }
                    else
                    {
                        b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                    }
                    break;

                //****************
                //フニッシャーゲージ増加量変化
                case 121:
                    if (tType == -1)
                    {
                        //終了時にフィニッシャーゲージが残っていてもOKなので、何もしないで終了
                    }
                    else
                    {
                        // Needs a player target. Param 0 is both chance and amount: the roll from
                        // GetRandom(0, 100) must be below param / 100, and the gauge then gains
                        // param / 100, so 50 adds 0.5 with a threshold of 0.5.
                        UnitPlayer player = (UnitPlayer)tUnit;
                        if (Battle.GetRandom(0, 100) < int.Parse(tProcessParam[0]) / 100f)
                        {

                            player.finisherGauge += int.Parse(tProcessParam[0]) / 100f;
                            // The gauge is capped at 1, and reaching the cap plays the full-gauge
                            // sound.
                            if (player.finisherGauge >= 1)
                            {
                                player.finisherGauge = 1;
                                b.PlaySe(Battle.Se.FinisherGaugeFull);
                            }

                            //このUIを更新
                            b.uiWindowPlayer[player.number].finisherGauge = player.finisherGauge;

                            s = b.GetBattleMessage(130, new string[] { "{target}", tUnit.name });
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    break;
                //命中率アップ
                case 401:
                    // The successful apply shifts dex by param 0 divided by 100 with integer
                    // division (1000 gives 10, 150 gives 1), keeping dex within 0 to 100.
                    if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[1]))
                    {
                        if (Battle.GetRandom(0f, 100f) < int.Parse(tProcessParam[1]) / 100f)
                        {
                            int old = 0;
                            // tData["old"] holds the dex left by the previous apply on this entry,
                            // so a repeat announces only a rise beyond that value; the first apply
                            // compares with the current dex.
                            if (tData["old"] != null)
                            {
                                old = (int)tData["old"];
                            }
                            else
                            {
                                old = tUnit.dex;
                            }

                            int dex = int.Parse(tProcessParam[0]) / 100;
                            // When clamped, proc_param is rewritten with the step actually
                            // applied, so the revert subtracts exactly that: dex 95 with param
                            // 1000 stops at 100, proc_param becomes "500@" plus the chance, and
                            // the revert later subtracts 5 to return to 95.
                            if (tUnit.dex + dex > 100)
                            {
                                dex = 100 - tUnit.dex;
                                tData["proc_param"] = dex * 100 + "@" + tProcessParam[1];
                                tUnit.dex = 100;
                            }
                            else if (tUnit.dex + dex < 0)
                            {
                                dex = 0 - tUnit.dex;
                                tData["proc_param"] = dex * 100 + "@" + tProcessParam[1];
                                tUnit.dex = 0;
                            }
                            else
                            {
                                tUnit.dex += dex;
                            }

                            // Recorded after clamping so the next apply on this entry compares
                            // against the value actually reached.
                            tData["old"] = tUnit.dex;

                            if (tUnit.dex > old)
                            {
                                s = b.GetBattleMessage(134, new string[] { "{target}", tUnit.name });
                            }

                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                            else
                            {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    else
                    {
                        // Every other call reverts the shift using the stored, possibly rewritten
                        // param; message 135 and the window refresh happen only when dex lands
                        // exactly on dex_Ini, and otherwise the result is kept within 0 to 100.
                        tUnit.dex -= int.Parse(tProcessParam[0]) / 100;
                        if (tUnit.dex == tUnit.dex_Ini)
                        {
                            s = b.GetBattleMessage(135, new string[] { "{target}", tUnit.name });
                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                            else
                            {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                        else if (tUnit.dex > 100)
                        {
                            tUnit.dex = 100;
                        }
                        else if (tUnit.dex < 0)
                        {
                            tUnit.dex = 0;
                        }
                    }
                    break;

                //スキル威力アップ
                case 402:
                    if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[1]))
                    {
                        if (Battle.GetRandom(0f, 100f) < int.Parse(tProcessParam[1]) / 100f)
                        {
                            // The new skill power multiplier is param 0 divided by 100 (150 gives
                            // 1.5); it replaces only a smaller value, and an equal or weaker one
                            // exits without being registered.
                            float skillPowerUp = int.Parse(tProcessParam[0]) / 100f;
                            if (tUnit.skillPowerUp < skillPowerUp)
                            {
                                // If a boost is already active, the earlier proc 402 entries are
                                // removed first so that only the new one stays listed; the loop
                                // walks a copy because the removal call may change skillList.
                                if (tUnit.skillPowerUp > 1f && tUnit.skillList != null)
                                {
                                    foreach (Hashtable data in new List<Hashtable>(tUnit.skillList))
                                    {
                                        if ((int)data["proc_type"] == 402)
                                        {
                                            b.AddOrRemoveSkillList(-1, tUnit, data);
                                        }
                                    }
                                }
                                tUnit.skillPowerUp = skillPowerUp;
                                s = b.GetBattleMessage(140, new string[] { "{target}", tUnit.name });
                            }
                            else
                            {
                                yield break;
                            }

                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                            else
                            {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    else
                    {
                        // Every other call resets the multiplier to 1 and refreshes the window.
                        tUnit.skillPowerUp = 1f;
                        s = b.GetBattleMessage(141, new string[] { "{target}", tUnit.name });
                        if (tTargetSide == 0)
                        {
                            b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                        else
                        {
                            b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                        }
                    }
                    break;

                //状態異常無効
                case 403:
                    // Param 0 divided by 100 is the success threshold; success sets the immunity
                    // flag that case 214 checks before inflicting a status, and every other call
                    // clears it.
                    if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[0]))
                    {
                        if (Battle.GetRandom(0f, 100f) < int.Parse(tProcessParam[0]) / 100f)
                        {
                            tUnit.statusAbnormalInvalid = true;
                            s = b.GetBattleMessage(136, new string[] { "{target}", tUnit.name });
                            if (tTargetSide == 0)
                            {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            }
                            else
                            {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    else
                    {
                        tUnit.statusAbnormalInvalid = false;
                        s = b.GetBattleMessage(137, new string[] { "{target}", tUnit.name });
                        if (tTargetSide == 0)
                        {
                            b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                        else
                        {
                            b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                        }
                    }
                    break;

                //防御無視
                case 114:
                    // Success turns off the unit's availabilityDef; every other call turns it back
                    // on.
                    if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[0]))
                    {
                        if (Battle.GetRandom(0f, 100f) < int.Parse(tProcessParam[0]) / 100f)
                        {
                            UnityEngine.Debug.Log("P_防御無視:" + tProcessParam[0]);
                            tUnit.availabilityDef = false;
                        }
                        else
                        {
                            yield break;
                        }
                    }
                    else
                    {
                        tUnit.availabilityDef = true;
                    }
                    break;

                //ステータスアップダウン
                case 125:
                    // Since && binds tighter than ||, this runs when tType is 1 with a chance in
                    // param 3 and a roll at or under param 3 divided by 100, or on every tType -1
                    // call. A failed tType 1 roll exits; tType 0 falls through without changes.
                    if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[3]) && Battle.GetRandom(0f, 100f) <= int.Parse(tProcessParam[3]) / 100f || tType == -1)
                    {
                        Battle.Se seId = Battle.Se.Click;

                        for (int i = 0; i < 3; i++)
                        {
                            // Reset for each slot, so every changed slot plays its own up or down
                            // sound and an unchanged slot plays none.
                            seId = Battle.Se.Click;
                            // Params 0 to 2 are signed step changes for the three buff slots; a
                            // value of exactly "0" leaves that slot alone on apply.
                            if (tType == 1 && tProcessParam[i] != "0" || tType == -1)
                            {
                                Battle.ProcType old = tUnit.buff[i];
                                if (tType == 1)
                                {
                                    // Apply adds the step and clamps it to StepUpMin..StepUpMax;
                                    // the revert subtracts the delta this entry stored under "0",
                                    // "1" or "2", so a clamped apply is undone by only what it
                                    // changed. Example: buff 0 with param "-1" drops to -1 and
                                    // stores -1; the revert sets 0 - (-1) = 0.
                                    tUnit.buff[i] += int.Parse(tProcessParam[i]);
                                    if (tUnit.buff[i] < Battle.ProcType.StepUpMin)
                                    {
                                        tUnit.buff[i] = Battle.ProcType.StepUpMin;
                                    }
                                    else if (tUnit.buff[i] > Battle.ProcType.StepUpMax)
                                    {
                                        tUnit.buff[i] = Battle.ProcType.StepUpMax;
                                    }
                                }
                                else if (tType == -1 && tData[i.ToString()] != null)
                                {
                                    tUnit.buff[i] = old - (int)tData[i.ToString()];
                                }
                                switch (i)
                                {
                                    //攻撃力
                                    case 0:

                                        // A rise blocked by status_resistance, or a fall blocked
                                        // by curse_resistance, restores the old value and breaks
                                        // out of the inner switch only, so no delta or message is
                                        // recorded and the loop goes on to the next slot.
                                        if (old < tUnit.buff[i])
                                        {
                                            if (tType == 1)
                                            {
                                                if ((int)tUnit.master["status_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                tData[i.ToString()] = tUnit.buff[i] - old;
                                            }
                                            id = 121;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                            seId = Battle.Se.StatusUp;
                                        }
                                        else if (old > tUnit.buff[i])
                                        {
                                            if (tType == 1 && (int)tUnit.master["curse_resistance"] > 0)
                                            {
                                                tUnit.buff[i] = old;
                                                break;
                                            }
                                            id = 124;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                            seId = Battle.Se.StatusDown;
                                            tData[i.ToString()] = tUnit.buff[i] - old;
                                        }

                                        // A slot that moved back to exactly 0 gets an extra line
                                        // after its up or down message.
                                        if (old != tUnit.buff[i] && tUnit.buff[i] == 0)
                                        {
                                            id = 127;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                        }
                                        break;
                                    //加速力
                                    case 1:
                                        if (old < tUnit.buff[i])
                                        {
                                            if (tType == 1)
                                            {
                                                if ((int)tUnit.master["status_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                tData[i.ToString()] = tUnit.buff[i] - old;
                                            }
                                            id = 122;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                            seId = Battle.Se.StatusUp;
                                        }
                                        else if (old > tUnit.buff[i])
                                        {
                                            if (tType == 1)
                                            {
                                                if ((int)tUnit.master["curse_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                tData[i.ToString()] = tUnit.buff[i] - old;
                                            }
                                            id = 125;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                            seId = Battle.Se.StatusDown;
                                        }

                                        if (old != tUnit.buff[i] && tUnit.buff[i] == 0)
                                        {
                                            id = 128;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                        }
                                        break;
                                    //精神力
                                    case 2:
                                        if (old < tUnit.buff[i])
                                        {
                                            if (tType == 1)
                                            {
                                                if ((int)tUnit.master["status_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                tData[i.ToString()] = tUnit.buff[i] - old;
                                            }
                                            id = 123;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                            seId = Battle.Se.StatusUp;
                                        }
                                        else if (old > tUnit.buff[i])
                                        {
                                            if (tType == 1)
                                            {
                                                if ((int)tUnit.master["curse_resistance"] > 0)
                                                {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                tData[i.ToString()] = tUnit.buff[i] - old;
                                            }
                                            id = 126;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                            seId = Battle.Se.StatusDown;
                                        }

                                        if (old != tUnit.buff[i] && tUnit.buff[i] == 0)
                                        {
                                            id = 129;
                                            s = b.MakeStatusMessage(s, id, tUnit.name);
                                        }
                                        break;
                                }
                            }

                            // Click stands for "no change", so only a slot that actually rose or
                            // fell plays a sound.
                            if (seId != Battle.Se.Click)
                            {
                                b.PlaySe(seId);
                            }
                        }

                        if (tTargetSide == 0)
                        {
                            b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                        else
                        {
                            b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);

                        }
                    }
                    else if (tType == 1)
                    {
                        yield break;
                    }
                    break;

                //****************
                //助っ人の素早さ変更
                case 306:
                    // Only the ending call acts: it lowers agl_doping by param 0 while the unit is
                    // alive and agl_doping is positive.
                    if (tType == -1 && tUnit.agl_doping > 0 && tProcessParam != null && tProcessParam.Length > 0 && tUnit.hp > 0)
                    {
                        tUnit.agl_doping -= int.Parse(tProcessParam[0]);
                    }
                    break;

            }

            // tType 0 runs the effect without touching the skill list; 1 and -1 are passed on so
            // AddOrRemoveSkillList can register or drop the entry.
            if (tType != 0)
            {
                b.AddOrRemoveSkillList(tType, tUnit, tData);
            }
            // Waits until the message is shown and then holds for one more second before the next
            // target runs.
            if (!string.IsNullOrEmpty(s))
            {
                yield return b.StartCoroutine(showMessage(s));
                yield return new WaitForSeconds(1);
            }
            else
            {
                yield return null;
            }
        }
        /// <summary>
        /// Fades in the hidden message window over 0.1 seconds and then starts the text, or appends
        /// the text when the window is already open; either way it then waits 0.1 seconds. Empty
        /// text does nothing.
        /// </summary>
        protected IEnumerator showMessage(string s)
        {
            UnityEngine.Debug.Log("Battle_TurnBase:showMessage:" + s);
            if (!string.IsNullOrEmpty(s))
            {
                Battle b = mBattle;
                if (!b.uiWindowMessage.isVisible)
                {
                    b.uiWindowMessage.FadeIn(0.0f, 0.1f);
                    yield return new WaitForSeconds(0.1f);
                    b.uiWindowMessage.Play(s, 0.0f, false);
                }
                else
                {
                    b.uiWindowMessage.PlayAdd(s, 0.0f, false);
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

    }



}
