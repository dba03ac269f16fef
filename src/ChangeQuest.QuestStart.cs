/*
 * Builds the party and item lists for a battle from the local tables and the selected deck, checks
 * EN and can spend diamonds to refill it, then syncs every deck with the server. It also checks
 * the master data version, calls the quest start API, and reshapes the returned battle data per
 * wave. The result is saved as one JSON string in PlayerPrefs before fading into battle.
 * QuestStart communicates only through GameManager statics (item_data, savior_data, quest_data,
 * quest_id and the EN and diamond counters) and the component fields deck_num and helper_data.
 * OnSelQuest sets quest_num and quest_id for the chosen quest, then routes it to scenario playback
 * or to party selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class ChangeQuest : MonoBehaviour
{
    /// <summary>
    /// startApi names the server call made near the end, and its two known values choose which
    /// master table supplies the EN cost. On every failure path the coroutine shows a dialog or
    /// system error and stops with yield break, which can leave the GameManager lists partly
    /// filled.
    /// </summary>
    public IEnumerator QuestStart(string startApi = "start_quest")
    {
        // The list is rebuilt on each call, so a repeated start never appends to items from an
        // earlier attempt.
        GameManager.item_data = new List<Hashtable>();
        ItemPartyPanel ip = GetComponent<ItemPartyPanel>();
        List<Hashtable> lhp = ip.ItemDataList;

        if (lhp != null)
        {
            foreach (Hashtable ht in lhp)
            {
                if (ht != null)
                {
                    // Hashtable.Clone is a shallow copy, so capping num and removing keys below
                    // leave the panel's own rows untouched, while nested values are still shared.
                    Hashtable htv = (Hashtable)ht.Clone();

                    //max_bringが現在の所持数を超えていたら現在の所持数にする
                    if((int)htv["max_bring"] < (int)htv["num"])
                    {
                        // The bring count is capped at max_bring; for example num 5 with max_bring
                        // 3 stores num 3, and num 2 with max_bring 3 is left at 2.
                        htv["num"] = (int)htv["max_bring"];
                    }

                    // These two entries are dropped from the copy, because the copy ends up in
                    // item_data, which is JSON-encoded into the saved battle data.
                    htv.Remove("GameObject");
                    htv.Remove("checkkey");
                    GameManager.item_data.Add(htv);
                }
            }
        }

        // Each deck row carries a 1-based disp_order, a user_savior_id and a member_type, and
        // every row is read in the loops below.
        List<Hashtable> deck = GameManager.GetSql("get_deck", "deck_id=" + deck_num, null);

        GameManager.savior_data = new List<Hashtable>();

        if(helper_data != null)//サポメンのヘッダー情報があったら
        {

            // When a helper is present, slot 4 (zero-based order 3) must exist so the main loop
            // can put the helper there. A deck holding only disp_order 1 to 3 therefore gets a
            // placeholder row with user_savior_id 0.
            bool isnum4 = false;
            foreach (Hashtable ht in deck)
            {
                // disp_order is 1-based, so disp_order 4 becomes order 3, the slot the helper
                // takes.
                int order = (int)ht["disp_order"]-1;//ズレを修正（デイリー表示のため（savior.cs））
                if (order == 3)
                {
                    isnum4 = true;
                    break;
                }
            }
            if (!isnum4)
            {
                Hashtable emptyMember = new Hashtable();
                emptyMember["disp_order"] = 4;
                emptyMember["user_savior_id"] = 0;
                deck.Add(emptyMember);
            }
        }


        int leaderID = -1;
        foreach (Hashtable ht in deck)
        {
            // Order 3 goes to the helper only when helper_data is set; otherwise it is read from
            // the tables like any other slot.
            int order = (int)ht["disp_order"] - 1;//ズレを修正（デイリー表示のため（savior.cs））
            print("savior QuestStart:order=" + order);
            int user_savior_id = (int)ht["user_savior_id"];
            Hashtable data;
            if (order == 3 && helper_data != null)
            {
                user_savior_id = (int)helper_data["user_savior_id"];
                // data refers to helper_data itself rather than a copy, so the supporter flag and
                // every field written below also change helper_data.
                data = helper_data;
                data["supporter"] = true;
            }
            else
            {

                // A deck row whose savior has no table row counts as a system error and ends the
                // whole start.
                List<Hashtable> lh = GameManager.GetSql("get_savior", "user_savior_id=" + user_savior_id, null);
                if (lh.Count < 1)
                {
                    GameManager.SystemError();
                    yield break;
                }
                data = lh[0];

                //捕虜なら出撃できない
                if ((int)data["prisoner"] == 1)
                {
                    // One captured savior in the deck cancels the start for the whole party.
                    ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                    StartCoroutine(dlg.Show("捕虜は出撃できません", "了解", string.Empty, null, (btnid) => { }));
                    yield break;
                }

                data["supporter"] = false;
                // member_type comes from the deck row, not from the savior row; a value of 1 marks
                // the leader.
                data["member_type"] = ht["member_type"];//3のときはサポメンの場合ある
                if ((int)data["member_type"] == 1)
                {//リーダーであったらリーダーIDを取得しておく
                    // leaderID keeps the leader's savior_id and stays -1 if no row has member_type
                    // 1, which is checked after the loop.
                    leaderID = (int)data["savior_id"];
                }
                Hashtable l_i = new Hashtable();
                lh = GameManager.GetSql("get_accessory", "user_savior_id=" + user_savior_id, null);
                if (lh.Count > 0)
                {
                    // Keys start at "1" and rise only for accessories found in accessory_mst, so
                    // numbering stays contiguous; three accessories where the second has no master
                    // row give keys "1" and "2".
                    int an = 1;
                    foreach (Hashtable ht2 in lh)
                    {
                        List<Hashtable> la = new List<Hashtable>();
                        la = GameManager.GetSql("accessory_mst", "accessory_id=" + (int)ht2["accessory_id"], null);
                        if (la.Count > 0)
                        {
                            l_i[an.ToString()] = la[0];
                            an++;
                        }
                    }

                }
                data["accessory_data"] = l_i;
                print("QuestStart:accessory_data=" + Json.Encode(l_i));
            }
            // disp_order is stored 1-based again, so the helper or placeholder slot is written as
            // 4.
            data["disp_order"] = order + 1;

            // data must hold a savior_mst table, and these master fields are copied flat onto data
            // so readers of savior_data need no nested lookup.
            Hashtable svmst = (Hashtable)data["savior_mst"];
            data["savior_name"] = svmst["savior_name"];
            data["hurt_resistance"] = svmst["hurt_resistance"];
            data["madness_resistance"] = svmst["madness_resistance"];
            data["palsy_resistance"] = svmst["palsy_resistance"];
            data["curse_resistance"] = svmst["curse_resistance"];
            data["status_resistance"] = svmst["status_resistance"];
            data["exp_bonus"] = svmst["exp_bonus"];
            data["resource_battle_body_id"] = svmst["resource_battle_body_id"];
            data["resource_hair_id"] = svmst["resource_hair_id"];
            data["resource_head_id"] = svmst["resource_head_id"];
            data["resource_face_id"] = svmst["resource_face_id"];
            data["face_motion_id"] = svmst["face_motion_id"];
            data["win_motion_gorgeous_id"] = svmst["win_motion_gorgeous_id"];
            data["win_camera_motion_id"] = svmst["win_camera_motion_id"];
            data["move_effect_id"] = svmst["move_effect_id"];
            data["awake_effect_id"] = svmst["awake_effect_id"];


            Hashtable skill_data = new Hashtable();

            print("QuestStart:skill_data.type" + data["skill_data"].GetType().Name);

            // Only a list-shaped skill_data is converted; if it is already a Hashtable it is kept
            // as is.
            if (!data["skill_data"].GetType().Name.StartsWith("Hashtable"))
            {
                // The skill list becomes a Hashtable keyed "1", "2" and so on, and nested
                // proc_data and learn_data lists are re-keyed the same way; a two-skill list
                // yields keys "1" and "2".
                for (int i1 = 0; i1 < ((List<object>)data["skill_data"]).Count; i1++)
                {
                    Hashtable skill = (Hashtable)((List<object>)data["skill_data"])[i1];
                    skill_data[(i1 + 1).ToString()] = skill;
                    // mst starts as the same object as skill, so the conversions below change the
                    // skill already stored in skill_data.
                    Hashtable mst = skill;
                    if (mst.ContainsKey("active_skill_mst") && ((Hashtable)mst["active_skill_mst"]).ContainsKey("proc_data"))
                    {
                        List<object> lh = (List<object>)((Hashtable)mst["active_skill_mst"])["proc_data"];
                        Hashtable proc_data = new Hashtable();
                        for (int i2 = 0; i2 < lh.Count; i2++)
                        {
                            proc_data[(i2 + 1).ToString()] = lh[i2];
                        }
                        ((Hashtable)skill["active_skill_mst"])["proc_data"] = proc_data;
                    }
                    if (mst.ContainsKey("passive_skill_mst") && ((Hashtable)mst["passive_skill_mst"]).ContainsKey("proc_data"))
                    {
                        List<object> lh = (List<object>)((Hashtable)mst["passive_skill_mst"])["proc_data"];
                        Hashtable proc_data = new Hashtable();
                        for (int i2 = 0; i2 < lh.Count; i2++)
                        {
                            proc_data[(i2 + 1).ToString()] = lh[i2];
                        }
                        ((Hashtable)skill["passive_skill_mst"])["proc_data"] = proc_data;

                    }
                    if (skill.ContainsKey("dress_skill_mst"))
                    {
                        // mst now points at the dress skill; only its passive proc_data and its
                        // learn_data are converted.
                        mst = (Hashtable)skill["dress_skill_mst"];
                        if (mst.ContainsKey("passive_skill_mst") && ((Hashtable)mst["passive_skill_mst"]).ContainsKey("proc_data"))
                        {
                            List<object> lh = (List<object>)((Hashtable)mst["passive_skill_mst"])["proc_data"];
                            Hashtable proc_data = new Hashtable();
                            for (int i2 = 0; i2 < lh.Count; i2++)
                            {
                                proc_data[(i2 + 1).ToString()] = lh[i2];
                            }
                            ((Hashtable)((Hashtable)skill["dress_skill_mst"])["passive_skill_mst"])["proc_data"] = proc_data;
                        }
                        if (mst.ContainsKey("learn_data"))
                        {
                            List<object> lh = (List<object>)mst["learn_data"];
                            Hashtable learn_data = new Hashtable();
                            for (int i2 = 0; i2 < lh.Count; i2++)
                            {
                                learn_data[(i2 + 1).ToString()] = lh[i2];
                            }
                            ((Hashtable)skill["dress_skill_mst"])["learn_data"] = learn_data;
                        }
                    }
                    if (skill.ContainsKey("weapon_skill_mst"))
                    {
                        // For the weapon skill, only the active proc_data and the learn_data are
                        // converted.
                        mst = (Hashtable)skill["weapon_skill_mst"];


                        if (mst.ContainsKey("active_skill_mst") && ((Hashtable)mst["active_skill_mst"]).ContainsKey("proc_data"))
                        {
                            List<object> lh = (List<object>)((Hashtable)mst["active_skill_mst"])["proc_data"];
                            Hashtable proc_data = new Hashtable();
                            for (int i2 = 0; i2 < lh.Count; i2++)
                            {
                                proc_data[(i2 + 1).ToString()] = lh[i2];
                            }
                            ((Hashtable)((Hashtable)skill["weapon_skill_mst"])["active_skill_mst"])["proc_data"] = proc_data;
                        }
                        if (mst.ContainsKey("learn_data"))
                        {
                            List<object> lh = (List<object>)mst["learn_data"];
                            Hashtable learn_data = new Hashtable();
                            for (int i2 = 0; i2 < lh.Count; i2++)
                            {
                                learn_data[(i2 + 1).ToString()] = lh[i2];
                            }
                            ((Hashtable)skill["weapon_skill_mst"])["learn_data"] = learn_data;

                        }
                    }
                }
                // skill_data is replaced only when a list was converted above.
                data["skill_data"] = skill_data;
            }
            GameManager.savior_data.Add(data);
        }
        // A party without a leader is refused, even though savior_data has already been filled.
        if (leaderID == -1)
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            StartCoroutine(dlg.Show("リーダーが居ません", "了解", string.Empty, null, (btnid) => { }));
            yield break;
        }

        print("Battle savior_data=" + Json.Encode(GameManager.savior_data));
        Hashtable req = new Hashtable();
        Hashtable res = null;
        // req is the body of the start API call made after the deck and version checks.
        req["quest_id"] = GameManager.quest_id;

        if (GameManager.prisoner_id != 0)//捕虜の救助
        {
            // A nonzero prisoner_id asks the server to release that savior as part of this quest.
            req["release_user_savior_id"] = GameManager.prisoner_id;
        }
        if (helper_data == null)
        {
            req["quest_supporter"] = false;
            req["supporter_user_id"] = 0;
        }
        else
        {
            int sui = (int)helper_data["user_id"];
            req["supporter_user_id"] = sui;
            // quest_supporter is true only when the helper's user_id is 0; any other helper user
            // sends false along with its id.
            req["quest_supporter"] = (sui == 0);
        }

        Connecting con = GameManager.GetConnecting();

        string battle_reg = PlayerPrefs.GetString(OHDefines.BATTLE_DATA_KEY);
        // Leftover battle data from an earlier run is cleared so it cannot be mistaken for this
        // run before the new value is saved at the end.
        if (!string.IsNullOrEmpty(battle_reg))//万が一データが残ってたら
        {
            PlayerPrefs.DeleteKey(OHDefines.BATTLE_DATA_KEY);
        }
        // 選択セーバーの台詞「いくぞ」
        if(leaderID > 0)
        {
            // The leader's voice index is savior_id minus 1, and the coroutine waits until
            // playback finishes before going on.
            GameManager.playVoice(leaderID - 1, 1, 0);

            yield return new WaitWhile(() => { return !GameManager.mpVce.isDone(); });
        }

        //必要EN取得
        Hashtable hta = new Hashtable();
        // For any other startApi, hta stays an empty table; Convert.ToInt32 of the missing dec_act
        // gives 0, so no EN is required.
        if (startApi == "start_quest")
        {
            hta = GameManager.GetSqlOne("quest_mst", "quest_id = " + GameManager.quest_id);
        }
        else if (startApi == "start_tower_quest")
        {
            hta = GameManager.GetSqlOne("tower_quest_mst", "quest_id = " + GameManager.quest_id);
        }

        if (hta != null)
        {
            int dec_act = Convert.ToInt32(hta["dec_act"]);
            // When EN is short, a cost above max_act cannot be met even by a full refill, so the
            // start is refused.
            if (GameManager.now_act < dec_act)
            {
                GameManager.ShowConnecting(false);

                if (GameManager.max_act < dec_act)
                {
                    GameManager.ErrorDialog(this, transform, "ENが不足しています。\nこのクエストは開始できません。", "閉じる");
                    yield break;
                }
                //▼全回復
                hta = GameManager.GetSqlOne("define_mst", "id = 4");
                if (hta == null)
                {
                    GameManager.SystemError();
                    yield break;
                }
                int needdiamonds = (int)hta["value"];
                int resd = -1;
                // With too few diamonds, a result of 0 from the dialog moves to the Shop scene;
                // either choice ends the start.
                if (GameManager.diamond < needdiamonds)
                {
                    yield return StartCoroutine(GameManager.ErrorDialogCo(this, transform, "ENが不足しています。\nダイヤを" + needdiamonds + "個消費し\nENを全回復しますか", "ダイヤを購入", "いいえ", null, (r) => { resd = r; }));
                    if (resd == 0)
                    {
                        GameManager.SetBack();
                        LoadingLevel.Execution("Shop");
                    }
                    yield break;
                }
                else
                {
                    yield return StartCoroutine(GameManager.ErrorDialogCo(this, transform, "ENが不足しています。\nダイヤを" + needdiamonds + "個消費し\nENを全回復しますか", "はい", "いいえ", null, (r) => { resd = r; }));
                    // With enough diamonds, only a result of 0 goes on to the refill request.
                    if (resd != 0)
                    {
                        yield break;
                    }
                }
                List<string> ls = new List<string>();
                con = GameManager.GetConnecting();

                Hashtable resh = null;
                // recover_act must answer with success true; the returned now_act, max_act and
                // diamond then replace the local counters.
                yield return StartCoroutine(con.Ajax("recover_act", null, (r) => { resh = r; }));
                if (resh == null || !resh.ContainsKey("success") || !(bool)resh["success"])
                {
                    GameManager.ShowConnecting(false);
                    GameManager.ErrorDialog(this, transform, "全回復が出来ませんでした。", "閉じる");
                    yield break;
                }
                GameManager.now_act = Convert.ToInt32(resh["now_act"]);
                GameManager.max_act = Convert.ToInt32(resh["max_act"]);
                GameManager.diamond = Convert.ToInt32(resh["diamond"]);
            }
        }

        // update_deck receives every deck row with ref 0, ordered by deck and slot, plus the
        // selected deck id.
        Hashtable req2 = new Hashtable();
        req2["user_id"] = GameManager.userid;
        req2["select_deck_id"] = deck_num;
        req2["deck_data"] = new List<Hashtable>();
        List<Hashtable> getDeck  = GameManager.GetSql("get_deck", "ref = 0", "order by deck_id,disp_order");
        // deck_id is set before update_deck answers, so it keeps the new value even if the request
        // fails.
        GameManager.deck_id = deck_num;
        foreach (Hashtable row in getDeck)
        {
            Hashtable tmpData = new Hashtable();
            tmpData["deck_id"] = row["deck_id"];
            tmpData["user_savior_id"] = row["user_savior_id"];
            tmpData["member_type"] = row["member_type"];
            tmpData["disp_order"] = row["disp_order"];
            ((List<Hashtable>)req2["deck_data"]).Add(tmpData);
        }
        yield return StartCoroutine(con.Ajax("update_deck", req2, (r) => { res = r; }));
        if (!(bool)res["success"])
        {
            GameManager.ShowConnecting(false);
            GameManager.ErrorDialog(this, transform, ((Hashtable)res["error_data"])["userMessage"] + "\n" + ((Hashtable)res["error_data"])["developerMessage"], "ＯＫ");
            yield break;
        }

        //▲
        yield return StartCoroutine(GameManager.CheckMasterVer(this));
        // If the version check flags a required reboot, the start is dropped and control returns
        // to the CheckOBB scene with downloaded reset.
        if (GameManager.needreboot)
        {
            GameManager.ShowConnecting(false);

            yield return StartCoroutine(GameManager.ErrorDialogCo(this, null, "ゲーム情報が更新されました。\nクエスト開始を中止します。\nアプリを再起動して下さい。", "起動画面へ"));

            GameManager.downloaded = false;
            SceneManager.LoadScene("CheckOBB");
            yield break;
        }

        //▲
        yield return StartCoroutine(
            con.Ajax(startApi, req, (r) => { res = r; }));
        // A failed start shows both the user message and the developer message from error_data.
        if (!(bool)res["success"])
        {
            GameManager.ShowConnecting(false);
            GameManager.ErrorDialog(this, transform, ((Hashtable)res["error_data"])["userMessage"] + "\n" + ((Hashtable)res["error_data"])["developerMessage"], "ＯＫ");
            yield break;
        }
        // The response is merged into quest_data apart from three bookkeeping keys; quest_data is
        // not cleared here, so older keys that the response lacks stay in place.
        foreach (string key in res.Keys)
        {
            if (key.Equals("success") || key.Equals("mstlist_version") || key.Equals("connect_key"))
            {
                continue;
            }
            GameManager.quest_data[key] = res[key];
        }

        // ret_story 6 and 7 are set by OnSelQuest for scenario-only quest types; those flows
        // discard battle_data and end without saving or fading.
        if (GameManager.ret_story == 6 || GameManager.ret_story == 7)//call_quest、エキストラクエストからの遷移
        {
            GameManager.quest_data.Remove("battle_data");
            yield break;
        }

        Hashtable htq;
        // The table is chosen by isTowerQuest, not by startApi.
        if (!GameManager.isTowerQuest)
        {
            htq = GameManager.GetSqlOne("quest_mst", "quest_id = " + GameManager.quest_id);
        }
        else
        {
            htq = GameManager.GetSqlOne("tower_quest_mst", "quest_id = " + GameManager.quest_id);
        }

        // battle_data arrives under server keys and is rebuilt below into alt_btl, keyed by wave
        // number.
        Hashtable btl = (Hashtable)GameManager.quest_data["battle_data"];
        Hashtable alt_btl = new Hashtable();


        foreach (string sk in btl.Keys)
        {
            foreach (string sk2 in ((Hashtable)((Hashtable)btl[sk])["monster_data"]).Keys)
            {
                // Integer coordinates are turned into Single so later readers see one type; values
                // of other types are left unchanged. getaway is reset to false for every monster.
                if (((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_x"].GetType().Name.StartsWith("Int"))
                {//なぜかint変換エラーが時々出るので
                    ((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_x"] = (Single)(int)((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_x"];
                }
                if (((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_y"].GetType().Name.StartsWith("Int"))
                {
                    ((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_y"] = (Single)(int)((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_y"];
                }
                if (((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_z"].GetType().Name.StartsWith("Int"))
                {
                    ((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_z"] = (Single)(int)((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["axis_z"];
                }
                ((Hashtable)((Hashtable)((Hashtable)btl[sk])["monster_data"])[sk2])["getaway"] = false;
            }


            int wave = (int)((Hashtable)btl[sk])["wave"];


            // The first pass turns wave_scenario_data from a Hashtable into a list. On later
            // passes the value is already a list, so the cast throws and the empty catch keeps the
            // list.
            try
            {
                htq["wave_scenario_data"] = GameManager.HashToListObject((Hashtable)htq["wave_scenario_data"]);
            }catch{
            }

            // The first scenario entry whose wave matches supplies win_performance and stage_type;
            // when none matches, both are left unset.
            foreach(object ww in (List<object>)htq["wave_scenario_data"])
            {
                Hashtable wave_scenario = (Hashtable)ww;
                if ((int)wave_scenario["wave"] == wave)
                {
                    ((Hashtable)btl[sk])["win_performance"] = wave_scenario["win_performance"];
                    ((Hashtable)btl[sk])["stage_type"] = wave_scenario["stage_type"];
                    break;
                }
            }
            // A battle entry with wave 2 is stored under "2"; two entries with the same wave leave
            // only the later one.
            alt_btl[wave.ToString()] = btl[sk];
        }

        GameManager.quest_data["battle_data"] = alt_btl;

        // Battle always begins at wave 1.
        GameManager.wave_num = 1;

        Hashtable reg = new Hashtable();
        reg["quest_data"] = GameManager.quest_data;
        reg["savior_data"] = GameManager.savior_data;
        reg["item_data"] = GameManager.item_data;
        // The quest, party and items are saved together under the same key cleared earlier.
        PlayerPrefs.SetString(OHDefines.BATTLE_DATA_KEY, Json.Encode(reg));

        FadeScript fs = GetComponent<FadeScript>();
        // The battle fade runs only after the save has finished.
        fs.FadeBattle();
    }

    /// <summary>
    /// num is the quest's idx within GameManager.stage_id. Quests with a before scenario play it
    /// directly (types 2 and 3) or through the BattleStory scene when it has no status; the rest go
    /// to party selection.
    /// </summary>
    public void OnSelQuest(int num)
    {
        isReturnQuest = false;

        GameManager.quest_num = num;
        List<Hashtable> ls = GameManager.GetSql("quest_mst", "idx=" + num + " and stage_id=" + GameManager.stage_id, null);
        if (ls.Count < 1)
        {
            GameManager.SystemError();
            return;
        }
        GameManager.quest_id = (int)ls[0]["quest_id"];

        // Quests with no before scenario skip every branch below and open party selection.
        if ((int)ls[0]["before_scenario_id"] > 0)
        {
            int scenario_id = (int)ls[0]["before_scenario_id"];

            Hashtable htq;
            // Type 2 plays only the before scenario under ret_story 6; a cleared quest (status 2)
            // just shows a dialog.
            if ((int)ls[0]["quest_type"] == 2)
            {
                htq = GameManager.GetSqlOne("get_quest", "quest_id = " + GameManager.quest_id);
                if (htq != null && htq.ContainsKey("status") && (int)htq["status"] == 2)
                {
                    ///クエストクリア済みの場合
                    GameManager.ErrorDialog(this, transform, "このクエストはクリア済みです", "閉じる");
                }
                else
                {
                    GameManager.scenario = new List<int>();
                    GameManager.scenario.Add(scenario_id);
                    GameManager.ret_story = 6;
                    StartCoroutine(ExecScenarioQuest());
                }
                return;
            }
            else if ((int)ls[0]["quest_type"] == 3)
            {
                // Type 3 also plays a movie and adds the after scenario when it is nonzero; before
                // 10 with after 0 gives scenario list [10].
                htq = GameManager.GetSqlOne("get_quest", "quest_id = " + GameManager.quest_id);
                if (htq != null && htq.ContainsKey("status") && (int)htq["status"] == 2)
                {
                    ///クエストクリア済みの場合
                    GameManager.ErrorDialog(this, transform, "このクエストはクリア済みです", "閉じる");
                }
                else
                {
                    GameManager.scenario = new List<int>();
                    GameManager.scenario.Add(scenario_id);
                    GameManager.moviePortrait = false;
                    GameManager.movie = Convert.ToString(ls[0]["movie_file"]);
                    scenario_id = Convert.ToInt32(ls[0]["after_scenario_id"]);
                    if (scenario_id != 0)
                    {
                        GameManager.scenario.Add(scenario_id);
                    }
                    GameManager.ret_story = 7;
                    StartCoroutine(ExecScenarioQuest());
                }
                return;
            }

            // For other types, a scenario with no row or no status is played in the BattleStory
            // scene, and control then returns to QuestSelParty; otherwise the code falls through
            // to party selection.
            Hashtable hta = GameManager.GetSqlOne("get_scenario", "scenario_id = " + scenario_id);//個別の異常を正常時にエラーdialogを回避
            if (hta == null || !hta.ContainsKey("status"))
            {
                GameManager.scenario = new List<int>();
                GameManager.scenario.Add(scenario_id);
                GameManager.ret_story = 1;
                GameManager.BackContents = "QuestSelParty";
                LoadingLevel.Execution("BattleStory");
                return;
            }
        }
        // Reached for quests without a before scenario, or when the scenario row already has a
        // status.
        BattlePartySelectPage();
    }
}
