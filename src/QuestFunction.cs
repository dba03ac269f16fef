/*
 * Decides whether an event's schedule group is open now by scanning schedule_mst rows of that
 * group. It returns true at the first schedule_data entry that passes every check below, and false
 * when none does or no row has the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;

// クエストの共通処理
public static class QuestFunction
{
	// イベント(eventData のスケジュールグループ)が今も開催中か
	// schedule_mst の期間(start_date～end_date)・時間帯(start_time～end_time)・曜日(week)のどれかに今が入っていれば開催中
	public static bool EventQuestCheck(Hashtable eventData)
	{
		DateTime time = DateTime.Now;
		long nowUnixTime = GameManager.UnixTime.Now();
		int groupId = Convert.ToInt32(eventData["schedule_group_id"]);

		foreach (Hashtable schedule in GameManager.GetSql("schedule_mst"))
		{
			if (Convert.ToInt32(schedule["schedule_group_id"]) != groupId) continue;

			foreach (Hashtable scheduleData in (List<object>)schedule["schedule_data"])
			{
				TimeSpan startTime = DateTime.Parse(scheduleData["start_time"].ToString()).TimeOfDay;
				TimeSpan endTime = DateTime.Parse(scheduleData["end_time"].ToString()).TimeOfDay;
				string week = (string)scheduleData["week"];
				// All must hold: Unix time strictly inside the date range, device time of day
				// strictly inside the time range, and week's character at DayOfWeek (Sunday = 0)
				// equal to '1', so "0111110" allows Monday to Friday.
				if (nowUnixTime > Convert.ToInt64(scheduleData["start_date"]) && nowUnixTime < Convert.ToInt64(scheduleData["end_date"])
					&& time.TimeOfDay > startTime && time.TimeOfDay < endTime && week[(int)time.DayOfWeek] == '1')
				{
					return true;
				}
			}
		}
		return false;
	}
}
