// Stand-in for the sound player component that GameManager keeps for voices and BGM previews (GameManager.mpVce,
// mpBgm). Nothing is heard: a clip plays for its length of game time (a missing clip for none), then the completion
// listener is told; a looping clip plays until stop().
using System;
using UnityEngine;

public class MediaPlayer : MonoBehaviour
{
	public AudioClip clip;
	public bool loop;
	Action<MediaPlayer> startListener, completionListener;
	bool playing;
	float endTime;

	public void setOnStartListener(Action<MediaPlayer> listener) { startListener = listener; }
	public void setOnCompletionListener(Action<MediaPlayer> listener) { completionListener = listener; }

	public void play()
	{
		playing = true;
		endTime = Time.time + (clip != null ? clip.length : 0f);
		if (startListener != null) startListener(this);
	}

	public void stop()
	{
		playing = false;
	}

	public bool isDone()
	{
		return !playing;
	}

	void Update()
	{
		if (!playing || loop || Time.time < endTime) return;
		playing = false;
		if (completionListener != null) completionListener(this);
	}
}
