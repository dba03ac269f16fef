/*
 * Forwards clicks on this GameObject's UIButton to the onClick action once Start has registered
 * the delegate; the interactive setter switches the button's interactable flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BattleUIBase;
namespace Battle
{
    public class UIButtonActionOK : UIBase
    {
        /// <summary>
        /// Called with no arguments; while null, clicks are ignored.
        /// </summary>
        public Action onClick;      

        IEnumerator Start()
        {
            UIButton tButton = view as UIButton;
            tButton.SetOnClickDelegate(OnClick);      
   

            yield return null;
        }

        public bool interactive
        {
            set
            {
                UIButton tButton = view as UIButton;
                tButton.interactable = value;
            }
        }

        void OnClick(string tIdentity, BattleUIBase.UIButton tButton)
        {
            if (onClick != null) onClick();
        }

        void Update()
        {



        }
    }
}
