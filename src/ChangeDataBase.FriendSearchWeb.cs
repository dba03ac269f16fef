/*
 * Switches the game's menu screens by turning panels on and off with SetActive: full-screen pages
 * set the background, the main frame and one content panel, while dialog pages set Dialog_Panel
 * plus one inner panel and its bases, and each matching End method hides them again. The friend
 * detail page hands the friend Hashtable to FriendMainPanel.Init. The credit, agreement, help,
 * support, transfer-guide and privacy pages resize the "MainTxts" object and open a WebView over
 * it through ShowWebView, and their End methods destroy the object named "WebViewObject". The sell
 * dialog passes its data to SellPanel.Init and, for items, queries the item or awake-material row
 * to fill the name, price and possession texts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public partial class ChangeDataBase : OHBehaviour
{
	//フレンド検索詳細画面
	public void FriendSearchDetailPage( Hashtable friendData ) {
		// Called with Search_Panel before any panel is toggled, so it runs while the previous
		// screen's panels are still in their old state.
		FriendMemberValue(Search_Panel);

		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		// Every main content panel is named here, and only Friend_Panel and Search_Panel stay on;
		// a content panel left out of this list keeps whatever state the previous screen gave it.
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
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		// TransferGuid_Panel is the only panel checked for null, so this page still works when it
		// is unassigned; any other unassigned panel here would stop the method with an exception.
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		// The detail popup is the only inner panel shown in the friend dialog; both release bases
		// are hidden so no release content shows through.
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
		
		// Among the pages here, CountOn is 1 only on this friend detail page; the web-view pages
		// set it to 0.
		CountOn = 1;

		// Init runs after every panel has been set, so it sees the final active state; the second
		// argument is the literal 3.
		GetComponent<FriendMainPanel>().Init(friendData, 3);

	}
	//フレンド一致ボタン遷移画面
	public void FriendSearchFriendPage1(){
		// Only this one panel is switched on, on top of whatever is showing;
		// FriendSearchFriendEndPage and FriendSearchApplicationDetailPage2 switch it off again.
		SearchFriend_Panel.SetActive(true);
	}
	//フレンド申請確認ボタン遷移画面
	public void FriendSearchApplicationDetailPage(){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		// This confirmation dialog and FriendSearchApplicationDetailPage2 differ only in which
		// application base is active: Application_Base1 here.
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(true);
		Application_Base1.SetActive(true);
		Application_Base2.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}
	//フレンド申請確認ボタン遷移画面
	public void FriendSearchApplicationDetailPage2(){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(true);
		// The second variant shows Application_Base2 instead and also closes SearchFriend_Panel,
		// so the match-button screen does not remain behind the dialog.
		Application_Base1.SetActive(false);
		Application_Base2.SetActive(true);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		//一致ボタン画面を削除
		SearchFriend_Panel.SetActive(false);
	}
	/// <summary>
	/// Closes the dialog layer and the friend, application, error and support panels.
	/// Savior_Panel2, Memorial_Panel2 and FriendDetail_Panel are left as they are; each dialog
	/// opener here sets those itself.
	/// </summary>
	public void FriendSearchApplicationDetailEndPage(){
		Dialog_Panel.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		Application_Base1.SetActive(false);
		Application_Base2.SetActive(false);
		SearchError_Panel.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}
	//SearchFriend画面削除
	public void FriendSearchFriendEndPage(){
		// Only SearchFriend_Panel changes; the search page behind it stays as it was.
		SearchFriend_Panel.SetActive(false);
	}
	//フレンド申請エラー（申請中）
	public void FriendSearchErrorPage1(){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		// The four error pages set the same panels and differ only in which of the four error
		// bases is on. Exactly one base is active in each: PresenceError here (already applying),
		// SettledError (already friends), OneselfError (own ID) and OverError (friend limit).
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(true);
		PresenceError_Base.SetActive(true);
		SettledError_Base.SetActive(false);
		OneselfError_Base.SetActive(false);
		OverError_Base.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}
	//フレンド申請エラー（フレンド済み）
	public void FriendSearchErrorPage2(){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(true);
		PresenceError_Base.SetActive(false);
		// Already-friends case: SettledError_Base is the only error base on.
		SettledError_Base.SetActive(true);
		OneselfError_Base.SetActive(false);
		OverError_Base.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}
	//フレンド申請エラー（本人）
	public void FriendSearchErrorPage3(){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(true);
		PresenceError_Base.SetActive(false);
		SettledError_Base.SetActive(false);
		// Own-ID case: OneselfError_Base is the only error base on.
		OneselfError_Base.SetActive(true);
		OverError_Base.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}
	//フレンド上限エラー（フレンド上限）
	public void FriendSearchErrorPage4(){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(true);
		FriendDetail_Panel.SetActive(false);
		FriendRelease_Panel.SetActive(false);
		UnapprovedDetail_Panel.SetActive(false);
		UnapprovedError_Panel.SetActive(false);
		ApplyingDetail_Panel.SetActive(false);
		ApplicationDetail_Panel.SetActive(false);
		SearchError_Panel.SetActive(true);
		PresenceError_Base.SetActive(false);
		SettledError_Base.SetActive(false);
		OneselfError_Base.SetActive(false);
		// Friend-limit case: OverError_Base is the only error base on.
		OverError_Base.SetActive(true);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		
	}
	//エラー画面削除
	public void FriendSearchErrorEndPage(){
		// Also turns all four error bases off, so no base is left active when the dialog closes.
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
		PresenceError_Base.SetActive(false);
		SettledError_Base.SetActive(false);
		OneselfError_Base.SetActive(false);
		OverError_Base.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		
	}
	//フレンド詳細ポップアップ削除
	public void FriendDetailEndPage(){
		// Only the friend dialog and the dialog layer are hidden; inner panels keep their flags
		// until the next opener sets them.
		Friend_Panel2.SetActive(false);
		Dialog_Panel.SetActive(false);
	}
	
	//全て受け取るボタン遷移画面
	public void AllReceivePage( ){
		// Toggles this single panel and no others, both when opening here and when closing in
		// AllReceiveEndPage.
		AllReceive_Panel.SetActive(true);
	}
	
	//全て受け取る画面削除
	public void AllReceiveEndPage(){
		AllReceive_Panel.SetActive(false);
	}

	//思い出動画を解放するボタン遷移画面
	public void MemorialMovieUnLockPage( ){
		//DialogPanel
		Dialog_Panel.SetActive(true);
		// Memorial_Panel2 and its MovieUnLock_Panel are the only inner panels on; Friend_Panel2 is
		// hidden, unlike in the friend dialogs.
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(true);
		MovieUnLock_Panel.SetActive(true);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
		
	}

	//思い出動画を解放するボタン削除
	public void MemorialMovieUnLockEndPage(){
		// Turns the whole unlock dialog off, including MovieUnLock_Panel, so the next opener
		// starts with it hidden.
		Dialog_Panel.SetActive(false);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		MovieUnLock_Panel.SetActive(false);
		Sell_Panel.SetActive(false);
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}

	//WebView表示
	private void ShowWebView(string url){
		// The size is chosen from Screen.currentResolution, not from Screen.width, which is used
		// further down for the centre point.
		int resolutionWidth = Screen.currentResolution.width;
		GameObject mainTxts = GameObject.Find( "MainTxts" );
		// GameObject.Find returns only active objects, so when "MainTxts" is missing or inactive
		// the method returns without opening any web view.
		if(mainTxts == null){
			return;
		}
		// Width exactly 640 gives 588x722; widths 642 to 1078 give 660x816. For example, 750 gives
		// 660x816. A width of 641, or 1079 and up, leaves sizeDelta unchanged.
		if(resolutionWidth == 640){
			mainTxts.GetComponent<RectTransform>().sizeDelta = new Vector2(588f, 722f);
		}else if(641 < resolutionWidth && resolutionWidth < 1079){
			mainTxts.GetComponent<RectTransform>().sizeDelta = new Vector2(660f, 816f);
		}

		// scaleX is fixed at 1, so width and height below equal the rect's size, and the logs only
		// report values.
		float scaleX = 1f;
		Debug.Log("<color=red>scaleX:" + scaleX + "</color>");
		Debug.Log("<color=red>ShowDialog:webView:#02</color>");
		Rect bounds = mainTxts.GetComponent<RectTransform>().rect;
		Debug.Log("<color=red>Bounds:" + bounds + "</color>");
		Debug.Log("<color=red>Panel.bounds=" + bounds.x + ", " + bounds.y + ", " + bounds.width + ", " + bounds.height + "</color>");
		Debug.Log("<color=red>World position:x=" + mainTxts.transform.position.x + ", y=" + mainTxts.transform.position.y + "</color>");

		float width = bounds.width * scaleX;
		float height = bounds.height * scaleX;
		// Screen.width / 2 is integer division before the value becomes a float, so a width of
		// 1125 gives 562, not 562.5.
		float positionX = Screen.width / 2;
		float positionY = Screen.height / 2;
		Debug.Log("<color=red>width:" + width + ", height:" + height + "</color>");
		Debug.Log("<color=red>positionX:" + positionX + "positionY:" + positionY + "</color>");

		// The margins centre the rect on the screen, and the rect size is used directly as pixels.
		// Example: screen 750x1334, rect 660x816 gives positionX 375 and positionY 667, then left
		// = 375 - 330 = 45, top = 667 - 408 = 259, right = 750 - 45 - 660 = 45, bottom = 1334 -
		// 259 - 816 = 259.
		int left = (int)(positionX - width / 2d);
		int top = (int)(positionY - height / 2d);
		int right = (int)(Screen.width - left - width);
		int bottom = (int)(Screen.height - top - height);
		Debug.Log("<color=red>左:" + left + ", 上:" + top + ", 右:" + right + ", 下:" + bottom + "</color>");

		// The WebView component is taken from MainTxts itself. Init receives the four margins
		// before Load receives the URL.
		WebView webView = mainTxts.GetComponent<WebView>();
		webView.Init(left, top, right, bottom);
		webView.Load(url);
	}
	
	//クレジットボタン遷移画面
	public void CreditPage( ){
		
		// Each web page follows the same pattern: show the frame and its own panel, hide the other
		// content panels and the dialog layer, set CountOn to 0, then call ShowWebView with its
		// URL. The credit, agreement and privacy pages also keep DBMenu_Panel and DBList_Panel on.
		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(true);
		DBList_Panel.SetActive(true);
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
		Friend_Panel.SetActive(false);
		Credit_Panel.SetActive(true);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(false);
		
		CountOn = 0;
		
		// Called last because ShowWebView uses GameObject.Find, which sees only active objects, so
		// the panels must already be switched on.
		ShowWebView(CREDIT_URL);
	}
	//クレジットボタン削除
	public void CreditEndPage(){
		// Each web End method hides its own panel, then looks up "WebViewObject" by name, not
		// MainTxts, and destroys it if an active one is found. Unity's Destroy takes effect at the
		// end of the current frame.
		Credit_Panel.SetActive(false);
		GameObject webView = GameObject.Find( "WebViewObject" );
		if(webView != null){
			Destroy(webView);
		}
	}
	
	//規約ボタン遷移画面
	public void AgreementPage( ){

		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(true);
		DBList_Panel.SetActive(true);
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
		Friend_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(true);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(false);
		
		CountOn = 0;
		
		// Same flow as the credit page, using AGREEMENT_URL.
		ShowWebView(AGREEMENT_URL);
	}
	//規約ボタン削除
	public void AgreementEndPage(){
		Agreement_Panel.SetActive(false);
		GameObject webView = GameObject.Find( "WebViewObject" );
		if(webView != null){
			Destroy(webView);
		}
	}
	
	//ヘルプボタン遷移画面
	public void HelpPage( ){
		
		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(true);
		DBList_Panel.SetActive(true);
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
		Friend_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(true);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(false);
		
		CountOn = 0;
		
		// Same flow as the credit page, using HELPS_URL.
		ShowWebView(HELPS_URL);
	}
	//ヘルプボタン削除
	public void HelpEndPage(){
		Help_Panel.SetActive(false);
		GameObject webView = GameObject.Find( "WebViewObject" );
		if(webView != null){
			Destroy(webView);
		}
	}
	
	
	//お問い合わせボタン遷移画面
	public void SupportPage( ){
	
		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		// Unlike the credit, agreement and privacy pages, the support page hides DBMenu_Panel and
		// DBList_Panel and shows SupportMenu_Panel instead.
		DBMenu_Panel.SetActive(false);
		DBList_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		Memorial_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(true);
		User_Panel.SetActive(false);
		Friend_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(true);
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(false);
		
		CountOn = 0;
		
		ShowWebView(SUPPORT_URL);
	}
	//お問い合わせボタン削除
	public void SupportEndPage(){
		Support_Panel.SetActive(false);
		GameObject webView = GameObject.Find( "WebViewObject" );
		if(webView != null){
			Destroy(webView);
		}
	}
	
	//引継ぎガイドボタン遷移画面
	public void TransferGuidPage( ){
		
		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		// The transfer guide sits inside User_Panel: Transfer_Panel and MainImg_Panel are on,
		// while UserMenu_Panel, InfoView_Panel and Setting_Panel are off. Memorial_Panel and
		// DBList_Panel are not set here and keep their previous state.
		DBMenu_Panel.SetActive(false);
		Achievement_Panel.SetActive(false);
		Present_Panel.SetActive(false);
		Notification_Panel.SetActive(false);
		Savior_Panel.SetActive(false);
		Equipment_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		Possession_Panel.SetActive(false);
		SupportMenu_Panel.SetActive(false);
		User_Panel.SetActive(true);
		UserMenu_Panel.SetActive(false);
		InfoView_Panel.SetActive(false);
		Setting_Panel.SetActive(false);
		Transfer_Panel.SetActive(true);
		MainImg_Panel.SetActive(true);
		Friend_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null){
			// The guide panel is switched on only when it is assigned; ShowWebView still runs
			// either way.
			TransferGuid_Panel.SetActive(true);
		}
		PrivacyPolicy_Panel.SetActive(false);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(false);

		CountOn = 0;

		ShowWebView(TRANSFERGUID_URL);
	}
	//引継ぎガイドボタン削除
	public void TransferGuidEndPage(){
		// Uses the same null check as the openers, so closing works without the guide panel.
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		GameObject webView = GameObject.Find( "WebViewObject" );
		if(webView != null){
			Destroy(webView);
		}
	}
	
	//プライバシーポリシー遷移画面
	public void PrivacyPolicyPage( ){
		
		BG_Panel.SetActive(true);
		
		//MainPanel
		Main_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		DBMenu_Panel.SetActive(true);
		DBList_Panel.SetActive(true);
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
		Friend_Panel.SetActive(false);
		Credit_Panel.SetActive(false);
		Agreement_Panel.SetActive(false);
		Help_Panel.SetActive(false);
		Support_Panel.SetActive(false);
		if(TransferGuid_Panel != null){
			TransferGuid_Panel.SetActive(false);
		}
		PrivacyPolicy_Panel.SetActive(true);
		SortDialog_Panel.SetActive(false);
		
		//DialogPanel
		Dialog_Panel.SetActive(false);
		
		CountOn = 0;
		
		// Same flow as the credit page, using POLICY_URL.
		ShowWebView(POLICY_URL);
	}
	//プライバシーポリシー削除
	public void PrivacyPolicyEndPage(){
		PrivacyPolicy_Panel.SetActive(false);
		GameObject webView = GameObject.Find( "WebViewObject" );
		if(webView != null){
			Destroy(webView);
		}
	}

	//売却ボタン遷移画面
	public void SellMainPage(Hashtable sellData, OHDefines.DataType type, Action endCallback) {

		// Opens the sell dialog on its main step, with the confirmation and end steps hidden.
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		
		Sell_Panel.SetActive(true);
		SellMain_Panel.SetActive(true);
		SellConfirmation_Panel.SetActive(false);
		SellEnd_Panel.SetActive(false);
		
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);

		Debug.Log("<color=yellow>" + type.ToString() + "</color>");
		// SellPanel.Init receives the data, type and end callback before the item texts below are
		// filled.
		GetComponent<SellPanel>().Init(sellData, type, endCallback);

		// Only the Item type fills the name, price and possession texts here; other types leave
		// them unchanged.
		if(type == OHDefines.DataType.Item)
		{
			// sellData must hold a bool under "is_awake", or the cast throws. False reads the
			// get_item table by item_id, and true reads get_awake_material by awake_material_id.
			// The condition string is built by concatenation, for example "item_id = 12".
			if(((bool)sellData["is_awake"]) == false)
			{
				itemData = GameManager.GetSql("get_item", "item_id = " + sellData["item_id"]);
				// Takes the first returned row; an empty result fails at index 0 before any text
				// changes.
				itemMst = (Hashtable)itemData[0]["item_mst"];
				Item_Txt_text.text = itemMst["item_name"].ToString();
				// The price is parsed from its string form and kept in salePrice, and a
				// non-numeric value throws FormatException.
				salePrice = int.Parse(itemMst["price"].ToString());
				Price_Txt2_text.text = salePrice.ToString();
				Possession_Txt2_text.text = itemData[0]["num"].ToString();
				// Writes the flag into the Hashtable returned by the query, so code that later
				// reads itemMst can tell which table it came from.
				itemMst["is_awake"] = false;
			}
			else
			{
				itemData = GameManager.GetSql("get_awake_material", "awake_material_id = " + sellData["awake_material_id"]);
				itemMst = (Hashtable)itemData[0]["awake_material_mst"];
				Item_Txt_text.text = itemMst["awake_material_name"].ToString();
				salePrice = int.Parse(itemMst["price"].ToString());
				Price_Txt2_text.text = salePrice.ToString();
				Possession_Txt2_text.text = itemData[0]["num"].ToString();
				// The awake branch does the same as the item branch but sets the flag to true.
				itemMst["is_awake"] = true;
			}
		}
	}
	//売却画面に戻る
	public void BackSellMainPage() {
		// Restores the same panel state as SellMainPage without calling SellPanel.Init or
		// requerying, so the texts and salePrice from the last SellMainPage call stay as they
		// were.
		Dialog_Panel.SetActive(true);
		Savior_Panel2.SetActive(false);
		Memorial_Panel2.SetActive(false);
		
		Sell_Panel.SetActive(true);
		SellMain_Panel.SetActive(true);
		SellConfirmation_Panel.SetActive(false);
		SellEnd_Panel.SetActive(false);
		
		User_Panel2.SetActive(false);
		Friend_Panel2.SetActive(false);
		TransferBase_Panel.SetActive(false);
		SupportDialog_Panel.SetActive(false);
	}

}
