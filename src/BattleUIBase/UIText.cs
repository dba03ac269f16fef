/*
 * Forwards text, alignment, color and font size to the Text component on this object, which it
 * fetches through UIView's cache.
 */
namespace BattleUIBase
{
    using UnityEngine;
    using UnityEngine.UI;

    // A view that shows a Text.
    [RequireComponent(typeof(Text))]
    public class UIText : UIView
    {
        public string text
        {
            get
            {
                return _text.text;
            }

            set
            {
                // Changing the string does not resize the view; callers that need it to fit read
                // textSize afterwards.
                _text.text = value;
            }
        }

        // The size that the text needs
        public Vector2 textSize
        {
            get
            {
                // The preferred sizes measure the current string at the current font settings, so
                // set text and fontSize before reading this.
                return new Vector2(_text.preferredWidth, _text.preferredHeight);
            }
        }

        public TextAnchor alignment
        {
            get
            {
                return _text.alignment;
            }

            set
            {
                _text.alignment = value;
            }
        }

        public Color color
        {
            get
            {
                return _text.color;
            }

            set
            {
                _text.color = value;
            }
        }

        public int fontSize
        {
            get
            {
                return _text.fontSize;
            }

            set
            {
                _text.fontSize = value;
            }
        }
    }
}
