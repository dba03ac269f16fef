// Stand-in for the game's server: summons. do_summon draws saviours (summon_type 2) or accessories (3) from the summon
// master's lineup by its weights with the server's random (seeded at its start, so that a run plays again alike): the
// tutorial's one free summon (tutorial step 5, which it moves on to 6), and after the tutorial one draw for the row's
// diamonds or eleven for ten times them. do_scout turns summon materials and gold into a saviour,
// drawn among the units of the highest class that the number of materials reaches (one class a 10); in the tutorial
// (step 6, moved on to 7) the materials are the tutorial's own and cost nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> summonApis = new HashSet<string> { "do_summon", "do_scout" };
		readonly Random draws = new Random(1);

		Dictionary<string, object> SummonApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			switch (api)
			{
				case "do_summon":
					Dictionary<string, object> summon = req.ContainsKey("summon_id") ? Master("summon", "summon_id", req["summon_id"]) : null;
					long now = Now();
					if (summon == null || Convert.ToInt64(summon["start_date"]) > now || Convert.ToInt64(summon["end_date"]) < now)
						return Error("error", 6001, "この召喚は開催されていません。");
					int count = Int(req["count"]), type = Int(summon["summon_type"]);
					// チュートリアル(5)の無料召喚は1回、それ以外はチュートリアル後に1回か11連(10回分のダイヤ)
					bool free = Int(user["tutorial_id"]) == 5 && count == 1 && type == 2;
					if (!free && (Int(user["tutorial_id"]) < 9 || (count != 1 && count != 11) || type == 1)) return Error("error", 6002, "この召喚はできません。");
					int price = Int(summon["diamond"]) * (count == 1 ? 1 : 10);
					if (free) user["tutorial_id"] = 6;
					else if (Int(user["diamond"]) < price) return Error("error", 6006, "ダイヤが不足しています。");
					else user["diamond"] = Int(user["diamond"]) - price;
					if (type == 3) res["accessory_data"] = Keyed(Enumerable.Range(0, count).Select(i => NewAccessory(user, Draw(summon, 6))));
					else res["savior_data"] = Keyed(Enumerable.Range(0, count).Select(i => NewSavior(user, Draw(summon, 1))));
					res["diamond"] = user["diamond"];
					break;
				case "do_scout":
					bool tutorial = Int(user["tutorial_id"]) == 6;
					List<Dictionary<string, object>> used = List(req, "summon_material_data").Where(m => Int(m["num"]) > 0).ToList();
					int gold = used.Sum(m => Int(m["num"]) * Int(Master("summon_material", "summon_material_id", m["summon_material_id"])["gold"]));
					if (used.Count == 0) return Error("error", 6003, "素材を選んでください。");
					if (!tutorial)
					{
						if (used.Any(m => Rows(user, "summon_material").Where(h => Int(h["summon_material_id"]) == Int(m["summon_material_id"])).Sum(h => Int(h["num"])) < Int(m["num"])))
							return Error("error", 6004, "登録素材が足りません");
						if (Int(user["gold"]) < gold) return Error("error", 6005, "ゴールドが足りません");
						foreach (Dictionary<string, object> m in used)
						{
							Dictionary<string, object> held = Rows(user, "summon_material").First(h => Int(h["summon_material_id"]) == Int(m["summon_material_id"]));
							held["num"] = Int(held["num"]) - Int(m["num"]);
						}
						user["gold"] = Int(user["gold"]) - gold;
					}
					else user["tutorial_id"] = 7;
					int reach = 1 + used.Sum(m => Int(m["num"])) / 10;
					int cls = MasterRows("savior").Select(m => Int(m["class"])).Where(c => c <= reach).DefaultIfEmpty(1).Max();
					List<Dictionary<string, object>> units = MasterRows("savior").Where(m => Int(m["class"]) == cls).ToList();
					res["savior_data"] = Keyed(new[] { NewSavior(user, Int(units[draws.Next(units.Count)]["unit_id"])) });
					res["gold"] = user["gold"];
					break;
			}
			return Answer(res, user);
		}

		/// <summary>An id of the lineup's rows of that data type (1 a saviour unit, 6 an accessory), drawn by the weights.</summary>
		int Draw(Dictionary<string, object> summon, int dataType)
		{
			List<Dictionary<string, object>> lineup = ((object[])summon["lineup_data"]).Cast<Dictionary<string, object>>().Where(l => Int(l["data_type"]) == dataType).ToList();
			int r = draws.Next(lineup.Sum(l => Int(l["weight"])));
			foreach (Dictionary<string, object> l in lineup)
				if ((r -= Int(l["weight"])) < 0) return Int(l["data_id"]);
			return Int(lineup.Last()["data_id"]);
		}

		/// <summary>Gives the user a saviour of that unit; new_flag (beside and in its structure, where the scout reads it): the first of its savior_id.</summary>
		object NewSavior(Dictionary<string, object> user, int unitId)
		{
			int saviorId = Int(Master("savior", "unit_id", unitId)["savior_id"]);
			bool first = !Rows(user, "savior").Any(s => Int(Master("savior", "unit_id", s["unit_id"])["savior_id"]) == saviorId);
			Give(user, 1, unitId, 1);
			Dictionary<string, object> structure = Savior(Rows(user, "savior").Last());
			structure["new_flag"] = first;
			return new Dictionary<string, object> { { "savior_structure", structure }, { "new_flag", first } };
		}

		/// <summary>Gives the user an accessory: accessory_structure is its new row.</summary>
		object NewAccessory(Dictionary<string, object> user, int accessoryId)
		{
			Give(user, 6, accessoryId, 1);
			return new Dictionary<string, object> { { "accessory_structure", Rows(user, "accessory").Last() } };
		}
	}
}
