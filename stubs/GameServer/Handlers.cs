// Stand-in for the game's server: the API handlers and each user's state, kept in memory (and in the state file, if
// any) and seeded from data/
// (server.json: the users, a new user's start, the banners; masters/*.json: one master table each; files/: the
// static files). Every answer is computed from the request, the user's state and the masters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		const string Data = "GameServer/data/";
		readonly Dictionary<string, Dictionary<string, object>> masters = new Dictionary<string, Dictionary<string, object>>();
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		readonly Dictionary<int, Dictionary<string, object>> users = new Dictionary<int, Dictionary<string, object>>();
		Dictionary<string, object> world;
		string savedState;

		void LoadData()
		{
			world = (Dictionary<string, object>)ReadData(Data + "server.json");
			foreach (object u in (object[])world["users"])
			{
				Dictionary<string, object> user = (Dictionary<string, object>)u;
				users[Int(user["user_id"])] = user;
			}
			foreach (string n in DataNames(Data + "masters/"))
			{
				Dictionary<string, object> mst = (Dictionary<string, object>)ReadData(n);
				mst["name"] = Path.GetFileNameWithoutExtension(n);
				masters[(string)mst["name"]] = mst;
			}
			foreach (string n in DataNames(Data + "files/"))
				using (Stream s = typeof(GameServer).Assembly.GetManifestResourceStream(n))
				using (MemoryStream ms = new MemoryStream())
				{
					s.CopyTo(ms);
					files[n.Substring(Data.Length + 6)] = ms.ToArray();
				}
		}

		/// <summary>Takes back the users and master versions that SaveState wrote in an earlier run.</summary>
		void LoadState()
		{
			savedState = File.ReadAllText(statePath);
			Dictionary<string, object> state = (Dictionary<string, object>)Json.DeserializeObject(savedState);
			users.Clear();
			foreach (Dictionary<string, object> user in (object[])state["users"]) users[Int(user["user_id"])] = user;
			foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)state["versions"]) masters[kv.Key]["version"] = kv.Value;
		}

		/// <summary>Writes the users and master versions to the state file when they changed; without a file, nothing.</summary>
		void SaveState()
		{
			if (statePath == null) return;
			string text = Json.Serialize(new Dictionary<string, object> { { "users", users.Values.ToArray() },
				{ "versions", masters.ToDictionary(kv => kv.Key, kv => kv.Value["version"]) } });
			if (text == savedState) return;
			File.WriteAllText(statePath, text);
			savedState = text;
		}

		/// <summary>The master list's version moves with every master's version.</summary>
		int MstlistVersion { get { return masters.Values.Sum(m => Int(m["version"])); } }

		static string MasterFile(Dictionary<string, object> mst)
		{
			return mst["name"] + "_" + mst["version"] + ".json";
		}

		/// <summary>Files the client fetches under /resource/; an asset bundle ("android/...") is listed as "AssetBundle/...".</summary>
		Dictionary<string, object> FileList()
		{
			List<object> list = files.Keys.OrderBy(f => f).Select(f => (object)new Dictionary<string, object> {
				{ "filename", f.StartsWith("android/") ? "AssetBundle/" + f.Substring(8) : f }, { "ver", 1 }, { "flag", 0 } }).ToList();
			return new Dictionary<string, object> { { "filelist_version", 1 }, { "filelist", Keyed(list) } };
		}

		Dictionary<string, object> Api(string api, Dictionary<string, object> req)
		{
			Dictionary<string, object> user = null;
			if (api != "create_id")
			{
				user = FindUser(req);
				if (api == "initialize")
				{
					if (user == null || !Equals(user["user_token"], req.ContainsKey("user_token") ? req["user_token"] : null))
						return Error("auth", 1001, "ユーザー認証に失敗しました。");
					user["connect_key"] = NewToken(32);
				}
				else if (user == null) return Error("reboot", 1002, "ユーザー情報が見つかりません。");
				else if (req.ContainsKey("connect_key") && !Equals(req["connect_key"], user["connect_key"]))
					return Error("reboot", 1003, "接続が切れました。");
			}
			if (battleApis.Contains(api)) return BattleApi(api, req, user);
			if (questApis.Contains(api)) return QuestApi(api, req, user);
			if (towerAreaApis.Contains(api)) return TowerAreaApi(api, req, user);
			if (userApis.Contains(api)) return UserApi(api, req, user);
			if (summonApis.Contains(api)) return SummonApi(api, req, user);
			if (saviorApis.Contains(api)) return SaviorApi(api, req, user);
			if (databaseApis.Contains(api)) return DataBaseApi(api, req, user);
			if (modelChangeApis.Contains(api)) return ModelChangeApi(api, req, user);
			Dictionary<string, object> res = new Dictionary<string, object>();
			switch (api)
			{
				case "create_id":
					user = Clone(world["new_user"]);
					int id = users.Keys.Max() + 1;
					// the template's saviours (and its deck) follow the highest user_savior_id
					int last = LastSaviorId();
					foreach (Dictionary<string, object> row in Rows(user, "savior").Concat(Rows(user, "deck")))
						row["user_savior_id"] = Int(row["user_savior_id"]) + last;
					user["user_id"] = id;
					user["user_token"] = NewToken(32);
					// the connect key comes from initialize, which the client calls when it has none
					user["connect_key"] = "";
					user["friend_id"] = id.ToString();
					user["contact_id"] = NewToken(8);
					users[id] = user;
					res["user_id"] = id;
					res["user_token"] = user["user_token"];
					goto case "initialize";
				case "initialize":
					res["tutorial"] = Int(user["tutorial_id"]) < 9;
					res["legal_version"] = world["legal_version"];
					break;
				case "get_mstlist":
					res["mstlist"] = Keyed(masters.Values.Where(m => mstkey.ContainsKey((string)m["name"])).OrderBy(m => (string)m["name"])
						.Select(m => (object)new Dictionary<string, object> { { "name", m["name"] }, { "version", m["version"] }, { "file", MasterFile(m) } }));
					break;
				case "get_tutorial":
					res["tutorial_id"] = user["tutorial_id"];
					res["leader_unit_id"] = user["leader_unit_id"];
					break;
				case "get_user":
				case "get_user_all":
					// ニックネーム登録(create_user)前はユーザーがまだ無い
					if ((string)user["nickname"] == "") return Error("reboot", 3004, "ユーザーが登録されていません。");
					RecoverAct(user);
					foreach (string k in new[] { "user_id", "nickname", "comment", "contact_id", "friend_id", "rank", "exp", "gold", "diamond", "now_act",
						"max_act", "act_recover_date", "savior_max_num", "item_max_num", "friend_max_num", "deck_id" })
						res[k] = user[k];
					foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)user["setting"]) res[kv.Key] = kv.Value;
					break;
				case "get_savior":
					res["savior_data"] = Keyed(Rows(user, "savior").Select(s => (object)new Dictionary<string, object> { { "savior_structure", Savior(s) } }));
					break;
				case "get_deck":
					res["deck_data"] = Keyed(Rows(user, "deck").Select(d => (object)Deck(user, d)));
					break;
				case "get_item":
				case "get_accessory":
				case "get_mix_material":
				case "get_awake_material":
				case "get_summon_material":
					res[api.Substring(4) + "_data"] = Keyed(Rows(user, api.Substring(4)));
					break;
				case "get_presentbox":
					List<object> presents = Presents(user);
					if (presents.Count > 0) res["present_data"] = Keyed(presents);
					break;
				case "count_presentbox":
					res["present_num"] = Presents(user).Count;
					break;
				case "get_savior_dictionary":
					res["savior_data"] = Keyed(SaviorDictionary(user));
					break;
				case "get_scenario":
					res["scenario_data"] = Keyed(Rows(user, "scenario"));
					break;
				case "get_area":
				case "get_stage":
				case "get_quest":
					res[api.Substring(4) + "_data"] = Keyed(Progress(user, api.Substring(4)));
					break;
				case "get_bgm":
					res["bgm_data"] = Keyed(((object[])user["bgm"]).Select(b => (object)new Dictionary<string, object> { { "bgm_structure", Pick(Master("bgm", "bgm_id", b), "bgm_id", "bgm_name", "bgm_filename") } }));
					break;
				case "get_bgm_scene":
					res["scene_data"] = Keyed(new[] { 1, 3, 4 }.Select(sc => (object)new Dictionary<string, object> { { "scene", sc },
						{ "bgm_id", Rows(user, "bgm_scene").Where(r => Int(r["scene"]) == sc).Select(r => r["bgm_id"]).FirstOrDefault() ?? 0 } }));
					break;
				case "get_friend":
					// kind: friend, request or wait
					foreach (string kind in new[] { "friend", "request", "wait" })
						res[(kind == "friend" ? "" : kind + "_") + "friend_data"] = Keyed(Rows(user, "friend").Where(f => (string)f["kind"] == kind).Select(f => Friend(f)));
					break;
				case "get_top_banner":
					int ver = req.ContainsKey("top_banner_version") ? Int(req["top_banner_version"]) : 0;
					res["top_banner_version"] = world["top_banner_version"];
					res["top_banner_data"] = ver == Int(world["top_banner_version"]) ? new object[0] : Keyed((object[])world["top_banner"]);
					break;
				default:
					return Error("error", 404, api + " はこのサーバーにありません。");
			}
			return Answer(res, api == "create_id" ? null : user);
		}

		/// <summary>A successful answer: the user's connect key (none before the user has one) and the master list's version.</summary>
		Dictionary<string, object> Answer(Dictionary<string, object> res, Dictionary<string, object> user)
		{
			res["success"] = true;
			if (user != null) res["connect_key"] = user["connect_key"];
			res["mstlist_version"] = MstlistVersion;
			return res;
		}

		Dictionary<string, object> Error(string type, int code, string message)
		{
			return new Dictionary<string, object> {
				{ "success", false }, { "mstlist_version", MstlistVersion },
				{ "error_data", new Dictionary<string, object> { { "type", type }, { "code", code }, { "userMessage", message }, { "developerMessage", type + ":" + code } } } };
		}

		Dictionary<string, object> FindUser(Dictionary<string, object> req)
		{
			int id;
			if (req.ContainsKey("user_id") && int.TryParse(Convert.ToString(req["user_id"]), out id) && users.ContainsKey(id)) return users[id];
			if (req.ContainsKey("connect_key")) return users.Values.FirstOrDefault(u => Equals(u["connect_key"], req["connect_key"]));
			return null;
		}

		/// <summary>EN comes back one point per define_mst id 1 seconds, up to max_act (a date still to come: from now).</summary>
		void RecoverAct(Dictionary<string, object> user)
		{
			long now = Now();
			int act = Int(user["now_act"]), max = Int(user["max_act"]);
			int span = Int(Master("define", "id", 1)["value"]);
			long from = Math.Min(Convert.ToInt64(user["act_recover_date"]), now);
			int gain = act >= max ? 0 : (int)Math.Min(max - act, (now - from) / span);
			user["now_act"] = act + gain;
			user["act_recover_date"] = act + gain >= max ? now : from + gain * span;
		}

		/// <summary>savior_structure: the savior master's row with the user's own values over it, the skills learnt by its level and
		/// its dress (dress_mst).</summary>
		Dictionary<string, object> Savior(Dictionary<string, object> row)
		{
			Dictionary<string, object> s = new Dictionary<string, object>(Master("savior", "unit_id", row["unit_id"]));
			foreach (KeyValuePair<string, object> kv in row) s[kv.Key] = kv.Value;
			s["dress_mst"] = Master("dress", "dress_id", s["dress_id"]);
			Dictionary<string, object> skills = Master("savior_skill", "savior_id", s["savior_id"]);
			s["skill_data"] = skills == null ? new object[0] : ((object[])skills["skill_data"]).Cast<Dictionary<string, object>>()
				.Where(k => Int(k["level"]) <= Int(s["level"])).ToArray();
			return s;
		}

		Dictionary<string, object> Deck(Dictionary<string, object> user, Dictionary<string, object> d)
		{
			Dictionary<string, object> res = new Dictionary<string, object>(d);
			Dictionary<string, object> s = Savior(Rows(user, "savior").First(r => Equals(r["user_savior_id"], d["user_savior_id"])));
			res["unit_id"] = s["unit_id"];
			res["class"] = s["class"];
			res["level"] = s["level"];
			return res;
		}

		List<object> Presents(Dictionary<string, object> user)
		{
			long now = Now();
			return Rows(user, "presentbox").Where(p => Convert.ToInt64(p["expire"]) >= now).Cast<object>().ToList();
		}

		/// <summary>One entry per savior of the master: have is 1 when the user holds one of its units; select_unit_id is the unit chosen with set_savior_dictionary, else the first held.</summary>
		IEnumerable<object> SaviorDictionary(Dictionary<string, object> user)
		{
			HashSet<int> held = new HashSet<int>(Rows(user, "savior").Select(s => Int(s["unit_id"])));
			foreach (IGrouping<int, Dictionary<string, object>> g in MasterRows("savior").GroupBy(m => Int(m["savior_id"])).OrderBy(g => g.Key))
			{
				List<object> units = g.Select(m => (object)new Dictionary<string, object> { { "unit_id", m["unit_id"] }, { "have", held.Contains(Int(m["unit_id"])) ? 1 : 0 } }).ToList();
				Dictionary<string, object> chosen = user.ContainsKey("dictionary") ? (Dictionary<string, object>)user["dictionary"] : null;
				int select = chosen != null && chosen.ContainsKey(g.Key.ToString()) ? Int(chosen[g.Key.ToString()])
					: g.Select(m => Int(m["unit_id"])).Where(held.Contains).DefaultIfEmpty(Int(g.First()["unit_id"])).First();
				yield return new Dictionary<string, object> { { "savior_id", g.Key }, { "have", g.Any(m => held.Contains(Int(m["unit_id"]))) ? 1 : 0 },
					{ "select_unit_id", select }, { "unit_data", units } };
			}
		}

		/// <summary>
		/// Story progress from the cleared quests: quests go in order of area, stage and quest idx; the cleared ones
		/// (status 2) and the first one not cleared (status 1) are open, and a stage or area is open when one of its
		/// quests is, cleared when all of them are.
		/// </summary>
		IEnumerable<object> Progress(Dictionary<string, object> user, string kind)
		{
			Dictionary<int, Dictionary<string, object>> cleared = Rows(user, "quest").ToDictionary(q => Int(q["quest_id"]));
			List<Dictionary<string, object>> open = new List<Dictionary<string, object>>();
			foreach (Dictionary<string, object> q in MasterRows("quest").Where(q => Int(q["quest_category"]) == 1)
				.OrderBy(q => Int(Stage(q)["area_idx"])).ThenBy(q => Int(Stage(q)["idx"])).ThenBy(q => Int(q["idx"])))
			{
				open.Add(q);
				if (!cleared.ContainsKey(Int(q["quest_id"]))) break;
			}
			Func<IEnumerable<Dictionary<string, object>>, int> status = qs => qs.All(q => cleared.ContainsKey(Int(q["quest_id"]))) ? 2 : 1;
			// the quests beyond the scenario's (events) are reported once cleared
			if (kind == "quest")
				return open.Concat(MasterRows("quest").Where(q => Int(q["quest_category"]) != 1 && cleared.ContainsKey(Int(q["quest_id"])))).Select(q => (object)new Dictionary<string, object> { { "quest_id", q["quest_id"] }, { "status", status(new[] { q }) },
					{ "mission_data", Keyed(((object[])q["mission_data"]).Select((m, i) => (object)new Dictionary<string, object> {
						{ "idx", i + 1 }, { "mission_id", ((Dictionary<string, object>)m)["mission_id"] },
						{ "clear", cleared.ContainsKey(Int(q["quest_id"])) && ((object[])cleared[Int(q["quest_id"])]["missions"]).Any(x => Int(x) == i + 1) ? 1 : 0 } })) } });
			string key = kind == "stage" ? "stage_id" : "area_id";
			return open.GroupBy(q => Int(Stage(q)[key])).Select(g => (object)new Dictionary<string, object> { { key, g.Key },
				{ "status", status(MasterRows("quest").Where(q => Int(q["quest_category"]) == 1 && Int(Stage(q)[key]) == g.Key)) } });
		}

		/// <summary>The stage of a quest, with its area's idx.</summary>
		Dictionary<string, object> Stage(Dictionary<string, object> quest)
		{
			Dictionary<string, object> stage = new Dictionary<string, object>(Master("stage", "stage_id", quest["stage_id"]));
			stage["area_idx"] = Master("area", "area_id", stage["area_id"])["idx"];
			return stage;
		}

		object Friend(Dictionary<string, object> f)
		{
			Dictionary<string, object> other = OtherUser(users[Int(f["user_id"])]);
			other["establishment_date"] = f["date"];
			return new Dictionary<string, object> { { "status", (string)f["kind"] == "friend" ? 1 : 0 }, { "other_user_structure", other } };
		}

		IEnumerable<Dictionary<string, object>> MasterRows(string name)
		{
			return ((object[])masters[name]["rows"]).Cast<Dictionary<string, object>>();
		}

		Dictionary<string, object> Master(string name, string key, object value)
		{
			return MasterRows(name).FirstOrDefault(r => Int(r[key]) == Int(value));
		}

		/// <summary>The highest user_savior_id of all users: the id is one number across them, as a server's is.</summary>
		int LastSaviorId()
		{
			return users.Values.SelectMany(u => Rows(u, "savior")).Select(s => Int(s["user_savior_id"])).DefaultIfEmpty(0).Max();
		}

		static IEnumerable<Dictionary<string, object>> Rows(Dictionary<string, object> user, string table)
		{
			return ((object[])user[table]).Cast<Dictionary<string, object>>();
		}

		static Dictionary<string, object> Pick(Dictionary<string, object> row, params string[] keys)
		{
			return keys.ToDictionary(k => k, k => row[k]);
		}

		static Dictionary<string, object> Clone(object value)
		{
			return (Dictionary<string, object>)Json.DeserializeObject(Json.Serialize(value));
		}

		static int Int(object value)
		{
			return Convert.ToInt32(value);
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
