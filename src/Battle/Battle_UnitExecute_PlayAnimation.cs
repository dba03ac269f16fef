/*
 * Plays a battle effect from MasterBattleEffectData, with its sound, on one unit or on every
 * living unit of a side, then waits 0.4 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Battle
{
    /// <summary>
    /// バトル時：アニメーション再生処理
    /// </summary>
    public class Battle_UnitExecute_PlayAnimation
    {
        /// <summary>
        /// バトルスクリプト
        /// </summary>
        private Battle mBattle;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Battle_UnitExecute_PlayAnimation(Battle tBattle, Battle_UnitExecute tUnitExecute)
        {
            mBattle = tBattle;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public IEnumerator Run(int tTargetSide, int tTargetType, int tTargetNumber, int tAnimeId, float tScale = 1f)
        {
            Battle b = mBattle;
            
            BattleUIBase.UIView tParent;
            Vector3 tPosition;

            // Only target types 1 and 3 play anything; any other type ends at once with no sound
            // and no wait.
            if (tTargetType == 1) { //対象が単体の場合「わぁ」
                //エフェクトデータを取得
                MasterBattleEffectData tAnimeData = MasterBattleEffectData.table[tAnimeId];
                //アニメーション再生
                b.PlaySe(tAnimeData.sound_number);
                // Side 0 attaches the effect to the player's UI view at a local offset 80 up;
                // other sides use no parent and the enemy window's screen position. tTargetNumber
                // indexes the window list directly.
                if (tTargetSide == 0) {
                    tParent = b.uiWindowPlayer[tTargetNumber].view;
                    tPosition = new Vector3(0f, 80f, 0f);
                } else {
                    tParent = null;
                    tPosition = b.uiWindowEnemy[tTargetNumber].GetScreenPosition();
                }
                // The effect size scales from 512, e.g. tScale 1.5 gives 768 by 768.
                b.PlayBattleEffect(tParent, tPosition, tAnimeData.anime_number, 2.5f, 512f * tScale, 512f * tScale);
                yield return new WaitForSeconds(0.4f);
            } else if (tTargetType == 3) { //生存者全員が対象の場合「わわぁ」

                //エフェクトデータを取得
                MasterBattleEffectData tAnimeData = MasterBattleEffectData.table[tAnimeId];
                //アニメーション再生
                b.PlaySe(tAnimeData.sound_number);

                // The sound plays once, while an effect starts on every unit that exists and has
                // hp above 0. Each unit's list index finds its window, and the single wait comes
                // after all effects have started.
                for (int i = 0, l = b.unitSide[tTargetSide].Count; i < l; i++) {
                    if (!b.unitSide[tTargetSide][i].exist) continue;
                    if (b.unitSide[tTargetSide][i].hp <= 0) continue;
                    if (tTargetSide == 0) {
                        tParent = b.uiWindowPlayer[i].view;
                        tPosition = new Vector3(0f, 80f, 0f);
                    } else {
                        tParent = null;
                        tPosition = b.uiWindowEnemy[i].GetScreenPosition();
                    }
                    b.PlayBattleEffect(tParent, tPosition, tAnimeData.anime_number, 2.5f, 512f * tScale, 512f * tScale);
                }
                yield return new WaitForSeconds(0.4f);
            }
        }
    }
}
