// Stand-in for the game's server: the tower (training) quests and the governance of conquered areas.
// get_tower_quest gives the floors open to the user, the cleared ones (status 2) and the first one not cleared
// (status 1), in the order of the tower master; the helpers offered for a floor are those of get_supporter.
// set_area_governance makes one of the user's saviours the consul of an area that the user has cleared;
// get_area_governance answers, for each area asked, its consul (user_savior_id 0: none yet); none asked: an empty object.
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> towerAreaApis = new HashSet<string> { "get_tower_quest", "get_tower_supporter", "set_area_governance", "get_area_governance" };

		Dictionary<string, object> TowerAreaApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			if (api == "get_tower_supporter") return QuestApi("get_supporter", req, user);
			if (!user.ContainsKey("governance")) user["governance"] = new Dictionary<string, object>();
			Dictionary<string, object> governance = (Dictionary<string, object>)user["governance"];
			Dictionary<string, object> res = new Dictionary<string, object>();
			switch (api)
			{
				case "get_tower_quest":
					HashSet<int> cleared = new HashSet<int>(Rows(user, "quest").Select(q => Int(q["quest_id"])));
					List<object> floors = new List<object>();
					foreach (Dictionary<string, object> q in MasterRows("tower_quest").OrderBy(q => Int(q["stage_id"])).ThenBy(q => Int(q["idx"])))
					{
						floors.Add(new Dictionary<string, object> { { "quest_id", q["quest_id"] }, { "status", cleared.Contains(Int(q["quest_id"])) ? 2 : 1 } });
						if (!cleared.Contains(Int(q["quest_id"]))) break;
					}
					res["quest_data"] = Keyed(floors);
					break;
				case "set_area_governance":
					int area = Int(req["area_id"]), savior = Int(req["user_savior_id"]);
					if (!Progress(user, "area").Cast<Dictionary<string, object>>().Any(a => Int(a["area_id"]) == area && Int(a["status"]) == 2))
						return Error("error", 6001, "このエリアはまだ制圧していません。");
					if (!Rows(user, "savior").Any(s => Int(s["user_savior_id"]) == savior && Int(s["prisoner"]) == 0))
						return Error("error", 6002, "このセイバーは総督にできません。");
					governance[area.ToString()] = savior;
					break;
				case "get_area_governance":
					object areas = Keyed(List(req, "area_data").Select(a => (object)new Dictionary<string, object> { { "area_id", Int(a["area_id"]) },
						{ "user_savior_id", governance.ContainsKey(Int(a["area_id"]).ToString()) ? governance[Int(a["area_id"]).ToString()] : 0 } }));
					// the client reads area_data as a keyed object, even when no area is asked for
					res["area_data"] = areas is object[] ? new Dictionary<string, object>() : areas;
					break;
			}
			return Answer(res, user);
		}
	}
}
