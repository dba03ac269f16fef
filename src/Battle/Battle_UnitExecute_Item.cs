/*
 * Runs one unit's item use as a coroutine. It reads the item's row from item_mst and spends one
 * from the stock. It then turns the item's target and range codes into a side index and a target
 * number, and plays a voice, a message, a sound and a wait. Last, it hands each proc_data entry to
 * the shared recovery step. The owning Battle supplies the acting unit (turn), the chosen item
 * (itemId), the stock (itemNum) and the picked target (target), so all of these must be set before
 * Run starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Battle
{
    /// <summary>
    /// バトル時：道具使用処理スクリプト
    /// </summary>
    public class Battle_UnitExecute_Item
    {
        /// <summary>
        /// バトルスクリプト
        /// </summary>
        private Battle mBattle;

        /// <summary>
        /// Battle_UnitExecute
        /// </summary>
        private Battle_UnitExecute mUnitExecute;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Battle_UnitExecute_Item(Battle tBattle, Battle_UnitExecute tUnitExecute)
        {
            mBattle = tBattle;
            mUnitExecute = tUnitExecute;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public IEnumerator Run()
        {
            Battle b = mBattle;
            b.state = Battle.State.Unknown;

            int tSide = b.unit[b.turn].side;
            int tNumber = b.unit[b.turn].number;

            System.Collections.Hashtable tItemData = null;
            List<System.Collections.Hashtable> lh = GameManager.GetSql("item_mst", "item_id = " + b.itemId);
            // Stops with nothing spent when no item row is found; the stock is only decremented
            // after the row exists.
            if (lh == null || (lh != null && lh.Count == 0)) yield break;
            tItemData = lh[0];
            // Stock is keyed by the item id as a string, e.g. itemId 3 reads and writes
            // itemNum["3"]; one is taken before any effect plays.
            int tNum = (int)b.itemNum[b.itemId.ToString()];
            b.itemNum[b.itemId.ToString()] = tNum - 1;

            int tProcess = (int)tItemData["item_type"]; //アイテム種類
            int tTargetSide = (int)tItemData["effect_target"]; //作用対象 1：味方全体 2：敵全体 3：プレイヤー全体 4：どちらでも
            // Turns effect_target into the side index used below, where 0 selects unitPlayer and
            // anything else unitEnemy: for a player user 1 stays 1 and 2 or 3 become 0; for an
            // enemy user 1 becomes 0 and 2 or 3 become 1; 4 is kept and settled per proc_data
            // entry.
            if (tSide == 0) { //プレイヤー
                if (tTargetSide == 1) tTargetSide = 1;
                else if (tTargetSide == 2 || tTargetSide == 3) tTargetSide = 0;
            } else {                //敵
                if (tTargetSide == 1) tTargetSide = 0;
                else if (tTargetSide == 2 || tTargetSide == 3) tTargetSide = 1;
            }
            int tTargetType = (int)tItemData["effect_range"]; //効果範囲 1：単体 2：全体 3：ランダム 4：複数ターン効果（単体） 5：複数ターン効果（全体）
            int tTargetNumber = -1;
            // A random range picks one unit that exists and has hp above 0 on the target side,
            // then is handled as a single target from here on.
            if (tTargetType == 3) {
                b.uiWindowEnemy.HideTargetFrameAll();
                List<int> nums = new List<int>();
                if (tTargetSide == 0) { //プレイヤー　生存者
                    for (int i = 0, l = b.unitPlayer.Count; i < l; i++) {
                        if (!b.unitPlayer[i].exist) continue;
                        if (b.unitPlayer[i].hp <= 0) continue;
                        nums.Add(i);
                    }
                    tTargetNumber = b.unitPlayer[nums[Battle.GetRandom(0, nums.Count - 1)]].number;
                }
                else { //敵　生存者
                    for (int i = 0, l = b.unitEnemy.Count; i < l; i++) {
                        if (!b.unitEnemy[i].exist) continue;
                        if (b.unitEnemy[i].hp <= 0) continue;
                        nums.Add(i);
                    }
                    tTargetNumber = b.unitEnemy[nums[Battle.GetRandom(0, nums.Count - 1)]].number;
                }
                tTargetType = 1;
            }
            else if (tTargetType == 1) tTargetNumber = b.target;

            bool tZoom = false;
            // Only a player user plays a voice: from the targeted unit for a single target,
            // otherwise from the first unit with member_type 1, and the step waits until the voice
            // finishes.
            if (tSide == 0) { //プレイヤーのみ
                int tTarget = -1;
                if (tTargetType == 1) { //単体
                    tTarget = b.target;
                } else { //複数（主人公を取得）
                    for (int i = 0, l = b.unitPlayer.Count; i < l; i++) {
                        if (b.unit[i].member_type != 1) continue; //主人公か
                        tTarget = i;
                        break;
                    }
                }
                GameManager.playVoice(((UnitPlayer)b.unit[tTarget]).saviorId - 1, 18, Battle.GetRandom(0, 1));
                yield return new WaitWhile(() => !GameManager.mpVce.isDone());
            }

            //アイテム使用
            b.uiWindowMessage.Play(tItemData["item_name"] + "を使用！");
            
            //SE
            if (b.itemId == 11) b.PlaySe(Battle.Se.StatusDown); //サウンドリパルショット
            else if (b.itemId < 11) b.PlaySe(Battle.Se.Healing); //回復
            else b.PlaySe(Battle.Se.StatusUp); //能力変更

            // A player user gets a fixed one second pause; an enemy user's window flashes first
            // and the step waits for the flash to end.
            if (tSide == 0) yield return new WaitForSeconds(1f);
            else yield return b.StartCoroutine(b.uiWindowEnemy[tNumber].Blank(0xFFFF00FF, 0.5f, 10, 0.05f, 0.05f));

            List<object> list = (List<object>)tItemData["proc_data"];
            for (int j = 0; j < list.Count; j++) {
                Hashtable ht = list[j] as System.Collections.Hashtable;
                int tTargetSideRec = tTargetSide;
                if (tSide == 0) { //プレイヤー
                    // With effect_target 4 the first entry goes to one side and every later entry
                    // to the other, e.g. a player user sends entry 0 to side 1 and entry 1 to side
                    // 0.
                    if (tTargetSide == 4) tTargetSideRec = j == 0 ? 1 : 0;
                } else { //敵
                    if (tTargetSide == 4) tTargetSideRec = j == 0 ? 0 : 1;
                }
                // Only item types 1 and 2 run an effect; each entry is awaited before the next one
                // starts.
                if (tProcess == 1 || tProcess == 2) { //1:回復 2:蘇生
                    yield return b.StartCoroutine(mUnitExecute.playRecover.Run(tTargetSideRec, tTargetType, tTargetNumber, ht));
                }
            }
            if (tZoom) yield return b.StartCoroutine(b.space.ReturnCameraPosition());


        }     
    }
}
