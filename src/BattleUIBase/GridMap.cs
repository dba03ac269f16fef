namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // The graphic of a grid wipe: cells cover the view in the order of transitionType as transitionFactor runs from 0 to 1.5.
    public class GridMap : MaskableGraphic
    {
        public enum TransitionType
        {
            LeftToRight,
            RightToLeft
        }

        public TransitionType transitionType = TransitionType.LeftToRight;
        public float transitionFactor = 0;
        public float transitionIntensity = 0;
        public bool transitionReverse = false;
    }
}
