/*
 * Fills a detail panel from one friend row. The row is kept in friendData, and Init shows the text
 * fields and at most one action button chosen by type. It then reads the nested
 * other_user_structure and savior_structure tables to fill the name, leader icon, dress and
 * weapon. The tap handlers forward to components on the same object: ChangeDataBase for the
 * release, accept, decline and cancel pages, and ListPanelDbFriendSearch for sending a request.
 * Accept and decline always pass a list, so one friend and the whole pending list take the same
 * path.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンド詳細パネル.
/// </summary>
public class FriendMainPanel : OHBehaviour
{

	public System.Collections.Hashtable friendData;

	public Text friendName;
    public Text rank;
	public Image leaderIcon;
	public Text leaderName;
	public Text dressName;
	public Text weaponName;

	public GameObject friendListButton;
	public GameObject friendResponseButton;
	public GameObject friendRequestButton;
	public GameObject friendSearchButton;

	public ListBtnIconSaviorSelect saviorImage;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void Init(System.Collections.Hashtable friendData, int type = 0){
		friendName.gameObject.SetActive (true);
        rank.gameObject.SetActive(true);
		leaderIcon.gameObject.SetActive (true);
		leaderName.gameObject.SetActive (true);
		dressName.gameObject.SetActive (true);
		weaponName.gameObject.SetActive (true);

		friendListButton.SetActive (false);
		friendResponseButton.SetActive (false);
		friendRequestButton.SetActive (false);
		friendSearchButton.SetActive (false);

		this.friendData = friendData;

		// type 0 to 3 turns on the list, response, request or search button. Any other value
		// leaves all four hidden, because they were all switched off just above.
		switch(type){
		case 0:
			friendListButton.SetActive (true);
			break;
		case 1:
			friendResponseButton.SetActive (true);
			break;
		case 2:
			friendRequestButton.SetActive (true);
			break;
		case 3:
			friendSearchButton.SetActive (true);
			break;
		}

		System.Collections.Hashtable other_user_structure = (System.Collections.Hashtable)friendData ["other_user_structure"];
		System.Collections.Hashtable savior_structure = (System.Collections.Hashtable)other_user_structure ["savior_structure"];
		System.Collections.Hashtable savior = SaviorFunction.convertSaviorData (savior_structure);

		GameManager.ShowConnecting(false, true);
		//指定番号
		int num = (int)savior ["savior_id"] - 1;
		int chara_type = (int)((System.Collections.Hashtable)savior ["dress_mst"]) ["dress_type"];
		//指定クラス
		int jobid = (int)savior ["class"];

		leaderIcon.sprite = GetSprite(string.Format (OHDefines.ICON_UNIT_CHARA, num, jobid));
		friendName.text = other_user_structure ["nickname"].ToString ();
		leaderName.text = ((System.Collections.Hashtable)savior ["savior_mst"]) ["savior_name"].ToString ();
		dressName.text = ((System.Collections.Hashtable)savior ["dress_mst"]) ["dress_name"].ToString ();
		// Looks the weapon up in the local weapon_mst table by the structure's weapon_id and uses
		// the first row, so at least one matching row must exist.
		List<System.Collections.Hashtable> weaponData = GameManager.GetSql ("weapon_mst", "weapon_id = " + System.Convert.ToInt64 (savior_structure ["weapon_id"]) + " and ref = 0");
		System.Collections.Hashtable weaponMstData = weaponData [0];
		weaponName.text = weaponMstData ["weapon_name"].ToString ();
		SaviorFunction.setButtonInfo (saviorImage, savior);
	}

	public void TapRereaseButton(){
		GetComponent<ChangeDataBase> ().FriendReleasePage2 (friendData);
	}

	public void OkResponseButton(){
		List<System.Collections.Hashtable> friendDataList = new List<System.Collections.Hashtable> ();
		friendDataList.Add (friendData);
		GetComponent<ChangeDataBase> ().FriendUnapprovedDetailPage2 (friendDataList);
	}

	public void NgResponseButton(){
		List<System.Collections.Hashtable> friendDataList = new List<System.Collections.Hashtable> ();
		friendDataList.Add (friendData);
		GetComponent<ChangeDataBase> ().FriendUnapprovedDetailPage4 (friendDataList);
	}

	public void AllOkResponseButton(){
		// Passes the pending scroll's whole loaded list, found by object name, so every row is
		// answered at once.
		GetComponent<ChangeDataBase> ().FriendUnapprovedDetailPage2 (GameObject.Find ("UnapprovedListContent").GetComponent<FriendResponseDbScroll> ().GetFriend ());

	}

	public void AllNgResponseButton(){
		GetComponent<ChangeDataBase> ().FriendUnapprovedDetailPage4 (GameObject.Find ("UnapprovedListContent").GetComponent<FriendResponseDbScroll> ().GetFriend ());

	}

	public void TapNgRequestButton(){
		GetComponent<ChangeDataBase> ().FriendApplyingDetailPage2 (friendData);
	}

	public void TapRequestButton(){
		StartCoroutine(GetComponent<ListPanelDbFriendSearch> ().ExecFriendSearchRequest(friendData));
	}
}
