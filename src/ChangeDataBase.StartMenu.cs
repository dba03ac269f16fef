using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class ChangeDataBase : OHBehaviour
{

	void Start()
	{
		//BGPanel
		BG_Panel = GameObject.Find("BGPanel") as GameObject;

		//MainPanel
		Main_Panel = GameObject.Find("MainPanel") as GameObject;

		//MainBodyPanel
		MainBody_Panel = GameObject.Find("MainBodyPanel") as GameObject;

		//MainHeaderPanel3
		MainHeader_Panel = GameObject.Find("MainHeaderPanel3") as GameObject;

		//MainFooterPanel
		MainFooter_Panel = GameObject.Find("MainFooterPanel") as GameObject;

		//MenuFooterPanel
		MenuFooter_Panel = GameObject.Find("MenuFooterPanel") as GameObject;

		//DBMenuPanel
		DBMenu_Panel = GameObject.Find("DBMenuPanel") as GameObject;

		//DBListPanel
		DBList_Panel = GameObject.Find("DBListPanel") as GameObject;

		//DB_Btn3
		DB_Btn3 = GameObject.Find("DBBtn3") as GameObject;

		//DB_Btn2
		DB_Btn2 = GameObject.Find("DBBtn2") as GameObject;

		//DB_Btn17
		DB_Btn17 = GameObject.Find("DBBtn17") as GameObject;

		//AchievementPanel
		Achievement_Panel = GameObject.Find("AchievementPanel") as GameObject;

		//AchievementListPanel
		AchievementList_Panel = GameObject.Find("AchievementListPanel") as GameObject;

		//AchievementListScrollView1
		AchievementListScroll_View1 = GameObject.Find("AchievementListScrollView1") as GameObject;

		//AchievementListScrollView2
		AchievementListScroll_View2 =  GameObject.Find("AchievementListScrollView2") as GameObject;

		//AchievementListScrollView3
		AchievementListScroll_View3 = GameObject.Find("AchievementListScrollView3") as GameObject;

		//AchievementDialog 1
		Achievement_Dialog1 = GameObject.Find("AchievementDialog 1") as GameObject;

		//AchievementDialog 2
		Achievement_Dialog2 = GameObject.Find("AchievementDialog 2") as GameObject;

		//BarrierPanel
		Barrier_Panel = GameObject.Find("BarrierPanel") as GameObject;

		//AllReceivePanel
		AllReceive_Panel = GameObject.Find("AllReceivePanel") as GameObject;

		//PresentPanel
		Present_Panel = GameObject.Find("PresentPanel") as GameObject;

		//PresentBacePanel
		PresentBace_Panel = GameObject.Find("PresentBacePanel") as GameObject;

		//PresentListContent
		PresentList_Content = GameObject.Find("PresentListContent") as GameObject;

		//PresentDialog
		Present_Dialog = GameObject.Find("PresentDialog") as GameObject;

		//ReceiveDialogMain
		ReceiveDialog_Main = GameObject.Find("ReceiveDialogMain") as GameObject;

		//ReceiveDialogMain
		ReceiveDialog_Main2 = GameObject.Find("ReceiveDialogMain 2") as GameObject;

		//PresentDialog
		Present_Dialog2 = GameObject.Find("PresentDialog 2") as GameObject;

		//Scrollbar Vertical
		Present_ScrollbarVertical = PresentBace_Panel.FindDeep("Scrollbar Vertical") as GameObject;

		//SaleDialogMain
		SaleDialog_Main = GameObject.Find("SaleDialogMain") as GameObject;

		//SaleDialogMain
		SaleDialog_Main2 = GameObject.Find("SaleDialogMain 2") as GameObject;

		//NotificationPanel
		Notification_Panel = GameObject.Find("NotificationPanel") as GameObject;


		//SaviorPanel
		Savior_Panel = GameObject.Find("SaviorPanel") as GameObject;

		//SaviorListPanel
		SaviorList_Panel = GameObject.Find("SaviorListPanel") as GameObject;

		//SaviorMainPanel
		SaviorMain_Panel = GameObject.Find("SaviorMainPanel") as GameObject;

		//UnitListPanel
		UnitList_Panel = GameObject.Find("UnitListPanel") as GameObject;

		//EquipmentPanel
		Equipment_Panel = GameObject.Find("EquipmentPanel") as GameObject;

		//EquipmentListPanel
		EquipmentList_Panel = GameObject.Find("EquipmentListPanel") as GameObject;

		//EquipmentMainPanel
		EquipmentMain_Panel = GameObject.Find("EquipmentMainPanel") as GameObject;

		//ItemPanel
		Item_Panel = GameObject.Find("ItemPanel") as GameObject;

		//ItemListPanel
		ItemList_Panel = GameObject.Find("ItemListPanel") as GameObject;

		//ItemMainPanel
		ItemMain_Panel = GameObject.Find("ItemMainPanel") as GameObject;

		//ItemRemoveBtn
		ItemRemove_Btn = GameObject.Find("ItemRemoveBtn") as GameObject;

		//PossessionPanel
		Possession_Panel = GameObject.Find("PossessionPanel") as GameObject;


		//MemorialPanel
		Memorial_Panel = GameObject.Find("MemorialPanel") as GameObject;

		//MemorialListPanel
		MemorialList_Panel = GameObject.Find("MemorialListPanel") as GameObject;

		//MemorialEpicPanel
		MemorialEpic_Panel = GameObject.Find("MemorialEpicPanel") as GameObject;

		//AreaMainImg
		AreaMain_Img = GameObject.Find("AreaMainImg") as GameObject;

		//StageMainImg
		StageMain_Img = GameObject.Find("StageMainImg") as GameObject;

		//QuestMainImg
		QuestMain_Img = GameObject.Find("QuestMainImg") as GameObject;

		//MemorialMoviePanel
		MemorialMovie_Panel = GameObject.Find("MemorialMoviePanel") as GameObject;


		//SupportMenuPanel
		SupportMenu_Panel = GameObject.Find("SupportMenuPanel") as GameObject;

		//UserPanel
		User_Panel = GameObject.Find("UserPanel") as GameObject;

		//UserMenuPanel
		UserMenu_Panel = GameObject.Find("UserMenuPanel") as GameObject;

		//InfoViewPanel
		InfoView_Panel = GameObject.Find("InfoViewPanel") as GameObject;

		//CopyBtn
		Copy_Btn = GameObject.Find("CopyBtn") as GameObject;

		//SettingPanel
		Setting_Panel = GameObject.Find("SettingPanel") as GameObject;

		//TransferPanel
		Transfer_Panel = GameObject.Find("TransferPanel") as GameObject;

		//MainImgPanel
		MainImg_Panel = GameObject.Find("MainImgPanel") as GameObject;


		//UnitAlreadySetPanel
		UnitAlreadySet_Panel = GameObject.Find("UnitAlreadySetPanel") as GameObject;


		//FriendPanel
		Friend_Panel = GameObject.Find("FriendPanel") as GameObject;

		//FriendMainPanel
		FriendMain_Panel = GameObject.Find("FriendMainPanel") as GameObject;
		
		//FriendListPanel
		FriendList_Panel = GameObject.Find("FriendListPanel") as GameObject;
		
		//UnapprovedPanel
		Unapproved_Panel = GameObject.Find("UnapprovedPanel") as GameObject;
		
		//UnapprovedBasePanel
		UnapprovedBase_Panel = GameObject.Find("UnapprovedBasePanel") as GameObject;
		
		//ApplyingPanel
		Applying_Panel = GameObject.Find("ApplyingPanel") as GameObject;
		
		//ApplyingBasePanel
		ApplyingBase_Panel = GameObject.Find("ApplyingBasePanel") as GameObject;
		
		//SearchPanel
		Search_Panel = GameObject.Find("SearchPanel") as GameObject;
		
		//SearchIDPanel
		SearchID_Panel = GameObject.Find("SearchIDPanel") as GameObject;
		
		//SearchFriendPanel
		SearchFriend_Panel = GameObject.Find("SearchFriendPanel") as GameObject;


		
		//CreditPanel
		Credit_Panel = GameObject.Find("CreditPanel") as GameObject;
		
		//AgreementPanel
		Agreement_Panel = GameObject.Find("AgreementPanel") as GameObject;
		
		//HelpsPanel
		Help_Panel = GameObject.Find("HelpsPanel") as GameObject;

		//SupportPanel
		Support_Panel = GameObject.Find("SupportPanel") as GameObject;

		//TransferGuidPanel
		TransferGuid_Panel = GameObject.Find("TransferGuidPanel") as GameObject;

		//PrivacyPolicyPanel
		PrivacyPolicy_Panel = GameObject.Find("PrivacyPolicyPanel") as GameObject;


		//SortDialogPanel 
		SortDialog_Panel = GameObject.Find("SortDialogPanel") as GameObject;

		//DialogPanel
		Dialog_Panel = GameObject.Find("DialogPanel") as GameObject;

		//SaviorPanel 2
		Savior_Panel2 = GameObject.Find("SaviorPanel 2") as GameObject;

		//UnitMainPanel
		UnitMain_Panel = GameObject.Find("UnitMainPanel") as GameObject;

		//ConfirmationImgPanel
		ConfirmationImg_Panel = GameObject.Find("ConfirmationImgPanel") as GameObject;

		//MemorialPanel 2
		Memorial_Panel2 = GameObject.Find("MemorialPanel 2") as GameObject;

		//MovieUnLockPanel
		MovieUnLock_Panel = GameObject.Find("MovieUnLockPanel") as GameObject;


		//SellPanel
		Sell_Panel = GameObject.Find("SellPanel") as GameObject;

		//SellMainPanel
		SellMain_Panel = GameObject.Find("SellMainPanel") as GameObject;

		//SellConfirmationPanel
		SellConfirmation_Panel = GameObject.Find("SellConfirmationPanel") as GameObject;

		//SellEndPanel
		SellEnd_Panel = GameObject.Find("SellEndPanel") as GameObject;

		//UserPanel2
		User_Panel2 = GameObject.Find("UserPanel 2") as GameObject;

		//PlayerNameDialog
		PlayerNameDialog_Panel = GameObject.Find("PlayerNameDialog") as GameObject;

		//CopyDialog
		CopyDialog_Panel = GameObject.Find("CopyDialog") as GameObject;

		//SelectBGMDialog
		SelectBGMDialog_Panel = GameObject.Find("SelectBGMDialog") as GameObject;


		//FriendPanel 2
		Friend_Panel2 = GameObject.Find("FriendPanel 2") as GameObject;

		//FriendDetailPanel
		FriendDetail_Panel = GameObject.Find("FriendDetailPanel") as GameObject;

		//FriendReleasePanel
		FriendRelease_Panel = GameObject.Find("FriendReleasePanel") as GameObject;

		//ReleaseBase1
		Release_Base1 = GameObject.Find("ReleaseBase1") as GameObject;

		//ReleaseBase2
		Release_Base2 =  GameObject.Find("ReleaseBase2") as GameObject;

		//UnapprovedDetailPanel
		UnapprovedDetail_Panel = GameObject.Find("UnapprovedDetailPanel") as GameObject;

		//ApprovalBase1
		Approval_Base1 = GameObject.Find("ApprovalBase1") as GameObject;

		//ApprovalBase2
		Approval_Base2 = GameObject.Find("ApprovalBase2") as GameObject;

		//RefuseBase1
		Refuse_Base1 = GameObject.Find("RefuseBase1") as GameObject;

		//RefuseBase2
		Refuse_Base2 = GameObject.Find("RefuseBase2") as GameObject;

		//UnapprovedErrorPanel
		UnapprovedError_Panel = GameObject.Find("UnapprovedErrorPanel") as GameObject;

		//ApplyingDetailPanel
		ApplyingDetail_Panel = GameObject.Find("ApplyingDetailPanel") as GameObject;

		//ApplyingBase1
		Applying_Base1 = GameObject.Find("ApplyingBase1") as GameObject;

		//ApplyingBase2
		Applying_Base2 = GameObject.Find("ApplyingBase2") as GameObject;

		//ApplicationDetailPanel
		ApplicationDetail_Panel = GameObject.Find("ApplicationDetailPanel") as GameObject;

		//ApplicationBase1
		Application_Base1 =  GameObject.Find("ApplicationBase1") as GameObject;

		//ApplicationBase2
		Application_Base2 = GameObject.Find("ApplicationBase2") as GameObject;

		//SearchErrorPanel
		SearchError_Panel = GameObject.Find("SearchErrorPanel") as GameObject;

		//PresenceErrorBase
		PresenceError_Base = GameObject.Find("PresenceErrorBase") as GameObject;

		//SettledErrorBase
		SettledError_Base = GameObject.Find("SettledErrorBase") as GameObject;

		//OneselfErrorBase
		OneselfError_Base = GameObject.Find("OneselfErrorBase") as GameObject;

		//OverErrorBase
		OverError_Base = GameObject.Find("OverErrorBase") as GameObject;


		//TransferBasePanel
		TransferBase_Panel = GameObject.Find("TransferBasePanel") as GameObject;

		//ConfirmationPanel
		Confirmation_Panel = GameObject.Find("ConfirmationPanel") as GameObject;

		//IssuePanel
		Issue_Panel = GameObject.Find("IssuePanel") as GameObject;

		//SupportDialog
		SupportDialog_Panel = GameObject.Find("SupportDialog") as GameObject;

		//NameTxt
		Name_Txt = GameObject.Find("NameTxt") as GameObject;

		//IDTxt
		ID_Txt = GameObject.Find("IDTxt") as GameObject;

		//RankTxt
		Rank_Txt = GameObject.Find("RankTxt") as GameObject;

		//ExpTxt
		Exp_Txt = GameObject.Find("ExpTxt") as GameObject;

		//EnTxt
		En_Txt = GameObject.Find("EnTxt") as GameObject;

		//PossessionTxt
		Possession_Txt = GameObject.Find("PossessionTxt") as GameObject;

		//FriendTxt
		Friend_Txt = GameObject.Find("FriendTxt") as GameObject;
		Name_Txt_text = Name_Txt.GetComponent<Text>();
		ID_Txt_text = ID_Txt.GetComponent<Text>();
		Rank_Txt_text = Rank_Txt.GetComponent<Text>();
		Exp_Txt_text = Exp_Txt.GetComponent<Text>();
		En_Txt_text = En_Txt.GetComponent<Text>();
		Possession_Txt_text = Possession_Txt.GetComponent<Text>();
		Friend_Txt_text = Friend_Txt.GetComponent<Text>();


		//InquiryIDTxt
		InquiryID_Txt = GameObject.Find("InquiryIDTxt") as GameObject;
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

		Price_Txt3_c = SellEnd_Panel.transform.FindChild("PriceTxt3").gameObject;

		//SaleTxt2
		Sale_Txt2_c = SellEnd_Panel.transform.FindChild("SaleTxt2").gameObject;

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



		saleInputField = SellMain_Panel.transform.FindChild("SaleInputField").gameObject.GetComponent<InputField>();


		//AchievementCheckImg1
		//AchievementCheckImg2
		achievementCheckImg = new GameObject[2];
		achievementChecked = new bool[2];
		for (int i = 0; i < 2; i++) {
			achievementCheckImg[i] = GameObject.Find("AchievementCheckImg" + (i+1)) as GameObject;
			if (achievementCheckImg[i] != null) {
				achievementCheckImg[i].SetActive(false);
			}
			achievementChecked[i] = false;
		}

		CountOn = 0;
		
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
			ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
			changeDataBaseScript.DBMenuPage();
		}

		GameManager.playBgm("bgm01");

	}

	void Update ()
	{
		if(text_speed > 0
		   && speedTextTimer > 0
		   && Time.time - speedTextTimer > (float)text_speed / 10.0f){
			if(speedText.text.Length < speedTextOriginal.Length){
				speedText.text += speedTextOriginal.Substring(speedText.text.Length, 1);
				speedTextTimer = Time.time;
			}
			else{
				speedText.text = speedTextOriginal;
				speedTextTimer = 0;
			}
		}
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

	public void ValueChange(string text)
	{
		try{
			saleVal = int.Parse(text);
		}catch{
			saleVal = 0;
		}
		totalPrice = salePrice * saleVal;

		Sale_Txt2_text.text = saleVal.ToString();
	}

	public void ChangeTransferIssuePage()
	{
		ChangeDataBase changeDataBaseScript = SelectScripts.GetComponent<ChangeDataBase>();
		changeDataBaseScript.TransferIssuePage();
	}

	public void DBMenuPage ()
	{
		if(GameManager.BackContents.Equals("Present_Btn")){
			LoadingLevel.Execution("Main");
			return;
		}
		GameManager.SetBack(null, null, 0, false);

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

		ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
		if (fadeManager != null) 
		{
			fadeManager.FadeIn(0.0f, Color.black, delegate ()
			    {
				
			});
		}
	}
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
				name = "bt0110" + (i + 3) + j;
				sp = getSpriteByName(name);
				if(sp == null){
					Debug.Log("sprite "+name+" is null");
					return;
				}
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
		for(int i = 0;i < achievementTabName.Length;i++){
			go = GameObject.Find(achievementTabName[i]);
			achievementTabBtns[i] = go;
			if(achievementTabBtns[i] == null){
				Debug.Log("GameObject " + achievementTabBtns[i] + " is null");
				return;
			}
		}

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

	UnityEngine.Color setColor(int r, int g, int b, int a = 255)
	{
		UnityEngine.Color color = new UnityEngine.Color (r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
		return color;
	}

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

		if (res ["gold"] != null) {
			GameManager.gold = (int)res ["gold"];
		}
		if (res ["diamond"] != null) {
			GameManager.diamond = (int)res ["diamond"];
		}
	}
}
