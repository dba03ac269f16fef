/*
 * Clamps Value into 0..1 (1.5 stores 1) and writes it straight to this object's Image fillAmount.
 */
using UnityEngine;
using UnityEngine.UI;

// 進捗バー。Value（0～1）をこのオブジェクトの Image の fillAmount で表す。
public class ProgressBarController : MonoBehaviour
{
	float value;

	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			GetComponent<Image>().fillAmount = this.value;
		}
	}
}
