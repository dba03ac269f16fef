// Stand-in for the game's server: the user's own steps. create_user registers the nickname that the tutorial asks for
// (an empty one is refused); update_tutorial keeps the tutorial's step and, with the leader picked, gives that saviour
// (savior_id) if the user has none and puts it at the head of the first party; recover_act fills EN for the diamonds
// of define_mst id 4.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> userApis = new HashSet<string> { "create_user", "update_tutorial", "recover_act" };

		Dictionary<string, object> UserApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			switch (api)
			{
				case "create_user":
					string nickname = req.ContainsKey("nickname") ? Convert.ToString(req["nickname"]).Trim() : "";
					if (nickname == "") return Error("error", 3001, "ニックネームを入力してください。");
					user["nickname"] = nickname;
					res["user_id"] = user["user_id"];
					res["nickname"] = nickname;
					break;
				case "update_tutorial":
					user["tutorial_id"] = Math.Max(Int(user["tutorial_id"]), Int(req["tutorial_id"]));
					if (req.ContainsKey("leader_savior_id")) Leader(user, Int(req["leader_savior_id"]), Int(req["leader_unit_id"]));
					res["tutorial_id"] = user["tutorial_id"];
					break;
				case "recover_act":
					RecoverAct(user);
					int cost = Int(Master("define", "id", 4)["value"]);
					if (Int(user["now_act"]) >= Int(user["max_act"])) return Error("error", 3002, "ENはこれ以上回復できません。");
					if (Int(user["diamond"]) < cost) return Error("error", 3003, "ダイヤが不足しています。");
					user["diamond"] = Int(user["diamond"]) - cost;
					user["now_act"] = user["max_act"];
					user["act_recover_date"] = Now();
					foreach (string k in new[] { "now_act", "max_act", "act_recover_date", "diamond" }) res[k] = user[k];
					break;
			}
			return Answer(res, user);
		}

		/// <summary>The tutorial's leader: a saviour of that savior_id (given when the user has none) leads party 1, the others follow.</summary>
		void Leader(Dictionary<string, object> user, int saviorId, int leaderUnitId)
		{
			Dictionary<string, object> unit = MasterRows("savior").FirstOrDefault(m => Int(m["savior_id"]) == saviorId);
			if (unit == null) return;
			user["leader_unit_id"] = leaderUnitId;
			Func<Dictionary<string, object>> held = () => Rows(user, "savior").FirstOrDefault(s => Int(Master("savior", "unit_id", s["unit_id"])["savior_id"]) == saviorId);
			if (held() == null) Give(user, 1, Int(unit["unit_id"]), 1);
			int lead = Int(held()["user_savior_id"]);
			List<int> party = new[] { lead }.Concat(Rows(user, "deck").Where(d => Int(d["deck_id"]) == 1).OrderBy(d => Int(d["disp_order"]))
				.Select(d => Int(d["user_savior_id"])).Where(id => id != lead)).Take(4).ToList();
			user["deck"] = Rows(user, "deck").Where(d => Int(d["deck_id"]) != 1).Concat(party.Select((id, i) => new Dictionary<string, object> {
				{ "deck_id", 1 }, { "disp_order", i + 1 }, { "user_savior_id", id }, { "member_type", i == 0 ? 1 : 2 } })).Cast<object>().ToArray();
		}
	}
}
