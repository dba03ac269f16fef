/*
 * Decides what happens when a movie ends or is skipped, based on the GameManager.movie name.
 * "opening.mp4" goes to Title or InitDL, "prologue.mp4" is left to MovieSceneController, and names
 * starting "dm" go to BattleStory or the ret_scene_name scene. Any other movie invokes onEnd and
 * destroys the parent object.
 */
using System;
using UnityEngine;

/// <summary>
///   <para>ムービープレイヤープレハブにアタッチされたスクリプトです</para>
/// </summary>
public class MovieViewer : MonoBehaviour
{
	public MediaPlayerCtrl mediaCtrl;

	[NonSerialized] public Action onEnd;

	void Start()
	{
		// Subscribing in Start makes the natural end of playback take the same path as a skip.
		mediaCtrl.OnEnd += OnMovieEnd;
	}

	void Update()
	{
	}

	/// <summary>
	/// 再生終了時に呼ばれる
	/// </summary>
	public void OnMovieEnd()
	{
		// 再生終了時
		OnSkip();
	}

	/// <summary>
	/// オープニングのムービーは特別な処理
	/// </summary>
	public void OnSkip()
	{
		if (GameManager.movie.Equals("opening.mp4"))
		{
			if (GameManager.downloaded && !GameManager.needreboot)
			{
				Screen.orientation = ScreenOrientation.Portrait;
				LoadingLevel.Execution("Title");
			}
			else
			{
				LoadingLevel.Execution("InitDL");
			}
		}
		else if (GameManager.movie.Equals("prologue.mp4"))
		{	// プロローグ後の処理はTopMovieのPlayMovieの方で実行
			// ボタン等が押されそうだが、どうぞやってください
			return;
		}
		else if (GameManager.movie.StartsWith("dm"))
		{	// オトモ、チュートリアルムービー
			Screen.orientation = ScreenOrientation.Portrait;
			// A non-empty scenario list, such as one set by the memorial stage list, continues to
			// BattleStory.
			if (GameManager.scenario.Count > 0)
			{
				LoadingLevel.Execution("BattleStory");
			}
			else
			{
				LoadingLevel.Execution(OHDefines.ret_scene_name[GameManager.ret_story]);
			}
		}
		else
		{	// この命令を発行したところで終了時の動作を決めてください

			if (onEnd != null)
				onEnd.Invoke();

			// Destroys the parent object, removing the whole player prefab instance.
			Destroy(transform.parent.gameObject);
		}
	}
}
