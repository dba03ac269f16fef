/*
 * Item button that forwards clicks to onButtonClick as "Clicked" and lets callers switch
 * interactability, start or reset its "Move" tween, and tint it grey.
 */
using UnityEngine;
using BattleUIBase;
namespace Battle
{
    public class UIButtonItem : UIBase
    {
        public System.Action<string> onButtonClick;


        // Use this for initialization
        void Start()
        {

            (view as UIButton).SetOnClickDelegate(OnClicked);
        }

        void OnClicked(string tIdentity, UIView tBitton)
        {
            if (onButtonClick != null)
            {
                onButtonClick("Clicked");
            }
        }

        public bool interactive
        {
            set
            {
                UIButton tButton = view as UIButton;
                tButton.interactable = value;
            }
        }

        /// <summary>
        /// true returns the button to rest by stopping and resetting all tweens; false starts the
        /// "Move" tween, with -1 as delay and duration.
        /// </summary>
        public void Move(bool tState)
        {
            UIButton tButton = view as UIButton;
            if (tState)
            {
                tButton.StopAndResetTweenAll();
            }
            else
            {
                tButton.PlayTween("Move", -1f, -1f);
            }
        }

        // Update is called once per frame
        void Update()
        {



        }
        /// <summary>
        /// Only tints the button to 60% grey at full alpha; interactable and the click handler are
        /// unchanged, so clicks still reach onButtonClick.
        /// </summary>
        public void Disable()
        {
            UIButton tButton = view as UIButton;
            tButton.color = new Color(0.6f,0.6f,0.6f,1.0f);
        }
    }
}
