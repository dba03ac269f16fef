// Stand-in for the game's server: the APIs on the way into a quest. update_deck keeps the parties the client sends,
// check_prisoner tells which saviours are held (and frees those whose time is up), get_supporter offers the leaders of
// the other users as helpers (friends with the date of the friendship), update_scenario records the stories read and
// the status sent (1 a first read, 2 a read after that).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> questApis = new HashSet<string> { "update_deck", "check_prisoner", "get_supporter", "update_scenario" };

		/// <summary>The rows of a request's list: a JSON array or an object keyed "1", "2", ...</summary>
		static IEnumerable<Dictionary<string, object>> List(Dictionary<string, object> req, string key)
		{
			if (!req.ContainsKey(key)) return new Dictionary<string, object>[0];
			object v = req[key];
			return (v is Dictionary<string, object> d ? d.Values : (IEnumerable)v).Cast<Dictionary<string, object>>();
		}

		Dictionary<string, object> QuestApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			switch (api)
			{
				case "update_deck":
					List<Dictionary<string, object>> deck = List(req, "deck_data").ToList();
					if (deck.Any(d => !Rows(user, "savior").Any(s => Int(s["user_savior_id"]) == Int(d["user_savior_id"]))))
						return Error("error", 5001, "所持していないセイバーが含まれています。");
					if (deck.Count > 0)
						user["deck"] = deck.Select(d => (object)new Dictionary<string, object> { { "deck_id", Int(d["deck_id"]) }, { "disp_order", Int(d["disp_order"]) },
							{ "user_savior_id", Int(d["user_savior_id"]) }, { "member_type", Int(d["member_type"]) } }).ToArray();
					if (req.ContainsKey("select_deck_id")) user["deck_id"] = Int(req["select_deck_id"]);
					res["deck_id"] = user["deck_id"];
					break;
				case "check_prisoner":
					// status 0: free, 1: still held, 2: set free now
					long now = Now();
					List<int> ids = List(req, "savior_data").Select(s => Int(s["user_savior_id"])).ToList();
					List<object> states = new List<object>();
					foreach (Dictionary<string, object> row in Rows(user, "savior").Where(s => ids.Count == 0 || ids.Contains(Int(s["user_savior_id"]))))
					{
						int status = Int(row["prisoner"]) == 0 ? 0 : Convert.ToInt64(row["prison_release_time"]) > now ? 1 : 2;
						if (status == 2) row["prisoner"] = 0;
						states.Add(new Dictionary<string, object> { { "user_savior_id", row["user_savior_id"] }, { "status", status } });
					}
					res["savior_data"] = Keyed(states);
					break;
				case "get_supporter":
					List<object> helpers = new List<object>();
					foreach (Dictionary<string, object> other in users.Values.Where(u => u != user && (string)u["nickname"] != ""))
					{
						Dictionary<string, object> lead = Rows(other, "deck").FirstOrDefault(d => Int(d["deck_id"]) == Int(other["deck_id"]) && Int(d["member_type"]) == 1);
						if (lead == null) continue;
						Dictionary<string, object> structure = new Dictionary<string, object> { { "user_id", other["user_id"] }, { "nickname", other["nickname"] },
							{ "rank", other["rank"] }, { "comment", other["comment"] },
							{ "savior_structure", Savior(Rows(other, "savior").First(s => Int(s["user_savior_id"]) == Int(lead["user_savior_id"]))) } };
						Dictionary<string, object> friend = Rows(user, "friend").FirstOrDefault(f => Int(f["user_id"]) == Int(other["user_id"]) && (string)f["kind"] == "friend");
						if (friend != null) structure["establishment_date"] = friend["date"];
						helpers.Add(new Dictionary<string, object> { { "other_user_structure", structure } });
					}
					res["supporter_data"] = Keyed(helpers);
					break;
				case "update_scenario":
					foreach (Dictionary<string, object> s in List(req, "scenario_data"))
					{
						Dictionary<string, object> read = Rows(user, "scenario").FirstOrDefault(x => Int(x["scenario_id"]) == Int(s["scenario_id"]));
						if (read != null) read["status"] = Int(s["status"]);
						else user["scenario"] = ((object[])user["scenario"]).Concat(new object[] { new Dictionary<string, object> { { "scenario_id", Int(s["scenario_id"]) }, { "status", Int(s["status"]) } } }).ToArray();
					}
					break;
			}
			return Answer(res, user);
		}
	}
}
