/*
 * List button whose empty Awake leaves every layer as set in the prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconGovernance : ListBtnIcon {

	protected override void Awake() {

	}

}
