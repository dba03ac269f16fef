/*
 * Button handlers that change scenes through FadeManager's fade-out, load and fade-in sequence.
 * They use a one-second interval unless a time is passed, and each fixed-scene method only
 * supplies its scene name.
 */
using UnityEngine;

// 暗転してからシーンを切り替える（シーンの "Scene" などに付ける）。
public class FadeScript : MonoBehaviour
{
	/// <summary>
	/// Seconds for each half of the fade, so a whole transition takes about twice this.
	/// </summary>
	const float FADE_TIME = 1f;

	public void FadeOutIn(string scene, float time)
	{
		FadeManager.Instance.LoadLevel(scene, time);
	}

	// メニューのボタンから（シーン名を引数に）
	public void FadeOutIn(string scene)
	{
		FadeOutIn(scene, FADE_TIME);
	}

	public void FadeBattle()
	{
		FadeOutIn("Battle/Scenes/Battle", FADE_TIME);
	}

	public void FadeQuest()
	{
		FadeOutIn("Quest", FADE_TIME);
	}

	public void FadeRizarudo()
	{
		FadeOutIn("Rizarudo", FADE_TIME);
	}

	public void FadeShop()
	{
		FadeOutIn("Shop", FADE_TIME);
	}
}
