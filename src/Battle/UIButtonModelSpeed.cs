/*
 * Registers a click handler on this GameObject's UIButton in Start and forwards each click to
 * onButtonClick as the string "Clicked"; the click is ignored when nothing is subscribed.
 */
using UnityEngine;
using BattleUIBase;
namespace Battle
{
    public class UIButtonModelSpeed : UIBase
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


        // Update is called once per frame
        void Update()
        {



        }
    }
}
