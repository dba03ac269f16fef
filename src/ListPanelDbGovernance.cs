/*
 * Lists the player's saviors that can be assigned to govern an area and sends the chosen
 * assignment. OnCreateList keeps only saviors that are in no deck and whose prisoner value is not
 * 1, then sorts them. SetAreaData and a row tap (OnBtnTap stores saviorData) must both happen
 * before TapExecConsulGeneral, because the request reads area_id and user_savior_id from them. On
 * success the area data is downloaded again and the screen goes back one step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ListPanelDbGovernance : ListPanelDbSaviorSelect
{
	private Hashtable areaData;

	private Hashtable saviorData;

	public void SetAreaData(Hashtable areaData)
	{
		this.areaData = areaData;
	}

	protected override List<Hashtable> OnCreateList(string where, string order)
	{
		List<Hashtable> results = new List<Hashtable>();
		List<Hashtable> savior = GameManager.GetSql("get_savior", null, "order by user_savior_id", 0, 0);
		List<Hashtable> deck = GameManager.GetSql("get_deck", null, "order by disp_order", 0, 0);
		using (List<Hashtable>.Enumerator enumerator = savior.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Hashtable s = enumerator.Current;
				UnityEngine.Debug.Log("<color=red>" + Json.Encode(s) + "</color>");
				Hashtable smst = GameManager.GetSql("savior_mst", "savior_id = " + Convert.ToInt64(s["savior_id"]), null, 0, 1)[0];
				// Deck membership is compared as Int64 on user_savior_id, so values of different
				// numeric types still match; the deck list is scanned once per savior.
				if (!deck.Where((Hashtable data) => Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(s["user_savior_id"])).Any<Hashtable>() && (int)s["prisoner"] != 1)
				{
					s["is_material"] = false;
					results.Add(s);
				}
			}
		}
		// Sorted by level, then class, then unit_id, all descending: two level-10 saviors with
		// classes 3 and 2 list the class-3 one first.
		results = ((from data in results
		orderby (int)data["level"] descending, (int)data["class"] descending, (int)data["unit_id"] descending
		select data).ToList<Hashtable>());
		// An empty result opens the no-candidate dialog, and the empty list is still returned.
		if (!results.Any<Hashtable>())
		{
			base.GetComponent<ChangeQuest>().GovernanceNgDialog();
		}
		return results;
	}

	public override void OnBtnTap(int id)
	{
		this.saviorData = this.list[id];
		base.GetComponent<ChangeQuest>().GovernanceDialogPage();
	}

	public void TapExecConsulGeneral()
	{
		base.StartCoroutine(this.ExecConsulGeneral());
	}

	private IEnumerator ExecConsulGeneral()
	{
		GameObject connection = GameManager.ShowConnecting(true, true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		req["area_id"] = this.areaData["area_id"];
		req["user_savior_id"] = this.saviorData["user_savior_id"];
		yield return this.StartCoroutine(connection.GetComponent<Connecting>().Ajax("set_area_governance", req, delegate(Hashtable r)
		{
			res = r;
		}));
		UnityEngine.Debug.Log(res["success"]);
		if (!(bool)res["success"])
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(base.transform);
			// This failure dialog always shows the fixed communication-failure text, without
			// reading error_data.
			yield return this.StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, delegate(int num)
			{
				GameManager.ShowConnecting(false, true);
			}));
		}
		else
		{
			UnityEngine.Debug.Log("通信成功");
			Hashtable data = new Hashtable();
			data["status"] = 0;
			// get_area is downloaded again with status 0 before the overlay closes and the
			// BackBtn's OnBack leaves this list.
			yield return this.StartCoroutine(base.GetComponent<Connecting>().DlApi("get_area", data, null));
			GameManager.ShowConnecting(false, true);
			GameObject.Find("BackBtn").GetComponent<BackStack>().OnBack();
		}
	}
}
