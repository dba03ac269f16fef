/*
 * Builds one element per player unit, laid out in a centered row, and drives their target frames,
 * status icons and highlight. Load must run first. Most methods take a unit list that pairs with
 * the elements by index and pick elements by unit state: with tAlive true, existing units with hp
 * above 0; with tAlive false, existing units with hp exactly 0. MoveCursor animates a shared
 * cursor between element positions while canvas taps are blocked, and SetStatus finds an element
 * by unit number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleUIBase;

namespace Battle
{
	public class UIWindowPlayer : UIBase
	{
		// Unit用Prefab
		public GameObject _UIWindowPlayerElement_Prefab = null;

		// ステータス
		public UIView _Status = null;

		// Unitへのターゲットカーソル
		public UIImage _SingleTargetCursor;

		// 各Unit要素
		private List<UIWindowPlayerElement> mElement = new List<UIWindowPlayerElement>();

		/*
		 * 初期化
		 * 
		 * @return		なし
		 * 
		 */
		private void Start()
		{
			// The cursor is shown only while MoveCursor runs.
			_SingleTargetCursor.SetActive( false );
		}

		/*
		 * ロード
		 * 
		 * @param	tUnit		Player情報
		 * @return				コルーチン
		 * 
		 */ 
		public IEnumerator Load( List<UnitPlayer> tUnit )
		{
			int l = tUnit.Count;
			for ( int i = 0; i < l; ++i )
			{
				// Elements stay inactive during their sequential loads, and the FadeIn below
				// brings them in.
				mElement.Add( _Status.AddPrefab<UIWindowPlayerElement>( _UIWindowPlayerElement_Prefab ) );
				mElement[i].view.SetActive( false );
				yield return StartCoroutine( mElement[i].Load( tUnit[i] ) );
			}

			// 座標設定
			float tw = 0;
			// Widths are summed after loading, so any size set by an element's Load is included.
			for ( int i = 0; i < l; ++i ) { tw += mElement[i]._w; }

			// Centers the row on x 0: widths 100, 100 and 200 give tw 400 and centers at -150, -50
			// and 100.
			float x = -tw * 0.5f;
			for( int i = 0; i < l; ++i )
			{
				float w = mElement[i]._w;
				mElement[i]._x = x + w * 0.5f;
				x += w;
				mElement[i].name = tUnit[i].name;
				mElement[i].HideTargetFrame();
				// Staggered fade-ins: element 2 starts after 1.2 s, and each fade lasts 0.25 s.
				mElement[i].FadeIn( 1.0f + i * 0.1f, 0.25f );
			}

			yield return null;
		}

		public UIImage GetShapeView( int tTarget )
		{
			return mElement[tTarget].view as UIImage;
		}
		/*
		 * 要素の取得
		 * 
		 * @param	tTarget			対象番号
		 * @return					要素
		 */
		public UIWindowPlayerElement this[int tTarget]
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
		public void SetStatusAll( List<UnitPlayer> tUnit )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				// tUnit needs at least as many entries as there are elements.
				mElement[i].SetState( tUnit[i], false );
			}
		}

		/*
		 * ターゲットフレーム表示(デフォルト表示あり)
		 * 
		 * @param	tDefault		デフォルトターゲット
		 * @return					ターゲット番号
		 * 
		 */
		public int ShowDefaultTargetFrame( List<UnitPlayer> tUnit, bool tAlive, int tDefault = -1 )
		{
			// Loops over tUnit rather than mElement, so tUnit must not be longer than the element
			// list.
			int l = tUnit.Count;
			int r = -1;
			for ( int i = 0; i < l; ++i )
			{
				// && binds tighter than ||, so this reads as (exists and dead) or (exists and
				// alive), chosen by tAlive; absent units never match.
				if ( tAlive == false && tUnit[i].exist == true && tUnit[i].hp == 0 || tAlive == true && tUnit[i].exist == true && tUnit[i].hp > 0 )
				{
					if ( r < 0 )
					{
						r = i;
					}

					// A negative tDefault takes the first match. Otherwise tDefault is taken if it
					// matches, else the first match is framed after the loop. The result is -1
					// when nothing matches.
					if ( tDefault < 0 || tDefault == i )
					{
						mElement[i].ShowTargetFrame();
						return i;
					}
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
		public void SetTargetingStateAll( List<UnitPlayer> tUnit, bool tAlive, bool tState, Action<int> tOnTarget )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				if ( tAlive == false && tUnit[i].exist == true && tUnit[i].hp == 0 || tAlive == true && tUnit[i].exist == true && tUnit[i].hp > 0 )
				{
					mElement[i].targetingEnabled = tState;
					mElement[i].SetOnTarget( tOnTarget );
				}
			}
		}

		/*
		 * ターゲットフレーム表示(イベント付き)
		 * 
		 * @param	tOnTarget				ターゲット時のイベント
		 * @return							
		 * 
		 */
		public void ShowTargetFrameAll( List<UnitPlayer> tUnit, bool tAlive, Action<int> tOnTarget )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				if ( tAlive == false && tUnit[i].exist == true && tUnit[i].hp == 0 || tAlive == true && tUnit[i].exist == true && tUnit[i].hp > 0 )
				{
					// The callback goes in through the element's ShowTargetFrame overload rather
					// than SetOnTarget.
					mElement[i].ShowTargetFrame( tOnTarget );
					mElement[i].targetingEnabled = true;
				}
			}
		}

		/*
		 * ターゲットフレーム表示(イベント無し)
		 * 
		 * @return		なし
		 * 
		 */
		public void ShowTargetFrameAll( List<UnitPlayer> tUnit, bool tAlive )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				if ( tAlive == false && tUnit[i].exist == true && tUnit[i].hp == 0 || tAlive == true && tUnit[i].exist == true && tUnit[i].hp > 0 )
				{
					mElement[i].ShowTargetFrame();
					// The frames are shown but cannot be tapped.
					mElement[i].targetingEnabled = false;
				}
			}
		}

		/*
		 * アクティブユニットを表示
		 * 
		 * @param	tUnit						ユニット情報
		 * @param	tNumber						表示させたいユニット番号
		 * @param	tAlpha						アクティブ継続Alpha
		 * @return
		 * 
		 */
		public void ShowActiveUnit( List<UnitPlayer> tUnit, int tNumber, float tAlpha )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				// Non-existent units keep their current tint.
				if ( tUnit[i].exist == false ) { continue; }

				// A tNumber below 0 tints every existing unit light blue; otherwise only that unit
				// is tinted and the rest are set back to white.
				if ( tNumber < 0 || i == tNumber )
				{
					( mElement[i].view as UIImage ).color = new Color( 0.8f, 0.8f, 1.0f, 1.0f );
				}
				else
				{
					( mElement[i].view as UIImage ).color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				}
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
				mElement[i].HideTargetFrame();
				mElement[i].targetingEnabled = false;
			}
		}

		/*
		 * ユニットの演出中判定
		 * 
		 * @return			ユニットのアニメーション中ならtrueが帰る
		 * 
		 */
		public bool isAnyTweenPlayingOfUnit
		{
			get
			{
				bool r = false;
				// Does not stop at the first hit: any playing tween on the window or on an element
				// gives true.
				if ( view.isAnyTweenPlaying ) { r = true; }
				int l = mElement.Count;
				for ( int i = 0; i < l; ++i )
				{
					if ( mElement[i].view.isAnyTweenPlaying ) { r = true; }
				}

				return r;
			}
		}

		/*
		 * ユニットを沈める
		 * 
		 * @param	tNumber		番号
		 * @return
		 * 
		 */
		public void DownUnit( int tNumber )
		{
			mElement[tNumber].Down();
		}

		/*
		 * ユニットを浮かび上がらせる
		 * 
		 * @param	tNumber		番号
		 * @return
		 * 
		 */
		public void UpUnit( int tNumber )
		{
			mElement[tNumber].Up();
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
				yield break;
			}

			// Uses the element positions directly, unlike the enemy window, which adds the frame
			// offset.
			Vector3 tFrom = mElement[tFromNumber].view.position;
			Vector3 tTo = mElement[tToNumber].view.position;

            // タップできなくする
            b._Canvas.blocksRaycasts = false;

            // 移動元のTargetFrameを縮小、移動開始
			mElement[tFromNumber].HideTargetFrame();
			// The cursor's "Move" tween carries on from the source frame's progress.
			_SingleTargetCursor.SetTweenProcessTime( "Move", mElement[tFromNumber].GetTargetFrameProcessTime() );
			_SingleTargetCursor.SetActive( true );
			_SingleTargetCursor.position = tFrom;

			// Real time keeps the move independent of Time.timeScale, and the elapsed time is
			// clamped so the last factor is exactly 1.
			float tBaseTime = Time.realtimeSinceStartup;
			float tTime = 0;
			while( tTime < tDuration )
			{
				float tMoveTime = Time.realtimeSinceStartup;
				tTime += tMoveTime - tBaseTime;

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
			// The progress goes back to the destination frame, and taps come back only after the
			// loop has ended.
			mElement[tToNumber].ShowTargetFrame( _SingleTargetCursor.GetTweenProcessTime( "Move" ) );
			b._Canvas.blocksRaycasts = true;

			yield return null;
		}

		private void Update()
		{
		}

		/*
		 * Element表示状態設定
		 * 
		 * @param	tUnit		状態
		 * @return
		 * 
		 */
		public void SetStatus( UnitPlayer tUnit )
		{
			int l = mElement.Count;
			for ( int i = 0; i < l; ++i )
			{
				// Matched on unit number, not list index; the first match ends the search either
				// way.
				if ( mElement[i].mNumber != tUnit.number ) { continue; }

				if ( tUnit.exist && tUnit.hp > 0 && mElement[i].view && mElement[i].isActive )
				{
					StartCoroutine( mElement[i].ShowStatusIcons( tUnit ) );
				}
				else
				{
					// Absent, dead or inactive elements get their status icon hidden.
					mElement[i]._Icon_Status.SetActive( false );
				}

				break;
			}
		}
	}
}
