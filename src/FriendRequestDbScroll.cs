/*
 * Shows the friend requests the player has sent, read from the local get_friend_request table, as
 * rows of a recycled scroll grid, and lets each one be cancelled. Init loads the rows and
 * registers this list with InfiniteScrollGrid, and OnUpdateItem binds a row index to an item
 * object. ExecFriendRequest sends request_friend to the server and deletes the matching local row
 * only on success. It then calls Init again so the list redraws without that row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンド申請中一覧
/// </summary>
public class FriendRequestDbScroll : SaviorListScroll
{
	public override void Init(System.Action<System.Collections.Hashtable> onclick = null)
	{
		this.onclick = onclick;
		// Only rows with ref = 0 are loaded, and max bounds every index used later.
		list = GameManager.GetSql ("get_friend_request", "ref = 0");
		max = list.Count;

		GetComponent<InfiniteScrollGrid> ().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		// Indices outside 0 to max-1 have no row, so their item object is hidden instead of
		// filled.
		if (itemCount < 0 || itemCount >= max){
			obj.SetActive(false);
		}else{
			obj.SetActive(true);
			Image frinedImage = obj.transform.FindChild("FrinedIconImg").gameObject.GetComponent<Image>();
			Text friendName = obj.transform.FindChild("FriendName").gameObject.GetComponent<Text>();
			Text friendRank = obj.transform.FindChild("RankImg/RankTxt2").gameObject.GetComponent<Text>();
			GameObject saviourBtn = obj.transform.FindChild("SaviorListBtn").gameObject;

			Button requestButton = obj.transform.FindChild ("CancelBtn").GetComponent<Button> ();
			// The same item object can be bound to different rows, so old listeners are cleared
			// first; otherwise a tap would also fire for earlier rows. The two added listeners run
			// in order: OnButtonTap2, then NgRequestBtnTap.
			requestButton.onClick.RemoveAllListeners ();
			UnityEngine.Events.UnityAction addListener = null;
			requestButton.onClick.AddListener (addListener = () => {
				obj.GetComponent<ListBtnIconFriendSelect> ().OnButtonTap2();
			});
			requestButton.onClick.AddListener (addListener = () => {
				obj.GetComponent<ListBtnIconFriendSelect> ().NgRequestBtnTap ();
			});

			System.Collections.Hashtable friend = (System.Collections.Hashtable)list [itemCount]["other_user_structure"];
			System.Collections.Hashtable savior = (System.Collections.Hashtable)friend["savior_structure"];
			System.Collections.Hashtable convertSavior = SaviorFunction.convertSaviorData (savior);
			GameManager.ShowConnecting(false, true);
			//指定番号
			int num = (int)convertSavior ["savior_id"] - 1;
			int chara_type = (int)((System.Collections.Hashtable)convertSavior ["dress_mst"]) ["dress_type"];
			//指定クラス
			int jobid = (int)convertSavior ["class"];
			frinedImage.sprite = GetSprite(string.Format (OHDefines.ICON_UNIT_CHARA, num, jobid));
			frinedImage.gameObject.SetActive(true);

			friendName.text = friend ["nickname"].ToString();
			friendRank.text = friend ["rank"].ToString ();

			SaviorFunction.setButtonInfo (saviourBtn.GetComponent<ListBtnIconSaviorSelect>(), convertSavior);
			GameObject.Find ("Canvas").GetComponent<ClickDecision> ().SetAddListener (obj);
			// Stores the item object in the row so code holding the row can reach its on-screen
			// button.
			list [itemCount] ["GameObject"] = obj;
			ListBtnIconFriendSelect requestBtn = obj.GetComponent<ListBtnIconFriendSelect> ();
			requestBtn.Init (this, itemCount);
			// Names are one-based, e.g. row 0 becomes SaviorListBtn1.
			obj.name = "SaviorListBtn" + (itemCount + 1);

		}
	}

	public IEnumerator ExecFriendRequest(System.Collections.Hashtable requestFriend){
		GameObject connection = GameManager.ShowConnecting(true, true);

		System.Collections.Hashtable req = new System.Collections.Hashtable ();
		System.Collections.Hashtable res = new System.Collections.Hashtable ();

		req ["user_id"] = GameManager.userid;
		// The server gets the other player's user_id from the row's other_user_structure, with
		// type fixed at 0.
		req ["request_user_id"] = (((System.Collections.Hashtable)requestFriend ["other_user_structure"]) ["user_id"]);
		req ["type"] = 0;

		yield return StartCoroutine (connection.GetComponent<Connecting>().Ajax ("request_friend", req, r => {
			res = r;
		}));

		Debug.Log (res ["success"]);

		if (!(bool)res ["success"]) {
			ErrorDialog2 dlg = GameManager.ErrorDialog (transform);
			yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}

		Debug.Log ("通信成功");

		bool sqliteSuccess = false;
		// The delete runs in a transaction. Any exception rolls it back and shows the
		// update-failed dialog, which leaves the row in place.
		try {
			GameManager.userdb.transactionStart();
			string deleteSql = "delete from get_friend_request where _id = " + System.Convert.ToInt64(requestFriend["_id"]) + " and ref = 0;";
			GameManager.userdb.ExecuteNonQueryEx(deleteSql);
			GameManager.userdb.transactionCommit();
			sqliteSuccess = true;
		}catch(System.Exception e){
			GameManager.userdb.transactionRollBack();
			Debug.Log (e.Message);
			Debug.Log (e.StackTrace);
			sqliteSuccess = false;
		}

		if (!sqliteSuccess) {
			ErrorDialog2 dlg = GameManager.ErrorDialog (transform);
			yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, (num) => {
				GameManager.ShowConnecting(false, true);
			}));
			yield break;
		}

		// After a one-second wait, Init reloads from the database, so the deleted row drops out of
		// the list before the overlay is hidden.
		yield return new WaitForSeconds (1);

		Init (this.onclick);

		GameManager.ShowConnecting(false, true);

	}

	public override void OnBtnTap(int id){
		onclick (list [id]);
	}

	public override void OnBtnLong(int id){
	}
}
