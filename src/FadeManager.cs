/*
 * A lazily created singleton that fades the screen to black over the given interval, loads the
 * named scene in the fade-out callback, then fades back in over the same interval.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// 暗転してシーンを読み込み、新しいシーンで明転する。
public class FadeManager
{
	static FadeManager instance;

	public static FadeManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new FadeManager();
			}
			return instance;
		}
	}

	public void LoadLevel(string scene, float interval)
	{
		ScreenFadeManager fader = ScreenFadeManager.Instance;
		fader.FadeOut(interval, Color.black, () =>
		{
			// The load runs only after the fade-out finishes, so the scene changes while the
			// screen is already black.
			SceneManager.LoadScene(scene);
			fader.FadeIn(interval, Color.black, null);
		});
	}
}
