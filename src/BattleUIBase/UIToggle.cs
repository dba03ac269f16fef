/*
 * Builds its own parts when it is made through AddView: a Background image, a Checkmark image
 * inside it, and a Label text.
 */
namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // A Toggle made of a background, a checkmark on it and a label.
    [RequireComponent(typeof(Toggle))]
    public class UIToggle : UIView
    {
        public UIImage background = null;
        public UIImage checkmark = null;
        public UIText label = null;

        public bool isOn
        {
            get
            {
                return GetComponent<Toggle>().isOn;
            }
        }

        protected override void OnBuild(string tOption = "")
        {
            background = AddView<UIImage>("Background");
            checkmark = background.AddView<UIImage>("Checkmark");
            label = AddView<UIText>("Label");

            // The background becomes the graphic that the Toggle tints as its state changes.
            GetComponent<Toggle>().targetGraphic = background._image;
        }
    }
}
