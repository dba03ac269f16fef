/*
 * Fills a recycled grid of friend rows from the local get_friend table (rows with ref = 0) and
 * handles releasing a friend. Init loads the rows and passes itself to InfiniteScrollGrid, which
 * calls OnUpdateItem for each visible slot with a data index. Row taps reach the onclick callback
 * through OnBtnTap. ExecFriendRerease sends delete_friend, deletes the matching local row in a
 * transaction, and on success reruns Init so that list and max reflect the removal.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンド一覧
/// </summary>
public class FriendListDbScroll : SaviorListScroll
{
	/// <summary>
	/// Must run before OnUpdateItem, which reads list and max. It is also how the list is rebuilt
	/// after a release.
	/// </summary>
	public override void Init(Action<Hashtable> onclick = null)
	{
		this.onclick = onclick;
		list = GameManager.GetSql ("get_friend", "ref = 0");
		max = list.Count;

		GetComponent<InfiniteScrollGrid> ().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		// Slots outside the data are hidden rather than filled; for example, index 7 is hidden
		// when max is 7.
		if (itemCount < 0 || itemCount >= max){
			obj.SetActive(false);
		}else{
			obj.SetActive(true);
			Image friendIcon = obj.transform.FindChild("FrinedIconImg").gameObject.GetComponent<Image>();
			Text friendName = obj.transform.FindChild("FrinedName").gameObject.GetComponent<Text>();
			Text rank = obj.transform.FindChild("RankImg/RankTxt2").gameObject.GetComponent<Text>();
			Text lastLogin = obj.transform.FindChild("LoginTxt2").gameObject.GetComponent<Text>();
			GameObject saviorBtnIcon = obj.transform.FindChild("SaviorListBtn").gameObject;

			// 解除ボタン: 行のタップ(OnBtnTap)の後に解除確認を出す
			Button releaseBtn = obj.transform.FindChild("ReleaseBtn").GetComponent<Button>();
			// Rows are reused while scrolling, so old listeners are cleared first. Without this,
			// listeners would pile up and each tap would fire them several times.
			releaseBtn.onClick.RemoveAllListeners();
			releaseBtn.onClick.AddListener(() => obj.GetComponent<ListBtnIconFriendSelect>().OnButtonTap2());
			releaseBtn.onClick.AddListener(() => obj.GetComponent<ListBtnIconFriendSelect>().ReleaseBtnTap());

			// Each get_friend row holds a nested other_user_structure, which in turn holds the
			// friend's savior_structure.
			Hashtable other_user_structure = (Hashtable)list[itemCount]["other_user_structure"];
			Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];
			Hashtable saviorData = SaviorFunction.convertSaviorData(savior_structure);
			GameManager.ShowConnecting(false, true);

			// savior_id is one-based, while the icon format takes a zero-based character number;
			// savior_id 5 gives 4.
			int charaId = (int)saviorData["savior_id"] - 1;
			friendIcon.sprite = GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, charaId, (int)saviorData["class"]));
			friendIcon.gameObject.SetActive(true);

			friendName.text = other_user_structure["nickname"].ToString();
			rank.text = other_user_structure["rank"].ToString();
			// establishment_date is read as Unix seconds and shown in the device's local time.
			lastLogin.text = GameManager.UnixTime.FromUnixTime((int)other_user_structure["establishment_date"]).ToString();
			SaviorFunction.setButtonInfo(saviorBtnIcon.GetComponent<ListBtnIconSaviorSelect>(), saviorData);

			GameObject.Find ("Canvas").GetComponent<ClickDecision> ().SetAddListener (obj);
			// Stores the row object that currently shows this entry in the entry's data, so the
			// visible row can be reached from the data.
			list [itemCount] ["GameObject"] = obj;
			obj.GetComponent<ListBtnIconFriendSelect> ().Init (this, itemCount);
			obj.name = "SaviorListBtn" + (itemCount + 1);
		}
	}

	/// <summary>
	/// フレンド解除: delete_friend を送り、成功したら手元の get_friend からその行を消して一覧を作り直す
	/// </summary>
	public IEnumerator ExecFriendRerease(Hashtable rereaseFriend)
	{
		// The connecting indicator stays up through both the request and the local delete, and
		// each exit path below closes it with a force close.
		GameObject connection = GameManager.ShowConnecting(true, true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();

		req["user_id"] = GameManager.userid;
		req["delete_user_id"] = ((Hashtable)rereaseFriend["other_user_structure"])["user_id"];

		// Waits for the request to finish; res is replaced by the response through the callback.
		yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("delete_friend", req, r => res = r));

		// The error_data's userMessage is shown when present, otherwise a generic failure text.
		if (!(bool)res["success"])
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
			yield return StartCoroutine(dlg.Show((res.ContainsKey("error_data") ? Convert.ToString(((Hashtable)res["error_data"])["userMessage"]) : "通信が失敗しました"), "一覧に戻る", null, null, (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}

		bool sqliteSuccess = false;
		try {
			GameManager.userdb.transactionStart();
			// The _id is converted to a long before it goes into the SQL, and ref = 0 limits the
			// delete to the top-level row.
			string deleteSql = "delete from get_friend where _id = " + Convert.ToInt64(rereaseFriend["_id"]) + " and ref = 0;";
			GameManager.userdb.ExecuteNonQueryEx(deleteSql);
			GameManager.userdb.transactionCommit();
			sqliteSuccess = true;
		}catch(Exception e){
			// Rolls back a partial delete so the local table stays as it was before the release.
			GameManager.userdb.transactionRollBack();
			Debug.Log (e.Message);
			sqliteSuccess = false;
		}

		if (!sqliteSuccess) {
			ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
			yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}

		// Waits one second before reloading the rows and rebuilding the grid.
		yield return new WaitForSeconds(1.0f);
		Init(onclick);
		GameManager.ShowConnecting(false, true);
	}

	/// <summary>
	/// id is the data index that OnUpdateItem gave to ListBtnIconFriendSelect.Init.
	/// </summary>
	public override void OnBtnTap(int id){
		onclick (list [id]);
	}

	public override void OnBtnLong(int id){
	}
}
