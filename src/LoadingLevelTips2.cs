/*
 * Drives a loading screen: setters write text and progress into children found by name on every
 * call, while a coroutine cycles numbered tip sprites on this object's Image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// ローディング画面。子の Label にメッセージ、Label2_1 に進捗（％）、ProgressBar に進捗バーを出し、
// 背景にティップス画像（OHDefines.TIPS_FORM の 1 番から、あるだけ）を順に表示する。
public class LoadingLevelTips2 : MonoBehaviour
{
	const float TIPS_SECONDS = 5f;

	void Start()
	{
		Restart();
	}

	public void SetMessage(string message)
	{
		transform.Find("Label").GetComponent<Text>().text = message;
	}

	public void SetLabel2(string text)
	{
		transform.Find("Label2_1").GetComponent<Text>().text = text;
	}

	public void showProgressbar(float value)
	{
		transform.Find("ProgressBar").GetComponent<ProgressBarController>().Value = value;
	}

	// 非表示の間に止まったティップスの切り替えを最初からやり直す
	public void Restart()
	{
		// StopCoroutine with a string only stops coroutines started by that string, so both calls
		// must use it to keep one cycle running.
		StopCoroutine("ShowTips");
		StartCoroutine("ShowTips");
	}

	IEnumerator ShowTips()
	{
		for (int no = 1; ; no++)
		{
			Sprite tips = GameManager.GetSprite(string.Format(OHDefines.TIPS_FORM, no));
			if (tips == null)
			{
				// If tip 1 is missing, the loop would spin forever without yielding, so it ends
				// here.
				if (no == 1)
				{
					yield break;
				}
				// Resetting to 0 lets the increment restart at 1; with tips 1 to 3 the order is 1,
				// 2, 3, 1.
				no = 0;
				continue;
			}
			GetComponent<Image>().sprite = tips;
			yield return new WaitForSeconds(TIPS_SECONDS);
		}
	}
}
