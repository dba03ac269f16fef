/*
 * Forwards clicks to onButtonClick as "Clicked" like the other battle buttons, and also holds a
 * UIImageNumber that Start resets to 0.
 */
using UnityEngine;
using BattleUIBase;
namespace Battle
{
    public class UIButtonDrop : UIBase
    {
        public System.Action<string> onButtonClick;

        // Use this for initialization
        void Start()
        {

            (view as UIButton).SetOnClickDelegate(OnClicked);
            dropCount.value = 0;
        }

        void OnClicked(string tIdentity, UIView tBitton)
        {
            if (onButtonClick != null)
            {
                onButtonClick("Clicked");
            }
        }

        /// <summary>
        /// Start writes to this, so it must be assigned before the object starts.
        /// </summary>
        public BattleUIBase.UIImageNumber dropCount;

        // Update is called once per frame
        void Update()
        {



        }
    }
}
