/*
 * Keeps one fading overlay on an object created on first use and kept across scene loads. FadeIn
 * and FadeOut start the fade at once and return a waiter that only polls the flag set when the
 * fade ends, so dropping the return value still lets the fade run and call back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 画面全体のフェード。FadeOut は指定の色へ、FadeIn は指定の色から画面へ戻す。
// 呼んだ時点で自分のコルーチンでフェードを始め、終わるとコールバックを呼ぶ（戻り値を捨てても動く）。
// 戻り値はフェードが終わるまで待つ IEnumerator（StartCoroutine や yield return で待てる）。
public class ScreenFadeManager : MonoBehaviour
{
	public delegate void OnComplete();

	static ScreenFadeManager instance;

	public static ScreenFadeManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("ScreenFadeManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<ScreenFadeManager>();
				instance.GetComponent<Image>().color = Color.clear;
			}
			return instance;
		}
	}

	public IEnumerator FadeIn(float time, Color color, OnComplete callback)
	{
		return Fade(time, color, 1f, 0f, callback);
	}

	public IEnumerator FadeOut(float time, Color color, OnComplete callback)
	{
		return Fade(time, color, 0f, 1f, callback);
	}

	IEnumerator Fade(float time, Color color, float from, float to, OnComplete callback)
	{
		bool done = false;
		StartCoroutine(Run(time, color, from, to, () =>
		{
			done = true;
			if (callback != null)
			{
				callback();
			}
		}));
		return Wait(() => done);
	}

	IEnumerator Run(float time, Color color, float from, float to, OnComplete end)
	{
		Image panel = GetComponent<Image>();
		float start = Time.time;
		do
		{
			// Alpha follows elapsed time; e.g. FadeOut over 0.5 s is 0.5 after 0.25 s, and a time
			// of 0 or less jumps to the end value.
			color.a = Mathf.Lerp(from, to, time > 0f ? (Time.time - start) / time : 1f);
			panel.color = color;
			yield return null;
		}
		while (Time.time - start < time);
		color.a = to;
		panel.color = color;
		end();
	}

	static IEnumerator Wait(System.Func<bool> done)
	{
		while (!done())
		{
			yield return null;
		}
	}
}
