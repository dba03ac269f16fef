namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // A view with a Dropdown; its list is a UIScrollView built with the "dropdown" option.
    [RequireComponent(typeof(Dropdown))]
    public class UIDropdown : UIView
    {
    }
}
