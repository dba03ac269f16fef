/*
 * Applies recovery-style item and skill effects to one unit or a whole side, as Unity coroutines
 * run on the shared Battle object. Run first lets a player unit call out when the acting unit is
 * on the player side. It then reads the process type and parameters from the effect's Hashtable
 * and hands each living target to ExecuteByProcType in turn. ExecuteByProcType changes the
 * target's values for that process type: damage factor, finisher gauge, step buffs, HP, SP or
 * ailment clearing. It then plays sounds, refreshes the player or enemy window, and shows a
 * floating number and a message before waiting. Both methods are iterators, so nothing happens
 * unless they are driven as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Runs the recovery process for an action. Its only state is the Battle reference, and every
    /// change it makes goes to units and windows owned by that Battle.
    /// </summary>
    public class Battle_UnitExecute_PlayRecover
    {
        /// <summary>
        /// Shared battle state read and written by both coroutines: units, current turn, selected
        /// command, windows, sounds and the coroutine host.
        /// </summary>
        private Battle mBattle;

        /// <summary>
        /// Stores the Battle that both coroutines work on.
        /// </summary>
        public Battle_UnitExecute_PlayRecover(Battle tBattle, Battle_UnitExecute tUnitExecute)
        {
            mBattle = tBattle;
        }

        /// <summary>
        /// Plays the caller voice, then applies the effect described by tData. tTargetSide indexes
        /// battle.unitSide, tTargetType 1 means one unit and 2 means the whole side, and
        /// tTargetNumber is the index on that side for type 1.
        /// </summary>
        public IEnumerator Run(int tTargetSide, int tTargetType, int tTargetNumber, Hashtable tData)
        {
            var battle = mBattle;

            // Only a player-side acting unit (battle.unit indexed by the current turn) gets a
            // voice line; enemy actions go straight to the effect.
            if (battle.unit[battle.turn].side == Const.SidePlayer)
            {
                // Index in battle.unit of the unit that will speak; -1 means nobody speaks and no
                // one-second pause is added.
                var number = -1;

                // ●リーダーモードの検索[一人一枠(味方全部表示)].
                var leader = 0;
                // The leader search scans the first unitPlayer.Count entries of battle.unit and
                // takes the first with member_type 1; if none matches, index 0 stays the leader.
                var count = battle.unitPlayer.Count;
                for (var i = 0; i < count; ++i)
                {
                    if (battle.unit[i].member_type == 1)
                    {
                        leader = i;
                        break;
                    }
                }

                // A single-target effect gives the line to the target when an item was used, or
                // when a skill was aimed at a unit other than the caster; a skill used on oneself
                // stays silent.
                if (tTargetType == 1)
                {
                    if (battle.selectedCommand == "item" ||
                    (battle.selectedCommand == "skill" && battle.turn != tTargetNumber))
                    {
                        number = tTargetNumber;
                    }
                }
                else if (tTargetType == 2 && battle.turn == leader)
                {
                    // When the leader casts on the whole side, the first other player unit that
                    // exists and has HP above zero speaks; if none is alive, nobody does.
                    for (var i = 0; i < count; ++i)
                    {
                        if (leader == i)
                        {
                            continue;
                        }
                        if (battle.unitPlayer[i].exist && 0 < battle.unitPlayer[i].hp)
                        {
                            number = i;
                            break;
                        }
                    }
                }
                else if (tTargetType == 2 && battle.turn != leader)
                {
                    // When a non-leader casts on the whole side, the leader speaks, with no check
                    // that the leader exists or has HP.
                    number = leader;
                }

                if (number != -1)
                {
                    // The voice index is the speaker's saviorId minus one, with 10 and a random 0
                    // or 1 passed on; the cast expects number to point at a player unit.
                    GameManager.playVoice(((UnitPlayer)battle.unit[number]).saviorId - 1, 10, Battle.GetRandom(0, 1), false, true);
                    yield return new WaitForSeconds(1.0f);
                }
            }

            // Both keys are unboxed straight to int, so tData must hold boxed ints under proc_type
            // and proc_turn.
            int tProcessType = (int)tData["proc_type"];
            int tProcessTurn = (int)tData["proc_turn"];

            // Target type 1 applies the effect to exactly the unit at tTargetNumber;
            // ExecuteByProcType itself skips that unit if it is gone or at zero HP.
            if (tTargetType == 1)
            {
                yield return battle.StartCoroutine(ExecuteByProcType(battle.unitSide[tTargetSide][tTargetNumber], tTargetSide, tTargetNumber, tProcessType, tProcessTurn, tData));
            }
            else if (tTargetType == 2)
            {
                // Target type 2 walks the side in order and applies the effect to each living unit
                // one after another, so each target's number, message and wait finish before the
                // next begins. Any other target type does nothing after the voice.
                int tall = battle.unitSide[tTargetSide].Count;
                for (int t = 0; t < tall; ++t)
                {
                    if (battle.unitSide[tTargetSide][t].exist && 0 < battle.unitSide[tTargetSide][t].hp)
                    {
                        yield return battle.StartCoroutine(ExecuteByProcType(battle.unitSide[tTargetSide][t], tTargetSide, t, tProcessType, tProcessTurn, tData));
                    }
                }
                // An extra second after the last target of a side-wide effect.
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Applies one process type to one unit, then shows the result through a floating number, a
        /// message, a window refresh and timed waits. It ends at once when the unit is gone or has
        /// no HP left.
        /// </summary>
        private IEnumerator ExecuteByProcType(UnitBase tUnit, int tTargetSide, int tTargetNumber, int tProcessType, int tProcessTurn, Hashtable tData)
        {
            if (!tUnit.exist || tUnit.hp <= 0)
            {
                yield break;
            }

            var battle = mBattle;
            // value stays -1 unless the HP or SP case sets it, and only a value above zero draws
            // the floating number below. id holds the message id for the status and cure cases,
            // where 0 means none has been chosen yet.
            int value = -1;
            int id = 0;
            var message = string.Empty;

            // proc_param is split on '@' into positional fields whose meaning depends on the
            // process type; for example "3000@5000" gives fields 0 and 1.
            var tProcessParam = ((string)tData["proc_param"])?.Split('@');

            switch (tProcessType)
            {
                // Type 217: field 0 is the damage factor in hundredths and field 1 the chance in
                // hundredths of a percent. With 150@5000 the roll on 0–100 must be under 50, and
                // on success damageCorrect becomes 1.5 and the effect is recorded in the unit's
                // skill list; no message is set.
                case 217:
                    // ダメージ補正.
                    if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]) && Battle.GetRandom(0.0f, 100.0f) < (int.Parse(tProcessParam[1]) / 100.0f))
                    {
                        tUnit.damageCorrect = int.Parse(tProcessParam[0]) / 100.0f;
                        battle.AddOrRemoveSkillList(1, tUnit, tData);
                    }
                    break;

                case 120:
                    // フィニッシャーゲージ増加減少.
                    {
                        var tPlayer = (UnitPlayer)tUnit;
                        // Fields 0 and 1 bound the change in hundredths of a percent: 1000@2000
                        // rolls between 10 and 20, then divides by 100, adding 0.1 to 0.2 to a
                        // gauge kept between 0 and 1; negative fields lower it.
                        tPlayer.finisherGauge += Battle.GetRandom(int.Parse(tProcessParam[0]) / 100.0f, int.Parse(tProcessParam[1]) / 100.0f) / 100.0f;

                        // The full-gauge sound plays whenever the sum reaches or passes 1,
                        // including when the gauge was already full.
                        if (1.0f <= tPlayer.finisherGauge)
                        {
                            tPlayer.finisherGauge = 1.0f;
                            battle.PlaySe(Battle.Se.FinisherGaugeFull);
                        }
                        if (tPlayer.finisherGauge < 0.0f)
                        {
                            tPlayer.finisherGauge = 0.0f;
                        }

                        // The window keeps its own copy of the gauge, so it is written only after
                        // clamping.
                        battle.uiWindowPlayer[tPlayer.number].finisherGauge = tPlayer.finisherGauge;

                        message = battle.GetBattleMessage(130, "{target}", tUnit.name);
                    }
                    break;

                // Type 125: fields 0 to 2 are step changes for buff slots 0 to 2, and field 3 is
                // the chance in hundredths of a percent. A field of "0" leaves its slot untouched.
                case 125:
                    // ステップ増加減少１.
                    if (!string.IsNullOrEmpty(tProcessParam[3]) && Battle.GetRandom(0.0f, 100.0f) <= (int.Parse(tProcessParam[3]) / 100.0f))
                    {
                        // Click is the sound when no slot changes; each slot that rises or falls
                        // overwrites it, so the last changed slot decides between StatusUp and
                        // StatusDown.
                        var seId = Battle.Se.Click;

                        for (var j = 0; j < 3; ++j)
                        {
                            if (tProcessParam[j] != "0")
                            {
                                var oldBufStatus = tUnit.buff[j];
                                // The sum is clamped to the step range before the resistance
                                // checks, so resistance compares the clamped value with the old
                                // one.
                                tUnit.buff[j] += int.Parse(tProcessParam[j]);
                                if (tUnit.buff[j] < Battle.ProcType.StepDownMax)
                                {
                                    tUnit.buff[j] = Battle.ProcType.StepUpMin;
                                }
                                else if (Battle.ProcType.StepUpMax < tUnit.buff[j])
                                {
                                    tUnit.buff[j] = Battle.ProcType.StepUpMax;
                                }

                                switch (j)
                                {
                                    // Each slot follows the same rule with its own message ids. A
                                    // rise is undone when the unit's master data has
                                    // status_resistance above zero, and a fall is undone when
                                    // curse_resistance is above zero; otherwise the matching
                                    // message is appended through MakeStatusMessage.
                                    case 0:
                                        if (oldBufStatus < tUnit.buff[j])
                                        {
                                            if ((int)tUnit.master["status_resistance"] > 0)
                                            {
                                                tUnit.buff[j] = oldBufStatus;
                                            }
                                            else
                                            {
                                                id = 121;
                                                message = battle.MakeStatusMessage(message, id, tUnit.name);
                                                // 攻撃力＋音.
                                                seId = Battle.Se.StatusUp;
                                            }
                                        }
                                        else if (tUnit.buff[j] < oldBufStatus)
                                        {
                                            if ((int)tUnit.master["curse_resistance"] > 0)
                                            {
                                                tUnit.buff[j] = oldBufStatus;
                                            }
                                            else
                                            {
                                                id = 124;
                                                message = battle.MakeStatusMessage(message, id, tUnit.name);
                                                // 攻撃力－音.
                                                seId = Battle.Se.StatusDown;
                                            }
                                        }
                                        // A change that lands exactly on StepNeutral adds a
                                        // further message; an undone change never does, because
                                        // the slot then equals its old value.
                                        if (oldBufStatus != tUnit.buff[j] && tUnit.buff[j] == Battle.ProcType.StepNeutral)
                                        {
                                            // ステータス変化抵抗.
                                            id = 127;
                                            message = battle.MakeStatusMessage(message, id, tUnit.name);
                                        }
                                        break;
                                    // Slot 1 uses ids 122 and 125, plus 128 on reaching neutral.
                                    case 1:
                                        if (oldBufStatus < tUnit.buff[j])
                                        {
                                            if ((int)tUnit.master["status_resistance"] > 0)
                                            {
                                                tUnit.buff[j] = oldBufStatus;
                                            }
                                            else
                                            {
                                                id = 122;
                                                message = battle.MakeStatusMessage(message, id, tUnit.name);
                                                // 魔法攻撃力＋音.
                                                seId = Battle.Se.StatusUp;
                                            }
                                        }
                                        else if (tUnit.buff[j] < oldBufStatus)
                                        {
                                            if ((int)tUnit.master["curse_resistance"] > 0)
                                            {
                                                tUnit.buff[j] = oldBufStatus;
                                            }
                                            else
                                            {
                                                id = 125;
                                                message = battle.MakeStatusMessage(message, id, tUnit.name);
                                                // 魔法攻撃力－音.
                                                seId = Battle.Se.StatusDown;
                                            }
                                        }
                                        if (oldBufStatus != tUnit.buff[j] && tUnit.buff[j] == Battle.ProcType.StepNeutral)
                                        {
                                            // ステータス変化抵抗.
                                            id = 128;
                                            message = battle.MakeStatusMessage(message, id, tUnit.name);
                                        }
                                        break;
                                    // Slot 2 uses ids 123 and 126, plus 129 on reaching neutral.
                                    case 2:
                                        if (oldBufStatus < tUnit.buff[j])
                                        {
                                            if ((int)tUnit.master["status_resistance"] > 0)
                                            {
                                                tUnit.buff[j] = oldBufStatus;
                                            }
                                            else
                                            {
                                                id = 123;
                                                message = battle.MakeStatusMessage(message, id, tUnit.name);
                                                // 物理防御力＋音.
                                                seId = Battle.Se.StatusUp;
                                            }
                                        }
                                        else if (tUnit.buff[j] < oldBufStatus)
                                        {
                                            if ((int)tUnit.master["curse_resistance"] > 0)
                                            {
                                                tUnit.buff[j] = oldBufStatus;
                                            }
                                            else
                                            {
                                                id = 126;
                                                message = battle.MakeStatusMessage(message, id, tUnit.name);
                                                // 物理防御力－音.
                                                seId = Battle.Se.StatusDown;
                                            }
                                        }
                                        if (oldBufStatus != tUnit.buff[j] && tUnit.buff[j] == Battle.ProcType.StepNeutral)
                                        {
                                            // ステータス変化抵抗.
                                            id = 129;
                                            message = battle.MakeStatusMessage(message, id, tUnit.name);
                                        }
                                        break;
                                }
                            }
                        }

                        // Since seId starts as Click, a sound plays even when every change was
                        // resisted.
                        if (seId != Battle.Se.None)
                        {
                            battle.PlaySe(seId);
                        }

                        // Side 0 is the player side, and the cast to UnitPlayer or UnitEnemy
                        // follows from it.
                        if (tTargetSide == 0)
                        {
                            battle.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                        else
                        {
                            battle.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                        }
                    }
                    break;

                // Type 201: the heal is hp_Max times a roll between fields 0 and 1 (hundredths of
                // a percent), divided by 100 and scaled by recoveryEffectEnhancement. With hp_Max
                // 1000, 3000@3000 and enhancement 1, the heal is 1000 × 30 / 100 = 300.
                case 201:
                    // HP回復.
                    value = (int)(tUnit.hp_Max * Battle.GetRandom(int.Parse(tProcessParam[0]) / 100.0f, int.Parse(tProcessParam[1]) / 100.0f) / 100.0f * tUnit.recoveryEffectEnhancement);
                    // Overflow past hp_Max is trimmed so value reports only the HP really gained:
                    // with hp 900, value becomes 100 and hp 1000. A unit already at full gets 0,
                    // and so no floating number.
                    if (tUnit.hp_Max < tUnit.hp + value)
                    {
                        if (tUnit.hp < tUnit.hp_Max)
                        {
                            value = tUnit.hp_Max - tUnit.hp;
                            tUnit.hp = tUnit.hp_Max;
                        }
                        else
                        {
                            value = 0;
                        }
                    }
                    else
                    {
                        tUnit.hp += value;
                    }

                    battle.PlaySe(Battle.Se.Healing);
                    message = battle.GetBattleMessage(118, "{target}", tUnit.name, "{heal}", Battle.ToLarge(value));
                    // Player windows get the new HP bar directly, while enemy windows redraw their
                    // whole state.
                    if (tTargetSide == 0)
                    {
                        battle.uiWindowPlayer[tUnit.number].SetHp(tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
                    }
                    else
                    {
                        battle.uiWindowEnemy[tUnit.number].ShowState((UnitEnemy)tUnit);
                    }
                    break;

                // Type 202 works like HP recovery but without recoveryEffectEnhancement: with
                // sp_Max 200 and 2000@2000, value is 200 × 20 / 100 = 40, trimmed to the room left
                // below sp_Max.
                case 202:
                    // SP回復.
                    value = (int)(tUnit.sp_Max * Battle.GetRandom(int.Parse(tProcessParam[0]) / 100.0f, int.Parse(tProcessParam[1]) / 100.0f) / 100.0f);
                    if (tUnit.sp_Max < tUnit.sp + value)
                    {
                        if (tUnit.sp < tUnit.sp_Max)
                        {
                            value = tUnit.sp_Max - tUnit.sp;
                            tUnit.sp = tUnit.sp_Max;
                        }
                        else
                        {
                            value = 0;
                        }
                    }
                    else
                    {
                        tUnit.sp += value;
                    }

                    battle.PlaySe(Battle.Se.Healing);
                    message = battle.GetBattleMessage(120, "{target}", tUnit.name, "{heal}", Battle.ToLarge(value));
                    battle.uiWindowPlayer[tUnit.number].SetSp(tUnit.sp, tUnit.sp_Max);
                    break;

                // Type 203 parses its fields as floats and, unlike type 120, neither clamps the
                // gauge nor plays the full sound; 1000@2000 adds 0.1 to 0.2.
                case 203:
                    // フィニッシャーゲージ増加２.
                    if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]))
                    {
                        var min = float.Parse(tProcessParam[0]) / 100.0f;
                        var max = float.Parse(tProcessParam[1]) / 100.0f;
                        ((UnitPlayer)tUnit).finisherGauge += Battle.GetRandom(min, max) / 100.0f;
                        battle.uiWindowPlayer[tUnit.number].finisherGauge = ((UnitPlayer)tUnit).finisherGauge;
                        battle.PlaySe(Battle.Se.Healing);
                        message = battle.GetBattleMessage(130, "{target}", tUnit.name);
                    }
                    break;

                case 204:
                    // 状態異常解除.
                    if (!string.IsNullOrEmpty(tProcessParam[0]))
                    {
                        // Field 0 picks the cure: 0 clears ailment slots 0 to 2, and 1 to 3 clear
                        // slot cureType − 1, so 1 clears slot 0.
                        var cureType = int.Parse(tProcessParam[0]);
                        if (cureType == 0)
                        {
                            // A full cure needs slot 3 to be nonzero; otherwise the coroutine ends
                            // at once with no sound, message or wait.
                            if (tUnit.abnormalStatus[3] == 0)
                            {
                                yield break;
                            }
                            else
                            {
                                for (var i = 0; i < 3; i++)
                                {
                                    tUnit.abnormalStatus[i] = 0;
                                }
                            }
                        }
                        else
                        {
                            tUnit.abnormalStatus[cureType - 1] = 0;
                        }

                        switch (cureType)
                        {
                            case 0:
                                id = 113;    // 全状態異常回復
                                break;
                            case 1:
                                id = 110;    // 毒治療
                                break;
                            case 2:
                                id = 112;    // 麻痺治療
                                break;
                            case 3:
                                id = 111;    // 沈黙治療
                                break;
                        }
                        if (id == 0)
                        {
                            yield return null;
                        }

                        battle.PlaySe(Battle.Se.Healing);
                        message = battle.GetBattleMessage(id, "{source}", tUnit.name);
                        if (tTargetSide == 0)
                        {
                            battle.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                        else
                        {
                            battle.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                        }
                    }
                    break;

                // Type 205: fields 0 to 2 are flags, where 1 clears ailment slot 0, 1 or 2 if that
                // slot is set. Field 3 set to 1 also clears lowered steps, and each cure adds its
                // own message line.
                case 205:
                    // 状態異常解除２.
                    for (var i = 0; i < 3; i++)
                    {
                        if (!string.IsNullOrEmpty(tProcessParam[i]) && int.Parse(tProcessParam[i]) == 1)
                        {
                            if (tUnit.abnormalStatus[i] != 0)
                            {
                                tUnit.abnormalStatus[i] = 0;
                                // Lines are joined with newlines, so several cures appear as one
                                // multi-line message.
                                if (!string.IsNullOrEmpty(message))
                                {
                                    message += "\n";
                                }
                                switch (i)
                                {
                                    case 0:
                                        id = 110;    // 毒治療
                                        break;
                                    case 1:
                                        id = 112;    // 麻痺治療
                                        break;
                                    case 2:
                                        id = 111;    // 沈黙治療
                                        break;
                                }
                                message += battle.GetBattleMessage(id, "{source}", tUnit.name);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(tProcessParam[3]) && int.Parse(tProcessParam[3]) == 1)
                    {
                        var dirty = false;
                        for (var i = 0; i < 3; i++)
                        {
                            // Only slots below StepNeutral are reset to SetpUpIni; raised slots
                            // are kept.
                            if (tUnit.buff[i] < Battle.ProcType.StepNeutral)
                            {
                                tUnit.buff[i] = Battle.ProcType.SetpUpIni;
                                dirty = true;
                            }
                        }
                        if (dirty)
                        {
                            if (!string.IsNullOrEmpty(message))
                            {
                                message += "\n";
                            }
                            message += battle.GetBattleMessage(142, "{target}", tUnit.name);
                        }
                        // Every stored effect with proc_type 125 is then removed through
                        // AddOrRemoveSkillList with -1, whether or not a slot was lowered.
                        if (tUnit.skillList != null)
                        {
                            // The loop runs from the end so that, if the call removes the entry
                            // from skillList, the indices still to visit stay valid.
                            for (var i = tUnit.skillList.Count - 1; i >= 0; i--)
                            {
                                var ht = tUnit.skillList[i];
                                if (ht != null && (ht["proc_type"] != null))
                                {
                                    var procType = (int)ht["proc_type"];
                                    if (procType == 125)
                                    {
                                        battle.AddOrRemoveSkillList(-1, tUnit, ht);
                                    }
                                }
                            }
                        }
                    }
                    // Sound and window refresh happen only if some cure or reset produced a
                    // message, so a type 205 with nothing to clear stays silent.
                    if (!string.IsNullOrEmpty(message))
                    {
                        battle.PlaySe(Battle.Se.Healing);
                        if (tTargetSide == 0)
                        {
                            battle.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                        }
                        else
                        {
                            battle.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                        }
                    }
                    break;

                default:
                    message = "処理タイプ" + tProcessType + "は未実装";
                    break;
            }

            // Only HP and SP recovery set value, and only a real gain above zero shows a number
            // and waits half a second.
            if (value > 0)
            {
                BattleUIBase.UIView tParent;
                Vector3 tPosition;
                // On the player side the number is placed inside the target's window view at its
                // origin; on the enemy side it has no parent and uses the enemy window's screen
                // position.
                if (tTargetSide == 0)
                {
                    tParent = battle.uiWindowPlayer[tTargetNumber].view;
                    tPosition = Vector3.zero;
                }
                else
                {
                    tParent = null;
                    tPosition = battle.uiWindowEnemy[tTargetNumber].GetScreenPosition();
                }
                if (value != 0)
                {
                    battle.PlayBattleNumber(tParent, tPosition, value, 1.0f);
                    yield return new WaitForSeconds(0.5f);
                }
            }

            // The window's state before this effect decides at the end whether to close it, so a
            // window already open for a running sequence stays open.
            bool isVisible = battle.uiWindowMessage.isVisible;
            if (tTargetSide == 0)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (!battle.uiWindowMessage.isVisible)
                    {
                        battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
                    }
                    battle.uiWindowMessage.PlayAdd(message, 0.0f, false);
                }
                // Player targets get their window state and status icons refreshed here for every
                // process type, read from unitPlayer by target number.
                battle.uiWindowPlayer[tTargetNumber].SetState(battle.unitPlayer[tTargetNumber], false);
                battle.uiWindowPlayer.SetStatus(battle.unitPlayer[tTargetNumber]);
            }
            else
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (!battle.uiWindowMessage.isVisible)
                    {
                        battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
                    }
                    battle.uiWindowMessage.PlayAdd(message, 0.0f, false);
                }
            }

            // Every processed target holds for one second so the message can be read.
            yield return new WaitForSeconds(1.0f);

            // The 0.1-second wait lets the fade-out finish before the next target or the caller
            // continues.
            if (!isVisible)
            {
                battle.uiWindowMessage.FadeOut(0.0f, 0.1f);

                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
