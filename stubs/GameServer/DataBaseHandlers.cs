// Stand-in for the game's server: the APIs of the DataBase menu. Presents go to the user when received (expired ones
// are neither offered nor given); daily missions and achievements count the user's state (logins, cleared quests,
// saviours, friends) against the achievement master and give their rewards once (a daily mission once a day); sales
// take the items or free accessories and add the master's price; the dictionary keeps the unit chosen for a saviour;
// the home and battle BGM and the nickname are kept. Friends: a user's "friend" rows are of kind friend, request (sent
// by the user) or wait (sent to the user), and each change is made on both users' rows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> databaseApis = new HashSet<string> {
			"receive_presentbox", "get_daily_mission", "get_daily_mission_reward", "get_achievement", "get_achievement_reward",
			"sell_item", "sell_awake_material", "sell_accessory", "set_savior_dictionary", "update_bgm",
			"search_friend", "request_friend", "response_friend", "delete_friend", "update_nickname" };

		/// <summary>The user tables of the data types 2 to 6 (OHDefines.DataType).</summary>
		static readonly string[] DataTables = { null, null, "item", "mix_material", "awake_material", "summon_material", "accessory" };

		Dictionary<string, object> DataBaseApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			int me = Int(user["user_id"]);
			switch (api)
			{
				case "receive_presentbox":
					HashSet<int> ids = new HashSet<int>(List(req, "present_data").Select(p => Int(p["present_id"])));
					List<object> taken = Presents(user).Where(p => ids.Contains(Int(((Dictionary<string, object>)p)["id"]))).ToList();
					foreach (Dictionary<string, object> p in taken) Reward(user, Int(p["data_type"]), Int(p["data_id"]), Int(p["data_num"]), res);
					user["presentbox"] = ((object[])user["presentbox"]).Except(taken).ToArray();
					break;
				case "get_daily_mission":
				case "get_achievement":
					// a list (the client reads a JSON array), each with its progress and status 0: under way, 1: to receive, 2: received
					res["achievement_data"] = Achievements(user, api == "get_daily_mission" ? 1 : 2).ToList();
					break;
				case "get_daily_mission_reward":
				case "get_achievement_reward":
					List<object> rewarded = new List<object>();
					foreach (Dictionary<string, object> a in List(req, "achievement_data"))
					{
						Dictionary<string, object> row = Achievements(user, api.StartsWith("get_daily") ? 1 : 2).FirstOrDefault(r => Int(r["achievement_id"]) == Int(a["achievement_id"]));
						if (row == null || Int(row["status"]) != 1) return Error("error", 6201, "受け取れる報酬がありません。");
						Dictionary<string, object> mst = AchievementRows().First(m => Int(m["achievement_id"]) == Int(a["achievement_id"]));
						Dictionary<string, object> got = new Dictionary<string, object> { { "achievement_id", mst["achievement_id"] } };
						Reward(user, Int(mst["reward_data_type"]), Int(mst["reward_data_id"]), Int(mst["reward_data_num"]), got);
						user["achievement"] = Received(user).Concat(new object[] { new Dictionary<string, object> { { "achievement_id", mst["achievement_id"] }, { "reward_date", Now() } } }).ToArray();
						rewarded.Add(got);
					}
					res["achievement_data"] = rewarded;
					break;
				case "sell_item":
				case "sell_awake_material":
				case "sell_accessory":
					// the count sold must be held (a free accessory, not one a saviour wears) and more than 0
					string table = api.Substring(5);
					foreach (Dictionary<string, object> sold in List(req, api + "_data"))
					{
						int id = Int(sold[table + "_id"]), num = Int(sold["num"]);
						Dictionary<string, object> mst = Master(table, table + "_id", id);
						List<Dictionary<string, object>> held = Rows(user, table).Where(r => Int(r[table + "_id"]) == id && (table != "accessory" || Int(r["user_savior_id"]) == 0)).ToList();
						if (num <= 0 || mst == null || (table == "accessory" ? held.Count : held.Sum(r => Int(r["num"]))) < num)
							return Error("error", 6101, "売却する数が正しくありません。");
						if (table == "accessory") user[table] = ((object[])user[table]).Except(held.Take(num)).ToArray();
						else held[0]["num"] = Int(held[0]["num"]) - num;
						user["gold"] = Int(user["gold"]) + Int(mst["price"]) * num;
					}
					res["gold"] = user["gold"];
					break;
				case "set_savior_dictionary":
					// the unit the dictionary shows for a saviour: one of the user's own units of that saviour
					Dictionary<string, object> unit = Master("savior", "unit_id", req["unit_id"]);
					if (unit == null || Int(unit["savior_id"]) != Int(req["savior_id"]) || !Rows(user, "savior").Any(s => Int(s["unit_id"]) == Int(req["unit_id"])))
						return Error("error", 6301, "持っていないユニットです。");
					Dictionary<string, object> chosen = user.ContainsKey("dictionary") ? (Dictionary<string, object>)user["dictionary"] : new Dictionary<string, object>();
					chosen[Convert.ToString(req["savior_id"])] = Int(req["unit_id"]);
					user["dictionary"] = chosen;
					break;
				case "update_bgm":
					// scene 1: home, 3: battle; bgm_id 0 is the default
					int bgm = Int(req["bgm_id"]), scene = Int(req["scene"]);
					if (bgm != 0 && !((object[])user["bgm"]).Any(b => Int(b) == bgm)) return Error("error", 6401, "持っていないBGMです。");
					user["bgm_scene"] = Rows(user, "bgm_scene").Where(r => Int(r["scene"]) != scene).Cast<object>()
						.Concat(new object[] { new Dictionary<string, object> { { "scene", scene }, { "bgm_id", bgm } } }).ToArray();
					break;
				case "search_friend":
					Dictionary<string, object> found = users.Values.FirstOrDefault(u => u != user && (string)u["nickname"] != "" && Equals(u["friend_id"], Convert.ToString(req["friend_id"])));
					if (found == null) return Error("error", 6001, "該当するユーザーが見つかりません。");
					// status: 0 none, 1 friend, 2 requested by the user, 3 waiting for the user's answer
					string kind = FriendKind(user, Int(found["user_id"]));
					res["status"] = kind == "friend" ? 1 : kind == "request" ? 2 : kind == "wait" ? 3 : 0;
					res["other_user_structure"] = Plain(OtherUser(found));
					break;
				case "request_friend":
					// type 1 sends a request, 0 takes the user's request back
					int other = Int(req["request_user_id"]);
					if (!users.ContainsKey(other) || other == me) return Error("error", 6001, "該当するユーザーが見つかりません。");
					if (Int(req["type"]) == 1)
					{
						if (FriendKind(user, other) != null) return Error("error", 6002, "既にフレンドか申請中です。");
						if (Rows(user, "friend").Count(f => (string)f["kind"] == "friend") >= Int(user["friend_max_num"])) return Error("error", 6003, "フレンドがいっぱいです。");
						SetFriend(me, other, "request", "wait");
					}
					else if (FriendKind(user, other) == "request") SetFriend(me, other, null, null);
					break;
				case "response_friend":
					// type 1 approves the request, 0 refuses it
					foreach (Dictionary<string, object> answer in List(req, "response_user_data"))
					{
						int from = Int(answer["response_user_id"]);
						if (FriendKind(user, from) == "wait") SetFriend(me, from, Int(answer["type"]) == 1 ? "friend" : null, Int(answer["type"]) == 1 ? "friend" : null);
					}
					break;
				case "delete_friend":
					int gone = Int(req["delete_user_id"]);
					if (FriendKind(user, gone) != "friend") return Error("error", 6004, "フレンドではありません。");
					SetFriend(me, gone, null, null);
					break;
				case "update_nickname":
					string name = req.ContainsKey("nickname") ? Convert.ToString(req["nickname"]) : "";
					if (name == "") return Error("error", 6005, "プレイヤー名を入力して下さい。");
					user["nickname"] = name;
					res["nickname"] = name;
					break;
			}
			return Answer(res, user);
		}

		/// <summary>
		/// Gives what a present or reward holds (data types of OHDefines.DataType) and notes it in the answer as the client
		/// reads it: the new saviours' structures, a key for each other table that changed, the gold and diamonds held now.
		/// </summary>
		void Reward(Dictionary<string, object> user, int type, int id, int num, Dictionary<string, object> res)
		{
			int before = Rows(user, "savior").Count();
			if (type == 7) user["gold"] = Int(user["gold"]) + num;
			else Give(user, type, id, num);
			if (type == 1)
			{
				object[] old = res.ContainsKey("savior_data") ? ((Dictionary<string, object>)res["savior_data"]).Values.ToArray() : new object[0];
				res["savior_data"] = Keyed(old.Concat(Rows(user, "savior").Skip(before).Select(s => (object)new Dictionary<string, object> { { "savior_structure", Savior(s) } })));
			}
			else if (type >= 2 && type <= 6) res[DataTables[type] + "_data"] = Keyed(Rows(user, DataTables[type]).Cast<object>());
			res["gold"] = user["gold"];
			res["diamond"] = user["diamond"];
		}

		/// <summary>The rows of the achievement master (its groups: 1 daily missions, 2 achievements).</summary>
		IEnumerable<Dictionary<string, object>> AchievementRows(int group = 0)
		{
			return MasterRows("achievement").Where(g => group == 0 || Int(g["achievement_group_id"]) == group)
				.SelectMany(g => ((object[])g["achievement_mst"]).Cast<Dictionary<string, object>>());
		}

		static object[] Received(Dictionary<string, object> user)
		{
			return user.ContainsKey("achievement") ? (object[])user["achievement"] : new object[0];
		}

		/// <summary>Each achievement of the group with the user's count of what it asks for (its master's "count"), capped at its value.</summary>
		IEnumerable<Dictionary<string, object>> Achievements(Dictionary<string, object> user, int group)
		{
			long today = Now() / 86400 * 86400;
			foreach (Dictionary<string, object> a in AchievementRows(group))
			{
				int count;
				switch ((string)a["count"])
				{
					case "quest": count = Rows(user, "quest").Count(); break;
					case "savior": count = Rows(user, "savior").Count(); break;
					case "friend": count = Rows(user, "friend").Count(f => (string)f["kind"] == "friend"); break;
					default: count = 1; break;	// login: the user is here
				}
				Dictionary<string, object> got = Received(user).Cast<Dictionary<string, object>>()
					.LastOrDefault(r => Int(r["achievement_id"]) == Int(a["achievement_id"]) && (group != 1 || Convert.ToInt64(r["reward_date"]) >= today));
				int value = Int(a["achievement_value"]);
				yield return new Dictionary<string, object> { { "achievement_id", a["achievement_id"] }, { "current_num", Math.Min(count, value) },
					{ "status", got != null ? 2 : count >= value ? 1 : 0 }, { "reward_date", got != null ? Int(got["reward_date"]) : 0 } };
			}
		}

		/// <summary>friend, request, wait or null: how the other user stands to this user.</summary>
		static string FriendKind(Dictionary<string, object> user, int other)
		{
			return Rows(user, "friend").Where(f => Int(f["user_id"]) == other).Select(f => (string)f["kind"]).FirstOrDefault();
		}

		/// <summary>Sets a's row about b to aKind and b's row about a to bKind (null: no row).</summary>
		void SetFriend(int a, int b, string aKind, string bKind)
		{
			foreach (KeyValuePair<int, int> pair in new[] { new KeyValuePair<int, int>(a, b), new KeyValuePair<int, int>(b, a) })
			{
				Dictionary<string, object> user = users[pair.Key];
				string kind = pair.Key == a ? aKind : bKind;
				List<object> rows = Rows(user, "friend").Where(f => Int(f["user_id"]) != pair.Value).Cast<object>().ToList();
				if (kind != null) rows.Add(new Dictionary<string, object> { { "user_id", pair.Value }, { "kind", kind }, { "date", Now() } });
				user["friend"] = rows.ToArray();
			}
		}

		/// <summary>other_user_structure: another user as the friend screens show them, with the leader of their party.</summary>
		Dictionary<string, object> OtherUser(Dictionary<string, object> other)
		{
			Dictionary<string, object> lead = Rows(other, "deck").First(d => Int(d["deck_id"]) == Int(other["deck_id"]) && Int(d["member_type"]) == 1);
			return new Dictionary<string, object> { { "user_id", other["user_id"] }, { "friend_id", other["friend_id"] }, { "nickname", other["nickname"] },
				{ "rank", other["rank"] }, { "comment", other["comment"] },
				{ "savior_structure", Savior(Rows(other, "savior").First(s => Int(s["user_savior_id"]) == Int(lead["user_savior_id"]))) } };
		}
	}
}
