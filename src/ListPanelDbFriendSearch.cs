/*
 * Searches for another user by an entered friend id and sends them a friend request.
 * ExecFriendSearch posts the id to "search_friend", runs FriendCheck against the local friend
 * tables, and routes both server failures and FriendCheck rejections through one error path that
 * changes page and shows a dialog. On success it stores the response in searchUserData and re-runs
 * Init, so the list shows that one user with FriendSearchDetailPage as the tap handler.
 * ExecFriendSearchRequest posts "request_friend" for a chosen user and, after a one-second pause,
 * moves to the completion page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListPanelDbFriendSearch : FriendBase
{
	public InputField searchId;

	/// <summary>
	/// Whole response of the last successful search; OnCreateList returns it as the only row.
	/// </summary>
	private Hashtable searchUserData;

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	/// Clears the search field every time, including the Init calls made after a successful search
	/// or request.
	/// </summary>
	public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null, int mode = 0, ListPanelIcon.MakeList onlist = null)
	{
		this.header = header;
		this.onret = onret;
		this.onclick = onclick;
		this.mode = mode;
		this.onlist = onlist;
		this.tbtn = (GameObject)Resources.Load("Prefabs/UserBaseImg", typeof(GameObject));
		this.searchId.text = string.Empty;
		this.SetButton(null, null);
	}

	/// <summary>
	/// Ignores where and order and returns a one-row list holding searchUserData; reading Count
	/// means searchUserData must be set before this runs.
	/// </summary>
	protected override List<Hashtable> OnCreateList(string where, string order)
	{
		List<Hashtable> results = new List<Hashtable>();
		if (this.searchUserData.Count != 0)
		{
			Hashtable other_user_structure = (Hashtable)this.searchUserData["other_user_structure"];
			Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];
		}
		results.Add(this.searchUserData);
		return results;
	}

	protected override void OnCreateButton(int i, GameObject btn)
	{
		Image FrinedIconImg = btn.transform.FindChild("FrinedIconImg").gameObject.GetComponent<Image>();
		Text friendName = btn.transform.FindChild("FriendName").gameObject.GetComponent<Text>();
		Text friendRank = btn.transform.FindChild("RankImg/RankTxt2").gameObject.GetComponent<Text>();
		GameObject SaviorList = btn.transform.FindChild("SaviorListBtn").gameObject;
		Hashtable other_user_structure = (Hashtable)this.list[i]["other_user_structure"];
		Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];
		Hashtable data = SaviorFunction.convertSaviorData(savior_structure);
		GameManager.ShowConnecting(false, true);
		// savior_id is 1-based and the icon format takes a 0-based index: savior_id 3 with class 1
		// gives format arguments 2 and 1.
		int page = (int)data["savior_id"] - 1;
		int dress_type = (int)((Hashtable)data["dress_mst"])["dress_type"];
		FrinedIconImg.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, page, (int)data["class"]));
		FrinedIconImg.gameObject.SetActive(true);
		friendName.text = other_user_structure["nickname"].ToString();
		friendRank.text = other_user_structure["rank"].ToString();
		SaviorFunction.setButtonInfo(SaviorList.GetComponent<ListBtnIconSaviorSelect>(), data, false);
		base.OnCreateButton(i, btn);
	}

	public void FriendSearch()
	{
		base.StartCoroutine(this.ExecFriendSearch());
	}

	public IEnumerator ExecFriendSearch()
	{
		GameObject connection = GameManager.ShowConnecting(true, true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		// The raw field text is sent as friend_id without any checks here.
		req["friend_id"] = this.searchId.text;
		yield return this.StartCoroutine(connection.GetComponent<Connecting>().Ajax("search_friend", req, delegate(Hashtable r)
		{
			res = r;
		}));
		string errorText = null;
		if ((bool)res["success"])
		{
			// A server success that FriendCheck rejects has success forced to false, so both kinds
			// of failure take the same branch below.
			errorText = this.FriendCheck(res);
			UnityEngine.Debug.Log(errorText);
			if (errorText != null)
			{
				res["success"] = false;
			}
		}
		else
		{
			errorText = (!res.ContainsKey("error_data")) ? "通信が失敗しました" : Convert.ToString(((Hashtable)res["error_data"])["userMessage"]);
		}
		UnityEngine.Debug.Log(errorText);
		UnityEngine.Debug.Log(res["success"]);
		if (!(bool)res["success"])
		{
			// The page changes before the error dialog appears.
			base.GetComponent<ChangeDataBase>().FriendSearchFriendEndPage();
			ErrorDialog2 dlg = GameManager.ErrorDialog(base.transform);
			yield return this.StartCoroutine(dlg.Show(errorText, "一覧に戻る", null, null, delegate(int num)
			{
				GameManager.ShowConnecting(false, true);
			}));
		}
		else
		{
			UnityEngine.Debug.Log("通信成功");
			GameManager.ShowConnecting(false, true);
			// Stored before Init so the rebuilt list shows this result; tapping the row opens
			// FriendSearchDetailPage.
			this.searchUserData = res;
			base.GetComponent<ChangeDataBase>().FriendSearchFriendPage1();
			this.Init(null, null, new Action<Hashtable>(base.GetComponent<ChangeDataBase>().FriendSearchDetailPage), 0, null);
		}
	}

	/// <summary>
	/// Sends a request to the user in other_user_structure.user_id with type fixed at 1.
	/// </summary>
	public IEnumerator ExecFriendSearchRequest(Hashtable requestFriend)
	{
		GameObject connection = GameManager.ShowConnecting(true, true);
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		req["request_user_id"] = ((Hashtable)requestFriend["other_user_structure"])["user_id"];
		req["type"] = 1;
		yield return this.StartCoroutine(connection.GetComponent<Connecting>().Ajax("request_friend", req, delegate(Hashtable r)
		{
			res = r;
		}));
		UnityEngine.Debug.Log(res["success"]);
		if (!(bool)res["success"])
		{
			base.GetComponent<ChangeDataBase>().FriendSearchApplicationDetailEndPage();
			ErrorDialog2 dlg = GameManager.ErrorDialog(base.transform);
			yield return this.StartCoroutine(dlg.Show((!res.ContainsKey("error_data")) ? "通信が失敗しました" : Convert.ToString(((Hashtable)res["error_data"])["userMessage"]), "一覧に戻る", null, null, delegate(int num)
			{
				GameManager.ShowConnecting(false, true);
			}));
		}
		else
		{
			UnityEngine.Debug.Log("通信成功");
			// On success the connecting overlay stays up for one second before the completion page
			// is shown and the overlay is closed.
			yield return new WaitForSeconds(1f);
			base.GetComponent<ChangeDataBase>().FriendSearchApplicationDetailPage2();
			this.Init(null, null, null, 0, null);
			GameManager.ShowConnecting(false, true);
		}
	}

	/// <summary>
	/// Returns null when the user may be requested, otherwise a message; the checks are separate
	/// ifs, so the last matching one wins: a user who is already a friend while the friend list is
	/// full gets the full-list message.
	/// </summary>
	public string FriendCheck(Hashtable res)
	{
		string errorText = null;
		Hashtable other_user_structure = (Hashtable)res["other_user_structure"];
		long otherUserId;
		// If user_id does not parse, otherUserId stays 0 and the three lookups use 0.
		long.TryParse(Convert.ToString(other_user_structure["user_id"]), out otherUserId);
		List<Hashtable> friendCheck = GameManager.GetSql("get_friend", "other_user_structure__user_id = " + otherUserId, null, 0, 0);
		List<Hashtable> friendWaitCheck = GameManager.GetSql("get_friend_wait", "other_user_structure__user_id = " + otherUserId, null, 0, 0);
		List<Hashtable> friendRequestCheck = GameManager.GetSql("get_friend_request", "other_user_structure__user_id = " + otherUserId, null, 0, 0);
		List<Hashtable> friend = GameManager.GetSql("get_friend", null, null, 0, 0);
		if (friendCheck.Any<Hashtable>())
		{
			errorText = "既にフレンドです。";
		}
		if (friendWaitCheck.Any<Hashtable>())
		{
			errorText = "既にフレンド申請されています。";
		}
		if (friendRequestCheck.Any<Hashtable>())
		{
			errorText = "既にフレンド申請済みです。";
		}
		// Counts every get_friend row: with friend_max_num 50 and 50 stored friends the list is
		// full.
		if (GameManager.friend_max_num <= friend.Count)
		{
			errorText = "フレンドがいっぱいです。";
		}
		return errorText;
	}
}
