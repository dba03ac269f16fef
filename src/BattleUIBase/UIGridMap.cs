/*
 * Exposes the GridMap on the same object as view properties, so callers drive the wipe through
 * transitionFactor and the other settings without fetching the component.
 */
namespace BattleUIBase
{
    using UnityEngine;

    // A view with a GridMap: a full-screen grid wipe.
    [RequireComponent(typeof(GridMap))]
    public class UIGridMap : UIView
    {
        private GridMap mGridMap = null;

        private GridMap gridMap
        {
            get
            {
                // Fetched on first access and then kept; RequireComponent puts a GridMap on this
                // object.
                if (mGridMap == null)
                {
                    mGridMap = GetComponent<GridMap>();
                }
                return mGridMap;
            }
        }

        public GridMap.TransitionType transitionType
        {
            get
            {
                return gridMap.transitionType;
            }

            set
            {
                gridMap.transitionType = value;
            }
        }

        public float transitionFactor
        {
            get
            {
                return gridMap.transitionFactor;
            }

            // Passed through unclamped, so any value reaches the GridMap as it is.
            set
            {
                gridMap.transitionFactor = value;
            }
        }

        public float transitionIntensity
        {
            get
            {
                return gridMap.transitionIntensity;
            }

            set
            {
                gridMap.transitionIntensity = value;
            }
        }

        public bool transitionReverse
        {
            get
            {
                return gridMap.transitionReverse;
            }

            set
            {
                gridMap.transitionReverse = value;
            }
        }
    }
}
