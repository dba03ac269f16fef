/*
 * Builds and drives the database menu screen. Start looks up scene objects by name into fields,
 * caches their Text components, then reads the stored back-navigation key and opens the matching
 * page through the ChangeDataBase found on SelectScripts. Update reveals text one character at a
 * time and shows or hides the 3D unit view depending on whether a help panel is open. DBMenuPage
 * waits for GameManager.Reload and then switches the panels to the menu layout. The remaining
 * helpers load achievement sprites, turn sale input into a total price, and handle achievement
 * reward responses.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class ChangeDataBase : OHBehaviour
{

	/// <summary>
	/// Unity's GameObject.Find returns only active objects, so every lookup here has to run while
	/// its panel is still active. DBMenuPageCr and the other pages deactivate many of these panels
	/// later, and a later Find would then return null.
	/// </summary>
	void Start()
	{
		//BGPanel
		BG_Panel = GameObject.Find("BGPanel");

		//MainPanel
		Main_Panel = GameObject.Find("MainPanel");

		//MainBodyPanel
		MainBody_Panel = GameObject.Find("MainBodyPanel");

		//MainHeaderPanel3
		MainHeader_Panel = GameObject.Find("MainHeaderPanel3");

		//MainFooterPanel
		MainFooter_Panel = GameObject.Find("MainFooterPanel");

		//MenuFooterPanel
		MenuFooter_Panel = GameObject.Find("MenuFooterPanel");

		//DBMenuPanel
		DBMenu_Panel = GameObject.Find("DBMenuPanel");

		//DBListPanel
		DBList_Panel = GameObject.Find("DBListPanel");

		//DB_Btn3
		DB_Btn3 = GameObject.Find("DBBtn3");

		//DB_Btn2
		DB_Btn2 = GameObject.Find("DBBtn2");

		//DB_Btn17
		DB_Btn17 = GameObject.Find("DBBtn17");

		//AchievementPanel
		Achievement_Panel = GameObject.Find("AchievementPanel");

		//AchievementListPanel
		AchievementList_Panel = GameObject.Find("AchievementListPanel");

		//AchievementListScrollView1
		AchievementListScroll_View1 = GameObject.Find("AchievementListScrollView1");

		//AchievementListScrollView2
		AchievementListScroll_View2 =  GameObject.Find("AchievementListScrollView2");

		//AchievementListScrollView3
		AchievementListScroll_View3 = GameObject.Find("AchievementListScrollView3");

		//AchievementDialog 1
		Achievement_Dialog1 = GameObject.Find("AchievementDialog 1");

		//AchievementDialog 2
		Achievement_Dialog2 = GameObject.Find("AchievementDialog 2");

		//BarrierPanel
		Barrier_Panel = GameObject.Find("BarrierPanel");

		//AllReceivePanel
		AllReceive_Panel = GameObject.Find("AllReceivePanel");

		//PresentPanel
		Present_Panel = GameObject.Find("PresentPanel");

		//PresentBacePanel
		PresentBace_Panel = GameObject.Find("PresentBacePanel");

		//PresentListContent
		PresentList_Content = GameObject.Find("PresentListContent");

		//PresentDialog
		Present_Dialog = GameObject.Find("PresentDialog");

		//ReceiveDialogMain
		ReceiveDialog_Main = GameObject.Find("ReceiveDialogMain");

		//ReceiveDialogMain
		ReceiveDialog_Main2 = GameObject.Find("ReceiveDialogMain 2");

		//PresentDialog
		Present_Dialog2 = GameObject.Find("PresentDialog 2");

		//Scrollbar Vertical
		Present_ScrollbarVertical = PresentBace_Panel.FindDeep("Scrollbar Vertical");

		//SaleDialogMain
		SaleDialog_Main = GameObject.Find("SaleDialogMain");

		//SaleDialogMain
		SaleDialog_Main2 = GameObject.Find("SaleDialogMain 2");

		//NotificationPanel
		Notification_Panel = GameObject.Find("NotificationPanel");


		//SaviorPanel
		Savior_Panel = GameObject.Find("SaviorPanel");

		//SaviorListPanel
		SaviorList_Panel = GameObject.Find("SaviorListPanel");

		//SaviorMainPanel
		SaviorMain_Panel = GameObject.Find("SaviorMainPanel");

		//UnitListPanel
		UnitList_Panel = GameObject.Find("UnitListPanel");

		//EquipmentPanel
		Equipment_Panel = GameObject.Find("EquipmentPanel");

		//EquipmentListPanel
		EquipmentList_Panel = GameObject.Find("EquipmentListPanel");

		//EquipmentMainPanel
		EquipmentMain_Panel = GameObject.Find("EquipmentMainPanel");

		//ItemPanel
		Item_Panel = GameObject.Find("ItemPanel");

		//ItemListPanel
		ItemList_Panel = GameObject.Find("ItemListPanel");

		//ItemMainPanel
		ItemMain_Panel = GameObject.Find("ItemMainPanel");

		//ItemRemoveBtn
		ItemRemove_Btn = GameObject.Find("ItemRemoveBtn");

		//PossessionPanel
		Possession_Panel = GameObject.Find("PossessionPanel");


		//MemorialPanel
		Memorial_Panel = GameObject.Find("MemorialPanel");

		//MemorialListPanel
		MemorialList_Panel = GameObject.Find("MemorialListPanel");

		//MemorialEpicPanel
		MemorialEpic_Panel = GameObject.Find("MemorialEpicPanel");

		//AreaMainImg
		AreaMain_Img = GameObject.Find("AreaMainImg");

		//StageMainImg
		StageMain_Img = GameObject.Find("StageMainImg");

		//QuestMainImg
		QuestMain_Img = GameObject.Find("QuestMainImg");

		//MemorialMoviePanel
		MemorialMovie_Panel = GameObject.Find("MemorialMoviePanel");


		//SupportMenuPanel
		SupportMenu_Panel = GameObject.Find("SupportMenuPanel");

		//UserPanel
		User_Panel = GameObject.Find("UserPanel");

		//UserMenuPanel
		UserMenu_Panel = GameObject.Find("UserMenuPanel");

		//InfoViewPanel
		InfoView_Panel = GameObject.Find("InfoViewPanel");

		//CopyBtn
		Copy_Btn = GameObject.Find("CopyBtn");

		//SettingPanel
		Setting_Panel = GameObject.Find("SettingPanel");

		//TransferPanel
		Transfer_Panel = GameObject.Find("TransferPanel");

		//MainImgPanel
		MainImg_Panel = GameObject.Find("MainImgPanel");


		//UnitAlreadySetPanel
		UnitAlreadySet_Panel = GameObject.Find("UnitAlreadySetPanel");


		//FriendPanel
		Friend_Panel = GameObject.Find("FriendPanel");

		//FriendMainPanel
		FriendMain_Panel = GameObject.Find("FriendMainPanel");
		
		//FriendListPanel
		FriendList_Panel = GameObject.Find("FriendListPanel");
		
		//UnapprovedPanel
		Unapproved_Panel = GameObject.Find("UnapprovedPanel");
		
		//UnapprovedBasePanel
		UnapprovedBase_Panel = GameObject.Find("UnapprovedBasePanel");
		
		//ApplyingPanel
		Applying_Panel = GameObject.Find("ApplyingPanel");
		
		//ApplyingBasePanel
		ApplyingBase_Panel = GameObject.Find("ApplyingBasePanel");
		
		//SearchPanel
		Search_Panel = GameObject.Find("SearchPanel");
		
		//SearchIDPanel
		SearchID_Panel = GameObject.Find("SearchIDPanel");
		
		//SearchFriendPanel
		SearchFriend_Panel = GameObject.Find("SearchFriendPanel");


		
		//CreditPanel
		Credit_Panel = GameObject.Find("CreditPanel");
		
		//AgreementPanel
		Agreement_Panel = GameObject.Find("AgreementPanel");
		
		//HelpsPanel
		Help_Panel = GameObject.Find("HelpsPanel");

		//SupportPanel
		Support_Panel = GameObject.Find("SupportPanel");

		//TransferGuidPanel
		TransferGuid_Panel = GameObject.Find("TransferGuidPanel");

		//PrivacyPolicyPanel
		PrivacyPolicy_Panel = GameObject.Find("PrivacyPolicyPanel");


		//SortDialogPanel 
		SortDialog_Panel = GameObject.Find("SortDialogPanel");

		//DialogPanel
		Dialog_Panel = GameObject.Find("DialogPanel");

		//SaviorPanel 2
		Savior_Panel2 = GameObject.Find("SaviorPanel 2");

		//UnitMainPanel
		UnitMain_Panel = GameObject.Find("UnitMainPanel");

		//ConfirmationImgPanel
		ConfirmationImg_Panel = GameObject.Find("ConfirmationImgPanel");

		//MemorialPanel 2
		Memorial_Panel2 = GameObject.Find("MemorialPanel 2");

		//MovieUnLockPanel
		MovieUnLock_Panel = GameObject.Find("MovieUnLockPanel");


		//SellPanel
		Sell_Panel = GameObject.Find("SellPanel");

		//SellMainPanel
		SellMain_Panel = GameObject.Find("SellMainPanel");

		//SellConfirmationPanel
		SellConfirmation_Panel = GameObject.Find("SellConfirmationPanel");

		//SellEndPanel
		SellEnd_Panel = GameObject.Find("SellEndPanel");

		//UserPanel2
		User_Panel2 = GameObject.Find("UserPanel 2");

		//PlayerNameDialog
		PlayerNameDialog_Panel = GameObject.Find("PlayerNameDialog");

		//CopyDialog
		CopyDialog_Panel = GameObject.Find("CopyDialog");

		//SelectBGMDialog
		SelectBGMDialog_Panel = GameObject.Find("SelectBGMDialog");


		//FriendPanel 2
		Friend_Panel2 = GameObject.Find("FriendPanel 2");

		//FriendDetailPanel
		FriendDetail_Panel = GameObject.Find("FriendDetailPanel");

		//FriendReleasePanel
		FriendRelease_Panel = GameObject.Find("FriendReleasePanel");

		//ReleaseBase1
		Release_Base1 = GameObject.Find("ReleaseBase1");

		//ReleaseBase2
		Release_Base2 =  GameObject.Find("ReleaseBase2");

		//UnapprovedDetailPanel
		UnapprovedDetail_Panel = GameObject.Find("UnapprovedDetailPanel");

		//ApprovalBase1
		Approval_Base1 = GameObject.Find("ApprovalBase1");

		//ApprovalBase2
		Approval_Base2 = GameObject.Find("ApprovalBase2");

		//RefuseBase1
		Refuse_Base1 = GameObject.Find("RefuseBase1");

		//RefuseBase2
		Refuse_Base2 = GameObject.Find("RefuseBase2");

		//UnapprovedErrorPanel
		UnapprovedError_Panel = GameObject.Find("UnapprovedErrorPanel");

		//ApplyingDetailPanel
		ApplyingDetail_Panel = GameObject.Find("ApplyingDetailPanel");

		//ApplyingBase1
		Applying_Base1 = GameObject.Find("ApplyingBase1");

		//ApplyingBase2
		Applying_Base2 = GameObject.Find("ApplyingBase2");

		//ApplicationDetailPanel
		ApplicationDetail_Panel = GameObject.Find("ApplicationDetailPanel");

		//ApplicationBase1
		Application_Base1 =  GameObject.Find("ApplicationBase1");

		//ApplicationBase2
		Application_Base2 = GameObject.Find("ApplicationBase2");

		//SearchErrorPanel
		SearchError_Panel = GameObject.Find("SearchErrorPanel");

		//PresenceErrorBase
		PresenceError_Base = GameObject.Find("PresenceErrorBase");

		//SettledErrorBase
		SettledError_Base = GameObject.Find("SettledErrorBase");

		//OneselfErrorBase
		OneselfError_Base = GameObject.Find("OneselfErrorBase");

		//OverErrorBase
		OverError_Base = GameObject.Find("OverErrorBase");


		//TransferBasePanel
		TransferBase_Panel = GameObject.Find("TransferBasePanel");

		//ConfirmationPanel
		Confirmation_Panel = GameObject.Find("ConfirmationPanel");

		//IssuePanel
		Issue_Panel = GameObject.Find("IssuePanel");

		//SupportDialog
		SupportDialog_Panel = GameObject.Find("SupportDialog");

		//NameTxt
		Name_Txt = GameObject.Find("NameTxt");

		//IDTxt
		ID_Txt = GameObject.Find("IDTxt");

		//RankTxt
		Rank_Txt = GameObject.Find("RankTxt");

		//ExpTxt
		Exp_Txt = GameObject.Find("ExpTxt");

		//EnTxt
		En_Txt = GameObject.Find("EnTxt");

		//PossessionTxt
		Possession_Txt = GameObject.Find("PossessionTxt");

		//FriendTxt
		Friend_Txt = GameObject.Find("FriendTxt");
		// These GetComponent calls run on the results of the Find calls above, so a missing object
		// throws a NullReferenceException here and stops the rest of Start.
		Name_Txt_text = Name_Txt.GetComponent<Text>();
		ID_Txt_text = ID_Txt.GetComponent<Text>();
		Rank_Txt_text = Rank_Txt.GetComponent<Text>();
		Exp_Txt_text = Exp_Txt.GetComponent<Text>();
		En_Txt_text = En_Txt.GetComponent<Text>();
		Possession_Txt_text = Possession_Txt.GetComponent<Text>();
		Friend_Txt_text = Friend_Txt.GetComponent<Text>();


		//InquiryIDTxt
		InquiryID_Txt = GameObject.Find("InquiryIDTxt");
		// Found separately from the other header texts, but cached the same way so later code can
		// write to it without looking it up again.
		InquiryID_Txt_text = InquiryID_Txt.GetComponent<Text>();


		//ItemTxt
		Item_Txt = SellMain_Panel.transform.FindChild("ItemTxt").gameObject;

		//PriceTxt2
		Price_Txt2 = SellMain_Panel.transform.FindChild("PriceTxt2").gameObject;

		//PossessionTxt2
		Possession_Txt2 = SellMain_Panel.transform.FindChild("PossessionTxt2").gameObject;

		//ItemTxt
		Item_Txt_b = SellConfirmation_Panel.transform.FindChild("ItemTxt").gameObject;

		//PriceTxt2
		Price_Txt2_b = SellConfirmation_Panel.transform.FindChild("PriceTxt2").gameObject;

		//SaleTxt2
		Sale_Txt2 = SellConfirmation_Panel.transform.FindChild("SaleTxt2").gameObject;

		//ItemTxt
		Item_Txt_c = SellEnd_Panel.transform.FindChild("ItemTxt").gameObject;

		//PriceTxt2
		Price_Txt2_c = SellEnd_Panel.transform.FindChild("PriceTxt2").gameObject;

		// FindChild looks only at the direct children of SellEnd_Panel, unlike the scene-wide Find
		// above. If no child has this name it returns null, and reading .gameObject then throws.
		Price_Txt3_c = SellEnd_Panel.transform.FindChild("PriceTxt3").gameObject;

		//SaleTxt2
		Sale_Txt2_c = SellEnd_Panel.transform.FindChild("SaleTxt2").gameObject;

		// The Text components of the sell main, confirmation and end panels are cached here, so
		// the sell flow can write item names, prices and counts without searching for them each
		// time.
		Item_Txt_text = Item_Txt.GetComponent<Text>();

		Price_Txt2_text = Price_Txt2.GetComponent<Text>();

		Possession_Txt2_text = Possession_Txt2.GetComponent<Text>();

		Item_Txt_b_text = Item_Txt_b.GetComponent<Text>();

		Price_Txt2_b_text = Price_Txt2_b.GetComponent<Text>();

		Sale_Txt2_text = Sale_Txt2.GetComponent<Text>();

		Item_Txt_c_text = Item_Txt_c.GetComponent<Text>();

		Price_Txt2_c_text = Price_Txt2_c.GetComponent<Text>();

		Price_Txt3_c_text = Price_Txt3_c.GetComponent<Text>();

		Sale_Txt2_c_text = Sale_Txt2_c.GetComponent<Text>();



		// The sale count field sits directly under SellMain_Panel. ValueChange parses its text
		// into saleVal.
		saleInputField = SellMain_Panel.transform.FindChild("SaleInputField").gameObject.GetComponent<InputField>();


		//AchievementCheckImg1
		//AchievementCheckImg2
		achievementCheckImg = new GameObject[2];
		// This is the only lookup in Start that allows a missing object. Each check image is
		// hidden if it is found, and both checked flags start as false.
		achievementChecked = new bool[2];
		for (int i = 0; i < 2; i++) {
			achievementCheckImg[i] = GameObject.Find("AchievementCheckImg" + (i+1));
			if (achievementCheckImg[i] != null) {
				achievementCheckImg[i].SetActive(false);
			}
			achievementChecked[i] = false;
		}

		// CountOn starts at 0 on each Start. Only the Present_Btn branch below sets it to 1, and
		// DBMenuPage logs its value.
		CountOn = 0;
		
		// The stored back key selects the page to open. Each branch takes the ChangeDataBase
		// component from SelectScripts rather than using this, and only logs a warning if that
		// object has none. A real null key matches none of the literals and falls through to the
		// final else.
		resultBackContents = ClickDecision.getBackContents();
		if(resultBackContents == "Mail_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.NotificationPage();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "Present_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			// CountOn is set before the null check, so it becomes 1 even when the script is
			// missing and no page opens.
			CountOn = 1;
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.PresentPage();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "Achievement_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.AchievementPage();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "Remove_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.ItemPage();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}

		else if(resultBackContents == "FriendList_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "UnapprovedFriend_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "UnapprovedList_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.FriendUnapprovedDetailPage3();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "UnapprovedListEnd_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.FriendUnapprovedDetailPage1();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "ApplyingList_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.FriendApplyingDetailPage1();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}

		else if(resultBackContents == "PresentDialog_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}		

		else if(resultBackContents == "Release_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.FriendReleasePage1();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}

		else if(resultBackContents == "StageMain_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();

			if(changeDataBaseScript != null)
			{
				// MemorialMainPanel is read from this object, not from SelectScripts. It is
				// initialised before MemorialEpicPage2 receives the area data stored in
				// GameManager. If the component is absent, m.Init() throws.
				MemorialMainPanel m = this.GetComponent<MemorialMainPanel>();
				m.Init();

				changeDataBaseScript.MemorialEpicPage2(GameManager.memorialAreaData);
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}

		else if(resultBackContents == "QuestMain_Btn")
		{
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.MemorialEpicPage3();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else if(resultBackContents == "Null")
		{
			// This compares against the four-letter string "Null", not a null reference. That key
			// leads to the menu page with the same null check as the other branches.
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			if(changeDataBaseScript != null)
			{
				changeDataBaseScript.DBMenuPage();
			}
			else
			{
				Debug.LogWarning("set Script!");
			}
		}
		else
		{
			// Any other key, including a real null, also opens the menu page. This branch has no
			// null check, so a missing component throws here.
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			changeDataBaseScript.DBMenuPage();
		}

		// The background music starts after routing, whichever branch ran.
		GameManager.playBgm("bgm01");

	}

	/// <summary>
	/// Runs every frame and only acts when a reveal is in progress or the 3D locator exists.
	/// </summary>
	void Update ()
	{
		// speedTextTimer works as a running flag as well as a timestamp: 0 means idle. text_speed
		// counts tenths of a second per character. With text_speed 3, a new character appears once
		// more than 0.3 s has passed since the last one.
		if(text_speed > 0
		   && speedTextTimer > 0
		   && Time.time - speedTextTimer > (float)text_speed / 10.0f){
			if(speedText.text.Length < speedTextOriginal.Length){
				// The next character is taken from speedTextOriginal at the index equal to the
				// current shown length. This only works while speedText.text is a prefix of the
				// original.
				speedText.text += speedTextOriginal.Substring(speedText.text.Length, 1);
				speedTextTimer = Time.time;
			}
			else{
				// When the whole string is shown, the text is set to the original and the timer
				// goes back to 0, which stops the reveal until something sets the timer again.
				speedText.text = speedTextOriginal;
				speedTextTimer = 0;
			}
		}
		// The locator is shown while no active object named HelpPanel exists and hidden while one
		// does. The early returns mean SetActive runs only when the state changes. The name is
		// searched every frame.
		if(Unit3DLocator != null){
			if(GameObject.Find("HelpPanel") == null){
				if(Unit3DActive) return;
				Unit3DActive = true;
			}else{
				if(!Unit3DActive) return;
				Unit3DActive = false;
			}
			Unit3DLocator.SetActive(Unit3DActive);
		}
	}

	/// <summary>
	/// Turns the typed sale count into saleVal and totalPrice. Empty, non-numeric or out-of-range
	/// text makes int.Parse throw, and the catch turns that into 0. Example: salePrice 150 and text
	/// "4" give saleVal 4 and totalPrice 600. A negative entry such as "-2" parses and gives a
	/// negative total. Only the count is written to the confirmation text here.
	/// </summary>
	public void ValueChange(string text)
	{
		try{
			saleVal = int.Parse(text);
		}catch{
			saleVal = 0;
		}
		// The multiplication runs in C#'s default unchecked context, so a very large count wraps
		// around instead of throwing.
		totalPrice = salePrice * saleVal;

		Sale_Txt2_text.text = saleVal.ToString();
	}

	public void ChangeTransferIssuePage()
	{
		// Forwards to TransferIssuePage on the ChangeDataBase attached to SelectScripts, the same
		// indirection Start uses.
		ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
		changeDataBaseScript.TransferIssuePage();
	}

	/// <summary>
	/// When the back key is "Present_Btn", this loads the Main scene instead of drawing the menu,
	/// and returns before the back state is cleared.
	/// </summary>
	public void DBMenuPage ()
	{
		if(GameManager.BackContents.Equals("Present_Btn")){
			LoadingLevel.Execution("Main");
			return;
		}
		// Clears the stored back-navigation state, so a later Start sees no pending page from this
		// menu.
		GameManager.SetBack(null, null, 0, false);

		// The cached daily mission and achievement lists are dropped, so the next visit to those
		// pages has to rebuild them.
		Debug.Log("DBMenuPage:" + CountOn);

		//初期化
		if(dailyMissionDataList != null){
			dailyMissionDataList = null;
		}
		if(achievementDataList != null){
			achievementDataList = null;
		}
		StartCoroutine(DBMenuPageCr());

	}
	/// <summary>
	/// Waits for GameManager.Reload to finish before changing any panel, so the menu appears only
	/// after the reload completes.
	/// </summary>
	System.Collections.IEnumerator DBMenuPageCr(){
		yield return StartCoroutine(GameManager.Reload(this));

		//BGPanel
		BG_Panel.SetActive (true);
		
		//MainPanel
		Main_Panel.SetActive (true);
		
		//MainBodyPanel
		MainBody_Panel.SetActive (true);
		
		//MainHeaderPanel3
		MainHeader_Panel.SetActive (true);
		
		//MainFooterPanel
		MainFooter_Panel.SetActive (true);
		
		//MenuFooterPanel
		MenuFooter_Panel.SetActive (true);
		
		//DBMenuPanel
		DBMenu_Panel.SetActive (true);
		
		//DBListPanel
		DBList_Panel.SetActive (true);
		
		//DB_Btn3
		DB_Btn3.SetActive (false);
		
		//DB_Btn2
		DB_Btn2.SetActive (false);
		
		//DB_Btn17
		DB_Btn17.SetActive (true);
		
		//AchievementPanel
		Achievement_Panel.SetActive (false);
		
		//PresentPanel
		Present_Panel.SetActive (false);
		
		//NotificationPanel
		Notification_Panel.SetActive (false);
		
		//SaviorPanel
		Savior_Panel.SetActive (false);
		
		//EquipmentPanel
		Equipment_Panel.SetActive (false);
		
		//ItemPanel
		Item_Panel.SetActive (false);
		
		//PossessionPanel
		Possession_Panel.SetActive (false);
		
		//MemorialPanel
		Memorial_Panel.SetActive (false);
		
		//SupportMenuPanel
		SupportMenu_Panel.SetActive (false);
		
		//UserPanel
		User_Panel.SetActive (false);
		
		//CopyBtn
		Copy_Btn.SetActive (false);
		
		//FriendPanel
		Friend_Panel.SetActive (false);
		
		//CreditPanel
		Credit_Panel.SetActive (false);
		
		//AgreementPanel
		Agreement_Panel.SetActive (false);
		
		//HelpsPanel
		Help_Panel.SetActive (false);
		
		//SupportPanel
		Support_Panel.SetActive (false);
		
		//TransferGuidPanel
		if(TransferGuid_Panel != null){
			// TransferGuid_Panel is the only panel here that is checked for null before use. Every
			// other SetActive call in this method throws if its Find in Start returned null.
			TransferGuid_Panel.SetActive (false);
		}
		
		//PrivacyPolicyPanel
		PrivacyPolicy_Panel.SetActive (false);
		
		//SortDialogPanel
		SortDialog_Panel.SetActive (false);
		
		//DialogPanel
		Dialog_Panel.SetActive (false);


		//ヘルプ初期化
		GameManager.SelectHelp = 6;

		// The fade is skipped when no ScreenFadeManager instance exists. Otherwise it fades in
		// from black with a 0.0f duration argument and an empty callback.
		ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
		if (fadeManager != null) 
		{
			fadeManager.FadeIn(0.0f, Color.black, delegate ()
			    {
				
			});
		}
	}
	/// <summary>
	/// Loads the sprites and finds the objects used by the achievement tabs. It returns at the
	/// first missing sprite or object, which leaves the later array entries null, so callers cannot
	/// assume every slot is filled.
	/// </summary>
	void setupAchievementPage()
	{
		string[] achievementTabName = { "TabBtn1", "TabBtn2", "TabBtn3" };
		
		//prepare sprites
		tabBtnImageOn = new Sprite[achievementTabName.Length];
		if(tabBtnImageOn == null){
			return;
		}
		tabBtnImageOff = new Sprite[achievementTabName.Length];
		if(tabBtnImageOff == null){
			return;
		}
		string name;
		Sprite sp;
		for(int i = 0;i < achievementTabName.Length;i++){
			for(int j = 0; j < 2; j++){
				// The name is built from the tab index plus 3 and the on/off index: i=0,j=0 gives
				// "bt011030" (on) and i=2,j=1 gives "bt011051" (off).
				name = "bt0110" + (i + 3) + j;
				sp = getSpriteByName(name);
				if(sp == null){
					Debug.Log("sprite "+name+" is null");
					return;
				}
				// The loaded sprite is renamed to the name used to look it up.
				sp.name = name;
				if(j == 0){
					tabBtnImageOn[i] = sp;
				}else{
					tabBtnImageOff[i] = sp;
				}
			}
		}
		
		achievementTabBtns = new GameObject[achievementTabName.Length];
		if(achievementTabBtns == null){
			Debug.Log("GameObject[] achievementTabBtns is null");
			return;
		}
		GameObject go;
		// Tab buttons are found by name, so they must be active when this runs.
		for(int i = 0;i < achievementTabName.Length;i++){
			go = GameObject.Find(achievementTabName[i]);
			achievementTabBtns[i] = go;
			if(achievementTabBtns[i] == null){
				Debug.Log("GameObject " + achievementTabBtns[i] + " is null");
				return;
			}
		}

		// Three status sprites are loaded by name, and the first and third entries name the same
		// sprite.
		string[] res = {"bt000020", "bt000010", "bt000020" };
		achievementStatusImage = new Sprite[res.Length];
		if(achievementStatusImage == null){
			return;
		}
		for(int i = 0;i < achievementStatusImage.Length;i++){

			achievementStatusImage[i] = getSpriteByName(res[i]);
			if(achievementStatusImage[i] == null){
				Debug.Log("<color='red'>achievementStatusImage[" + i + "] is null</color>");
				return;
			}
		}

		//実績達成種類
		//タスクタイプ
		string[] typeSpName = { "ic000000004", "ic000000023", "ic000000024" };
		achievementTypeImage = new Sprite[typeSpName.Length];
		if(achievementTypeImage == null){
			return;
		}

		for(int i = 0;i < typeSpName.Length;i++){
			
			achievementTypeImage[i] = getSpriteByName(typeSpName[i]);
			if(achievementTypeImage[i] == null){
				Debug.Log("<color='red'>achievementTypeImage[" + i + "] is null</color>");
				return;
			}
		}

		//受け取るボタン
		receiptBtn = GameObject.Find("ReceiptBtn");
		if(receiptBtn == null){
			return;
		}
	}

	/// <summary>
	/// Converts 0–255 channel values to Unity's 0–1 floats, with alpha fully opaque by default.
	/// Example: (255, 128, 0) gives about (1, 0.502, 0, 1). Inputs are not clamped, so 510 gives a
	/// component of 2.
	/// </summary>
	UnityEngine.Color setColor(int r, int g, int b, int a = 255)
	{
		UnityEngine.Color color = new UnityEngine.Color (r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
		return color;
	}

	/// <summary>
	/// Shows the connecting overlay, waits for con.DlApi with the given API name, then hides the
	/// overlay. The success flag from the callback is stored only in a local variable.
	/// </summary>
	IEnumerator achievementDlApi(string api){
		Debug.Log("achievementDlApi:api=" + api);
		var go = GameManager.ShowConnecting (true, true);
		var con = go.GetComponent<Connecting> ();
		var mstupdate = false;
		yield return StartCoroutine (con.DlApi(api, null, delegate(bool r){
			mstupdate = r;
		}));
		GameManager.ShowConnecting (false, true);
	}
	/// <summary>
	/// Each non-null reward key starts its own download coroutine. These run at the same time, and
	/// each one shows and hides the connecting overlay for its own request.
	/// </summary>
	void achievementReward(Hashtable res)
	{
		if (res ["savior_data"] != null) {
			StartCoroutine(achievementDlApi("get_savior"));
		}
		if (res ["item_data"] != null) {
			StartCoroutine (achievementDlApi ("get_item"));
		}
		if (res ["mix_material_data"] != null) {
			StartCoroutine (achievementDlApi ("get_mix_material"));
		}
		if (res ["awake_material_data"] != null) {
			StartCoroutine (achievementDlApi ("get_awake_material"));
		}
		if (res ["summon_material_data"] != null) {
			StartCoroutine (achievementDlApi ("get_summon_material"));
		}
		if (res ["accessory_data"] != null) {
			StartCoroutine (achievementDlApi ("get_accessory"));
		}

		// The casts to int succeed only when the table holds boxed ints. A boxed long or double
		// would throw InvalidCastException, and in that case gold or diamond keep their old
		// values.
		if (res ["gold"] != null) {
			GameManager.gold = (int)res ["gold"];
		}
		if (res ["diamond"] != null) {
			GameManager.diamond = (int)res ["diamond"];
		}
	}
}
