namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // A view with a Scrollbar, for UIScrollView.
    [RequireComponent(typeof(Scrollbar))]
    public class UIScrollbar : UIView
    {
    }
}
