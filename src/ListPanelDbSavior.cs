/*
 * Builds one icon per savior in savior_mst with ref = 0. Unowned saviors get a blank icon, owned
 * saviors with have 0 get a grayscale icon, and the rest get a normal icon. Only taps on entries
 * with have 1 pass on to the base handler. Start loads the grayscale material and the blank sprite
 * before hiding the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListPanelDbSavior : ListPanelIcon {
	private Material gray;
	private Sprite brank;

	void Start() {
		gray = (Material) Resources.Load("Shaders/UI-GrayScale");
		brank = GetSprite(OHDefines.ICON_BLANK);

		HideList();
	}

	void Update() {
	}

	protected override List<Hashtable> OnCreateList(string where, string order) {
		List<Hashtable> list = null;

		list = new List<Hashtable>();

		var saviors_mst = GameManager.GetSql("savior_mst", "ref = 0", "group by savior_id order by savior_id");
		foreach (Hashtable _savior_mst in saviors_mst) {
			int savior_id = (int) _savior_mst["savior_id"];

			var base_list = _savior_mst.Clone() as Hashtable;

			// FirstOrDefault gives null when the dictionary holds no row for this savior, which
			// sends it to the unowned branch.
			var initresult = GameManager.GetSql("get_savior_dictionary", "savior_id = " + savior_id + " and unit_data__unit_id is null");
			var info = initresult.FirstOrDefault();

			if (info != null) {
				// 所持しているとき
				Debug.LogFormat("<color=red>{0}</color>", Json.Encode(info));
				// have stays 0 unless some unit in unit_data has have 1.
				info["have"] = 0;

				var units = info["unit_data"] as List<object>;
				if (units.Where(un => (int)((Hashtable) un)["have"] == 1).Any()) {
					info["have"] = 1;
				}

				// When no unit is selected, the highest unit_id is taken; for units 101, 103 and
				// 102 that is 103.
				if ((int) info["select_unit_id"] == 0) {
					info["select_unit_id"] = units
						.Select(row => (int) ((Hashtable) row)["unit_id"])
						.OrderByDescending(row => row)
						.First();
				}
			} else {
				// 所持していないとき
				// 最低限の情報だけ与えておく
				info = new Hashtable();
				// Rows for unowned saviors hold only have = -1, with no savior_id, and the -1 case
				// in OnCreateButton reads nothing else.
				info["have"] = -1;
			}

			list.Add(info);
		}

		return list;
	}

	protected override void OnCreateButton(int i, GameObject btn) {
		Image btnImg = btn.GetComponent<Image>();

		int have = (int) list[i]["have"];
		switch (have) {
		case -1:
			btnImg.sprite = brank;
			break;
		case 0:
			// The icon index is savior_id minus one, so savior 1 uses icon index 0.
			btnImg.sprite = GetSprite(string.Format(OHDefines.ICON_NAME_CHARA, (int) list[i]["savior_id"] - 1));
			btnImg.material = gray;
			break;
		case 1:
		// Any value other than -1 or 0 shows the full-color icon with no material.
		default:
			btnImg.sprite = GetSprite(string.Format(OHDefines.ICON_NAME_CHARA, (int) list[i]["savior_id"] - 1));
			break;
		}

		btn.transform.SetParent(layout, false);
		btn.transform.localScale = Vector3.one;
		ListBtnIcon script = btn.GetComponent<ListBtnIcon>();
		script.Init(this, i);
		btn.name = "SaviorListBtn" + (i + 1);
	}

	public override void OnBtnTap(int id) {
		if ((int) list[id]["have"] == 1) {
			base.OnBtnTap(id);
		}
	}
}
