// Stand-in for the movie player plug-in (MediaPlayerCtrl, and the MediaPlayerGUI glue beside it). Nothing is decoded
// or drawn: a movie plays for playTime seconds of game time from Play() (or from Start when autoPlay is on, as the
// movie prefabs play on their own), then OnEnd is called.
using System;
using System.Collections;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();
	public VideoEnd OnEnd;

	public bool autoPlay = true;
	public float playTime = 3f;	// 動画を読まないので、一本の長さはこの秒数

	void Start()
	{
		if (autoPlay) Play();
	}

	// a coroutine, so that the start's `run` waits for the movie as for any other wait
	public void Play()
	{
		StopAllCoroutines();
		StartCoroutine(Playing());
	}

	IEnumerator Playing()
	{
		yield return new WaitForSeconds(playTime);
		if (OnEnd != null) OnEnd();
	}
}

public class MediaPlayerGUI : MonoBehaviour
{
	Action endListener;

	public void SetEndListener(Action listener)
	{
		endListener = listener;
	}

	// 動画を止める: 終了の通知を出す
	public void OnEnd()
	{
		if (endListener != null) endListener();
	}
}
