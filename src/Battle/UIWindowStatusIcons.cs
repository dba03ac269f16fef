/*
 * Cycles status icons for one unit, showing each active effect's sprite for one second in turn and
 * repeating while any remain. Load must run first to fill the static sprite table shared by every
 * instance, because until then ShowStateIcon returns at once. ShowStatusIcons walks abnormal
 * statuses, stat buffs, dexterity change, skill power change, status immunity and regeneration. It
 * counts each one present in showIconCount and shows its icon only while the icon object is
 * active. Update restarts the pass when the previous one found at least one icon, and icons under
 * an enemy window appear only while that window's isShowStatus is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ProcType = Battle.Battle.ProcType;

namespace Battle
{
    public class UIWindowStatusIcons : UIBase
    {
        /// <summary>
        /// How long each icon stays on screen before the next one is shown.
        /// </summary>
        private const float seconds = 1f;
        /// <summary>
        /// Keyed by texture name, shared by all instances and filled by Load.
        /// </summary>
        static Hashtable statusIcons;


        public GameObject _Icon_Status;

        public UnitBase mUnit;
        public UnitBase unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }

        /// <summary>
        /// Number of icons the last pass found, which Update uses to decide whether to start
        /// another pass.
        /// </summary>
        private int showIconCount = 0;


        public static void Load()
        {
            statusIcons = new Hashtable();
            string[] names = {
                "icon_buff_poison",
                "icon_buff_palsy",
                "icon_buff_confusion",//混乱
                "bi000101",
                "bi000100",
                "bi000000",
                "bi000001",
                "bi010101",
                "bi010100",
                "bi010000",
                "bi010001",
                "bi020101",
                "bi020100",
                "bi020000",
                "bi020001",
                "bi030000",//curse
                "bi040000",//potion
                "bi060000",//charm
                "bi050000",//regeneration
            };
            // Textures that fail to load are left out of the table, so a later lookup for that
            // name gives a null sprite.
            for (int i = 0; i < names.Length; i++)
            {
                Texture2D tex = Resources.Load("image/" + names[i]) as Texture2D;
                if(tex != null){
                    Sprite cS = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                    statusIcons[names[i]] = cS;
                }
            }

        }

        void Update()
        {
            // Starts a new pass only when the previous one has finished and found at least one
            // icon, the icon object is active, and the unit is still present with HP above zero.
            if (!busy && showIconCount >= 1 && _Icon_Status.activeSelf && mUnit != null && mUnit.exist && mUnit.hp > 0)
            {
                StartCoroutine(ShowStatusIcons(mUnit));
            }
        }

        /// <summary>
        /// Set for the whole of ShowStatusIcons so that Update never starts a second, overlapping
        /// pass.
        /// </summary>
        private bool busy = false;
        public IEnumerator ShowStatusIcons(UnitBase tUnit)
        {
            busy = true;
            mUnit = tUnit;

            // The count is rebuilt on every pass, so effects that have worn off since the last
            // pass stop being counted.
            showIconCount = 0;
            string name = string.Empty;

            //状態異常（毒・麻痺・混乱）
            {
                // Each present effect is counted even while the icon object is inactive, so the
                // final count can still switch the object on at the end of the pass.
                if (tUnit.abnormalStatus[(int)StatusAbnormal.Poison] > 0)
                {
                    if (_Icon_Status.activeSelf)
                    {
                        yield return StartCoroutine(ShowStateIcon("icon_buff_poison"));
                    }
                    showIconCount++;
                }
                if (tUnit.abnormalStatus[(int)StatusAbnormal.Numbness] > 0)
                {
                    showIconCount ++;
                    if (_Icon_Status.activeSelf)
                    {
                        yield return StartCoroutine(ShowStateIcon("icon_buff_palsy"));
                    }
                }
                // A non-zero value in either confusion slot shows the same single icon.
                if (tUnit.abnormalStatus[(int)StatusAbnormal.Confusion1] > 0 || tUnit.abnormalStatus[(int)StatusAbnormal.Confusion2] > 0)
                {
                    showIconCount++;
                    if (_Icon_Status.activeSelf)
                    {
                        yield return StartCoroutine(ShowStateIcon("icon_buff_confusion"));
                    }
                }
            }

            // バフアイコン
            {
                name = string.Empty;
                // Only these four buff values per stat have icons. Any other value leaves name
                // empty, so that stat is neither counted nor shown.
                switch( tUnit.buff[(int)BuffType.Atk] )
                {       
                    case ProcType.BuffAtk2down30: name = "bi000101"; break;
                    case ProcType.BuffAtk1down30: name = "bi000100"; break;
                    case ProcType.BuffAtk1up30: name = "bi000000"; break;
                    case ProcType.BuffAtk2up30: name = "bi000001"; break;
                }
                if (!string.IsNullOrEmpty(name))
                {
                    showIconCount += 1;
                    if (_Icon_Status.activeSelf)
                    {
                        yield return StartCoroutine(ShowStateIcon(name));
                    }
                }
                name = string.Empty;
                switch (tUnit.buff[(int)BuffType.Def])
                {
                    case ProcType.BuffDef2down30: name = "bi010101"; break;
                    case ProcType.BuffDef1down30: name = "bi010100"; break;
                    case ProcType.BuffDef1up30: name = "bi010000"; break;
                    case ProcType.BuffDef2up30: name = "bi010001"; break;
                }
                if (!string.IsNullOrEmpty(name))
                {
                    showIconCount += 1;
                    if (_Icon_Status.activeSelf)
                    {
                        yield return StartCoroutine(ShowStateIcon(name));
                    }
                }
                name = string.Empty;
                switch (tUnit.buff[(int)BuffType.Spd])
                {
                   case ProcType.BuffSpd2down30: name = "bi020101"; break;
                   case ProcType.BuffSpd1down30: name = "bi020100"; break;
                   case ProcType.BuffSpd1up30: name = "bi020000"; break;
                   case ProcType.BuffSpd2up30: name = "bi020001"; break;
                }
                if (!string.IsNullOrEmpty(name))
                {
                    showIconCount += 1;
                    if (_Icon_Status.activeSelf)
                    {
                        yield return StartCoroutine(ShowStateIcon(name));
                    }
                }
            }
 
            // 器用さダウン
            if (tUnit.dex != tUnit.dex_Ini)
            {
                // Any difference from the starting dexterity, up or down, counts as one icon.
                showIconCount++;
                if( _Icon_Status.activeSelf)
                {
                    yield return StartCoroutine(ShowStateIcon("bi030000"));
                }
            }

            // 威力ダウン
            if( tUnit.skillPowerUp != 1.0f )
            {
                // Any skill power multiplier other than exactly 1.0 counts as one icon.
                showIconCount++;
                if (_Icon_Status.activeSelf)
                {
                    yield return StartCoroutine(ShowStateIcon("bi040000"));
                }
                
            }

            // 状態異常か
            if (tUnit.statusAbnormalInvalid)
            {
                showIconCount++;
                if (_Icon_Status.activeSelf)
                {
                    yield return StartCoroutine(ShowStateIcon("bi060000"));
                }
            }

            // ライフか
            if( tUnit.regeneration )
            {
                showIconCount++;
                if (_Icon_Status.activeSelf)
                {
                    yield return StartCoroutine(ShowStateIcon("bi050000"));
                }
            }

            // With nothing found, the icon object is hidden, which also keeps Update from starting
            // another pass.
            if (showIconCount == 0)
            {
                _Icon_Status.SetActive(false);
            }
            else
            {
                // Otherwise the object is shown, unless it sits under an enemy window whose status
                // display is off.
                GameObject parent = _Icon_Status.transform.parent.gameObject;
                UIWindowEnemy parentEnemy = (UIWindowEnemy)parent.GetComponentInParent(typeof(UIWindowEnemy));
                _Icon_Status.SetActive(parentEnemy == null || parentEnemy.isShowStatus);
            }
            busy = false;
        }

        /// <summary>
        /// Shows one icon and then waits for the configured number of seconds. It returns
        /// immediately if Load has not run, and hides the whole icon object when it belongs to an
        /// enemy window with status display off.
        /// </summary>
        IEnumerator ShowStateIcon( string name )
        {
            
            if( statusIcons == null )
            {
                yield break;
            }

            if( !string.IsNullOrEmpty( name ) )
            {
                
                GameObject parent = _Icon_Status.transform.parent.gameObject;
                UIWindowEnemy parentEnemy = (UIWindowEnemy)parent.GetComponentInParent(typeof(UIWindowEnemy));
                if (parentEnemy != null)
                {
                    //UIWindowEnemyだった場合はステータス確認ボタンおしてたらしか表示しない
                    if (!parentEnemy.isShowStatus)
                    {
                        _Icon_Status.SetActive(false);
                        yield break;
                    }
                }
                

                // Writes into the deep child named Icon, and if that child has no Image component
                // the icon is skipped without waiting.
                UnityEngine.UI.Image img = _Icon_Status.FindDeep("Icon").GetComponent<UnityEngine.UI.Image>();
                if (img == null)
                {
                    yield break;
                }
                img.sprite = ( Sprite ) statusIcons[name];
                yield return new WaitForSeconds(seconds);
            }
            else
            {
                // アイコンが無い時は非表示に
                _Icon_Status.SetActive(false);
                yield return null;
            }
        }
    } // class
}
