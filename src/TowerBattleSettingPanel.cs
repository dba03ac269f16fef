/*
 * Fills the tower battle confirmation screen for one quest. Init records the quest in GameManager,
 * flags the party panel for a helper change and waits for ChangeQuest.CheckApi to load supporters
 * before switching pages. It then copies the description, enemy description and first reward from
 * the quest hashtable into text and image children found by path under parentPanel. Init is a
 * coroutine, so callers must start it with StartCoroutine for the wait to happen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TowerBattleSettingPanel : MonoBehaviour
{
	/************************
	 * SerializeField
	 ***********************/
	[SerializeField]
	private Transform				parentPanel;	//親のパネル

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
		
	//初期化処理
	public IEnumerator Init( Hashtable questData){

		ChangeQuest	changeQuest = gameObject.GetComponent<ChangeQuest>();

		// The back target is registered before the quest state changes.
		GameManager.SetBack (changeQuest.TowerEventPage, null );
		GameManager.quest_data = questData;

		//クエストIDの取得
		GameManager.quest_id = (int)questData["quest_id"];

		//出発メンバー画面の移動
		SaviorPartyScrollPanel sp = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		// This is set before CheckApi and read again after it returns. If it is still true, the
		// party panel is reinitialised and the helper page is shown.
		sp.HelperChange = true;
		GameManager.quest_type_api = "get_tower_supporter";
		GameManager.isTowerQuest = true;

		yield return StartCoroutine( changeQuest.CheckApi("get_tower_supporter"));

		if( sp.HelperChange ){
			sp.Init(null);
			changeQuest.HelperFriendPage(false);
		}

		changeQuest.TowerEventConfirmationPage();

		Text	informationTxt	= parentPanel.FindChild("InformationDetailPanel/BaseImg/InformationDetailTxt").GetComponent<Text>();
		Text	trendTxt		= parentPanel.FindChild("TrendDetailPanel/BaseImg/TrendDetailTxt").GetComponent<Text>();
		Text	limitTxt		= parentPanel.FindChild("LimitDetailPanel/BaseImg/LimitDetailTxt").GetComponent<Text>();

		Text	remunerationTxt		   = parentPanel.FindChild("RemunerationDetailPanel/BaseImg/ItemName").GetComponent<Text>();
		Text	remunerationNumberTxt  = parentPanel.FindChild("RemunerationDetailPanel/BaseImg/ItemNumberTxt").GetComponent<Text>();
		Image	remunerationImg		   = parentPanel.FindChild("RemunerationDetailPanel/BaseImg/ItemBaseImg/ItemIconImg").GetComponent<Image>();

		informationTxt.text = questData["description"].ToString();
		trendTxt.text = questData["enemy_description"].ToString();
		limitTxt.text = "無し";

		// Each reward row overwrites the same three fields, so only the last row is shown. An
		// empty list leaves them unchanged.
		foreach( Hashtable row in (List<object>)questData["first_reward_data"]){

			remunerationImg.sprite = GameManager.GetDataIcon((int)row["data_type"], (int)row["data_id"]);
			remunerationTxt.text = GameManager.getDataName( (int)row["data_type"], (int)row["data_id"]);
			remunerationNumberTxt.text = "× " + row["data_num"];
		}
		//完全に一致させる
		GameObject	Confirmation_Panel2 = GameObject.Find("ConfirmationPanel 2");
		// Resets the panel's scale to one.
		Confirmation_Panel2.transform.localScale = Vector2.one;

		// The return flag is consumed, so the helper end page opens once per return.
		if(changeQuest.isReturnParty){
			changeQuest.HelperFriendEndPage();
			changeQuest.isReturnParty = false;
		}
	}
}
