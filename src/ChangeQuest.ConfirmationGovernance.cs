/*
 * Switches the quest scene between its pages and dialogs by setting the active state of a fixed
 * set of panels. These cover the area, stage and quest confirmation dialogs, item selection,
 * governance screens, prisoner screens and the savior detail view. Most page methods set every
 * related flag explicitly, so the result barely depends on what was shown before, and many
 * register the back button target through GameManager.SetBack. Item selection runs ItemPage, then
 * ItemMainPage, whose callback stores the chosen item in ItemPartyPanel and returns to party
 * selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class ChangeQuest : MonoBehaviour
{
	/// <summary>
	/// Shows the area confirmation dialog over the quest screen after loading QuestTop_Panel and
	/// running AreaCheck; the back target is not changed.
	/// </summary>
	public void QuestAreaConfirmationPage( )
	{
		Quest_Panel.SetActive( true );
		LoadPrefab( QuestTop_Panel );
		AreaCheck( );
		QuestSelect_Panel.SetActive( false );
		QuestListScroll_Panel.SetActive( false );
		QuestArena_Panel.SetActive( false );
		QuestGuild_Panel.SetActive( false );
		BG_Panel.SetActive( true );
		MainBody_Panel.SetActive( true );
		Main_Panel.SetActive( true );
		MainHeader_Panel.SetActive( true );
		MainFooter_Panel.SetActive( true );
		MenuFooter_Panel.SetActive( true );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( true );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Hides Dialog_Panel and all its child dialogs and leaves the page beneath as it was.
	/// QuestStageConfirmationEndPage and QuestSelectConfirmationEndPage perform the same steps.
	/// </summary>
	public void QuestAreaConfirmationEndPage( )
	{
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Stores the chosen stage number in GameManager so it is in place when QuestSelectPage runs.
	/// </summary>
	public void OnSelStage( int num )
	{
		GameManager.stage_num = num;
		QuestSelectPage( );
	}

	/// <summary>
	/// Both branches register QuestPage as the back target and set identical panel flags; they
	/// differ only in the prefab handed to LoadPrefab.
	/// </summary>
	public void QuestStageConfirmationPage( )
	{
		if ( GameManager.StageValueSet == 0 )
		{
			GameManager.SetBack( QuestPage );
			Quest_Panel.SetActive( true );
			// area_num is 1-based here: area_num 1 loads QuestStage_Panel[0], so it must lie
			// between 1 and the array length. The other branch passes null instead.
			LoadPrefab( QuestStage_Panel[ GameManager.area_num - 1 ] );
			StageCheck( );
			QuestSelect_Panel.SetActive( false );
			QuestListScroll_Panel.SetActive( false );
			QuestArena_Panel.SetActive( false );
			QuestGuild_Panel.SetActive( false );
			BG_Panel.SetActive( true );
			MainBody_Panel.SetActive( true );
			Main_Panel.SetActive( true );
			MainHeader_Panel.SetActive( true );
			MainFooter_Panel.SetActive( true );
			MenuFooter_Panel.SetActive( true );
			Event_Panel.SetActive( false );
			Event_Quest_Panel.SetActive( false );
			Confirmation_Panel.SetActive( false );
			Savior_DetailPanel.SetActive( false );
			TowerEvent_Panel.SetActive( false );
			Confirmation_Panel2.SetActive( false );
			Dialog_Panel.SetActive( true );
			QuestAreaConfirmation_Panel.SetActive( false );
			QuestStageConfirmation_Panel.SetActive( true );
			QuestSelectConfirmation_Panel.SetActive( false );
			EventStartDialog_Panel.SetActive( false );
			EventShortagetDialog_Panel.SetActive( false );
			EventShortagetDialog_Panel1.SetActive( false );
			HelperFriend_Panel.SetActive( false );
			ErorrDialog_Panel.SetActive( false );
			GovernanceDialog_Panel.SetActive( false );
			GovernanceNgDialog_Panel.SetActive( false );
			FirstGovernanceDialog_Panel.SetActive( false );
			PrisonerDialog_Panel.SetActive( false );
			EventQuestDetail_Panel.SetActive( false );
		}
		else
		{
			GameManager.SetBack( QuestPage );
			Quest_Panel.SetActive( true );
			LoadPrefab( null );
			StageCheck( );
			QuestSelect_Panel.SetActive( false );
			QuestListScroll_Panel.SetActive( false );
			QuestArena_Panel.SetActive( false );
			QuestGuild_Panel.SetActive( false );
			BG_Panel.SetActive( true );
			MainBody_Panel.SetActive( true );
			Main_Panel.SetActive( true );
			MainHeader_Panel.SetActive( true );
			MainFooter_Panel.SetActive( true );
			MenuFooter_Panel.SetActive( true );
			Event_Panel.SetActive( false );
			Event_Quest_Panel.SetActive( false );
			Confirmation_Panel.SetActive( false );
			Savior_DetailPanel.SetActive( false );
			TowerEvent_Panel.SetActive( false );
			Confirmation_Panel2.SetActive( false );
			Dialog_Panel.SetActive( true );
			QuestAreaConfirmation_Panel.SetActive( false );
			QuestStageConfirmation_Panel.SetActive( true );
			QuestSelectConfirmation_Panel.SetActive( false );
			EventStartDialog_Panel.SetActive( false );
			EventShortagetDialog_Panel.SetActive( false );
			EventShortagetDialog_Panel1.SetActive( false );
			HelperFriend_Panel.SetActive( false );
			ErorrDialog_Panel.SetActive( false );
			GovernanceDialog_Panel.SetActive( false );
			GovernanceNgDialog_Panel.SetActive( false );
			FirstGovernanceDialog_Panel.SetActive( false );
			PrisonerDialog_Panel.SetActive( false );
			EventQuestDetail_Panel.SetActive( false );
		}
	}

	public void QuestStageConfirmationEndPage( )
	{
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// The back target is the stage page, and QuestCheck runs before any panel is switched.
	/// </summary>
	public void QuestSelectConfirmationPage( )
	{
		GameManager.SetBack( QuestStagePage );
		QuestCheck( );
		Quest_Panel.SetActive( true );
		LoadPrefab( null );
		// Unlike the area and stage dialogs, this one keeps the quest list and its scroll visible
		// behind it.
		QuestSelect_Panel.SetActive( true );
		QuestListScroll_Panel.SetActive( true );
		QuestArena_Panel.SetActive( false );
		QuestGuild_Panel.SetActive( false );
		BG_Panel.SetActive( true );
		MainBody_Panel.SetActive( true );
		Main_Panel.SetActive( true );
		MainHeader_Panel.SetActive( true );
		MainFooter_Panel.SetActive( true );
		MenuFooter_Panel.SetActive( true );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( true );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );

		// ITEM START
		BattlePartySelectPage( );
		// ITEM END
	}

	public void QuestSelectConfirmationEndPage( )
	{
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}


	// ITEM START
	public void ItemPage( )
	{
		// Back from the item list returns to party selection; SelectHelp is 2 while this page is
		// open.
		GameManager.SetBack( BattlePartySelectPageOnBack );

		GameManager.SelectHelp = 2;

		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );

		Item_Panel.SetActive( true );
		ItemMain_Panel.SetActive( false );
		ItemList_Panel.SetActive( true );

		var listComponent = GetComponent<ListPanelPartyItem>( );
		// The items ItemPartyPanel already holds are passed as the ignore list. Picking an entry
		// makes this page the back target and opens ItemMainPage with the chosen data.
		listComponent.SetIgnoreList( GetComponent<ItemPartyPanel>( ).ItemDataList );
		listComponent.Init(null, null, ( data ) =>
		{
			GameManager.SetBack( ItemPage );
			ItemMainPage( data );
		} );
	}

	/// <summary>
	/// Shows the detail panel for one item, with Init receiving the item before the callback is
	/// set. The callback stores the result in ItemPartyPanel before calling
	/// BattlePartySelectPageOnBack, so the party panel already holds the new item when that page
	/// runs.
	/// </summary>
	public void ItemMainPage( Hashtable item )
	{
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );

		Item_Panel.SetActive( true );
		ItemMain_Panel.SetActive( true );
		ItemList_Panel.SetActive( false );

		GetComponent<ItemMainPanel>( ).Init( item );
		GetComponent<ItemMainPanel>( ).SetCallBack( ( data ) =>
		{
			GetComponent<ItemPartyPanel>( ).SetItemData( data );
			BattlePartySelectPageOnBack( );
		} );
	}
	// ITEM END

	public void GovernanceDetailPage( )
	{
		// Shows the governance area list with QuestPage as the back target; the list is
		// initialized after the panels are switched.
		GameManager.SetBack( QuestPage );
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( true );
		GovernanceSaviorList_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Prisoner_panel.SetActive( false );

		GetComponent<ListPanelDbGovernanceArea>( ).Init( null, null );
	}

	/// <summary>
	/// Shows the savior list for one governance area. SetAreaData is called before Init so the area
	/// is set when the list initializes.
	/// </summary>
	public void GovernancePage( Hashtable areaData )
	{
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( false );
		GovernanceSaviorList_Panel.SetActive( true );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Prisoner_panel.SetActive( false );

		GetComponent<ListPanelDbGovernance>( ).SetAreaData( areaData );

		GetComponent<ListPanelDbGovernance>( ).Init( null, null, null );
	}

	/// <summary>
	/// Opens the governance dialog over the savior list, which stays active beneath it; the detail
	/// page and the other dialogs are turned off.
	/// </summary>
	public void GovernanceDialogPage( )
	{
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( false );
		GovernanceSaviorList_Panel.SetActive( true );
		GovernanceDialog_Panel.SetActive( true );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Prisoner_panel.SetActive( false );
	}

	/// <summary>
	/// Closes the governance dialog but keeps the savior list shown. It sets the page panels
	/// explicitly, whereas the confirmation EndPage methods leave the page beneath alone.
	/// </summary>
	public void GovernanceDialogEndPage( )
	{
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( false );
		GovernanceSaviorList_Panel.SetActive( true );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Prisoner_panel.SetActive( false );
	}

	public void GovernanceNgDialog( )
	{
		// Passes null to SetBack, replacing whatever back target was registered before this dialog
		// opened.
		GameManager.SetBack( null );
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( false );
		GovernanceSaviorList_Panel.SetActive( true );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( true );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Prisoner_panel.SetActive( false );
	}

	/// <summary>
	/// Uses the same layout as GovernanceNgDialog with FirstGovernanceDialog_Panel on instead, and
	/// leaves the back target unchanged.
	/// </summary>
	public void FirstGovernanceDialog( )
	{
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( false );
		GovernanceSaviorList_Panel.SetActive( true );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( true );
		PrisonerDialog_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Prisoner_panel.SetActive( false );
	}

	public void PrisonerPage( )
	{
		// Prisoner list page with QuestPage as the back target and SelectHelp set to 1.
		GameManager.SetBack( QuestPage );

		GameManager.SelectHelp = 1;

		// The count labels are filled before the panel is shown.
		SelectListSaviorVal( );

		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Item_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Dialog_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( false );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		GovernanceSaviorList_Panel.SetActive( false );
		GovernanceDetail_Panel.SetActive( false );
		Prisoner_panel.SetActive( true );

		// GameObject.Find only returns active objects, so this lookup must come after
		// Prisoner_panel is activated above.
		GameObject.Find( "SaviorListContent" ).GetComponent<PrisonerListScrollSelect>( ).Init( null );
	}

	/// <summary>
	/// Shows current stock against capacity: the get_savior and get_mix_material row counts are
	/// added (40 and 5 give 45) and shown next to savior_max_num.
	/// </summary>
	public void SelectListSaviorVal( )
	{
		var savior_arr = GameManager.GetSql( "get_savior", null, null, 0, 0 );
		var mix_arr = GameManager.GetSql( "get_mix_material", null, null, 0, 0 );

		var num = savior_arr.Count + mix_arr.Count;
		this.Prisoner_panel.transform.FindChild( "AffiliationImg/AffiliationTxt 2" ).GetComponent<Text>( ).text = num.ToString( );
		this.Prisoner_panel.transform.FindChild( "AffiliationImg/AffiliationTxt 4" ).GetComponent<Text>( ).text = GameManager.savior_max_num.ToString( );
	}

	/// <summary>
	/// Opens the prisoner dialog with only the detail image; the confirmation and recapture
	/// sub-panels are hidden.
	/// </summary>
	public void PrisonerDialogPage( )
	{
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( true );
		DetailImg_Panel.SetActive( true );
		ConfirmationDialog_Panel.SetActive( false );
		RecaptureQuestImg_Panel.SetActive( false );
		RecaptureDiaImg_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Hides the prisoner dialog, its sub-panels and Dialog_Panel together.
	/// </summary>
	public void PrisonerDialogEndPage( )
	{
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		DetailImg_Panel.SetActive( false );
		ConfirmationDialog_Panel.SetActive( false );
		RecaptureQuestImg_Panel.SetActive( false );
		RecaptureDiaImg_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Adds the confirmation dialog to the prisoner dialog with RecaptureQuestImg_Panel shown.
	/// RecaptureDiaPage uses the same layout with RecaptureDiaImg_Panel in its place.
	/// </summary>
	public void RecaptureQuestPage( )
	{
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( true );
		DetailImg_Panel.SetActive( true );
		ConfirmationDialog_Panel.SetActive( true );
		RecaptureQuestImg_Panel.SetActive( true );
		RecaptureDiaImg_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Performs the same steps as PrisonerDialogEndPage.
	/// </summary>
	public void RecaptureQuestEndPage( )
	{
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		DetailImg_Panel.SetActive( false );
		ConfirmationDialog_Panel.SetActive( false );
		RecaptureQuestImg_Panel.SetActive( false );
		RecaptureDiaImg_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	public void RecaptureDiaPage( )
	{
		Dialog_Panel.SetActive( true );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( true );
		DetailImg_Panel.SetActive( true );
		ConfirmationDialog_Panel.SetActive( true );
		RecaptureQuestImg_Panel.SetActive( false );
		RecaptureDiaImg_Panel.SetActive( true );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Performs the same steps as PrisonerDialogEndPage.
	/// </summary>
	public void RecaptureDiaEndPage( )
	{
		Dialog_Panel.SetActive( false );
		QuestAreaConfirmation_Panel.SetActive( false );
		QuestStageConfirmation_Panel.SetActive( false );
		QuestSelectConfirmation_Panel.SetActive( false );
		EventStartDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel.SetActive( false );
		EventShortagetDialog_Panel1.SetActive( false );
		HelperFriend_Panel.SetActive( false );
		ErorrDialog_Panel.SetActive( false );
		GovernanceDialog_Panel.SetActive( false );
		GovernanceNgDialog_Panel.SetActive( false );
		FirstGovernanceDialog_Panel.SetActive( false );
		PrisonerDialog_Panel.SetActive( false );
		DetailImg_Panel.SetActive( false );
		ConfirmationDialog_Panel.SetActive( false );
		RecaptureQuestImg_Panel.SetActive( false );
		RecaptureDiaImg_Panel.SetActive( false );
		EventQuestDetail_Panel.SetActive( false );
	}

	/// <summary>
	/// Plays a voice first, then shows the savior detail view with the main header and footer
	/// hidden and the menu footer kept.
	/// </summary>
	public void SaviorDetailsPage( int index = 0 )
	{
		GameManager.playVoice( );

		Hashtable hashtable = null;

		BG_Panel.SetActive( true );
		MainBody_Panel.SetActive( true );
		Main_Panel.SetActive( true );
		MainHeader_Panel.SetActive( false );
		MainFooter_Panel.SetActive( false );
		MenuFooter_Panel.SetActive( true );
		Quest_Panel.SetActive( false );
		Event_Panel.SetActive( false );
		Event_Quest_Panel.SetActive( false );
		Confirmation_Panel.SetActive( false );
		Savior_DetailPanel.SetActive( true );
		TowerEvent_Panel.SetActive( false );
		Confirmation_Panel2.SetActive( false );
		Dialog_Panel.SetActive( false );

		SaviorDetailPanel saviorDetailPanel = Savior_DetailPanel.FindDeep( "SaviorDetail" ).GetComponent<SaviorDetailPanel>( );
		// If the SaviorDetail object has no SaviorDetailPanel, one is added; if that still yields
		// null, the method returns without calling Init.
		if ( saviorDetailPanel == null )
		{
			saviorDetailPanel = Savior_DetailPanel.FindDeep( "SaviorDetail" ).AddComponent<SaviorDetailPanel>( );
			if ( saviorDetailPanel == null )
			{
				return;
			}
		}

		// Init receives the local hashtable, which is still null at this point.
		saviorDetailPanel.Init( hashtable );
	}
}
