/*
 * Drives the battle command window. It holds command panels filled from PanelData, an information
 * area that shows either a character view or a description, and a player model drawn by a separate
 * camera into the character area. Set fills the panels and records whether a choice fires on press
 * or on click, and Select marks one panel. SetCharacterCamera must run before ShowModel; after
 * that, drag, flick, tap and keyboard input rotate, scale or animate the shown model until
 * HideModel. Chosen commands reach onSelected as lower-case identities.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BattleUIBase;
using Battle;
namespace Battle
{
    public class UIWindowCommand : UIBase
    {
        /// <summary>
        /// Chooses which part of the information area SetInformationType shows.
        /// </summary>
        public enum InformationType
        {
            Character,
            Description
        }
        [Serializable]
        public class CommandPanel
        {
            public BattleUIBase.UIButton _Button;
            public BattleUIBase.UIText _CommandName_J;
            public BattleUIBase.UIText _CommandName_E;
            public BattleUIBase.UIText _SkillName;
            public BattleUIBase.UIText _ItemNum;
            public BattleUIBase.UIView _SkillCostBase;
            public BattleUIBase.UINumber _SkillCost;
            public BattleUIBase.UIImage _Icon;
            public BattleUIBase.UIImage _Cover;
            public bool disable;
        }

        /// <summary>
        /// Input for one panel in Set: a null or empty string hides its text, a negative skillCost
        /// hides the cost, and an area with no width or height makes the icon fill the button.
        /// </summary>
        public class PanelData
        {
            public string identity;
            public bool disable;
            public string commandName_J;
            public string commandName_E;
            public string skillName;
            public int skillCost;
            public Sprite icon;
            public Rect area;
            public string itemNum;

            public PanelData(string tIdentity, bool tDisable, string tCommandName_J, string tCommandName_E, string tSkillName = null, int tSkillCost = 0, 
                             Sprite tIcon = null, Rect tArea = default(Rect), string tItemNum = null)
            {
                identity        = tIdentity;
                disable         = tDisable;
                commandName_J   = tCommandName_J;
                commandName_E   = tCommandName_E;
                skillName       = tSkillName;
                skillCost       = tSkillCost;
                icon            = tIcon;
                area            = tArea;
                itemNum         = tItemNum;
            }
        }
        /// <summary>
        /// Set fills only the first min(data length, panel count) entries; the remaining panels
        /// keep their earlier contents.
        /// </summary>
        public CommandPanel[] _Panel = new CommandPanel[4];

        public BattleUIBase.UIImage _Character;
        public BattleUIBase.UIImage _CharacterAlert;

        public BattleUIBase.UIImage _Description;
        public BattleUIBase.UIText _DescriptionName;
        public BattleUIBase.UIText _DescriptionText;

        /// <summary>
        /// Receives the button identity in lower case.
        /// </summary>
        public System.Action<string> onSelected;
        /// <summary>
        /// true makes choices fire from OnPress on press-down; false makes them fire from the panel
        /// OnClick.
        /// </summary>
        private bool                 mActionButtonEnabled;

        private Battle              mBattle;

        private Space               mSpace;
        private Camera              characterCamera;
        /// <summary>
        /// -1 means no model is shown; drag, flick, tap and keyboard handling all check for this
        /// first.
        /// </summary>
        private int                 mIndex = -1;
        /// <summary>
        /// Kept between 0.5 and 2.0 by the arrow keys and reset to 1.0 by a double tap.
        /// </summary>
        private float               mScale = 1.0f;

        private AudioChannel        mVoice;

        // Use this for initialization
        IEnumerator Start()
        {
            // SetCharacterCameraState does nothing here unless SetCharacterCamera has already
            // supplied a camera.
            SetDelegate();
            SetCharacterCameraState();

            _Character.SetOnSmartClickDelegate(OnClick, 0.5f, 0.25f, 100);

            yield return null;
        }

        /// <summary>
        /// Every panel button gets both the click and the press handler; mActionButtonEnabled
        /// decides which of them acts.
        /// </summary>
        public void SetDelegate()
        {
            int i;
            int tCount = _Panel.Length;
            for (i = 0; i < tCount; ++i)
            {
                _Panel[i]._Button.SetOnClickDelegate(OnClick);
                _Panel[i]._Button.SetOnPressDelegate(OnPress);
            }
        }

        public void Set(bool tActionButtonEnabled, PanelData[] tPanelData)
        {
            mActionButtonEnabled = tActionButtonEnabled;

            int i;
            int tCount = tPanelData.Length;
            // Extra PanelData entries beyond the panel count are ignored.
            if (tCount > _Panel.Length)
            {
                tCount = _Panel.Length;
            }
            for (i = 0; i < tCount; ++i)
            {
                // A null entry marks the slot disabled so that Select will not re-enable it.
                if (tPanelData[i] == null)
                {
                    _Panel[i].disable = true;
                    _Panel[i]._CommandName_J.SetActive(false);
                    _Panel[i]._SkillName.SetActive(false);
                    _Panel[i]._Icon.SetActive(false);
                    _Panel[i]._ItemNum.SetActive(false);
                }
                else
                {
                    // The English name is written only when a Japanese name is present; the
                    // English text is never hidden here.
                    if (!string.IsNullOrEmpty(tPanelData[i].commandName_J))
                    {
                        _Panel[i]._CommandName_J.SetActive(true);
                        _Panel[i]._CommandName_J.text = tPanelData[i].commandName_J;
                        _Panel[i]._CommandName_E.text = tPanelData[i].commandName_E;
                    }
                    else
                    {
                        _Panel[i]._CommandName_J.SetActive(false);
                    }
                    if (!string.IsNullOrEmpty(tPanelData[i].skillName))
                    {
                        _Panel[i]._SkillName.SetActive(true);
                        _Panel[i]._SkillName.text = tPanelData[i].skillName;
                        // A cost of 0 still shows the cost; only a negative value such as -1 hides
                        // it.
                        if (tPanelData[i].skillCost >= 0)
                        {
                            _Panel[i]._SkillCostBase.SetActive(true);
                            _Panel[i]._SkillCost.value = tPanelData[i].skillCost;
                        }
                        else
                        {
                            _Panel[i]._SkillCostBase.SetActive(false);
                        }
                    }
                    else
                    {
                        _Panel[i]._SkillName.SetActive(false);
                    }

                    if (tPanelData[i].icon != null)
                    {
                        _Panel[i]._Icon.SetActive(true);
                        _Panel[i]._Icon.sprite = tPanelData[i].icon;
                        if (tPanelData[i].area.width > 0 && tPanelData[i].area.height > 0)
                        {
                            _Panel[i]._Icon._x = tPanelData[i].area.x;
                            _Panel[i]._Icon._y = tPanelData[i].area.y;
                            _Panel[i]._Icon._w = tPanelData[i].area.width;
                            _Panel[i]._Icon._h = tPanelData[i].area.height;
                        }
                        else
                        {
                            _Panel[i]._Icon._x = 0;
                            _Panel[i]._Icon._y = 0;
                            _Panel[i]._Icon._w = _Panel[i]._Button._w;
                            _Panel[i]._Icon._h = _Panel[i]._Button._h;
                        }

                    }
                    else
                    {
                        _Panel[i]._Icon.SetActive(false);
                    }

                    if (!string.IsNullOrEmpty(tPanelData[i].itemNum))
                    {
                        _Panel[i]._ItemNum.SetActive(true);
                        _Panel[i]._ItemNum.text = tPanelData[i].itemNum;
                        // Places the item count left of its anchor by half its text width plus 4;
                        // a text 30 wide gives x = -19.
                        _Panel[i]._ItemNum._x = -(_Panel[i]._ItemNum.textSize.x / 2 + 4);
                    }
                    else
                    {
                        _Panel[i]._ItemNum.SetActive(false);
                    }

                    // This identity is what OnClick, OnPress and Select compare and report.
                    _Panel[i]._Button.identity = tPanelData[i].identity;

                    // A disabled panel blocks input on both the button and its event trigger, and
                    // shows the "Disable" cover.
                    if (!tPanelData[i].disable)
                    {
                        _Panel[i]._Button.interactable = true;
                        if (_Panel[i]._Button._eventTrigger != null)
                        {
                            _Panel[i]._Button._eventTrigger.enabled = true;
                        }
                        _Panel[i]._Cover.SetActive(false);
                        _Panel[i].disable = false;
                    }
                    else
                    {
                        _Panel[i]._Button.interactable = false;
                        if (_Panel[i]._Button._eventTrigger != null)
                        {
                            _Panel[i]._Button._eventTrigger.enabled = false;
                        }
                        _Panel[i]._Cover.SetActive(true);
                        _Panel[i]._Cover.SetAtlasSprite("UIWindowCommand_Panel_Disable");
                        _Panel[i].disable = true;
                    }
                }
            }
        }

        /// <summary>
        /// First restores every panel that isn't disabled, then gives each panel whose identity
        /// matches tSelected the "Selected" cover and makes it non-interactable. With a null or
        /// empty tSelected, panels are only restored.
        /// </summary>
        public void Select(string tSelected = null)
        {
            int i;
            int tCount = _Panel.Length;
            for (i = 0; i < tCount; ++i)
            {
                if (!_Panel[i].disable)
                {
                    _Panel[i]._Button.interactable = true;
                    if (_Panel[i]._Button._eventTrigger != null)
                    {
                        _Panel[i]._Button._eventTrigger.enabled = true;
                    }
                    _Panel[i]._Cover.SetActive(false);
                }
            }
            if (string.IsNullOrEmpty(tSelected))
            {
                return;
            }

            for (i = 0; i < tCount; ++i)
            {
                // The event trigger is left enabled here, and every panel sharing the identity is
                // marked.
                if (_Panel[i]._Button.identity == tSelected)
                {
                    _Panel[i]._Button.interactable = false;
                    _Panel[i]._Cover.SetActive(true);
                    _Panel[i]._Cover.SetAtlasSprite("UIWindowCommand_Panel_Selected");
                }
            }
        }

        /// <summary>
        /// Click path, used only when action buttons are off; for example, an identity of "Attack"
        /// reaches onSelected as "attack".
        /// </summary>
        void OnClick(string tIdendity, UIButton tButton)
        {
            if (!mActionButtonEnabled)
            {
                if (onSelected != null) onSelected(tIdendity.ToLower());
            }
        }

        /// <summary>
        /// Press path, used only when action buttons are on; it fires on press-down only (tState
        /// true), and a release is ignored.
        /// </summary>
        void OnPress(string tIdentity, UIView tButton, bool tState)
        {
            if (mActionButtonEnabled)
            {
                if (onSelected != null)
                {
                    if (tState)
                    {
                        onSelected(tIdentity.ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// Both modes hide the alert and clear the description texts.
        /// </summary>
        public void SetInformationType(InformationType tType)
        {
            if (tType == InformationType.Character)
            {
                _Character.SetActive(true);
                _CharacterAlert.SetActive(false);
                _Description.SetActive(false);

                _DescriptionName.text = string.Empty;
                _DescriptionText.text = string.Empty;
            }
            else if (tType == InformationType.Description)
            {
                _Character.SetActive(false);
                _CharacterAlert.SetActive(false);
                _Description.SetActive(true);

                _DescriptionName.text = string.Empty;
                _DescriptionText.text = string.Empty;
            }
        }
        /// <summary>
        /// Turning the alert on also starts its "Alert" tween with no delay and a duration of -1.
        /// </summary>
        public void SetCharacterAlert(bool tState)
        {
            if (!tState)
            {
                _CharacterAlert.SetActive(false);
            }
            else
            {
                _CharacterAlert.SetActive(true);
                _CharacterAlert.PlayTween("Alert", 0f, -1f);
            }
        }
        public void SetDescriptionData(string tName, string tText)
        {
            _DescriptionName.text = tName;
            _DescriptionText.text = tText;
        }

        /// <summary>
        /// Stores the battle and space objects and hides the character camera until ShowModel turns
        /// it on.
        /// </summary>
        public void SetCharacterCamera(Battle tBattle, Space tSpace)
        {
            mBattle = tBattle;
            mSpace = tSpace;

            characterCamera = tSpace.characterCamera;
            if (characterCamera != null)
            {
                characterCamera.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Model yaw captured when a drag or flick begins; later yaw values are computed from it.
        /// </summary>
        private float mBaseYaw = 0;

        /// <summary>
        /// Initial flick speed, always stored as non-negative; 0 means no glide is running.
        /// </summary>
        private float mFlickMove = 0;
        /// <summary>
        /// Direction of the flick glide, either +1 or -1.
        /// </summary>
        private float mFlickSign = 0;
        /// <summary>
        /// Real time at which the flick began; Update measures the glide from here.
        /// </summary>
        private float mFlickTime = 0;

        /// <summary>
        /// Start captures the yaw and stops any running flick glide. Moving sets yaw = base - dx *
        /// 0.2, so a 100-pixel drag to the right lowers the yaw by 20.
        /// </summary>
        void OnDrag(string tIdentity, UIView tView, UIView.PointerState tState, Vector2 tBasePosition, Vector2 tMovePosition)
        {
            if (mSpace != null && mIndex >= 0)
            {
                if (tState == UIView.PointerState.Start)
                {
                    mFlickMove = 0;
                    mBaseYaw = mSpace.player[mIndex]._yaw;
                }
                else if (tState == UIView.PointerState.Moving)
                {
                    Vector2 tDist = tMovePosition - tBasePosition;

                    mSpace.player[mIndex]._yaw = mBaseYaw - tDist.x * 0.2f;
                }
            }
        }

        /// <summary>
        /// Splits the horizontal flick into a speed and a sign: tValue.x = -300 gives mFlickMove
        /// 150 and mFlickSign -1.
        /// </summary>
        void OnFlick(string tIdentity, UIView tView, Vector2 tValue, Vector2 tBasePosition)
        {
            if (mSpace != null && mIndex >= 0)
            {
                mBaseYaw = mSpace.player[mIndex]._yaw;
                mFlickMove = tValue.x * 0.5f;
                // A zero flick takes the else branch and leaves mFlickMove at 0, so no glide runs.
                if (mFlickMove > 0)
                {
                    mFlickSign = 1;
                }
                else
                {
                    mFlickMove = -mFlickMove;
                    mFlickSign = -1;
                }
                mFlickTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Smart-click handler for the character area. A single tap that moves less than 50 pixels
        /// plays a voice; a double tap resets yaw and scale.
        /// </summary>
        void OnClick(string tIdentity, UIView tView, int tCount, Vector2 tBasePosition, Vector2 tMovePosition)
        {
            if(mSpace != null && mIndex >= 0)
            {
                if(tCount == 1)
                {
                    if ((tMovePosition - tBasePosition).magnitude < 50f)
                    {
                        // The voice is taken from the unit whose turn it is, not from the model at
                        // mIndex; saviorId is shifted down by one.
                        GameManager.playVoice(((UnitPlayer)mBattle.unit[mBattle.turn]).saviorId - 1, 5, Battle.GetRandom(0, 2), false, false);
                    }
                }
                else if(tCount == 2)
                {
                    mSpace.player[mIndex]._yaw = 0.0f;

                    mScale = 1.0f;
                    mSpace.player[mIndex].ModifyScale(mScale);
                }
            }
        }

        /// <summary>
        /// Converts the character area's rectangle from canvas units into the camera's normalised
        /// viewport rect; in a 1000x2000 canvas, x = 100 and width = 500 become 0.1 and 0.5.
        /// </summary>
        void SetCharacterCameraState()
        { 
            if (characterCamera != null)
            {
                Rect tCameraRect = _Character.rectInCanvas;
                Vector2 tCanvasSize = view.GetCanvasSize();
                float w = tCanvasSize.x;
                float h = tCanvasSize.y;
                tCameraRect.x = tCameraRect.x / w;
                tCameraRect.y = tCameraRect.y / h;
                tCameraRect.width = tCameraRect.width / w;
                tCameraRect.height = tCameraRect.height / h;
                characterCamera.rect = tCameraRect;
            }

        }


        /// <summary>
        /// Requires SetCharacterCamera to have run first. Moves the model onto the character
        /// camera's layer and sets that camera's depth one above the canvas camera so the model
        /// draws over the UI.
        /// </summary>
        public void ShowModel(int tIndex)
        {
            mIndex = tIndex;

            ModelPlayer tPlayer = mSpace.player[mIndex];
            int tLayer = mSpace.characterCamera.gameObject.layer;
            tPlayer.SetLayer(tLayer);
            tPlayer.SetActive(true);

            //only pinch character
            if (tPlayer.mIsPinch)
            {
                tPlayer.PlayMotion(ModelBase.Motion.Idle);
            }

            Camera tCanvasCamera = view.GetCanvasCamera();
            if (tCanvasCamera != null)
            {
                characterCamera.depth = tCanvasCamera.depth + 1;
            }

            SetCharacterCameraState();
            characterCamera.gameObject.SetActive(true);
        }

        /// <summary>
        /// Turns the camera off even when no model is shown, then puts the model back on the
        /// space's layer and clears mIndex.
        /// </summary>
        public void HideModel()
        {
            characterCamera.gameObject.SetActive(false);

            if (mIndex < 0) return;

            ModelPlayer tPlayer = mSpace.player[mIndex];
            int tLayer = mSpace.gameObject.layer;
            tPlayer.SetActive(false);
            tPlayer.SetLayer(tLayer);
            mIndex = -1;

        }

        void Update()
        {

            if (mSpace != null && mIndex >= 0)
            {
                if (Input.GetKeyDown(KeyCode.A))
                {
                    mSpace.player[mIndex].PlayMotion(ModelBase.Motion.Attack);
                }
                if (Input.GetKeyDown(KeyCode.G))
                {
                    mSpace.player[mIndex].PlayMotion(ModelBase.Motion.Guard);
                }
                if (Input.GetKeyDown(KeyCode.I))
                {
                    mSpace.player[mIndex].PlayMotion(ModelBase.Motion.Idle);
                }
                if (Input.GetKeyDown(KeyCode.E))
                {
                    mSpace.player[mIndex].PlayMotion(ModelBase.Motion.Exit);
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    mSpace.player[mIndex].RotateY(5f);
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    mSpace.player[mIndex].RotateY(-5f);
                }
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    // Changes by 0.02 per frame, so holding the key moves the scale from 1.0 to
                    // the 2.0 cap in 50 frames.
                    mScale += 0.02f;
                    if (mScale > 2.0f)
                    {
                        mScale = 2.0f;
                    }
                    mSpace.player[mIndex].ModifyScale(mScale);
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    mScale -= 0.02f;
                    if (mScale < 0.5f)
                    {
                        mScale = 0.5f;
                    }
                    mSpace.player[mIndex].ModifyScale(mScale);
                }

            }

            // Flick glide with constant deceleration a = 200 in real time: speed v0 - a*t and
            // distance v0*t - a*t²/2. With v0 = 150 it stops at t = 0.75 after 56.25, and yaw ends
            // at the base minus 56.25 times the sign.
            if (mSpace != null && mIndex >= 0)
            {
                if (mFlickMove > 0)
                {
                    float tDelta = Time.realtimeSinceStartup - mFlickTime;
                    float tYawOffset = mFlickMove;

                    float a = 200f;

                    float tV = tYawOffset - a * tDelta;
                    if (tV > 0)
                    {
                        float tX = tYawOffset * tDelta - 0.5f * a * tDelta * tDelta;
                        mSpace.player[mIndex]._yaw = mBaseYaw - tX * mFlickSign;
                    }
                    else
                    {
                        mFlickMove = 0;
                    }
                }
            }



            // Recomputed every frame so the camera viewport keeps following the character area.
            SetCharacterCameraState();


        }
    }
}
