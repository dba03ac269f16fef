/*
 * Switches one scene between the room, savior, party, community and upgrade screens by turning
 * named panel GameObjects on and off. Start looks up each panel once by name, then picks the
 * opening screen from the value ClickDecision.getBackContents returns, and falls back to the room
 * screen. Each public page method sets the active state of the panels it covers so that one screen
 * is left showing, and a few of them start a ScreenFadeManager fade-in. Three static strings are
 * shared by every instance and kept across scene loads: FadeMode and FadeModes decide when a fade
 * plays, and BackContents records the last confirmation screen shown. The picture-book detail page
 * indexes a list that only the list page loads, so the list page must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds one reference per panel. All lookups happen in Start, so the panel fields are null until
/// Start has run on the same instance, and a page method called on that instance before then throws
/// on its first SetActive.
/// </summary>
public class ChangeMyRoom : MonoBehaviour {
	/// <summary>
	/// Assigned in the Inspector. Start fetches a ChangeMyRoom from this object and opens the first
	/// screen on that component, so it may point at this GameObject or at another one carrying the
	/// same script.
	/// </summary>
	public GameObject SelectScripts;

	/// <summary>
	/// Result戻りスクリプト
	/// </summary>
	private String resultBackContents;

	// savior picture book
	private Int32 SaviorNums;
	/// <summary>
	/// Absolute index into SaviorStatus of the savior on the detail page, computed as
	/// SaviorStatusTop plus the row picked on the list.
	/// </summary>
	private Int32 SaviorStatusCur;
	/// <summary>
	/// Index of the first row on the picture-book list. SaviorPictureBookPage sets it to 0 after a
	/// successful load, and nothing else in this class moves it.
	/// </summary>
	private Int32 SaviorStatusTop;
	/// <summary>
	/// Rows returned by GameManager.GetSql. Each row is a Hashtable whose "savior_mst" entry is
	/// itself a Hashtable holding "savior_name". The list is null until SaviorPictureBookPage runs,
	/// and it becomes an empty list if that load throws.
	/// </summary>
	private List<Hashtable> SaviorStatus;

	/// <summary>
	/// Text element, assigned in the Inspector, that SaviorPictureBookPage1 fills with the selected
	/// savior's name.
	/// </summary>
	public UnityEngine.UI.Text SaviorPictureBookPage1Name;

	/// <summary>
	/// Panel references filled by name in Start. The methods below only switch their active state
	/// and never create or destroy them.
	/// </summary>
	private GameObject BG_Panel;
	private GameObject Main_Panel;
	private GameObject MainBody_Panel;
	private GameObject MainHeader_Panel;
	private GameObject MainFooter_Panel;
	private GameObject MenuFooter_Panel;
	private GameObject SaviorStaus_Panel;
	private GameObject MyRoom_Panel;
	private GameObject SaviorExplanation_Panel;
	private GameObject SaviorEvolutionUp_Panel;
	private GameObject SaviorEvolutionUpMain_Panel;
	private GameObject EvoMainSavior_Panel;
	private GameObject SaviorEvolutionUpMaterial_Panel;
	private GameObject EvoMaterialSavior_Panel;
	private GameObject EvoConfirmationMainSavior_Panel;
	private GameObject EvoConfirmationMaterialSavior_Panel;
	private GameObject SaviorEvolutionDialog_Panel;
	private GameObject SaviorLevelUp_Panel;
	private GameObject SaviorLevelUpMain_Panel;
	private GameObject UpMainSavior_Panel;
	private GameObject SaviorLevelUpMaterial_Panel;
	private GameObject UpMaterialSavior_Panel;
	private GameObject LvConfirmationMainSavior_Panel;
	private GameObject LvConfirmationMaterialSavior_Panel;
	private GameObject SaviorLevelDialog_Panel;
	private GameObject SaviorFooter_Panel;
	/// <summary>
	/// The upgrade pages swap these two footer images. The plain one shows on the entry and
	/// main-savior steps, and the "1" one shows on the material steps and the evolution
	/// confirmation.
	/// </summary>
	private GameObject UpPanel_Img;
	private GameObject UpPanel_Img1;
	/// <summary>
	/// Each evolution or level-up page switches exactly one of these four OK buttons on and the
	/// other three off. Evo or Lv picks the flow, and the "1" suffix marks the material and
	/// confirmation steps.
	/// </summary>
	private GameObject LvUpOk_Btn;
	private GameObject LvUpOk_Btn1;
	private GameObject EvoUpOk_Btn;
	private GameObject EvoUpOk_Btn1;
	private GameObject Community_Panel;
	private GameObject Party_Panel;
	private GameObject PartyMain_Panel;
	/// <summary>
	/// PartyMemberPage1 to PartyMemberPage4 each show exactly one of these four slots, and the
	/// organization pages hide all four.
	/// </summary>
	private GameObject PartyMember_Panel1;
	private GameObject PartyMember_Panel2;
	private GameObject PartyMember_Panel3;
	private GameObject PartyMember_Panel4;
	private GameObject Organization_Panel;
	private GameObject PartySaviorList_Panel;
	private GameObject PartyFighterList_Panel;
	private GameObject TotalStatus_Img;
	private GameObject Savior_Panel;
	private GameObject SaviorMain_Panel;
	private GameObject SaviorSale_Panel;
	private GameObject SaviorSaleDialog_Panel;
	private GameObject SaviorSale_Dialog;
	private GameObject SaviorSale_Dialog1;
	private GameObject SaviorChangeOfClothes_Panel;
	private GameObject DressSelection_Panel;
	/// <summary>
	/// Footer image switched on by the sale pages and off by each evolution and level-up page.
	/// </summary>
	private GameObject SallPanel_Img;
	private GameObject SaviorPictureBook_Panel;
	private GameObject CharaList_Panel;
	private GameObject CharaExplanation_Panel;
	private GameObject CharaPicture_Panel;
	private GameObject UpRizarudo_Panel;
	private GameObject UpRizarudoHeader_Panel;
	private GameObject SortDialog_Panel;
	private GameObject DressSortDialog_Panel;
	private GameObject ErorrDialog_Panel;

	/// <summary>
	/// The 3D character model and its light. Only MyRoomPage and SaviorCommunityPage switch them
	/// on. Every other screen-changing page method switches them off.
	/// </summary>
	private GameObject SDunitychan_generic;
	private GameObject Directional_light;

    /// <summary>
    /// Runs once before the first frame. The lookups must come before the branch below, because
    /// every page call reads these fields.
    /// </summary>
    void Start ()
	{
		//　各パネルの紐付け
		BG_Panel					= GameObject.Find("BGPanel");
		// GameObject.Find matches the exact hierarchy name, spaces included (as in "UpPanelImg
		// 1"), and returns only active objects. Each panel must therefore be active in the scene
		// when Start runs; otherwise its field stays null and the first SetActive on it throws.
		Main_Panel					= GameObject.Find("MainPanel");
		MainBody_Panel				= GameObject.Find("MainBodyPanel");
		// MainHeader_Panel is off only on the room, community and UpRizarudo screens.
		// MainFooter_Panel is on only for the party and organization screens, the savior menu and
		// the picture-book list.
		MainHeader_Panel			= GameObject.Find("MainHeaderPanel");
		MainFooter_Panel			= GameObject.Find("MainFooterPanel");
		// Every screen-changing page method switches BG_Panel, MainBody_Panel, Main_Panel and
		// MenuFooter_Panel on, so screens differ only in header, main footer and content panels.
		MenuFooter_Panel			= GameObject.Find("MenuFooterPanel");
		
		SaviorStaus_Panel			= GameObject.Find("SaviorStausPanel");
		MyRoom_Panel				= GameObject.Find("MyRoomPanel");
		SaviorExplanation_Panel		= GameObject.Find("SaviorExplanationPanel");
		SaviorEvolutionUp_Panel		= GameObject.Find("SaviorEvolutionUpPanel");
		SaviorEvolutionUpMain_Panel	= GameObject.Find("SaviorEvolutionUpMainPanel");
		EvoMainSavior_Panel			= GameObject.Find("EvoMainSaviorPanel");
		SaviorEvolutionUpMaterial_Panel = GameObject.Find("SaviorEvolutionUpMaterialPanel");
		EvoMaterialSavior_Panel		= GameObject.Find("EvoMaterialSaviorPanel");
		EvoConfirmationMainSavior_Panel = GameObject.Find("EvoConfirmationMainSaviorPanel");
		EvoConfirmationMaterialSavior_Panel = GameObject.Find("EvoConfirmationMaterialSaviorPanel");
		SaviorEvolutionDialog_Panel = 	GameObject.Find("SaviorEvolutionDialogPanel");
		SaviorLevelUp_Panel			= GameObject.Find("SaviorLevelUpPanel");
		SaviorLevelUpMain_Panel		= GameObject.Find("SaviorLevelUpMainPanel");
		UpMainSavior_Panel			= GameObject.Find("UpMainSaviorPanel");
		SaviorLevelUpMaterial_Panel 	= GameObject.Find("SaviorLevelUpMaterialPanel");
		UpMaterialSavior_Panel		= GameObject.Find("UpMaterialSaviorPanel");
		LvConfirmationMainSavior_Panel = GameObject.Find("LvConfirmationMainSaviorPanel");
		LvConfirmationMaterialSavior_Panel = GameObject.Find("LvConfirmationMaterialSaviorPanel");
		SaviorLevelDialog_Panel 	= GameObject.Find("SaviorLevelDialogPanel");
		// SaviorFooter_Panel ends up shown on the evolution steps, on the level-up steps other
		// than the confirmation, and on SaviorSalePage. Every other screen-changing page leaves it
		// hidden.
		SaviorFooter_Panel			= GameObject.Find("SaviorFooterPanel");
		UpPanel_Img 				= GameObject.Find("UpPanelImg");
		UpPanel_Img1				= GameObject.Find("UpPanelImg 1");
		LvUpOk_Btn					= GameObject.Find("LvUpOkBtn");
		LvUpOk_Btn1					= GameObject.Find("LvUpOkBtn 1");
		EvoUpOk_Btn					= GameObject.Find("EvoUpOkBtn");
		EvoUpOk_Btn1				= GameObject.Find("EvoUpOkBtn 1");

		Community_Panel				= GameObject.Find("CommunityPanel");
		
		Party_Panel					= GameObject.Find("PartyPanel");
		PartyMain_Panel				= GameObject.Find("PartyMainPanel");
		PartyMember_Panel1			= GameObject.Find("PartyMemberPanel 1");
		PartyMember_Panel2			= GameObject.Find("PartyMemberPanel 2");
		PartyMember_Panel3			= GameObject.Find("PartyMemberPanel 3");
		PartyMember_Panel4			= GameObject.Find("PartyMemberPanel 4");
		Organization_Panel			= GameObject.Find("OrganizationPanel");
		PartySaviorList_Panel		= GameObject.Find("PartySaviorListPanel");
		PartyFighterList_Panel		= GameObject.Find("PartyFighterListPanel");
		TotalStatus_Img 			= GameObject.Find("TotalStatusImg");
		
		Savior_Panel				= GameObject.Find("SaviorPanel");
		SaviorMain_Panel			= GameObject.Find("SaviorMainPanel");
		SaviorSale_Panel			= GameObject.Find("SaviorSalePanel");
		SaviorSaleDialog_Panel		= GameObject.Find("SaviorSaleDialogPanel");
		SaviorSale_Dialog			= GameObject.Find("SaviorSaleDialog");
		SaviorSale_Dialog1			= GameObject.Find("SaviorSaleDialog 1");
		SaviorChangeOfClothes_Panel = GameObject.Find("SaviorChangeOfClothesPanel");
		DressSelection_Panel		= GameObject.Find("DressSelectionPanel");
		SallPanel_Img				= GameObject.Find("SallPanelImg");
		SaviorPictureBook_Panel 	= GameObject.Find("SaviorPictureBookPanel");
		CharaList_Panel				= GameObject.Find("CharaListPanel");
		CharaExplanation_Panel		= GameObject.Find("CharaExplanationPanel");
		CharaPicture_Panel			= GameObject.Find("CharaPicturePanel");
		UpRizarudo_Panel			= GameObject.Find("UpRizarudoPanel");
		UpRizarudoHeader_Panel		= GameObject.Find("UpRizarudoHeaderPanel");
		SortDialog_Panel			= GameObject.Find("SortDialogPanel");
		DressSortDialog_Panel		= GameObject.Find("DressSortDialogPanel");
		ErorrDialog_Panel			= GameObject.Find("ErorrDialogPanel");
		SDunitychan_generic 		= GameObject.Find("SD_unitychan_generic");
		Directional_light 			= GameObject.Find("Directional light");


		// Result戻りスクリプト取得
		resultBackContents = ClickDecision.getBackContents();

		// The stored button name picks which screen to reopen when the scene starts. Any other
		// value, null included, falls through to the room screen. For example, "Buy_Btn" opens
		// SaviorSalePage directly and never shows the room.
		if (resultBackContents == "SaviorList_Btn") {
			//図鑑画面の場合
			ChangeMyRoom cMyRoom = SelectScripts.GetComponent<ChangeMyRoom> ();

			// The page is called on the component found on SelectScripts, not on this instance.
			// That component reads its own panel fields, so its own Start lookups must already
			// have filled them. A missing component is only logged, and then no screen is set up.
			if (cMyRoom != null) {
				cMyRoom.SaviorPictureBookPage ();
			} else {
				// With no component found, every panel keeps the active state it had in the scene.
				Debug.LogWarning ("set Script!");
			}
		} else if (resultBackContents == "Buy_Btn") {
			//お店の場合
			ChangeMyRoom cMyRoom = SelectScripts.GetComponent<ChangeMyRoom> ();
			
			if (cMyRoom != null) {
				// The three return branches leave FadeMode and FadeModes unchanged. SaviorSalePage
				// runs no fade in any case.
				cMyRoom.SaviorSalePage ();
			} else {
				Debug.LogWarning ("set Script!");
			}
		} else if (resultBackContents == "PartyOrganization_Btn") {
			//編成の場合
			ChangeMyRoom cMyRoom = SelectScripts.GetComponent<ChangeMyRoom> ();
			
			if (cMyRoom != null) {
				// FadeModes is not set on this path, so the fade in PartyMemberPage1 depends on
				// the value left from earlier. "Yes" fades in, while "No" or a never-set null
				// shows the screen at once.
				cMyRoom.PartyMemberPage1 ();
			} else {
				Debug.LogWarning ("set Script!");
			}
		} else {
			// 初期設定
			FadeMode = "No";
			// On a default start, FadeMode "No" makes the first MyRoomPage call skip its fade.
			// FadeModes "Yes" makes the next PartyMemberPage1 or SaviorPage fade in.
			FadeModes = "Yes";

			//お部屋
			ChangeMyRoom cMyRoom = SelectScripts.GetComponent<ChangeMyRoom>();
			// Unlike the branches above, this call has no null check, so SelectScripts must carry
			// a ChangeMyRoom or this line throws a NullReferenceException.
			cMyRoom.MyRoomPage();
		}
	}


	/// <summary>
	/// Left empty. Screens change only when the public page methods are called.
	/// </summary>
	void Update ()
	{

	}

	/// <summary>
	/// BackContents is static, so it is shared by every instance and survives scene loads for the
	/// life of the app. In this class only SaviorEvolutionUpPage1 and SaviorLevelUpPage1 write it,
	/// and getBackContents reads it.
	/// </summary>
	public static string BackContents;
	/// <summary>
	/// Gates MyRoomPage's fade. "No" shows the room at once and then becomes "Yes". Any other
	/// value, null included, fades in.
	/// </summary>
	public static string FadeMode;
	/// <summary>
	/// Gates the fade of PartyMemberPage1 and SaviorPage: "Yes" fades in and the fade callback sets
	/// it to "No", and MyRoomPage's fade callback sets it back to "Yes". A trace from a default
	/// start, with each callback run: room (no fade), party (fade, then "No"), savior menu (no
	/// fade), room (fade, then "Yes"), savior menu (fade).
	/// </summary>
	public static string FadeModes;

	/// <summary>
	/// Shows the room screen with the 3D model. Both branches set the same panels and differ only
	/// in whether a fade runs and which flag changes.
	/// </summary>
	public void MyRoomPage() {

		// String == compares values, so a null FadeMode takes the fading else-branch.
		if(FadeMode == "No")
		{
			// 画面の描画制御
			MyRoom_Panel.SetActive (true);
			SaviorExplanation_Panel.SetActive (false);
			SaviorEvolutionUp_Panel.SetActive (false);
			SaviorLevelUp_Panel.SetActive (false);
			Savior_Panel.SetActive (false);
			
			SaviorFooter_Panel.SetActive (false);
			
			BG_Panel.SetActive (true);
			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (false);
			MainFooter_Panel.SetActive (false);
			MenuFooter_Panel.SetActive (true);
			
			SaviorStaus_Panel.SetActive (false);
			
			Community_Panel.SetActive (false);
			Party_Panel.SetActive (false);
			UpRizarudo_Panel.SetActive (false);
			UpRizarudoHeader_Panel.SetActive (false);
			DressSortDialog_Panel.SetActive (false);
			SortDialog_Panel.SetActive (false);
			ErorrDialog_Panel.SetActive (false);
			
			SDunitychan_generic.SetActive (true);
			Directional_light.SetActive (true);

			// Set at once rather than in a callback, so only the first call after a default start
			// skips the fade, and later calls take the else-branch.
			FadeMode = "Yes";
		}
		else
		{
			// 画面の描画制御
			MyRoom_Panel.SetActive (true);
			SaviorExplanation_Panel.SetActive (false);
			SaviorEvolutionUp_Panel.SetActive (false);
			SaviorLevelUp_Panel.SetActive (false);
			Savior_Panel.SetActive (false);
			
			SaviorFooter_Panel.SetActive (false);
			
			BG_Panel.SetActive (true);
			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (false);
			MainFooter_Panel.SetActive (false);
			MenuFooter_Panel.SetActive (true);
			
			SaviorStaus_Panel.SetActive (false);
			
			Community_Panel.SetActive (false);
			Party_Panel.SetActive (false);
			UpRizarudo_Panel.SetActive (false);
			UpRizarudoHeader_Panel.SetActive (false);
			DressSortDialog_Panel.SetActive (false);
			SortDialog_Panel.SetActive (false);
			ErorrDialog_Panel.SetActive (false);
			
			SDunitychan_generic.SetActive (true);
			Directional_light.SetActive (true);
			
			//画面遷移エフェクト
			ScreenFadeManager manager = ScreenFadeManager.Instance;
			// The callback re-arms FadeModes so that the next PartyMemberPage1 or SaviorPage fades
			// in. FadeModes keeps its old value until FadeIn invokes this callback.
			manager.FadeIn(1, Color.black, () => {
				FadeModes = "Yes";
			});
		}

	}

	/// <summary>
	/// Shows the savior explanation with the status panel and main header. It runs no fade and does
	/// not touch the footer images or OK buttons, which keep whatever an earlier page set.
	/// </summary>
	public void SaviorExplanationPage(){
		// 画面の描画制御
		print("savior ExplanationPage");
		SaviorExplanation_Panel.SetActive (true);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (true);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);

		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
		
		//確認
		UnityEngine.UI.Toggle tgl = GetComponent<UnityEngine.UI.Toggle>();
		// tgl comes from this script's own GameObject, not from a panel. GetComponent returns null
		// when that object has no Toggle, and reading isOn then throws, so the object must carry
		// one.
		bool tglIsOn = tgl.isOn;
		Debug.Log(tglIsOn);
	}

	/// <summary>
	/// Entry step of the evolution flow, with SaviorEvolutionUpMain_Panel on and
	/// EvoMainSavior_Panel off. The footer shows UpPanel_Img and EvoUpOk_Btn, and the screen fades
	/// in. It does not touch SaviorStaus_Panel, so a status panel opened by SaviorExplanationPage
	/// stays on.
	/// </summary>
	public void SaviorEvolutionUpPage(){
		// 画面の描画制御
		print("savior EvolutionUpPage");
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (true);
		SaviorEvolutionUpMain_Panel.SetActive (true);
		EvoMainSavior_Panel.SetActive (false);
		SaviorEvolutionUpMaterial_Panel.SetActive (false);
		EvoMaterialSavior_Panel.SetActive (false);
		SaviorEvolutionDialog_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (true);
		UpPanel_Img1.SetActive (false);
		EvoUpOk_Btn.SetActive (true);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
		
		//画面遷移エフェクト
		ScreenFadeManager manager = ScreenFadeManager.Instance;
		// The callback is empty, so this fade changes neither FadeMode nor FadeModes.
		manager.FadeIn(1, Color.black, () => {
		});
	}
	/// <summary>
	/// Same panel states as SaviorEvolutionUpPage, but EvoMainSavior_Panel is switched on and no
	/// fade runs. SaviorStaus_Panel is again left as it was.
	/// </summary>
	public void SaviorEvolutionUpMainPage(){
		// 画面の描画制御
		print("savior EvolutionUpMainPage");
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (true);
		SaviorEvolutionUpMain_Panel.SetActive (true);
		EvoMainSavior_Panel.SetActive (true);
		SaviorEvolutionUpMaterial_Panel.SetActive (false);
		EvoMaterialSavior_Panel.SetActive (false);
		SaviorEvolutionDialog_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (true);
		UpPanel_Img1.SetActive (false);
		EvoUpOk_Btn.SetActive (true);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}


	/// <summary>
	/// Moves from the main area to the material area: SaviorEvolutionUpMain_Panel goes off and
	/// SaviorEvolutionUpMaterial_Panel goes on. The footer switches to UpPanel_Img1 and
	/// EvoUpOk_Btn1.
	/// </summary>
	public void SaviorEvolutionUpMaterialPage(){
		// 画面の描画制御
		print("savior EvolutionUpMaterialPage");
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (true);
		SaviorEvolutionUpMain_Panel.SetActive (false);
		EvoMainSavior_Panel.SetActive (false);
		SaviorEvolutionUpMaterial_Panel.SetActive (true);
		EvoMaterialSavior_Panel.SetActive (false);
		SaviorEvolutionDialog_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (false);
		UpPanel_Img1.SetActive (true);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (true);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);

	}

	/// <summary>
	/// Same as SaviorEvolutionUpMaterialPage, with EvoMaterialSavior_Panel also shown.
	/// </summary>
	public void SaviorEvolutionUpMaterialPage1(){
		// 画面の描画制御
		print("savior EvolutionUpMaterialPage1");
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (true);
		SaviorEvolutionUpMain_Panel.SetActive (false);
		EvoMainSavior_Panel.SetActive (false);
		SaviorEvolutionUpMaterial_Panel.SetActive (true);
		EvoMaterialSavior_Panel.SetActive (true);
		SaviorEvolutionDialog_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		
		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (false);
		UpPanel_Img1.SetActive (true);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (true);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}

	/// <summary>
	/// Confirmation step. The main and material areas are both hidden, and
	/// SaviorEvolutionDialog_Panel is shown with both confirmation panels. Unlike the earlier
	/// evolution steps, it also hides SaviorStaus_Panel.
	/// </summary>
	public void SaviorEvolutionUpPage1(){
		// 画面の描画制御
		print("savior EvolutionUpPage1");
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (true);
		SaviorEvolutionUpMain_Panel.SetActive (false);
		EvoMainSavior_Panel.SetActive (false);
		SaviorEvolutionUpMaterial_Panel.SetActive (false);
		EvoMaterialSavior_Panel.SetActive (false);
		SaviorEvolutionDialog_Panel.SetActive (true);
		// No method in this class switches these two confirmation panels off, so they stay active
		// between visits.
		EvoConfirmationMainSavior_Panel.SetActive (true);
		EvoConfirmationMaterialSavior_Panel.SetActive (true);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (false);
		UpPanel_Img1.SetActive (true);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (true);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);

		// After this, getBackContents returns "SaviorEvolutionUp". The value stays, even across
		// scene loads, until SaviorLevelUpPage1 overwrites it.
		BackContents = "SaviorEvolutionUp";
	}

	/// <summary>
	/// Entry step of the level-up flow. It matches SaviorEvolutionUpPage but also hides
	/// SaviorMain_Panel and SaviorStaus_Panel. The footer shows UpPanel_Img and LvUpOk_Btn, and the
	/// screen fades in with an empty callback, leaving both flags unchanged.
	/// </summary>
	public void SaviorLevelUpPage(){
		// 画面の描画制御
		print("savior LevelUpPage");
		SaviorMain_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (true);
		SaviorLevelUpMain_Panel.SetActive (true);
		UpMainSavior_Panel.SetActive (false);
		SaviorLevelUpMaterial_Panel.SetActive (false);
		UpMaterialSavior_Panel.SetActive (false);
		SaviorLevelDialog_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (true);
		UpPanel_Img1.SetActive (false);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (true);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
		
		//画面遷移エフェクト
		ScreenFadeManager manager = ScreenFadeManager.Instance;
		manager.FadeIn(1, Color.black, () => {
		});
	}
	/// <summary>
	/// Level-up main step with UpMainSavior_Panel shown and no fade. The other panel states match
	/// SaviorLevelUpPage.
	/// </summary>
	public void SaviorLevelUpMainPage(){
		// 画面の描画制御
		print("savior LevelUpMainPage");
		SaviorMain_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (true);
		SaviorLevelUpMain_Panel.SetActive (true);
		UpMainSavior_Panel.SetActive (true);
		SaviorLevelUpMaterial_Panel.SetActive (false);
		UpMaterialSavior_Panel.SetActive (false);
		SaviorLevelDialog_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (true);
		UpPanel_Img1.SetActive (false);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (true);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}

	/// <summary>
	/// Moves to the level-up material area. SaviorLevelUpMain_Panel goes off, and the footer
	/// switches to UpPanel_Img1 and LvUpOk_Btn1.
	/// </summary>
	public void SaviorLevelUpMaterialPage(){
		// 画面の描画制御
		print("savior LevelUpMaterialPage");
		SaviorMain_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (true);
		SaviorLevelUpMain_Panel.SetActive (false);
		UpMainSavior_Panel.SetActive (false);
		SaviorLevelUpMaterial_Panel.SetActive (true);
		UpMaterialSavior_Panel.SetActive (false);
		SaviorLevelDialog_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (false);
		UpPanel_Img1.SetActive (true);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (true);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}

	/// <summary>
	/// Same as SaviorLevelUpMaterialPage, with UpMaterialSavior_Panel also shown.
	/// </summary>
	public void SaviorLevelUpMaterialPage1(){
		// 画面の描画制御
		print("savior LevelUpMaterialPage1");
		SaviorMain_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (true);
		SaviorLevelUpMain_Panel.SetActive (false);
		UpMainSavior_Panel.SetActive (false);
		SaviorLevelUpMaterial_Panel.SetActive (true);
		UpMaterialSavior_Panel.SetActive (true);
		SaviorLevelDialog_Panel.SetActive (false);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (false);
		UpPanel_Img1.SetActive (true);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (true);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Level-up confirmation: SaviorLevelDialog_Panel is shown with both confirmation panels.
	/// Unlike SaviorEvolutionUpPage1, it hides SaviorFooter_Panel and both footer images while
	/// still switching LvUpOk_Btn1 on. It also records "SaviorLevelUp" in BackContents.
	/// </summary>
	public void SaviorLevelUpPage1(){
		// 画面の描画制御
		print("savior LevelUpPage1");
		SaviorMain_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (true);
		SaviorLevelUpMain_Panel.SetActive (false);
		UpMainSavior_Panel.SetActive (false);
		SaviorLevelUpMaterial_Panel.SetActive (false);
		UpMaterialSavior_Panel.SetActive (false);
		SaviorLevelDialog_Panel.SetActive (true);
		LvConfirmationMainSavior_Panel.SetActive (true);
		LvConfirmationMaterialSavior_Panel.SetActive (true);
		Savior_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);
		SallPanel_Img.SetActive (false);
		UpPanel_Img.SetActive (false);
		UpPanel_Img1.SetActive (false);
		EvoUpOk_Btn.SetActive (false);
		LvUpOk_Btn.SetActive (false);
		EvoUpOk_Btn1.SetActive (false);
		LvUpOk_Btn1.SetActive (true);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);
		
		MyRoom_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
		
		//戻るのスクリプト用
		BackContents = "SaviorLevelUp";
	}

	/// <summary>
	/// Party screen with member slot 1 and TotalStatus_Img. Both branches set identical panel
	/// states, and FadeModes only decides whether a fade-in runs. Start calls this directly for
	/// "PartyOrganization_Btn".
	/// </summary>
	public void PartyMemberPage1(){
		print("savior PartyMemberPage1");
		// 画面の描画制御
		if(FadeModes == "Yes") 
		{
			Party_Panel.SetActive (true);
			PartyMain_Panel.SetActive (true);
			PartyMember_Panel1.SetActive (true);
			PartyMember_Panel2.SetActive (false);
			PartyMember_Panel3.SetActive (false);
			PartyMember_Panel4.SetActive (false);
			TotalStatus_Img.SetActive (true);
			Organization_Panel.SetActive (false);
			PartySaviorList_Panel.SetActive (false);
			PartyFighterList_Panel.SetActive (false);
			
			BG_Panel.SetActive (true);
			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (true);
			MainFooter_Panel.SetActive (true);
			MenuFooter_Panel.SetActive (true);
			
			SaviorStaus_Panel.SetActive (false);

			SaviorFooter_Panel.SetActive (false);

			Community_Panel.SetActive (false);
			UpRizarudoHeader_Panel.SetActive (false);
			MyRoom_Panel.SetActive (false);
			SaviorExplanation_Panel.SetActive (false);
			SaviorEvolutionUp_Panel.SetActive (false);
			SaviorLevelUp_Panel.SetActive (false);
			Savior_Panel.SetActive (false);
			UpRizarudo_Panel.SetActive (false);
			DressSortDialog_Panel.SetActive (false);
			SortDialog_Panel.SetActive (false);
			ErorrDialog_Panel.SetActive (false);
			
			SDunitychan_generic.SetActive (false);
			Directional_light.SetActive (false);

			//画面遷移エフェクト
			ScreenFadeManager manager = ScreenFadeManager.Instance;
			// Setting "No" after the fade also makes SaviorPage skip its fade, because both
			// methods read the same flag. Only MyRoomPage's fade sets it back to "Yes".
			manager.FadeIn(1, Color.black, () => {
				FadeModes = "No";
			});
		}
		else
		{
			Party_Panel.SetActive (true);
			PartyMain_Panel.SetActive (true);
			PartyMember_Panel1.SetActive (true);
			PartyMember_Panel2.SetActive (false);
			PartyMember_Panel3.SetActive (false);
			PartyMember_Panel4.SetActive (false);
			TotalStatus_Img.SetActive (true);
			Organization_Panel.SetActive (false);
			PartySaviorList_Panel.SetActive (false);
			PartyFighterList_Panel.SetActive (false);
			
			BG_Panel.SetActive (true);
			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (true);
			MainFooter_Panel.SetActive (true);
			MenuFooter_Panel.SetActive (true);
			
			SaviorStaus_Panel.SetActive (false);

			SaviorFooter_Panel.SetActive (false);

			Community_Panel.SetActive (false);
			UpRizarudoHeader_Panel.SetActive (false);
			MyRoom_Panel.SetActive (false);
			SaviorExplanation_Panel.SetActive (false);
			SaviorEvolutionUp_Panel.SetActive (false);
			SaviorLevelUp_Panel.SetActive (false);
			Savior_Panel.SetActive (false);
			UpRizarudo_Panel.SetActive (false);
			DressSortDialog_Panel.SetActive (false);
			SortDialog_Panel.SetActive (false);
			ErorrDialog_Panel.SetActive (false);
			
			SDunitychan_generic.SetActive (false);
			Directional_light.SetActive (false);
		}
		
	}
	/// <summary>
	/// Same layout as PartyMemberPage1 with slot 2 instead of slot 1. This page and the slot 3 and
	/// slot 4 pages never read FadeModes and never fade.
	/// </summary>
	public void PartyMemberPage2(){
		// 画面の描画制御
		print("savior PartyMemberPage2");
		Party_Panel.SetActive (true);
		PartyMain_Panel.SetActive (true);
		PartyMember_Panel1.SetActive (false);
		PartyMember_Panel2.SetActive (true);
		PartyMember_Panel3.SetActive (false);
		PartyMember_Panel4.SetActive (false);
		TotalStatus_Img.SetActive (true);
		Organization_Panel.SetActive (false);
		PartySaviorList_Panel.SetActive (false);
		PartyFighterList_Panel.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Slot 3 variant of the party screen. Every other panel state matches PartyMemberPage2.
	/// </summary>
	public void PartyMemberPage3(){
		// 画面の描画制御
		print("savior PartyMemberPage3");
		Party_Panel.SetActive (true);
		PartyMain_Panel.SetActive (true);
		PartyMember_Panel1.SetActive (false);
		PartyMember_Panel2.SetActive (false);
		PartyMember_Panel3.SetActive (true);
		PartyMember_Panel4.SetActive (false);
		TotalStatus_Img.SetActive (true);
		Organization_Panel.SetActive (false);
		PartySaviorList_Panel.SetActive (false);
		PartyFighterList_Panel.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Slot 4 variant of the party screen, again with TotalStatus_Img shown.
	/// </summary>
	public void PartyMemberPage4(){
		// 画面の描画制御
		print("savior PartyMemberPage4");
		Party_Panel.SetActive (true);
		PartyMain_Panel.SetActive (true);
		PartyMember_Panel1.SetActive (false);
		PartyMember_Panel2.SetActive (false);
		PartyMember_Panel3.SetActive (false);
		PartyMember_Panel4.SetActive (true);
		TotalStatus_Img.SetActive (true);
		Organization_Panel.SetActive (false);
		PartySaviorList_Panel.SetActive (false);
		PartyFighterList_Panel.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Organization view. All four member slots and TotalStatus_Img are hidden, and
	/// Organization_Panel is shown with neither list. It does not touch the explanation, evolution
	/// or level-up panels, so they keep the state they had.
	/// </summary>
	public void PartyOrganizationPage(){
		// 画面の描画制御
		print("savior PartyOrganizationPage");
		Party_Panel.SetActive (true);
		PartyMain_Panel.SetActive (true);
		PartyMember_Panel1.SetActive (false);
		PartyMember_Panel2.SetActive (false);
		PartyMember_Panel3.SetActive (false);
		PartyMember_Panel4.SetActive (false);
		TotalStatus_Img.SetActive (false);
		Organization_Panel.SetActive (true);
		PartySaviorList_Panel.SetActive (false);
		PartyFighterList_Panel.SetActive (false);
		
		Savior_Panel.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Organization view with PartySaviorList_Panel open and the fighter list closed.
	/// </summary>
	public void PartyOrganizationPage1(){
		print("savior PartyOrganizationPage1");
		// 画面の描画制御
		Party_Panel.SetActive (true);
		PartyMain_Panel.SetActive (true);
		PartyMember_Panel1.SetActive (false);
		PartyMember_Panel2.SetActive (false);
		PartyMember_Panel3.SetActive (false);
		PartyMember_Panel4.SetActive (false);
		TotalStatus_Img.SetActive (false);
		Organization_Panel.SetActive (true);
		PartySaviorList_Panel.SetActive (true);
		PartyFighterList_Panel.SetActive (false);
		
		Savior_Panel.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Organization view with PartyFighterList_Panel open instead. The organization pages never
	/// show both lists at once.
	/// </summary>
	public void PartyOrganizationPage2(){
		print("savior PartyOrganizationPage2");
		// 画面の描画制御
		Party_Panel.SetActive (true);
		PartyMain_Panel.SetActive (true);
		PartyMember_Panel1.SetActive (false);
		PartyMember_Panel2.SetActive (false);
		PartyMember_Panel3.SetActive (false);
		PartyMember_Panel4.SetActive (false);
		TotalStatus_Img.SetActive (false);
		Organization_Panel.SetActive (true);
		PartySaviorList_Panel.SetActive (false);
		PartyFighterList_Panel.SetActive (true);
		
		Savior_Panel.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}

	/// <summary>
	/// Community screen, one of the two screens that keep the 3D model and light on. It fades in
	/// with an empty callback and leaves the explanation, evolution and level-up panels as they
	/// were.
	/// </summary>
	public void SaviorCommunityPage(){
		// 画面の描画制御
		print("savior PartyCommunityPage");
		Community_Panel.SetActive (true);
		
		SDunitychan_generic.SetActive (true);
		Directional_light.SetActive (true);

		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (false);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);

		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Party_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);

		//画面遷移エフェクト
		ScreenFadeManager manager = ScreenFadeManager.Instance;
		manager.FadeIn(1, Color.black, () => {
		});
	}

	/// <summary>
	/// Shows UpRizarudo_Panel with its own header in place of MainHeader_Panel, which is hidden. No
	/// fade runs.
	/// </summary>
	public void UpRizarudoPage(){
		// 画面の描画制御
		print("savior UpRizarudoPage");
		UpRizarudo_Panel.SetActive (true);
		UpRizarudoHeader_Panel.SetActive (true);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (false);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Savior menu with SaviorMain_Panel on and each savior sub-panel off. Its fade logic matches
	/// PartyMemberPage1 and shares the same FadeModes flag, so a fade shown here suppresses the
	/// next party fade as well.
	/// </summary>
	public void SaviorPage(){
		print("savior SaviorPage");

		// 画面の描画制御
		if(FadeModes == "Yes") 
		{
			Savior_Panel.SetActive (true);
			SaviorMain_Panel.SetActive (true);
			SaviorSale_Panel.SetActive (false);
			SaviorSaleDialog_Panel.SetActive (false);
			SaviorChangeOfClothes_Panel.SetActive (false);
			DressSelection_Panel.SetActive (false);
			SaviorPictureBook_Panel.SetActive (false);
			
			SaviorFooter_Panel.SetActive (false);
			
			BG_Panel.SetActive (true);
			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (true);
			MainFooter_Panel.SetActive (true);
			MenuFooter_Panel.SetActive (true);
			
			SaviorStaus_Panel.SetActive (false);
			
			SaviorFooter_Panel.SetActive (false);
			
			SaviorExplanation_Panel.SetActive (false);
			SaviorEvolutionUp_Panel.SetActive (false);
			SaviorLevelUp_Panel.SetActive (false);
			Community_Panel.SetActive (false);
			MyRoom_Panel.SetActive (false);
			Party_Panel.SetActive (false);
			UpRizarudo_Panel.SetActive (false);
			UpRizarudoHeader_Panel.SetActive (false);
			SortDialog_Panel.SetActive (false);
			DressSortDialog_Panel.SetActive (false);
			ErorrDialog_Panel.SetActive (false);
			
			SDunitychan_generic.SetActive (false);
			Directional_light.SetActive (false);
			
			//画面遷移エフェクト
			ScreenFadeManager manager = ScreenFadeManager.Instance;
			manager.FadeIn(1, Color.black, () => {
				FadeModes = "No";
			});
		}
		else
		{
			Savior_Panel.SetActive (true);
			SaviorMain_Panel.SetActive (true);
			SaviorSale_Panel.SetActive (false);
			SaviorSaleDialog_Panel.SetActive (false);
			SaviorChangeOfClothes_Panel.SetActive (false);
			DressSelection_Panel.SetActive (false);
			SaviorPictureBook_Panel.SetActive (false);
			
			SaviorFooter_Panel.SetActive (false);
			
			BG_Panel.SetActive (true);
			MainBody_Panel.SetActive (true);
			Main_Panel.SetActive (true);
			MainHeader_Panel.SetActive (true);
			MainFooter_Panel.SetActive (true);
			MenuFooter_Panel.SetActive (true);
			
			SaviorStaus_Panel.SetActive (false);
			
			SaviorFooter_Panel.SetActive (false);
			
			SaviorExplanation_Panel.SetActive (false);
			SaviorEvolutionUp_Panel.SetActive (false);
			SaviorLevelUp_Panel.SetActive (false);
			Community_Panel.SetActive (false);
			MyRoom_Panel.SetActive (false);
			Party_Panel.SetActive (false);
			UpRizarudo_Panel.SetActive (false);
			UpRizarudoHeader_Panel.SetActive (false);
			SortDialog_Panel.SetActive (false);
			DressSortDialog_Panel.SetActive (false);
			ErorrDialog_Panel.SetActive (false);
			
			SDunitychan_generic.SetActive (false);
			Directional_light.SetActive (false);
		}
	}

	/// <summary>
	/// Sale screen: SaviorSale_Panel replaces SaviorMain_Panel, and the footer shows SallPanel_Img.
	/// Only UpPanel_Img is hidden, so UpPanel_Img1 and the four OK buttons keep the state an
	/// upgrade page left. Start calls this directly for "Buy_Btn".
	/// </summary>
	public void SaviorSalePage(){
		// 画面の描画制御
		print("savior SaviorSalePage");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (true);
		SaviorSaleDialog_Panel.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (false);
		SaviorPictureBook_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);

		SallPanel_Img.SetActive (true);
		UpPanel_Img.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);

		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);

		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Opens the sale dialog showing SaviorSale_Dialog, with SaviorSale_Dialog1 hidden. The rest of
	/// the panel states follow SaviorSalePage.
	/// </summary>
	public void SaviorSalePage1(){
		// 画面の描画制御
		print("savior SaviorSalePage1");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (true);
		SaviorSaleDialog_Panel.SetActive (true);
		SaviorSale_Dialog.SetActive (true);
		SaviorSale_Dialog1.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (false);
		SaviorPictureBook_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (true);
		UpPanel_Img.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		// SetActive takes effect at once and the later call wins. The footer switched on above
		// therefore ends hidden while the dialog is open.
		SaviorFooter_Panel.SetActive (false);

		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Same as SaviorSalePage1 but shows SaviorSale_Dialog1 instead of SaviorSale_Dialog. The
	/// footer again ends hidden.
	/// </summary>
	public void SaviorSalePage2(){
		// 画面の描画制御
		print("savior SaviorSalePage2");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (true);
		SaviorSaleDialog_Panel.SetActive (true);
		SaviorSale_Dialog.SetActive (false);
		SaviorSale_Dialog1.SetActive (true);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (false);
		SaviorPictureBook_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (true);
		SallPanel_Img.SetActive (true);
		UpPanel_Img.SetActive (false);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Opens the picture-book list (CharaList_Panel). Each call reloads the savior rows through
	/// GameManager and, when the load succeeds, moves the list back to its first row. Start calls
	/// this directly for "SaviorList_Btn".
	/// </summary>
	public void SaviorPictureBookPage(){
		// 画面の描画制御
		print("savior SaviorPictureBookPage");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (false);
		SaviorSaleDialog_Panel.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		SaviorPictureBook_Panel.SetActive (true);
		CharaList_Panel.SetActive (true);
		CharaExplanation_Panel.SetActive (false);
		CharaPicture_Panel.SetActive (false);

		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (true);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);

		try{
			// savior_MSTテーブルのレコード数取得
			SaviorNums = GameManager.GetCountSql("get_savior",null,0,0);
			
			// 値が取得できたか？
			SaviorStatus = GameManager.GetSql("get_savior",null,null,0,6);
			
			//トップは0から
			SaviorStatusTop = 0;

		}catch(Exception e){
			// Reached if either GameManager call throws. The panels are already switched above, so
			// the list screen still shows. SaviorStatusTop and SaviorNums keep their previous
			// values when the failure comes before they are set.
			print("savior "+e);
			// With an empty list, each SaviorPictureBookPage1 call returns at its bounds check.
			// For example, Count 0 and sel 0 gives 0 >= 0.
			SaviorStatus = new List<Hashtable>();
		}
	}
	/// <summary>
	/// Opens the detail page for the row picked on the list. sel is the position on the visible
	/// list, and adding SaviorStatusTop gives the index into SaviorStatus. SaviorPictureBookPage
	/// must have run first, because SaviorStatus is null until then and reading Count would throw.
	/// </summary>
	public void SaviorPictureBookPage1(int sel){
		// 画面の描画制御
		print("savior SaviorPictureBookPage1");
		
		//リストの数を超えて表示しないように
		if(SaviorStatusTop + sel >= SaviorStatus.Count){
			// An out-of-range pick leaves the screen unchanged. For example, with 6 rows loaded
			// and SaviorStatusTop 0, sel 5 opens index 5 and sel 6 returns here. Only the upper
			// bound is tested, so sel must not be negative.
			return;
		}
		//選択した値＋トップの値
		SaviorStatusCur = SaviorStatusTop + sel;
		
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (false);
		SaviorSaleDialog_Panel.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		SaviorPictureBook_Panel.SetActive (true);
		CharaList_Panel.SetActive (false);
		CharaExplanation_Panel.SetActive (true);
		CharaPicture_Panel.SetActive (false);

		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		// The detail page shows SaviorStaus_Panel, while the list page hides it.
		SaviorStaus_Panel.SetActive (true);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
		
		// Reads the chosen row's "savior_mst" Hashtable and its "savior_name" entry. A missing
		// "savior_mst" key yields null, and the second lookup then throws. A missing "savior_name"
		// yields null text. A value of another type throws InvalidCastException.
		SaviorPictureBookPage1Name.text = (String)((Hashtable)((Hashtable)SaviorStatus[SaviorStatusCur])["savior_mst"])["savior_name"];
		
	}
	/// <summary>
	/// Picture page showing CharaPicture_Panel. It reads neither SaviorStatus nor SaviorStatusCur,
	/// so it can run before any rows are loaded.
	/// </summary>
	public void SaviorPictureBookPage2(){
		// 画面の描画制御
		print("savior SaviorPictureBookPage2");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (false);
		SaviorSaleDialog_Panel.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		SaviorPictureBook_Panel.SetActive (true);
		CharaList_Panel.SetActive (false);
		CharaExplanation_Panel.SetActive (false);
		CharaPicture_Panel.SetActive (true);
		
		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Change-of-clothes screen with SaviorStaus_Panel shown and the savior footer hidden.
	/// </summary>
	public void SaviorChangeOfClothesPage(){
		// 画面の描画制御
		print("savior SaviorChangeOfClothesPage");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (false);
		SaviorSaleDialog_Panel.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (true);
		DressSelection_Panel.SetActive (false);
		SaviorPictureBook_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (true);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// Dress selection screen. Its surroundings match the clothes screen, with DressSelection_Panel
	/// in place of SaviorChangeOfClothes_Panel.
	/// </summary>
	public void SaviorDressSelectionPage(){
		
		// 画面の描画制御
		print("savior SaviorDressSelectionPage");
		Savior_Panel.SetActive (true);
		SaviorMain_Panel.SetActive (false);
		SaviorSale_Panel.SetActive (false);
		SaviorSaleDialog_Panel.SetActive (false);
		SaviorChangeOfClothes_Panel.SetActive (false);
		DressSelection_Panel.SetActive (true);
		SaviorPictureBook_Panel.SetActive (false);

		SaviorFooter_Panel.SetActive (false);

		BG_Panel.SetActive (true);
		MainBody_Panel.SetActive (true);
		Main_Panel.SetActive (true);
		MainHeader_Panel.SetActive (true);
		MainFooter_Panel.SetActive (false);
		MenuFooter_Panel.SetActive (true);
		
		SaviorStaus_Panel.SetActive (true);

		SaviorFooter_Panel.SetActive (false);

		Community_Panel.SetActive (false);
		MyRoom_Panel.SetActive (false);
		SaviorExplanation_Panel.SetActive (false);
		SaviorEvolutionUp_Panel.SetActive (false);
		SaviorLevelUp_Panel.SetActive (false);
		Party_Panel.SetActive (false);
		UpRizarudo_Panel.SetActive (false);
		UpRizarudoHeader_Panel.SetActive (false);
		SortDialog_Panel.SetActive (false);
		DressSortDialog_Panel.SetActive (false);
		ErorrDialog_Panel.SetActive (false);
		
		SDunitychan_generic.SetActive (false);
		Directional_light.SetActive (false);
	}
	/// <summary>
	/// The sort dialogs and the error dialog each toggle only their own panel and leave the screen
	/// beneath as it is. Each screen-changing page method hides all three again.
	/// </summary>
	public void SortDialogPage(){
		SortDialog_Panel.SetActive (true);
	}
	public void SortDialogEndPage(){
		SortDialog_Panel.SetActive (false);
	}
	/// <summary>
	/// Opens the dress sort dialog over the current screen. DressSortDialogEndPage closes it.
	/// </summary>
	public void DressSortDialogPage(){
		DressSortDialog_Panel.SetActive (true);
	}
	public void DressSortDialogEndPage(){
		DressSortDialog_Panel.SetActive (false);
	}
	/// <summary>
	/// Opens the error dialog over the current screen. ErorrDialogEndPage closes it.
	/// </summary>
	public void ErorrDialogPage(){
		ErorrDialog_Panel.SetActive (true);
	}
	public void ErorrDialogEndPage(){
		ErorrDialog_Panel.SetActive (false);
	}
	/// <summary>
	/// Returns the static BackContents. It stays null until SaviorEvolutionUpPage1 or
	/// SaviorLevelUpPage1 has run in this app session.
	/// </summary>
	public static String getBackContents(){
		return BackContents;
	}
}
