/*
 * Loads a user's data at login. Execution copies the get_user fields and settings into
 * GameManager, then ExecutionAPIs calls DlApi for each listed user table in order, showing
 * progress before each call and 1 at the end. When a call reports a master update and
 * downloadDatas is given, DlMaster runs and the same API is called once more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ユーザーデータの読み込み。get_user の結果（ゲーム設定を含む）を GameManager に入れ、ユーザーテーブルを DlApi で取り直す。
// DlApi がマスターの更新を知らせたら、マスターを読み直してからもう一度取得する。
public static class UserDataLoader
{
	// ログイン時に読み込むユーザーテーブル（画面が GameManager.GetSql で読むもの）
	static readonly string[] USER_APIS = {
		"get_savior", "get_deck", "get_item", "get_accessory", "get_mix_material", "get_awake_material",
		"get_summon_material", "get_savior_dictionary", "get_presentbox", "get_friend",
		"get_area", "get_stage", "get_quest", "get_scenario", "get_bgm", "get_bgm_scene", "get_tower_quest",
	};

	public static IEnumerator Execution(LoadingLevelTips2 progress, Connecting connect, DownloadDatas downloadDatas, Hashtable user)
	{
		// The casts need each value boxed as exactly int or string; any other type throws
		// InvalidCastException.
		if (user != null)
		{
			GameManager.nickname = (string)user["nickname"];
			GameManager.rank = (int)user["rank"];
			GameManager.exp = (int)user["exp"];
			GameManager.gold = (int)user["gold"];
			GameManager.diamond = (int)user["diamond"];
			GameManager.contact_id = (string)user["contact_id"];
			GameManager.now_act = (int)user["now_act"];
			GameManager.max_act = (int)user["max_act"];
			GameManager.act_recover_date = (int)user["act_recover_date"];
			GameManager.savior_max_num = (int)user["savior_max_num"];
			GameManager.item_max_num = (int)user["item_max_num"];
			GameManager.friend_max_num = (int)user["friend_max_num"];
			GameManager.friend_id = (string)user["friend_id"];
			GameManager.deck_id = (int)user["deck_id"];
			PlayerPrefs.SetString(OHDefines.FRIEND_ID, GameManager.friend_id);
			// ゲーム設定（update_setting で保存した値）
			GameManager.volume_bgm = (int)user["bgm"];
			GameManager.volume_se = (int)user["se"];
			GameManager.volume_voice = (int)user["voice"];
			GameManager.text_speed = (int)user["text_speed"];
			GameManager.quality_3d = (int)user["quality_3d"];
			GameManager.quality_animation = (int)user["quality_animation"];
			GameManager.push_notification = (int)user["push_notification"];
			GameManager.play_movie = (int)user["play_movie"];
			GameManager.auto_battle = (int)user["auto_battle"];
			GameManager.battle_effect = (int)user["battle_effect"];
		}
		// Passes a copy of the array, so the callee gets its own list.
		yield return ExecutionAPIs(progress, connect, downloadDatas, new List<string>(USER_APIS));
	}

	public static IEnumerator ExecutionAPIs(LoadingLevelTips2 progress, Connecting connect, DownloadDatas downloadDatas, List<string> apiNames)
	{
		for (int i = 0; i < apiNames.Count; i++)
		{
			if (progress != null)
			{
				// Shown before each call; with the 17 user APIs the second call shows 1/17, about
				// 0.06.
				progress.showProgressbar((float)i / apiNames.Count);
			}
			bool master = false;
			yield return connect.StartCoroutine(connect.DlApi(apiNames[i], null, r => master = r));
			// Without downloadDatas the update notice is ignored and the loop moves on.
			if (master && downloadDatas != null)
			{
				yield return downloadDatas.StartCoroutine(downloadDatas.DlMaster());
				// The retry passes no callback, so a second update notice is not acted on.
				yield return connect.StartCoroutine(connect.DlApi(apiNames[i], null, null));
			}
		}
		if (progress != null)
		{
			progress.showProgressbar(1f);
		}
	}
}
