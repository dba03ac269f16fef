/*
 * Shows the wave banner between battle waves. After ShowWave it finds five UI elements under
 * uiEffectWave, fades them all in together, holds for one second, and fades them out. FadeIn and
 * FadeOut run as separate coroutines and report completion through the shared done flag, which Run
 * polls with WaitWhile. After CloseWave, the stage_type of the wave data decides whether the
 * battle moves to the boss state, with boss BGM for types above 2, or straight to UnitActivate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class Battle_Wave
	{
		private Battle mBattle;
		
		public Battle_Wave(Battle tBattle)
			
		{
			mBattle = tBattle;
		}
		
		/// <summary>
		/// Set by a fade coroutine when it reaches its end alpha. Run resets it before each fade
		/// and waits on it.
		/// </summary>
		private bool done;

		private Image image;
		private Image requireImage;
		private Text text1;
		private Text text2;
		private Text text;

		/// <summary>
		/// ウェーブ表示のフェードイン遷移
		/// </summary>
		private IEnumerator FadeIn(float tDelay)
		{
			Battle b = mBattle;

			if (b.uiEffectWave != null) {
				// The alpha moves by 0.1/tDelay each 0.1 s tick. With tDelay 0.25 it goes 0, 0.4,
				// 0.8, then 1.2 clamped to 1.0, which ends the loop after four ticks (about 0.4
				// s). Clamping to exactly 1.0 is what makes the equality test succeed.
				float tStep = 0.1f / tDelay;
				float tAlpha = 0f;
				while(true) {
					if (tAlpha > 1.0f) {
						tAlpha = 1.0f;
					}
					Color tColor = new Color(1.0f, 1.0f, 1.0f, tAlpha);
					image.color = tColor;
					requireImage.color = tColor;
					text1.color = tColor;
					text2.color = tColor;
					text.color = tColor;
					yield return new WaitForSeconds (0.1f);
					if (tAlpha == 1.0f) {
						done = true;
						break;
					}
					tAlpha += tStep;
				}
			}
		}

		/// <summary>
		/// ウェーブ表示のフェードアウト遷移
		/// </summary>
		private IEnumerator FadeOut(float tDelay)
		{
			Battle b = mBattle;

			if (b.uiEffectWave != null) {
				// Mirrors FadeIn: 1.0, 0.6, 0.2, then -0.2 clamped to 0, so the exact 0 comparison
				// ends the loop.
				float tStep = 0.1f / tDelay;
				float tAlpha = 1f;
				while(true) {
					if (tAlpha < 0) {
						tAlpha = 0f;
					}
					Color tColor = new Color(1.0f, 1.0f, 1.0f, tAlpha);
					image.color = tColor;
					requireImage.color = tColor;
					text1.color = tColor;
					text2.color = tColor;
					text.color = tColor;
					yield return new WaitForSeconds (0.1f);
					if (tAlpha == 0) {
						done = true;
						break;
					}
					tAlpha -= tStep;
				}
			}
		}

		public IEnumerator Run()
		{
			Battle b = mBattle;
			b.state = Battle.State.Unknown;

			done = false;

			yield return b.StartCoroutine (b.ShowWave ());

			image = b.uiEffectWave.gameObject.FindDeep("Image").GetComponent<Image>();
			if(image == null) {
				done = true;
				yield return null;
			}
			requireImage = b.uiEffectWave.gameObject.FindDeep("RequireImage").GetComponent<Image>();
			if(requireImage == null) {
				done = true;
				yield return null;
			}
			text1 = b.uiEffectWave.gameObject.FindDeep("Text 1").GetComponent<Text>();
			if(text1 == null) {
				done = true;
				yield return null;
			}
			text2 = b.uiEffectWave.gameObject.FindDeep("Text 2").GetComponent<Text>();
			if(text2 == null) {
				done = true;
				yield return null;
			}
			text = b.uiEffectWave.gameObject.FindDeep("Text").GetComponent<Text>();
			if(text == null) {
				done = true;
				yield return null;
			}

			// The fade is started without yielding on it, and completion is detected only through
			// done.
			b.StartCoroutine (FadeIn(0.25f));
			yield return new WaitWhile(() => { return !done; });
			yield return new WaitForSeconds (1.0f);

			done = false;

			b.StartCoroutine (FadeOut(0.25f));
			yield return new WaitWhile(() => { return !done; });

			b.CloseWave ();

			// A missing or ≤1 stage_type is a normal wave: isBoss is cleared, the space camera is
			// enabled and UnitActivate follows. 2 marks a boss wave, and above 2 also swaps to the
			// boss BGM.
			if (b.waveData ["stage_type"] != null && Convert.ToInt32 (b.waveData ["stage_type"]) > 1) {
				if (Convert.ToInt32 (b.waveData ["stage_type"]) > 2) {
					// ボスBGM
					GameManager.playBgm(); // 前のターンのBGMを止める
					GameManager.playBgm (GameManager.battle_bgm_for_boss); // ボスのバトルBGM
				}
				b.state = Battle.State.Boss;
				b.isBoss = true;
			} else {
				b.isBoss = false;
				b.state = Battle.State.UnitActivate;
				b.space.spaceCamera.gameObject.SetActive (true);
				b.setTutorialBattleId ();
			}
			yield return null;
		}
	}
}
