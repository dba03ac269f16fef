/*
 * Shows or hides a panel that blocks taps, tracking its state in Act as 0 or 1. OpenPanel flips
 * the state, while ClosePanel always hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoTapPanel : MonoBehaviour
{
	public GameObject NoTap_Panel;	// アニメーションが終わるまで操作を禁止する用のボタン
	int Act;

	void Start()
	{
		Debug.LogWarning("Now" + Act);
	}

	void Update()
	{
	}

	public void OpenPanel()
	{
		// A second OpenPanel call hides the panel again.
		if (Act == 0)
		{
			NoTap_Panel.SetActive(true);
			Act = 1;
			Debug.LogWarning("Open" + Act);
		}
		else
		{
			NoTap_Panel.SetActive(false);
			Act = 0;
			Debug.LogWarning("Close" + Act);
		}
	}

	public void ClosePanel()
	{
		NoTap_Panel.SetActive(false);
		Act = 0;
	}
}
