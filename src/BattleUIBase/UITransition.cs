namespace BattleUIBase
{
    using UnityEngine;

    // The look of a view that changes with its state (UIView._transition): ReplaceImage shows another sprite of the view's atlas.
    public class UITransition : MonoBehaviour
    {
        public void ReplaceImage(string tSpriteName)
        {
            UIImage tImage = GetComponent<UIImage>();
            if (tImage != null)
            {
                tImage.SetAtlasSprite(tSpriteName);
            }
        }
    }
}
