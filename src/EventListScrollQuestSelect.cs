/*
 * Builds the event quest list and feeds it to an infinite scroll grid. Init stores the tapped
 * quest in GameManager.eventData, picks the quests sharing its schedule group and category,
 * numbers them and attaches each one's clear status from get_quest. OnUpdateItem draws a row into
 * each recycled grid cell. OnBtnTap rechecks that the event is still open before passing the
 * chosen row to the callback. eventData is shared state that both later methods read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class EventListScrollQuestSelect : SaviorListScroll {
	private Action onClick;
	private int questNo;

	public void Init(Hashtable questData = null, Action<Hashtable> onclick = null) {
		this.onclick = onclick;
		GameManager.eventData = questData;
		List<Hashtable> tempList = GameManager.GetSql ("quest_mst", null, "order by idx desc");
		//受け取ったクエストデータと同じスケジュールグループIDかつ同じカテゴリのクエストを取得
		tempList = tempList.Where(data => ((int) data ["schedule_group_id"]) == ((int)GameManager.eventData["schedule_group_id"]) && ((int) data ["quest_category"]) == ((int)GameManager.eventData["quest_category"])).ToList();//2-117-1

		List<Hashtable>	tempList2 = new List<Hashtable> ();

		// Rows come in descending idx, so numbering counts down: quests with idx 30, 20 and 10 get
		// num 3, 2 and 1.
		questNo = tempList.Count;

		foreach (Hashtable tmp in tempList) {
			tmp ["num"] = questNo;//VerUp項目 QNo表示のためのINFを指定　クエスト一覧出力INF

			//v7.8.1のバグ修正　クエスト番号の並び順を正しくする
			questNo--;
			// Category 3 rows appear only when a get_quest row with ref = 0 exists; category 5
			// rows always appear, with status 0 when none exists. Rows of other categories are
			// never listed.
			if ((int)tmp ["quest_category"] == 3) {
				//クエストログインINF v7.8.1フィールド表示：セッションチャレンジ
				//SCHシリーズは渡されたクエストに表示
				Hashtable getQuest = GameManager.GetSqlOne ("get_quest", "ref = 0 and quest_id = " + tmp ["quest_id"]);//VerUp項目 セッションチャレンジフィールドクエストクリアINF
				if (getQuest != null) {
					tmp ["status"] = getQuest ["status"];
					tempList2.Add (tmp);
				}
			} else if ((int)tmp ["quest_category"] == 5) {
				//EVQシリーズはないかもしれなかった場合、他のクエストでクエストログインが行われている可能性があるのでNullならすべて渡す
				Hashtable getQuest = GameManager.GetSqlOne ("get_quest", "ref = 0 and quest_id = " + tmp ["quest_id"]);//VerUp項目 セッションチャレンジフィールドクエストクリアINF
				if (getQuest != null) {
					tmp ["status"] = getQuest ["status"];
				} else {
					tmp ["status"] = 0;
				}
				tempList2.Add (tmp);
			}
		}

		//2-117-2 合致するクエスト取得時に状態がアカウントに保存され 2-117-3クエストがクリアされたらそれを表示=コールバックに渡されたのリストを表示

		if (tempList2.Count <= 0) {
			// When nothing qualified, the lowest-idx quest is shown alone as no. 1 with status 0;
			// this needs at least one matching quest_mst row.
			tempList [tempList.Count - 1] ["num"] = 1; //VerUp項目 QNo表示のためのnum
			tempList [tempList.Count - 1] ["status"] = 0;
			tempList2.Add (tempList [tempList.Count - 1]);
		}

		list = tempList2;
		// max is what OnUpdateItem checks to hide cells past the end of the list.
		max = list.Count;

		GetComponent<InfiniteScrollGrid> ().Init (onclick, this);

	}

	//UpdateItem 毎フレーム1列8つ更新
	public override void OnUpdateItem(int itemCount, GameObject obj) {
		// Cells outside 0 to max - 1 are hidden, so a grid with more cells than quests shows no
		// leftover rows.
		if (itemCount < 0 || itemCount >= max) {
			obj.SetActive (false);
			return;
		}

		obj.SetActive (true);
		Text questTitle = obj.transform.FindChild ("TitleTxt").GetComponent<Text> ();
		Text energyTxt = obj.transform.FindChild ("EnergyImg/EnergyTxt").GetComponent<Text> ();
		Text difficultyTxt = obj.transform.FindChild ("DifficultyImg/DifficultyTxt").GetComponent<Text> ();
		Text qNumberTxt = obj.transform.FindChild ("NumberLabel/SceneTxt").GetComponent<Text> ();
		Image missionImg = obj.transform.FindChild ("MissionImg").GetComponent<Image>();
		GameObject checkMark = obj.transform.FindChild ("CheckMark").gameObject;
		//イベントクエストのクエストチェックマークを非アクティブにする
		missionImg.gameObject.SetActive(false);
		checkMark.gameObject.SetActive (false);

		//イベントクエストボタンタップ時のクエストのみ処理
		//2-117-3クエストが「進行中」以外はクエスト内容3列目クエスト終了：報酬受取・3列目フィールド表示、クエスト終了：報酬受取
		Image clearImg = obj.transform.FindChild ("ClearImg").GetComponent<Image>();
		// The clear image follows status 2 only for categories 3 and 5; for other categories it
		// keeps whatever state the recycled cell had.
		if (((int)GameManager.eventData ["quest_category"]) == 3 || ((int)GameManager.eventData ["quest_category"]) == 5) {
			//セッションチャレンジ進行中以外
			if (((int)list [itemCount] ["status"]) == 2) {
				clearImg.gameObject.SetActive(true); //クエストログイン2列目クエスト終了：報酬受取・3列目報酬受取
			} else {
				clearImg.gameObject.SetActive(false);
			}
		}
		questTitle.text = list [itemCount] ["quest_name"].ToString ();
		energyTxt.text = list[itemCount]["dec_act"].ToString();
		difficultyTxt.text = GameObject.Find("Canvas").GetComponent<ChangeQuest>().setDifficulty((int)list[itemCount]["difficulty"]);
		qNumberTxt.text = "no." + list[itemCount]["num"].ToString(); //VerUp項目 QNo表示のためのnum//セッションチャレンジ対象外
		//攻略情報付きダイアログコールバック
		GameObject.Find("Canvas").GetComponent<ClickDecision>().SetAddListener(obj);
		//コモンコールバック
		list [itemCount] ["GameObject"] = obj;

		// The row has just recorded its current cell under GameObject, and the cell's
		// ListBtnIconEventQuest receives this list and the row index.
		ListBtnIconEventQuest btnInf = obj.GetComponent<ListBtnIconEventQuest> ();
		btnInf.Init(this, itemCount);
		// Cells are renamed with the 1-based row index, e.g. row 0 becomes SaviorListBtn1.
		obj.name = "SaviorListBtn" + (itemCount + 1).ToString ();
	}

	//ボタン・スクロール操作
	public override void OnBtnTap(int id) {

		//クエストログイン
		bool check = QuestFunction.EventQuestCheck (GameManager.eventData);//ここでイベントクリアチェックして
		// The event check runs on every tap, so a list opened before the event ended still refuses
		// to start a quest.
		if (check) {
			//連打時イベント有効チェックをされるのを防ぐ
			GameManager.quest_id = ((int) list [id] ["quest_id"]);
			onclick(list[id]);
		} else {
				ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
				StartCoroutine(dlg.Show("このイベントは終了しています\nイベントクエスト選択へ戻ります" , "確認", null, null, num => {
				//show error dialoug message
					GameObject.Find("Canvas").GetComponent<ChangeQuest>().EventPage();
			}));
		}

	}
}
