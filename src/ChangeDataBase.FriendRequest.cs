/*
 * Switches the friend screens for received requests (Unapproved), sent requests (Applying) and
 * user search by turning sets of panels on and off, and starts the list loads and request
 * coroutines on the scroll components looked up by name. The list pages pass
 * FriendResponseDetailPage or FriendRequestDetailPage to the scroll Init calls as callbacks, so a
 * chosen row comes back here as a Hashtable. Each confirm-then-execute pair runs in two steps. The
 * first method lays out the whole screen and shows a Base1 panel. The second only swaps Base1 for
 * Base2 inside the dialog layer and starts the coroutine, so it expects the first to have run. The
 * shared CountOn field decides whether the next Unapproved or Applying list switch happens at once
 * (0) or behind a black fade (otherwise).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ChangeDataBase : OHBehaviour
{
	//FriendRelease画面のゲームオブジェクトを閉じる
	public void FriendReleaseEndPage()
	{
		// Hides the dialog layer and the friend dialog subpanels listed here but leaves the main
		// screen panels alone, so the list behind the dialog stays visible. Resetting CountOn to 0
		// makes the next FriendUnapprovedPage or FriendApplyingPage call switch without a fade.
		Dialog_Panel.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		Release_Base1.SetActive(false);
		Release_Base2.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		CountOn = 0;
	}
	
	//FriendUnapprovedからFriendMainPanelのUnapprovedPanelに変移する処理
	public void FriendUnapprovedPage()
	{
		//フレンド全員に共通している画像やテキストをどのゲームオブジェクトに変更したかを識別し、ゲームオブジェクトの位置移動を行う関数
		FriendMemberValue(UnapprovedBase_Panel);
		// CountOn is set to 1 by the list, detail and search pages in this file and to 0 by the
		// close, confirm and execute methods. With 0 the panels switch at once; any other value
		// sends the same switch through the fade branch below, so both branches must be kept
		// applying identical panel states.
		if(CountOn == 0) //パネル遷移が初回の場合
		{
			// FriendMainPage is registered with GameManager.SetBack before any panel changes, in
			// both branches.
			GameManager.SetBack(FriendMainPage);
			BG_Panel.SetActive(true);
			Main_Panel.SetActive(true);
			MainBody_Panel.SetActive(true);
			MainHeader_Panel.SetActive(true);
			MainFooter_Panel.SetActive(true);
			MenuFooter_Panel.SetActive(true);
			DBMenu_Panel.SetActive(false);
			Achievement_Panel.SetActive(false);
			Present_Panel.SetActive(false);
			Notification_Panel.SetActive(false);
			Savior_Panel.SetActive(false);
			Equipment_Panel.SetActive(false);
			Item_Panel.SetActive(false);
			Possession_Panel.SetActive(false);
			Memorial_Panel.SetActive(false);
			SupportMenu_Panel.SetActive(false);
			User_Panel.SetActive(false);
			Friend_Panel.SetActive(true);
			FriendMain_Panel.SetActive(false);
			FriendList_Panel.SetActive(false);
			Unapproved_Panel.SetActive(true);
			UnapprovedBase_Panel.SetActive(true);
			Applying_Panel.SetActive(false);
			Search_Panel.SetActive(false);
			Credit_Panel.SetActive(false);
			Agreement_Panel.SetActive(false);
			Help_Panel.SetActive(false);
			Support_Panel.SetActive(false);
			// TransferGuid_Panel is the only panel in this file checked for null, so it may be
			// left unassigned; every other panel reference must be set, or SetActive throws a
			// NullReferenceException.
			if(TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(false);
			}
			PrivacyPolicy_Panel.SetActive(false);
			SortDialog_Panel.SetActive(false);
			Dialog_Panel.SetActive(false);

			//フレンド機能に表示する項目を初期化し、ステータスバーを戻す関数
			SaviorFunction.FriendTextInit();
			
			// From here on, a repeat call of this page or of FriendApplyingPage takes the fade
			// branch until something resets CountOn to 0.
			CountOn = 1;
			// GameObject.Find skips inactive objects, so this lookup has to stay after the panels
			// above are switched on; if no active object has this name, Find returns null and
			// GetComponent throws. FriendResponseDetailPage becomes the handler for a chosen row.
			GameObject.Find("UnapprovedListContent").GetComponent<FriendResponseDbScroll>().Init(FriendResponseDetailPage);
		}
		else //初回以外の遷移の場合
		{
			// The same panel states as the first branch are applied inside the fade-out callback,
			// so the switch happens while the screen is black. CountOn is not changed until that
			// callback runs, so a second call during the fade also lands in this branch.
			ScreenFadeManager fadeManager =  ScreenFadeManager.Instance;
			fadeManager.FadeOut(1.0f, Color.black, delegate {
				GameManager.SetBack(FriendMainPage);
				BG_Panel.SetActive(true);
				Main_Panel.SetActive(true);
				MainBody_Panel.SetActive(true);
				MainHeader_Panel.SetActive(true);
				MainFooter_Panel.SetActive(true);
				MenuFooter_Panel.SetActive(true);
				DBMenu_Panel.SetActive(false);
				Achievement_Panel.SetActive(false);
				Present_Panel.SetActive(false);
				Notification_Panel.SetActive(false);
				Savior_Panel.SetActive(false);
				Equipment_Panel.SetActive(false);
				Item_Panel.SetActive(false);
				Possession_Panel.SetActive(false);
				Memorial_Panel.SetActive(false);
				SupportMenu_Panel.SetActive(false);
				User_Panel.SetActive(false);
				Friend_Panel.SetActive(true);
				FriendMain_Panel.SetActive(false);
				FriendList_Panel.SetActive(false);
				Unapproved_Panel.SetActive(true);
				UnapprovedBase_Panel.SetActive(true);
				Applying_Panel.SetActive(false);
				Search_Panel.SetActive(false);
				Credit_Panel.SetActive(false);
				Agreement_Panel.SetActive(false);
				Help_Panel.SetActive(false);
				Support_Panel.SetActive(false);
				if(TransferGuid_Panel != null)
				{
					TransferGuid_Panel.SetActive(false);
				}
				PrivacyPolicy_Panel.SetActive(false);
				SortDialog_Panel.SetActive(false);
				Dialog_Panel.SetActive(false);
				SaviorFunction.FriendTextInit();

				CountOn = 1;
				GameObject.Find("UnapprovedListContent").GetComponent<FriendResponseDbScroll>().Init(FriendResponseDetailPage);
				
				// Fades back in once panels and list are set up; the empty callback means nothing
				// runs after the fade-in.
				fadeManager.FadeIn(1.0f, Color.black, delegate {  });
			} );
		}
	}

	//リストの中の内容をタップした際にフレンド情報の詳細パネルに遷移する処理
	public void FriendResponseDetailPage(Hashtable friendData)
	{
		// Receives the Hashtable that the Unapproved list's scroll hands to the callback given in
		// FriendUnapprovedPage. It keeps the Unapproved list visible underneath and opens
		// Dialog_Panel with FriendDetail_Panel, hiding the release, unapproved, applying and
		// search dialogs. Unlike the list pages, it calls neither FriendMemberValue nor
		// GameManager.SetBack.
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(true);
		FriendMain_Panel.SetActive(false);
		FriendList_Panel.SetActive(false);
		Unapproved_Panel.SetActive(true);
		Applying_Panel.SetActive(false);
		Search_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);				
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(true);
		FriendRelease_Panel.SetActive(false);
		Release_Base1.SetActive(false);
		Release_Base2.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);

		//ネタバレ無しでフレンドパネルを表示する為の処理
		CountOn = 1;
		// FriendMainPanel is taken from this same GameObject. Mode 1 is used for rows from the
		// Unapproved list, and FriendRequestDetailPage passes 2 for the Applying list, so each
		// number must stay paired with its list.
		GetComponent<FriendMainPanel>().Init(friendData, 1);
	}

	//Release承認対象フレンド詳細（Unapproved）を表示
	public void FriendUnapprovedFriendPage(Hashtable responseFriendData)
	{
		// Returns to the Unapproved list with the dialog layer closed and CountOn back at 0. It
		// does not re-initialise the list or call SaviorFunction.FriendTextInit, unlike
		// FriendUnapprovedPage.
		GameManager.SetBack(FriendMainPage);

		FriendMemberValue(UnapprovedBase_Panel);
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(true);
		FriendMain_Panel.SetActive(false);
		FriendList_Panel.SetActive(false);
		Unapproved_Panel.SetActive(true);
		UnapprovedBase_Panel.SetActive(true);
		Applying_Panel.SetActive(false);
		Search_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		Dialog_Panel.SetActive(false);
		
		// With 0, a following FriendUnapprovedPage call switches without a fade.
		CountOn = 0;
	}

	//FriendMainPanelのUnapproved（承認依頼を受信する画面）から、承認モード（契約）に必要なゲームオブジェクトの位置を変更
	public void FriendUnapprovedDetailPage1()
	{
		// Approval step one: lays out the Unapproved screen, then opens UnapprovedDetail_Panel
		// with Approval_Base1 as the only active one of the four Approval and Refuse bases.
		// FriendUnapprovedDetailPage2 then swaps it for Approval_Base2 and sends the response.
		FriendMemberValue(UnapprovedBase_Panel);
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(true);
		FriendMain_Panel.SetActive(false);
		FriendList_Panel.SetActive(false);
		Unapproved_Panel.SetActive(true);
		UnapprovedBase_Panel.SetActive(true);
		Applying_Panel.SetActive(false);
		Search_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		// The detail dialog opened by FriendResponseDetailPage is hidden, so the approval dialog
		// takes its place inside the same Dialog_Panel.
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(true);
		Approval_Base1.SetActive(true);
		Approval_Base2.SetActive(false);
		Refuse_Base1.SetActive(false);
		Refuse_Base2.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);

		CountOn = 0;
	}

	//承認モードの契約を行った時の処理
	public void FriendUnapprovedDetailPage2(List<Hashtable> friendList)
	{
		// Touches only the dialog layer and relies on FriendUnapprovedDetailPage1 having already
		// laid out the main screen. The given list is passed unchanged to the coroutine.
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(true);
		Approval_Base1.SetActive(false);
		Approval_Base2.SetActive(true);
		Refuse_Base1.SetActive(false);
		Refuse_Base2.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		
		CountOn = 0;
	
		// The coroutine is started on this ChangeDataBase, not on the scroll component, so it
		// stops if this GameObject is deactivated or destroyed. UnapprovedListContent must still
		// be active when Find runs here.
		StartCoroutine(GameObject.Find("UnapprovedListContent").GetComponent<FriendResponseDbScroll>().ExecFriendResponse(friendList, 1)); //1は承認時、0はキャンセル時
	}

	//承認モード（削除）のFriendUnapprovedDetail画面に遷移する処理
	public void FriendUnapprovedDetailPage3()
	{
		// Refusal step one: the same screen layout as FriendUnapprovedDetailPage1, but
		// Refuse_Base1 is the only active base. FriendUnapprovedDetailPage4 follows and switches
		// to Refuse_Base2.
		FriendMemberValue(UnapprovedBase_Panel);
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(true);
		FriendMain_Panel.SetActive(false);
		FriendList_Panel.SetActive(false);
		Unapproved_Panel.SetActive(true);
		UnapprovedBase_Panel.SetActive(true);
		Applying_Panel.SetActive(false);
		Search_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(true);
		Approval_Base1.SetActive(false);
		Approval_Base2.SetActive(false);
		Refuse_Base1.SetActive(true);
		Refuse_Base2.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		
		CountOn = 0;
	}

	//承認モード（削除）で削除を実行した場合の処理
	public void FriendUnapprovedDetailPage4(List<Hashtable> friendList)
	{
		// Dialog-layer-only counterpart of FriendUnapprovedDetailPage2, so
		// FriendUnapprovedDetailPage3 must have run first to set up the main screen and hide
		// FriendDetail_Panel.
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(true);
		Approval_Base1.SetActive(false);
		Approval_Base2.SetActive(false);
		Refuse_Base1.SetActive(false);
		Refuse_Base2.SetActive(true);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		
		CountOn = 0;
		Debug.Log("断るボタン押下");
	
		// This is the same call as in FriendUnapprovedDetailPage2; the second argument, 0 here and
		// 1 there, is the only difference between the two executions.
		StartCoroutine(GameObject.Find("UnapprovedListContent").GetComponent<FriendResponseDbScroll>().ExecFriendResponse(friendList, 0)); //1は承認時、0はキャンセル時
	}

	//FriendUnapprovedDetail画面でこれ以上登録出来ない旨を表示
	public void FriendUnapprovedErrorPage()
	{
		// Swaps the detail dialogs for UnapprovedError_Panel inside the already open Dialog_Panel.
		// CountOn and the main screen panels are left unchanged, so FriendUnapprovedErrorEndPage
		// can return to the list exactly as it was.
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(true);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}

	//追加出来ない旨のパネルを閉じFriendUnapprovedに戻す
	public void FriendUnapprovedErrorEndPage()
	{
		// Closes the dialog layer but does not touch the main screen panels or the Approval and
		// Refuse bases. Those bases are set again by the next FriendUnapprovedDetailPage1 or
		// FriendUnapprovedDetailPage3 call. CountOn 0 makes the next list switch immediate.
		Dialog_Panel.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		CountOn = 0;
	}
	
	//FriendMainPanelのApplying（承認依頼を送信する画面）に遷移する処理
	public void FriendApplyingPage()
	{
		// Mirror of FriendUnapprovedPage for sent requests. ApplyingBase_Panel goes to
		// FriendMemberValue before either branch, and Applying_Panel is shown in place of
		// Unapproved_Panel.
		FriendMemberValue(ApplyingBase_Panel);
		if(CountOn == 0) //パネル遷移が初回の場合
		{
			GameManager.SetBack(FriendMainPage);
			BG_Panel.SetActive(true);
			Main_Panel.SetActive(true);
			MainBody_Panel.SetActive(true);
			MainHeader_Panel.SetActive(true);
			MainFooter_Panel.SetActive(true);
			MenuFooter_Panel.SetActive(true);
			DBMenu_Panel.SetActive(false);
			Achievement_Panel.SetActive(false);
			Present_Panel.SetActive(false);
			Notification_Panel.SetActive(false);
			Savior_Panel.SetActive(false);
			Equipment_Panel.SetActive(false);
			Item_Panel.SetActive(false);
			Possession_Panel.SetActive(false);
			Memorial_Panel.SetActive(false);
			SupportMenu_Panel.SetActive(false);
			User_Panel.SetActive(false);
			Friend_Panel.SetActive(true);
			FriendMain_Panel.SetActive(false);
			FriendList_Panel.SetActive(false);
			Unapproved_Panel.SetActive(false);
			Applying_Panel.SetActive(true);
			ApplyingBase_Panel.SetActive(true);
			Search_Panel.SetActive(false);
			Credit_Panel.SetActive(false);
			Agreement_Panel.SetActive(false);
			Help_Panel.SetActive(false);
			Support_Panel.SetActive(false);
			if(TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(false);
			}
			PrivacyPolicy_Panel.SetActive(false);
			SortDialog_Panel.SetActive(false);
			Dialog_Panel.SetActive(false);
			
			//フレンド機能に表示する項目を初期化し、ステータスバーを戻す関数
			SaviorFunction.FriendTextInit();
			
			CountOn = 1;
			// ApplyingListContent must be active when Find runs, so this line stays after the
			// panel activations. FriendRequestDetailPage becomes the handler for a chosen row.
			GameObject.Find("ApplyingListContent").GetComponent<FriendRequestDbScroll>().Init(FriendRequestDetailPage);
		}
		else //初回以外の遷移の場合
		{
			// As in FriendUnapprovedPage, the panel switch and CountOn = 1 happen only inside the
			// fade-out callback.
			ScreenFadeManager fadeManager =  ScreenFadeManager.Instance;
			fadeManager.FadeOut(1.0f, Color.black, delegate {
				GameManager.SetBack(FriendMainPage);
				BG_Panel.SetActive(true);
				Main_Panel.SetActive(true);
				MainBody_Panel.SetActive(true);
				MainHeader_Panel.SetActive(true);
				MainFooter_Panel.SetActive(true);
				MenuFooter_Panel.SetActive(true);
				DBMenu_Panel.SetActive(false);
				Achievement_Panel.SetActive(false);
				Present_Panel.SetActive(false);
				Notification_Panel.SetActive(false);
				Savior_Panel.SetActive(false);
				Equipment_Panel.SetActive(false);
				Item_Panel.SetActive(false);
				Possession_Panel.SetActive(false);
				Memorial_Panel.SetActive(false);
				SupportMenu_Panel.SetActive(false);
				User_Panel.SetActive(false);
				Friend_Panel.SetActive(true);
				FriendMain_Panel.SetActive(false);
				FriendList_Panel.SetActive(false);
				Unapproved_Panel.SetActive(false);
				Applying_Panel.SetActive(true);
				ApplyingBase_Panel.SetActive(true);
				Search_Panel.SetActive(false);
				Credit_Panel.SetActive(false);
				Agreement_Panel.SetActive(false);
				Help_Panel.SetActive(false);
				Support_Panel.SetActive(false);
				if(TransferGuid_Panel != null)
				{
					TransferGuid_Panel.SetActive(false);
				}
				PrivacyPolicy_Panel.SetActive(false);
				SortDialog_Panel.SetActive(false);
				Dialog_Panel.SetActive(false);
				SaviorFunction.FriendTextInit();
				
				CountOn = 1;
				GameObject.Find("ApplyingListContent").GetComponent<FriendRequestDbScroll>().Init(FriendRequestDetailPage);
				
				fadeManager.FadeIn(1.0f, Color.black, delegate {  });
			} );
		}
	}

	//リストの中のFriendRequest対象を選択した際にFriendMainPanelのApplyingDetailに遷移する処理（単体）
	public void FriendRequestDetailPage(Hashtable friendData)
	{
		// Receives the Hashtable from the Applying list's scroll callback. It keeps that list
		// visible and opens FriendDetail_Panel in the dialog layer.
		FriendMemberValue(ApplyingBase_Panel);
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(true);
		FriendMain_Panel.SetActive(false);
		FriendList_Panel.SetActive(false);
		Unapproved_Panel.SetActive(false);
		Applying_Panel.SetActive(true);
		ApplyingBase_Panel.SetActive(true);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);				
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(true);
		FriendRelease_Panel.SetActive(false);
		Release_Base1.SetActive(false);
		Release_Base2.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		// Applying_Base1 is made active even though ApplyingDetail_Panel itself stays hidden here.
		Applying_Base1.SetActive(true);
		Applying_Base2.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);

		//ネタバレ無しでフレンドパネルを表示する為の処理
		CountOn = 1;
		// Mode 2 marks data from the Applying list; FriendResponseDetailPage uses 1 for the
		// Unapproved list.
		GetComponent<FriendMainPanel>().Init(friendData, 2);

	}

	//申請画面から確認画面に遷移する際の処理
	public void FriendApplyingDetailPage1()
	{
		// Confirm step for sending a request: the same main layout as FriendRequestDetailPage, but
		// the dialog shows ApplyingDetail_Panel with Applying_Base1 instead of FriendDetail_Panel.
		// FriendApplyingDetailPage2 then switches to Applying_Base2 and sends.
		FriendMemberValue(ApplyingBase_Panel);
		BG_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(true);
		FriendMain_Panel.SetActive(false);
		FriendList_Panel.SetActive(false);
		Unapproved_Panel.SetActive(false);
		Applying_Panel.SetActive(true);
		ApplyingBase_Panel.SetActive(true);
		Search_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(true);
		Applying_Base1.SetActive(true);
		Applying_Base2.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);

		CountOn = 0;
	}

	//FriendRequestの登録処理を実行
	public void FriendApplyingDetailPage2(Hashtable friendData)
	{	
		// Touches only the dialog layer, so FriendApplyingDetailPage1 must have run first. Unlike
		// the Unapproved execute steps, it sends a single friend's Hashtable rather than a list.
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(true);
		Applying_Base1.SetActive(false);
		Applying_Base2.SetActive(true);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		// Unity runs a coroutine up to its first yield inside StartCoroutine, so that first part
		// runs before CountOn is reset below. ApplyingListContent must be active for Find to
		// return it.
		StartCoroutine(GameObject.Find("ApplyingListContent").GetComponent<FriendRequestDbScroll>().ExecFriendRequest(friendData));
		CountOn = 0;
	}

	//ApplyingDetailPageの閉じる部分を一律処理化
	public void FriendApplyingDetailEndPage()
	{
		// Closes the applying dialog and turns off both Applying bases, which
		// FriendRequestDetailPage and FriendApplyingDetailPage1 switch on again. The main screen
		// panels stay as they are, and CountOn 0 makes the next FriendApplyingPage switch
		// immediate.
		ApplyingDetail_Panel.SetActive(false);
		Dialog_Panel.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		Applying_Base1.SetActive(false);
		Applying_Base2.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(false);
		CountOn = 0;
	}

	//FriendMainPanelのSearch（ユーザー検索機能）に遷移する処理
	public void FriendSearchPage()
	{
		// Unlike the Unapproved and Applying pages, this one always fades, whatever CountOn holds,
		// and loads no list. FriendMemberValue gets Search_Panel before the fade starts, while the
		// old panels are still showing.
		ScreenFadeManager fadeManager =  ScreenFadeManager.Instance;
		FriendMemberValue(Search_Panel);
		fadeManager.FadeOut(1.0f, Color.black, delegate {
			GameManager.SetBack(FriendMainPage);
			BG_Panel.SetActive(true);
			Main_Panel.SetActive(true);
			MainBody_Panel.SetActive(true);
			MainHeader_Panel.SetActive(true);
			MainFooter_Panel.SetActive(true);
			MenuFooter_Panel.SetActive(true);
			DBMenu_Panel.SetActive(false);
			Achievement_Panel.SetActive(false);
			Present_Panel.SetActive(false);
			Notification_Panel.SetActive(false);
			Savior_Panel.SetActive(false);
			Equipment_Panel.SetActive(false);
			Item_Panel.SetActive(false);
			Possession_Panel.SetActive(false);
			Memorial_Panel.SetActive(false);
			SupportMenu_Panel.SetActive(false);
			User_Panel.SetActive(false);
			Friend_Panel.SetActive(true);
			FriendMain_Panel.SetActive(false);
			FriendList_Panel.SetActive(false);
			Unapproved_Panel.SetActive(false);
			Applying_Panel.SetActive(false);
			Search_Panel.SetActive(true);
			// Every visit opens Search_Panel with SearchID_Panel shown and SearchFriend_Panel
			// hidden, whatever sub-view was showing before.
			SearchID_Panel.SetActive(true);
			SearchFriend_Panel.SetActive(false);
			Credit_Panel.SetActive(false);
			Agreement_Panel.SetActive(false);
			Help_Panel.SetActive(false);
			Support_Panel.SetActive(false);
			if(TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(false);
			}
			PrivacyPolicy_Panel.SetActive(false);
			SortDialog_Panel.SetActive(false);
			Dialog_Panel.SetActive(false);
			SearchFriend_Panel.SetActive(false);
			SaviorFunction.FriendTextInit();
			
			// This method never reads CountOn, so setting it to 1 only makes later
			// FriendUnapprovedPage and FriendApplyingPage calls take their fade branch.
			CountOn = 1;
			fadeManager.FadeIn(1.0f, Color.black, delegate {  });
		} );
	}
}
