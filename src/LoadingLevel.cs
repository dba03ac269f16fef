/*
 * Loads a scene at once, or first re-downloads the named tables through coroutines run on the
 * Connecting overlay, which stays up until the scene load is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

// シーン遷移。apiNames があれば、そのユーザーテーブルをサーバーから読み直してからシーンを読み込む。
public static class LoadingLevel
{
	public static void Execution(string sceneName, params string[] apiNames)
	{
		List<string> apis = new List<string>();
		if (apiNames != null)
		{
			foreach (string api in apiNames)
			{
				if (!string.IsNullOrEmpty(api))
				{
					apis.Add(api);
				}
			}
		}
		// A null array, or one holding only empty names, loads directly and never shows the
		// overlay.
		if (apis.Count == 0)
		{
			SceneManager.LoadScene(sceneName);
			return;
		}
		Connecting con = GameManager.ShowConnecting(true, true).GetComponent<Connecting>();
		con.StartCoroutine(Load(con, sceneName, apis));
	}

	static IEnumerator Load(Connecting con, string sceneName, List<string> apis)
	{
		foreach (string api in apis)
		{
			// Each download is awaited before the next starts, so tables load in the given order.
			yield return con.StartCoroutine(con.DlApi(api, null, null));
		}
		SceneManager.LoadScene(sceneName);
		GameManager.ShowConnecting(false, true);
	}
}
