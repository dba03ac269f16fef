/*
 * Wraps the BattleUIBase.UIView on the same GameObject and forwards show, hide and tween calls to
 * it, so battle widgets can be faded and shaken through one base class. The view is looked up on
 * first use and cached. While the public use flag is false, SetActive, PlayTween, the fades and
 * the shake return early, but SetTweenTime and the read-only properties still reach the view.
 * isVisible records the direction of the last fade, and FadeIn does nothing while it is already
 * true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BattleUIBase;

namespace Battle
{
    public class UIBase : MonoBehaviour
    {
        private BattleUIBase.UIView mView;
        public bool isVisible;
        public bool use = true;



        /// <summary>
        /// Calls GetComponent until a view is found; if none is attached it returns null and looks
        /// again on the next access.
        /// </summary>
        public BattleUIBase.UIView view
        {
            get
            {
                if (mView != null)
                {
                    return mView;
                }
                mView = GetComponent<BattleUIBase.UIView>();
                return mView;
            }
        }
        public void SetActive(bool tState)
        {
            if (!use) return;

            view.SetActive(tState);
        }

        public bool isActive
        {
            get { return view.isActive; }
        }

        public void SetTweenTime(string tIdentity, float tDelay, float tDuration = 0.25f)
        {
            view.SetTweenTime(tIdentity, tDelay, tDuration); 
        }
        /// <summary>
        /// A delay or duration of -1 is handed unchanged to the view's PlayTween; returns false
        /// without playing when use is false.
        /// </summary>
        public bool PlayTween(string tIdentity, float tDelay = -1, float tDuration = -1)
        {
            if (!use) return false;

            return view.PlayTween(tIdentity, tDelay, tDuration);
        }

        public bool isAnyTweenPlaying
        {
            get { return view.isAnyTweenPlaying; }
        }

        public void Shake(float tDuration)
        {
            StartCoroutine(ShakeProcess(tDuration));
        }



        /// <summary>
        /// Each time more than 0.025 s have built up since the last jitter, each axis is set to the
        /// saved origin plus Battle.GetRandom(-10, 10), so offsets never pile up; once tDuration
        /// has passed, the origin is restored.
        /// </summary>
        public IEnumerator ShakeProcess(float tDuration)
        {
            if (!use) yield break;

            BattleUIBase.UIView tWindow = view;
            float x = tWindow._x;
            float y = tWindow._y;
            float tTimeNow = 0;
            float tTimeOld = 0;
            while (tTimeNow < tDuration)
            {
                tTimeNow = tTimeNow + Time.deltaTime;
                if (tTimeNow - tTimeOld > 0.025f)
                {
                    tWindow._x = x + Battle.GetRandom(-10, 10);
                    tWindow._y = y + Battle.GetRandom(-10, 10);
                    tTimeOld = tTimeNow;
                }
                yield return null;
            }
            tWindow._x = x;
            tWindow._y = y;
            yield return null;
        }


        /// <summary>
        /// StopTweenAll runs before the tween so that a FadeOut still running is cut off before
        /// FadeIn starts.
        /// </summary>
        public void FadeIn(float tDelay = 0,float tDuration = 0.1f)
        {
            if (!use) return;

            if (isVisible) return;

            view.SetActive(true);

            view.StopTweenAll();
            view.PlayTween("FadeIn", tDelay, tDuration);
            isVisible = true;
        }

        /// <summary>
        /// Unlike FadeIn, isVisible becomes true only after the tween coroutine has finished.
        /// </summary>
        public IEnumerator FadeIn_Coroutine(float tDelay = 0, float tDuration = 0.1f)
        {
            if (!use) yield break;

            if (isVisible) yield break;
            view.SetActive(true);
            view.StopTweenAll();
            yield return StartCoroutine(view.PlayTween_Coroutine("FadeIn", tDelay, tDuration));
            isVisible = true;

        }

        /// <summary>
        /// Has no isVisible check, so it replays the fade-out even when the widget is already
        /// hidden.
        /// </summary>
        public void FadeOut(float tDelay = 0, float tDuration = 0.1f)
        {
            if (!use) return;


            view.StopTweenAll();
            view.PlayTween("FadeOut", tDelay, tDuration);
            isVisible = false;
        }

        public IEnumerator FadeOut_Coroutine(float tDelay = 0, float tDuration = 0.1f)
        {
            if (!use) yield break;


            view.StopTweenAll();
            yield return StartCoroutine(view.PlayTween_Coroutine("FadeOut", tDelay, tDuration));
            isVisible = false;
        }


    }

}
