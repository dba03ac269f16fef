/*
 * ExecFriend is a coroutine that asks the server for friend data through Connecting.DlApi's
 * get_friend with status 0, and keeps the connecting overlay shown until the call finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendUpdate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// フレンド情報を取得しに行く
	/// </summary>
	public IEnumerator ExecFriend(){
		GameObject obj = GameManager.ShowConnecting(true, true);

		//フレンド更新判定
		System.Collections.Hashtable data = new System.Collections.Hashtable();
		data ["status"] = 0 ;

		bool update = false;

		yield return StartCoroutine(GetComponent<Connecting> ().DlApi("get_friend", data, r => update = r));

		GameManager.ShowConnecting(false, true);
	}
}
