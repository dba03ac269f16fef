/*
 * Routes the Button's onClick to one replaceable delegate. The delegate receives the view's
 * identity, or the object name when identity is empty, together with the button itself.
 */
namespace BattleUIBase
{
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    // An image view with a Button: a click calls the delegate with the button's identity.
    [RequireComponent(typeof(Button))]
    public class UIButton : UIImage
    {
        private Action<string, UIButton> mOnClickDelegate = null;
        private bool mOnClickListening = false;

        public bool interactable
        {
            get
            {
                return _button.interactable;
            }

            set
            {
                _button.interactable = value;
            }
        }

        public void SetOnClickDelegate(Action<string, UIButton> tOnClickDelegate)
        {
            mOnClickDelegate = tOnClickDelegate;
            // The listener is added once. Later calls only swap the delegate, so a click never
            // runs OnClickInner twice.
            if (mOnClickListening == false)
            {
                _button.onClick.AddListener(OnClickInner);
                mOnClickListening = true;
            }
        }

        private void OnClickInner()
        {
            // With no delegate set, a click does nothing.
            if (mOnClickDelegate != null)
            {
                string tIdentity = identity;
                if (string.IsNullOrEmpty(tIdentity) == true)
                {
                    tIdentity = this.name;
                }

                mOnClickDelegate(tIdentity, this);
            }
        }
    }
}
