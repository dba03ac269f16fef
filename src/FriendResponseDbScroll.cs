/*
 * Shows incoming friend requests from the local get_friend_wait table in a recycled scroll grid
 * and answers them one at a time or all together. Init wires the bulk accept and decline buttons
 * and loads the rows. The row buttons and OnBtnTap switch one shared confirmation dialog between
 * single and bulk wording and handlers, which lead to FriendMainPanel on the Canvas object.
 * ExecFriendResponse sends every chosen row in one response_friend call and deletes them locally
 * in one transaction. It then refreshes the friends through FriendUpdate and reloads the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// フレンド承認待ち一覧
/// </summary>
public class FriendResponseDbScroll : SaviorListScroll
{
	/// <summary>
	/// Dialog texts 1 and 3 hold the accept and decline questions, and 2 and 4 hold the matching
	/// result messages. Both Dialog methods rewrite all four.
	/// </summary>
	public Text dialogText1;
	public Text dialogText2;
	public Text dialogText3;
	public Text dialogText4;

	/// <summary>
	/// These are confirmation buttons whose single listener is swapped by DialogChangeAllPattern
	/// and DialogChangeOnePattern.
	/// </summary>
	public Button friendOkDialogButton;
	public Button friendNgDialogButton;
	public Button allOkButton;
	public Button allNgButton;

	public override void Init(System.Action<System.Collections.Hashtable> onclick = null)
	{
		this.onclick = onclick;

		// The Canvas object is looked up once here and captured by the bulk button listeners.
		GameObject changeDataBase = GameObject.Find ("Canvas");

		allOkButton.onClick.RemoveAllListeners ();
		// Each bulk button first calls the ChangeDataBase page, then switches the dialog to bulk
		// wording and handlers. Clearing listeners first keeps repeated Init calls from stacking
		// them.
		allOkButton.onClick.AddListener (() => { changeDataBase.GetComponent<ChangeDataBase> ().FriendUnapprovedDetailPage1 (); });
		allOkButton.onClick.AddListener (() => { GameObject.Find("UnapprovedListContent").GetComponent<FriendResponseDbScroll>().DialogChangeAllPattern(); });

		allNgButton.onClick.RemoveAllListeners ();
		allNgButton.onClick.AddListener (() => { changeDataBase.GetComponent<ChangeDataBase> ().FriendUnapprovedDetailPage3 (); });
		allNgButton.onClick.AddListener (() => {  GameObject.Find("UnapprovedListContent").GetComponent<FriendResponseDbScroll>().DialogChangeAllPattern(); });


		List<System.Collections.Hashtable> friendResponse = GameManager.GetSql ("get_friend_wait", "ref = 0");
		// With no pending rows, both bulk buttons are made non-interactable, so an empty list
		// cannot be answered in bulk.
		ActiveCheck (friendResponse.Any());

		list = friendResponse;
		max = list.Count;

		GetComponent<InfiniteScrollGrid> ().Init(onclick, this);
	}

	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		if (itemCount < 0 || itemCount >= max){
			obj.SetActive(false);
		}else{
			obj.SetActive(true);
			Image frinedImage = obj.transform.FindChild("FrinedIconImg").gameObject.GetComponent<Image>();
			Text friendName = obj.transform.FindChild("FriendName").gameObject.GetComponent<Text>();
			Text friendRank = obj.transform.FindChild("RankImg/RankTxt2").gameObject.GetComponent<Text>();
			GameObject saviourBtn = obj.transform.FindChild("SaviorListBtn").gameObject;

			Button acceptButton = obj.transform.FindChild ("OkBtn").GetComponent<Button> ();
			// Listeners are cleared because the item object may have served another row. Each
			// button runs OnButtonTap2 and then its accept or decline handler.
			acceptButton.onClick.RemoveAllListeners ();
			UnityEngine.Events.UnityAction addListener = null;
			acceptButton.onClick.AddListener (addListener = () => {
				obj.GetComponent<ListBtnIconFriendSelect> ().OnButtonTap2();
				});
			acceptButton.onClick.AddListener (addListener = () => {
				obj.GetComponent<ListBtnIconFriendSelect> ().OkResponseBtnTap ();
			});

			Button denyButton = obj.transform.FindChild ("NoBtn").GetComponent<Button> ();
			denyButton.onClick.RemoveAllListeners ();
			denyButton.onClick.AddListener (addListener = () => { 
				obj.GetComponent<ListBtnIconFriendSelect> ().OnButtonTap2 ();
			});
			denyButton.onClick.AddListener (addListener = () => {
				obj.GetComponent<ListBtnIconFriendSelect> ().NgResponseBtnTap ();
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
			list [itemCount] ["GameObject"] = obj;
			ListBtnIconFriendSelect friendSelect = obj.GetComponent<ListBtnIconFriendSelect> ();
			friendSelect.Init (this, itemCount);
			// Names are one-based, e.g. row 4 becomes SaviorListBtn5.
			obj.name = "SaviorListBtn" + (itemCount + 1);

		}
	}
		
	public IEnumerator ExecFriendResponse(List<System.Collections.Hashtable> responseFriend, int type){
		GameObject connection = GameManager.ShowConnecting(true, true);

		List<System.Collections.Hashtable> friendResponseDataList = new List<System.Collections.Hashtable> ();
		// Each friend becomes one entry with its user_id and the shared type, so a bulk answer for
		// N rows is a single request with N entries.
		foreach( System.Collections.Hashtable friendData in responseFriend ){
			System.Collections.Hashtable friendResponseData = new System.Collections.Hashtable ();
			friendResponseData ["response_user_id"] = (((System.Collections.Hashtable)friendData ["other_user_structure"])["user_id"]);
			friendResponseData ["type"] = type;
			friendResponseDataList.Add (friendResponseData);
		}

		System.Collections.Hashtable req = new System.Collections.Hashtable ();
		System.Collections.Hashtable res = new System.Collections.Hashtable ();

		req ["user_id"] = GameManager.userid;
		req ["response_user_data"] = friendResponseDataList;

		yield return StartCoroutine (connection.GetComponent<Connecting>().Ajax ("response_friend", req, r => {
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
		// All deletions share one transaction. If any one fails, the rollback keeps every row, so
		// one call never leaves the local table half-updated.
		try {
			GameManager.userdb.transactionStart();
			foreach (System.Collections.Hashtable friendData in responseFriend) {
				string deleteSql = "delete from get_friend_wait where _id = " + System.Convert.ToInt64(friendData["_id"]) + " and ref = 0;";
				GameManager.userdb.ExecuteNonQueryEx(deleteSql);
			}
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

		// The friend list is fetched again before Init reloads the pending rows, which by then no
		// longer contain the answered ones.
		yield return StartCoroutine(GameObject.Find ("Canvas").GetComponent<FriendUpdate> ().ExecFriend());

		Init (onclick);
		GameManager.ShowConnecting (false, true);
	}

	public override void OnBtnTap(int id){
		// Resets the dialog to single-friend wording before the tap callback, because a bulk
		// button may have switched it earlier.
		DialogChangeOnePattern ();
		onclick (list [id]);
	}

	public void DialogChangeAllPattern(){
		//フレンドリストの一括確認ダイヤログの場合、文言をフレンドリストの一括確認ダイヤログのものに変える
		dialogText1.text = "申請をすべて承認しますか？";
		dialogText2.text = "申請をすべて承認しました";
		dialogText3.text = "申請をすべて断りますか？";
		dialogText4.text = "申請をすべて断りました";

		//作動させているメソッドの衝突を避けるために、フレンドリストの申請と同じメソッドを使用する
		friendOkDialogButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		friendOkDialogButton.GetComponent<Button> ().onClick.AddListener (() => { GameObject.Find("Canvas").GetComponent<FriendMainPanel>().AllOkResponseButton();});

		friendNgDialogButton.GetComponent<Button>().onClick.RemoveAllListeners ();
		friendNgDialogButton.GetComponent<Button> ().onClick.AddListener (() => { GameObject.Find("Canvas").GetComponent<FriendMainPanel>().AllNgResponseButton();});
	}

	public void DialogChangeOnePattern(){
		//フレンドリストの個別確認ダイヤログの場合

		dialogText1.text = "申請を承認しますか？";
		dialogText2.text = "申請を承認しました";
		dialogText3.text = "申請を断りますか？";
		dialogText4.text = "申請を断りました";

		//作動させているメソッドの衝突を避けるために、フレンドリストの申請と同じメソッドを使用する
		friendOkDialogButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		friendOkDialogButton.GetComponent<Button> ().onClick.AddListener (() => { GameObject.Find("Canvas").GetComponent<FriendMainPanel>().OkResponseButton();});

		friendNgDialogButton.GetComponent<Button>().onClick.RemoveAllListeners ();
		friendNgDialogButton.GetComponent<Button> ().onClick.AddListener (() => { GameObject.Find("Canvas").GetComponent<FriendMainPanel>().NgResponseButton();});
	}

	public void ActiveCheck(bool isList){
		allOkButton.interactable = isList;
		allNgButton.interactable = isList;
	}

	public List<System.Collections.Hashtable> GetFriend(){
		// Returns the same list object the scroll shows, including the GameObject entries that
		// OnUpdateItem adds. It is replaced on the next Init.
		return list;
	}
}
