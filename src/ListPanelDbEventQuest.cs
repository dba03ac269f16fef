/*
 * Lists the quests of one event and passes a tap on one of them back to the caller. Init stores
 * the event row in the shared GameManager.eventData, which OnCreateList, OnCreateButton and
 * OnBtnTap all read. The list keeps the quest_mst rows with the event's schedule group and
 * category, highest idx first. Each node gets a title, cost, difficulty, a countdown number and,
 * for EVENT_EASY quests, mission check marks. OnBtnTap confirms that the event is still running
 * before it passes the chosen row on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;

public class ListPanelDbEventQuest : ListPanelIcon
{
    private Action onClick;
    /// <summary>
    /// Set to the row count by OnCreateList and decremented once per node to produce the numbers
    /// shown.
    /// </summary>
    private int questNo = 0;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Init(Hashtable questData = null, Action<Hashtable> onclick = null)
    {
        this.onclick = onclick;
        // Later calls read the event from GameManager.eventData, so it must be set before
        // SetButton.
        GameManager.eventData = questData;

        tbtn = (GameObject)Resources.Load("Prefabs/EventQuestListNode", typeof(GameObject));

        SetButton();
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> newList = GameManager.GetSql("quest_mst", null, "order by idx desc");
        // Keeps rows whose schedule_group_id and quest_category equal the event's, preserving the
        // descending idx order.
        List<Hashtable> newList2 = newList.Where(data => (int)(data["schedule_group_id"]) == (int)(GameManager.eventData["schedule_group_id"]) && 
            (int)(data["quest_category"]) == (int)(GameManager.eventData["quest_category"])).ToList<Hashtable>();
        questNo = newList2.Count;
        return newList2;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        Text questTitleText = btn.transform.FindChild("TitleTxt").GetComponent<Text>();
        Text supportText = btn.transform.FindChild("EnergyImg/EnergyTxt").GetComponent<Text>();
        Text difficultyText = btn.transform.FindChild("DifficultyImg/DifficultyTxt").GetComponent<Text>();
        Text chapterText = btn.transform.FindChild("NumberLabel/SceneTxt").GetComponent<Text>();

        Image missionImage = btn.transform.FindChild("MissionImg").GetComponent<Image>();
        GameObject checkMarkObject = (GameObject)btn.transform.FindChild("CheckMark").gameObject;

        // MAIN quests show neither the mission image nor the check marks.
        if ((int)GameManager.eventData["quest_category"] == (int)QuestCategory.MAIN)
        {
            missionImage.gameObject.SetActive(false);
            checkMarkObject.gameObject.SetActive(false);
        }
        else if ((int)GameManager.eventData["quest_category"] == (int)QuestCategory.EVENT_EASY)
        {
            Hashtable userData = GameManager.GetSqlOne("quest_mst", "ref = 0 and quest_id = " + (int)list[i]["quest_id"]);
            Hashtable questData = new Hashtable();
            bool flag = false;

            if ((int)list[i]["quest_type"] == (int)QuestType.QUEST)
            {
                // If a get_quest row exists for this quest, flag is set so the marks follow its
                // mission_data; otherwise all three marks get the in000380 sprite and the
                // quest_mst row is used.
                questData = GameManager.GetSqlOne("get_quest", "ref = 0 and quest_id = " + (int)list[i]["quest_id"]);
                missionImage.gameObject.SetActive(true);
                checkMarkObject.SetActive(true);
                if (questData == null)
                {
                    questData = userData;
                    for (int j = 1; j <= 3; j++)
                    {
                        Image markImage = checkMarkObject.transform.FindChild("CheckMarkImg " + j).GetComponent<Image>();
                        markImage.sprite = GameManager.GetSprite("Images/in000380");
                    }
                }
                else
                {
                    flag = true;
                }
            }
            else if ((int)list[i]["quest_type"] == (int)QuestType.BATTLE)
            {
                // BATTLE quests hide the mission image and the marks.
                questData = userData;
                missionImage.gameObject.SetActive(false);
                checkMarkObject.SetActive(false);
            }

            if (checkMarkObject.activeSelf)
            {
                if (flag)
                {
                    // Reads mission_data keys "1", "2" and so on until a key is missing; for
                    // example, keys "1" and "2" set marks 1 and 2 and the loop stops at j = 3.
                    // Each mark gets in000381 when clear is 1 and in000380 otherwise.
                    for (int j = 1; ; j++)
                    {
                        Hashtable missionData = (Hashtable)questData["mission_data"];
                        if(missionData == null)
                        {
                            break;
                        }
                        Hashtable missionList = (Hashtable)(missionData[j.ToString()]);
                        if (missionList == null)
                        {
                            break;
                        }
                        Image markImage = checkMarkObject.transform.FindChild("CheckMarkImg " + j).GetComponent<Image>();
                        if ((int)missionList["clear"] == 1)
                        {
                            markImage.sprite = GameManager.GetSprite("Images/in000381");
                        }
                        else
                        {
                            markImage.sprite = GameManager.GetSprite("Images/in000380");
                        }
                    }
                }
            }
        }

        questTitleText.text = list[i]["quest_name"].ToString();
        supportText.text = list[i]["dec_act"].ToString();
        difficultyText.text = GetComponent<ChangeQuest>().setDifficulty((int)list[i]["difficulty"]); ;
        // With three rows, nodes built in list order read no.3, no.2 and no.1, so the highest idx
        // gets the largest number.
        chapterText.text = "no." + questNo;
        questNo--;

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;
        ListBtnIconEventQuest panel = btn.GetComponent<ListBtnIconEventQuest>();
        // The node's index i is the value OnBtnTap later receives as id.
        panel.Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);
    }

    public override void OnBtnTap(int id)
    {
        // The event is rechecked at tap time, because it may have ended after the list was built.
        bool activeFlag = QuestFunction.EventQuestCheck(GameManager.eventData);
        if (activeFlag)
        {
            // quest_id is stored globally before onclick receives the row.
            GameManager.quest_id = (int)list[id]["quest_id"];
            onclick(list[id]);
        }
        else
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            // Otherwise, an error dialog is shown whose button returns to the event selection
            // page.
            StartCoroutine(dlg.Show("このイベントは終了しています\nイベントクエスト選択へ戻ります", "確認", null, null, delegate (int num)
            {
                GetComponent<ChangeQuest>().EventPage();
            }));
        }

    }
}
