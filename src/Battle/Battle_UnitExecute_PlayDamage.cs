/*
 * Resolves one damaging action in a turn-based battle as a Unity coroutine. Run reads the acting
 * unit from the Battle state and gathers attack, defence, element flags, resistances and
 * passive-skill factors through the Setup and passive helpers. It then rolls each hit and passes
 * the totals to ShowResult, which lowers hp and plays the numbers, messages, motions, voices and
 * defeat handling. A skill row passed in can trigger ExecuteByProcType first, and its side effects
 * on magicAttack, physicalAttack or availabilityDef change how the hit loop computes damage.
 * magicAttack and skillPowerUp are reset at the top of every Run, while yarare gathers unit ids
 * inside ShowResult and is drained by the cut-in sequence at the end of Run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Battle {
    /* **************************************************
     	PlayDamage
	 * **************************************************/
    public class Battle_UnitExecute_PlayDamage {
        /// <summary>
        /// Picks which half of ShowResult runs. All does the hit display, the hp change and the
        /// defeat handling in one pass. ShowAction does only the hit and the hp change, and
        /// ShowResult does only the defeat handling. This split lets an all-target attack show
        /// every hit before any defeat is played out.
        /// </summary>
        public enum show_result : int {
            All = 0,
            ShowAction = 1,
            ShowResult = 2,
        }
        private Battle mBattle;
        private bool isPlayDone;
        /// <summary>
        /// Unit ids queued by ShowResult when a player target first drops below 20 percent of its
        /// max hp. The end of Run pops them one by one to show a cut-in image with a voice. This
        /// only happens when the EffectCanvas prefab and its image child are found.
        /// </summary>
        private List<int> yarare = new List<int>();
        /// <summary>
        /// Fixed element damage per hit, set from the raw parameter of proc type 211 in
        /// ExecuteByProcType and reset to 0 at the start of every Run. Any value above 0 switches
        /// the hit loops and ShowResult to this fixed amount in place of physical damage, and it
        /// also turns off critical hits.
        /// </summary>
        private float magicAttack = 0f;
        /// <summary>
        /// Multiplier on physical damage, reset to 1 in every Run. It takes the acting unit's
        /// skillPowerUp when a proc type 210 row with parameters is handled in Run or in
        /// ProcFinisher.
        /// </summary>
        private float skillPowerUp;

        /// <summary>
        /// Stores the battle through which every method reads units, UI windows, random helpers,
        /// sounds and messages.
        /// </summary>
        public Battle_UnitExecute_PlayDamage(Battle tBattle, Battle_UnitExecute tUnitExecute) {
            mBattle = tBattle;
        }

        private void onCompletion(MediaPlayer mp) {
            isPlayDone = true;
        }

        /*
		 * Run
		 */
        public IEnumerator Run(int tTargetSide, int tTargetType, int tTargetNumber, int tType, Hashtable tData, int attackCount = 1) {
            // tTargetSide is 0 for the player side and 1 for the enemy side. tTargetType 1 hits
            // the single unit at tTargetNumber, and 2 hits every living unit on the side. tData is
            // an optional skill row whose proc_type and proc_param are applied before damage is
            // rolled. The acting player is recorded as the last attacker.
            Battle b = mBattle;
            if (b.unit[b.turn].side == Const.SidePlayer) {
                b.lastAttack = b.turn;
            }
            UnitEnemy enemy = null;
            UnitPlayer player = null;
            bool isCritical = false;
            // Percent chance of one extra final hit, decoded below from attackCount; 0 means every
            // counted hit lands.
            int attackCountRate = 0;
            // Both corrections use 0 to mean no correction. The passive helpers store the first
            // factor they find and multiply later ones into it, and the hit loops apply a factor
            // only when it is not 0.
            float damageCorrectForAtk = 0f;
            float damageCorrectForDef = 0f;
            int seId = 0;
            // Cleared when hits are popped one at a time, so ShowResult does not pop the totals a
            // second time.
            bool showPopValue = true;
            int attributeType = 0;
            bool useAttributeDamage = false;
            // These are fields, so they must be reset here; otherwise a magic amount or power-up
            // from the previous action would leak into this one.
            magicAttack = 0f;
            skillPowerUp = 1f;

            int seHit;
            int seCriticalHit;
            // For a player, tType 1 (normal attack) and tType 3 (finisher) use the attack hit
            // sounds. Any other tType counts as a skill: it uses one sound for both normal and
            // critical hits and always turns element damage on.
            if (b.unit[b.turn].side == Const.SidePlayer) {
                Debug.Log("tType=" + tType);
                player = (UnitPlayer)b.unit[b.turn];
                if (tType == 1 || tType == 3) {
                    seHit = player.seAttackHit;
                    seCriticalHit = player.seAttackCriticalHit;
                } else {
                    seCriticalHit = seHit = player.seSkillHit;
                    useAttributeDamage = true;
                }
                // Values of 100 or more pack two numbers. The hundreds are the guaranteed hits and
                // the remainder is the percent chance of one more. For 250, attackCountRate
                // becomes 50 and attackCount becomes 2, then 3, and the third hit lands only on a
                // roll of 1 to 100 that is 50 or less. Only player attacks decode this form.
                if (attackCount >= 100) {
                    attackCountRate = attackCount - (attackCount / 100 * 100);
                    attackCount = attackCount / 100;
                    if (attackCountRate != 0) {
                        attackCount++;
                    }
                }
            } else {
                // Enemies pick their sounds by the current turn action rather than by tType.
                Debug.Log("turnAction=" + b.turnAction + " turn=" + b.turn + " side=" + b.unit[b.turn].side);
                enemy = (UnitEnemy)b.unit[b.turn];
                if (b.turnAction == Battle.TurnAction.Attack) {
                    seHit = enemy.seAttackHit;
                    seCriticalHit = enemy.seAttackCriticalHit;
                } else {
                    seCriticalHit = seHit = enemy.seSkillHit;
                }
            }

            int attack = 0;
            // Element flags of the attack and resistances of the target. Each non-zero flag makes
            // calcResistantAttribute add a term built from the matching resistance.
            int fire = 0, ice = 0, thunder = 0, earth = 0, shine = 0, dark = 0;
            int fireResistance = 0, iceResistance = 0, thunderResistance = 0, earthResistance = 0, shineResistance = 0, darkResistance = 0;
            if (tTargetType == 1) {
                int tValue = 0;
                int tAttributeDamage = 0;
                int tDef = 0;
                // Side 1 is the enemy side. When the acting unit is itself an enemy, the hit is
                // one flat calculation with no random factor, critical hit or element damage. For
                // example, atk 50 against def 40 gives 50 - 20 = 30, or 15 if the target guarded.
                // A negative result is raised to 1 below.
                if (tTargetSide == 1) {
                    if (tTargetSide == b.unit[b.turn].side) {
                        enemy = (UnitEnemy)b.unit[b.turn];
                        attack = SetupEnemyAttack(enemy, out fire, out ice, out thunder, out earth, out shine, out dark);
                        attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                        UnitEnemy enemyDef = (UnitEnemy)b.unitSide[tTargetSide][tTargetNumber];
                        tDef = enemyDef.def;
                        tDef /= 2;
                        tValue = attack - tDef;
                        if (enemyDef.previousAction == Battle.TurnAction.Guard) {
                            tValue /= 2;
                        }
                        seId = seHit;
                    } else {
                        player = (UnitPlayer)b.unit[b.turn];
                        // A player attacks one enemy. SetupPlayerAttack returns atk plus the
                        // weapon bonus and fills the element flags and the attack correction from
                        // the weapon, accessories and passive skills.
                        attack = SetupPlayerAttack(player, tType, out fire, out ice, out thunder, out earth, out shine, out dark, ref damageCorrectForAtk);
                        // proc_param is split on '@'. Type 210 replaces the element flags from the
                        // parameters and takes the attacker's skillPowerUp. Type 211 replaces the
                        // flags and also recomputes attributeType. ExecuteByProcType then runs for
                        // the attacker and is awaited, because it can set magicAttack,
                        // physicalAttack or availabilityDef, which the hit loop reads.
                        if (tData != null) {
                            int tProcType = (int)tData["proc_type"];
                            string[] tProcessParam = null;
                            if (tData["proc_param"] != null) {
                                tProcessParam = ((string)tData["proc_param"]).Split('@');
                            }
                            switch (tProcType) {
                                case 210: {
                                        if (tProcessParam != null) {
                                            useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                            b.AddOrRemoveSkillList(1, b.unit[b.turn], tData);
                                            skillPowerUp = player.skillPowerUp;
                                        }
                                        break;
                                    }
                                case 211: {
                                        if (tProcessParam != null) {
                                            useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                            attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                                        }
                                        break;
                                    }
                            }
                            yield return b.StartCoroutine(ExecuteByProcType(tTargetSide, 1, tProcType, tProcessParam, player));
                        } else {
                            attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                            useAttributeDamage = attributeType != 0;
                        }
                        // availabilityDef false means defence is ignored for this target.
                        // Otherwise half of def is subtracted from each hit.
                        enemy = (UnitEnemy)b.unitSide[tTargetSide][tTargetNumber];
                        if (enemy.availabilityDef) {
                            tDef = enemy.def;
                            tDef = tDef / 2;
                        } else {
                            tDef = 0;
                        }
                        // The battle-type matchup and the enemy's passive defence factor do not
                        // change between hits, so they are computed once before the loop.
                        float correctionByBattleType = CorrectionByBattleType(player.battle_type, enemy.battle_type);
                        EnemysPassiveSkillDefense(enemy, player.battle_type, ref damageCorrectForDef);

                        // Enemy resistances come straight from the monster master row.
                        Hashtable ht = enemy.master;
                        fireResistance = (int)ht["fire_resistance"];
                        iceResistance = (int)ht["ice_resistance"];
                        thunderResistance = (int)ht["thunder_resistance"];
                        earthResistance = (int)ht["earth_resistance"];
                        shineResistance = (int)ht["shine_resistance"];
                        darkResistance = (int)ht["dark_resistance"];
                        tValue = 0;
                        // Each attack buff step adds 20 percent: a buff of 2 gives 1.4 and a buff
                        // of -1 gives 0.8.
                        float buff = (1f + ((int)player.buff[Battle.BUFF_TYPE_ATTACK] * 0.2f));
                        for (int i = 0; i < attackCount; i++) {
                            // Only the last of the decoded hits rolls against attackCountRate. A
                            // failed roll ends the sequence before that hit adds any damage.
                            if (attackCountRate != 0 && i == attackCount - 1) {
                                if (Battle.GetRandom(1, 100) > attackCountRate) {
                                    break;
                                }
                            }

                            // Ends the sequence once the target is gone or at 0 hp.
                            if (!enemy.exist || enemy.hp == 0) {
                                break;
                            }

                            // Later hits are weaker. calcDamageDecrease gives 1.0 for the first
                            // hit, 0.8 for the second, 0.7 for the third and 0.6 from the fourth
                            // on.
                            float damageDecrease = calcDamageDecrease(i);

                            int attributeDamage = 0;
                            float damage = 0f;
                            if (magicAttack > 0f) {
                                attributeDamage = (int)magicAttack;
                            } else {
                                // Worked example: attack 100 with buff 1.0, physicalAttack 1,
                                // skillPowerUp 1 and a roll of 1.0 gives 100. Minus tDef 20 leaves
                                // 80. Times 1.5 for a favourable battle type and 0.8 for the
                                // second hit gives 96. Anything under 1 becomes 1.
                                damage = ((float)attack * buff * player.physicalAttack * skillPowerUp * Battle.GetRandom(1.0f, 1.1f) - tDef) *
                                    correctionByBattleType * damageDecrease;
                                if (damage < 1f) {
                                    damage = 1f;
                                }
                            }
                            // The passive factors are applied after the floor of 1, so a small
                            // factor can bring a hit below 1 again. Only the summed total is
                            // clamped, after the loop.
                            if (damageCorrectForAtk != 0) {
                                damage = damage * damageCorrectForAtk;
                            }
                            if (damageCorrectForDef != 0) {
                                damage = damage * damageCorrectForDef;
                            }

                            // A guarding target halves physical damage. In magic mode it halves
                            // the fixed element damage by integer division, so 5 becomes 2.
                            if (enemy.previousAction == Battle.TurnAction.Guard) {
                                if (magicAttack > 0f) {
                                    attributeDamage = attributeDamage / 2;
                                } else {
                                    damage *= 0.5f;
                                }
                            }
                            // Critical chance is the attacker's dex read as a percent against a
                            // roll from 0 to 100, and magic hits never crit. A crit multiplies
                            // damage by 1.5 and skips element damage for that hit. isCritical then
                            // stays set for the whole action, so the critical sound and message
                            // are used even if later hits are normal.
                            if (Battle.GetRandom(0f, 100f) < player.dex && magicAttack == 0f) {
                                damage *= 1.5f;
                                seId = seCriticalHit;
                                isCritical = true;
                            } else {
                                // On a normal hit, element damage is about 20 percent of the
                                // physical damage, with a roll of 0.9 to 1.1, scaled by
                                // resistance. For example, 96 damage with one fire flag against
                                // fire resistance 0 and a roll of 1.0 gives (int)19.2 = 19. In
                                // magic mode the fixed amount is scaled by resistance and by the
                                // hit decrease instead.
                                if (useAttributeDamage) {
                                    float resistantAttribute = calcResistantAttribute(fire, ice, thunder, earth, shine, dark, fireResistance, iceResistance, thunderResistance, earthResistance, shineResistance, darkResistance);
                                    if (magicAttack > 0f) {
                                        attributeDamage = (int)(attributeDamage * resistantAttribute * damageDecrease);
                                    } else {
                                        attributeDamage = (int)(damage * 0.2f * Battle.GetRandom(0.9f, 1.1f) * resistantAttribute);
                                    }
                                }
                                if (!isCritical) {
                                    seId = seHit;
                                }
                            }

                            // マシンガン表示
                            if (attackCount > 1) {
                                showPopValue = false;
                                float tScale = 1.0f;
                                BattleUIBase.UIView tParent = b.uiWindowEnemy[tTargetNumber].view;
                                Vector3 tPosition = Vector3.zero;
                                if (magicAttack > 0f) {
                                    b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale);
                                } else {
                                    b.PlayBattleNumber(tParent, tPosition, (int)damage, tScale);
                                    tPosition.y -= 40;
                                    b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale * 0.6f);
                                }
                                yield return new WaitForSeconds(0.5f);
                            }
                            // Each hit is cut to an int before it is summed, so fractions are
                            // dropped per hit rather than from the total.
                            tValue += (int)damage;
                            tAttributeDamage += attributeDamage;
                        }
                        // The attacker's attackCount is cleared once its sequence has run.
                        player.attackCount = 0;
                    }
                } else {
                    // A player acting on its own side uses the same flat formula as enemy on
                    // enemy: attack minus half of def, halved on guard. The target's finisher
                    // gauge rises by 10 if it guarded and by 15 otherwise.
                    if (tTargetSide == b.unit[b.turn].side) {
                        player = (UnitPlayer)b.unit[b.turn];
                        attack = SetupPlayerAttack(player, tType, out fire, out ice, out thunder, out earth, out shine, out dark, ref damageCorrectForAtk);
                        attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);

                        UnitPlayer playerDef = (UnitPlayer)b.unitSide[tTargetSide][tTargetNumber];
                        tDef = playerDef.def;
                        tDef /= 2;
                        tValue = attack - tDef;
                        if (playerDef.previousAction == "guard") {
                            tValue /= 2;
                            b.RaiseFinisherGauge(playerDef, 10);
                        } else {
                            b.RaiseFinisherGauge(playerDef, 15);
                        }

                        seId = seHit;
                    } else {
                        // An enemy attacks one player. The element flags come from the monster
                        // row, and element damage is on whenever the monster has an element. Skill
                        // data can then replace the flags as in the player branch.
                        enemy = (UnitEnemy)b.unit[b.turn];
                        attack = SetupEnemyAttack(enemy, out fire, out ice, out thunder, out earth, out shine, out dark);
                        attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                        useAttributeDamage = attributeType != 0;
                        if (tData != null) {
                            int tProcType = (int)tData["proc_type"];
                            string[] tProcessParam = null;
                            if (tData["proc_param"] != null) {
                                tProcessParam = ((string)tData["proc_param"]).Split('@');
                            }
                            switch (tProcType) {
                                case 210: {
                                        if (tProcessParam != null) {
                                            useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                            b.AddOrRemoveSkillList(1, b.unit[b.turn], tData);
                                            skillPowerUp = enemy.skillPowerUp;
                                        }
                                        break;
                                    }
                                case 211: {
                                        if (tProcessParam != null) {
                                            useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                            attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                                        }
                                        break;
                                    }
                            }
                            yield return b.StartCoroutine(ExecuteByProcType(tTargetSide, 1, tProcType, tProcessParam, enemy));
                        }

                        player = (UnitPlayer)b.unitSide[tTargetSide][tTargetNumber];
                        // SetupPlayerDefense returns def plus the dress bonus and the dress
                        // resistances. It also seeds damageCorrectForDef from the target's passive
                        // skills. The result is then halved, or set to 0 when defence is ignored.
                        tDef = SetupPlayerDefense(player, out fireResistance, out iceResistance, out thunderResistance, out earthResistance, out shineResistance, out darkResistance, ref damageCorrectForDef);
                        if (!player.availabilityDef) {
                            tDef = 0;
                        } else {
                            tDef /= 2;
                        }
                        float correctionByBattleType = CorrectionByBattleType(enemy.battle_type, player.battle_type);
                        tValue = 0;
                        float buff = (1f + ((int)enemy.buff[Battle.BUFF_TYPE_ATTACK] * 0.2f));
                        // Enemy attacks have no extra-hit chance and do not stop early. Every one
                        // of attackCount hits is rolled.
                        for (int i = 0; i < attackCount; i++) {
                            float damageDecrease = calcDamageDecrease(i);

                            int attributeDamage = 0;
                            float damage = 0f;
                            if (magicAttack > 0f) {
                                attributeDamage = (int)magicAttack;
                            } else {
                                // Same product as the player formula: atk × physicalAttack ×
                                // skillPowerUp × buff × a roll of 1.0 to 1.1. Half of defence is
                                // subtracted, then the result is multiplied by the matchup and the
                                // hit decrease and floored at 1.
                                damage = ((enemy.atk * enemy.physicalAttack * skillPowerUp * buff * Battle.GetRandom(1.0f, 1.1f) - tDef) * correctionByBattleType) * damageDecrease;
                                if (damage < 1f) {
                                    damage = 1f;
                                }
                            }
                            if (damageCorrectForAtk != 0) {
                                damage = damage * damageCorrectForAtk;
                            }
                            // A per-hit copy folds the target's own damageCorrect into the passive
                            // factor without changing damageCorrectForDef. A passive factor of 0.8
                            // with damageCorrect 0.5 gives 0.4. With no passive factor,
                            // damageCorrect alone is used, and when both are 0 the damage is left
                            // unchanged.
                            float hitCorrectForDef = damageCorrectForDef;
                            if (player.damageCorrect != 0) {
                                if (hitCorrectForDef == 0.0f) {
                                    hitCorrectForDef = player.damageCorrect;
                                } else {
                                    hitCorrectForDef *= player.damageCorrect;
                                }
                            }
                            if (hitCorrectForDef != 0) {
                                damage = damage * hitCorrectForDef;
                            }
                            // Player units mark guarding with the string "guard", while enemies
                            // use Battle.TurnAction.Guard.
                            if (player.previousAction == "guard") {
                                if (magicAttack > 0f) {
                                    attributeDamage = attributeDamage / 2;
                                } else {
                                    damage *= 0.5f;
                                }
                            }
                            // Enemy crit chance is the monster row's critical value, compared
                            // against an integer roll from 0 to 100.
                            if (Battle.GetRandom(0, 100) < (int)enemy.master["critical"] && magicAttack == 0f) {
                                damage *= 1.5f;
                                seId = seCriticalHit;
                                isCritical = true;
                            } else {
                                if (useAttributeDamage) {
                                    float resistantAttribute = calcResistantAttribute(fire, ice, thunder, earth, shine, dark, fireResistance, iceResistance, thunderResistance, earthResistance, shineResistance, darkResistance);
                                    if (magicAttack > 0f) {
                                        attributeDamage = (int)(attributeDamage * resistantAttribute * damageDecrease);
                                    } else {
                                        attributeDamage = (int)(damage * 0.2f * Battle.GetRandom(0.9f, 1.1f) * resistantAttribute);
                                    }
                                }
                                if (!isCritical) {
                                    seId = seHit;
                                }
                            }

                            // マシンガン表示
                            if (attackCount > 1) {
                                showPopValue = false;
                                // Player windows are indexed by the unit's number rather than by
                                // its slot in the side list.
                                BattleUIBase.UIView tParent = b.uiWindowPlayer[player.number].view;
                                Vector3 tPosition = Vector3.zero;
                                float tScale = 1.0f;
                                if (magicAttack > 0f) {
                                    b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale);
                                } else {
                                    b.PlayBattleNumber(tParent, tPosition, (int)damage, tScale);
                                    tPosition.y -= 40;
                                    b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale * 0.6f);
                                }
                                yield return new WaitForSeconds(0.5f);
                            }
                            tValue += (int)damage;
                            tAttributeDamage += attributeDamage;
                        }
                        // The finisher gauge rises once per attack rather than once per hit: by 10
                        // when the target guarded and by 15 otherwise.
                        enemy.attackCount = 0;
                        if (player.previousAction == "guard") {
                            b.RaiseFinisherGauge(player, 10);
                        } else {
                            b.RaiseFinisherGauge(player, 15);
                        }
                    }
                }

                // Each action deals at least 1. In magic mode the element total is clamped.
                // Otherwise the physical total is clamped, and the element total may stay 0.
                if (magicAttack > 0f) {
                    if (tAttributeDamage < 1) {
                        tAttributeDamage = 1;
                    }
                } else {
                    if (tValue < 1) {
                        tValue = 1;
                    }
                }
                // One sound plays for the whole action. It is the last hit's choice, or the
                // critical sound once any hit has crit.
                if (seId > 0) {
                    b.PlaySe(seId);
                }
                // Shows the single target's result in one pass with the physical and element
                // totals.
                yield return b.StartCoroutine(ShowResult(tTargetSide, tTargetNumber, tValue, tAttributeDamage, attributeType, show_result.All, showPopValue, isCritical));
            } else if (tTargetType == 2) {
                int num = b.unitSide[tTargetSide].Count;
                int tDef = 0;
                // The arrays span the whole side, dead units included. Their entries end up as the
                // floor of 1 but are never shown, because later loops skip units without hp.
                int[] tValue = new int[num];
                int[] tAttributeDamage = new int[num];
                if (tTargetSide == 1) {
                    // Target side 1 casts the acting unit as a player, and any other side casts it
                    // as an enemy.
                    player = (UnitPlayer)b.unit[b.turn];
                    attack = SetupPlayerAttack(player, tType, out fire, out ice, out thunder, out earth, out shine, out dark, ref damageCorrectForAtk);
                    if (tData != null) {
                        int tProcType = (int)tData["proc_type"];
                        string[] tProcessParam = null;
                        if (tData["proc_param"] != null) {
                            tProcessParam = ((string)tData["proc_param"]).Split('@');
                        }
                        switch (tProcType) {
                            case 210: {
                                    if (tProcessParam != null) {
                                        useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                        b.AddOrRemoveSkillList(1, b.unit[b.turn], tData);
                                        skillPowerUp = player.skillPowerUp;
                                    }
                                    break;
                                }
                            case 211: {
                                    if (tProcessParam != null) {
                                        useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                        attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                                    }
                                    break;
                                }
                        }
                        yield return b.StartCoroutine(ExecuteByProcType(tTargetSide, 1, tProcType, tProcessParam, player));
                    } else {
                        attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                        useAttributeDamage = attributeType != 0;
                    }
                } else {
                    enemy = (UnitEnemy)b.unit[b.turn];
                    attack = SetupEnemyAttack(enemy, out fire, out ice, out thunder, out earth, out shine, out dark);
                    attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                    useAttributeDamage = attributeType != 0;
                    if (tData != null) {
                        int tProcType = (int)tData["proc_type"];
                        string[] tProcessParam = null;
                        if (tData["proc_param"] != null) {
                            tProcessParam = ((string)tData["proc_param"]).Split('@');
                        }
                        switch (tProcType) {
                            case 210: {
                                    if (tProcessParam != null) {
                                        useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                        b.AddOrRemoveSkillList(1, b.unit[b.turn], tData);
                                        skillPowerUp = enemy.skillPowerUp;
                                    }
                                    break;
                                }
                            case 211: {
                                    if (tProcessParam != null) {
                                        useAttributeDamage = GetAttributeDamage(tProcessParam, out fire, out ice, out thunder, out earth, out shine, out dark);
                                        attributeType = GetAttributeType(fire, ice, thunder, earth, shine, dark);
                                    }
                                    break;
                                }
                        }
                        yield return b.StartCoroutine(ExecuteByProcType(tTargetSide, 1, tProcType, tProcessParam, enemy));
                    }
                }

                for (int i = 0; i < num; i++) {
                    if (b.unitSide[tTargetSide][i].exist && b.unitSide[tTargetSide][i].hp > 0) {
                        if (tTargetSide == 1) {
                            enemy = (UnitEnemy)b.unitSide[tTargetSide][i];
                            if (enemy.availabilityDef) {
                                tDef = enemy.def;
                                tDef /= 2;
                            } else {
                                tDef = 0;
                            }
                            // Reset per target so one enemy's passive defence factor does not
                            // carry into the next enemy's hits.
                            damageCorrectForDef = 0f;
                            EnemysPassiveSkillDefense(enemy, player.battle_type, ref damageCorrectForDef);

                            Hashtable ht = enemy.master;
                            fireResistance = (int)ht["fire_resistance"];
                            iceResistance = (int)ht["ice_resistance"];
                            thunderResistance = (int)ht["thunder_resistance"];
                            earthResistance = (int)ht["earth_resistance"];
                            shineResistance = (int)ht["shine_resistance"];
                            darkResistance = (int)ht["dark_resistance"];
                            float correctionByBattleType = CorrectionByBattleType(player.battle_type, enemy.battle_type);
                            tValue[i] = 0;
                            tAttributeDamage[i] = 0;
                            float buff = (1f + ((int)player.buff[Battle.BUFF_TYPE_ATTACK] * 0.2f));
                            // Same hit rules as the single-target branch. Each target rolls its
                            // own extra-hit chance, crits and element damage.
                            for (int j = 0; j < attackCount; j++) {
                                if (attackCountRate != 0 && j == attackCount - 1) {
                                    if (Battle.GetRandom(1, 100) > attackCountRate) {
                                        break;
                                    }
                                }

                                float damageDecrease = calcDamageDecrease(j);

                                int attributeDamage = 0;
                                float damage = 0f;
                                if (magicAttack > 0f) {
                                    attributeDamage = (int)magicAttack;
                                } else {
                                    damage = ((float)attack * buff * player.physicalAttack * skillPowerUp * Battle.GetRandom(1.0f, 1.1f) - tDef) *
                                        correctionByBattleType * damageDecrease;
                                    if (damage < 1f) {
                                        damage = 1f;
                                    }
                                }
                                if (damageCorrectForAtk != 0) {
                                    damage = damage * damageCorrectForAtk;
                                }
                                if (damageCorrectForDef != 0) {
                                    damage = damage * damageCorrectForDef;
                                }

                                if (enemy.previousAction == Battle.TurnAction.Guard) {
                                    if (magicAttack > 0f) {
                                        attributeDamage = attributeDamage / 2;
                                    } else {
                                        damage *= 0.5f;
                                    }
                                }
                                if (Battle.GetRandom(0f, 100f) < player.dex && magicAttack == 0f) {
                                    damage *= 1.5f;
                                    seId = seCriticalHit;
                                    isCritical = true;
                                } else {
                                    if (useAttributeDamage) {
                                        float resistantAttribute = calcResistantAttribute(fire, ice, thunder, earth, shine, dark, fireResistance, iceResistance, thunderResistance, earthResistance, shineResistance, darkResistance);
                                        if (magicAttack > 0f) {
                                            attributeDamage = (int)(attributeDamage * resistantAttribute * damageDecrease);
                                        } else {
                                            attributeDamage = (int)(damage * 0.2f * Battle.GetRandom(0.9f, 1.1f) * resistantAttribute);
                                        }
                                    }
                                    if (!isCritical) {
                                        seId = seHit;
                                    }
                                }

                                // マシンガン表示
                                if (attackCount > 1) {
                                    showPopValue = false;
                                    float tScale = 1.0f;
                                    // Enemy windows here are indexed by the slot i of the target.
                                    BattleUIBase.UIView tParent = b.uiWindowEnemy[i].view;
                                    Vector3 tPosition = Vector3.zero;
                                    if (magicAttack > 0f) {
                                        b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale);
                                    } else {
                                        b.PlayBattleNumber(tParent, tPosition, (int)damage, tScale);
                                        tPosition.y -= 40;
                                        b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale * 0.6f);
                                    }
                                    yield return new WaitForSeconds(0.5f);
                                }

                                tValue[i] += (int)damage;
                                tAttributeDamage[i] += attributeDamage;
                            }
                        } else {
                            player = (UnitPlayer)b.unitSide[tTargetSide][i];
                            // Reset per target so that SetupPlayerDefense starts from no
                            // correction for each player.
                            damageCorrectForDef = 0f;
                            tDef = SetupPlayerDefense(player, out fireResistance, out iceResistance, out thunderResistance, out earthResistance, out shineResistance, out darkResistance, ref damageCorrectForDef);
                            if (!player.availabilityDef) {
                                tDef = 0;
                            } else {
                                tDef /= 2;
                            }
                            float correctionByBattleType = CorrectionByBattleType(enemy.battle_type, player.battle_type);
                            tValue[i] = 0;
                            tAttributeDamage[i] = 0;
                            float buff = (1f + ((int)enemy.buff[Battle.BUFF_TYPE_ATTACK] * 0.2f));
                            for (int j = 0; j < attackCount; j++) {
                                float damageDecrease = calcDamageDecrease(j);

                                int attributeDamage = 0;
                                float damage = 0;
                                if (magicAttack > 0f) {
                                    attributeDamage = (int)magicAttack;
                                } else {
                                    damage = ((enemy.atk * enemy.physicalAttack * skillPowerUp * buff * Battle.GetRandom(1.0f, 1.1f) - tDef) *
                                        correctionByBattleType) * damageDecrease;
                                    if (damage < 1f) {
                                        damage = 1f;
                                    }
                                }
                                if (damageCorrectForAtk != 0) {
                                    damage = damage * damageCorrectForAtk;
                                }
                                float hitCorrectForDef = damageCorrectForDef;
                                if (player.damageCorrect != 0) {
                                    if (hitCorrectForDef == 0.0f) {
                                        hitCorrectForDef = player.damageCorrect;
                                    } else {
                                        hitCorrectForDef *= player.damageCorrect;
                                    }
                                }
                                if (hitCorrectForDef != 0) {
                                    damage = damage * hitCorrectForDef;
                                }

                                if (player.previousAction == "guard") {
                                    if (magicAttack > 0f) {
                                        attributeDamage = attributeDamage / 2;
                                    } else {
                                        damage *= 0.5f;
                                    }
                                }
                                if (Battle.GetRandom(0, 100) < (int)enemy.master["critical"] && magicAttack == 0f) {
                                    damage *= 1.5f;
                                    seId = seCriticalHit;
                                    isCritical = true;
                                } else {
                                    if (useAttributeDamage) {
                                        float resistantAttribute = calcResistantAttribute(fire, ice, thunder, earth, shine, dark, fireResistance, iceResistance, thunderResistance, earthResistance, shineResistance, darkResistance);
                                        if (magicAttack > 0f) {
                                            attributeDamage = (int)(attributeDamage * resistantAttribute * damageDecrease);
                                        } else {
                                            attributeDamage = (int)(damage * 0.2f * Battle.GetRandom(0.9f, 1.1f) * resistantAttribute);
                                        }
                                    }
                                    if (!isCritical) {
                                        seId = seHit;
                                    }
                                }

                                // マシンガン表示
                                if (attackCount > 1) {
                                    showPopValue = false;
                                    BattleUIBase.UIView tParent = b.uiWindowPlayer[player.number].view;
                                    Vector3 tPosition = Vector3.zero;
                                    float tScale = 1.0f;
                                    if (magicAttack > 0f) {
                                        b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale);
                                    } else {
                                        b.PlayBattleNumber(tParent, tPosition, (int)damage, tScale);
                                        tPosition.y -= 40;
                                        b.PlayBattleNumberWithtAttribute(tParent, tPosition, attributeDamage, attributeType, tScale * 0.6f);
                                    }
                                    yield return new WaitForSeconds(0.5f);
                                }
                                tValue[i] += (int)damage;
                                tAttributeDamage[i] += attributeDamage;
                            }
                            // Every living player target gets its own finisher gauge raise after
                            // its hits.
                            if (player.previousAction == "guard") {
                                b.RaiseFinisherGauge(player, 10);
                            } else {
                                b.RaiseFinisherGauge(player, 15);
                            }
                        }
                    }
                    // Each slot is raised to a minimum of 1 in the same way as the single-target
                    // total.
                    if (magicAttack > 0f) {
                        if (tAttributeDamage[i] < 1) {
                            tAttributeDamage[i] = 1;
                        }
                    } else {
                        if (tValue[i] < 1) {
                            tValue[i] = 1;
                        }
                    }
                }

                if (seId > 0) {
                    b.PlaySe(seId);
                }
                // Two passes. First, every living target has its hit shown and its hp lowered
                // through the ShowAction half, and the slots that reach 0 hp are collected. After
                // a pause, the defeat half of ShowResult runs for each collected slot.
                List<int> dead = new List<int>();
                for (int i = 0; i < num; i++) {
                    if (b.unitSide[tTargetSide][i].exist && b.unitSide[tTargetSide][i].hp > 0) {
                        // The message window is cleared before each target, so each ShowAction
                        // message starts fresh.
                        b.uiWindowMessage.Play(string.Empty);
                        yield return b.StartCoroutine(ShowResult(tTargetSide, i, tValue[i], tAttributeDamage[i], attributeType, show_result.ShowAction, showPopValue, isCritical));
                        if (b.unitSide[tTargetSide][i].hp == 0) {
                            dead.Add(i);
                        }
                    }
                }

                yield return new WaitForSeconds(0.5f);
                
                for (int i = 0; i < dead.Count; i++) {
                    int j = dead[i];
                    yield return b.StartCoroutine(ShowResult(tTargetSide, j, tValue[j], tAttributeDamage[i], attributeType, show_result.ShowResult, showPopValue, isCritical));
                }

                int deadCount = 0;
                string s = string.Empty;
                for (int i = 0; i < num; i++) {
                    if (b.unitSide[tTargetSide][i].exist && b.unitSide[tTargetSide][i].hp > 0) {
                        if (b.unitSide[tTargetSide][i].hp == 0) {
                            if (deadCount > 0) {
                                s += "\n";
                            }
                            deadCount++;
                            if (tTargetSide == 0) {
                                s += b.GetBattleMessage(115, "{target}", b.unitPlayer[i].name);
                                ((UnitPlayer)b.unitSide[tTargetSide][i]).prisoner = true;
                            } else {
                                s += b.GetBattleMessage(117, "{target}", b.unitEnemy[i].name);
                            }
                        }
                        // Enemies that still have hp play the Exit motion, as ShowResult does
                        // after a damage motion.
                        if (tTargetSide == 1 && b.unitEnemy[i].hp > 0) {
                            b.space.enemy[i].PlayMotion(ModelBase.Motion.Exit);
                        }
                    }
                }
                // If any defeat lines were built, they are shown together. Enemy models still
                // marked active with 0 hp are faded out and their windows hidden, followed by a
                // one-second pause.
                yield return new WaitForSeconds(1.0f);
                if (deadCount > 0) {
                    b.uiWindowMessage.Play(s);
                    if (tTargetSide != 0) {
                        for (int i = 0; i < num; i++) {
                            // Checking view.isActive skips enemies whose window ShowResult has
                            // already hidden.
                            if (b.uiWindowEnemy[i].view.isActive && b.unitEnemy[i].exist && b.unitEnemy[i].hp == 0) {
                                b.StartCoroutine(b.space.enemy[i].FadeOut(1));
                                b.uiWindowEnemy[i].view.SetActive(false);
                            }
                        }
                    }
                    yield return new WaitForSeconds(1.0f);
                }
            }

            // Cut-in sequence for the queued ids. Unused assets are unloaded first, and the
            // EffectCanvas prefab is instantiated once, with its MainImg/CharaImg Image reused for
            // every id.
            if (yarare.Count > 0) {
                GameObject goyarare = null;
                yield return Resources.UnloadUnusedAssets();
                GameObject prefab = (GameObject)Resources.Load("EffectCanvas", typeof(GameObject));
                if (prefab != null) {
                    goyarare = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);

                    Transform goimg = null;
                    if (goyarare != null) {
                        goimg = goyarare.transform.Find("MainImg/CharaImg");
                    }
                    if (goimg != null) {
                        Image chara = goimg.gameObject.GetComponent<Image>();

                        Sprite sp = null;
                        // Ids are popped from the front until one has a sprite; the path embeds
                        // the id zero-padded to three digits. If none has one, the list is left
                        // empty and the loop ends. Each sprite found is shown for three seconds
                        // along with a voice for that id.
                        do {
                            int vc = 0;
                            do {
                                vc = yarare[0];
                                sp = GameManager.GetSprite(string.Format("image/battle/cutin/bt{0:D3}0207000.png", yarare[0]));
                                yarare.RemoveAt(0);
                            } while (sp == null && yarare.Count > 0);
                            if (sp == null) {
                                break;
                            }
                            GameManager.playVoice(vc, 11, 0, false, false);
                            chara.sprite = sp;

                            goyarare.SetActive(true);


                            yield return new WaitForSeconds(3);

                            goyarare.SetActive(false);

                            // Between cut-ins the sprite is cleared and unused assets are
                            // unloaded, so one cut-in image at most stays loaded.
                            if (yarare.Count > 0) {
                                chara.sprite = null;
                                yield return Resources.UnloadUnusedAssets();
                            }
                        } while (yarare.Count > 0) ;
                    }
                }
                // The canvas object is destroyed and assets unloaded again whether or not a cut-in
                // was shown.
                if (goyarare != null) {
                    goyarare.SetActive(false);
                    UnityEngine.Object.Destroy(goyarare);
                    yield return Resources.UnloadUnusedAssets();
                }
            }
        }

        /// <summary>
        /// Battle-type matchup multiplier for the attacker's type against the defender's. 1 beats
        /// 3, 3 beats 2 and 2 beats 1 at 1.5, and the reverse pairs give 0.5. Types 1 to 3 against
        /// type 4 give 0.8. Any other pair, including the same type or an attacker outside 1 to 3,
        /// gives 1.0.
        /// </summary>
        private float CorrectionByBattleType(int my_battle_type, int enemy_battle_type) {
            float correct = 1.0f;
            switch (my_battle_type) {
                case 1:
                    switch (enemy_battle_type) {
                        case 2:
                            correct = 0.5f;
                            break;
                        case 3:
                            correct = 1.5f;
                            break;
                        case 4:
                            correct = 0.8f;
                            break;
                    }
                    break;
                case 2:
                    switch (enemy_battle_type) {
                        case 1:
                            correct = 1.5f;
                            break;
                        case 3:
                            correct = 0.5f;
                            break;
                        case 4:
                            correct = 0.8f;
                            break;
                    }
                    break;
                case 3:
                    switch (enemy_battle_type) {
                        case 1:
                            correct = 0.5f;
                            break;
                        case 2:
                            correct = 1.5f;
                            break;
                        case 4:
                            correct = 0.8f;
                            break;
                    }
                    break;
            }
            return correct;
        }

        /// <summary>
        /// Accessory passives of proc type 126 read six '@' parameters as element flags, in the
        /// order fire, ice, thunder, earth, shine, dark. A 1 turns a flag on, so "0@1@0@0@0@0" adds
        /// ice. Flags are only ever set here, never cleared. Every other type goes to
        /// ProcessPassiveSkill.
        /// </summary>
        private void ProcessPassiveSkillAccessory(Hashtable ht, ref int fire, ref int ice, ref int thunder, ref int earth, ref int shine, ref int dark, ref float damageCorrectForAtk, ref float damageCorrectForDef) {
            int procType = (int)ht["proc_type"];
            if (procType == 126) {
                string strParam = (string)ht["proc_param"];
                string[] param = strParam.Split('@');
                if (int.Parse(param[0]) == 1) {
                    fire = 1;
                }
                if (int.Parse(param[1]) == 1) {
                    ice = 1;
                }
                if (int.Parse(param[2]) == 1) {
                    thunder = 1;
                }
                if (int.Parse(param[3]) == 1) {
                    earth = 1;
                }
                if (int.Parse(param[4]) == 1) {
                    shine = 1;
                }
                if (int.Parse(param[5]) == 1) {
                    dark = 1;
                }
            } else {
                ProcessPassiveSkill(ht, ref damageCorrectForAtk, ref damageCorrectForDef);
            }
        }
        /// <summary>
        /// Folds one passive-skill row into the running correction factors, using the rule that 0
        /// means none yet. Type 127 feeds the attack factor and type 217 the defence factor. Other
        /// types leave both unchanged.
        /// </summary>
        private void ProcessPassiveSkill(Hashtable ht, ref float damageCorrectForAtk, ref float damageCorrectForDef) {
            int procType = (int)ht["proc_type"];
            int workTerms = (int)ht["work_terms"];
            string strParam = (string)ht["proc_param"];
            string[] param = strParam.Split('@');
            float buf;
            switch (procType) {
                case 127:		// 攻撃力ブレ
                    if (!string.IsNullOrEmpty(param[0]) && !string.IsNullOrEmpty(param[1])) {
                        // The parameters are divided by 100 before the roll and the result by 100
                        // again. So "9000@11000" rolls between 90 and 110 and yields a factor
                        // between 0.9 and 1.1.
                        buf = Battle.GetRandom(int.Parse(param[0]) / 100.0f, int.Parse(param[1]) / 100.0f) / 100.0f;
                        if (damageCorrectForAtk == 0f) {
                            damageCorrectForAtk = buf;
                        } else {
                            damageCorrectForAtk *= buf;
                        }
                    }
                    break;
                case 217:
                    if (!string.IsNullOrEmpty(param[0]) && !string.IsNullOrEmpty(param[1])) {
                        // The second parameter is a chance in hundredths of a percent against a
                        // roll of 0 to 100, and the first parameter over 100 is the factor. So
                        // "80@5000" gives a 50 percent chance of multiplying damage by 0.8.
                        if (Battle.GetRandom(0f, 100f) < (int.Parse(param[1]) / 100.0f)) {
                            buf = int.Parse(param[0]) / 100.0f;
                            if (damageCorrectForDef == 0f) {
                                damageCorrectForDef = buf;
                            } else {
                                damageCorrectForDef *= buf;
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Maps the zero-based hit index to a damage multiplier. The first hit is full, and the
        /// fourth and every later hit get 0.6.
        /// </summary>
        private float calcDamageDecrease(int i) {
            float damageDecrease = 1.0f;
            switch (i) {
                case 0:
                    damageDecrease = 1.0f;
                    break;
                case 1:
                    damageDecrease = 0.8f;
                    break;
                case 2:
                    damageDecrease = 0.7f;
                    break;
                default:
                    damageDecrease = 0.6f;
                    break;
            }
            return damageDecrease;
        }

        /// <summary>
        /// Adds one term per element the attack has, each 1 minus half the target's resistance to
        /// that element. Fire against resistance 1 gives 0.5, and fire against -1 gives 1.5. Fire
        /// and ice against resistances of 0 give 2.0. An attack with no element gives 1.
        /// </summary>
        private float calcResistantAttribute(int fire, int ice, int thunder, int earth, int shine, int dark, int fireResistance, int iceResistance, int thunderResistance, int earthResistance, int shineResistance, int darkResistance) {
            float resistantAttribute = 0f;
            if (fire != 0) {
                resistantAttribute += 1 + ((0 - fireResistance) * 0.5f);
            }
            if (ice != 0) {
                resistantAttribute += 1 + ((0 - iceResistance) * 0.5f);
            }
            if (thunder != 0) {
                resistantAttribute += 1 + ((0 - thunderResistance) * 0.5f);
            }
            if (earth != 0) {
                resistantAttribute += 1 + ((0 - earthResistance) * 0.5f);
            }
            if (shine != 0) {
                resistantAttribute += 1 + ((0 - shineResistance) * 0.5f);
            }
            if (dark != 0) {
                resistantAttribute += 1 + ((0 - darkResistance) * 0.5f);
            }
            if (resistantAttribute == 0f) {
                resistantAttribute = 1f;
            }
            return resistantAttribute;
        }

        /// <summary>
        /// Looks up an active skill row by id and runs each of its proc_data entries through
        /// ExecuteByProcType for the given player, registering each with AddOrRemoveSkillList.
        /// effect_target 1 becomes the opposite side, and 2 or 3 become the player's own side. For
        /// 4 and 5, the first entry applies to the player's own side and the rest to the other
        /// side.
        /// </summary>
        private void PlayerWeaponsAility(UnitPlayer player, int effect) {
            List<Hashtable> tList = GameManager.GetSql("active_skill_mst", "active_skill_id=" + effect);
            if (tList == null || (tList != null && tList.Count == 0)) {
                return;
            }

            Battle b = mBattle;
            int tSide = player.side;
            Hashtable tData = tList[0];
            int tTargetSide = (int)tData["effect_target"];
            // 敵味方指定の変換
            if (tSide == 0) {
                if (tTargetSide == 1) {			// 敵1体
                    tTargetSide = 1;
                } else if (tTargetSide == 2 || tTargetSide == 3) {
                    tTargetSide = 0;
                }
            } else {
                if (tTargetSide == 1) {			// 敵1体
                    tTargetSide = 0;
                } else if (tTargetSide == 2 || tTargetSide == 3) {
                    tTargetSide = 1;
                }
            }

            int tTargetRange = (int)tData["effect_range"];
            int tTargetNumber = -1;
            if (tTargetRange == 3) {						// ランダム
                b.uiWindowEnemy.HideTargetFrameAll();
                // Collects the indexes of living units on the resolved side for the random pick.
                List<int> tNumbers = new List<int>();
                if (tTargetSide == 0) {
                    for (int i = 0; i < b.unitPlayer.Count; i++) {
                        if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0) {
                            tNumbers.Add(i);
                        }
                    }
                    tTargetNumber = b.unitPlayer[tNumbers[Battle.GetRandom(0, tNumbers.Count - 1)]].number;
                } else {
                    for (int i = 0; i < b.unitEnemy.Count; i++) {
                        if (b.unitEnemy[i].exist && b.unitEnemy[i].hp > 0) {
                            tNumbers.Add(i);
                        }
                    }
                    tTargetNumber = b.unitEnemy[tNumbers[Battle.GetRandom(0, tNumbers.Count - 1)]].number;
                }
                tTargetRange = 1;
            }			// ランダム
            if (tTargetRange == 1) {							// 単体
                tTargetNumber = b.target;
            }
            b.Log("AttackSkill:" + tSide + ":" + tTargetSide);
            List<object> procData = (List<object>)tData["proc_data"];
            for (int i = 0; i < procData.Count; i++) {
                Hashtable ht = procData[i] as Hashtable;
                int sideNumber = tTargetSide;
                if (tSide == 0) {
                    if (tTargetSide == 4) {
                        sideNumber = i == 0 ? 0 : 1;
                    }
                    if (tTargetSide == 5) {
                        sideNumber = i == 0 ? 0 : 1;
                    }
                } else {
                    if (tTargetSide == 4) {
                        sideNumber = i == 0 ? 1 : 0;
                    }
                    if (tTargetSide == 5) {
                        sideNumber = i == 0 ? 1 : 0;
                    }
                }
                int procType = (int)ht["proc_type"];
                string[] param = null;
                if (ht["proc_param"] != null) {
                    param = ((string)ht["proc_param"]).Split('@');
                }
                // The effect coroutines are started without being awaited, so this method returns
                // before they finish.
                b.StartCoroutine(ExecuteByProcType(sideNumber, 1, procType, param, player));
                b.AddOrRemoveSkillList(1, player, ht);
            }
        }

        /// <summary>
        /// Same side and proc handling as PlayerWeaponsAility, but for a finisher row. The element
        /// flags start at 0 and are filled only by proc type 210 entries, which also set
        /// skillPowerUp from the player. A later 210 entry replaces the flags of an earlier one.
        /// </summary>
        private void ProcFinisher(UnitPlayer player, int finisher, out int fire, out int ice, out int thunder, out int earth, out int shine, out int dark) {
            fire = ice = thunder = earth = shine = dark = 0;
            List<Hashtable> tList = GameManager.GetSql("finisher_mst", "finisher_id=" + finisher);
            if (tList == null || (tList != null && tList.Count == 0)) {
                return;
            }

            Battle b = mBattle;
            int tSide = player.side;
            Hashtable tData = tList[0];
            int tTargetSide = (int)tData["effect_target"];
            // 敵味方指定の変換
            if (tSide == 0) {
                if (tTargetSide == 1) {			// 敵1体
                    tTargetSide = 1;
                } else if (tTargetSide == 2 || tTargetSide == 3) {
                    tTargetSide = 0;
                }
            } else {
                if (tTargetSide == 1) {			// 敵1体
                    tTargetSide = 0;
                } else if (tTargetSide == 2 || tTargetSide == 3) {
                    tTargetSide = 1;
                }
            }
            int tTargetRange = (int)tData["effect_range"];
            int tTargetNumber = -1;
            if (tTargetRange == 3) {						// ランダム
                b.uiWindowEnemy.HideTargetFrameAll();
                List<int> tNumbers = new List<int>();
                if (tTargetSide == 0) {
                    for (int i = 0; i < b.unitPlayer.Count; i++) {
                        if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0) {
                            tNumbers.Add(i);
                        }
                    }
                    tTargetNumber = b.unitPlayer[tNumbers[Battle.GetRandom(0, tNumbers.Count - 1)]].number;
                } else {
                    for (int i = 0; i < b.unitEnemy.Count; i++) {
                        if (b.unitEnemy[i].exist && b.unitEnemy[i].hp > 0) {
                            tNumbers.Add(i);
                        }
                    }
                    tTargetNumber = b.unitEnemy[tNumbers[Battle.GetRandom(0, tNumbers.Count - 1)]].number;
                }
                tTargetRange = 1;
            }			// ランダム
            if (tTargetRange == 1) {							// 単体
                tTargetNumber = b.target;
            }
            b.Log("AttackSkill:" + tSide + ":" + tTargetSide);
            List<object> procData = (List<object>)tData["proc_data"];
            for (int i = 0; i < procData.Count; i++) {
                Hashtable ht = procData[i] as Hashtable;
                int sideNumber = tTargetSide;
                if (tSide == 0) {
                    if (tTargetSide == 4) {
                        sideNumber = i == 0 ? 0 : 1;
                    }
                    if (tTargetSide == 5) {
                        sideNumber = i == 0 ? 0 : 1;
                    }
                } else {
                    if (tTargetSide == 4) {
                        sideNumber = i == 0 ? 1 : 0;
                    }
                    if (tTargetSide == 5) {
                        sideNumber = i == 0 ? 1 : 0;
                    }
                }
                int procType = (int)ht["proc_type"];
                string[] param = null;
                if (ht["proc_param"] != null) {
                    param = ((string)ht["proc_param"]).Split('@');
                }
                if (procType == 210) {      // 追加ダメージ
                    GetAttributeDamage(param, out fire, out ice, out thunder, out earth, out shine, out dark);
                    skillPowerUp = player.skillPowerUp;
                }
                b.StartCoroutine(ExecuteByProcType(sideNumber, 1, procType, param, player));
                b.AddOrRemoveSkillList(1, player, ht);
            }
        }

        /// <summary>
        /// Applies one skill effect to tUnit. If the effect produced a message, it is added to the
        /// message window and the coroutine waits one second; otherwise it waits one frame. A unit
        /// that is gone or without hp is skipped. Every call in this class passes tType 1, which
        /// turns on the attack-boost, magic and defence-ignore cases. Other values reset those.
        /// </summary>
        private IEnumerator ExecuteByProcType(int tTargetSide, int tType, int tProcType, string[] tProcessParam, UnitBase tUnit) {
            if (!tUnit.exist || tUnit.hp <= 0) {
                yield break;
            }

            Battle b = mBattle;
            string tMessage = string.Empty;
            int messageId = 0;

            switch (tProcType) {
                case 210: {     // 攻撃力に+10%
                        if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[0])) {
                            Debug.Log("A_物理攻撃:" + tProcessParam[0]);
                            // Compounds on the current value. A parameter of 110 multiplies
                            // physicalAttack by 1.1, so repeated triggers stack until something
                            // resets it to 1.
                            tUnit.physicalAttack = tUnit.physicalAttack * (int.Parse(tProcessParam[0]) / 100.0f);
                        } else {
                            tUnit.physicalAttack = 1f;
                        }
                        break;
                    }
                case 211: {     // 属性攻撃:発動時
                        if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[0])) {
                            // The raw parameter becomes the fixed per-hit element damage that Run
                            // uses in place of physical damage.
                            magicAttack = int.Parse(tProcessParam[0]);
                        }
                        break;
                    }
                case 201: {		// 回復
                        if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1])) {
                            float min = int.Parse(tProcessParam[0]) / 100.0f;
                            float max = int.Parse(tProcessParam[1]) / 100.0f;
                            // Heal example: parameters 1000@2000 give min 10 and max 20. A roll of
                            // 15 on hp_Max 200 gives 30, which is multiplied by
                            // recoveryEffectEnhancement and rounded by adding 0.5 before
                            // truncation.
                            int heal = (int)((float)(tUnit.hp_Max * Battle.GetRandom(min, max) / 100f) * tUnit.recoveryEffectEnhancement + 0.5f);
                            // The heal is capped at max hp, and the amount reported is what was
                            // actually gained. A unit already at full hp reports 0.
                            if (tUnit.hp + heal > tUnit.hp_Max) {
                                if (tUnit.hp < tUnit.hp_Max) {
                                    heal = tUnit.hp_Max - tUnit.hp;
                                    tUnit.hp = tUnit.hp_Max;
                                } else {
                                    heal = 0;
                                }
                            } else {
                                tUnit.hp += heal;
                            }
                            b.PlaySe(Battle.Se.Healing);
                            tMessage = b.GetBattleMessage(118, "{target}", tUnit.name, "{heal}", Battle.ToLarge(heal));
                            if (tTargetSide == 0) {
                                b.uiWindowPlayer[tUnit.number].SetHp(tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
                            } else {
                                b.uiWindowEnemy[tUnit.number].ShowState((UnitEnemy)tUnit);
                            }
                        }
                        break;
                    }
                case 203: {		// フィニッシャーゲージ上昇
                        if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1])) {
                            // Integer division drops the last two digits of each parameter.
                            // "1000@2000" gives 10 to 20, and a roll of 15 adds 0.15 to the
                            // finisher gauge.
                            int min = int.Parse(tProcessParam[0]) / 100;
                            int max = int.Parse(tProcessParam[1]) / 100;
                            ((UnitPlayer)tUnit).finisherGauge += Battle.GetRandom(min, max) / 100f;
                            b.uiWindowPlayer[tUnit.number].finisherGauge = ((UnitPlayer)tUnit).finisherGauge;
                            b.PlaySe(Battle.Se.Healing);
                            tMessage = b.GetBattleMessage(130, "{target}", tUnit.name);
                        }
                        break;
                    }
                case 214: {		// 状態異常付加
                        if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1]) && !tUnit.statusAbnormalInvalid) {
                            float ransd = Battle.GetRandom(0f, 100f);
                            // The chance is the second parameter in hundredths of a percent
                            // against a 0 to 100 roll, so 5000 is 50 percent.
                            float rate = int.Parse(tProcessParam[1]) / 100.0f;
                            if (ransd < rate) {
                                int value = int.Parse(tProcessParam[0]);
                                // When an enemy acts and its monster resource row has
                                // entry_camera, abnormalStatus[3] is set before the resistance
                                // check below, so it stays set even if the main status is
                                // resisted.
                                if (b.unit[b.turn].side == Const.SideEnemy) {	// 攻撃側が敵
                                    List<Hashtable> le = GameManager.GetSql("monster_resource_mst", "resource_id=" + b.unitEnemy[b.unit[b.turn].number].monster_id);
                                    if (le != null && le.Count > 0 && le[0]["entry_camera"] != null) {
                                        tUnit.abnormalStatus[3] = 1; // 行動不可
                                    }
                                }
                                // Status values 1 to 4 pick their message, with 3 and 4 sharing
                                // one. After the decrement they index abnormalStatus 0 to 3.
                                // Resistance columns exist only for indexes 0 to 2, and a resisted
                                // status ends the coroutine with no message and no wait.
                                switch (value) {
                                    case 1: messageId = 107; break; // 呪い
                                    case 2: messageId = 109; break; // 錯乱
                                    case 3:
                                    case 4: messageId = 108; break; // 麻痺
                                }
                                value--;
                                if ((value == 0 && (int)tUnit.master["hurt_resistance"] > 0) ||
                                    (value == 1 && (int)tUnit.master["madness_resistance"] > 0) ||
                                    (value == 2 && (int)tUnit.master["palsy_resistance"] > 0)) {
                                    yield break;
                                }

                                tUnit.abnormalStatus[value] = 1;

                                tMessage = b.GetBattleMessage(messageId, new string[] { "{target}", tUnit.name });
                                if (tTargetSide == 0) {
                                    b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                                } else {
                                    b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                                }
                            }
                        }
                        break;
                    }
                case 125: {		// 状態
                        // The fourth parameter is the chance in hundredths of a percent. The first
                        // three are step amounts for the three buff slots, and a "0" skips that
                        // slot. Each step is multiplied by tType.
                        if (!string.IsNullOrEmpty(tProcessParam[3]) && Battle.GetRandom(0.0f, 100.0f) <= int.Parse(tProcessParam[3]) / 100.0f) {
                            Battle.Se seId = Battle.Se.Click;
                            for (int i = 0; i < 3; i++) {
                                if (tProcessParam[i] != "0") {
                                    Battle.ProcType old = tUnit.buff[i];
                                    tUnit.buff[i] += int.Parse(tProcessParam[i]) * tType;
                                    // Each changed buff is kept between StepUpMin and StepUpMax.
                                    if (tUnit.buff[i] < Battle.ProcType.StepUpMin) {
                                        tUnit.buff[i] = Battle.ProcType.StepUpMin;
                                    } else if (tUnit.buff[i] > Battle.ProcType.StepUpMax) {
                                        tUnit.buff[i] = Battle.ProcType.StepUpMax;
                                    }
                                    switch (i) {
                                        case Battle.BUFF_TYPE_ATTACK:
                                            // A rise is refused when the unit has
                                            // status_resistance, and a fall when it has
                                            // curse_resistance. Either way the buff returns to its
                                            // old value and the inner switch exits with no
                                            // message. A change that lands on Nothing adds the
                                            // buff-cleared message after the rise or fall message.
                                            if (old < tUnit.buff[i]) {
                                                if ((int)tUnit.master["status_resistance"] > 0) {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                messageId = 121;
                                                tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                seId = Battle.Se.StatusUp;
                                            } else if (old > tUnit.buff[i]) {
                                                if ((int)tUnit.master["curse_resistance"] > 0) {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                messageId = 124;
                                                tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                seId = Battle.Se.StatusDown;
                                            }
                                            if (old != tUnit.buff[i]) {
                                                if (tUnit.buff[i] == Battle.ProcType.Nothing) {
                                                    messageId = 127;
                                                    tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                }
                                            }
                                            break;
                                        case Battle.BUFF_TYPE_DEFENSE:
                                            if (old < tUnit.buff[i]) {
                                                if ((int)tUnit.master["status_resistance"] > 0) {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                messageId = 122;
                                                tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                seId = Battle.Se.StatusUp;
                                            } else if (old > tUnit.buff[i]) {
                                                if ((int)tUnit.master["curse_resistance"] > 0) {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                messageId = 125;
                                                tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                seId = Battle.Se.StatusDown;
                                            }
                                            if (old != tUnit.buff[i]) {
                                                if (tUnit.buff[i] == Battle.ProcType.Nothing) {
                                                    messageId = 128;
                                                    tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                }
                                            }
                                            break;
                                        case Battle.BUFF_TYPE_AGILITY:
                                            if (old < tUnit.buff[i]) {
                                                if ((int)tUnit.master["status_resistance"] > 0) {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                messageId = 123;
                                                tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                seId = Battle.Se.StatusUp;
                                            } else if (old > tUnit.buff[i]) {
                                                if ((int)tUnit.master["curse_resistance"] > 0) {
                                                    tUnit.buff[i] = old;
                                                    break;
                                                }
                                                messageId = 126;
                                                tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                seId = Battle.Se.StatusDown;
                                            }
                                            if (old != tUnit.buff[i]) {
                                                if (tUnit.buff[i] == Battle.ProcType.Nothing) {
                                                    messageId = 129;
                                                    tMessage = b.MakeStatusMessage(tMessage, messageId, tUnit.name);
                                                }
                                            }
                                            break;
                                    }
                                }
                                if (seId != Battle.Se.Click) {
                                    b.PlaySe(seId);
                                }
                            }
                            // The status window refreshes whenever the chance roll succeeds, even
                            // if every slot was refused or unchanged.
                            if (tTargetSide == 0) {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            } else {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                        break;
                    }
                case 212: {		// ダメージ
                        if (!string.IsNullOrEmpty(tProcessParam[0])) {
                            int tOld = tUnit.hp;
                            // Deals a percent of max hp but never brings hp below 1. With max 100,
                            // hp 10 and parameter 20, the 20 damage is cut to 9 and hp becomes 1.
                            // At hp 1 the damage is 0.
                            int tDamage = (int)((float)tUnit.hp_Max * int.Parse(tProcessParam[0]) / 100.0f);
                            if (tUnit.hp - tDamage < 1) {
                                tDamage = tUnit.hp - 1;
                            }
                            tUnit.hp -= tDamage;
                            if (tTargetSide == 0) {
                                b.uiWindowPlayer[tUnit.number].SetHpDamage(tOld, tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
                            } else {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                            tMessage = b.GetBattleMessage(101, "{target}", tUnit.name, "{damage}", Battle.ToLarge(tDamage));
                        }
                        break;
                    }
                case 121: {
                        // The same parameter serves as both the chance, in hundredths of a
                        // percent, and the amount passed to RaiseFinisherGauge.
                        if (Battle.GetRandom(0, 100) < (int.Parse(tProcessParam[0]) / 100.0f)) {
                            b.RaiseFinisherGauge((UnitPlayer)tUnit, int.Parse(tProcessParam[0]));
                            tMessage = b.GetBattleMessage(130, "{target}", tUnit.name);
                        }
                        break;
                    }
                case 217: {
                        // Clearing damageCorrect removes this unit's own factor from the defence
                        // correction that the enemy-attack hit loops fold in.
                        tUnit.damageCorrect = 0;
                        break;
                    }
                case 114: {		// 防御力無視
                        if (tType == 1 && !string.IsNullOrEmpty(tProcessParam[0])) {
                            // On a successful roll, Run treats this unit as having zero defence
                            // while availabilityDef stays false. The else branch restores it.
                            if (Battle.GetRandom(0f, 100f) < int.Parse(tProcessParam[0]) / 100.0f) {
                                Debug.Log("P_防御無視:" + tProcessParam[0]);
                                tUnit.availabilityDef = false;
                            }
                        } else {
                            tUnit.availabilityDef = true;
                        }
                        break;
                    }
                case 306: {		// 敏捷アップ
                        if (!string.IsNullOrEmpty(tProcessParam[0]) && !string.IsNullOrEmpty(tProcessParam[1])) {
                            // Agility boost example: agl 50 with parameters 10@20 and a roll of 15
                            // adds (int)7.5 = 7 to agl_doping.
                            int value = (int)(tUnit.agl * (Battle.GetRandom(int.Parse(tProcessParam[0]), int.Parse(tProcessParam[1])) / 100.0f));
                            tUnit.agl_doping += value;
                        }
                        break;
                    }
                case 204: {		// 状態
                        if (!string.IsNullOrEmpty(tProcessParam[0])) {
                            int value = int.Parse(tProcessParam[0]);
                            // Value 0 clears statuses 0 to 2, but only when abnormalStatus[3] is
                            // set; otherwise the coroutine ends with no message. Values 1 to 3
                            // clear the single status at value minus 1.
                            if (value == 0) {
                                if (tUnit.abnormalStatus[3] == 0) {
                                    yield break;
                                }
                                for (int i = 0; i < 3; i++) {
                                    tUnit.abnormalStatus[i] = 0;
                                }
                            } else {
                                tUnit.abnormalStatus[value - 1] = 0;
                            }
                            switch (value) {
                                case 0: messageId = 113; break; // 状態異常完全回復
                                case 1: messageId = 110; break; // 呪い解除
                                case 2: messageId = 112; break; // 錯乱解除
                                case 3: messageId = 111; break; // 麻痺解除
                            }
                            b.PlaySe(Battle.Se.Healing);
                            tMessage = b.GetBattleMessage(messageId, "{source}", tUnit.name);
                            if (tTargetSide == 0) {
                                b.uiWindowPlayer.SetStatus((UnitPlayer)tUnit);
                            } else {
                                b.uiWindowEnemy.SetStatus((UnitEnemy)tUnit);
                            }
                        }
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(tMessage)) {
                b.uiWindowMessage.PlayAdd(tMessage);
                yield return new WaitForSeconds(1.0f);
            } else {
                yield return null;
            }
        }

        /// <summary>
        /// Finds the player's weapon row. Without one, it returns 0 with no elements and skips
        /// accessories and passives. Otherwise the attack value is atk plus atk_addition. The
        /// element flags come from the weapon for a normal attack, from the finisher rows for a
        /// finisher and from nothing for a skill. Accessories and passive skills then add flags and
        /// attack factors.
        /// </summary>
        private int SetupPlayerAttack(UnitPlayer player, int tType, out int fire, out int ice, out int thunder, out int earth, out int shine, out int dark, ref float damageCorrectForAtk) {
            int attack = 0;
            fire = ice = thunder = earth = shine = dark = 0;
            // Any defence factor found among the attacker's own passives is collected here and
            // then dropped, because only attack corrections matter for the attacking side.
            float damageCorrectForDefDummy = 0f;
            List<Hashtable> tList = GameManager.GetSql("weapon_mst", "weapon_id=" + player.master["weapon_id"]);
            if (tList == null || (tList != null && tList.Count == 0)) {
                return attack;
            }
            Hashtable ht = tList[0];
            int attack_up = (int)ht["atk_addition"];
            // finisher_data is keyed "1" to "n". Each entry with a finisher id runs ProcFinisher,
            // and its output flags replace those of any earlier entry.
            if (tType == 3) {		// フィニッシャー
                if (ht["finisher_data"] != null) {
                    Hashtable finisher = (Hashtable)ht["finisher_data"];
                    for (int i = 0; i < finisher.Count; i++) {
                        ht = (Hashtable)finisher[(i + 1).ToString()];
                        if (ht["finisher"] != null) {
                            int finisher_id = (int)ht["finisher"];
                            ProcFinisher(player, finisher_id, out fire, out ice, out thunder, out earth, out shine, out dark);
                        }
                    }
                }
            } else if (tType == 1) {
                fire = (int)ht["fire"];
                ice = (int)ht["ice"];
                thunder = (int)ht["thunder"];
                earth = (int)ht["earth"];
                shine = (int)ht["shine"];
                dark = (int)ht["dark"];
            }
            // accessory_data is also keyed "1" to "n". Every proc_data row of every accessory
            // passes through ProcessPassiveSkillAccessory, which can add element flags or attack
            // factors on top of the weapon's.
            if (player.master["accessory_data"] != null) {
                Hashtable accessory_data = (Hashtable)player.master["accessory_data"];
                for (int i = 0; i < accessory_data.Count; i++) {
                    ht = (Hashtable)accessory_data[(i + 1).ToString()];
                    List<object> procData = (List<object>)ht["proc_data"];
                    if (procData != null && procData.Count > 0) {
                        for (int j = 0; j < procData.Count; j++) {
                            ProcessPassiveSkillAccessory
                                ((Hashtable)procData[j], ref fire, ref ice, ref thunder, ref earth, ref shine, ref dark, ref damageCorrectForAtk, ref damageCorrectForDefDummy);
                        }
                    }
                }
            }
            PlayersProcessPassiveSkill(player, ref damageCorrectForAtk, ref damageCorrectForDefDummy);
            attack = player.atk + attack_up;
            return attack;
        }

        /// <summary>
        /// Walks skill_data keyed "1" to "n" and, for skill types 1 and 2, feeds every proc_data
        /// row of the matching passive skill rows into ProcessPassiveSkill. A skill id with no
        /// passive row returns at once, so any later skills are not processed.
        /// </summary>
        private void PlayersProcessPassiveSkill(UnitPlayer player, ref float damageCorrectForAtk, ref float damageCorrectForDef) {
            if (player.master["skill_data"] != null) {
                Hashtable active_data = (Hashtable)player.master["skill_data"];
                for (int i = 0; i < active_data.Count; i++) {
                    Hashtable ht = (Hashtable)active_data[(i + 1).ToString()];
                    int skillType = (int)ht["skill_type"];
                    if (skillType == 1 || skillType == 2) {					// メイン・サブ
                        int skill_id = (int)ht["skill_id"];
                        List<Hashtable> tList = GameManager.GetSql("passive_skill_mst", "passive_skill_id=" + skill_id);
                        if (tList == null || (tList != null && tList.Count == 0)) {
                            return;
                        }
                        for (int k = 0; k < tList.Count; k++) {
                            ht = tList[k];
                            List<object> procData = (List<object>)ht["proc_data"];
                            if (procData != null && procData.Count > 0) {
                                for (int j = 0; j < procData.Count; j++) {
                                    ProcessPassiveSkill((Hashtable)procData[j], ref damageCorrectForAtk, ref damageCorrectForDef);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the player's dress row. Without one, defence and all resistances are 0 and no
        /// passives are read. Otherwise defence is def plus def_addition, the resistances come from
        /// the dress, and the target's passive skills can set damageCorrectForDef.
        /// </summary>
        private int SetupPlayerDefense(UnitPlayer player, out int fireResistance, out int iceResistance, out int thunderResistance, out int earthResistance, out int shineResistance, out int darkResistance, ref float damageCorrectForDef) {
            int defense = 0;
            List<Hashtable> tList = GameManager.GetSql("dress_mst", "dress_id=" + player.master["dress_id"]);
            if (tList == null || (tList != null && tList.Count == 0)) {
                fireResistance = iceResistance = thunderResistance = earthResistance = shineResistance = darkResistance = 0;
                return defense;
            }
            Hashtable ht = tList[0];
            int defense_up = (int)ht["def_addition"];
            defense = player.def + defense_up;
            fireResistance = (int)ht["fire_resistance"];
            iceResistance = (int)ht["ice_resistance"];
            thunderResistance = (int)ht["thunder_resistance"];
            earthResistance = (int)ht["earth_resistance"];
            shineResistance = (int)ht["shine_resistance"];
            darkResistance = (int)ht["dark_resistance"];

            // 個人スキル
            float damageCorrectForAtkDummy = 0f;
            PlayersProcessPassiveSkill(player, ref damageCorrectForAtkDummy, ref damageCorrectForDef);
            return defense;
        }

        /// <summary>
        /// Folds an enemy's passive defence against the attacker's battle type into damageCorrect.
        /// Proc type 105 rows apply when their first parameter is 0 or equals that type, and the
        /// second parameter over 100 is the factor. So "0@80" multiplies by 0.8 against every type.
        /// A passive id with no rows stops the scan.
        /// </summary>
        private void EnemysPassiveSkillDefense(UnitEnemy enemy, int playersBattleType, ref float damageCorrect) {
            if (enemy.master["monster_passive_skill_data"] != null) {
                List<object> monster_skill_data = (List<object>)enemy.master["monster_passive_skill_data"];
                for (int i = 0; i < monster_skill_data.Count; i++) {
                    Hashtable ht = (Hashtable)monster_skill_data[i];
                    int passiveSkillId = (int)ht["skill_id"];
                    List<Hashtable> tList = GameManager.GetSql("monster_passive_skill_mst", "monster_passive_skill_id=" + passiveSkillId);
                    if (tList == null || (tList != null && tList.Count == 0)) {
                        return;
                    }
                    for (int k = 0; k < tList.Count; k++) {
                        ht = tList[k];
                        List<object> procData = (List<object>)ht["proc_data"];
                        if (procData != null && procData.Count > 0) {
                            for (int j = 0; j < procData.Count; j++) {
                                Hashtable pd = (Hashtable)procData[j];
                                int procType = (int)pd["proc_type"];
                                if (procType == 105) {       // 敵個別防御
                                    int workTerms = (int)pd["work_terms"];
                                    string strParam = (string)pd["proc_param"];
                                    string[] param = strParam.Split('@');
                                    int typeId = int.Parse(param[0]);
                                    if (typeId == 0 || typeId == playersBattleType) {
                                        float tfloat = int.Parse(param[1]) / 100.0f;
                                        if (damageCorrect == 0f) {
                                            damageCorrect = tfloat;
                                        } else {
                                            damageCorrect *= tfloat;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Enemy attack is the plain atk, with element flags taken straight from the monster master
        /// row.
        /// </summary>
        private int SetupEnemyAttack(UnitEnemy enemy, out int fire, out int ice, out int thunder, out int earth, out int shine, out int dark) {
            fire = ice = thunder = earth = shine = dark = 0;
            int attack = enemy.atk;
            Hashtable ht = enemy.master;
            fire = (int)ht["fire"];
            ice = (int)ht["ice"];
            thunder = (int)ht["thunder"];
            earth = (int)ht["earth"];
            shine = (int)ht["shine"];
            dark = (int)ht["dark"];
            return attack;
        }

        /// <summary>
        /// Plays one target's result. The ShowAction half pops numbers, applies the physical and
        /// element totals to hp, queues cut-ins and shows the damage message. The ShowResult half
        /// handles a target whose hp has reached 0. tTargetNumber indexes the side list and the UI
        /// windows.
        /// </summary>
        private IEnumerator ShowResult(int tTargetSide, int tTargetNumber, int tDamage, int tAttributeDamage, int tAttributeType, show_result tPart, bool showPopValue, bool isCritical) {
            Battle b = mBattle;
            if (tPart == show_result.All || tPart == show_result.ShowAction) {
                float tScale = 1.0f;
                BattleUIBase.UIView tParent;
                Vector3 tPosition;
                if (tTargetSide == 0) {			// 0:Player
                    // A player target's window shakes and its numbers pop at the window origin. An
                    // enemy target plays the damage motion only when it is idle, its window
                    // flashes, and its numbers pop at the window's screen position at 1.5 scale.
                    b.StartCoroutine(b.uiWindowPlayer[tTargetNumber].ShakeProcess(0.3f));
                    tParent = b.uiWindowPlayer[tTargetNumber].view;
                    tPosition = Vector3.zero;
                } else {					// 1:Enemy
                    if (b.space.enemy[tTargetNumber].IsState("Idle")) {
                        b.space.enemy[tTargetNumber].PlayMotion(ModelBase.Motion.Damage);
                    }
                    b.StartCoroutine(b.uiWindowEnemy[tTargetNumber].Blank(0xffff0000, 0.8f, 3, 0.08f, 0.02f));
                    tParent = null;
                    tPosition = b.uiWindowEnemy[tTargetNumber].GetScreenPosition();
                    tScale = 1.5f;
                }
                if (showPopValue) {
                    if (magicAttack > 0f) {
                        b.PlayBattleNumberWithtAttribute(tParent, tPosition, tAttributeDamage, tAttributeType, tScale);
                    } else {
                        b.PlayBattleNumber(tParent, tPosition, tDamage, tScale);
                        tPosition.y -= 40;
                        b.PlayBattleNumberWithtAttribute(tParent, tPosition, tAttributeDamage, tAttributeType, tScale * 0.6f);
                    }
                }
                // Element damage is added to the physical total before hp drops, and the message
                // shows the combined figure.
                tDamage += tAttributeDamage;
                int tOld = b.unitSide[tTargetSide][tTargetNumber].hp;
                b.unitSide[tTargetSide][tTargetNumber].hp = b.unitSide[tTargetSide][tTargetNumber].hp - tDamage;
                // A player target keeps at least 1 hp except when tutorialid is 9. Only then can
                // the defeat half below run for a player.
                if (tTargetSide == 0 && GameManager.tutorialid != 9 && b.unitSide[tTargetSide][tTargetNumber].hp < 1) {
                    b.unitSide[tTargetSide][tTargetNumber].hp = 1;
                }
                if (b.unitSide[tTargetSide][tTargetNumber].hp < 0) {
                    b.unitSide[tTargetSide][tTargetNumber].hp = 0;
                }

                // Message 101 is used for a normal result and 106 once any hit of the action was
                // critical.
                int messageId = (!isCritical ? 101 : 106);
                if (tTargetSide == 0) {
                    GameManager.playVoice(((UnitPlayer)b.unit[tTargetNumber]).saviorId - 1, 9, Battle.GetRandom(0, 2), false, false);
                    // The first time a player falls below 20 percent of max hp, for example under
                    // 100 of 500, its id is queued for the cut-in. firstDamageEffect keeps that
                    // from repeating.
                    if (b.unitSide[tTargetSide][tTargetNumber].hp < b.unitSide[tTargetSide][tTargetNumber].hp_Max * 0.2f
                        && !((UnitPlayer)b.unitSide[tTargetSide][tTargetNumber]).firstDamageEffect) {

                        yarare.Add(((UnitPlayer)b.unit[tTargetNumber]).saviorId - 1);
                        Debug.Log("やられ演出");
                        ((UnitPlayer)b.unitSide[tTargetSide][tTargetNumber]).firstDamageEffect = true;
                    }
                    string s = b.GetBattleMessage(messageId, "{target}", b.unitPlayer[tTargetNumber].name, "{damage}", Battle.ToLarge(tDamage));
                    b.uiWindowMessage.PlayAdd(s);
                    b.uiWindowPlayer[tTargetNumber].SetHpDamage(tOld, b.unitPlayer[tTargetNumber].hp, b.unitPlayer[tTargetNumber].hp_Max, b.unitPlayer[tTargetNumber].isAlert);
                } else {
                    // Against a boss, its damage voice plays when it has one, and every boss hit
                    // adds a one-second pause.
                    if (b.isBoss) {
                        if (b.unitEnemy[tTargetNumber].bossVoiceId > -1) {
                            GameManager.playVoice(b.unitEnemy[tTargetNumber].bossVoiceId, 9, 0, false, false);
                        }
                        yield return new WaitForSeconds(1.0f);
                    }
                    string s = b.GetBattleMessage(messageId, "{target}", b.unitEnemy[tTargetNumber].name, "{damage}", Battle.ToLarge(tDamage));
                    b.uiWindowMessage.PlayAdd(s);
                    // Waits for the enemy's current motion to end, then returns a living enemy to
                    // its Exit motion.
                    while (b.space.enemy[tTargetNumber].IsPlayingMotion()) {
                        yield return null;
                    }
                    if (b.unitSide[tTargetSide][tTargetNumber].hp > 0) {
                        b.space.enemy[tTargetNumber].PlayMotion(ModelBase.Motion.Exit);
                    }
                }
            }

            // This one-second wait runs between the two halves for every tPart, including
            // ShowResult alone.
            yield return new WaitForSeconds(1.0f);

            if (tPart == show_result.All || tPart == show_result.ShowResult) {
                if (b.unitSide[tTargetSide][tTargetNumber].hp <= 0) {
                    // A defeated player gets its status refreshed, a voice, the defeat message and
                    // the prisoner flag.
                    if (tTargetSide == 0) {
                        b.uiWindowPlayer.SetStatus((UnitPlayer)b.unitSide[tTargetSide][tTargetNumber]);
                        GameManager.playVoice(((UnitPlayer)b.unit[tTargetNumber]).saviorId - 1, 12, 0, false, false);
                        string s = b.GetBattleMessage(115, "{target}", b.unitPlayer[tTargetNumber].name);
                        b.uiWindowMessage.PlayAdd(s);
                        ((UnitPlayer)b.unitSide[tTargetSide][tTargetNumber]).prisoner = true;
                        yield return new WaitForSeconds(1.0f);
                    } else {
                        // A defeated enemy gets the boss voice and a two-second pause if it is a
                        // boss, and the acting player's voice if a player acted. Then the defeat
                        // message shows, the model fades out, the window hides, and GetDrop runs
                        // for it.
                        if (b.isBoss) {
                            if (b.unitEnemy[tTargetNumber].bossVoiceId > -1) {
                                GameManager.playVoice(b.unitEnemy[tTargetNumber].bossVoiceId, 14, 0, false, false);
                            }
                            yield return new WaitForSeconds(2.0f);
                        }
                        if (b.unit[b.turn].side == Const.SidePlayer) {
                            GameManager.playVoice(((UnitPlayer)b.unit[b.turn]).saviorId - 1, 8, 0, false, false);
                        }
                        string s = b.GetBattleMessage(117, "{target}", b.unitEnemy[tTargetNumber].name);
                        b.uiWindowMessage.PlayAdd(s);
                        yield return new WaitForSeconds(0.5f);
                        if (b.space.enemy == null) {
                            yield return null;
                        }
                        yield return b.StartCoroutine(b.space.enemy[tTargetNumber].FadeOut(1));
                        b.uiWindowEnemy[tTargetNumber].view.SetActive(false);
                        yield return new WaitForSeconds(0.5f);
                        yield return b.StartCoroutine(b.GetDrop(b.unitEnemy[tTargetNumber]));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first element present in the order fire 1, ice 2, thunder 3, earth 4, shine
        /// 5, dark 6, or 0 for none. An attack with ice and dark reports 2.
        /// </summary>
        private int GetAttributeType(int fire, int ice, int thunder, int earth, int shine, int dark) {
            if (fire != 0) {
                return 1;
            } else if (ice != 0) {
                return 2;
            } else if (thunder != 0) {
                return 3;
            } else if (earth != 0) {
                return 4;
            } else if (shine != 0) {
                return 5;
            } else if (dark != 0) {
                return 6;
            }
            return 0;
        }

        /// <summary>
        /// Reads element values from a split skill parameter list that needs at least seven
        /// entries; a shorter list gives all zeros and false. Entry 0 is not read here, while
        /// ExecuteByProcType uses it as the attack percent or magic amount. Entries 1 to 6 map to
        /// fire, ice, thunder, shine, earth and dark, with shine before earth. Empty entries count
        /// as 0.
        /// </summary>
        private bool GetAttributeDamage(string[] tProcessParam, out int fire, out int ice, out int thunder, out int earth, out int shine, out int dark) {
            const int size = 7;
            if (tProcessParam.Length < size) {
                fire = ice = thunder = shine = earth = dark = 0;
                return false;
            }
            bool bReturn = false;
            if (string.IsNullOrEmpty(tProcessParam[1])) {
                fire = 0;
            } else {
                fire = int.Parse(tProcessParam[1]);
            }
            if (string.IsNullOrEmpty(tProcessParam[2])) {
                ice = 0;
            } else {
                ice = int.Parse(tProcessParam[2]);
            }
            if (string.IsNullOrEmpty(tProcessParam[3])) {
                thunder = 0;
            } else {
                thunder = int.Parse(tProcessParam[3]);
            }
            if (string.IsNullOrEmpty(tProcessParam[4])) {
                shine = 0;
            } else {
                shine = int.Parse(tProcessParam[4]);
            }
            if (string.IsNullOrEmpty(tProcessParam[5])) {
                earth = 0;
            } else {
                earth = int.Parse(tProcessParam[5]);
            }
            if (string.IsNullOrEmpty(tProcessParam[6])) {
                dark = 0;
            } else {
                dark = int.Parse(tProcessParam[6]);
            }

            // Returns true when any element value is non-zero. For "150@0@0@1@0@0@0" thunder is 1,
            // so element damage is on.
            if ((fire + ice + thunder + earth + shine + dark) == 0) {
                bReturn = false;
            } else {
                bReturn = true;
            }
            return bReturn;
        }
    }
}
