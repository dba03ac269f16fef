/*
 * Shows one enemy's name, HP gauge, leader mark, status and attribute icons and target frame,
 * placed over the enemy's 3D model. Load stores the model and the overlay layer size and must come
 * first, because Adjust, GetScreenPosition and Blank read the model. Positions are the model's
 * screen position scaled by that size. ShowState and HideState switch the status parts as a group,
 * while the owning window calls the target frame methods and sets the tap callback that a press
 * reports the unit number through.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BattleUIBase;

namespace Battle
{
	public class UIWindowEnemyElement : UIBase
	{
		// 番号
		public int number;

		// 名前ラベル
		public UIText _Name = null;

		// HPゲージ
		public UIProgressbar _Hp_Gauge = null;

		// ターゲットフレーム
		public UIView _TargetFrame = null;

		// 隊長マーク
		public UIView _LeaderMark = null;

		// モデル情報
		private ModelEnemy mModel;

		// 講師的オーバーレイレイヤーの大きさ
		private float mOverlapLayerWidth = 0.0f;
		private float mOverlapLayerHeight = 0.0f;

		// ステータスアイコン
		public GameObject _Icon_Status;

		// 属性アイコン
		public GameObject _Icon_BattleType;

		// LP表示部
		public GameObject _LP_Label;

		// ターゲット時のイベント
		private Action<int> mOnTarget = null;

		// 属性アイコンのスプライト
		private Sprite mBattleTypeSprite = null;

		// ターゲットのオン/オフ
		public bool targetingEnabled
		{
			set
			{
				// Set-only; toggles raycast blocking on the view's canvas group, so a disabled
				// element ignores taps while staying visible.
				view._canvasGroup.blocksRaycasts = value;
			}
		}

//===============================================================
// 外部向け処理
//---------------------------------------------------------------
//		

		/*
		 * 要素の読み込み
		 * 
		 * @param	tModel		モデル
		 * @return				コルーチン
		 */
		public IEnumerator Load( UnitEnemy tUnit, ModelEnemy tModel, float w, float h )
		{
			// Every part starts hidden, and ShowState turns the parts on later.
			number = tUnit.number;
			_Name.SetActive( false );
			_Hp_Gauge.SetActive( false );
			_LeaderMark.SetActive( false );
			_Icon_Status.SetActive( false );
			_Icon_BattleType.SetActive( false );
			_LP_Label.SetActive( false );

			_Name.text = tUnit.name;
			_Hp_Gauge.value = tUnit.hp / tUnit.hp_Max;

			mModel = tModel;
			mOverlapLayerWidth = w;
			mOverlapLayerHeight = h;

			// The screen position is scaled by the overlay size: p.x 0.5 on a layer 1000 wide
			// gives _x 500.
			Vector3 p = mModel.GetScreenPosition( Space_Base.PositionType.Status );
			view._x = p.x * mOverlapLayerWidth;
			view._y = p.y * mOverlapLayerHeight;

			// With a zero offset, GetTargetFramePosition equals the element's own position.
			_TargetFrame._y = 0;

			// The handler fires the target callback, which stays null until SetOnTarget is called.
			view.SetOnPressDelegate( OnPress );

			yield return null;
		}

		/*
		 * 表示位置の取得
		 * 
		 * @return			ターゲットフレーム表示中では、ターゲットフレームの位置。非表示中は本体の位置
		 * 
		 */
		public Vector3 GetTargetFramePosition()
		{
			Vector3 p = view.position;
			// Adds the frame's vertical offset to the element's world position.
			p.y += _TargetFrame._y;
			return p;
		}

		/*
		 * x位置取得
		 */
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

		/*
		 * y位置取得
		 */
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

		/*
		 * 幅
		 */
		public float _w
		{
			get
			{
				return view._w;
			}
			set
			{
				view._w = value;
			}
		}

		/*
		 * 高さ
		 */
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

		/*
		 * ステータス表示
		 * 
		 * @param	tUnit		Enemy情報
		 * @return
		 * 
		 */
		public void ShowState( UnitEnemy tUnit )
		{
			// とりま毎回調整する
			Adjust();

			// An empty turnCode shows the bare name; otherwise a turnCode T and a name N show as
			// "T:N".
			if ( string.IsNullOrEmpty( tUnit.turnCode ) == true )
			{
				_Name.text = tUnit.name;
			}
			else
			{
				_Name.text = tUnit.turnCode + ":" + tUnit.name;
			}

			// Float division: hp 30 of hp_Max 120 gives 0.25.
			_Hp_Gauge.value = (float)tUnit.hp / (float)tUnit.hp_Max;
			_Hp_Gauge.SetActive( true );
			_LP_Label.SetActive( true );
			_Name.SetActive( true );

			// This only turns the mark on; HideState is what clears it.
			if ( tUnit.leader == true )
			{
				_LeaderMark.SetActive( true );
			}

			// StartCoroutine does not start on an inactive GameObject, hence the check.
			if ( gameObject.activeSelf == true )
			{
				StartCoroutine( ShowStatusIcons( tUnit ) );
			}

			// 属性アイコン更新
			string textureName = string.Format( "images/ic090000991{0:D2}", tUnit.battle_type == 0 ? 4 : tUnit.battle_type - 1 );
			Texture2D tex = Resources.Load( textureName ) as Texture2D;
			// A missing texture or Image returns early and leaves the attribute icon hidden.
			if ( tex == null )
			{
				return;
			}

			Image img = _Icon_BattleType.FindDeep( "Icon" ).GetComponent<Image>();
			if ( img == null )
			{
				return;
			}
			// The sprite is rebuilt only when the texture changes. The old sprite is destroyed
			// first, because a created sprite is not freed with this object, and OnDestroy frees
			// the last one.
			if ( mBattleTypeSprite == null || mBattleTypeSprite.texture != tex )
			{
				if ( mBattleTypeSprite != null )
				{
					Destroy( mBattleTypeSprite );
				}
				mBattleTypeSprite = Sprite.Create( tex, new Rect( 0.0f, 0.0f, tex.width, tex.height ), Vector2.zero );
			}
			img.sprite = mBattleTypeSprite;

			_Icon_BattleType.SetActive( true );
		}

		/*
		 * 状態非表示
		 * 
		 * @return		なし
		 * 
		 */
		public void HideState()
		{
			_Name.SetActive( false );
			_Hp_Gauge.SetActive( false );
			_LeaderMark.SetActive( false );
			_Icon_Status.SetActive( false );
			_Icon_BattleType.SetActive( false );
			_LP_Label.SetActive( false );
		}

		/*
		 * ターゲット表示
		 * 
		 * @param	tProcessTime		移動進行率
		 * @return
		 * 
		 */
		public void ShowTargetFrame( float tProcessTime = 0 )
		{
			// とりあえず毎回調整しちゃう
			Adjust();

			// Starting the "Move" tween at tProcessTime lets MoveCursor hand over the cursor's
			// progress; 0 starts from the beginning.
			_TargetFrame.SetTweenProcessTime( "Move", tProcessTime );
			_TargetFrame.SetActive( true );
		}

		/*
		 * ターゲット縮小率取得
		 * 
		 * @return
		 * 
		 */
		public float GetTargetFrameProcessTime()
		{
			return _TargetFrame.GetTweenProcessTime( "Move" );
		}

		/*
		 * ターゲット時のイベント受け取り処理
		 * 
		 * @param	tOnTarget			Actionイベント
		 * @return
		 * 
		 */
		public void SetOnTarget( Action<int> tOnTarget )
		{
			mOnTarget = tOnTarget;
		}

		/*
		 * タゲられた時のハンドラ
		 * 
		 * @param	tIdentity		識別子
		 * @param	tView			使ってません
		 * @param	tState			押したかどうか
		 * @return					なし
		 */
		private void OnPress( string tIdentity, UIView tView, bool tState )
		{
			// 押した瞬間だけ反応する
			if ( tState == false || mOnTarget == null ) { return; }

			// Reports the unit number stored by Load, not the element's index in the owning
			// window.
			mOnTarget( number );
		}

		/*
		 * 状態非表示
		 * 
		 * @return
		 * 
		 */
		public void HideTargetFrame()
		{
			_TargetFrame.SetActive( false );
		}

		/*
		 * 調整処理
		 * 
		 * @param		なし
		 * @return		なし
		 * 
		 */
		private void Adjust()
		{
			// Re-reads the model's screen position, so the element follows the model wherever it
			// now is.
			Vector3 p = mModel.GetScreenPosition( Space_Base.PositionType.Status );
			view._x = p.x * mOverlapLayerWidth;
			view._y = p.y * mOverlapLayerHeight;
		}

		/*
		 * 被弾演出
		 * 
		 * @param		tColor
		 * @param		factor
		 * @param		tCount
		 * @param		tChangeTime
		 * @param		tNormalTime
		 * @return		コルーチン
		 */
		public IEnumerator Blank( uint tColor = 0xffffffff, float tFactor = 0.5f, int tCount = 3, float tChangeTime = 0.05f, float tNormalTime = 0.05f )
		{
			// Skipped when the model is inactive; the coroutine then ends after one frame.
			if ( mModel.isActive )
			{
				yield return StartCoroutine( mModel.Blank( tColor, tFactor, tCount, tChangeTime, tNormalTime ) );
			}

			yield return null;
		}

		public Vector3 GetScreenPosition()
		{
			Vector3 p;
			// Uses the Effect position type instead of Status, scaled by the overlay size in the
			// same way.
			p = mModel.GetScreenPosition( Space_Base.PositionType.Effect );
			p.x *= mOverlapLayerWidth;
			p.y *= mOverlapLayerHeight;

			return p;
		}

		/*
		 * 初期化
		 * 
		 * @return			なし
		 * 
		 */
		private void Start()
		{

		}

		private void Update()
		{
		}

		private void OnDestroy()
		{
			if ( mBattleTypeSprite != null )
			{
				// Frees the sprite created in ShowState.
				Destroy( mBattleTypeSprite );
			}
		}

		/*
		 * ステータスアイコン表示
		 * 
		 * @param	tUnit		表示状態更新のためのユニット
		 * @return				コルーチン
		 * 
		 */
		public IEnumerator ShowStatusIcons( UnitEnemy tUnit )
		{
			// Hands off to the UIWindowStatusIcons component on _Icon_Status and waits for it to
			// finish.
			UIWindowStatusIcons statusIcons = _Icon_Status.GetComponent<UIWindowStatusIcons>();

			yield return StartCoroutine( statusIcons.ShowStatusIcons( tUnit ) );
		}
	}
}
