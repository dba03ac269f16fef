/*
 * Extends Button so a press held for longPressTime fires onLongPress once from Update, and the
 * click raised by the later release is dropped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// タップと長押しを見分けるボタン
// 押してから longPressTime 秒押し続けると onLongPress を呼び、その後に離してもタップ(onClick)にはしない
public class LongTapButton : Button, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public float longPressTime = 0.5f;							// ロングタップ時間
	public UnityEvent onLongPress = new UnityEvent();

	private float pressTime = -1f;								// 押された時刻 (押されていなければ -1)
	private bool longPressed;									// 今回の押下で長押しを呼んだか

	private void Update() {
		// ロングタップを判定
		if(pressTime >= 0f && Time.time - pressTime >= longPressTime) {
			// Clearing the press time before invoking makes the long press fire only once per
			// press.
			pressTime = -1f;
			longPressed = true;
			onLongPress.Invoke();
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(!interactable) return;
		pressTime = Time.time;
		// Clearing the flag on each new press keeps a long press that ended outside the button
		// from swallowing the next tap.
		longPressed = false;
	}

	public void OnPointerUp(PointerEventData eventData) {
		// Releasing the button cancels a pending long press, so a short tap only reaches onClick.
		pressTime = -1f;
	}

	public void OnPointerExit(PointerEventData eventData) {
		pressTime = -1f;
	}

	public override void OnPointerClick(PointerEventData eventData) {
		// 長押しの後に離した場合はタップにしない
		if(longPressed) {
			// Reset here so the next ordinary tap is passed on.
			longPressed = false;
			return;
		}
		base.OnPointerClick(eventData);
	}
}
