/*
 * Carries command inputs to the stations and, through getState, their reported play and UI flags.
 */
using UnityEngine;

/// <summary>
/// DontRemove - AniController API: プロパティ・パラメーター
/// </summary>
public class AniParameter {
	
	public bool isEndAnimation;
	public bool isUGUI;
	public bool isLoop;
	
	public bool isPlay = true;
	public bool isVisible = true;
	
	public float speed = 1f;
	
	public string motionVar = "motion";
	public int motionId = 999;
	public string stateName = string.Empty;
	
}
