/*
 * Toggles a footer tab between its first position and that position plus moveAmount. Each call
 * stops any running move and lerps from wherever the tab is, so a tap mid-move turns back
 * smoothly; e.g. from (0, -100) the first call moves to (0, 100).
 */
using System.Collections;
using UnityEngine;

// フッターメニューのタブを出し入れする移動
// TabInMove2 を呼ぶたびに、最初の位置と moveAmount だけずらした位置の間を time 秒かけて動く
public class iTweenScripts : MonoBehaviour
{
	public Vector2 moveAmount = new Vector2(0f, 200f);		// タブを出した時の移動量
	public float time = 0.3f;								// 移動時間

	private bool isIn;										// タブが出ているか
	private Vector2? outPosition;							// しまった時の位置 (最初の位置)

	public void TabInMove2()
	{
		RectTransform rect = GetComponent<RectTransform>();
		if(outPosition == null) outPosition = rect.anchoredPosition;
		isIn = !isIn;
		Vector2 to = isIn ? outPosition.Value + moveAmount : outPosition.Value;
		StopAllCoroutines();
		StartCoroutine(Move(rect, to));
	}

	private IEnumerator Move(RectTransform rect, Vector2 to)
	{
		Vector2 from = rect.anchoredPosition;
		for(float t = 0f; t < time; t += Time.deltaTime) {
			rect.anchoredPosition = Vector3.Lerp(from, to, t / time);
			yield return null;
		}
		rect.anchoredPosition = to;
	}
}
