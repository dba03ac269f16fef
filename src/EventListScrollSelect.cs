/*
 * Builds the list of event quests open right now and hands it to an infinite scroll grid. Init
 * checks every schedule_mst row against the current date, time of day and weekday, and joins the
 * matching group ids into an OR filter for quest_mst. Each fetched quest is deduplicated, given
 * its stage_mst idx, rebuilt from a copy of its schedule row, and the list is then sorted by idx.
 * The grid calls OnUpdateItem to fill each visible cell and OnBtnTap when a banner is tapped, and
 * both read the list and max that Init sets, so Init must run first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class EventListScrollSelect : SaviorListScroll
{
	public override void Init(System.Action<Hashtable> onclick = null)
	{
		this.onclick = onclick;
		
		List<Hashtable> event_mst_list = new List<Hashtable> ();
		System.DateTime now = System.DateTime.Now;
		
		// Only the time-of-day part is compared with each window's start_time and end_time; the
		// day range is checked separately against the Unix timestamp.
		System.TimeSpan ts = now.TimeOfDay;
		
		int time_stamp = System.Convert.ToInt32 (GameManager.UnixTime.Now ());
		// Sunday is 0, so character week_num of the week string must be '1'; with "0111110", for
		// example, only Monday to Friday match.
		int week_num = (int)now.DayOfWeek;
		// Maps schedule_group_id, as a string, to a copy of the schedule row that carries its
		// active window's times.
		Hashtable schedule_list = new Hashtable ();
		
		// Grows into an OR chain such as "schedule_group_id = 3 or schedule_group_id = 7"; it
		// stays null when no schedule is active.
		string where = null;
		List<Hashtable> schedule_list_all = GameManager.GetSql ("schedule_mst", null, null, 0, 0);
		List<Hashtable> quest_mst_all = GameManager.GetSql ("quest_mst", null, null, 0, 0);
		
		foreach (Hashtable li in schedule_list_all) {
			List<object> schedule_data_list = (List<object>)li ["schedule_data"];
			foreach (Hashtable d in schedule_data_list) {
				System.DateTime start_time = System.DateTime.Parse (d ["start_time"].ToString ());
				System.DateTime end_time = System.DateTime.Parse (d ["end_time"].ToString ());
				
				System.TimeSpan sTs = start_time.TimeOfDay;
				System.TimeSpan eTs = end_time.TimeOfDay;
				string week = (string)d ["week"];
				
				// All bounds are strict, so at exactly start_date or start_time the window is not
				// yet open. Example: for a window from 12:00:00 to 13:00:00 and a current time of
				// 12:30, ts lies between sTs and eTs.
				if (time_stamp > (int)d ["start_date"] && time_stamp < (int)d ["end_date"] && ts > sTs && ts < eTs && week [week_num] == '1') {
					// The matching window's times are written onto the row so the cell can show
					// them later.
					li ["start_time"] = d ["start_time"];
					li ["end_time"] = d ["end_time"];
					li ["end_date"] = d ["end_date"];
					
					schedule_list [System.Convert.ToString (li ["schedule_group_id"])] = (Hashtable)li.Clone ();
					
					if (where == null) {
						where = "schedule_group_id = " + System.Convert.ToString (li ["schedule_group_id"]);
					} else {
						where += " or schedule_group_id = " + System.Convert.ToString (li ["schedule_group_id"]);
					}
					// Stops at the first matching window, so each row adds its group id only once.
					break;
				}
			}
		}
		
		// With no active schedule the quest query is skipped, the list stays empty, and the
		// no-event dialog below is shown.
		if (where == null) {
			event_mst_list = new List<Hashtable> ();
		} else {
			// Only quest categories 5 and 3 are fetched; sorting by stage_id puts repeats of the
			// same stage next to each other for the loop below.
			event_mst_list = GameManager.GetSql ("quest_mst", "( quest_category = 5 or quest_category = 3 ) and ( " + where + " )", "order by stage_id", 0, 0);
		}
		
		int pre_stage = 0;
		int pre_stage_type = 0;
		// i advances only when an entry is kept, because RemoveAt moves the next entry into slot
		// i.
		for (int i = 0; i < event_mst_list.Count;) {
			
			int tmp_stage_id = (int)event_mst_list [i] ["stage_id"];
			int tmp_stage_type = (int)event_mst_list [i] ["quest_category"];
			
			// Only neighbouring entries are compared, so an entry is removed only when it repeats
			// the stage and category of the entry kept just before it.
			if (tmp_stage_id == pre_stage && tmp_stage_type == pre_stage_type) {
				event_mst_list.RemoveAt (i);
				continue;
			}
			
			// クエストを取得
			Hashtable quest_hash = GameManager.GetSqlOne ("stage_mst", "stage_id = " + tmp_stage_id, null, 0);
			// A quest whose stage has no stage_mst row is dropped.
			if (quest_hash == null) {
				event_mst_list.RemoveAt (i);
				continue;
			}
			// The quest row is replaced by a clone of its schedule entry plus stage_id, category
			// and idx. Because each row gets its own clone, quests in the same group never share
			// one table.
			Hashtable add_data = (Hashtable)((Hashtable)schedule_list [System.Convert.ToString (event_mst_list [i] ["schedule_group_id"])]).Clone ();
			add_data ["stage_id"] = tmp_stage_id;
			add_data ["quest_category"] = tmp_stage_type;
			add_data ["idx"] = (int)quest_hash ["idx"];
			
			event_mst_list [i] = add_data;
			
			pre_stage = tmp_stage_id;
			pre_stage_type = tmp_stage_type;
			i++;
		}

		// Display order follows the stage_mst idx, not stage_id.
		event_mst_list.Sort ((a, b) => (int)a ["idx"] - (int)b ["idx"] );
		
		// On confirm, the dialog returns to the quest page; the empty list is still passed to the
		// grid below.
		if (event_mst_list.Count == 0) {
			var dialog = GameManager.ErrorDialog (transform);
			StartCoroutine (dialog.Show ("現在、開催されているイベントはありません", "確認", null, null, (int num) => {
				
				GameObject.Find("Canvas").GetComponent<ChangeQuest>().BackQuestPage();
				
			}));
		}

		list = event_mst_list;
		max = event_mst_list.Count;
		GetComponent<InfiniteScrollGrid> ().Init(onclick, this);
		return;
	}
	
	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		// The grid can request cells beyond the data, and those cells are hidden.
		if (itemCount < 0 || itemCount >= this.max) {
			obj.SetActive(false);
			return;
		}
		obj.SetActive(true);
		
		
		Text period = obj.transform.FindChild("MainImg/PeriodImg/PeriodTxt 2").GetComponent<Text>();
		Button quest_banner = obj.transform.FindChild("MainImg/BannerImg").GetComponent<Button>();
		
		// Category 5 shows the daily window cut to five characters, so "12:00:00" becomes "12:00".
		// Other categories show end_date as month/day hour:minute.
		if ((int)list [itemCount] ["quest_category"] == 5) {
			// ゲリラ開催
			period.text = list [itemCount] ["start_time"].ToString ().Substring (0, 5) + "～" + list [itemCount] ["end_time"].ToString ().Substring (0, 5);
		} else {
			// スケジュール開催
			System.DateTime endTime = ChangeDataBase.FromUnixTime ((int)list [itemCount] ["end_date"]);
			period.text = endTime.ToString("MM/dd HH:mm");
		}
		
		quest_banner.image.sprite = GameManager.GetSprite(string.Format(OHDefines.BANNER_EVQUEST, list [itemCount] ["stage_id"]));
		
		// The detail button receives this stage_id and the quest page's detail handler found on
		// Canvas.
		obj.GetComponent<EventQuestPlate>().Init (GameObject.Find ("Canvas").GetComponent<ChangeQuest>().EventQusetDetailPage2, (int)list [itemCount] ["stage_id"]);
		
		// Storing the cell in its row means the row passed to onclick also carries the cell.
		list [itemCount] ["GameObject"] = obj;
		
		ListBtnIconEventQuest btn = quest_banner.GetComponent<ListBtnIconEventQuest> ();
		
		btn.Init (this, itemCount);
		
		// Names are 1-based, so row 0 becomes SaviorListBtn1.
		obj.name = "SaviorListBtn" + (itemCount + 1);
		
	}
	
	public override void OnBtnTap(int id)
	{	
		// id is used directly as a list index.
		onclick((Hashtable)list[id]);
	}
}
