/*
 * Lists the player's pending incoming friend requests (rows of get_friend_wait with ref = 0) and
 * sends accept or decline answers for them. Init wires the accept-all and decline-all buttons to
 * page changes on the Canvas object's ChangeDataBase and to the all-requests dialog wording, while
 * OnBtnTap switches to the single-request wording before passing the tapped row to onclick.
 * ExecFriendResponse posts the answers to "response_friend", deletes the answered rows from the
 * local table in one transaction, waits for FriendUpdate.ExecFriend, then re-runs Init with its
 * stored arguments to rebuild the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListPanelDbFriendResponse : FriendBase
{
	/// <summary>
	/// Prompt and result texts shared by one confirmation dialog: 1 and 2 for accepting, 3 and 4
	/// for declining, rewritten by DialogChangeAllPattern and DialogChangeOnePattern.
	/// </summary>
	public Text dialogText1;
	public Text dialogText2;
	public Text dialogText3;
	public Text dialogText4;
	public Button friendOkDialogButton;
	public Button friendNgDialogButton;
	public Button allOkButton;
	public Button allNgButton;

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	/// The arguments are stored so ExecFriendResponse can call Init again with the same values;
	/// each button is cleared before listeners are added, so repeated Init calls do not stack
	/// handlers.
	/// </summary>
	public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null, int mode = 0, ListPanelIcon.MakeList onlist = null)
	{
		this.header = header;
		this.onret = onret;
		this.onclick = onclick;
		this.mode = mode;
		this.onlist = onlist;
		// Looked up once and captured by the lambdas below, so every bulk-button click uses this
		// same object.
		GameObject changeDataBase = GameObject.Find("Canvas");
		this.allOkButton.onClick.RemoveAllListeners();
		// Listeners run in the order added: the page change first, then the switch to the
		// all-requests dialog wording.
		this.allOkButton.onClick.AddListener(delegate
		{
			changeDataBase.GetComponent<ChangeDataBase>().FriendUnapprovedDetailPage1();
		});
		this.allOkButton.onClick.AddListener(delegate
		{
			changeDataBase.GetComponent<ListPanelDbFriendResponse>().DialogChangeAllPattern();
		});
		this.allNgButton.onClick.RemoveAllListeners();
		this.allNgButton.onClick.AddListener(delegate
		{
			changeDataBase.GetComponent<ChangeDataBase>().FriendUnapprovedDetailPage3();
		});
		this.allNgButton.onClick.AddListener(delegate
		{
			changeDataBase.GetComponent<ListPanelDbFriendResponse>().DialogChangeAllPattern();
		});
		// The row prefab is loaded into tbtn before SetButton is called.
		this.tbtn = (GameObject)Resources.Load("Prefabs/UnapprovedListNode", typeof(GameObject));
		this.SetButton(3.ToString(), null);
	}

	/// <summary>
	/// Ignores where and order and always reads get_friend_wait rows with ref = 0, the same filter
	/// the delete in ExecFriendResponse uses; the loop only logs each row, and its casts throw if a
	/// row lacks the nested other_user_structure.
	/// </summary>
	protected override List<Hashtable> OnCreateList(string where, string order)
	{
		List<Hashtable> results = GameManager.GetSql("get_friend_wait", "ref = 0", null, 0, 0);
		using (List<Hashtable>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Hashtable f = enumerator.Current;
				Hashtable other_user_structure = (Hashtable)f["other_user_structure"];
				Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];
				UnityEngine.Debug.Log("<color=red>" + Json.Encode(f) + "</color>");
			}
		}
		// With zero pending rows both bulk buttons become non-interactable.
		this.ActiveCheck(results.Any<Hashtable>());
		return results;
	}

	protected override void OnCreateButton(int i, GameObject btn)
	{
		Image FrinedIconImg = btn.transform.FindChild("FrinedIconImg").gameObject.GetComponent<Image>();
		Text friendName = btn.transform.FindChild("FriendName").gameObject.GetComponent<Text>();
		Text friendRank = btn.transform.FindChild("RankImg/RankTxt2").gameObject.GetComponent<Text>();
		GameObject SaviorList = btn.transform.FindChild("SaviorListBtn").gameObject;
		Button okBtn = btn.transform.FindChild("OkBtn").GetComponent<Button>();
		// Cleared first so setting up the same row object again does not add duplicate handlers;
		// each button then runs OnButtonTap before its Ok or Ng response handler.
		okBtn.onClick.RemoveAllListeners();
		okBtn.onClick.AddListener(delegate
		{
			btn.GetComponent<ListBtnIconFriendSelect>().OnButtonTap();
		});
		okBtn.onClick.AddListener(delegate
		{
			btn.GetComponent<ListBtnIconFriendSelect>().OkResponseBtnTap();
		});
		Button ngBtn = btn.transform.FindChild("NoBtn").GetComponent<Button>();
		ngBtn.onClick.RemoveAllListeners();
		ngBtn.onClick.AddListener(delegate
		{
			btn.GetComponent<ListBtnIconFriendSelect>().OnButtonTap();
		});
		ngBtn.onClick.AddListener(delegate
		{
			btn.GetComponent<ListBtnIconFriendSelect>().NgResponseBtnTap();
		});
		Hashtable other_user_structure = (Hashtable)this.list[i]["other_user_structure"];
		Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];
		Hashtable data = SaviorFunction.convertSaviorData(savior_structure);
		GameManager.ShowConnecting(false, true);
		// savior_id is 1-based while the icon format takes a 0-based index: savior_id 5 with class
		// 2 gives format arguments 4 and 2.
		int page = (int)data["savior_id"] - 1;
		int dress_type = (int)((Hashtable)data["dress_mst"])["dress_type"];
		FrinedIconImg.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, page, (int)data["class"]));
		FrinedIconImg.gameObject.SetActive(true);
		friendName.text = other_user_structure["nickname"].ToString();
		friendRank.text = other_user_structure["rank"].ToString();
		SaviorFunction.setButtonInfo(SaviorList.GetComponent<ListBtnIconSaviorSelect>(), data, false);
		base.OnCreateButton(i, btn);
	}

	/// <summary>
	/// type is copied into every entry, so one call answers all given rows the same way; res is
	/// filled by the Ajax callback and read only after that coroutine finishes.
	/// </summary>
	public IEnumerator ExecFriendResponse(List<Hashtable> responseFriend, int type)
	{
		GameObject connection = GameManager.ShowConnecting(true, true);
		List<Hashtable> friendResponseDataList = new List<Hashtable>();
		using (List<Hashtable>.Enumerator enumerator = responseFriend.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Hashtable friendData = enumerator.Current;
				Hashtable friendResponseData = new Hashtable();
				friendResponseData["response_user_id"] = ((Hashtable)friendData["other_user_structure"])["user_id"];
				friendResponseData["type"] = type;
				friendResponseDataList.Add(friendResponseData);
			}
		}
		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		req["response_user_data"] = friendResponseDataList;
		yield return this.StartCoroutine(connection.GetComponent<Connecting>().Ajax("response_friend", req, delegate(Hashtable r)
		{
			res = r;
		}));
		UnityEngine.Debug.Log(res["success"]);
		if (!(bool)res["success"])
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(base.transform);
			// Shows the server's userMessage when error_data is present, otherwise a fixed
			// communication-failure text.
			yield return this.StartCoroutine(dlg.Show((!res.ContainsKey("error_data")) ? "通信が失敗しました" : Convert.ToString(((Hashtable)res["error_data"])["userMessage"]), "一覧に戻る", null, null, delegate(int num)
			{
				GameManager.ShowConnecting(false, true);
			}));
		}
		else
		{
			UnityEngine.Debug.Log("通信成功");
			bool sqliteSuccess = false;
			// Local rows are deleted only after the server reports success; the transaction
			// removes all answered rows or, on any exception, rolls back so none are removed.
			try
			{
				GameManager.userdb.transactionStart();
				using (List<Hashtable>.Enumerator enumerator2 = responseFriend.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Hashtable friendData2 = enumerator2.Current;
						// _id comes from the rows OnCreateList read; Convert.ToInt64 puts it into
						// the SQL as a plain number.
						string deleteSql = "delete from get_friend_wait where _id = " + Convert.ToInt64(friendData2["_id"]).ToString() + " and ref = 0;";
						GameManager.userdb.ExecuteNonQueryEx(deleteSql);
					}
				}
				GameManager.userdb.transactionCommit();
				sqliteSuccess = true;
			}
			catch (Exception ex)
			{
				GameManager.userdb.transactionRollBack();
				UnityEngine.Debug.Log(ex.Message);
				UnityEngine.Debug.Log(ex.StackTrace);
				sqliteSuccess = false;
			}
			if (!sqliteSuccess)
			{
				ErrorDialog2 dlg2 = GameManager.ErrorDialog(base.transform);
				yield return this.StartCoroutine(dlg2.Show("データ更新に失敗しました", "一覧に戻る", null, null, delegate(int num)
				{
					GameManager.ShowConnecting(false, true);
				}));
			}
			else
			{
				// ExecFriend completes before Init rebuilds the list, so the rebuilt rows and the
				// bulk-button state match the deletions just made.
				yield return this.StartCoroutine(base.GetComponent<FriendUpdate>().ExecFriend());
				this.Init(this.header, this.onret, this.onclick, this.mode, this.onlist);
				GameManager.ShowConnecting(false, true);
			}
		}
	}

	/// <summary>
	/// Switching the dialog first makes its buttons call the single-request handlers for the row
	/// passed to onclick.
	/// </summary>
	public override void OnBtnTap(int id)
	{
		this.DialogChangeOnePattern();
		this.onclick(this.list[id]);
	}

	/// <summary>
	/// Rewords the dialog for all requests and rewires its two buttons to FriendMainPanel's
	/// all-accept and all-decline handlers, clearing old listeners so only one handler per button
	/// remains.
	/// </summary>
	public void DialogChangeAllPattern()
	{
		this.dialogText1.text = "申請をすべて承認しますか？";
		this.dialogText2.text = "申請をすべて承認しました";
		this.dialogText3.text = "申請をすべて断りますか？";
		this.dialogText4.text = "申請をすべて断りました";
		this.friendOkDialogButton.GetComponent<Button>().onClick.RemoveAllListeners();
		this.friendOkDialogButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			base.GetComponent<FriendMainPanel>().AllOkResponseButton();
		});
		this.friendNgDialogButton.GetComponent<Button>().onClick.RemoveAllListeners();
		this.friendNgDialogButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			base.GetComponent<FriendMainPanel>().AllNgResponseButton();
		});
	}

	public void DialogChangeOnePattern()
	{
		this.dialogText1.text = "申請を承認しますか？";
		this.dialogText2.text = "申請を承認しました";
		this.dialogText3.text = "申請を断りますか？";
		this.dialogText4.text = "申請を断りました";
		this.friendOkDialogButton.GetComponent<Button>().onClick.RemoveAllListeners();
		this.friendOkDialogButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			base.GetComponent<FriendMainPanel>().OkResponseButton();
		});
		this.friendNgDialogButton.GetComponent<Button>().onClick.RemoveAllListeners();
		this.friendNgDialogButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			base.GetComponent<FriendMainPanel>().NgResponseButton();
		});
	}

	/// <summary>
	/// isList is true when OnCreateList found at least one pending request.
	/// </summary>
	public void ActiveCheck(bool isList)
	{
		this.allOkButton.interactable = isList;
		this.allNgButton.interactable = isList;
	}
}
