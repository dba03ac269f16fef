namespace BattleUIBase
{
    using UnityEngine;

    // The root view of a canvas: blocksRaycasts turns taps on the whole canvas on and off.
    [RequireComponent(typeof(CanvasGroup))]
    public class UICanvas : UIView
    {
        public bool blocksRaycasts
        {
            get
            {
                return _canvasGroup.blocksRaycasts;
            }

            set
            {
                _canvasGroup.blocksRaycasts = value;
            }
        }

        // Puts a copy of the prefab under tParent; its cameras draw tOrder places from the canvas's camera
        // (a negative order draws behind the canvas)
        public T AddPrefab<T>(GameObject tPrefab, Transform tParent, int tOrder) where T : Component
        {
            T tComponent = AddPrefab<T>(tPrefab, tParent);
            if (tComponent == null)
            {
                return null;
            }

            Camera tCanvasCamera = GetCanvasCamera();
            float tDepth = (tCanvasCamera != null) ? tCanvasCamera.depth : 0;
            foreach (Camera tCamera in tComponent.GetComponentsInChildren<Camera>(true))
            {
                tCamera.depth = tDepth + tOrder;
            }
            return tComponent;
        }
    }
}
