/*
 * Plays the opening for a normal enemy group as a coroutine while the battle is held in
 * State.Unknown. It waits for unit and message tweens to stop, shows the appearance text for one
 * second and runs Battle.PlayeEffectStart. It then fades the message window, waits for that fade
 * and sets State.Wave so the battle moves on.
 */
using UnityEngine;
using System.Collections;

namespace Battle
{
    public class Battle_Introduction
    {
        private Battle mBattle;

        public Battle_Introduction(Battle tBattle)
        {
            mBattle = tBattle;
        }

        public IEnumerator Run()
        {
            Battle b = mBattle;
            b.state = Battle.State.Unknown;

            {
                bool tBusy = true;
                // The loop yields before it tests, so at least one frame passes even when nothing
                // is animating.
                while (tBusy)
                {
                    yield return null;
                    tBusy = false;
                    if (b.uiWindowPlayer.isAnyTweenPlayingOfUnit)
                    {
                        tBusy = true;
                    }
                    if (b.uiWindowMessage.isAnyTweenPlaying)
                    {
                        tBusy = true;
                    }
                }
            }

            b.uiWindowMessage.Play("敵の一団が現れた！", 0, false);
            yield return new WaitForSeconds(1);

            yield return b.StartCoroutine(b.PlayeEffectStart());

            b.uiWindowMessage.FadeOut(0, 0.1f);
            yield return new WaitWhile(() => b.uiWindowMessage.isAnyTweenPlaying);

            b.state = Battle.State.Wave;  // スキル起動

            yield return null;
        }
    }
}
