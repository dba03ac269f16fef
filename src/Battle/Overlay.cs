/*
 * Drives the battle scene's topmost layer: a full-screen black fade and a grid-map wipe, each run
 * as a coroutine that the caller can wait on. FadeIn and FadeOut play a named tween on fade and
 * yield every frame until no tween is playing. GridFade advances the grid's transitionFactor
 * itself, using Time.deltaTime.
 */
using UnityEngine;
using System.Collections;
using BattleUIBase;


namespace Battle
{

// Battleシーン最前面に表示される演出をまとめたクラス
public class Overlay : MonoBehaviour
{
	// ============================================================ //
	// public

	// 呪文詠唱用の画面
	public UIImage			screen;
	
	// アビリティ名（文字周辺に連動する画像をまとめたもの）
	public UIView			dialog;

	// 画面全体を覆う黒板
	public UIView			fade;
	public UIGridMap		gridFade;

	// ============================================================ //
	// private

	// 自分自身のオブジェクト本体
	private UIView			mView = null;



	/// <summary>
	/// Looks up the UIView on first access and caches it, so later reads skip GetComponent.
	/// </summary>
	public UIView view
	{
		get
		{
			if ( mView == null )
			{
				mView = GetComponent<UIView>();
			}

			return mView;
		}
	}

	// ============================================================ //
	// override methods

	void Start()
	{
	}

	// ------------------------------------------------------------ //

	void Update()
	{
	}

	// ============================================================ //
	// public methods

	public IEnumerator FadeIn()
	{
		// フェードをONにしてアニメーション開始
		fade.SetActive( true );
		fade.PlayTween( "FadeIn" );

		// フェード終了待ち
		while ( fade.isAnyTweenPlaying )
		{
			yield return null;
		}
		// Hidden once the tween has finished. FadeOut, by contrast, leaves fade active, so the
		// screen stays covered until a later FadeIn.
		fade.SetActive( false );
	}

	// ------------------------------------------------------------ //

	public IEnumerator FadeOut()
	{
		// フェードをONにしてアニメーション開始
		fade.SetActive( true );
		fade.PlayTween( "FadeOut" );

		// フェード終了待ち
		while ( fade.isAnyTweenPlaying )
		{
			yield return null;
		}
	}

	// ------------------------------------------------------------ //

	public IEnumerator GridFade( int tDirection, bool tIn, float tDuration = 0.2f )
	{
		// フェードをONにしてアニメーション開始
		gridFade.SetActive( true );

		// 方向を設定
		if ( tDirection > 0 )
		{
			// A tDirection of zero leaves whatever transitionType was set before.
			gridFade.transitionType = GridMap.TransitionType.LeftToRight;
		}
		else if ( tDirection < 0 )
		{
			gridFade.transitionType = GridMap.TransitionType.RightToLeft;
		}

		gridFade.transitionFactor = 0.0f;
		gridFade.transitionIntensity = 0.5f;
		// tIn reverses the wipe, and it also decides at the end whether the grid is hidden.
		gridFade.transitionReverse = tIn;

		yield return null;

		float tTime = 0.0f;
		while ( tTime < tDuration )
		{
			tTime += Time.deltaTime;
			float tFactor = tTime / tDuration;
			if ( tFactor > 1.0f )
			{
				tFactor = 1.0f;
			}
			// Runs from 0 to 1.5. E.g. with tDuration 0.2, at tTime 0.1 the factor is 0.5, giving
			// 0.75; the clamp makes the last frame exactly 1.5. If tDuration is 0 or less, the
			// loop never runs and the factor stays 0.
			gridFade.transitionFactor = tFactor * 1.5f;

			yield return null;
		}
		
		// Only an in-transition hides the grid; after an out-transition it stays active and keeps
		// covering the screen.
		if ( tIn )
		{
			gridFade.SetActive( false );
		}
	}
}


}
