/*
 * Builds and drives one status element per enemy unit on the battle UI, and keeps them in a list
 * whose index matches the order of the unit list given to Load. Load must run before any other
 * method, because every later call indexes that list, and callers pass unit lists in the same
 * order. The targeting methods act on elements whose view is active: they show or hide each
 * element's target frame and pass tap callbacks down to the elements. MoveCursor animates one
 * shared cursor from one element's frame to another's while taps on the battle canvas are blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleUIBase;

namespace Battle
{
	public class UIWindowEnemy : UIBase
	{
		// Unit用Prefab
		public GameObject _UIWindowEnemyElement_Prefab;

		// ステータス
		public UIView _Status;

		// Enemyへのターゲットカーソル
		public UIImage _SingleTargetCursor;

		/// <summary>ステータスを表示するかどうか</summary>
		public bool isShowStatus = false;

		/// <summary>
		/// Filled only by Load, with one entry per enemy; index i pairs with tUnit[i] and
		/// tSpace.enemy[i].
		/// </summary>
		private List<UIWindowEnemyElement> mElement = new List<UIWindowEnemyElement>();

		/*
		 * 初期化
		 * 
		 * @return		なし
		 * 
		 */
		private void Start()
		{
			// The cursor stays hidden until MoveCursor shows it for the length of a move.
			if ( _SingleTargetCursor != null )
			{
				_SingleTargetCursor.SetActive( false );
			}
		}

		/*
		 * ロード
		 * 
		 * @param	tUnit				Enemy情報
		 * @param	tSpace				このUnitウィンドウが表示しているSpace
		 * @param	tOverlapLayer		3D-教場のEffect面
		 * @return						コルーチン
		 * 
		 */
		public IEnumerator Load( List<UnitEnemy> tUnit, Space tSpace, UIView tOverlapLayer )
		{
			int l = tUnit.Count;
			for ( int i = 0; i < l; ++i )
			{
				// Each element is created under _Status and kept inactive while its coroutine Load
				// runs, so a half-built element is not drawn; the loads run one after another.
				mElement.Add( _Status.AddPrefab<UIWindowEnemyElement>( _UIWindowEnemyElement_Prefab ) );
				mElement[i].view.SetActive( false );
				yield return StartCoroutine( mElement[i].Load( tUnit[i], tSpace.enemy[i], tOverlapLayer._w, tOverlapLayer._h ) );
			}

			// This second pass runs only after every element has loaded, so all of them appear
			// together with status and target frame hidden.
			for ( int i = 0; i < l; ++i )
			{
				mElement[i].name = tUnit[i].name;
				mElement[i].HideState();
				mElement[i].HideTargetFrame();
				mElement[i].view.SetActive( true );
			}

			yield return null;
		}

		public UIImage GetShapeView( int tTarget )
		{
			// The as-cast yields null when the element's view is not a UIImage.
			return mElement[tTarget].view as UIImage;
		}

		/*
		 * 要素の取得
		 * 
		 * @param	tTarget			対象番号
		 * @return					要素
		 * 
		 */
		public UIWindowEnemyElement this[int tTarget]
		{
			get
			{
				return mElement[tTarget];
			}
		}

		/*
		 * ステータス表示
		 * 
		 * @param	tUnit			Unitの状態
		 * @return					なし
		 * 
		 */
		public void ShowStatusAll( List<UnitEnemy> tUnit )
		{
			isShowStatus = true;
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				// tUnit is read by element index, so it needs at least as many entries as there
				// are elements; absent or dead units are skipped and keep whatever they showed
				// before.
				if ( tUnit[i].exist && tUnit[i].hp > 0 ) { mElement[i].ShowState( tUnit[i] ); }
			}
		}

		/*
		 * ステータス非表示
		 * 
		 * @return				なし
		 * 
		 */
		public void HideStatusAll()
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i ) { mElement[i].HideState(); }

			isShowStatus = false;
		}

		/*
		 * ターゲットフレーム表示(デフォルト表示あり)
		 * 
		 * @param	tDefault		デフォルトターゲット
		 * @return					ターゲット番号
		 * 
		 */
		public int ShowDefaultTargetFrame( int tDefault = -1 )
		{
			// A negative tDefault takes the first active element; otherwise tDefault is taken if
			// active, else the first active element is framed after the loop. Example: element 0
			// inactive, 1 and 2 active: tDefault 2 returns 2, tDefault 0 never matches and frames
			// and returns 1. With no active element it returns -1 and shows nothing.
			int l = mElement.Count;
			int r = -1;
			for ( int i = 0; i < l; ++i )
			{
				if ( mElement[i].view.isActive == false ) { continue; }

				if ( r < 0 ) { r = i; }

				if ( tDefault < 0 || tDefault == i )
				{
					mElement[i].ShowTargetFrame();
					return i;
				}
			}

			if ( r != -1 )
			{
				mElement[r].ShowTargetFrame();
			}

			return r;
		}

		/*
		 * ターゲットフレーム、ターゲットイベント登録処理
		 * 
		 * @param	tState			ターゲットのオン/オフ状態
		 * @param	tOnTarget		ターゲット時のイベント
		 * @return					なし
		 * 
		 */
		public void SetTargetingStateAll( bool tState, Action<int> tOnTarget )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				// Inactive elements keep their previous targeting state and callback.
				if ( mElement[i].view.isActive == false ) { continue; }

				mElement[i].targetingEnabled = tState;
				mElement[i].SetOnTarget( tOnTarget );
			}
		}

		/*
		 * ターゲットフレーム表示(イベント付き)
		 * 
		 * @param	tOnTarget				ターゲット時のイベント
		 * @return							
		 * 
		 */
		public void ShowTargetFrameAll( Action<int> tOnTarget )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				if ( mElement[i].view.isActive == false ) { continue; }

				mElement[i].ShowTargetFrame();
				// This variant makes the frames tappable; the variant without a callback shows the
				// frames but blocks taps.
				mElement[i].targetingEnabled = true;
				mElement[i].SetOnTarget( tOnTarget );
			}
		}

		/*
		 * ターゲットフレーム表示(イベント無し)
		 * 
		 * @return		なし
		 * 
		 */
		public void ShowTargetFrameAll()
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				if ( mElement[i].view.isActive == false ) { continue; }

				mElement[i].ShowTargetFrame();
				mElement[i].targetingEnabled = false;
			}
		}

		/*
		 * ターゲットフレーム非表示(ターゲットからのイベントも削除する)
		 * 
		 * @return		なし
		 * 
		 */
		public void HideTargetFrameAll()
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				// Runs over inactive elements too, unlike the show methods.
				mElement[i].HideTargetFrame();
				mElement[i].targetingEnabled = false;
			}
		}

		/*
		 * ターゲットカーソル移動
		 * 
		 * @param		b			バトル
		 * @param		tFromNo		移動元番号
		 * @param		tToNo		移動先番号
		 * @param		tDuration	時間
		 * @return		
		 * 
		 */
		public IEnumerator MoveCursor( Battle b, int tFromNumber, int tToNumber, float tDuration = 0.1f )
		{
			// -1以下はFrameが見つからないので移動不可
			if ( tFromNumber < 0 )
			{
				// A negative source means no frame was shown, as when ShowDefaultTargetFrame
				// returned -1, so there is nothing to move from.
				yield break;
			}

			// These positions include each frame's vertical offset from its element.
			Vector3 tFrom = mElement[tFromNumber].GetTargetFramePosition();
			Vector3 tTo = mElement[tToNumber].GetTargetFramePosition();

			// タップできなくする
			b._Canvas.blocksRaycasts = false;

			// 移動元のTargetFrameを縮小、移動開始
			mElement[tFromNumber].HideTargetFrame();
			// The cursor starts its "Move" tween at the source frame's progress, so the animation
			// carries on without a jump.
			_SingleTargetCursor.SetTweenProcessTime( "Move", mElement[tFromNumber].GetTargetFrameProcessTime() );
			_SingleTargetCursor.SetActive( true );
			_SingleTargetCursor.position = tFrom;

			// Real time is used, so the move runs at the same speed whatever Time.timeScale is.
			float tBaseTime = Time.realtimeSinceStartup;
			float tTime = 0;
			while( tTime < tDuration )
			{
				float tMoveTime = Time.realtimeSinceStartup;
				tTime += tMoveTime - tBaseTime;

				// Clamping makes the last factor exactly 1, so the cursor lands on tTo. With
				// tDuration 0.1 and frames 0.04 s apart, the factors are 0.4, 0.8 and 1.0. A
				// tDuration of 0 skips the loop, and the cursor never leaves tFrom.
				if ( tTime > tDuration )
				{
					tTime = tDuration;
				}

				tBaseTime = tMoveTime;

				float tFactor = tTime / tDuration;
				_SingleTargetCursor.position = UITween.GetValue( tFrom, tTo, tFactor, UITween.ProcessType.Ease, UITween.EaseType.easeOutQuad );
				yield return null;
			}

			// 移動終了
			_SingleTargetCursor.SetActive( false );
			// The cursor's progress is handed back to the destination frame, and canvas taps come
			// back only after the move completes.
			mElement[tToNumber].ShowTargetFrame( _SingleTargetCursor.GetTweenProcessTime( "Move" ) );
			b._Canvas.blocksRaycasts = true;

			yield return null;
		}

		/*
		 * Element表示状態設定
		 * 
		 * @param	tUnit		状態
		 * @return
		 * 
		 */
		public void SetStatus( UnitEnemy tUnit )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++ i )
			{
				// Matches on unit name, so only the first live, active element with that name is
				// updated.
				if ( mElement[i].name == tUnit.name && tUnit.exist && tUnit.hp > 0 && mElement[i].view && mElement[i].isActive )
				{
					StartCoroutine( mElement[i].ShowStatusIcons( tUnit ) );
					break;
				}
			}
		}

		private void Update()
		{

		}
	}
}
