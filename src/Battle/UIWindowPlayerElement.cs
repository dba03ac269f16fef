/*
 * Drives one player's status panel in battle: HP bars, SP numbers, face, turn frame, target frame,
 * finisher gauge and status-icon area. Load records the unit's number, hooks pointer events and
 * runs a full SetState. After that, SetHp, SetHpDamage and SetSp refresh the readouts as the unit
 * changes. A press inside the panel passes mNumber to the Action<int> most recently supplied
 * through ShowTargetFrame or SetOnTarget, so the caller learns which player was picked. Up and
 * Down swap the frame sprite and share the isTurn flag, and Update pulses the panel's material
 * while mCursor is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using BattleUIBase;

namespace Battle
{
    public class UIWindowPlayerElement : UIBase
	{
        public GameObject _Finisher_GaugeMax;
        public Image _Finisher_Gauge;
		public UIImage _Face;
        public UIImage _Alert;
        public UIImage _SlotNumber;
		public UIImage _Hp_Damage_Mask;
		public UIImage _Hp_Damage_Value;
		public UIImage _Hp_Normal;
		public UIImageNumber _Hp_Now;
		public UIImageNumber _Sp_Now;
        public UIImageNumber _Sp_Max;
		public UIImage _TargetFrame;
		public UIText _Action;
        public int mNumber;
        private Action<int> mOnTarget;
		
        /// <summary>
        /// The gauge image is only drawn between these two fill amounts, and the finisherGauge
        /// setter maps a 0–1 value into this band.
        /// </summary>
        private const float floatfinisherGaugeZero = 0.1f;
        private const float floatfinisherGaugeFull = 0.65f;
        /// <summary>
        /// Turns raycast blocking on or off for the whole panel, which decides whether OnTarget can
        /// receive pointer events at all.
        /// </summary>
        public bool targetingEnabled
        {
            set
            {
                view._canvasGroup.blocksRaycasts = value;
            }
        }
        public float finisherGauge
        {
            // Returns the raw fill amount, which lies in the 0.1–0.65 band rather than the 0–1
            // value that was assigned.
            get
            {
                return _Finisher_Gauge.fillAmount;
            }
            set
            {
                // Maps the value linearly: 0 gives 0.1, 0.5 gives 0.375 and 1 gives 0.65, and
                // anything above 1 is clamped to 0.65 just below.
                _Finisher_Gauge.fillAmount = (value * (floatfinisherGaugeFull - floatfinisherGaugeZero)) + floatfinisherGaugeZero;
                if (_Finisher_Gauge.fillAmount > floatfinisherGaugeFull)
                {
                    _Finisher_Gauge.fillAmount = floatfinisherGaugeFull;
                }
                // The max indicator appears only when the fill sits exactly at the clamped top
                // value.
                _Finisher_GaugeMax.SetActive((_Finisher_Gauge.fillAmount == floatfinisherGaugeFull));
            }
        }

        /// <summary>
        /// フィニッシャーゲージが最大か
        /// </summary>
        public bool isFinisherGaugeFull()
        {
            // Compares against the top of the band, so it becomes true once finisherGauge has been
            // set to 1 or more.
            return _Finisher_Gauge.fillAmount >= floatfinisherGaugeFull;
        }
        
        public GameObject _Icon_Status;

		public IEnumerator Load(UnitPlayer tUnit)
		{
            mNumber = tUnit.number;
            // PointerUp and Drag are registered too, but only PointerDown leads to a callback.
            view.AddEventTriggerCallback(OnTarget, EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.Drag);
            // Passing true also resets the finisher gauge, which later SetState calls leave
            // untouched.
            SetState(tUnit, true);
			yield return null;
		}

		private UIView mPointerView;
		private int mPointerId;
		private void OnTarget(string tIdentity, UIView tView, EventTriggerType tType)
		{
			if (tType == EventTriggerType.PointerDown)
			{
                // Remembers which view and pointer started the press so the up and drag branches
                // can match the same pointer.
                mPointerView = tView;
                mPointerId = tView.pointerId;
				if (tView.isPointerInside)
				{
                    // No callback fires until ShowTargetFrame(Action) or SetOnTarget has supplied
                    // one.
                    if (mOnTarget != null)
                    {
                        mOnTarget(mNumber);
                    }
				}
			}
			else if (tType == EventTriggerType.PointerUp)
			{
				if (mPointerView == tView && mPointerId == tView.pointerId)
				{
				}
			}
			else if (tType == EventTriggerType.Drag)
			{
				if (mPointerView == tView && mPointerId == tView.pointerId)
				{
				}
			}
		}

		private bool mCursor;
		private float mCursorTime;

		/// <summary>
		/// Switches the panel to the interpolation material when the pointer enters, and back to
		/// the default when it leaves or tReset is passed. While mCursor stays true, Update
		/// animates materialValue.
		/// </summary>
		private void UpdateCursor(UIView tView, bool tReset = false)
		{
            UIImage cImage = view as UIImage;
            if (!mCursor && tView.isPointerInside)
			{
				mCursor = true;
				cImage.materialType = UIView.MaterialType.Interpolation;
				cImage.materialValue = 0f;
				mCursorTime = 0f;
			}
            if ((mCursor && !tView.isPointerInside) || tReset)
			{
				cImage.materialType = UIView.MaterialType.Default;
				cImage.materialValue = 0f;
				mCursor = false;
			}
		}

		public float _x
		{
			get
			{
				return view._x;
			}
			set
			{
				view._x = value;
			}
		}
		public float _y
		{
			get
			{
				return view._y;
			}
			set
			{
				view._y = value;
			}
		}
        /// <summary>
        /// The getter reports a fixed 256 no matter what the setter last stored on the view.
        /// </summary>
        public float _w
        {
            get
            {
                return 256;
            }
            set
            {
                view._w = value;
            }
        }
		public float _h
		{
			get
			{
				return view._h;
			}
			set
			{
				view._h = value;
			}
		}

        /// <summary>
        /// Tracks whether the turn-on frame sprite is showing, so Up and Down only swap the sprite
        /// on a real change.
        /// </summary>
        private bool isTurn = false;

		/// <summary>
		/// Refreshes HP, SP, face and slot image and clears the action text. It then hides the
		/// status icons and points their component at this unit, and ShowStatusIcons shows them
		/// again later.
		/// </summary>
		public void SetState(UnitPlayer tUnit, bool init = false)
		{
            SetHp(tUnit.hp, tUnit.hp_Max, tUnit.isAlert);
			SetSp(tUnit.sp, tUnit.sp_Max);

            _Face.sprite = tUnit.fullFace;
            _SlotNumber.sprite = tUnit.slotImage;
			
            _Action.text = string.Empty;

            _Icon_Status.SetActive(false);
            UIWindowStatusIcons statusIcons = _Icon_Status.GetComponent<UIWindowStatusIcons>();
            if (statusIcons != null)
            {
                statusIcons.unit = tUnit;
            }
            
            if (!init)
			{
                return;
            }

            finisherGauge = 0;
            _Finisher_GaugeMax.SetActive(false);
		}

		public void SetActionName(string tName = "")
		{
			_Action.text = tName;
		}

		public void SetHp(int tNow, int tMax, bool tAlert)
		{
            // The HP ratio drives the bar anchors: 30 of 120 gives 0.25, so both bars span 0 to
            // 0.25 of the width.
            float now = (float)tNow / (float)tMax;

            if (now > 0)
            {
                _Hp_Damage_Mask.SetActive(true);
                _Hp_Damage_Mask.SetAnchorX(0f, now);
                
                _Hp_Normal.SetActive(true);
                _Hp_Normal.SetAnchorX(0f, now);
            }
            else
            {
                _Hp_Damage_Mask.SetActive(false);
                _Hp_Normal.SetActive(false);
            }

            // At zero HP the face turns grayscale and the low-HP alert is stopped and hidden, even
            // when tAlert is true.
            if (tNow > 0)
            {
                _Face.materialType = UIView.MaterialType.Default;
                if (!tAlert)
                {
                    _Alert.StopTweenAll();
                    _Alert.SetActive(false);
                }
                else
                {
                    _Alert.SetActive(true);
                    _Alert.PlayTween("Alert", 0, -1);
                }
            }
            else
            {
                _Face.materialType = UIView.MaterialType.Grayscale;
                _Alert.StopTweenAll();
                _Alert.SetActive(false);
            }
			_Hp_Now.value = tNow;
		}

        /// <summary>
        /// Works like SetHp, but anchors the damage mask to the old ratio and the normal bar to the
        /// new one, so the strip between them shows the HP just lost. Going from 80 to 50 of 100,
        /// the mask spans 0–0.8 and the bar spans 0–0.5.
        /// </summary>
        public void SetHpDamage(int tOld, int tNow, int tMax, bool tAlert)
        {
            float old = (float)tOld / (float)tMax;
            float now = (float)tNow / (float) tMax;

            if (old > 0)
            {
                _Hp_Damage_Mask.SetActive(true);
                _Hp_Damage_Mask.SetAnchorX(0f, old);
                _Hp_Damage_Value.PlayTween("Damage", 0, -1);
            }
            else
            {
                _Hp_Damage_Mask.SetActive(false);
            }

            if (now > 0)
            {
                _Hp_Normal.SetActive(true);
                _Hp_Normal.SetAnchorX(0f, now);
            }
            else
            {
                _Hp_Normal.SetActive(false);
            }

            if (tNow > 0)
            {
                _Face.materialType = UIView.MaterialType.Default;
                if (!tAlert)
                {
                    _Alert.StopTweenAll();
                    _Alert.SetActive(false);
                }
                else
                {
                    _Alert.SetActive(true);
                    _Alert.PlayTween("Alert", 0, -1);
                }
            }
            else
            {
                _Face.materialType = UIView.MaterialType.Grayscale;
                _Alert.StopTweenAll();
                _Alert.SetActive(false);
            }
            _Hp_Now.value = tNow;
        }
        public void SetSp(int tNow, int tMax)
		{
			_Sp_Now.value = tNow;
            _Sp_Max.value = tMax;
		}

        /// <summary>
        /// Only acts while the turn frame is showing, restoring the off sprite and clearing isTurn.
        /// </summary>
        public void Up()
        {
            if (!isTurn)
            {
                return;
            }
            UIImage cImage = view as UIImage;
            cImage.SetAtlasSprite("UIWindowPlayer_Frame_Turn_Off");
            isTurn = false;
        }
        /// <summary>
        /// Switches to the turn-on sprite once, and repeated calls while isTurn is set do nothing.
        /// </summary>
        public void Down()
        {
            if (isTurn)
            {
                return;
            }
            UIImage cImage = view as UIImage;
            cImage.SetAtlasSprite("UIWindowPlayer_Frame_Turn_On");
            isTurn = true;
        }

		/// <summary>
		/// Stores the callback that OnTarget will invoke, replacing any earlier one, and shows the
		/// frame.
		/// </summary>
		public void ShowTargetFrame(Action<int> tOnTarget)
		{
            mOnTarget = tOnTarget;

			_TargetFrame.SetActive(true);
            
		}

        /// <summary>
        /// Sets how far the frame's Move tween has progressed before showing it, and
        /// GetTargetFrameProcessTime reads the same value back.
        /// </summary>
        public void ShowTargetFrame(float tProcessTime = 0.0f)
        {
            _TargetFrame.SetTweenProcessTime("Move", tProcessTime);
            _TargetFrame.SetActive(true);
        }

        public float GetTargetFrameProcessTime()
        {
            return _TargetFrame.GetTweenProcessTime("Move");
        }

        public void SetOnTarget( Action<int> tOnTarget )
        {
            mOnTarget = tOnTarget;
        }

		/// <summary>
		/// Only hides the frame, so the stored callback stays set and a later press inside the
		/// panel still reports mNumber.
		/// </summary>
		public void HideTargetFrame()
		{
			_TargetFrame.SetActive(false);
		}

		void Start()
		{
		}
		void Update()
		{
			if (mCursor)
			{
				mCursorTime += Time.deltaTime;
				float cCycle = 0.75f;
				// Time within a 0.75 s cycle: the first half ramps cValue from 0 to 1 and the
				// second half brings it back to 0, giving a triangle wave.
				float cTime = mCursorTime % cCycle;
				float cValue = 0f;
				if (cTime <= (cCycle * 0.5f))
				{
					cValue = cTime / (cCycle * 0.5f);
				}
				else
				{
					cValue = (cCycle - cTime) / (cCycle * 0.5f);
				}
				// Squeezes the wave into the 0.25–0.75 range: at 0.1875 s into the cycle cValue is
				// 0.5 and becomes 0.5, and at 0.375 s it peaks at 0.75.
				cValue = 0.25f + cValue * 0.5f;
                UIImage cImage = this.view as UIImage ;
				cImage.materialValue = cValue;
			}
		}

        /// <summary>
        /// Makes the icon area active and waits for the icon component to finish one pass. After
        /// that, the component keeps cycling through its own Update while icons remain.
        /// </summary>
        public IEnumerator ShowStatusIcons(UnitPlayer tUnit)
        {
            _Icon_Status.SetActive(true);
            UIWindowStatusIcons statusIcons = _Icon_Status.GetComponent<UIWindowStatusIcons>();
            yield return StartCoroutine( statusIcons.ShowStatusIcons(tUnit) );
        }
    }
}
