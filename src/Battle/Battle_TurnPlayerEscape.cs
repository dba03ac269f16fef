/*
 * Resolves a player unit's escape. It plays the escape voice and hides the escape button and
 * extended player window. Then it shows a "left the battle" message for a second while the unit's
 * window fades out, and finally removes the unit and records that it escaped in the current wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class Battle_TurnPlayerEscape
    {
        private Battle mBattle;

        //--------
        public Battle_TurnPlayerEscape(Battle tBattle)
        {
            mBattle = tBattle;
        }

        //--------
        public IEnumerator Run()
        {
            Battle battle = mBattle;

            battle.state = Battle.State.Unknown;
     
                GameManager.playVoice(((UnitPlayer)battle.unit[battle.turn]).saviorId - 1, 4, 0);
           

            int tNumber = battle.unit[battle.turn].number;
            battle.uiButtonEscape.SetActive(false);
            battle.uiWindowPlayerExt.SetActive(false);
            battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
            yield return new WaitForSeconds(0.1f);
            battle.uiWindowPlayer[tNumber].FadeOut(0.25f, 0.75f);
            battle.uiWindowMessage.Play(battle.unit[battle.turn].name + "は離脱した", 0.0f);
            yield return new WaitForSeconds(1.0f);

            battle.unit[battle.turn].exist = false;
            ((UnitPlayer)battle.unit[battle.turn]).getaway = true;
            ((UnitPlayer)battle.unit[battle.turn]).dropout_wave = (int)battle.waveData["wave"];

            // Escape by a member_type 1 unit loses the battle; any other unit hands control back
            // with UnitExecute.
            if (battle.unit[battle.turn].member_type == 1)
            {
                battle.state = Battle.State.Lose;
            }
            else
            {
                battle.state = Battle.State.UnitExecute;
            }
        }
    }
}
