/*
 * Fills the prisoner dialog for one savior row with its name from savior_mst and the time left
 * until prison_release_time, then wires OK to record the savior in GameManager.prisoner_id and
 * Close to only destroy the dialog.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 捕虜ダイアログ (Prefabs/PrisonerMainPanel)
/// 捕虜のサーヴァントと釈放までの残り時間を出す。「連れ出す」でクエストに連れて行く捕虜にし
/// (クエスト後の結果画面で救出する: GameManager.prisoner_id)、「閉じる」でダイアログを消す
/// </summary>
public class PrisonerMainPanel : MonoBehaviour
{
	public void PrisonerDialogPage(Hashtable savior)
	{
		Hashtable saviorMst = GameManager.GetSqlOne("savior_mst", "unit_id = " + Convert.ToInt32(savior["unit_id"]));
		transform.FindChild("DialogPanel/NameTxt").GetComponent<Text>().text = saviorMst["savior_name"].ToString();

		// 釈放までの残り時間
		long timeCalc = Math.Max(0, Convert.ToInt64(savior["prison_release_time"]) - GameManager.UnixTime.Now());
		// Remaining seconds are floored at 0 and shown as hours:minutes; e.g. 5430 s gives
		// 5430/3600 = 1 and (5430/60)%60 = 30, so "01:30".
		transform.FindChild("DialogPanel/TimeTxt").GetComponent<Text>().text = string.Format("{0:D2}:{1:D2}", timeCalc / 3600, (timeCalc / 60) % 60);

		Button okBtn = transform.FindChild("DialogPanel/OkBtn").GetComponent<Button>();
		// Clearing first keeps a reused dialog from running old handlers alongside the new one.
		okBtn.onClick.RemoveAllListeners();
		okBtn.onClick.AddListener(() => {
			GameManager.prisoner_id = Convert.ToInt32(savior["user_savior_id"]);
			Destroy(gameObject);
		});

		Button closeBtn = transform.FindChild("DialogPanel/CloseBtn").GetComponent<Button>();
		closeBtn.onClick.RemoveAllListeners();
		closeBtn.onClick.AddListener(() => Destroy(gameObject));
	}
}
