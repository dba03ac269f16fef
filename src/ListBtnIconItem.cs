/*
 * Item list button that hides the base layers and also its count text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconItem : ListBtnIcon {
	public GameObject NumText;

	protected override void Awake() {
		base.Awake();
		NumText.SetActive(false);
	}
}
