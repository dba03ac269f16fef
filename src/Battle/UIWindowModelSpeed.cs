/*
 * Reads two rows of toggles as speed multipliers for enemy and player models, and fades its
 * ground, window and button in and out together. Clicking the button fades out, then polls
 * isAnyTweenPlaying, whose getter deactivates the view once no tween is left.
 */
using System.Collections;
using UnityEngine;
using BattleUIBase;

namespace Battle
{
	public class UIWindowModelSpeed : UIBase
	{
		public UIView _Ground;
		public UIView _Window;
		public UIButton _Button;

		public UIToggle[] _Enemy = new UIToggle[11];
		public UIToggle[] _Player = new UIToggle[11];


		/*
		 * 演出中か
		 */
		public bool isAnyTweenPlaying
		{
			get
			{
				bool r = (_Ground.isAnyTweenPlaying || _Window.isAnyTweenPlaying || _Button.isAnyTweenPlaying );

				if ( r == false )
				{
					// Side effect: reading this property when nothing is playing hides the whole
					// view.
					view.SetActive( false );
				}

				return r;
			}
		}

		public float GetEnemyModelSpeed()
		{
			return GetModelSpeed( _Enemy );
		}

		public float GetPlayerModelSpeed()
		{
			return GetModelSpeed( _Player );
		}

		private float GetModelSpeed( UIToggle[] tToggle )
		{
			float r = 1.0f;
			for( int i = 0; i < tToggle.Length; ++i )
			{
				if ( tToggle[i].isOn == true )
				{
					// The first toggle that is on decides the speed: index 0 gives 1.0, index 5
					// gives 1.5 and index 10 gives 2.0; with none on, the result is 1.0.
					r = 1.0f + ( i * 0.1f );
					break;
				}
			}

			return r;
		}

		/*
		 * フェードイン
		 * 
		 * @param		tDelay			表示遅延
		 * @param		tDuration		演出時間
		 * @return		なし
		 * 
		 */
		public void FadeIn( float tDelay=0.0f, float tDuration=0.1f )
		{
			if ( use == false ) { return; }

			// An already visible window does not restart its tweens.
			if ( isVisible ) { return; }

			view.SetActive( true );

			_Ground.PlayTween( "FadeIn", tDelay, tDuration );
			_Window.PlayTween( "FadeIn", tDelay, tDuration );
			_Button.PlayTween( "FadeIn", tDelay, tDuration );
			isVisible = true;
		}

		/*
		 * フェードアウト
		 * 
		 * @param		tDelay			消失遅延
		 * @param		tDuration		演出時間
		 * @return		なし
		 * 
		 */
		public void FadeOut( float tDelay=0.0f, float tDuration=0.1f )
		{
			if ( use == false ) { return; }

			// There is no visibility check here, so a hidden window plays its fade-out tweens
			// again.
			_Ground.PlayTween( "FadeOut", tDelay, tDuration );
			_Window.PlayTween( "FadeOut", tDelay, tDuration );
			_Button.PlayTween( "FadeOut", tDelay, tDuration );
			isVisible = false;
		}

		// 初期化
		private void Start()
		{
			if ( _Button != null )
			{
				_Button.SetOnClickDelegate( OnClick );
			}
		}

		// 更新
		private void Update()
		{

		}

//=================================================
//=================================================

		/*
		 * ボタンクリック時の処理
		 * 
		 * @param	tIdentity		識別子
		 * @param	tButton			ボタン
		 * @return					なし
		 * 
		 */
		private void OnClick( string tIdentity, UIButton tButton )
		{
			StartCoroutine( OnClick_Coroutine() );
		}

		private IEnumerator OnClick_Coroutine()
		{
			this.FadeOut();

			// The loop ends, and the getter deactivates the view, when all three tweens have
			// finished.
			while( isAnyTweenPlaying == true )
			{
				yield return null;
			}
		}
	}
}
