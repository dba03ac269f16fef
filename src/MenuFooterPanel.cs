/*
 * Footer button handler that forwards the click to a registered callback or, if none is set, plays
 * a tab tween and toggles the no-tap panel.
 */
using System;
using System.Reflection;
using UnityEngine;

public class MenuFooterPanel : MonoBehaviour
{
	private Action<GameObject> callback;
	private iTweenScripts tweenScript;
	private NoTapPanel notappanel;

	void Start()
	{
		tweenScript = GetComponent<iTweenScripts>();
		notappanel = GetComponent<NoTapPanel>();
	}

	void Update()
	{
	}

	public void setCallback(Action<GameObject> callback)
	{
		this.callback = callback;
	}

	public void OnClick()
	{
		print(MethodBase.GetCurrentMethod().Name);
		if (callback != null)
		{
			callback(gameObject);
		}
		else
		{
			// Uses components cached in Start. OpenPanel toggles, so a second click without a
			// callback hides the panel again.
			tweenScript.TabInMove2();
			notappanel.OpenPanel();	// 操作禁止用パネルを表示
		}
	}
}
