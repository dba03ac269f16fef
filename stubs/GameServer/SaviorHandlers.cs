// Stand-in for the game's server: the saviour training APIs. Equipping moves accessories between saviours; fusion
// feeds saviours and mix materials to a base (their exp as the client reckons it, the price its level times 100 a
// material) and levels it by the grow master up to its cap; a limit break spends the awake materials and gold of the
// savior_awake row and raises the awake count (and so the cap); selling pays the masters' prices; the lock and the
// friendship talk are kept with the user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> saviorApis = new HashSet<string> {
			"equip_accessory", "mix_savior", "awake_savior", "sell_savior", "sell_mix_material", "favorite_savior", "start_friendship" };

		Dictionary<string, object> SaviorApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			Func<object, Dictionary<string, object>> savior = id => Rows(user, "savior").FirstOrDefault(s => Int(s["user_savior_id"]) == Int(id));
			switch (api)
			{
				case "equip_accessory":
					List<Dictionary<string, object>> equips = List(req, "accessory_data").ToList();
					if (equips.Any(e => savior(e["user_savior_id"]) == null || !Rows(user, "accessory").Any(a => Int(a["user_accessory_id"]) == Int(e["user_accessory_id"]))))
						return Error("error", 6001, "装備できないアクセサリーです。");
					foreach (Dictionary<string, object> e in equips)
						Rows(user, "accessory").First(a => Int(a["user_accessory_id"]) == Int(e["user_accessory_id"]))["user_savior_id"] = Int(e["equip"]) == 1 ? Int(e["user_savior_id"]) : 0;
					break;
				case "mix_savior":
					Dictionary<string, object> mixBase = req.ContainsKey("base_user_savior_id") ? savior(req["base_user_savior_id"]) : null;
					List<Dictionary<string, object>> fed = List(req, "mix_savior_data").Select(m => savior(m["user_savior_id"])).ToList();
					List<Dictionary<string, object>> mats = List(req, "mix_material_data")
						.Select(m => Rows(user, "mix_material").FirstOrDefault(r => Int(r["user_mix_material_id"]) == Int(m["user_mix_material_id"]))).ToList();
					if (mixBase == null || fed.Any(s => s == null || s == mixBase || !Sellable(user, s)) || mats.Any(m => m == null) || fed.Count + mats.Count == 0)
						return Error("error", 6002, "合成できない素材が含まれています。");
					Dictionary<string, object> baseMst = Master("savior", "unit_id", mixBase["unit_id"]);
					int price = Int(mixBase["level"]) * (fed.Count + mats.Count) * 100;
					if (Int(user["gold"]) < price) return Error("error", 6003, "ゴールドが不足しています。");
					// the exp of each material: a saviour class * level * class * 100, a mix material its exp; 1.5 times for the base's battle type
					double gain = 0;
					foreach (Dictionary<string, object> s in fed)
					{
						Dictionary<string, object> m = Master("savior", "unit_id", s["unit_id"]);
						gain += Math.Floor(Int(m["class"]) * Int(s["level"]) * Int(m["class"]) * 100 * (Int(m["battle_type"]) == Int(baseMst["battle_type"]) ? 1.5 : 1));
					}
					foreach (Dictionary<string, object> r in mats)
					{
						Dictionary<string, object> m = Master("mix_material", "mix_material_id", r["mix_material_id"]);
						gain += Math.Floor(Int(m["exp"]) * (Int(m["battle_type"]) == Int(baseMst["battle_type"]) ? 1.5 : 1));
					}
					user["gold"] = Int(user["gold"]) - price;
					mixBase["exp"] = Int(mixBase["exp"]) + (int)gain;
					LevelUp(mixBase, baseMst);
					RemoveSaviors(user, fed);
					user["mix_material"] = Rows(user, "mix_material").Where(r => !mats.Contains(r)).ToArray();
					res["gold"] = user["gold"];
					res["mix_result"] = 1;
					res["savior_data"] = Keyed(new object[] { new Dictionary<string, object> { { "savior_structure", Savior(mixBase) } } });
					break;
				case "awake_savior":
					Dictionary<string, object> awaken = req.ContainsKey("user_savior_id") ? savior(req["user_savior_id"]) : null;
					if (awaken == null) return Error("error", 6004, "セイバーが見つかりません。");
					Dictionary<string, object> mst = Master("savior", "unit_id", awaken["unit_id"]);
					Dictionary<string, object> step = MasterRows("savior_awake").FirstOrDefault(a => Int(a["class"]) == Int(mst["class"]) && Int(a["awake_count"]) == Int(awaken["awake"]) + 1);
					if (step == null || Int(awaken["awake"]) >= Int(mst["awake_count"])) return Error("error", 6005, "これ以上は限界突破できません。");
					List<Dictionary<string, object>> need = ((object[])step["item_data"]).Cast<Dictionary<string, object>>().Where(i => Int(i["item_id"]) != 0).ToList();
					Func<Dictionary<string, object>, Dictionary<string, object>> held = i => Rows(user, "awake_material").FirstOrDefault(r => Int(r["awake_material_id"]) == Int(i["item_id"]));
					if (Int(awaken["level"]) < Int(step["level"]) || Int(user["gold"]) < Int(step["price"]) || need.Any(i => held(i) == null || Int(held(i)["num"]) < Int(i["item_num"])))
						return Error("error", 6006, "限界突破の条件を満たしていません。");
					foreach (Dictionary<string, object> i in need) held(i)["num"] = Int(held(i)["num"]) - Int(i["item_num"]);
					user["gold"] = Int(user["gold"]) - Int(step["price"]);
					awaken["awake"] = Int(awaken["awake"]) + 1;
					res["gold"] = user["gold"];
					res["savior_data"] = Keyed(new object[] { new Dictionary<string, object> { { "savior_structure", Savior(awaken) } } });
					break;
				case "sell_savior":
					List<Dictionary<string, object>> sold = List(req, "sell_savior_data").Select(s => savior(s["user_savior_id"])).ToList();
					if (sold.Count == 0 || sold.Any(s => s == null || !Sellable(user, s))) return Error("error", 6007, "売却できないセイバーが含まれています。");
					user["gold"] = Int(user["gold"]) + sold.Sum(s => Int(Master("savior", "unit_id", s["unit_id"])["price"]));
					RemoveSaviors(user, sold);
					res["gold"] = user["gold"];
					break;
				case "sell_mix_material":
					List<Dictionary<string, object>> sell = List(req, "sell_mix_material_data")
						.Select(m => Rows(user, "mix_material").FirstOrDefault(r => Int(r["user_mix_material_id"]) == Int(m["user_mix_material_id"]))).ToList();
					if (sell.Count == 0 || sell.Any(m => m == null)) return Error("error", 6008, "売却できない素材が含まれています。");
					user["gold"] = Int(user["gold"]) + sell.Sum(m => Int(Master("mix_material", "mix_material_id", m["mix_material_id"])["price"]));
					user["mix_material"] = Rows(user, "mix_material").Where(r => !sell.Contains(r)).ToArray();
					res["gold"] = user["gold"];
					break;
				case "favorite_savior":
					List<Dictionary<string, object>> locks = List(req, "savior_data").ToList();
					if (locks.Any(l => savior(l["user_savior_id"]) == null)) return Error("error", 6004, "セイバーが見つかりません。");
					foreach (Dictionary<string, object> l in locks) savior(l["user_savior_id"])["favorite"] = Int(l["favorite"]) == 0 ? 0 : 1;
					break;
				case "start_friendship":
					// each talk with a saviour counts; its story is the saviour's, numbered by that count
					Dictionary<string, object> talked = req.ContainsKey("user_savior_id") ? savior(req["user_savior_id"]) : null;
					if (talked == null) return Error("error", 6004, "セイバーが見つかりません。");
					talked["friendship"] = (talked.ContainsKey("friendship") ? Int(talked["friendship"]) : 0) + 1;
					res["friendship"] = talked["friendship"];
					res["scenario_id"] = Int(Master("savior", "unit_id", talked["unit_id"])["savior_id"]) * 1000 + Int(talked["friendship"]);
					break;
			}
			return Answer(res, user);
		}

		/// <summary>A saviour may be sold or fed to another when it is in no party and not locked.</summary>
		static bool Sellable(Dictionary<string, object> user, Dictionary<string, object> s)
		{
			return Int(s["favorite"]) == 0 && !Rows(user, "deck").Any(d => Int(d["user_savior_id"]) == Int(s["user_savior_id"]));
		}

		/// <summary>The saviours leave the user; the accessories they wore are free again.</summary>
		static void RemoveSaviors(Dictionary<string, object> user, List<Dictionary<string, object>> gone)
		{
			foreach (Dictionary<string, object> a in Rows(user, "accessory").Where(a => gone.Any(s => Int(s["user_savior_id"]) == Int(a["user_savior_id"]))))
				a["user_savior_id"] = 0;
			user["savior"] = Rows(user, "savior").Where(s => !gone.Contains(s)).ToArray();
		}

		/// <summary>Raises a saviour's level by its exp up to its cap: a level's grow row holds the exp from the level below, and the saviour's exp is the running total (as the client reads them);
		/// a raised level gets its hp, ap, atk and def from the master's attributes as the client's preview reckons them (SaviorFunction.calcLvUpStatus).</summary>
		void LevelUp(Dictionary<string, object> row, Dictionary<string, object> mst)
		{
			object before = row["level"];
			List<Dictionary<string, object>> grow = MasterRows("savior_grow").Where(g => Int(g["class"]) == Int(mst["class"]))
				.SelectMany(g => ((object[])g["level_data"]).Cast<Dictionary<string, object>>()).OrderBy(l => Int(l["level"])).ToList();
			int cap = LevelCap(row, mst), total = grow.Where(l => Int(l["level"]) <= Int(row["level"])).Sum(l => Int(l["exp"]));
			foreach (Dictionary<string, object> l in grow.Where(l => Int(l["level"]) > Int(row["level"]) && Int(l["level"]) <= cap))
			{
				if (total + Int(l["exp"]) > Int(row["exp"])) break;
				total += Int(l["exp"]);
				row["level"] = l["level"];
			}
			if (Int(row["level"]) == Int(before)) return;
			float level = Int(row["level"]);
			Func<string, float, float, int> stat = (key, perLevel, perInt) =>
				(int)((((Convert.ToSingle(mst[key]) * (level / 2f) * perLevel) + (Convert.ToSingle(mst["int"]) * perInt)) / 2) + (Convert.ToSingle(mst[key]) * 10));
			row["hp"] = stat("vit", 10.15f, 80.0f);
			row["ap"] = stat("mnd", 0.35f, 7.0f);
			row["atk"] = stat("str", 4.50f, 30.0f);
			row["def"] = stat("con", 4.50f, 30.0f);
		}

		/// <summary>The level cap of the awake count: max_level, awake_max_level1 or awake_max_level2.</summary>
		static int LevelCap(Dictionary<string, object> s, Dictionary<string, object> mst)
		{
			return Int(mst[Int(s["awake"]) == 0 ? "max_level" : "awake_max_level" + Int(s["awake"])]);
		}
	}
}
