/*
 * Keeps the int and rewrites the text with its ToString on every set, so -42 shows as "-42".
 */
namespace BattleUIBase
{
    // An int shown as text.
    public class UINumber : UIText
    {
        private int mValue = 0;

        public int value
        {
            get
            {
                return mValue;
            }

            set
            {
                mValue = value;
                text = value.ToString();
            }
        }
    }
}
