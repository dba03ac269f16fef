namespace BattleUIBase
{
    using UnityEngine;

    // A gauge: the bar view stretches from the left edge to value (0 to 1) of the width.
    public class UIProgressbar : UIView
    {
        public UIView bar = null;

        private float mValue = 0;

        public float value
        {
            get
            {
                return mValue;
            }

            set
            {
                mValue = Mathf.Clamp01(value);
                if (bar != null)
                {
                    bar.SetAnchorX(0, mValue);
                }
            }
        }
    }
}
