/*
 * Builds the prison list: loads every owned savior and the deck rows, marks each savior with
 * whether any deck row holds it, keeps only rows whose prisoner value is 1, then sorts them by
 * level, class and unit_id, all descending, before handing the list to the InfiniteScrollGrid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 監獄にいるサーヴァントの一覧
/// 行のタップは SaviorListScroll と同じく、捕虜なので捕虜ダイアログ(PrisonerMainPanel)を開く
/// </summary>
public class PrisonerListScrollSelect : SaviorListScroll
{
	public override void Init(Action<Hashtable> onclick)
	{
		this.onclick = onclick;

		List<Hashtable> listData = new List<Hashtable>();

		// 所持しているサーヴァント
		List<Hashtable> saviors = GameManager.GetSql("get_savior", null, "order by user_savior_id");

		// 編成の情報を取得
		List<Hashtable> deckData = GameManager.GetSql("get_deck", null, "order by disp_order");

		foreach (Hashtable savior in saviors)
		{
			// Set on every savior, not only on prisoners, by matching user_savior_id against each
			// deck row.
			savior["in_deck"] = deckData.Where(data => Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(savior["user_savior_id"])).Any();

			if ((int)savior["prisoner"] == 1)
			{
				savior["is_material"] = false;
				listData.Add(savior);
			}
		}

		list = listData.OrderByDescending(data => (int)data["level"]).ThenByDescending(data => (int)data["class"]).ThenByDescending(data => (int)data["unit_id"]).ToList();
		max = list.Count;

		GetComponent<InfiniteScrollGrid>().Init(onclick, this);
	}
}
