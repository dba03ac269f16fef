// Stand-in for the game's server: the APIs of the DataBase menu. Friends: a user's "friend" rows are of kind friend,
// request (sent by the user) or wait (sent to the user), and each change is made on both users' rows; the nickname.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> databaseApis = new HashSet<string> {
			"search_friend", "request_friend", "response_friend", "delete_friend", "update_nickname" };

		Dictionary<string, object> DataBaseApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			int me = Int(user["user_id"]);
			switch (api)
			{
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
			res["success"] = true;
			res["connect_key"] = user["connect_key"];
			res["mstlist_version"] = MstlistVersion;
			return res;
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
