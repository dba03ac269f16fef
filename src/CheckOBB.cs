#define ENABLE_LOGOUT
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine.UI;

public class CheckOBB : MonoBehaviour
{
	public GameObject moviePlayerPrefabs;
	public static bool logoFlg = true;

	void Start()
	{
		GameManager.dlSavior7Flag = true;
	}

#if UNITY_ANDROID
	void Awake()
	{
		string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
		print("unity expansionPath=" + expansionFilePath);

		if (expansionFilePath == null)
			return;

		string mainPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
		print("unity mainPath=" + mainPath);

		if (mainPath == null)
		{
			print("unity GooglePlayDownloader.FetchOBB");
			GooglePlayDownloader.FetchOBB();
		}

		GotoTitle();
	}
#else
	void Awake()
	{
		GotoTitle();
	}
#endif
	void GotoTitle()
	{
		StartCoroutine(ExecutionGotoTitle());
	}

	IEnumerator ExecutionGotoTitle()
	{
		GameObject panel = GameObject.Find("Canvas/Panel");
		Image uiImage = panel.GetComponent<Image>();
		var coroutine = RenderingLogo(uiImage, 0, 0);
		yield return StartCoroutine(coroutine);

		if (logoFlg)
		{
			uiImage.sprite = Resources.Load<Sprite>("images/al001030");
			uiImage.rectTransform.sizeDelta = uiImage.sprite.rect.size;

			coroutine = RenderingLogo(uiImage, 2, 0.5f);
			yield return StartCoroutine(coroutine);
		}
		Partytrack.start (0,"YOUR_PARTYTRACK_APP_KEY");

		System.Object ret = null;
		Transform progressTransform = Instantiate(Resources.Load<Transform>("Prefabs/LoadingLevel3")) as Transform;
		progressBase = 0.0f;
		do
		{
			coroutine = DownloadMovie("opening.mp4", progressTransform);
			while(coroutine.MoveNext())
				yield return ret = coroutine.Current;

			if(ret == null)
				break;

			Logout("Connection Error : {0}", coroutine.Current);
			coroutine = GameManager.ErrorDialog(progressTransform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ");
			yield return StartCoroutine(coroutine);

		} while (true);

		progressBase = 0.5f;
		do
		{
			coroutine = DownloadMovie("prologue.mp4", progressTransform);
			while(coroutine.MoveNext())
				yield return ret = coroutine.Current;

			if (ret == null)
				break;

			Logout("Connection Error : {0}", coroutine.Current);
			coroutine = GameManager.ErrorDialog(progressTransform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ");
			yield return StartCoroutine(coroutine);

		} while(true);

		string moviePath = GameManager.datapath + "sound/bgm/bgm29";
		if (File.Exists(moviePath) == false)
		{
			if (Directory.Exists(GameManager.datapath + "sound") == false)
				Directory.CreateDirectory(GameManager.datapath + "sound");
			if (Directory.Exists(GameManager.datapath + "sound/bgm") == false)
				Directory.CreateDirectory(GameManager.datapath + "sound/bgm");

			do
			{
				ret = null;
				string movieURL = "https://static.example/resource/android/sound/bgm/bgm29";
				coroutine = SplitFileDownloader.Execution(movieURL, moviePath);
				while (coroutine.MoveNext())
				{
					if (coroutine.Current is float)
						yield return null;
					else
					{
						ret = coroutine.Current; // 通信終了
						break;
					}
				}

				if (ret == null)
					break;

				Logout("Connection Error : {0}", coroutine.Current);
				coroutine = GameManager.ErrorDialog(progressTransform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ");
				yield return StartCoroutine(coroutine);

			} while (true);
		}
		if (GameManager.needreboot == true)
		{
			LoadingLevel.Execution("InitDL");
		}
		else
		{
			GameManager.movie = "opening.mp4";
			GameManager.moviePortrait = false;

			var go = Instantiate(moviePlayerPrefabs) as GameObject;
			Destroy(progressTransform.gameObject);
		}
	}

	// ロゴ描画
	IEnumerator RenderingLogo(Image image, float playTime, float fadeTime)
	{
		Color clearColor = Color.white;
		clearColor.a = 0;
		yield return StartCoroutine(FadeUIImage(image, clearColor, Color.white, fadeTime));
		yield return new WaitForSeconds(playTime - fadeTime * 2);
		yield return StartCoroutine(FadeUIImage(image, Color.white, clearColor, fadeTime));
	}

	// 画像フェードイン・フェードアウト
	IEnumerator FadeUIImage(Image image, Color begin, Color end, float playTime)
	{
		float beginTime = Time.time;
		float endTime = beginTime + playTime;

		do
		{
			image.color = Color.Lerp(begin, end, (Time.time - beginTime) / playTime);
			yield return null;
		}
		while (endTime > Time.time);

		image.color = end;
	}
	float progressBase;
	IEnumerator DownloadMovie(string fileName, Transform progressTransform)
	{
		ProgressBarController progress = progressTransform.Find("ProgressBar").GetComponent<ProgressBarController>();
		progress.Value = progressBase;

		Text label2 = progressTransform.Find("Label2_1").GetComponent<Text>();
		label2.text = (progressBase == 0.0f) ? "00.00" : "50.00";

		string moviePath = GameManager.datapath + "movie/" + fileName;
		if (File.Exists(moviePath) == true)
		{
			progress.Value = progressBase + 0.5f;
			label2.text = (progressBase == 0.0f) ? "50.00" : "100";
			yield break;
		}

		if (Directory.Exists(GameManager.datapath) == false)
			Directory.CreateDirectory(GameManager.datapath);
		if (Directory.Exists(GameManager.datapath + @"movie") == false)
			Directory.CreateDirectory(GameManager.datapath + @"movie");

		Text label = progressTransform.Find("Label").GetComponent<Text>();
		StopCoroutine("AnimationLabel");
		StartCoroutine("AnimationLabel", label);

		string movieURL = "https://static.example/resource/movie/" + fileName;
		var coroutine = SplitFileDownloader.Execution(movieURL, moviePath);
		while (coroutine.MoveNext())
		{
			if (coroutine.Current is float)
			{
				progress.Value = progressBase + (float)coroutine.Current / 2.0f;
				var value = (progressBase + (float)coroutine.Current / 2.0f) * 100;
				label2.text = value.ToString("00.00");
				yield return null;
			}
			else
			{
				yield return coroutine.Current;
				yield break;
			}
		}

		progress.Value = progressBase + 0.5f;
		label2.text = (progressBase == 0.0f) ? "50.00" : "100";
		StopCoroutine("AnimationLabel");
	}

	IEnumerator AnimationLabel(Text label)
	{
		if (label == null)
			yield break;

		WaitForSeconds wait = new WaitForSeconds(0.5f);
		int index = 0;
		string[] messages = new string[]{
			string.Format("{0}.", OHDefines.LOADMSG_MOVIE),
			string.Format("{0}..", OHDefines.LOADMSG_MOVIE),
			string.Format("{0}...", OHDefines.LOADMSG_MOVIE)
		};

		while (true)
		{
			label.text = messages[index++];
			index %= messages.Length;
			yield return wait;
		}
	}

    public void OnLogoDown() { }
    public void OnLogoUp() { }

	[System.Diagnostics.Conditional("ENABLE_LOGOUT")]
	void Logout(string message)
	{
		print(message);
	}

	[System.Diagnostics.Conditional("ENABLE_LOGOUT")]
	void Logout(string format, params System.Object [] objects)
	{
		print(string.Format(format, objects));
	}
}
