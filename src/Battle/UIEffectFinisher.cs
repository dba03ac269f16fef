/*
 * Plays a one-shot transition: a fade image and a shape image tween in, hold, tween out, and then
 * the whole GameObject is destroyed. Play first aims the shape's FadeIn and FadeOut tweens along
 * the chosen direction, so the shape slides in from one edge and leaves through the opposite one.
 * The coroutine waits on both images' isAnyTweenPlaying flags rather than on the durations, so
 * each phase ends only when both tweens have stopped.
 */
using UnityEngine;
using System.Collections;
using BattleUIBase;

namespace Battle
{
    public class UIEffectFinisher : MonoBehaviour
    {
        /// <summary>
        /// Selects the side the shape enters from; the shape leaves through the opposite side.
        /// </summary>
        public enum Direction : int
        {
            LeftToRight = 0,
            RightToLeft,
            TopToBottom,
            BottomToTop
        }
        public BattleUIBase.UIImage fade;
        public BattleUIBase.UIImage shape;

        private BattleUIBase.UIView mView;
        public BattleUIBase.UIView view
        {
            get
            {
                if (mView == null)
                {
                    mView = GetComponent<BattleUIBase.UIView>();
                }
                return mView;
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Destroys its own GameObject at the end, so an instance plays once. tHoldTime is waited
        /// with WaitForSeconds, so the hold is scaled by Time.timeScale.
        /// </summary>
        public IEnumerator Play(Sprite tImage, Direction tDirection, float tInTime, float tHoldTime, float tOutTime)
        {
            gameObject.SetActive(true);

            shape.sprite = tImage;

            BattleUIBase.UITween tFadeIn = shape.GetTween("FadeIn");
            BattleUIBase.UITween tFadeOut = shape.GetTween("FadeOut");
            // If either tween is missing, the positions stay as configured and both tweens still
            // play.
            if (tFadeIn != null && tFadeOut != null)
            {
                // For example, LeftToRight starts the shape at x = -1080 and sends it out at x =
                // +1080; the vertical cases use ±1920 on y.
                if (tDirection == Direction.LeftToRight)
                {
                    tFadeIn.positionFrom = new Vector3(-1080f, 0, 0);
                    tFadeOut.positionTo = new Vector3(1080f, 0, 0);
                }
                else if (tDirection == Direction.RightToLeft)
                {
                    tFadeIn.positionFrom = new Vector3(1080f, 0, 0);
                    tFadeOut.positionTo = new Vector3(-1080f, 0, 0);
                }
                else if (tDirection == Direction.TopToBottom)
                {
                    tFadeIn.positionFrom = new Vector3(0, 1920f, 0);
                    tFadeOut.positionTo = new Vector3(0, -1920f, 0);
                }
                else if (tDirection == Direction.BottomToTop)
                {
                    tFadeIn.positionFrom = new Vector3(0, -1920f, 0);
                    tFadeOut.positionTo = new Vector3(0, 1920f, 0);
                }
            }
            fade.PlayTween("FadeIn", 0f, tInTime);
            shape.PlayTween("FadeIn", 0f, tInTime);
            while (fade.isAnyTweenPlaying || shape.isAnyTweenPlaying)
            {
                yield return null;
            }
            yield return new WaitForSeconds(tHoldTime);
            fade.PlayTween("FadeOut", 0f, tOutTime);
            shape.PlayTween("FadeOut", 0f, tOutTime);

            while (fade.isAnyTweenPlaying || shape.isAnyTweenPlaying)
            {
                yield return null;
            }
            Destroy(gameObject);
        }


    }
}
