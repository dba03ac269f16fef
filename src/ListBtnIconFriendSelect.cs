/*
 * Friend list button whose handlers switch pages on ChangeDataBase and change the dialog on
 * ListPanelDbFriendResponse, both taken from the object named Canvas in Awake. The accept, reject
 * and cancel handlers set the dialog pattern before switching page. Init wires no LongTapButton
 * listeners, so a row tap reaches the SaviorListScroll only through OnButtonTap2.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconFriendSelect : ListBtnIcon {
	private ChangeDataBase changeDataBase;
	private ListPanelDbFriendResponse listPanelDbFriendResponse;
	private SaviorListScroll infiniteFrame;

	protected override void Awake() {
		changeDataBase = GameObject.Find("Canvas").GetComponent<ChangeDataBase>();
		listPanelDbFriendResponse = GameObject.Find("Canvas").GetComponent<ListPanelDbFriendResponse>();
	}

	public void Init(SaviorListScroll frame, int id) {
		this.infiniteFrame = frame;
		this.sid = id;
	}

	public void OnButtonTap2() {
		if(infiniteFrame != null) {
			infiniteFrame.OnBtnTap(sid);
		}
	}

	public void ReleaseBtnTap() {
		changeDataBase.FriendReleasePage1();
	}

	public void OkResponseBtnTap() {
		listPanelDbFriendResponse.DialogChangeOnePattern();
		changeDataBase.FriendUnapprovedDetailPage1();
	}

	public void NgResponseBtnTap() {
		listPanelDbFriendResponse.DialogChangeOnePattern();
		changeDataBase.FriendUnapprovedDetailPage3();
	}

	public void NgRequestBtnTap() {
		listPanelDbFriendResponse.DialogChangeOnePattern();
		changeDataBase.FriendApplyingDetailPage1();
	}

	public void OkRequestBtnTap() {
		changeDataBase.FriendSearchApplicationDetailPage();
	}
}
