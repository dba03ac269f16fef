using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconPrisonerSelect : ListBtnIconSaviorSelect {
	private void Start() {

	}

	// Update is called once per frame
	protected override void Update() {
		base.Update();

		if((int)this.saviorData["prisoner"] == 0) {		// もし釈放されていた場合
			Destroy(gameObject);							// ボタンを削除
		}
	}

}
