/*
 * Builds the list of event stages whose schedule is open at this moment and fills one quest plate
 * for each stage. OnCreateList checks each schedule_mst row's time windows against the current
 * date, time and weekday. It then queries quest_mst for the matching schedule groups and drops
 * repeated stages and stages missing from stage_mst. Each remaining row is replaced with a copy of
 * its schedule carrying the stage fields, and the rows are sorted by stage idx. OnCreateButton
 * reads that row from list by index to set the period label, the banner sprite and the tap
 * handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ListPanelDbEvent : ListPanelIcon
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Only onclick and the plate prefab are kept; header, onret, mode and onlist are ignored.
    /// </summary>
    public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null)
    {
        this.onclick = onclick;

        tbtn = (GameObject)Resources.Load("Prefabs/Quest/EventQuestPlate", typeof(GameObject));

        SetButton();
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> new_list = new List<Hashtable>();

        // The time is captured once, so every window is checked against the same moment.
        System.DateTime time = System.DateTime.Now;
        System.TimeSpan nowTime = time.TimeOfDay;
        int nowUnixTime = System.Convert.ToInt32(GameManager.UnixTime.Now());
        // DayOfWeek counts from Sunday as 0 and indexes the week string below.
        int nowDayWeek = (int)time.DayOfWeek;

        // Maps schedule_group_id, as a string, to a copy of the matched schedule; rows look their
        // schedule up here later.
        Hashtable scheduleList = new Hashtable();

        // Grows into an OR filter such as "schedule_group_id = 3 or schedule_group_id = 7", with
        // one term for each matched schedule.
        string sqlScheduleId = null;
        List<Hashtable> scheduleData = new List<Hashtable>();
        List<Hashtable> questData = new List<Hashtable>();

        scheduleData = GameManager.GetSql("schedule_mst");
        questData = GameManager.GetSql("quest_mst");

        foreach (Hashtable schedule in scheduleData)
        {
            List<object> DateList = (List<object>)schedule["schedule_data"];
            foreach (Hashtable schedule_data in DateList)
            {
                System.DateTime startDate = System.DateTime.Parse(schedule_data["start_time"].ToString());
                System.DateTime endDate = System.DateTime.Parse(schedule_data["end_time"].ToString());
                System.TimeSpan startTime = startDate.TimeOfDay;
                System.TimeSpan endTime = endDate.TimeOfDay;
                string week = (string)schedule_data["week"];
                // All bounds are strict. The Unix time must fall between start_date and end_date,
                // the time of day between start_time and end_time, and today's character in week
                // must be '1'. For example, on a Monday (index 1) the string "0100000" passes.
                if (nowUnixTime > (int)schedule_data["start_date"] && nowUnixTime < (int)schedule_data["end_date"] && nowTime > startTime && nowTime < endTime && week[nowDayWeek] == '1')
                {
                    // Copies the open window's times onto the schedule so that the plate can show
                    // them.
                    schedule["start_time"] = schedule_data["start_time"];
                    schedule["end_time"] = schedule_data["end_time"];
                    // A later schedule with the same group id overwrites the earlier entry.
                    scheduleList[System.Convert.ToString(schedule["schedule_group_id"])] = (Hashtable)schedule.Clone();
                    if (sqlScheduleId == null)
                    {
                        sqlScheduleId = "schedule_group_id = " + System.Convert.ToInt32(schedule["schedule_group_id"]);
                    }
                    else
                    {
                        sqlScheduleId = sqlScheduleId + " or schedule_group_id = " + System.Convert.ToInt32(schedule["schedule_group_id"]);
                    }

                    // Only the first open window of each schedule is used.
                    break;
                }
            }
        }

        if (sqlScheduleId != null)
        {
            // If no schedule is open, the query is skipped and the list stays empty.
            new_list = GameManager.GetSql("quest_mst", "( quest_category = 5 or quest_category = 3 ) and ( " + sqlScheduleId + " )", "order by stage_id");
        }

        int stageId = 0;
        int questType = 0;
        // i advances only when a row is kept, because RemoveAt shifts the next row into slot i.
        for (int i = 0; i < new_list.Count; )
        {
            int stage_id = (int)new_list[i]["stage_id"];
            int quest_category = (int)new_list[i]["quest_category"];
            // Drops a row that repeats the stage_id and quest_category of the row kept just before
            // it.
            if (stage_id == stageId && quest_category == questType)
            {
                new_list.RemoveAt(i);
                continue;
            }
            Hashtable conditions = GameManager.GetSqlOne("stage_mst", "stage_id = " + stage_id);
            // Stages without a stage_mst row are dropped.
            if (conditions == null)
            {
                new_list.RemoveAt(i);
                continue;
            }

            // The row becomes a copy of its schedule plus stage_id, quest_category and the stage's
            // idx, so the schedule times reach OnCreateButton.
            Hashtable temp = (Hashtable)(((Hashtable)scheduleList[System.Convert.ToString(new_list[i]["schedule_group_id"])]).Clone());
            temp["stage_id"] = stage_id;
            temp["quest_category"] = quest_category;
            temp["idx"] = (int)conditions["idx"];
            new_list[i] = temp;
            stageId = stage_id;
            questType = quest_category;
            i++;
        }

        // Sorts ascending by idx; for example, idx 2 comes before idx 5 because 2 - 5 is negative.
        new_list.Sort((Hashtable a, Hashtable b) =>
        {
            return (int)a["idx"] - (int)b["idx"];
        });

        // If nothing is open, an error dialog is shown whose button returns to the quest page; the
        // empty list is still returned.
        if (new_list.Count == 0)
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            StartCoroutine(dlg.Show("現在、開催されているイベントはありません", "確認", null, null, delegate (int num)
            {
                GetComponent<ChangeQuest>().BackQuestPage();
            }));
        }

        return new_list;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        Text periodText = btn.transform.FindChild("MainImg/PeriodImg/PeriodTxt 2").GetComponent<Text>();
        Button button = btn.transform.FindChild("MainImg/BannerImg").GetComponent<Button>();

        // Shows the first five characters of each time; for example, "10:00:00" gives "10:00".
        periodText.text = list[i]["start_time"].ToString().Substring(0, 5) + "～" + list[i]["end_time"].ToString().Substring(0, 5);
        button.image.sprite = GameManager.GetSprite(String.Format(OHDefines.BANNER_EVQUEST, list[i]["stage_id"]));

        // The plate opens the event detail page for this stage_id.
        btn.GetComponent<EventQuestPlate>().Init(GetComponent<ChangeQuest>().EventQusetDetailPage2, (int)list[i]["stage_id"]);

        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;
        // The banner's ListBtnIconEventQuest receives the row index i, not the stage id.
        ListBtnIconEventQuest panel = button.GetComponent<ListBtnIconEventQuest>();
        panel.Init(this, i);
        btn.name = "SaviorListBtn" + (i + 1);
    }
}
