/*
 * A ScrollRect that snaps to pages. Once the fling speed falls below snapSpeed on both axes, it
 * rounds the content position on each enabled axis to the nearest multiple of pageSize, stops, and
 * reports the new position.
 */
using UnityEngine;
using UnityEngine.UI;

// ページ単位で止まるスクロール
// 弾いた勢い(velocity)が落ちたところで、一番近いページの位置にぴたりと止める (パーティの並び: 0, -1000, -2000)
public class FixedScrollRect : ScrollRect
{
	public float pageSize = 1000f;								// 1ページの幅
	public float snapSpeed = 200f;								// この速さを下回ったらページに止める

	protected override void LateUpdate() {
		// Sampled before the base update, so the snap runs only on a frame where motion was still
		// going and idle frames are left alone.
		bool moving = velocity != Vector2.zero;
		base.LateUpdate();
		if(!moving || content == null) return;
		if(Mathf.Abs(velocity.x) < snapSpeed && Mathf.Abs(velocity.y) < snapSpeed) {
			Vector2 pos = content.anchoredPosition;
			// For example, x = -1400 with pageSize 1000 rounds to -1000, and x = -1600 rounds to
			// -2000.
			if(horizontal) pos.x = Mathf.Round(pos.x / pageSize) * pageSize;
			if(vertical) pos.y = Mathf.Round(pos.y / pageSize) * pageSize;
			velocity = Vector2.zero;
			content.anchoredPosition = pos;
			onValueChanged.Invoke(pos);
		}
	}
}
