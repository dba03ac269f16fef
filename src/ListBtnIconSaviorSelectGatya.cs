/*
 * Gacha savior button that passes a tap on to the base OnButtonTap only while the ChangeGatya on
 * the Canvas object has isGatyaAnimation set to true.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconSaviorSelectGatya : ListBtnIconSaviorSelect {
	ChangeGatya cg;
	
	public void OnGatyaListButtonTap() {
		GameObject go = GameObject.Find ("Canvas");
		if (go != null) {
			ChangeGatya cg = go.GetComponent<ChangeGatya> ();

			if (cg.isGatyaAnimation == true) {
				OnButtonTap ();
			}
		} else {
			Debug.Log ("==== not found. Canvas/ChangeGatya class");
		}
	}

	protected override void Update () {
		base.Update ();
	}
}
