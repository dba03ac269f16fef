/*
 * Builds enemy units from game data. SetData creates one from the MasterEnemyData table with
 * randomized HP and SP. Set reads each monster entry, joins it with monster_mst and
 * monster_resource_mst through GameManager.GetSql, fills in stats, model, animator, camera and
 * effect paths, and appends the result to the caller's list. GetEffectPath and GetPath turn an
 * effect id into the filename column of its effect_mst row, or null. After the loop, Set hands out
 * turn codes by list position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TurnAction = Battle.Battle.TurnAction;

namespace Battle
{
    public class UnitEnemy : UnitBase
    {
        public enum damage_prm
        {
            pattern0 = 0,
            pattern1 = 1,
            pattern2,
            pattern3,
        }

        public bool leader;
        public string modelPath;
        public string animatorPath;
        public string uniqueEffectPath;
        public string entryCameraPath;
        public string effectAttackPath;
        public string effectSkillPath;
        public string effectFinisherPath;
        public string cameraBossPath;

        public int monster_id;
        public int idx;

        public float axis_x;
        public float axis_y;
        public float axis_z;

        public int gold;
        public int exp;

        private static damage_prm _attackDamage;
        private static damage_prm _attackSkillDamage = damage_prm.pattern1;

        public int skillTurn;
        public bool usebleSkill;
        public int bossVoiceId = -1;

        public TurnAction previousAction;

        /// <summary>
        /// Returns null for an unknown id. HP is rolled between hp scaled by hp_avarage percent and
        /// hp, so hp 1000 with 80 gives GetRandom(800, 1000). hp_Max takes the rolled value, and sp
        /// and sp_Max are handled the same way.
        /// </summary>
        public static UnitEnemy SetData(int tId, bool tLeader)
        {
            if (!MasterEnemyData.table.ContainsKey(tId))
            {
                return null;
            }
            MasterEnemyData cM = MasterEnemyData.table[tId];

            UnitEnemy cU = new UnitEnemy();
            cU.name = cM.name;
            cU.strength = cM.strength;
            cU.vitality = cM.vitality;
            cU.intelligence = cM.intelligence;
            cU.mind = cM.mind;
            cU.dexterity = cM.dexterity;
            cU.agility = cM.agility;
            cU.hp = Battle.GetRandom((int)((float)cM.hp * (float)cM.hp_avarage / 100.0f), cM.hp);
            cU.hp_Max = cU.hp;
            cU.sp = Battle.GetRandom((int)((float)cM.sp * (float)cM.sp_avarage / 100.0f), cM.sp);
            cU.sp_Max = cU.sp;
            
            cU.shape = cM.shape;

            cU.leader = tLeader;

            cU.previousAction = TurnAction.Unknown;

            return cU;
        }

        public static void Set(ref List<UnitEnemy> rUnitList, Hashtable monster_data)
        {
            if (monster_data == null)
            {
                return;
            }

            // Entries come in Hashtable enumeration order, which is not defined, so list order and
            // the turn codes assigned below follow that order rather than any key order.
            foreach (Hashtable data in monster_data.Values)
            {
                UnitEnemy cU = new UnitEnemy();

                cU.monster_id = (int)data["monster_id"];
                cU.idx = (int)data["idx"];
                cU.leader = (bool)data["leader"];

                // Coordinates are parsed from their string form, so the stored value only has to
                // print as a parseable number.
                cU.axis_x = float.Parse(data["axis_x"].ToString());
                cU.axis_y = float.Parse(data["axis_y"].ToString());
                cU.axis_z = float.Parse(data["axis_z"].ToString());


                // Gold, exp and drop data are only taken outside tower quests, and otherwise gold
                // and exp stay 0.
                if (GameManager.isTowerQuest == false)
                {
                    cU.gold = (int)data["gold"];
                    cU.exp = (int)data["exp"];
                }

                List<Hashtable> rMonster = GameManager.GetSql("monster_mst", "monster_id = " + cU.monster_id);
                // An entry with no monster_mst row is skipped and never added to the list.
                if (rMonster == null || (rMonster != null && rMonster.Count == 0))
                {
                    continue;
                }
                Hashtable m = rMonster[0];
                cU.name = (string)m["monster_name"];

                int cResourceID = (int)m["resource_id"];

                // The atk and def columns fill both the base stats and the atk and def fields.
                cU.strength = (int)m["atk"];
                cU.vitality = (int)m["def"];
                cU.agility = (int)m["agl"];
                cU.hp = (int)m["hp"];
                cU.hp_Max = cU.hp;
                cU.atk = (int)m["atk"];
                cU.def = (int)m["def"];
                // バトルタイプ
                cU.battle_type = (int)m["battle_type"];
                // Works on a copy, so the drop fields written next go only into this unit's table
                // and not into the queried row.
                cU.master = ( Hashtable )m.Clone();
                if( GameManager.isTowerQuest == false )
                {
                    if ( data ["drop_data_type"] != null )
                    {
                        cU.master[ "drop_data_type" ] = data["drop_data_type"];
                    }
                    if (data["drop_data_id"] != null)
                    {
                        cU.master[ "drop_data_id" ] = data["drop_data_id"];
                    }
                    if (data["drop_data_num"] != null)
                    {
                        cU.master[ "drop_data_num" ] = data["drop_data_num"];
                    }
                }

                rMonster = GameManager.GetSql("monster_resource_mst", "resource_id = " + cResourceID);

                // An entry with no resource row is also skipped, even though its stats were
                // already filled.
                if (rMonster == null || (rMonster != null && rMonster.Count == 0))
                {
                    continue;
                }
                m = rMonster[0];
                
                string modelPath = (string)m["model"];
                string animatorPath = (string)m["motion"];
                string entryCameraPath = (string)m["entry_camera"];
                string effectAttackPath = GetEffectPath((int)m["attack_effect_id"]);
                string effectAttackHit = GetEffectPath((int)m["attack_hit_effect_id"]);
                // A hit effect filename may carry sound ids after semicolons, so "hit;12;13" gives
                // path "hit", seAttackHit 12 and seAttackCriticalHit 13. With fewer than three
                // parts, the whole string stays the path.
                string[] effectAttackHitTmp = effectAttackHit != null ? effectAttackHit.Split(';') : null;
                if (effectAttackHitTmp != null && effectAttackHitTmp.Length >= 3)
                {
                    effectAttackHit = effectAttackHitTmp[0];
                    cU.seAttackHit = int.Parse(effectAttackHitTmp[1]);
                    cU.seAttackCriticalHit = int.Parse(effectAttackHitTmp[2]);
                }

                string effectSkillPath = GetEffectPath((int)m["skill_effect_id"]);
                string effectSkillHit = GetEffectPath((int)m["skill_hit_effect_id"]);
                string[] effectSkillHitTmp = effectSkillHit != null ? effectSkillHit.Split(';') : null;
                // The skill hit string uses two parts: the path and seSkillHit.
                if (effectSkillHitTmp != null && effectSkillHitTmp.Length >= 2)
                {
                    effectSkillHit = effectSkillHitTmp[0];
                    cU.seSkillHit = int.Parse(effectSkillHitTmp[1]);
                }

                string effectFinisherPath = GetEffectPath((int)m["finisher_effect_id"]);
                string effectFinisherHit = GetEffectPath((int)m["finisher_hit_effect_id"]);
                string uniqueEffectPath = GetEffectPath((int)m["unique_effect_id"]);

                string cameraBossPath = (string)m["camera"];

                cU.modelPath = modelPath;

                cU.animatorPath = animatorPath;

                // IndexOf must be above zero, so "bos" at the very start is ignored. The rest
                // after it must parse as an integer, for example "x_bos12" gives 912.
                int voiceIndex = animatorPath.IndexOf("bos");
                if (0 < voiceIndex)
                {
                    string bossVoiceNum = animatorPath.Substring(voiceIndex + 3);
                    cU.bossVoiceId = 900 + int.Parse(bossVoiceNum);
                }

                cU.cameraBossPath = cameraBossPath;

                cU.effectAttackPath = effectAttackPath;
                cU.effectAttackHit = effectAttackHit;

                cU.effectSkillPath = effectSkillPath;
                cU.effectSkillHit = effectSkillHit;

                cU.effectFinisherPath = effectFinisherPath;
                cU.effectFinisherHit = effectFinisherHit;
                // The finisher hit string follows the same three-part form, and when it matches,
                // it overwrites the sound ids taken from the attack hit.
                if (!string.IsNullOrEmpty(effectFinisherHit))
                {
                    string[] split = effectFinisherHit.Split(';');
                    if (split != null && split.Length >= 3)
                    {
                        cU.effectFinisherHit = split[0];
                        cU.seAttackHit = int.Parse(split[1]);
                        cU.seAttackCriticalHit = int.Parse(split[2]);
                    }
                }

                cU.uniqueEffectPath = uniqueEffectPath;
                
                cU.entryCameraPath = entryCameraPath;
                cU.skillTurn = 0;
                cU.usebleSkill = true;
                cU.previousAction = TurnAction.Unknown;
                rUnitList.Add(cU);
            }

            // Codes go by list position, A for the first unit through H for the eighth, and cover
            // every unit in the list, including any that were there before this call.
            string[] turnCodes = new string[]{ "A", "B", "C", "D", "E", "F", "G", "H" };
            for (int loop = rUnitList.Count, ii = 0; ii < loop; ++ii)
            {
                rUnitList[ii].turnCode = turnCodes[ii];
            }
        }

        /// <summary>
        /// Looks up effect_mst by id and returns null when no row matches.
        /// </summary>
        private static string GetEffectPath(int id)
        {
            string __where_id = "effect_id = " + id;

            return GetPath("effect_mst", __where_id);
        }

        /// <summary>
        /// Returns the filename column of the first matching row, or null when the query yields
        /// nothing.
        /// </summary>
        private static string GetPath(string table, string where)
        {
            List<Hashtable> rEff = GameManager.GetSql(table, where);
            if (rEff != null && rEff.Count > 0)
            {
                return (string)rEff[0]["filename"];
            }
            return null;
        }
    }
}
