/*
 * Equipment list button that hides its own set of layers in Awake instead of the base set. It
 * sends release taps to the frame, which must be a ListPanelEquipmentSelect.
 */
using UnityEngine;

public class ListBtnIconEquipmentSelect : ListBtnIcon {
	public GameObject LayerRelease, LayerMask, LayerEquipTxt, NumTxt;                    // 各レイヤーの非表示化用

	protected override void Awake() {
		LayerFrame.SetActive(false);
		LayerRelease.SetActive(false);
		LayerMask.SetActive(false);
		LayerEquipTxt.SetActive(false);
		NumTxt.SetActive(false);
	}

	public virtual void OnButtonTapRelease() {
		if(frame != null) {
			((ListPanelEquipmentSelect)frame).OnReleaseBtnTap(sid);
		}
	}

}
