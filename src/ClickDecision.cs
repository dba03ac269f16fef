/*
 * Records which screen button was pressed into the shared GameManager.BackContents string and
 * plays the se00 click sound. On the object named Canvas, Start hooks every child Button to
 * OnClick with no argument, so those buttons only play the sound. Other callers pass a BACK value
 * as an int, which OnClick maps to a string. getBackContents reads back the same shared field that
 * OnClick writes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickDecision : MonoBehaviour {

	// Use this for initialization
	void Start() {
		// Only the instance on an object named Canvas wires listeners; instances on any other
		// object add none and rely on OnClick being called directly.
		if (name == "Canvas"){
			SetAddListener(this.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The int is compared against BACK members cast to int, so callers pass (int)BACK values. The
	/// default of -1 matches no member and hits the first case, which changes nothing but still
	/// plays the sound. Two members map to the same text: OnClick(1), SAVIORLIST_BTN, and
	/// OnClick(30), SAVIOR_LIST_BTN, both store "SaviorList_Btn".
	/// </summary>
	public void OnClick(int number = -1){
		switch (number) {
		case -1:
			break;
		case (int)BACK.NULL:
			GameManager.BackContents = "Null";
			break;
		case (int)BACK.SAVIORLIST_BTN:
			GameManager.BackContents = "SaviorList_Btn";
			break;
		case (int)BACK.RECAPTURE_BTN:
			GameManager.BackContents = "Recapture_Btn";
			break;
		case (int)BACK.MARKET_BTN:
			GameManager.BackContents = "Market_Btn";
			break;
		case (int)BACK.BUY_BTN:
			GameManager.BackContents = "Buy_Btn";
			break;
		case (int)BACK.PURCHASE_BTN:
			GameManager.BackContents = "Purchase_Btn";
			break;
		case (int)BACK.STORY_BTN:
			GameManager.BackContents = "ChangeStory_Btn";
			break;
		case (int)BACK.RIZARUDO_BTN:
			GameManager.BackContents = "ChangeRizarudo_Btn";
			break;
		case (int)BACK.MENUQUEST_BTN:
			GameManager.BackContents = "MenuQuest_Btn";
			break;
		case (int)BACK.MENUEVENT_BTN:
			GameManager.BackContents = "MenuEvent_Btn";
			break;
		case (int)BACK.MENUMENU_BTN:
			GameManager.BackContents = "MenuMenu_Btn";
			break;
		case (int)BACK.MINE_BTN:
			GameManager.BackContents = "Mine_Btn";
			break;
		case (int)BACK.PARTYORGANIZATION_BTN:
			GameManager.BackContents = "PartyOrganization_Btn";
			break;
		case (int)BACK.CHANGEBATTLE_BTN:
			GameManager.BackContents = "ChangeBattle_Btn";
			break;
		case (int)BACK.MAIL_BTN:
			GameManager.BackContents = "Mail_Btn";
			break;
		case (int)BACK.PRESENT_BTN:
			GameManager.BackContents = "Present_Btn";
			break;
		case (int)BACK.EPIC_BTN:
			GameManager.BackContents = "Epic_Btn";
			break;
		case (int)BACK.SHOPSABER_BTN:
			GameManager.BackContents = "ShopSaber_Btn";
			break;
		case (int)BACK.SHOPITEM_BTN:
			GameManager.BackContents = "ShopItem_Btn";
			break;
		case (int)BACK.DATABASE_ITEM_BTN:
			GameManager.BackContents = "DataBaseItem_Btn";
			break;
		case (int)BACK.DATABASE_EQUIPMENT_BTN:
			GameManager.BackContents = "DataBaseEquipment_Btn";
			break;
		case (int)BACK.DATABASE_SAVIOR_BTN:
			GameManager.BackContents = "DataBaseSavior_Btn";
			break;
		case (int)BACK.ACHIEVEMENT_BTN:
			GameManager.BackContents = "Achievement_Btn";
			break;
		case (int)BACK.LIST_FRIEND_BTN:
			GameManager.BackContents = "ListFriend_Btn";
			break;
		case (int)BACK.GIFT_FRIEND_BTN:
			GameManager.BackContents = "GiftFriend_Btn";
			break;
		case (int)BACK.PRESENT_NODE_BTN:
			GameManager.BackContents = "PresentNode_Btn";
			break;
		case (int)BACK.NUMBER_ITEM_BTN:
			GameManager.BackContents = "ItemNumber_Btn";
			break;
		case (int)BACK.NODE_ITEM_BTN:
			GameManager.BackContents = "ItemNode_Btn";
			break;
		case (int)BACK.DIAMOND_NODE_BTN:
			GameManager.BackContents = "DiamondNode_Btn";
			break;
		case (int)BACK.MEMORIAL_SAVIOR_BTN:
			GameManager.BackContents = "MemorialSavior_Btn";
			break;
		case (int)BACK.SAVIOR_LIST_BTN:
			GameManager.BackContents = "SaviorList_Btn";
			break;
		case (int)BACK.SAVIOR_PARTY_BTN:
			GameManager.BackContents = "SaviorParty_Btn";
			break;
		case  (int)BACK.SAVIOR_AROUSAL_BTN:
			GameManager.BackContents = "SaviorArousal_Btn";
			break;
		case (int)BACK.SAVIOR_SYNTHESIS_BTN:
			GameManager.BackContents = "SaviorSynthesis_Btn";
			break;
		case (int)BACK.SAVIOR_SYNTHESIS1_BTN:
			GameManager.BackContents = "SaviorSynthesis_Btn1";
			break;
		case (int)BACK.SETUP_BTN:
			// SETUP_BTN (35) stores "ItemUse_Btn", not a name built from its own member name, so
			// code reading BackContents must check for "ItemUse_Btn".
			GameManager.BackContents = "ItemUse_Btn";
			break;
		case (int)BACK.EQUIPMENT_SETUP_BTN:
			GameManager.BackContents = "EquipmentSetUp_Btn";
			break;
		case (int)BACK.EQUIPMENT_PARTY_BTN:
			GameManager.BackContents = "EquipmentParty_Btn";
			break;
		case (int)BACK.CHANGE_AREA_BTN:
			GameManager.BackContents = "ChangeArea_Btn";
			break;
		case (int)BACK.RETURN_QUEST_BTN:
			GameManager.BackContents = "ReturnQuest_Btn";
			break;
		case (int)BACK.QUEST_SE_EXPLANATION_BTN:
			GameManager.BackContents = "QuestSelectExplanation_Btn";
			break;
		case (int)BACK.REMOVE_BTN:
			GameManager.BackContents = "Remove_Btn";
			break;
		case (int)BACK.FRIENDLIST_BTN:
			GameManager.BackContents = "FriendList_Btn";
			break;
		case (int)BACK.UNAPPROVED_FRIEND_BTN:
			GameManager.BackContents = "UnapprovedFriend_Btn";
			break;
		case (int)BACK.UNAPPROVED_LIST_BTN:
			GameManager.BackContents = "UnapprovedList_Btn";
			break;
		case (int)BACK.UNAPPROVED_LIST_END_BTN:
			GameManager.BackContents = "UnapprovedListEnd_Btn";
			break;
		case (int)BACK.APPLYING_LIST_BTN:
			GameManager.BackContents = "ApplyingList_Btn";
			break;
		case (int)BACK.SCAUT_BTN:
			GameManager.BackContents = "Scout_Btn";
			break;
		case (int)BACK.PRESENTDIALOG_BTN:
			GameManager.BackContents = "PresentDialog_Btn";
			break;
		case(int)BACK.RELEASE_BTN:
			GameManager.BackContents = "Release_Btn";
			break;
		case(int)BACK.STAGEMAIN_BTN:
			GameManager.BackContents = "StageMain_Btn";
			break;
		case(int)BACK.QUESTMAIN_BTN:
			GameManager.BackContents = "QuestMain_Btn";
			break;
		case (int)BACK.SEARCH_BTN:
			// From SEARCH_BTN down to OVERITEM_BTN the cases leave BackContents unchanged, so the
			// previous value stays while the click sound still plays; for example OnClick(47),
			// SEARCH_BTN, only plays se00.
			break;
		case (int)BACK.ROBBERY_FRIEND_BTN:
			break;
		case (int)BACK.ROBBERY_ENEMY_BTN:
			break;
		case (int)BACK.RECOVERY_BTN:
			break;
		case (int)BACK.FRIEND_BTN:
			break;
		case (int)BACK.TREASURE_BTN:
			break;
		case (int)BACK.USETHESKILL_BTN:
			break;
		case (int)BACK.CHANGEFORMATION_BTN:
			break;
		case (int)BACK.ITEM_BTN:
			break;
		case (int)BACK.BUTTLE_BTN:
			break;
		case (int)BACK.RETURN_BUTTLE_BTN:
			break;
		case (int)BACK.CLOSE_BTN:
			break;
		case (int)BACK.DULE_BTN:
			break;
		case (int)BACK.OVER_BTN:
			break;
		case (int)BACK.OVERITEM_BTN:
			break;
		case (int)BACK.EQUIPMENTDETAIL_BTN:
			GameManager.BackContents = "EquipmentDetail_Btn";
			break;
		case (int)BACK.NEW_GOVERNANCE:
			GameManager.BackContents = "NewGovernance";
            break;
        case (int)BACK.RESULT:
            GameManager.BackContents = "Result";
            break;
        case (int)BACK.PRISONER_BTN:
            GameManager.BackContents = "PrisonerBtn";
            break;
        case (int)BACK.EVENT_BTN:
            GameManager.BackContents = "EventBtn";
            break;
        case (int)BACK.TRAINING_BTN:
            GameManager.BackContents = "TrainingBtn";
            break;
        // BACK members from UNION_QUEST_BTN (73) to EVOLUTION_BTN (92), and any int outside the
        // enum such as 93 or -2, land here and return before the sound, so they neither set
        // BackContents nor play se00.
        default:
			return;
		}
        // Reached after every handled case, including -1 and the cases that set nothing.
        GameManager.playSe("se00", "1");
    }

	/// <summary>
	/// Members take implicit values counting up from NULL = 0, so inserting or reordering one
	/// shifts the number of every later member and changes which case a stored raw int selects. A
	/// new member only does something in OnClick once a matching case is added.
	/// </summary>
	public enum BACK{
		NULL = 0,
		SAVIORLIST_BTN,
		RECAPTURE_BTN,
		MARKET_BTN,
		BUY_BTN,
		PURCHASE_BTN,
		STORY_BTN,
		RIZARUDO_BTN,
		MENUQUEST_BTN,
		MENUEVENT_BTN,
		MENUMENU_BTN,
		MINE_BTN,
		PARTYORGANIZATION_BTN,
		CHANGEBATTLE_BTN,
		MAIL_BTN,
		PRESENT_BTN,
		EPIC_BTN,
		SHOPSABER_BTN,
		SHOPITEM_BTN,
		DATABASE_ITEM_BTN,
		DATABASE_EQUIPMENT_BTN,
		DATABASE_SAVIOR_BTN,
		ACHIEVEMENT_BTN,
		LIST_FRIEND_BTN,
		GIFT_FRIEND_BTN,
		PRESENT_NODE_BTN,
		NUMBER_ITEM_BTN,
		NODE_ITEM_BTN,
		DIAMOND_NODE_BTN,
		MEMORIAL_SAVIOR_BTN,
		SAVIOR_LIST_BTN,
		SAVIOR_PARTY_BTN,
		SAVIOR_AROUSAL_BTN,
		SAVIOR_SYNTHESIS_BTN,
		SAVIOR_SYNTHESIS1_BTN,
		SETUP_BTN,
		EQUIPMENT_SETUP_BTN,
		EQUIPMENT_PARTY_BTN,
		CHANGE_AREA_BTN,
		RETURN_QUEST_BTN,
		QUEST_SE_EXPLANATION_BTN,
		REMOVE_BTN,
		FRIENDLIST_BTN,
		UNAPPROVED_FRIEND_BTN,
		UNAPPROVED_LIST_BTN,
		UNAPPROVED_LIST_END_BTN,
		APPLYING_LIST_BTN,
		SEARCH_BTN,
		SCAUT_BTN,
		PRESENTDIALOG_BTN,
		RELEASE_BTN,
		STAGEMAIN_BTN,
		QUESTMAIN_BTN,
		FRIEND_BTN,
		ROBBERY_FRIEND_BTN,
		ROBBERY_ENEMY_BTN,
		RECOVERY_BTN,
		TREASURE_BTN,
		USETHESKILL_BTN,
		CHANGEFORMATION_BTN,
		ITEM_BTN,
		BUTTLE_BTN,
		RETURN_BUTTLE_BTN,
		CLOSE_BTN,
		DULE_BTN,
		OVER_BTN,
		OVERITEM_BTN,
		EQUIPMENTDETAIL_BTN,
		NEW_GOVERNANCE,
        RESULT,
        PRISONER_BTN,
        EVENT_BTN,
        TRAINING_BTN,
        UNION_QUEST_BTN,
        UNION_EVENT_BTN,
        UNION_EVENT_DETAIL_BTN,
        UNION_RECRUIT_BTN,
        UNION_CHARGE_BTN,
        UNION_STAMINA_RECOVERY_BTN,
        UNION_ACTIVITY_BTN,
        UNION_ACTIVITY_BOARD_BTN,
        UNION_MEMBER_BTN,
        UNION_MEMBER_CANCEL_BTN,
        UNION_COORDINATE_BTN,
        UNION_MENU_BTN,
        UNION_SETTING_BTN,
        UNION_SETTING_COMFIRM_BTN,
        SHOPCATEGORIES_BTN,
        SHOPCONCH_BTN,
        ARTIFACT_LIST_BTN,
        ARTIFACT_SYNTHESIS_BTN,
        ARTIFACT_SYNTHESIS_CHANGE_BTN,
        EVOLUTION_BTN
    };

	/// <summary>
	/// Static read of the field OnClick writes; it returns whatever was last stored, including a
	/// value left over from an earlier click.
	/// </summary>
	public static string getBackContents()
	{
		return GameManager.BackContents;
	}

//クリックでコールバックを追加していく
	public void SetAddListener(GameObject obj){
		// Passing true also collects Buttons on inactive children, and the search includes obj
		// itself, so buttons hidden at startup are wired too.
		Component[] buttons = obj.transform.GetComponentsInChildren(typeof(Button),true);
		foreach(Button btns in buttons){
			// Each call adds a new listener without removing earlier ones, so running this twice
			// on the same hierarchy makes one click call OnClick twice and play the sound twice.
			// The lambda calls OnClick with its default -1.
			btns.onClick.AddListener(()=>{
				OnClick();
			});
		}
	}

}
