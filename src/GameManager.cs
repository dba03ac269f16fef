// ゲーム全体で共有する状態と処理（シーンをまたいで残る static）。
// ローカル DB（master.db / user.db / file.db）とその SQL、通信の暗号化（Rijndael 256bit ブロック、CBC、PKCS7、
// base64。CreatePassword.Aes と同じ方式）、API の鍵表、接続中表示、エラーダイアログ、戻るボタン、サウンドを受け持つ。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameManager
{
	#region パス

	// 書き込み先（末尾は "/"）。ダウンロードしたファイルと DB を置く
	public static string datapath { get { return Application.persistentDataPath + "/data/"; } }
	/// <summary>
	/// All three database files live in datapath, each under its own file name.
	/// </summary>
	public static string masterdbpath { get { return datapath + "master.db"; } }
	public static string userdbpath { get { return datapath + "user.db"; } }
	public static string filedbpath { get { return datapath + "file.db"; } }
	// 3つの DB の元になる空の DB（WWW で読む）
	public static string assetsdbpath { get { return "file://" + Path.Combine(Application.streamingAssetsPath, "empty.db"); } }

	#endregion

	#region 鍵と表

	// API ごとの鍵（ユーザーテーブルの data 列もこの鍵で暗号化する）
	public static Dictionary<string, string> phpkey = new Dictionary<string, string>
	{
		{ "initialize", "mYIdohBzJtfNCYpTCNP12jfUlf0YyOep" },
		{ "create_id", "xeEmyqvWPUATN3awkfkSlM2R5NFUNnRv" },
		{ "create_user", "bynDfxQqjTXiBhs6hIvVX5d0KRJ4mtp2" },
		{ "get_user", "uk6f5QbFfHKsbWDeTJGE7seb1qCaFgDM" },
		{ "get_user_all", "7BMIOHl1wE4Pl7Z8RSR7EAECxelGUCZG" },
		{ "get_tutorial", "lIMvOwoKikxNvflR0OZcbbaRNGj4QPaj" },
		{ "update_tutorial", "U0wFSNgxsOHm6M63R7YBXd9uQc2SlR0Q" },
		{ "get_mstlist", "HYLuSdCGneXSvb2aLOVz5BhztxywusfF" },
		{ "get_savior", "aorH39UTxQqIPHUrH2V77StAb5rkU05o" },
		{ "get_deck", "EOufqTXil2303jR4iMR85XxcM25txCGM" },
		{ "get_clear", "AFGcUSsGbzlu2ik1Bn2zCWtPTOp3xLap" },
		{ "get_item", "8y0MJwPgMFnoCTpO3M5lBVLz7X03tUDq" },
		{ "get_accessory", "df9jvRSPKTbtPTf2tZjfor5D2KT5nUfB" },
		{ "get_mix_material", "VEbM0nc4WsqnHhWZXIzkOvAJ5FxO43Bm" },
		{ "get_evolution_material", "ioEMbmsOzVoXTdEH4Ce4bfvOjxMi5Tfu" },
		{ "get_summon_material", "r3G9C8leoYbAZpCSx8gOVgc7Ekl6nGua" },
		{ "get_awake_material", "hnYIJN30wL0CeL0xKWKddtGVdFM1oHdj" },
		{ "get_presentbox", "XaX0yxHfKaEOBjQROK27jtFyV3MhnbNw" },
		{ "count_presentbox", "7aESgp4tyH5fRfN0Zt1t1DcbTzO7slXq" },
		{ "receive_presentbox", "fskwjwt4QsuWp5Cq7QgCgTHHKPry1RT7" },
		{ "get_savior_dictionary", "XkESu6BkEMssMPG1B7vcVNVQ4HUjhC5k" },
		{ "set_savior_dictionary", "w0toWQ61Ta2VckQBIlQjbDBj6m5hldJj" },
		{ "get_supporter", "7gnJoOKbcKYs89f0KceNneG2q4NSWX3C" },
		{ "get_tower_supporter", "w52pbGBNhRQXqpvjYFjpP8htCePUgELE" },
		{ "get_friend", "g5F4S4kGspB7aD9vqqxezKQztxzsTRBi" },
		{ "get_friend_request", "kjpSSh0mviQd1N9wktcQPI81C7LoMRhd" },
		{ "get_friend_wait", "Qf2u3v0wxCdA4vACzMjt74edIkWSqZTa" },
		{ "request_friend", "D4ozFu68WEAIVvaex0EoqJlv9y2k7GwF" },
		{ "response_friend", "ZszB7DCgufPEKWMg68gxH9g5ojTYNSBu" },
		{ "search_friend", "1MmMQEgaAMtJYlzVMEzgbnwg9H3Uc4bM" },
		{ "delete_friend", "7UUAHg8qPCtOCfMMmiUhpaNyD9xNEkMu" },
		{ "start_friendship", "wTUjEYcxUpyjGNNYyVcMkayqx9QPSBYw" },
		{ "get_achievement", "o9SqtRQNGnIDUt9l8i39NH61nhAwIhS8" },
		{ "get_achievement_reward", "rdA5J01RIX6GDiCdgcAmuKaYZEydQBjI" },
		{ "get_daily_mission", "aKWEMUKuAivTvrVu5lsiCAjVVN81suyl" },
		{ "get_daily_mission_reward", "GifF7IN2QWoFRbtDrG0oxsFiJrsYXgqs" },
		{ "get_area", "Q41CVTtNKPz7SeNcHQAy9aBIbSI4ksOj" },
		{ "get_stage", "xU3YUn2wHe7PJNcc9IuYtDJb4BlFjHnZ" },
		{ "get_quest", "tkohVokVD3nSJv8ujhrvwcmhpUbkLGnr" },
		{ "get_scenario", "xdQm4DQcJkg5nHOYvyU3QZOS8QtpGcKY" },
		{ "update_scenario", "c5am6dS4Ibhh8kNB4xMQF8Azezl4rcSf" },
		{ "get_tower_quest", "30jq0N6zsRcwXvpu4mDxQW59vCWxAf6B" },
		{ "get_area_governance", "MITYodibBLROnSAHTy8CDUkUX4sdsTmn" },
		{ "set_area_governance", "Ki5yfwfx1qCEzMaJU4uAJUQmmW9T5HD3" },
		{ "get_top_banner", "OrBwBQbBd49skwvDM0fEC67YhjDZbZlQ" },
		{ "get_bgm", "pCGJEYIbHcv4uovYXveztCvZvRSEBST6" },
		{ "get_bgm_scene", "Znmnga7sqJfYiFl3creYXhwS3Ps8O3an" },
		{ "update_bgm", "q3s5wdVWdkiHXRRPsPQzWVx84x0hs1I1" },
		{ "update_deck", "IyK6Nq0zHMv8WMwI064ryyMeS9hJRGGL" },
		{ "update_setting", "0gyq1tOsiylGpa5TPIQNRSBfLTCFLaHi" },
		{ "update_nickname", "FzAyTGQb9eSGY4jySKNeQAKkJEpQFY9h" },
		{ "start_quest", "KrjvgWsmpWUPzcOxd7TkoZzvSX7581Am" },
		{ "finish_quest", "S2gjfe4CSnCF54P57Qk5mgK3d3xZiV8o" },
		{ "continue_quest", "mf9mbDs6FLY9HLjdjWQDWwkwDVIOrWEx" },
		{ "start_tower_quest", "KSdUgpUNRnoXq2fIGBkoCo35lG2eSgH1" },
		{ "finish_tower_quest", "PYlNT0Y8NSlIa13y5p8BpnTtVCQQyZtT" },
		{ "continue_tower_quest", "vyPCXtrE6szZTFcl8qz1m16WT6nKmtCZ" },
		{ "recover_act", "SZBfX1v7akT5kbFFWwTirL9tkT4Cj38q" },
		{ "do_summon", "Q4odWtml4sLM4gWJspVxwgvJUgZy8DcQ" },
		{ "do_scout", "ayY6nSZGYMfup65nPYhzynY9kfTzpIIB" },
		{ "mix_savior", "82JzvHBwy2zaC17rykrhKtSmlWk7mix8" },
		{ "awake_savior", "bI7FncoJYi4VEDTjKPSLytYn5s35epq3" },
		{ "sell_savior", "kklBXPm9DSMsxFiJ9x57lmIEk3wf78cL" },
		{ "sell_mix_material", "kW5EVYEaz004XkRGzbJGu3eMKMOafUPC" },
		{ "sell_item", "IqCUbGtwaGQN7AkXKYO9cW5lV6vNTL8J" },
		{ "sell_accessory", "PHa7l5ODAnQ1VU5gMjrZTdvjQ9kmAuMw" },
		{ "sell_awake_material", "yoQaH5R8WdHe4Dd6uKJtHVmrxxZcCSRw" },
		{ "equip_accessory", "Q6DAw9O6EjXeEOQ9teKNfyOaTsPvkMdy" },
		{ "favorite_savior", "O7pwvB2MXX1isiaknN8Uqb3ZoQRSQXIY" },
		{ "check_prisoner", "t9VQFo9hguX1G8pczTwvTxAc8lGhFOPv" },
		{ "do_model_change", "OwXgSEdHYRxfgBmUpSVazeUjormCqk64" },
		{ "get_model_change", "eXQnVMHUGxBHY4Vp4mdwZVRCnSeD28eq" },
	};

	// マスターごとの鍵（"_mst" を除いた名前）。"mst" はローカルの data 列の IV
	public static Dictionary<string, string> mstkey = new Dictionary<string, string>
	{
		{ "mst", "AwsFPw9MZigC8AWworbQpSsNViOvw74Z" },
		{ "accessory", "tuPUt9qo3XffyIjiro0SLUocd6wOI1XS" },
		{ "achievement", "OIfircAzVf4NyZxJ91GZcdNFf8ZWYLj8" },
		{ "active_skill", "YcKvoG2RcoradhzU5SpGE6N4lWUV3kY5" },
		{ "ai", "BrOsv2todDLRs8eYsXhqnUJWKNbLUodh" },
		{ "area", "HucRrsCLEBxeqAdRyL9Gw8kDs1wyQmBh" },
		{ "awake_material", "ewddqyjrObtCN1g7faHYwdeKulHuArIB" },
		{ "battle_message", "xJusWkPkbs3HW2Iwbcj0rQSoWWbjzoTE" },
		{ "bg_resource", "Ryl6UNBKO9rlYq9rUgWGvTWuUKG2F2HP" },
		{ "bgm", "GB4SCBL2YwR8yCcAxOzJoZ2rs7n6qq7Q" },
		{ "bgm_shop", "fCDIJUNPObWsyo6M2gJvOsEylWhmZEai" },
		{ "common_motion", "2RkC5NIifaVUmEEx1P6qsIKBuweB9Chj" },
		{ "define", "kofJ6HUk2jcDunPNgSNSpWsOgDh6sdlI" },
		{ "dress", "bxXLjNdQsBzu9P5fuSjG6Tjh3DCzYtNQ" },
		{ "effect", "yWf3fKHWsdrU5aObdUaIhJI7D9XmunPA" },
		{ "finisher", "v1IudzKxHQ8wHicVtWEAoRTCZjh8FpLz" },
		{ "item", "5vUuHqNzMKzi2tiLLaTvT0PtfdtMvj86" },
		{ "item_shop", "9eYHZsrN487byL60heFcADH56VEVdPkQ" },
		{ "mission", "aTK7HI4fnMjwIdKE260G4faxPterbaYu" },
		{ "mix_material", "9TrkMXPEFAWilrf2a3jxmaBqJdmBZR0W" },
		{ "monster", "6rRajvVlb3aZGpAeeXRkv7HVeuUAg8pD" },
		{ "monster_finisher", "RiByCdHCFA0Jv7ervFBONST7LAK9YJNH" },
		{ "monster_passive_skill", "2XLaFh5PRVoITlXH9R5kCMAho46sama6" },
		{ "monster_resource", "gOsnkGLp9fY2o1jexnnku1qjROKd8626" },
		{ "monster_skill", "zGZSCnbapRYl9wyHaW7J9jXeEhmNmfHb" },
		{ "passive_skill", "JcNnPMcQTk8TYjg0voLbKMRgLBJae9Ir" },
		{ "player_rank", "cTNC2b9bWv9hYVmFxbshwDHJF9nrg8vV" },
		{ "quest", "2XnzPG9dph2v0NaSKdqcozldjSlzpPyK" },
		{ "savior", "eUEtB8tna86LFoqRbKnLZlbDHIq7NJ8k" },
		{ "savior_awake", "LpXMcHrrdwHXSdk3AaIAtt8Y1qddUFEU" },
		{ "savior_grow", "WLBlDxy3vYXgWJtLMhxtEIqguCH6nf4A" },
		{ "savior_skill", "7UABhaCb68woan181zS8gz5hW9IqbIgV" },
		{ "scenario", "T1b4ZYGeVRPwh2yy5cjNyHvE89yzsHUg" },
		{ "schedule", "GNY9kBjqARLoVdW8veLxYDcJGMpPUvzh" },
		{ "stage", "UD12wYkyUCNlcWCc0OOrAkJolo74PRFT" },
		{ "summon", "9NqoyYe4bhxV1EwsLX8EPw6s8rp5aIVK" },
		{ "summon_material", "tYVFotLzITgALvQPBqyvxAppcuxmy7mP" },
		{ "tower_quest", "p4Wp4PRCOQmiQ6h95DOrje7QbEsE9BgK" },
		{ "tower_stage", "NKCjHd12Mtt3a3aDzkHLTxybP90JoDHs" },
		{ "unit_text", "gjbJGkzcD5YYYc7AemmdIUqFSNm9jhI7" },
		{ "unit_resource_body", "ZW7Kowkfcbv9IqF2CveTrvbRJhCoMGU9" },
		{ "unit_resource_hair", "SHfvVgPH5gbCFraV9aIPgFKZs3Xkt9Av" },
		{ "unit_resource_head", "DXIkgmVY7TLD4uKClisHjzOLgBpseRF4" },
		{ "unit_resource_face", "YvucHcN4OvysonDYgEkgHfXYvdptHh03" },
		{ "weapon", "EPqqbl2A6tpIySZbUWaAbTSutcabyGXf" },
		{ "weapon_resource", "PQa4UCXNPUaYpeSIy66Jq9cot5XV5pSF" },
		{ "weapon_type", "vO6tI9KOuKbAgyBTLE6Sb1xgSZ1GgYlb" },
	};

	// テーブルの索引列：[列名, 型, 列名, 型, ...]。型 "text" は文字列、ほかは数値。
	// 上の階層の列が先、入れ子の列は "親__子" の名前で listkey の順に後ろ。どのテーブルにも _id, ref, data が付く
	public static Hashtable indexkey = new Hashtable
	{
		{ "accessory_mst", Cols("accessory_id") },
		{ "achievement_mst", Cols("achievement_mst__achievement_id") },
		{ "active_skill_mst", Cols("active_skill_id") },
		{ "ai_mst", Cols("ai_id") },
		{ "area_mst", Cols("area_id", "galaxy_id", "idx", "area_name:text") },
		{ "awake_material_mst", Cols("awake_material_id") },
		{ "battle_message_mst", Cols("message_id") },
		{ "bg_resource_mst", Cols("resource_id") },
		{ "bgm_mst", Cols("bgm_id") },
		{ "bgm_shop_mst", Cols() },
		{ "common_motion_mst", Cols("motion_id") },
		{ "define_mst", Cols("id") },
		{ "dress_mst", Cols("dress_id") },
		{ "effect_mst", Cols("effect_id") },
		{ "finisher_mst", Cols("finisher_id") },
		{ "item_mst", Cols("item_id", "item_type") },
		{ "item_shop_mst", Cols() },
		{ "mission_mst", Cols("mission_id") },
		{ "mix_material_mst", Cols("mix_material_id") },
		{ "monster_mst", Cols("monster_id") },
		{ "monster_finisher_mst", Cols("monster_finisher_id") },
		{ "monster_passive_skill_mst", Cols("monster_passive_skill_id", "monster_skill_id") },
		{ "monster_resource_mst", Cols("resource_id") },
		{ "monster_skill_mst", Cols("monster_skill_id") },
		{ "passive_skill_mst", Cols("passive_skill_id") },
		{ "player_rank_mst", Cols("rank") },
		{ "quest_mst", Cols("quest_id", "stage_id", "idx", "quest_category", "before_scenario_id", "after_scenario_id", "schedule_group_id") },
		{ "savior_mst", Cols("savior_id", "unit_id") },
		{ "savior_awake_mst", Cols("class") },
		{ "savior_grow_mst", Cols("class", "level_data__level") },
		{ "savior_skill_mst", Cols("savior_id") },
		{ "scenario_mst", Cols("scenario_id") },
		{ "schedule_mst", Cols() },
		{ "stage_mst", Cols("stage_id", "area_id", "idx", "stage_name:text", "before_scenario_id", "after_scenario_id") },
		{ "summon_mst", Cols("summon_id", "summon_type", "priority") },
		{ "summon_material_mst", Cols("summon_material_id") },
		{ "tower_quest_mst", Cols("quest_id", "stage_id", "idx") },
		{ "tower_stage_mst", Cols() },
		{ "unit_text_mst", Cols("unit_id") },
		{ "unit_resource_body_mst", Cols("resource_id") },
		{ "unit_resource_hair_mst", Cols("resource_id") },
		{ "unit_resource_head_mst", Cols("resource_id") },
		{ "unit_resource_face_mst", Cols("resource_id") },
		{ "weapon_mst", Cols("weapon_id") },
		{ "weapon_resource_mst", Cols("resource_id") },
		{ "weapon_type_mst", Cols("weapon_type_id") },
		{ "get_savior", Cols("user_savior_id", "savior_id", "unit_id", "level", "class", "awake", "battle_type", "prisoner", "prison_release_time",
			"weapon_id", "dress_id", "hp", "ap", "atk", "def", "agl", "vit", "mnd", "str", "con", "dex", "int", "favorite") },
		{ "get_deck", Cols("deck_id", "disp_order", "user_savior_id") },
		{ "get_accessory", Cols("user_accessory_id", "accessory_id", "user_savior_id") },
		{ "get_item", Cols("item_id") },
		{ "get_mix_material", Cols("mix_material_id") },
		{ "get_awake_material", Cols("awake_material_id") },
		{ "get_summon_material", Cols("summon_material_id") },
		{ "get_presentbox", Cols("id", "expire") },
		{ "get_friend", Cols("status", "other_user_structure__user_id") },
		{ "get_friend_request", Cols("other_user_structure__user_id") },
		{ "get_friend_wait", Cols("other_user_structure__user_id") },
		{ "get_savior_dictionary", Cols("savior_id", "select_unit_id", "unit_data__unit_id", "unit_data__have") },
		{ "get_scenario", Cols("scenario_id") },
		{ "get_quest", Cols("quest_id") },
		{ "get_tower_quest", Cols("quest_id") },
		{ "get_area", Cols("area_id") },
		{ "get_stage", Cols("stage_id") },
		{ "get_top_banner", Cols("start_date", "end_date", "priority") },
		{ "get_bgm", Cols("bgm_id") },
		{ "get_bgm_scene", Cols("scene") },
	};

	// マスターの中で子の行に分ける項目（入れ子の順）。JSON では {"1":{...},"2":{...}} の形で届く
	public static Dictionary<string, string[]> listkey = new Dictionary<string, string[]>
	{
		{ "accessory_mst", new[] { "proc_data" } },
		{ "achievement_mst", new[] { "achievement_mst" } },
		{ "active_skill_mst", new[] { "proc_data" } },
		{ "ai_mst", new[] { "ai_data" } },
		{ "finisher_mst", new[] { "proc_data" } },
		{ "item_mst", new[] { "proc_data" } },
		{ "monster_mst", new[] { "monster_skill_data", "monster_passive_skill_data" } },
		{ "monster_finisher_mst", new[] { "proc_data" } },
		{ "monster_passive_skill_mst", new[] { "proc_data" } },
		{ "monster_skill_mst", new[] { "proc_data" } },
		{ "passive_skill_mst", new[] { "proc_data" } },
		{ "quest_mst", new[] { "mission_data" } },
		{ "savior_awake_mst", new[] { "item_data" } },
		{ "savior_grow_mst", new[] { "level_data" } },
		{ "schedule_mst", new[] { "schedule_data" } },
		{ "tower_quest_mst", new[] { "first_reward_data", "wave_scenario_data" } },
	};

	// 応答にテーブル名のキーが無いとき、行を持つキー。マスターの応答は行をテーブル名の下に置くので空
	public static Dictionary<string, string> rootkey = new Dictionary<string, string>();

	// サーバーが 400 で断ったマスター
	public static string[] yetmaster = new string[0];
	// マスターのバージョン（PlayerPrefs "mstver" に JSON で残る）
	public static Hashtable mstver = LoadMstver();
	// これから読むマスター（get_mstlist の行）
	public static Hashtable mstlist = new Hashtable();

	/// <summary>
	/// Builds the flat name and type list that indexkey uses. A ':' splits the name from the type,
	/// and a name without one gets int. For example, Cols("area_id", "area_name:text") gives
	/// [area_id, int, area_name, text], and Cols() gives an empty list, so the table gets only _id,
	/// ref and data.
	/// </summary>
	static List<object> Cols(params string[] cols)
	{
		List<object> list = new List<object>();
		foreach (string col in cols)
		{
			int i = col.IndexOf(':');
			list.Add(i < 0 ? col : col.Substring(0, i));
			list.Add(i < 0 ? "int" : col.Substring(i + 1));
		}
		return list;
	}

	/// <summary>
	/// Falls back to a table holding only mstlist = 0 when decoding the stored string throws or
	/// returns null. Any exception from Decode is swallowed here.
	/// </summary>
	static Hashtable LoadMstver()
	{
		Hashtable ver = null;
		try
		{
			ver = Json.Decode(PlayerPrefs.GetString(OHDefines.MST_VER));
		}
		catch (Exception)
		{
		}
		if (ver == null)
		{
			ver = new Hashtable();
			ver["mstlist"] = 0;
		}
		return ver;
	}

	#endregion

	#region 暗号化

	// 平文を暗号化して base64 にする（key と iv は 32 文字）
	public static string requestEncrypt(string plain, string key, string iv)
	{
		using (RijndaelManaged rijndael = Rijndael())
		using (ICryptoTransform encryptor = rijndael.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
		{
			byte[] src = Encoding.UTF8.GetBytes(plain);
			// PKCS7 always pads to whole 32-byte blocks. For example, 10 bytes of plaintext become
			// 32 bytes, which is 44 base64 characters.
			return Convert.ToBase64String(encryptor.TransformFinalBlock(src, 0, src.Length));
		}
	}

	// requestEncrypt の逆
	public static string responseDecrypt(string base64, string key, string iv)
	{
		using (RijndaelManaged rijndael = Rijndael())
		using (ICryptoTransform decryptor = rijndael.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
		{
			// Malformed base64 or a mismatched key or iv throws here or during padding removal,
			// and Read does not catch these.
			byte[] src = Convert.FromBase64String(base64);
			return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(src, 0, src.Length));
		}
	}

	/// <summary>
	/// A 256-bit block size is Rijndael-only rather than AES, so the other end must use the same
	/// 256-bit-block Rijndael in CBC mode.
	/// </summary>
	static RijndaelManaged Rijndael()
	{
		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = 256;
		rijndael.BlockSize = 256;
		return rijndael;
	}

	#endregion

	#region ローカル DB

	/// <summary>
	/// Each database is opened lazily on first use by Db, InsertSavior or FileListLoader, and then
	/// stays open as a static field.
	/// </summary>
	public static SqliteDatabase masterdb;
	public static SqliteDatabase userdb;
	public static SqliteDatabase filedb;
	// Connecting.DlApi がトランザクションを開いている間 true
	public static bool isTransaction;

	// data 列を復号した行（"_id" 付き）。マスターは checkkey を確かめて外す
	public static List<Hashtable> GetSql(string table, string where = null, string order = null, int offset = 0, int limit = 0)
	{
		// With offset and limit both 0, no limit clause is added and every matching row is
		// returned.
		return Read(table, where, order, offset, limit);
	}

	// 最初の1行。無ければ null
	public static Hashtable GetSqlOne(string table, string where, string order = null, int offset = 0, int limit = 0)
	{
		// Always passes 1 as the limit to Read, so the limit argument has no effect here.
		return Read(table, where, order, offset, 1).FirstOrDefault();
	}

	// 列をそのまま（復号しない）
	public static List<Hashtable> SimpleSqlSelect(string table, string columns, string where = null, string order = null, int offset = 0, int limit = 0)
	{
		List<Hashtable> list = new List<Hashtable>();
		// Rows come back as stored, so the data column stays encrypted and no checkkey validation
		// runs.
		foreach (DataRow row in Select(table, columns, where, order, offset, limit).Rows)
		{
			list.Add(new Hashtable(row));
		}
		return list;
	}

	// 索引列と _id をそのまま
	public static List<Hashtable> GetSqlIndexes(string table, string where = null, string order = null)
	{
		// Takes the even-position entries of the indexkey list, which are the column names, and
		// skips the types. For example, get_item selects "_id,item_id". The table must be present
		// in indexkey.
		List<object> cols = (List<object>)indexkey[table];
		StringBuilder columns = new StringBuilder("_id");
		for (int i = 0; i < cols.Count; i += 2)
		{
			columns.Append(',').Append(cols[i]);
		}
		return SimpleSqlSelect(table, columns.ToString(), where, order);
	}

	public static int GetCountSql(string table, string where = null, int offset = 0, int limit = 0)
	{
		// Counts by fetching _id rows. A failed query yields an empty table and so a count of 0.
		return Select(table, "_id", where, null, offset, limit).Rows.Count;
	}

	// indexkey の列に _id, ref, data を足したテーブルを作る。reset なら前のテーブルを捨てる
	public static void CreateDbTableEx(SqliteDatabase db, string table, bool reset)
	{
		if (reset)
		{
			db.ExecuteNonQueryEx("drop table if exists " + table);
		}
		db.ExecuteNonQueryEx(TableSql(table));
	}

	/// <summary>
	/// Sends the same statements as CreateDbTableEx, but through ExecuteNonQuery instead of
	/// ExecuteNonQueryEx.
	/// </summary>
	public static void CreateDbTable(SqliteDatabase db, string table, bool reset)
	{
		if (reset)
		{
			db.ExecuteNonQuery("drop table if exists " + table);
		}
		db.ExecuteNonQuery(TableSql(table));
	}

	// MovieSceneController が sqlite_master の sql と索引列を見比べるので、列は "(" か "," の直後に "名前 型" で並べる
	static string TableSql(string table)
	{
		// For example, area_mst gives "create table if not exists area_mst (area_id int,galaxy_id
		// int,idx int,area_name text,_id int,ref int,data text)". A table missing from indexkey,
		// or one with empty Cols, gets only the three fixed columns.
		StringBuilder sql = new StringBuilder("create table if not exists " + table + " (");
		List<object> cols = indexkey[table] as List<object>;
		for (int i = 0; cols != null && i < cols.Count; i += 2)
		{
			sql.Append(cols[i]).Append(' ').Append(cols[i + 1]).Append(',');
		}
		return sql.Append("_id int,ref int,data text)").ToString();
	}

	// 召喚などで増えた1体を get_savior に入れる（Connecting.DlApi の get_savior と同じ形）
	public static IEnumerator InsertSingleSaviorStruct(MonoBehaviour mono, Hashtable saviorStructure)
	{
		// The largest current _id is passed to InsertSavior as Connecting's starting index. When
		// no usable value comes back, 0 is passed.
		DataTable dt = Db("get_savior").ExecuteQuery("select max(_id) as last from get_savior");
		InsertSavior(saviorStructure, dt.Rows.Count > 0 && dt.Rows[0]["last"] != null ? Convert.ToInt32(dt.Rows[0]["last"]) : 0);
		yield return null;
	}

	// 同じ user_savior_id の行を新しい内容で置き換える（_id はそのまま）
	public static IEnumerator UpdateSingleSaviorStruct(MonoBehaviour mono, Hashtable saviorStructure)
	{
		object id = saviorStructure["user_savior_id"];
		// Only the top-level row (ref = 0) is looked up to find the _id to reuse.
		DataTable dt = Db("get_savior").ExecuteQuery("select _id from get_savior where user_savior_id = ? and ref = 0", id);
		if (dt.Rows.Count == 0)
		{
			// With no stored row, the savior is inserted as a new one instead.
			yield return InsertSingleSaviorStruct(mono, saviorStructure);
			yield break;
		}
		// The delete has no ref condition, so rows with this user_savior_id are removed whatever
		// their ref value.
		userdb.ExecuteNonQuery("delete from get_savior where user_savior_id = ?", id);
		// Passes the old _id minus one as dbindex; for example, old _id 12 gives 11.
		InsertSavior(saviorStructure, Convert.ToInt32(dt.Rows[0]["_id"]) - 1);
		yield return null;
	}

	static void InsertSavior(Hashtable saviorStructure, int lastId)
	{
		Connecting con = GetConnecting();
		if (masterdb == null)
		{
			masterdb = new SqliteDatabase(masterdbpath);
		}
		con.dbindex = lastId;
		// ExpandSavior receives a shallow clone, so its top-level changes do not reach the
		// caller's table, though nested tables are still shared.
		con.InsertUserData("get_savior", con.ExpandSavior((Hashtable)saviorStructure.Clone()));
	}

	// JSON の {"1":a,"2":b} をキーの順の [a,b] にする
	public static List<object> HashToListObject(Hashtable hash)
	{
		// Keys are sorted numerically when both parse as long, otherwise ordinally, so "10" comes
		// after "2". For example, {"10":c,"2":b,"1":a} gives [a,b,c].
		List<object> keys = hash.Keys.Cast<object>().ToList();
		keys.Sort(CompareKey);
		return keys.ConvertAll(k => hash[k]);
	}

	public static List<Hashtable> HashToListHash(Hashtable hash)
	{
		// Every value must be a Hashtable, otherwise the cast throws.
		return HashToListObject(hash).ConvertAll(v => (Hashtable)v);
	}

	// Connecting.ExpandUser は List<object> として読む
	public static List<object> Ajax2List(Hashtable hash)
	{
		return HashToListObject(hash);
	}

	public static int GetInt(object value)
	{
		// Doubles are rounded to the nearest integer with halves going to even, so 2.5 gives 2 and
		// 3.5 gives 4.
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	static int CompareKey(object a, object b)
	{
		long x, y;
		string sa = Convert.ToString(a, CultureInfo.InvariantCulture), sb = Convert.ToString(b, CultureInfo.InvariantCulture);
		if (long.TryParse(sa, out x) && long.TryParse(sb, out y))
		{
			return x.CompareTo(y);
		}
		return string.CompareOrdinal(sa, sb);
	}

	// テーブル名から DB を選ぶ（"_mst" で終わればマスター）。無ければ開く
	static SqliteDatabase Db(string table)
	{
		// The table name's suffix alone decides: savior_mst goes to master.db and get_savior to
		// user.db. file.db is never chosen here.
		if (table.EndsWith("_mst"))
		{
			if (masterdb == null)
			{
				masterdb = new SqliteDatabase(masterdbpath);
			}
			return masterdb;
		}
		if (userdb == null)
		{
			userdb = new SqliteDatabase(userdbpath);
		}
		return userdb;
	}

	// where と order は呼び出し側の SQL のまま。values は where の "?" に入る
	static DataTable Select(string table, string columns, string where, string order, int offset, int limit, params object[] values)
	{
		// where and order are spliced in as raw SQL, and only a space is added before order, so
		// order must include its own "order by".
		string sql = "select " + columns + " from " + table;
		List<object> args = new List<object>(values);
		if (!string.IsNullOrEmpty(where))
		{
			sql += " where " + where;
		}
		if (!string.IsNullOrEmpty(order))
		{
			sql += " " + order;
		}
		// SQLite treats limit -1 as no limit, so an offset alone still works. For example, offset
		// 20 with limit 0 becomes "limit -1 offset 20".
		if (limit > 0 || offset > 0)
		{
			sql += " limit ? offset ?";
			args.Add(limit > 0 ? limit : -1);
			args.Add(offset);
		}
		try
		{
			return Db(table).ExecuteQuery(sql, args.ToArray());
		}
		catch (Exception e)
		{
			// まだ作られていないテーブルなど
			Debug.LogError("GameManager: " + sql + " : " + e.Message);
			// Any failure, such as a table not yet created, is logged and returned as an empty
			// result, so callers see zero rows rather than an exception.
			return new DataTable();
		}
	}

	static List<Hashtable> Read(string table, string where, string order, int offset, int limit, params object[] values)
	{
		List<Hashtable> list = new List<Hashtable>();
		// Masters use the mstkey entry for the name without "_mst" (item_mst uses mstkey["item"]),
		// and other tables use phpkey by table name. The IV is always mstkey["mst"], and a name
		// missing from the chosen dictionary throws KeyNotFoundException.
		string key = table.EndsWith("_mst") ? mstkey[table.Substring(0, table.Length - 4)] : phpkey[table];
		List<object> cols = indexkey[table] as List<object>;
		foreach (DataRow row in Select(table, "*", where, order, offset, limit, values).Rows)
		{
			Hashtable data = Json.Decode(responseDecrypt((string)row["data"], key, mstkey["mst"]));
			// When checkkey is present, its _id and ref must equal the row's, and every index
			// column absent from checkkey must be null in the row. Any mismatch throws, and Read
			// does not catch it.
			Hashtable check = data["checkkey"] as Hashtable;
			if (check != null)
			{
				// Connecting.ReadMaster と同じ確かめ方：_id と ref が行と同じで、checkkey に無い索引列は空
				if (Convert.ToInt32(row["_id"]) != Convert.ToInt32(check["_id"]) || Convert.ToInt32(row["ref"]) != Convert.ToInt32(check["ref"]))
				{
					throw new Exception(table + " の _id = " + row["_id"] + " のデータが不正です。");
				}
				for (int i = 0; cols != null && i < cols.Count; i += 2)
				{
					if (!check.ContainsKey(cols[i]) && row[(string)cols[i]] != null)
					{
						throw new Exception(table + " の _id = " + row["_id"] + " のデータが不正です。");
					}
				}
				// checkkey is removed after the check, so callers see only the payload.
				data.Remove("checkkey");
			}
			// _id always comes from the row and overwrites any _id in the payload.
			data["_id"] = row["_id"];
			// パーティの行は、その枠の救世主（get_savior の行）を "get_savior" に持つ（PartyScrollPanel, SaviorPartyScrollPanel）
			if (table == "get_deck")
			{
				// Each deck row triggers one more Read, so n deck rows cost n extra queries. The
				// value is a list of at most one get_savior row.
				data["get_savior"] = Read("get_savior", "ref = 0 and user_savior_id = ?", null, 0, 1, data["user_savior_id"]);
			}
			// 救世主マスターの行は、その服と武器のマスター行を "dress_mst", "weapon_mst" に持つ（SaviorListDbScrollUnit, ListPanelDbSaviorUnit）
			if (table == "savior_mst")
			{
				// Each savior_mst row costs two more Reads. Each value is a list of at most one
				// master row, and the list is empty when no row matches.
				data["dress_mst"] = Read("dress_mst", "ref = 0 and dress_id = ?", null, 0, 1, data["dress_id"]);
				data["weapon_mst"] = Read("weapon_mst", "ref = 0 and weapon_id = ?", null, 0, 1, data["weapon_id"]);
			}
			list.Add(data);
		}
		return list;
	}

	// ref = 0 の行のうち column が value のもの
	static Hashtable Find(string table, string column, object value)
	{
		// column is spliced into the SQL while value is bound. Returns null when no top-level row
		// matches.
		return Read(table, "ref = 0 and " + column + " = ?", null, 0, 1, value).FirstOrDefault();
	}

	#endregion

	#region 通信

	public static string connectkey;
	// API を順に送るための番号札（送るたびに connectorder、終わるたびに connectable が進む）
	public static int connectorder;
	public static int connectable;
	public static float connectordertimeout;
	public static DateTime now_date;
	public static bool needreboot;
	public static bool downloaded;

	/// <summary>
	/// Unity's == null is also true for a destroyed component, so after a scene unloads it,
	/// GetConnecting searches again or creates a new object.
	/// </summary>
	static Connecting connecting;

	// シーンの "Connecting"（接続中の表示と通信を受け持つ）。無ければ作る
	public static Connecting GetConnecting()
	{
		if (connecting == null)
		{
			// An object named Connecting already in the scene is reused. Otherwise one is created,
			// and the panel is then synced to the current showcount.
			GameObject obj = GameObject.Find("Connecting");
			if (obj == null)
			{
				obj = new GameObject("Connecting");
			}
			connecting = obj.GetComponent<Connecting>();
			if (connecting == null)
			{
				connecting = obj.AddComponent<Connecting>();
			}
			ShowPanel(connecting);
		}
		return connecting;
	}

	// 接続中の表示。表示の要求を showcount で数え、0 になったら消す。isForceClose で消すときは数に関係なく消す
	public static GameObject ShowConnecting(bool is_show = true, bool isForceClose = false)
	{
		// For example, two show calls make showcount 2, and one plain hide leaves 1 with the panel
		// still visible. A hide with isForceClose sets 0 and hides the panel. isForceClose has no
		// effect when is_show is true.
		Connecting con = GetConnecting();
		if (is_show)
		{
			con.showcount++;
		}
		else if (isForceClose)
		{
			con.showcount = 0;
		}
		else if (con.showcount > 0)
		{
			con.showcount--;
		}
		ShowPanel(con);
		return con.gameObject;
	}

	static void ShowPanel(Connecting con)
	{
		// The panel must be a direct child named ConnectingPanel. Without one, nothing is shown,
		// but showcount is still tracked.
		Transform panel = con.transform.Find("ConnectingPanel");
		if (panel != null)
		{
			panel.gameObject.SetActive(con.showcount > 0);
		}
	}

	// サーバーを通さずに答えてよい API は、コードのどこにも示されていない。null を返して、すべてサーバーへ送る
	public static Hashtable LocalConnect(string api, Hashtable prm)
	{
		return null;
	}

	// 待たない API 呼び出し。callback(送った値, 応答)
	public static void Ajax(string api, Hashtable prm, Action<Hashtable, Hashtable> callback)
	{
		// prm is changed in place, so the caller's table gains application_version, user_id and
		// connect_key.
		if (prm == null)
		{
			prm = new Hashtable();
		}
		// Connecting.AjaxImpl が付けるのと同じ項目
		prm["application_version"] = 10019;
		int id;
		// user_id is added only when userid parses as an int, so an unregistered "" leaves it out.
		if (int.TryParse(userid, out id))
		{
			prm["user_id"] = id;
		}
		prm["connect_key"] = connectkey;
		// phpkey[api] throws KeyNotFoundException for an api that is not in the table.
		GetConnecting().Ajax(string.Format("https://v1api.service.example/1.0/{0}.php", api), prm, phpkey[api], callback);
	}

	// ユーザーテーブルを取り直す。callback にはマスターの更新があったかを渡す
	public static IEnumerator ReloadApi(List<string> apis, Action<bool> callback = null)
	{
		// Runs each api one after another, and master becomes true if any DlApi reports true; for
		// example, false, true, false gives true.
		Connecting con = GetConnecting();
		bool master = false;
		foreach (string api in apis)
		{
			yield return con.StartCoroutine(con.DlApi(api, null, r => master |= r));
		}
		if (callback != null)
		{
			callback(master);
		}
	}

	// ユーザー情報（get_user）を取り直す
	public static IEnumerator Reload(MonoBehaviour mono)
	{
		Hashtable res = null;
		// Stops without changing anything on a null response, a non-200 status, or success false.
		// The casts assume status is an int and success is a bool.
		yield return mono.StartCoroutine(GetConnecting().Ajax("get_user", null, r => res = r));
		if (res == null || (int)res["status"] != 200 || !(bool)res["success"])
		{
			yield break;
		}
		foreach (string name in new[] { "nickname", "contact_id", "friend_id" })
		{
			// Fields are set by reflection from these names, so each name must match a public
			// static field of GameManager exactly. Otherwise GetField returns null and the
			// SetValue call throws.
			if (res.ContainsKey(name)) typeof(GameManager).GetField(name).SetValue(null, Convert.ToString(res[name]));
		}
		foreach (string name in new[] { "rank", "exp", "gold", "diamond", "now_act", "max_act", "act_recover_date", "savior_max_num", "item_max_num", "friend_max_num", "deck_id" })
		{
			// Convert.ToInt32 also accepts numeric strings, so a response value of "120" still
			// sets 120.
			if (res.ContainsKey(name)) typeof(GameManager).GetField(name).SetValue(null, Convert.ToInt32(res[name]));
		}
	}

	// サーバーのマスターのバージョンを確かめ、変わっていたら needreboot を立てる
	public static IEnumerator CheckMasterVer(MonoBehaviour mono)
	{
		Connecting con = GetConnecting();
		Hashtable res = null;
		yield return mono.StartCoroutine(con.Ajax("get_mstlist", null, r => res = r));
		// needreboot is set only when the status is 200, mstlist_version is present and
		// CheckMaster returns true. Because of the short-circuiting &&, CheckMaster is not called
		// unless the earlier checks pass.
		if (res != null && (int)res["status"] == 200 && res["mstlist_version"] != null && con.CheckMaster(res))
		{
			needreboot = true;
		}
	}

	// マスターを読み直してから done を呼ぶ
	public static void DownloadMaster(Action done)
	{
		Connecting con = GetConnecting();
		// A DownloadDatas on the Connecting object is reused, or added if absent, so the download
		// coroutine runs on that object.
		DownloadDatas download = con.GetComponent<DownloadDatas>();
		if (download == null)
		{
			download = con.gameObject.AddComponent<DownloadDatas>();
		}
		download.SetConnecting(con);
		download.StartCoroutine(DownloadMasterCo(download, done));
	}

	static IEnumerator DownloadMasterCo(DownloadDatas download, Action done)
	{
		// done runs only after the DlMaster coroutine has finished.
		yield return download.StartCoroutine(download.DlMaster());
		if (done != null)
		{
			done();
		}
	}

	#endregion

	#region ダイアログ

	// エラーダイアログを parent の下に出す。表示は呼び出し側が Show で行う（終わると自分で消える）
	public static ErrorDialog2 ErrorDialog(Transform parent)
	{
		// A null parent places the dialog at the scene root, as SystemErrorCo does.
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ErorrDialogPanel"), parent);
		obj.SetActive(true);
		return obj.GetComponent<ErrorDialog2>();
	}

	// 待たずに出す。callback には 0:OK 1:キャンセル 2:その他
	public static void ErrorDialog(MonoBehaviour mono, Transform parent, string message, string ok = "OK", string cancel = null, string other = null, Action<int> callback = null)
	{
		// The dialog coroutine runs on mono, so it stops if mono is disabled or destroyed.
		mono.StartCoroutine(ErrorDialog(parent).Show(message, ok, cancel, other, callback));
	}

	// 閉じるまで待てる版。ok も null ならボタンが無く、閉じない
	public static IEnumerator ErrorDialogCo(MonoBehaviour mono, Transform parent, string message, string ok = "OK", string cancel = null, string other = null, Action<int> callback = null)
	{
		yield return mono.StartCoroutine(ErrorDialog(parent).Show(message, ok, cancel, other, callback));
	}

	// マスターのデータが無いなど、続けられないとき。知らせてから起動画面へ戻す
	public static void SystemError()
	{
		ShowConnecting(false, true);
		// Runs on the Connecting object, so it can be started from static code without a caller
		// MonoBehaviour.
		GetConnecting().StartCoroutine(SystemErrorCo());
	}

	static IEnumerator SystemErrorCo()
	{
		// The cast picks the Transform overload. needreboot and the scene load happen only after
		// the dialog closes.
		yield return ErrorDialog((Transform)null).Show("データの読み込みに失敗しました。\nアプリを再起動して下さい。", "起動画面へ");
		needreboot = true;
		SceneManager.LoadScene("CheckOBB");
	}

	#endregion

	#region 戻るボタン（BackStack）

	// 戻り先の積み重ね：scene（null ならメソッド）、mode、method、notop（BackStack が書く）
	public static List<Hashtable> backstack = new List<Hashtable>();
	// false の間は戻るボタンが効かない（チュートリアル）
	public static bool isBack = true;
	// 次の画面で開く項目（ボタン名など）
	public static string BackContents = "";

	// 今の画面の戻り先を積む。同じ戻り先がもう積まれていれば、それより上を捨てる。
	// enable が false なら積み直し（それまでの戻り先を捨てる）。method も scene も無ければ戻り先なし（Main へ戻る）
	public static void SetBack(Action method = null, string scene = null, int mode = 0, bool enable = true)
	{
		// For example, with stack [A, B, C]: SetBack(B) cuts it to [A, B]; SetBack(D) gives [A, B,
		// C, D]; SetBack(D, enable: false) gives [D]; and SetBack() with no target gives an empty
		// stack.
		if (!enable || (method == null && scene == null))
		{
			backstack.Clear();
		}
		if (method == null && scene == null)
		{
			return;
		}
		// method matches by delegate equality (same method and target) and scene by string. mode
		// is not compared, so re-pushing an existing target keeps its earlier mode.
		int i = backstack.FindIndex(h => Equals(h["method"], method) && (string)h["scene"] == scene);
		if (i >= 0)
		{
			backstack.RemoveRange(i + 1, backstack.Count - i - 1);
			return;
		}
		Hashtable back = new Hashtable();
		back["method"] = method;
		back["scene"] = scene;
		back["mode"] = mode;
		backstack.Add(back);
	}

	#endregion

	#region 画像とプレハブ

	// OHBehaviour.GetSprite と同じ（拡張子があれば datapath のファイル、無ければ Resources）
	public static Sprite GetSprite(string path)
	{
		return OHBehaviour.GetSprite(path);
	}

	// Resources の Prefabs/name を複製する
	public static GameObject LoadPrefab(string name)
	{
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + name));
	}

	// OHDefines.DataType ごとのマスター名（"_mst" と "_id" と "_name" を付けて使う）
	static readonly string[] DATA_MST = { null, "savior", "item", "mix_material", "awake_material", "summon_material", "accessory", null, null, "bgm" };

	// 報酬などのアイコン
	public static Sprite GetDataIcon(int dataType, int dataId)
	{
		switch ((OHDefines.DataType)dataType)
		{
			case OHDefines.DataType.Unit:
				// Looks up savior_mst by unit_id and builds the icon from savior_id - 1 and class.
				// When no row matches, the case falls through to the blank icon.
				Hashtable savior = Find("savior_mst", "unit_id", dataId);
				if (savior != null)
				{
					return GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, (int)savior["savior_id"] - 1, (int)savior["class"]));
				}
				break;
			case OHDefines.DataType.Item:
				// ItemMainPanel と同じ番号の付け方
				int no = dataId < 10000 ? dataId - 1 : dataId <= 10018 ? dataId - 10001 : dataId - 20001 + 18;
				return GetSprite(string.Format("/image/icon/item/ic04000099{0:D3}.png", no));
			case OHDefines.DataType.MixMaterial:
				return GetSprite(string.Format("image/icon/unit/00/ic010000999{0:D2}.png", dataId - 1));
			case OHDefines.DataType.AwakeMaterial:
				// D1 sets only a minimum width, so an id of 11 or more produces a two-digit number
				// and a longer file name.
				return GetSprite(string.Format("/image/icon/item/ic0400009940{0:D1}.png", dataId - 1));
			case OHDefines.DataType.SummonMaterial:
				return GetSprite(string.Format("/image/icon/item/ic0400009930{0:D1}.png", dataId - 1));
			case OHDefines.DataType.Accessory:
				return GetSprite(string.Format("/image/icon/acce/ic05000099{0:D3}.png", dataId - 1));
			case OHDefines.DataType.Gold:
				return GetSprite("images/lb000100");
			case OHDefines.DataType.Diamond:
				return GetSprite("images/lb000130");
		}
		// Any other type, and a Unit with no master row, get the blank icon.
		return GetSprite(OHDefines.ICON_BLANK);
	}

	// 報酬などの名前（マスターの *_name）
	public static string getDataName(int dataType, int dataId)
	{
		if (dataType == (int)OHDefines.DataType.Gold || dataType == (int)OHDefines.DataType.Diamond)
		{
			return OHDefines.DATA_TYPE[dataType];
		}
		// A type outside DATA_MST, or one mapped to null there, gives an empty string.
		string mst = dataType >= 0 && dataType < DATA_MST.Length ? DATA_MST[dataType] : null;
		if (mst == null)
		{
			return string.Empty;
		}
		// For example, dataType 2 maps to item, so the lookup is item_mst where item_id = dataId
		// and the result is item_name. A Unit is looked up by unit_id rather than by savior_id.
		Hashtable row = Find(mst + "_mst", dataType == (int)OHDefines.DataType.Unit ? "unit_id" : mst + "_id", dataId);
		return row == null ? string.Empty : Convert.ToString(row[mst + "_name"]);
	}

	#endregion

	#region サウンド

	// 今の声（playVoice）と BGM の試聴（playBgm(name, true)）
	public static MediaPlayer mpVce;
	public static MediaPlayer mpBgm;

	/// <summary>
	/// Created on the first sound and kept across scene loads, so every sound object lives under
	/// it.
	/// </summary>
	static GameObject soundRoot;
	/// <summary>
	/// The current BGM player and its name; playBgm compares against both to decide whether to
	/// restart.
	/// </summary>
	static MediaPlayer bgm;
	static string bgmName;
	// 次に BGM を止めるときのフェード（ミリ秒）
	static int bgmFade;
	/// <summary>
	/// Finished effects destroy their own object but remain in this list. The null checks in
	/// stopSe, SE_Volume and WaitTapSe rely on Unity treating destroyed objects as null.
	/// </summary>
	static readonly List<MediaPlayer> ses = new List<MediaPlayer>();
	static Action<MediaPlayer> startListener;
	static Action<MediaPlayer> completionListener;
	/// <summary>
	/// Volumes are stored as 0 to 100 and divided by 100 when applied to an AudioSource.
	/// </summary>
	static int volumeBgm = 100, volumeSe = 100, volumeVoice = 100;

	// 設定の音量（0～100）。変えると鳴っている音にも効く
	public static int volume_bgm { get { return volumeBgm; } set { volumeBgm = value; BGM_Volume = value; } }
	public static int volume_se { get { return volumeSe; } set { volumeSe = value; SE_Volume = value; } }
	public static int volume_voice { get { return volumeVoice; } set { volumeVoice = value; Voice_Volume = value; } }

	// 鳴っている音の音量だけを変える（設定は変えない）
	public static int BGM_Volume { set { SetVolume(bgm, value); } }
	/// <summary>
	/// Applies to each effect still in the list; destroyed entries are skipped by SetVolume.
	/// </summary>
	public static int SE_Volume { set { foreach (MediaPlayer se in ses) SetVolume(se, value); } }
	public static int Voice_Volume { set { SetVolume(mpVce, value); } }

	// 引数なしか "" なら止める。同じ曲がもう鳴っていればそのまま。preview はショップの試聴（mpBgm）
	public static void playBgm(string name = null, bool preview = false)
	{
		// When the same track is still playing, nothing restarts, and preview only points mpBgm at
		// the current player.
		if (!string.IsNullOrEmpty(name) && name == bgmName && bgm != null && !bgm.isDone())
		{
			if (preview)
			{
				mpBgm = bgm;
			}
			return;
		}
		if (bgm != null)
		{
			// The old track fades out over bgmFade milliseconds only when stopping with an empty
			// name; otherwise it stops at once. bgmFade stays set, so setBgmFade(500) makes every
			// later stop fade over 0.5 s.
			if (string.IsNullOrEmpty(name) && bgmFade > 0)
			{
				bgm.StartCoroutine(FadeOut(bgm, bgmFade / 1000f));
			}
			else
			{
				StopSound(bgm);
			}
		}
		// Cleared before anything new starts, so a call with an empty name leaves no current BGM.
		bgm = null;
		bgmName = null;
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		// Loops and is not marked as an effect, so the object survives completion and is removed
		// only through StopSound.
		bgm = PlaySound(SoundPath(OHDefines.BGM_PATH, name), name, volumeBgm, true, false);
		bgmName = name;
		if (preview)
		{
			mpBgm = bgm;
		}
	}

	public static void setBgmFade(int fade)
	{
		bgmFade = fade;
	}

	// 効果音。tag が同じ名前の音は鳴らし直す。引数なしならすべて止める
	public static void playSe(string name = null, string tag = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			foreach (MediaPlayer se in ses)
			{
				StopSound(se);
			}
			ses.Clear();
			return;
		}
		// The tag makes the id, and any sound with the same id is stopped before the new one
		// starts. For example, playSe("se01", "1") uses id "se01_1". Without a tag the id is just
		// the name, so replaying a name also restarts it.
		string id = SeId(name, tag);
		stopSe(id, null);
		ses.Add(PlaySound(SoundPath(OHDefines.SE_PATH, name), id, volumeSe, false, true));
	}

	// playSe(name, tag) の音を止める（id は "名前_tag"）
	public static void stopSe(string id, string tag)
	{
		string name = SeId(id, tag);
		// Iterates over a copy because entries are removed during the scan. Null entries left by
		// finished effects are pruned as well.
		foreach (MediaPlayer se in ses.ToArray())
		{
			if (se == null || se.name == name)
			{
				ses.Remove(se);
				StopSound(se);
			}
		}
	}

	public static void fadeOutSe(float seconds)
	{
		foreach (MediaPlayer se in ses)
		{
			if (se != null)
			{
				se.StartCoroutine(FadeOut(se, seconds));
			}
		}
		// The list is cleared at once, and each fading object destroys itself through StopSound
		// when its fade ends.
		ses.Clear();
	}

	// タップ音（tag "1"）が鳴り終わるまで待つ
	public static IEnumerator WaitTapSe()
	{
		// Matches the "_1" suffix that SeId adds, so any effect played with tag "1" counts, as
		// does an untagged name that ends in "_1".
		while (ses.Exists(se => se != null && se.name.EndsWith("_1") && !se.isDone()))
		{
			yield return null;
		}
	}

	// 声を止める
	public static void playVoice()
	{
		StopSound(mpVce);
		mpVce = null;
	}

	// "vc000020000" か "voice/vc000020000"
	public static void playVoice(string file, bool loop)
	{
		StopSound(mpVce);
		// For example, "vc000020000" becomes "voice/vc000020000", loads from VOICE_PATH plus that
		// path, and names the player object "vc000020000".
		string name = file.StartsWith("voice/") ? file : "voice/" + file;
		mpVce = PlaySound(OHDefines.VOICE_PATH + name, Path.GetFileName(name), volumeVoice, loop, false);
	}

	// chara はキャラ番号（savior_id - 1）、kind は声の種類、variant はその中の番号。最後の bool は呼び出し側から意味が読めないので使わない
	public static void playVoice(int chara, int kind, int variant = 0, bool loop = false, bool flag = false)
	{
		// For example, chara 3, kind 2 and variant 15 give "vc003020015".
		playVoice(string.Format("vc{0:D3}{1:D2}{2:D4}", chara, kind, variant), loop);
	}

	// 次に鳴らす音が始まったとき・終わったときに1回だけ呼ぶ
	public static void setMpStartListener(Action<MediaPlayer> listener)
	{
		// PlaySound attaches the listener and then resets the field to null, so each listener
		// applies only to the next sound played.
		startListener = listener;
	}

	public static void setMpCompletionListener(Action<MediaPlayer> listener)
	{
		completionListener = listener;
	}

	static string SeId(string name, string tag)
	{
		return tag == null ? name : name + "_" + tag;
	}

	// "se00" は dir の下、"se/se001" のようにフォルダ付きなら sound/ の下
	static string SoundPath(string dir, string name)
	{
		// For example, "se00" resolves under dir, while "se/se001" resolves under VOICE_PATH,
		// which then serves as the shared root.
		return name.Contains("/") ? OHDefines.VOICE_PATH + name : dir + name;
	}

	// 1つの音：シーンをまたいで残る "Sound" の下に AudioSource と MediaPlayer を持つ GameObject を作って鳴らす。
	// 効果音は鳴り終わると消す
	static MediaPlayer PlaySound(string path, string name, int volume, bool loop, bool se)
	{
		if (soundRoot == null)
		{
			soundRoot = new GameObject("Sound");
			UnityEngine.Object.DontDestroyOnLoad(soundRoot);
		}
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(soundRoot.transform, false);
		AudioSource source = obj.AddComponent<AudioSource>();
		source.playOnAwake = false;
		// Resources.Load returns null for a missing clip, and the source then plays nothing.
		source.clip = Resources.Load<AudioClip>(path);
		source.volume = volume / 100f;
		source.loop = loop;
		MediaPlayer mp = obj.AddComponent<MediaPlayer>();
		mp.clip = source.clip;
		mp.loop = loop;
		// Copied to a local before the fields are cleared below, so the closure keeps this sound's
		// listener.
		Action<MediaPlayer> done = completionListener;
		mp.setOnStartListener(startListener);
		mp.setOnCompletionListener(m =>
		{
			if (done != null) done(m);
			// Only effects destroy themselves on completion; BGM and voice objects remain until
			// StopSound.
			if (se && m != null) UnityEngine.Object.Destroy(m.gameObject);
		});
		startListener = null;
		completionListener = null;
		source.Play();
		mp.play();
		return mp;
	}

	static void StopSound(MediaPlayer mp)
	{
		// A null player, including a destroyed one, returns early, so callers can pass mpVce or
		// bgm without checking.
		if (mp == null)
		{
			return;
		}
		mp.stop();
		mp.GetComponent<AudioSource>().Stop();
		UnityEngine.Object.Destroy(mp.gameObject);
	}

	static IEnumerator FadeOut(MediaPlayer mp, float seconds)
	{
		AudioSource source = mp.GetComponent<AudioSource>();
		float from = source.volume;
		// The fade is linear: halfway through, the volume is half the starting volume. With
		// seconds 0 the loop is skipped and the sound stops at once.
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			source.volume = from * (1f - t / seconds);
			yield return null;
		}
		StopSound(mp);
	}

	static void SetVolume(MediaPlayer mp, int volume)
	{
		if (mp != null)
		{
			// For example, 75 becomes 0.75.
			mp.GetComponent<AudioSource>().volume = volume / 100f;
		}
	}

	// 鳴っている BGM の名前（home_bgm などは get_bgm_scene で選ばれた曲）
	public static string home_bgm = OHDefines.BGM_HOME;
	public static string battle_bgm = OHDefines.BGM_ZAKO;
	public static string battle_bgm_for_boss = OHDefines.BGM_BOSS;

	#endregion

	#region 設定（update_setting で送る）

	public static int text_speed;
	public static int quality_3d;
	public static int quality_animation;
	public static int push_notification;
	public static int play_movie;
	public static int auto_battle;
	public static int battle_effect;

	#endregion

	#region ユーザー

	// "" なら未登録（create_id から）
	public static string userid = "";
	public static string usertoken = "";
	public static string nickname = "";
	public static string contact_id = "";
	public static string friend_id = "";
	public static int rank;
	public static int exp;
	public static int gold;
	public static int diamond;
	public static int now_act;
	public static int max_act;
	public static int act_recover_date;
	public static int savior_max_num;
	public static int item_max_num;
	public static int friend_max_num;
	// プレゼントボックスに一度に持てる数
	public static int present_max_num = 100;
	public static int present_overflowdisped;
	public static int deck_id = 1;
	public static int deck_id_tmp;
	public static int legalver;
	public static int lastnews;
	public static string today;
	// 0:起動 1:ダウンロード中 2:ダウンロード済み 3:ニックネーム登録 4:チュートリアル 5:チュートリアル未了 6:通常 7:ホーム表示済み
	public static int gamestatus;
	public static bool isTutorial;
	public static bool isLoginCheck;
	public static bool dlSavior7Flag;
	public static int tutorialid;
	public static int tutorialState;
	public static int tutorialleader;
	public static List<Hashtable> favorite_savior_id = new List<Hashtable>();
	public static List<long> prisoner_savior_id = new List<long>();
	public static int sort_no;
	public static int sort_desc;
	public static int[] sort_filter = new int[5];
	public static int lasthomelink;
	public static long nexthomelinktime;
	public static bool infoFirstOpenFlag;
	public static Hashtable memorialAreaData;
	public static int SelectHelp;
	public static string FadeMode;
	// ステージ一覧のスクロール位置（StageValueSet が 0 なら未設定）
	public static float StageValue;
	public static int StageValueSet;

	// 起動の段階を変える
	public static void GotoManager(int status)
	{
		// Only records the status; no scene change happens here.
		gamestatus = status;
	}

	#endregion

	#region クエストとバトル

	public static int quest_id;
	public static int quest_num;
	public static int stage_id;
	public static int stage_num;
	public static int area_id;
	public static int area_num;
	// バトルの開始ウェーブ（1から。チュートリアルとデバッグのバトルはこのまま始まる）
	public static int wave_num = 1;
	public static Hashtable quest_data;
	public static string quest_type_api;
	public static bool isTowerQuest;
	public static bool isRetry;
	public static Hashtable finish_quest;
	public static Hashtable eventData;
	public static Hashtable helperSavior;
	public static List<Hashtable> item_data;
	public static List<Hashtable> savior_data;
	public static int prisoner_id;
	public static int user_savior_id;
	// BattleStory が順に読むシナリオ（読む物が無ければ空）
	public static List<int> scenario = new List<int>();
	// ストーリーやムービーの後に戻るシーン（OHDefines.ret_scene_name の番号）
	public static int ret_story;
	public static string movie;
	public static bool moviePortrait;

	// エスペランサ（tower_stage_mst の期間）の開催中か
	public static bool IsActTowerQuest()
	{
		// Compares Unix seconds strictly, so the exact start and end seconds do not count. It
		// returns at the first open stage, and no rows gives false.
		long now = UnixTime.Now();
		foreach (Hashtable stage in GetSql("tower_stage_mst"))
		{
			if (now > Convert.ToInt64(stage["start_date"]) && now < Convert.ToInt64(stage["end_date"]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Parallel arrays: the same index pairs a stat with its bonus key (ap with spUp, agl with
	/// spdUp), so both must keep the same length and order.
	/// </summary>
	static readonly string[] STATUS = { "hp", "ap", "atk", "def", "agl", "vit", "mnd", "str", "con", "dex", "int" };
	static readonly string[] STATUS_UP = { "hpUp", "spUp", "atkUp", "defUp", "spdUp", "vitUp", "mndUp", "strUp", "conUp", "dexUp", "intUp" };

	// ステータスを補正した複製。accessory と flag がともに true のときだけ、装備中のアクセサリ（get_accessory）の効果を SaviorFunction.EquipmentRevisionStatus で足す。
	// 一覧・結果は (false, true)、パーティ・詳細は (true, true)、装備画面は枠がアクセサリを足すので (true, false)
	public static Hashtable SaviorRevisionStatus(Hashtable savior, bool accessory = true, bool flag = true)
	{
		// Works on a shallow clone, so the caller's top-level values stay unchanged. A savior
		// without user_savior_id is returned unmodified.
		Hashtable hash = (Hashtable)savior.Clone();
		if (!accessory || !flag || savior["user_savior_id"] == null)
		{
			return hash;
		}
		foreach (Hashtable equip in Read("get_accessory", "ref = 0 and user_savior_id = ?", null, 0, 0, savior["user_savior_id"]))
		{
			// Receives the running hash, so each accessory sees stats already raised by the
			// earlier ones.
			Hashtable up = SaviorFunction.EquipmentRevisionStatus(equip, hash);
			for (int i = 0; i < STATUS.Length; i++)
			{
				if (hash.ContainsKey(STATUS[i]))
				{
					// Truncated to int after each addition; for example, atk 100 with atkUp 12.5
					// gives 112. A missing bonus converts from null to 0.
					hash[STATUS[i]] = (int)(Convert.ToSingle(hash[STATUS[i]]) + Convert.ToSingle(up[STATUS_UP[i]]));
				}
			}
		}
		return hash;
	}

	#endregion

	#region 型

	public static class UnixTime
	{
		static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long Now()
		{
			// Whole seconds since 1970 UTC, truncated toward zero.
			return (long)(DateTime.UtcNow - EPOCH).TotalSeconds;
		}

		public static DateTime FromUnixTime(long unixTime)
		{
			// Converted to the device's local time zone.
			return EPOCH.AddSeconds(unixTime).ToLocalTime();
		}
	}

	// チュートリアルの場面の受け渡し（tutorialState）。Battle は 2～5 を、ChangeSavior は 12, 13 を数で書く。
	// TutorialSceneController が書く値を ChangeGatya が別の名前で待つものは同じ値
	public enum TutorialState
	{
		UnknownError = 1,
		Wave1 = 2,
		Wave2 = 3,
		Wave3 = 4,
		Completed = 5,
		GatyaTop = 6,
		SummonProgress = 7,
		/// <summary>
		/// Aliases share values, so turning 7 back into a name may give either SummonProgress or
		/// GatyaSummonStart.
		/// </summary>
		GatyaSummonStart = SummonProgress,
		GatyaSummonEnd = 8,
		ScoutTop = 9,
		GatyaScoutStart = ScoutTop,
		GatyaScoutEnd = 10,
		GatyaSaviorTop = GatyaScoutEnd,
		SaviorTop = 11,
		PartyStart = 12,
		PartyEnd = 13,
	}

	// get_friend の status 列
	public enum FriendState
	{
		Approve = 1,
	}

	#endregion
}
