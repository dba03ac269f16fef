namespace BattleUIBase
{
    using System;

    using UnityEngine;

    // One named tween of a view (UIView.PlayTween calls it by its identity). It runs over game time:
    // after its delay it moves the view from positionFrom to positionTo in duration seconds.
    public class UITween : MonoBehaviour
    {
        public enum ProcessType
        {
            Ease
        }

        public enum EaseType
        {
            linear,
            easeOutQuad
        }

        public string identity = null;
        public float delay = 0;
        public float duration = 0.25f;
        public EaseType easeType = EaseType.linear;
        public Vector3 positionFrom = Vector3.zero;
        public Vector3 positionTo = Vector3.zero;

        private bool mPlaying = false;
        private float mTime = 0;    // seconds since the tween started, delay included

        public bool isPlaying
        {
            get
            {
                return mPlaying;
            }
        }

        public float processTime
        {
            get
            {
                return mTime;
            }

            set
            {
                mTime = value;
            }
        }

        // A negative delay or duration keeps the tween's own
        public void Play(float tDelay = -1, float tDuration = -1)
        {
            if (tDelay >= 0)
            {
                delay = tDelay;
            }
            if (tDuration >= 0)
            {
                duration = tDuration;
            }
            mTime = 0;
            mPlaying = true;
            Apply(0);
        }

        public void Stop()
        {
            mPlaying = false;
        }

        public void StopAndReset()
        {
            mPlaying = false;
            mTime = 0;
            Apply(0);
        }

        void Update()
        {
            if (mPlaying == false)
            {
                return;
            }

            mTime += Time.deltaTime;
            float tTime = mTime - delay;
            if (tTime < 0)
            {
                return;
            }

            // the small margin absorbs the rounding of the summed frame times
            if ((duration <= 0) || (tTime >= duration - 0.0001f))
            {
                Apply(1);
                mPlaying = false;
                return;
            }
            Apply(tTime / duration);
        }

        private void Apply(float tFactor)
        {
            if (positionFrom != positionTo)
            {
                transform.localPosition = GetValue(positionFrom, positionTo, tFactor, ProcessType.Ease, easeType);
            }
        }

        // tCurve, when given, is used in place of the ease
        public static float GetValue(float tFrom, float tTo, float tTime, ProcessType tProcessType, EaseType tEaseType, Func<float, float> tCurve = null)
        {
            return tFrom + (tTo - tFrom) * GetFactor(tTime, tEaseType, tCurve);
        }

        public static Vector3 GetValue(Vector3 tFrom, Vector3 tTo, float tTime, ProcessType tProcessType, EaseType tEaseType)
        {
            return tFrom + (tTo - tFrom) * GetFactor(tTime, tEaseType, null);
        }

        private static float GetFactor(float tTime, EaseType tEaseType, Func<float, float> tCurve)
        {
            float t = Mathf.Clamp01(tTime);
            if (tCurve != null)
            {
                return tCurve(t);
            }
            if (tEaseType == EaseType.easeOutQuad)
            {
                return -t * (t - 2);
            }
            return t;
        }
    }
}
