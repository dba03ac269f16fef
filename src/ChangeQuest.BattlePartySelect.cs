/*
 * Builds the quest order confirmation screen where a party, supporter and items are chosen before
 * a quest. It loads the quest_mst row for GameManager.quest_id into GameManager.quest_data and
 * waits for the get_supporter request through CheckApi. It then rebuilds the party scroll and
 * helper view and fills the quest navigation tabs: wave count, missions, first-clear reward and
 * drop icons. Wave and drop data can arrive in more than one shape, so each is turned into a list
 * inside quest_data before use. The back target and BackContents are set here, and the
 * isReturnParty and isReturnQuest flags decide the closing helper calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ChangeQuest : MonoBehaviour
{
	/// <summary>
	/// Runs as a coroutine because it yields on the supporter request. The quest row is read as
	/// list[0], so a quest_mst row for GameManager.quest_id must exist.
	/// </summary>
	IEnumerator BattlePartySelectPageCoroutine()
	{
		print("savior BattlePartySelectPage:quest_id=" + GameManager.quest_id);
		// Only arrivals from these two sources hide the overlay panels up front; the common block
		// further down hides them again in every case.
		if ( resultBackContents == "QuestSelParty" || resultBackContents == "QuestSelectExplanation_Btn" )
		{	// 掲示板のパーティ編成から遷移してきたとき
			Item_Panel.SetActive(false);
			Savior_DetailPanel.SetActive(false);
			Quest_Panel.SetActive(false);
			Event_Panel.SetActive(false);
			Event_Quest_Panel.SetActive(false);
			Confirmation_Panel.SetActive(false);
			GovernanceSaviorList_Panel.SetActive(false);
			GovernanceDetail_Panel.SetActive(false);
			Prisoner_panel.SetActive(false);
			TowerEvent_Panel.SetActive(false);
			Confirmation_Panel2.SetActive(false);
			Dialog_Panel.SetActive(false);
		}
		var list = GameManager.GetSql("quest_mst", "quest_id=" + GameManager.quest_id);
		GameManager.quest_data = list[0];

		// 先にこのパネルを出さないとListViewの表示がおかしくなる
		MainBody_Panel.SetActive(true); 
		Confirmation_Panel.SetActive(true);
		// The panel is made active so the list view lays out correctly, but it is scaled to zero
		// so it stays invisible until the scale is set back to one after all panels are arranged.
		Confirmation_Panel.transform.localScale = Vector2.zero;

		SaviorPartyScrollPanel scroll = GameObject.Find("PartyMemberContent").GetComponent<SaviorPartyScrollPanel>();
		// HelperChange is set true before the supporter request; the scroll is rebuilt below only
		// if it is still true once CheckApi finishes.
		scroll.HelperChange = true;
		GameManager.quest_type_api = "get_supporter";
		GameManager.isTowerQuest = false;
		yield return StartCoroutine(CheckApi("get_supporter"));

		if( scroll.HelperChange )
		{
			scroll.Init();
			scroll.PositionInit();

			HelperFriendPage(false);
		}

		// 受注確認画面初期化（選んだクエストの詳細が出るデフォルトの画面)
		GetComponent<ItemPartyPanel>().Init();
		LoadPrefab();

		QuestSelect_Panel.SetActive(false);
		QuestListScroll_Panel.SetActive(false);
		QuestArena_Panel.SetActive(false);
		QuestGuild_Panel.SetActive(false);

		// SelectHelp is 3 on this page; the item page sets 2 and the prisoner page 1.
		GameManager.SelectHelp = 3;
		Confirmation_Panel.SetActive(true);
		Information_Panel.SetActive(true);

		// タブ画像初期化
		Image headImg = GameObjectExtensions.FindDeep(Information_Panel, "TabImg 1").GetComponent<Image>();
		headImg.sprite = Resources.Load<Sprite>("images/bt005030");
		Image missionImg = GameObjectExtensions.FindDeep(Information_Panel, "TabImg 2").GetComponent<Image>();
		missionImg.sprite = Resources.Load<Sprite>("images/bt005041");
		Image rewardImg = GameObjectExtensions.FindDeep(Information_Panel, "TabImg 3").GetComponent<Image>();
		rewardImg.sprite = Resources.Load<Sprite>("images/bt005051");
		Image dropImg = GameObjectExtensions.FindDeep(Information_Panel, "TabImg 4").GetComponent<Image>();
		dropImg.sprite = Resources.Load<Sprite>("images/bt005061");

		ClearDetail_Panel.SetActive(true);
		MissionDetail_Panel.SetActive(false);
		RewardDetail_Panel.SetActive(false);
		DropDetail_Panel.SetActive(false);


		// 共通
		BG_Panel.SetActive(true);
		MainBody_Panel.SetActive(true);
		Main_Panel.SetActive(true);
		MainHeader_Panel.SetActive(true);
		MainFooter_Panel.SetActive(true);
		MenuFooter_Panel.SetActive(true);
		Savior_DetailPanel.SetActive(false);
		TowerEvent_Panel.SetActive(false);
		Confirmation_Panel2.SetActive(false);
		Dialog_Panel.SetActive(false);
		Quest_Panel.SetActive(false);
		Event_Panel.SetActive(false);
		Event_Quest_Panel.SetActive(false);
		Item_Panel.SetActive(false);
		GovernanceDetail_Panel.SetActive(false);
		GovernanceSaviorList_Panel.SetActive(false);
		Prisoner_panel.SetActive(false);
		Confirmation_Panel.transform.localScale = Vector2.one;
		// 戻るボタンを掲示板の表示にする
		GameManager.SetBack(QuestSelectPage);
		// コロシアムの場合戻るボタンで常設の画面にする
		if((int)list[0]["quest_category"] == 5 || (int)list[0]["quest_category"] == 3)
		{
			GameManager.SetBack(EventQuestBack);
		}

		GameManager.BackContents = "ChangeParty1";
		///////////////////////////////////////////
		// クエストナビ表示
		///////////////////////////////////////////
		// クエストナビ初期化
		var fader = ScreenFadeManager.Instance;

		// wave_scenario試行
		try
		{
			// wave_scenario_data may be a Hashtable, converted by HashToListObject, or a
			// List<Hashtable>, re-typed to List<object>. If it is already a List<object>, both
			// casts throw and it stays as it is, which is the shape the count below expects.
			GameManager.quest_data["wave_scenario_data"] = GameManager.HashToListObject((Hashtable)GameManager.quest_data["wave_scenario_data"]);
		}
		catch
		{
			try
			{
				GameManager.quest_data["wave_scenario_data"] = ((List<Hashtable>)GameManager.quest_data["wave_scenario_data"]).ConvertAll(x => (object)x);
			}
			catch {
				// 何もしない
			}
		}

		#region ListViewを使わない対応
		// dispwaves is the total shown on the page label, and dispwave restarts at 1 before
		// DispWinElement runs.
		dispwaves = ((List<object>)GameManager.quest_data["wave_scenario_data"]).Count;
		dispwave = 1;
		ClearDetail_Panel.transform.FindChild("PageImg/PageTxt 2").GetComponent<Text>().text = dispwaves.ToString();

		DispWinElement();
		// ミッション情報表示
		Image missionBaseImg = MissionDetail_Panel.transform.FindChild("BaseImg").GetComponent<Image>();
		Image notMissionImg = MissionDetail_Panel.transform.FindChild("NotMissionImg").GetComponent<Image>();

		if((int)list[0]["quest_category"] != 5)
		{
			missionBaseImg.gameObject.SetActive(true);
			notMissionImg.gameObject.SetActive(false);
			
			// i is the 1-based mission index. Nodes are named "MissionNode", then "MissionNode 2"
			// and "MissionNode 3", and the loop stops at the first name that is not found.
			int i = 1;
			List<object> mission_data = (List<object>)GameManager.quest_data["mission_data"];
			// ミッションなしの場合ブランクを表示する
			if(mission_data.Count == 0)
			{
				Transform none = MissionDetail_Panel.transform.FindChild("BaseImg");
				if( none != null) none.gameObject.SetActive(false);
				none = MissionDetail_Panel.transform.FindChild("NotMissionImg");
				if( none != null) none.gameObject.SetActive(true);

			}
			foreach(object obj in (List<object>)GameManager.quest_data["mission_data"])
			{
				// ミッション該当者を探す
				Transform node = MissionDetail_Panel.transform.FindChild("BaseImg/MissionNode" + (i == 1 ? "" : " " + i));
				if(node == null)
					break;
				node.gameObject.SetActive(true);
					
				// ミッション達成状況確認
				Sprite clearSp = GameManager.GetSprite( IsMissionClear(GameManager.quest_id,i) == false ? "images/in000380" : "Images/in000381");
				node.FindChild("CheckMark").GetComponent<Image>().sprite = clearSp;
				// i is advanced before the mission lookup, so after the k-th mission i equals k +
				// 1; the last-mission check below relies on this.
				i++;
				
				Hashtable mission = GameManager.GetSqlOne("mission_mst", "mission_id = " + (int)((Hashtable)obj)["mission_id"]);
				// A missing mission_mst row ends the loop and leaves the remaining nodes in their
				// previous state.
				if(mission == null)
					break;
					
				print("mission_name=" + (string)mission["mission_name"]);
				node.FindChild("DetailTxt").GetComponent<Text>().text = (string)mission["mission_name"];

				// ネタ素材アイコン
				node.FindChild("IconImg").GetComponent<Image>().sprite = GameManager.GetDataIcon((int)((Hashtable)obj)["data_type"], (int)((Hashtable)obj)["data_id"]);

				print("mission:data_num=" + Convert.ToString(mission["data_num"]));
				// {0,2} right-aligns the count in two characters, so 5 shows as "×   5" and 12 as
				// "×  12".
				node.FindChild("Text").GetComponent<Text>().text = string.Format("×  {0,2}", (int)((Hashtable)obj)["data_num"]);
				
				// ミッション3つ分ループ
				if(mission_data.Count != 3 && mission_data.Count == i - 1)
				{
					while(i <= 3)
					{
						Transform node2 = MissionDetail_Panel.transform.FindChild("BaseImg/MissionNode " + i);
						node2.gameObject.SetActive(false);
						i++;
					}
					break;
				}
			}
		}
		else
		{
			missionBaseImg.gameObject.SetActive(false);
			notMissionImg.gameObject.SetActive(true);
		}
		// ミッション情報表示 End

		// 報酬情報表示
		Hashtable isClear = GameManager.GetSqlOne("get_quest", "ref = 0 and quest_id = " + GameManager.quest_id);
		// The first-clear label is shown only when the get_quest row for this quest with ref = 0
		// has status 2; no row means false.
		bool isFirstClear = isClear != null && (int)isClear[ "status" ] == 2;
		
		Transform reward = RewardDetail_Panel.transform.FindChild("BaseImg");
		if(GameManager.quest_data.ContainsKey("first_reward_data"))
		{
			Transform reward2 = RewardDetail_Panel.transform.FindChild("BaseImg");
			if( reward2 != null) reward2.gameObject.SetActive(true);
			reward2 = RewardDetail_Panel.transform.FindChild("NotRewardImg");
			if( reward2 != null) reward2.gameObject.SetActive(false);

			// Only the first entry of first_reward_data is shown because the loop breaks after one
			// pass; an empty list leaves the previous contents in place.
			foreach(object obj in (List<object>)GameManager.quest_data["first_reward_data"])
			{
				reward.FindChild("IconImg/Image").GetComponent<Image>().sprite = GameManager.GetDataIcon((int)((Hashtable)obj)["data_type"], (int)((Hashtable)obj)["data_id"]);
				reward.FindChild("FirstClearItem").GetComponent<Text>().text = GameManager.getDataName((int)((Hashtable)obj)["data_type"], (int)((Hashtable)obj)["data_id"]);
				reward.FindChild("NumberTxt").GetComponent<Text>().text = "x" + ((int)((Hashtable)obj)["data_num"]).ToString();
				reward.FindChild("LabelImg").gameObject.SetActive(isFirstClear);
				break;
			}
		}
		else
		{
			Transform reward3 = RewardDetail_Panel.transform.FindChild("BaseImg");
			if( reward3 != null) reward3.gameObject.SetActive(false);
			reward3 = RewardDetail_Panel.transform.FindChild("NotRewardImg");
			if( reward3 != null) reward3.gameObject.SetActive(true);
		}
		// 報酬情報表示 End

		// ドロップ情報表示
		reward = DropDetail_Panel.transform.FindChild("BaseImg/Scroll View/Viewport/Content");
		while( reward.childCount > 0 )
		{
			// Each child is detached before Destroy because Destroy takes effect only at the end
			// of the frame; without SetParent(null), childCount would not drop and this loop would
			// never end.
			Transform trans = reward.GetChild(0);
			trans.SetParent(null);
			Destroy(trans.gameObject);
		}
		try
		{
			// drop_data is converted to List<Hashtable> whether it arrives as a List<object> or as
			// a Hashtable. Any other shape is left unchanged, and a null value is replaced by an
			// empty list below.
			GameManager.quest_data["drop_data"] = ((List<object>)GameManager.quest_data["drop_data"]).ConvertAll(x => (Hashtable)x);
		}
		catch {
			try
			{
				GameManager.quest_data["drop_data"] = GameManager.HashToListHash((Hashtable)GameManager.quest_data["drop_data"]);
			}
			catch {
				// 何も対応しない
			}
		}

		// エラー回避　依存関係上仕方なしの対応
		if (GameManager.quest_data["drop_data"] == null)
			GameManager.quest_data["drop_data"] = new List<Hashtable>();

		foreach(Hashtable drop in ((List<Hashtable>)GameManager.quest_data["drop_data"]))
		{
			// data_type and data_id may be stored as int or as string, so a failed unboxing falls
			// back to Int32.Parse.
			int drop_type = 0;
			try
			{
				drop_type = 	(int)drop["data_type"];
			}
			catch
			{
					drop_type =	Int32.Parse((string)drop["data_type"]);

			}
			// 店舗ドロップ品は除去
			if (drop_type == 7)
				continue;
			int drop_data_type = 0;
			try
			{
				drop_data_type = 	(int)drop["data_id"];
			}
			catch
			{
				drop_data_type =	Int32.Parse((string)drop["data_id"]);

			}

			// Each drop gets a root Image under the scroll content, with one or two child Images
			// layered on it at 118 by 118.
			GameObject addObj = new GameObject();
			Image dropItem = addObj.AddComponent<Image>();
			GameObject iconImg = new GameObject();
			Hashtable unit_mst = null;

			if (drop_type == 1)
			{
				// キャラ表示
				unit_mst = GameManager.GetSqlOne("savior_mst", "unit_id = " + drop_data_type);
				if (unit_mst == null)
				{
					// Neither object has a parent yet, so both are destroyed here rather than left
					// at the scene root.
					Destroy(addObj);
					Destroy(iconImg);
					continue;
				}
				// キャラ
				string img = string.Format(OHDefines.ICON_UNIT_CHARA, (int)unit_mst["savior_id"] - 1, (int)unit_mst["class"]);
 				dropItem.sprite =  GameManager.GetSprite(img);
				addObj.transform.SetParent(reward);
				addObj.transform.localScale = Vector3.one;
				addObj.transform.localPosition = Vector3.zero;
				addObj.GetComponent<RectTransform>().sizeDelta = new Vector2(118, 118);
			
				// 属性
				dropItem = iconImg.AddComponent<Image>();
				
				// The attribute icon uses the battle_type of the first weapon_mst entry, minus
				// one.
				img = string.Format(OHDefines.ICON_UNIT_BTYPE, (int)((List<Hashtable>)unit_mst["weapon_mst"])[0]["battle_type"] -1 );
 				dropItem.sprite =  GameManager.GetSprite(img);
 				iconImg.transform.SetParent(addObj.transform);
				iconImg.transform.localScale = Vector3.one;
				iconImg.transform.localPosition = Vector3.zero;
				iconImg.GetComponent<RectTransform>().sizeDelta = new Vector2(118, 118);

				// クラブ

				iconImg = new GameObject();
				dropItem = iconImg.AddComponent<Image>();
				
				img = string.Format(OHDefines.ICON_UNIT_CLASS, (int)unit_mst["class"]-1,0 );
 				dropItem.sprite =  GameManager.GetSprite(img);
 				iconImg.transform.SetParent(addObj.transform);
				iconImg.transform.localScale = Vector3.one;
				iconImg.transform.localPosition = Vector3.zero;
				iconImg.GetComponent<RectTransform>().sizeDelta = new Vector2(118, 118);

			}
			else
			{
				// アイテム 初期化だけは必要
				dropItem.sprite =  GameManager.GetSprite("Images/ic04000099999");
				addObj.transform.SetParent(reward);
				addObj.transform.localScale = Vector3.one;
				addObj.transform.localPosition = Vector3.zero;
				// アイテム属性
				dropItem = iconImg.AddComponent<Image>();
 				dropItem.sprite = GameManager.GetDataIcon(drop_type, drop_data_type);
 				iconImg.transform.SetParent(addObj.transform);
				iconImg.transform.localScale = Vector3.one;
				iconImg.transform.localPosition = Vector3.zero;
				iconImg.GetComponent<RectTransform>().sizeDelta = new Vector2(118, 118);
			}

		}
		// ドロップ情報表示 End
		#endregion
		// クエストナビ表示 End

		// 掲示板登録ヘルパー受領画面からの戻り対応
		if( scroll.HelperChange == true && isReturnQuest == false)
		{

			// ヘルパー検索中
    		HelperFriendPage(false);
		}

		// クエストの救済メッセージ表示
		if( isReturnParty )
		{
			// ロード中メッセージ削除
			HelperFriendEndPage();
			// Clearing the flag makes HelperFriendEndPage run only once per return.
			isReturnParty = false;
		}
		
		yield break;
	}

}
