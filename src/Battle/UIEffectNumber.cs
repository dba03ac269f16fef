/*
 * Counts a UIImageNumber up from 0 to value, makes each digit hop in turn, then destroys its
 * GameObject. Start builds per-digit delay and offset arrays sized by the character count of
 * value's decimal string. Each Update advances a timer, sets the displayed count, recomputes every
 * digit's offset and passes them to the view through SetCodeOffset.
 */
using UnityEngine;
using BattleUIBase;

namespace Battle
{
    public class UIEffectNumber : MonoBehaviour
    {
        private BattleUIBase.UIImageNumber mView;
        public BattleUIBase.UIImageNumber view
        {
            get
            {
                if (mView != null)
                {
                    return mView;
                }
                mView = GetComponent<BattleUIBase.UIImageNumber>();
                return mView;
            }
        }

        /// <summary>
        /// Extra seconds added to every digit's start time and to the total lifetime.
        /// </summary>
        public float delay = 0;
        public int value = 9999;

        private float[]	mCodeDelay;
        private float mTime;

        // Use this for initialization
        void Start()
        {
            // A bottom-centre pivot and alignment keep the number anchored while its digits rise.
            view.SetPivot(0.5f, 0f);
            view.alignment = TextAnchor.LowerCenter;

            string tValue = value.ToString();
            int i;
            int tCount = tValue.Length;
            view.value = 0;

            view.codeOffset = new Vector3[tCount];
            mCodeDelay = new float[tCount];

            Vector3[] tOffset = new Vector3[tCount];
            for (i = 0; i < tCount; ++i)
            {
                tOffset[i] = new Vector3(0, 0, 0);
                // Digits start 0.1 s apart; for value 9999 and delay 0 the start times are 0, 0.1,
                // 0.2 and 0.3.
                mCodeDelay[i] = i * 0.1f + delay;
            }

            view.SetCodeOffset(tOffset);

            mTime = 0f;

        }

        // Update is called once per frame
        void Update()
        {

            mTime += Time.deltaTime;

            // Lifetime is 1 + delay seconds, and the count-up finishes 0.5 s before that.
            float tFade = 1f + delay;
            float tWait = 0.3f;

            if (mTime > tFade - 0.5f)
            {
                view.value = value;
            }
            else
            {
                // Linear count with rounding: for value 9999, delay 0 and mTime 0.25, (int)(9999 *
                // 0.25 / 0.5 + 0.5) = 5000.
                int tCode = (int)(value * mTime / (tFade - 0.5f) + 0.5f);
                view.value = tCode;
            }

            int i;
            int tCount = mCodeDelay.Length;
            Vector3[] tOffset = new Vector3[tCount];
            for (i = 0; i < tCount; ++i)
            {
                if (mTime >= mCodeDelay[i])
                {
                    float tTime = mTime - mCodeDelay[i];
                    if (tTime > tWait)
                    {
                        tTime = tWait;
                    }
                    float tProgress = tTime / tWait;

                    // Over 0.3 s each digit follows half a sine wave, peaking at 60 when progress
                    // is 0.5 and landing back at 0. The z component carries tAlpha, which ramps up
                    // to 1 by the peak and then stays at 1.
                    float tOffsetY = Mathf.Sin(Mathf.PI * tProgress) * 60;

                    float tAlpha;
                    if (tProgress >= 0.5f)
                    {
                        tAlpha = 1.0f;
                    }
                    else
                    {
                        tAlpha = tProgress / 0.5f;
                    }
                    tOffset[i] = new Vector3(0, tOffsetY, tAlpha);
                }
                else
                {
                    tOffset[i] = new Vector3(0, 0, 0);
                }
            }
            view.SetCodeOffset(tOffset);

            if (mTime > tFade)
            {
                Destroy(gameObject);
            }

        }

    }
}
