// Stand-in for the game's server: the battle's APIs. A quest's start (a tower quest's from the tower master) answers
// its waves from the quest master and keeps the prisoner to rescue and the helper; its end gives the rewards of the
// enemies the party beat (exp, gold, drops), frees the rescued prisoner and takes the items used, or takes the fallen
// saviours prisoner; a continue costs diamonds (define_mst id 7); the settings are kept with the user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> battleApis = new HashSet<string> {
			"start_quest", "start_tower_quest", "finish_quest", "finish_tower_quest", "continue_quest", "continue_tower_quest", "update_setting" };

		/// <summary>An API of the battle, answered from the request, the user's state and the masters.</summary>
		Dictionary<string, object> BattleApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			string master = api.Contains("tower") ? "tower_quest" : "quest";
			Dictionary<string, object> quest = null;
			if (api != "update_setting")
			{
				quest = masters.ContainsKey(master) && req.ContainsKey("quest_id") ? Master(master, "quest_id", req["quest_id"]) : null;
				if (quest == null) return Error("error", 4001, "クエストが見つかりません。");
			}
			switch (api)
			{
				case "start_quest":
				case "start_tower_quest":
					RecoverAct(user);
					int act = Int(user["now_act"]) - Int(quest["dec_act"]);
					if (act < 0) return Error("error", 4002, "ENが不足しています。");
					if (Int(user["now_act"]) >= Int(user["max_act"])) user["act_recover_date"] = Now();
					user["now_act"] = act;
					user["battle"] = Clone(new Dictionary<string, object> { { "quest_id", quest["quest_id"] }, { "battle_data", quest["battle_data"] },
						{ "release_user_savior_id", req.ContainsKey("release_user_savior_id") ? req["release_user_savior_id"] : 0 },
						{ "supporter_user_id", req.ContainsKey("supporter_user_id") ? req["supporter_user_id"] : 0 } });
					res["battle_data"] = Keyed((object[])quest["battle_data"]);
					// the story after the quest; none is null (the master's index column holds 0)
					res["after_scenario_id"] = Int(quest["after_scenario_id"]) == 0 ? null : quest["after_scenario_id"];
					res["now_act"] = user["now_act"];
					res["act_recover_date"] = user["act_recover_date"];
					break;
				case "finish_quest":
				case "finish_tower_quest":
					FinishQuest(api, req, user, quest, res);
					break;
				case "continue_quest":
				case "continue_tower_quest":
					int cost = Int(Master("define", "id", 7)["value"]);
					if (Int(user["diamond"]) < cost) return Error("error", 4003, "ダイヤが不足しています。");
					user["diamond"] = Int(user["diamond"]) - cost;
					res["diamond"] = user["diamond"];
					break;
				case "update_setting":
					Dictionary<string, object> setting = (Dictionary<string, object>)user["setting"];
					foreach (string k in setting.Keys.ToList())
						if (req.ContainsKey(k)) setting[k] = req[k];
					break;
			}
			return Answer(res, user);
		}

		/// <summary>
		/// The end of a quest. Won (result 1): the exp, gold and drops of each enemy that did not get away, the exp to
		/// each saviour of the party still standing, the quest cleared, the prisoner taken along freed, the helper named
		/// (supporter_data). Lost: the saviours that fell are prisoners.
		/// Either way the items used are gone.
		/// </summary>
		void FinishQuest(string api, Dictionary<string, object> req, Dictionary<string, object> user, Dictionary<string, object> quest, Dictionary<string, object> res)
		{
			Dictionary<string, object> party = req.ContainsKey("party_data") ? (Dictionary<string, object>)req["party_data"] : new Dictionary<string, object>();
			if (req.ContainsKey("item_data"))
				foreach (Dictionary<string, object> used in ((Dictionary<string, object>)req["item_data"]).Values)
				{
					Dictionary<string, object> item = Rows(user, "item").FirstOrDefault(r => Int(r["item_id"]) == Int(used["item_id"]));
					if (item != null) item["num"] = Math.Max(0, Int(item["num"]) - Int(used["num"]));
				}
			Dictionary<string, object> battle = user.ContainsKey("battle") ? (Dictionary<string, object>)user["battle"] : new Dictionary<string, object>();
			user.Remove("battle");
			List<object> saviors = new List<object>();
			if (Int(req["result"]) != 1)
			{
				foreach (Dictionary<string, object> p in party.Values.Cast<Dictionary<string, object>>().Where(p => Equals(p["prisoner"], true) && !Equals(p["supporter"], true)))
				{
					Dictionary<string, object> row = Rows(user, "savior").FirstOrDefault(r => Int(r["user_savior_id"]) == Int(p["user_savior_id"]));
					if (row == null) continue;
					row["prisoner"] = 1;
					row["prison_release_time"] = Now() + 24 * 3600;
					saviors.Add(new Dictionary<string, object> { { "user_savior_id", row["user_savior_id"] }, { "savior_structure", Savior(row) } });
				}
				res["savior_data"] = Keyed(saviors);
				res["get_gold"] = 0;
				res["now_act"] = user["now_act"];
				res["act_recover_date"] = user["act_recover_date"];
				return;
			}

			// the enemies beaten, by wave and idx, as the request reports them
			Dictionary<string, object> fought = req.ContainsKey("battle_data") ? (Dictionary<string, object>)req["battle_data"] : new Dictionary<string, object>();
			int exp = 0, gold = 0;
			List<object> drops = new List<object>();
			foreach (Dictionary<string, object> wave in ((object[])quest["battle_data"]).Cast<Dictionary<string, object>>())
			{
				Dictionary<string, object> reported = fought.Values.Cast<Dictionary<string, object>>().FirstOrDefault(w => Int(w["wave"]) == Int(wave["wave"]));
				if (reported == null) continue;
				Dictionary<string, object> monsters = reported.ContainsKey("monster_data") ? (Dictionary<string, object>)reported["monster_data"] : new Dictionary<string, object>();
				foreach (Dictionary<string, object> m in ((object[])wave["monster_data"]).Cast<Dictionary<string, object>>())
				{
					if (monsters.Values.Cast<Dictionary<string, object>>().Any(r => Int(r["idx"]) == Int(m["idx"]) && Equals(r["getaway"], true))) continue;
					exp += m.ContainsKey("exp") ? Int(m["exp"]) : 0;
					gold += m.ContainsKey("gold") ? Int(m["gold"]) : 0;
					if (m.ContainsKey("drop_data_type"))
						drops.Add(new Dictionary<string, object> { { "data_type", m["drop_data_type"] }, { "data_id", m["drop_data_id"] }, { "data_num", m["drop_data_num"] } });
				}
			}
			foreach (Dictionary<string, object> d in drops) Give(user, Int(d["data_type"]), Int(d["data_id"]), Int(d["data_num"]));
			Dictionary<string, object> rescued = Rows(user, "savior").FirstOrDefault(r => battle.ContainsKey("release_user_savior_id") && Int(r["user_savior_id"]) == Int(battle["release_user_savior_id"]));
			if (rescued != null)
			{
				rescued["prisoner"] = 0;
				rescued["prison_release_time"] = 0;
			}
			Dictionary<string, object> helper = battle.ContainsKey("supporter_user_id") && users.ContainsKey(Int(battle["supporter_user_id"])) ? users[Int(battle["supporter_user_id"])] : null;

			user["gold"] = Int(user["gold"]) + gold;
			user["exp"] = Int(user["exp"]) + exp;
			Dictionary<string, object> rank = MasterRows("player_rank").Where(r => Int(r["exp"]) <= Int(user["exp"])).OrderBy(r => Int(r["rank"])).LastOrDefault();
			if (rank != null && Int(rank["rank"]) > Int(user["rank"]))
			{
				user["rank"] = rank["rank"];
				user["max_act"] = rank["max_act"];
				user["now_act"] = Math.Max(Int(user["now_act"]), Int(rank["max_act"]));
			}

			// the saviours of the party, in its order; those still in the fight gain the exp and their levels
			foreach (Dictionary<string, object> p in party.OrderBy(kv => Int(kv.Key)).Select(kv => (Dictionary<string, object>)kv.Value))
			{
				Dictionary<string, object> row = Equals(p["supporter"], true) ? null : Rows(user, "savior").FirstOrDefault(r => Int(r["user_savior_id"]) == Int(p["user_savior_id"]));
				if (row == null)
				{
					// the helper's saviour, as its owner has it
					Dictionary<string, object> lent = helper == null ? null : Rows(helper, "savior").FirstOrDefault(r => Equals(p["supporter"], true) && Int(r["user_savior_id"]) == Int(p["user_savior_id"]));
					saviors.Add(lent == null ? new Dictionary<string, object> { { "user_savior_id", p["user_savior_id"] } }
						: new Dictionary<string, object> { { "user_savior_id", p["user_savior_id"] }, { "savior_structure", Savior(lent) } });
					if (lent != null)
						res["supporter_data"] = Keyed(new object[] { new Dictionary<string, object> { { "other_user_structure", new Dictionary<string, object> {
							{ "user_id", helper["user_id"] }, { "nickname", helper["nickname"] }, { "rank", helper["rank"] }, { "comment", helper["comment"] },
							{ "friend_id", helper["friend_id"] }, { "savior_structure", Savior(lent) } } } } });
					continue;
				}
				if (!Equals(p["getaway"], true) && !Equals(p["prisoner"], true))
				{
					row["exp"] = Int(row["exp"]) + exp;
					LevelUp(row, Master("savior", "unit_id", row["unit_id"]));
				}
				saviors.Add(new Dictionary<string, object> { { "user_savior_id", row["user_savior_id"] }, { "savior_structure", Savior(row) } });
			}

			// the quest is cleared; a first clear opens the next quest (and its stage and area)
			bool first = !Rows(user, "quest").Any(q => Int(q["quest_id"]) == Int(quest["quest_id"]));
			Func<object> areaStatus = () => Int(quest["quest_category"]) != 1 ? null : Progress(user, "area").Cast<Dictionary<string, object>>().Where(a => Int(a["area_id"]) == Int(Stage(quest)["area_id"])).Select(a => a["status"]).FirstOrDefault();
			if (first && api == "finish_quest")
			{
				object before = areaStatus();
				List<object> open = Progress(user, "quest").Cast<Dictionary<string, object>>().Select(q => q["quest_id"]).ToList();
				List<object> stages = Progress(user, "stage").ToList(), areas = Progress(user, "area").ToList();
				user["quest"] = ((object[])user["quest"]).Concat(new object[] { new Dictionary<string, object> { { "quest_id", quest["quest_id"] }, { "missions", new object[0] } } }).ToArray();
				Dictionary<string, object> unlock = new Dictionary<string, object>();
				List<object> next = Progress(user, "quest").Cast<Dictionary<string, object>>().Select(q => q["quest_id"]).Where(q => !open.Any(o => Int(o) == Int(q)) && Int(q) != Int(quest["quest_id"])).ToList();
				if (next.Count > 0) unlock["quest_data"] = Keyed(next);
				if (Progress(user, "stage").Count() > stages.Count) unlock["stage_data"] = Keyed(new object[] { 1 });
				if (Progress(user, "area").Count() > areas.Count) unlock["area_data"] = Keyed(new object[] { 1 });
				// the quest's area conquered by this clear: its governance opens
				if (Equals(areaStatus(), 2) && !Equals(before, 2)) res["area_data"] = Keyed(new object[] { new Dictionary<string, object> { { "area_id", Stage(quest)["area_id"] } } });
				if (unlock.Count > 0) res["unlock_data"] = unlock;
			}
			if (api == "finish_tower_quest" && first)
			{
				user["quest"] = ((object[])user["quest"]).Concat(new object[] { new Dictionary<string, object> { { "quest_id", quest["quest_id"] }, { "missions", new object[0] } } }).ToArray();
				if (quest.ContainsKey("first_reward_data"))
				{
					foreach (Dictionary<string, object> r in ((object[])quest["first_reward_data"]).Cast<Dictionary<string, object>>())
						Give(user, Int(r["data_type"]), Int(r["data_id"]), Int(r["data_num"]));
					// as the client names them: gold (7) or diamonds (8)
					List<object> named = ((object[])quest["first_reward_data"]).Cast<Dictionary<string, object>>().Where(r => Int(r["data_type"]) == 7 || Int(r["data_type"]) == 8)
						.Select(r => (object)new Dictionary<string, object> { { Int(r["data_type"]) == 7 ? "gold" : "diamond", r["data_num"] } }).ToList();
					if (named.Count > 0) res["quest_reward_data"] = Keyed(named);
				}
			}

			res["get_exp"] = exp;
			res["get_gold"] = gold;
			res["get_savior_exp"] = exp;
			res["drop_data"] = Keyed(drops);
			res["savior_data"] = Keyed(saviors);
			res["player_data"] = new Dictionary<string, object> { { "rank", user["rank"] }, { "exp", user["exp"] }, { "gold", user["gold"] },
				{ "now_act", user["now_act"] }, { "max_act", user["max_act"] }, { "act_recover_date", user["act_recover_date"] } };
		}

		/// <summary>A reward of the protocol's data types: 1 saviour (unit), 2 item, 3 mix material, 4 awake material,
		/// 5 summon material, 6 accessory, 8 diamonds, 9 BGM.</summary>
		void Give(Dictionary<string, object> user, int type, int id, int num)
		{
			switch (type)
			{
				case 1:
					for (int i = 0; i < num; i++)
						user["savior"] = ((object[])user["savior"]).Concat(new object[] { new Dictionary<string, object> {
							{ "user_savior_id", LastSaviorId() + 1 }, { "unit_id", id },
							{ "level", 1 }, { "exp", 0 }, { "awake", 0 }, { "favorite", 0 }, { "prisoner", 0 }, { "prison_release_time", 0 } } }).ToArray();
					break;
				case 2:
				case 4:
				case 5:
					string table = type == 2 ? "item" : type == 4 ? "awake_material" : "summon_material";
					Dictionary<string, object> held = Rows(user, table).FirstOrDefault(r => Int(r[table + "_id"]) == id);
					if (held != null) held["num"] = Int(held["num"]) + num;
					else user[table] = ((object[])user[table]).Concat(new object[] { new Dictionary<string, object> { { table + "_id", id }, { "num", num } } }).ToArray();
					break;
				case 3:
				case 6:
					string kind = type == 3 ? "mix_material" : "accessory";
					for (int i = 0; i < num; i++)
						user[kind] = ((object[])user[kind]).Concat(new object[] { new Dictionary<string, object> {
							{ "user_" + kind + "_id", Rows(user, kind).Select(r => Int(r["user_" + kind + "_id"])).DefaultIfEmpty(0).Max() + 1 }, { kind + "_id", id },
							{ type == 3 ? "favorite" : "user_savior_id", 0 } } }).ToArray();
					break;
				case 8:
					user["diamond"] = Int(user["diamond"]) + num;
					break;
				case 9:
					if (!((object[])user["bgm"]).Any(b => Int(b) == id)) user["bgm"] = ((object[])user["bgm"]).Concat(new object[] { id }).ToArray();
					break;
			}
		}
	}
}
