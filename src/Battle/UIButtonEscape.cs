/*
 * Escape button that asks for confirmation before it reports a click. It plays a sound, builds a
 * prompt that names the unit whose turn it is, opens a dialog under the "Scene" object, and calls
 * onButtonClick only when the dialog returns button ID 0. It also offers an interactive setter and
 * a Move toggle.
 */
using UnityEngine;
using BattleUIBase;

namespace Battle
{
    public class UIButtonEscape : UIBase
    {
        public System.Action<string> onButtonClick;

        // Use this for initialization
        void Start()
        {

            (view as UIButton).SetOnClickDelegate(OnClicked);

        }

        void OnClicked(string tIdentity, UIView tBitton)
        {
            GameManager.playSe("se00", "1");

            // With no subscriber the dialog is skipped, but the sound has already played.
            if (onButtonClick != null)
            {
                Battle tBattle = GameObject.Find("Controller").GetComponent<Battle>();
                string message = tBattle.unitPlayer[tBattle.turn].name + "を離脱させますか？";
                // member_type 1 adds a second, coloured warning line to the prompt.
                if (tBattle.unitPlayer[tBattle.turn].member_type == 1){
                    message += "\n<color=#ff3355ff>※リーダーを離脱させた場合、バトル敗北となります</color>";
                }
                ErrorDialog2 dialog = GameManager.ErrorDialog(GameObject.Find("Scene").transform);
                StartCoroutine(dialog.Show(message, "離脱", "いいえ", null, tBtnID =>
                {
                    // Any button ID other than 0 closes the dialog without forwarding the click.
                    if (tBtnID == 0)
                    {
                        onButtonClick("Clicked");
                    }
                }));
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
        /// true stops and resets every tween on the button; false plays its "Move" tween, with -1
        /// as both delay and duration.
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
    }
}
