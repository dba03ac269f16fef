/*
 * Holds the battle state shared by player and enemy units: stats, HP and SP, buffs, abnormal
 * statuses, effect names and face sprites. The constructor marks the unit present and sizes
 * abnormalStatus to every StatusAbnormal value. LoadFace must run after side and shape are set in
 * order to fill the face sprites. isAlert and spd are recomputed from the stored values on every
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProcType = Battle.Battle.ProcType;

namespace Battle
{
    [Serializable]
    public class UnitBase
    {
        public int side;		// [0:Player] [1:Enemy] [2:Extra]
        public int number;
        public string name;
        public int hp;
        public int hp_Max;
        public int sp;
        public int sp_Max;
        
        public string effectAttackShoot;
        public string effectAttackHit;
        public string effectSkillHit;
        public string effectFinisherHit;

        public GameObject weaponR;
        public GameObject weaponL;
        public int shape;
        public int wait;
        /// <summary>
        /// Indexed by BuffType, and the status icons read the Atk, Def and Spd slots, each holding
        /// a ProcType value.
        /// </summary>
        public ProcType[] buff = new ProcType[3];
        public bool exist;

        public int member_type;		// [0:Member] [1:Supporter]
        public int disp_order;
        public Hashtable master;
        public int turn;
        public bool getaway;

        public bool availabilityDef = true;
        public int strength;
        public int vitality;
        public int intelligence;
        public int mind;
        public int dexterity;
        public int agility;
        public int con;

        public int atk;
        public int def;

        public int battle_type;

        public int agl_doping;
        public int spd
        {
            get
            {
                // Adds agl_doping to agility, scales by 1 plus 0.2 times the Spd buff's integer
                // value, then rounds by adding 0.5 before truncating. For example, agility 50 with
                // an integer value of 1 gives 60.5, which becomes 60.
                return (int)((this.agility + agl_doping) * (1.0f + ((int)this.buff[(int)BuffType.Spd] * 0.2f)) + 0.5f);
            }
        }

        public int agl
        {
            get
            {
                return agility;
            }
            set
            {
                agility = value;
            }
        }
        public int dex
        {
            get
            {
                return dexterity;
            }
            set
            {
                dexterity = value;
            }
        }

        public float physicalAttack = 1.0f;
        public float recoveryEffectEnhancement = 1.0f;// [回復かかり具合]
        public float skillPowerUp = 1.0f;	// [威力ダウン状態]

        public List<Hashtable> skillList = null;

        public int attackCount;

        public int[] abnormalStatus;
        public int abnormalStatusPrevention;
        public int abnormalStatusPreventionRate;

        public float damageCorrect;

        public int seAttackHit;
        public int seAttackCriticalHit;
        public int seSkillHit;

        public int order;

        /// <summary>
        /// Starting dexterity, and the status icons show an icon whenever dex differs from it.
        /// </summary>
        public int dex_Ini;

        public bool statusAbnormalInvalid;
        public bool regeneration;

        public Sprite fullFace;
        public Sprite turnFace;
        public string turnCode;

        public UnitBase()
        {
            exist = true;

            // One counter per StatusAbnormal value, and the status icons treat any value above
            // zero as active.
            abnormalStatus = new int[(int)StatusAbnormal.Num];
            for (int ii = 0; ii < abnormalStatus.Length; ++ii)
            {
                abnormalStatus[ii] = 0;
            }
            abnormalStatusPrevention = 0;
            abnormalStatusPreventionRate = 0;
        }

        /// <summary>
        /// Players get a status face and a turn face chosen by shape padded to two digits (shape 3
        /// gives 03). Every other side shares one turn face and gets no full face. A missing
        /// resource leaves the sprite null.
        /// </summary>
        public IEnumerator LoadFace()
        {
            ResourceRequest cR;
            if (side == (int)TArray.Side.Player)
            {
                cR = Resources.LoadAsync<Sprite>("Textures/PlayerStatusFace/ic010100070" + string.Format("{0:D2}", shape));
                yield return cR;
                if (cR.isDone)
                {
                    fullFace = cR.asset as Sprite;
                }

                cR = Resources.LoadAsync<Sprite>("Textures/PlayerTurnFace/ic010200070" + string.Format("{0:D2}", shape));
                yield return cR;
                if (cR.isDone)
                {
                    turnFace = cR.asset as Sprite;
                }
            }
            else
            {
                cR = Resources.LoadAsync<Sprite>("Textures/EnemyTurnFace/face_n");
                yield return cR;
                if (cR.isDone)
                {
                    turnFace = cR.asset as Sprite;
                }
            }
            yield return null;
        }

        public bool isAlert
        {
            get
            {
                // Guards the division, so a unit with no maximum HP never shows the alert.
                if (hp_Max <= 0)
                {
                    return false;
                }
                float percent = ((float)hp / (float)hp_Max) * 100f;
                // True at or below 20 percent: 20 of 100 raises the alert, while 21 of 100 does
                // not.
                if (percent > 20f)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
