/*
 * Builds and drives the achievement screen's three tabs (daily missions, achievements, received
 * rewards) and the entry into the savior dictionary, all inside the partial ChangeDataBase.
 * getAchievementList fetches the daily-mission list and then the achievement list, runs
 * checkNewAchievement on each to sort it and set that tab's "new" marker, and finally renders tab
 * 0 through setAchievementList. setAchievementList rebuilds the rows for whichever tab
 * achievementSelectTabIndex names, so that field must be set before it runs.
 * setupAchievementItemButton wires each row's button; its claim callback posts the reward, marks
 * the cached entry as received and re-renders. The cached lists, the tab index,
 * chackedAchievementIds and the comma-separated id string in PlayerPrefs are the state these
 * methods share, while the savior pages chain a server fetch, a savior list and a per-savior unit
 * list through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// データベース照会画面スクリプト
// ChangeDataBase.cs
public partial class ChangeDataBase : OHBehaviour
{
    /// <summary>
    /// Configures one row's action button from its status: 0 shows progress and disables it, 1
    /// makes it a claim button, 2 shows it as already received and disables it. Example: status 0
    /// with currentNum 3 and achievementValue 5 labels the button "3/5". If the button, its Button
    /// component or its label is missing, it returns early and the prefab's look stays as it was.
    /// </summary>
    private void setupAchievementItemButton(int achievementId, int status, int currentNum, int achievementValue, GameObject obj)
    {
        Debug.Log("setupAchievementItemButton->");

        var okBtn = obj.FindDeep("OkBtn");
        if (okBtn == null)
        {
            Debug.Log("#01");
            return;
        }

        var button = okBtn.GetComponent<Button>();
        if (button == null)
        {
            Debug.Log("#02");
            return;
        }
        var okBtnTxt = okBtn.FindDeep("Text").GetComponent<Text>();
        if (okBtnTxt == null)
        {
            Debug.Log("#03");
            return;
        }

        Debug.Log(obj.name + " status=" + status);
        // Each branch recolors the label's Outline, so the label object must carry an Outline
        // component. A status outside 0 to 2 matches no branch and leaves both label and button
        // unchanged.
        switch (status)
        {
            case 0:
                okBtnTxt.text = currentNum + "/" + achievementValue;
                okBtnTxt.GetComponent<Outline>().effectColor = setColor(101, 100, 100);
                button.enabled = false;
                break;
            case 1:
                okBtnTxt.text = "受取る";
                okBtnTxt.GetComponent<Outline>().effectColor = setColor(0, 115, 155);
                button.enabled = true;
                // setAchievementList calls this on a freshly instantiated row, so each rebuild
                // starts from a button that has none of the listeners added here.
                button.onClick.AddListener(() =>
                {
                    // The reward text is read from the row at tap time, and it is what the reward
                    // dialog shows after a successful claim.
                    var reareUnit = obj.FindDeep("BonusTxt").GetComponent<Text>();
                    if (reareUnit == null)
                    {
                        Debug.Log("#03");
                        return;
                    }
                    Debug.Log("Hit " + obj.name + ": " + reareUnit.text + " Button!!");

                    // The request body is {"achievement_data": [{"achievement_id": id}]}, which
                    // holds one entry per tap even though the field is a list.
                    var achievementDataArray = new List<object>();
                    var achievementData = new Hashtable();
                    achievementData["achievement_id"] = achievementId;
                    achievementDataArray.Add(achievementData);

                    var req = new Hashtable();
                    req["achievement_data"] = achievementDataArray;
                    // The tab index is read at tap time, not when the button was wired. Tab 0
                    // claims through the daily-mission endpoint and any other tab through the
                    // achievement endpoint. Rows on tab 2 all have status 2, whose buttons are
                    // disabled, so in practice this means tab 0 or tab 1.
                    var api = (achievementSelectTabIndex == 0) ? "get_daily_mission_reward" : "get_achievement_reward";
                    GameManager.Ajax(api, req, (reqTemp, result) => {
                        print(api + "=" + Json.Encode(result));

                        // A claim needs both a 200 status and success true; anything else goes to
                        // the error dialog. The casts expect the decoded JSON to hold these as an
                        // int and a bool.
                        if ((int)result["status"] == 200 && (bool)result["success"])
                        {
                            var dataList = (List<object>)result["achievement_data"];
                            Debug.Log("->dataList.Count= " + dataList.Count);
                            // The server must echo exactly one entry. With zero or several, the
                            // callback ends with no reward, no list update and no dialog.
                            if (dataList.Count != 1)
                            {
                                return;
                            }
                            Debug.Log("<-achievement_id= " + achievementId + " == " + ((Hashtable)dataList[0])["achievement_id"]);
                            // The reward is applied only when the echoed id matches the tapped
                            // one; a mismatch also ends without any visible result.
                            if ((int)((Hashtable)dataList[0])["achievement_id"] == achievementId)
                            {
                                achievementReward((Hashtable)dataList[0]);

                                // FindIndex looks for the tapped id in the cached list of the
                                // current tab. A result of -1 means it is not there, and the cache
                                // is left unchanged.
                                var idx = -1;
                                if (achievementSelectTabIndex == 0)
                                {
                                    idx = FindIndex(ref dailyMissionDataList, achievementId);
                                }
                                else
                                {
                                    idx = FindIndex(ref achievementDataList, achievementId);
                                }
                                Debug.Log("IndexOf=" + idx);
                                if (idx > -1)
                                {
                                    // Setting the cached status to 2 and re-rendering moves the
                                    // entry off this tab and onto the received tab. The re-render
                                    // also destroys the row that holds this button, and that
                                    // happens before the dialog opens.
                                    if (achievementSelectTabIndex == 0)
                                    {
                                        ((Hashtable)dailyMissionDataList[idx])["status"] = 2;
                                        setAchievementList(ref dailyMissionDataList);
                                    }
                                    else
                                    {
                                        ((Hashtable)achievementDataList[idx])["status"] = 2;
                                        setAchievementList(ref achievementDataList);
                                    }
                                }

                                // 報酬ダイアログを表示
                                AchievementDialog1Page(reareUnit.text);
                            }
                        }
                        else
                        {
                            ErorrDialogPage(result);
                        }
                    });
                });

                break;
            case 2:
                okBtnTxt.text = "受取済";
                okBtnTxt.GetComponent<Outline>().effectColor = setColor(101, 100, 100);
                button.enabled = false;
                break;
        }
        // Status 1 keeps the prefab's sprite. Statuses 0 and 2 index achievementStatusImage by
        // status, so that array needs entries at those indices.
        if (status != 1)
        {
            okBtn.GetComponent<Image>().sprite = achievementStatusImage[status];
        }
        Debug.Log("<-setupAchievementItemButton:" + okBtnTxt.text);
    }

    /// <summary>
    /// Rebuilds the visible rows of the current tab from dataList. It destroys the old rows,
    /// reloads the ids already seen, and instantiates one row per shown entry, filled from the
    /// achievement_mst table. It then updates receiptBtn and saves the newly seen ids. Any
    /// exception is caught and logged, so a failure leaves the list partly built and skips the
    /// button and save steps.
    /// </summary>
    private void setAchievementList(ref List<object> dataList)
    {
        Debug.Log("<color='red'>setAchievementList-></color>");
        // receiptFlag turns on when any shown row is claimable, and checkNewAchievementFlag when
        // any shown id was unseen. chackedAchievementIdsCount remembers how many ids were already
        // stored, so that only later additions are appended when saving.
        bool receiptFlag = false;
        bool checkNewAchievementFlag = false;
        int chackedAchievementIdsCount = 0;
        try
        {
            int achievementIndex = 0;
            GameObject achievementListNodeObj = null;
            // Old rows are named AchievementListNode1, 2 and onward under the tab's scroll view,
            // where tab index + 1 picks scroll view 1 to 3. This loop deletes them in order and
            // stops at the first missing name. After the pre-increment the while condition is
            // always true, so the break is the only exit.
            do
            {
                achievementListNodeObj = GameObject.Find("AchievementListScrollView" + (achievementSelectTabIndex + 1) + "/AchievementListContent/AchievementListNode" + (++achievementIndex));
                if (achievementListNodeObj == null)
                {
                    break;
                }
                Debug.Log("Killed=" + achievementListNodeObj.name);
                Destroy(achievementListNodeObj);
            } while (achievementIndex > 0);

            // The stored value is a comma-separated id list; for example "1001,1002" becomes the
            // list ["1001","1002"] with a count of 2. An empty value sets the list to null, which
            // the row loop treats as nothing seen yet.
            string chackedAchievementId = PlayerPrefs.GetString(CHACKED_ACHIEVEMENT_ID);
            Debug.Log("setAchievementList:chackedAchievementId=" + chackedAchievementId);
            if (!string.IsNullOrEmpty(chackedAchievementId))
            {
                var chackedAchievementIdArray = chackedAchievementId.Split(',');
                if (chackedAchievementIdArray != null)
                {
                    chackedAchievementIds = new List<string>();
                    if (chackedAchievementIds == null)
                    {
                        throw new Exception();
                    }
                    Debug.Log("setAchievementList:chackedAchievementIds.Count=" + chackedAchievementIds.Count);
                    foreach (var val in chackedAchievementIdArray)
                    {
                        Debug.Log("setAchievementList:chackedAchievementId=" + val);
                        chackedAchievementIds.Add(val);
                    }
                    chackedAchievementIdsCount = chackedAchievementIds.Count;
                }
            }
            else
            {
                chackedAchievementIds = null;
            }

            // リスト数設定
            var listCount = ((dataList.Count <= ACHIEVEMENT_LIST_DATA_MAX) ? dataList.Count : ACHIEVEMENT_LIST_DATA_MAX);
            {
                // Without the content parent there is nowhere to place rows, so the method returns
                // before building anything.
                var parentObj = GameObject.Find("AchievementListScrollView" + (achievementSelectTabIndex + 1) + "/AchievementListContent");
                if (parentObj == null)
                {
                    Debug.Log("parent(AchievementListContent) is Null");
                    return;
                }

                // Numbering restarts at 1, so the new rows carry the names the destroy loop will
                // look for on the next rebuild.
                achievementIndex = 1;
                // At most ACHIEVEMENT_LIST_DATA_MAX entries are read, and the cap applies before
                // filtering. With 30 entries and a maximum of 20, only the first 20 are examined,
                // and any of those filtered out below leaves fewer rows.
                for (int i = 0; i < listCount; i++)
                {
                    Debug.Log("setAchievementList:for->" + i);
                    // A null entry stops the whole rebuild here, so receiptBtn and the saved ids
                    // are not updated.
                    Hashtable achievementData = (Hashtable)dataList[i];
                    if (achievementData == null)
                    {
                        Debug.Log("achievementData(" + i + ") is Null");
                        return;
                    }
                    // These casts expect the decoded values to be boxed ints; a different type
                    // throws and lands in the catch.
                    var achievementId = (int)achievementData["achievement_id"];
                    var currentNum = (int)achievementData["current_num"];
                    var status = (int)achievementData["status"];
                    // Tab 2 shows only received entries (status 2), while tabs 0 and 1 show only
                    // entries not yet received.
                    if ((achievementSelectTabIndex == 2 && status != 2) || (achievementSelectTabIndex != 2 && status == 2))
                    {
                        continue;
                    }

                    bool isNew = false;
                    // "New" is tracked only on tabs 0 and 1. An unseen id is added to
                    // chackedAchievementIds at once, so the row gets a badge now and the id is
                    // saved at the end of this pass; the next rebuild then no longer treats it as
                    // new.
                    if (achievementSelectTabIndex != 2)
                    {
                        // With nothing stored, the first shown id creates the list, and later ids
                        // in the same pass go through the Contains branch below.
                        if (chackedAchievementIds == null)
                        {
                            Debug.Log(achievementId + " is New(1)");
                            chackedAchievementIds = new List<string>();
                            if (chackedAchievementIds == null)
                            {
                                throw new Exception("chackedAchievementIds can not create");
                            }
                            chackedAchievementIds.Add(achievementId.ToString());
                            checkNewAchievementFlag = true;     // まだ見た事のない達成情報
                            isNew = true;
                        }
                        else
                        {
                            Debug.Log("chackedAchievementIds is not Null");
                            bool isExist = chackedAchievementIds.Contains(achievementId.ToString());
                            if (!isExist)
                            {
                                Debug.Log(achievementId + " is New(2)");
                                chackedAchievementIds.Add(achievementId.ToString());            // まだ見た事のない達成情報
                                checkNewAchievementFlag = true;     // まだ見た事のない達成情報
                                isNew = true;
                            }
                        }
                    }

                    // The row prefab is loaded from Resources for each shown entry. If the prefab
                    // or its instance is missing, the whole rebuild stops.
                    var stageObj = (GameObject)Resources.Load("Prefabs/AchievementListNodeX");
                    if (stageObj == null)
                    {
                        Debug.Log("Prefabs/AchievementListNode is Null");
                        return;
                    }
                    // The row is instantiated at the origin; SetParent with worldPositionStays
                    // false then positions it from the parent's transform.
                    var achievementObj = (GameObject)Instantiate(stageObj, new Vector2(0, 0), Quaternion.identity);   // インスタンス
                    if (achievementObj == null)
                    {
                        Debug.Log("AchievementListNode is Null");
                        return;
                    }

                    // ヒエラルキーに配置してあるCanvasオブジェクトに、追加した達成情報のオブジェクトをセットする
                    achievementObj.transform.SetParent(parentObj.transform, false);
                    // The index written into the entry is the row's position among the shown rows.
                    // The entry is the same hashtable the caller's list holds, so the cached list
                    // sees this value too.
                    achievementObj.name = "AchievementListNode" + (achievementIndex);
                    achievementObj.SetActive(true);
                    achievementData["index"] = achievementIndex;
                    Debug.Log(achievementObj.name + " Ok");

                    // ステージ内容取得
                    var data = GameManager.GetSql("achievement_mst", "achievement_mst__achievement_id = " + achievementId, null, 0, 0);
                    // A null result skips the row's contents but leaves the new row in place, and
                    // the row number does not advance.
                    if (data == null)
                    {
                        Debug.Log("<color='red'>" + achievementId + " lh is Null!</color>");
                        continue;
                    }

                    // Only an exact single match in achievement_mst fills the row. Zero or several
                    // matches leave the instantiated row unfilled and the row number unchanged.
                    Debug.Log("lh.Count=" + data.Count);

                    // ローカルとマスタどちらにも存在していれば
                    if (data.Count == 1)
                    {
                        var achievementMstData = data[0];
                        if (achievementMstData == null)
                        {
                            Debug.Log("data is null");
                        }

                        // バッチ
                        Debug.Log("bage");
                        var achievementBageImageObj = achievementObj.FindDeep("AchievementBageImg");
                        if (achievementBageImageObj == null)
                        {
                            Debug.Log("<color='red'>bage lost " + achievementObj.name + "</color>");
                        }
                        // The badge shows only for ids first seen during this pass.
                        if (isNew)
                        {
                            achievementBageImageObj.SetActive(true);
                        }
                        else
                        {
                            achievementBageImageObj.SetActive(false);
                        }

                        // 受領ボタン
                        if (status == 1)
                        {
                            // One claimable row anywhere in the shown list is enough to make
                            // receiptBtn interactable after the loop.
                            receiptFlag = true;
                        }

                        // 達成情報分類画像
                        Debug.Log("IconImg:#01");

                        // Integer division takes the group from the id's ten-thousands and above.
                        // For example, 20045 / 10000 = 2 gives icon 1, 30045 gives 3 and icon 2,
                        // and any other group, such as 10045 giving 1, uses icon 0.
                        var achievementType = achievementId / 10000;

                        Debug.Log("IconImg:#02");
                        if (achievementType == 2 || achievementType == 3)
                        {
                            Debug.Log("IconImg:#03");

                            // 1069 ->0
                            // 2069 ->1
                            // 3069 ->2
                            achievementType--;
                        }
                        else
                        {
                            Debug.Log("IconImg:#04");

                            // サイト（それ以外）
                            achievementType = 0;
                        }
                        Debug.Log("IconImg:#05");

                        Debug.Log("IconImg:achievementType=" + achievementType);
                        if (achievementTypeImage != null)
                        {
                            Debug.Log("IconImg:achievementTypeImage.Length=" + achievementTypeImage.Length);
                            // An index outside achievementTypeImage stops the whole rebuild, not
                            // just this row's icon.
                            if (achievementType < 0 || achievementType >= achievementTypeImage.Length)
                            {
                                Debug.Log("<color='red'>Error IconImg:achievementType=" + achievementType + " </color>");
                                return;
                            }
                            achievementObj.FindDeep("IconImg").GetComponent<Image>().sprite = achievementTypeImage[achievementType];
                        }
                        else
                        {
                            Debug.Log("<color='red'>Error IconImg:achievementTypeImage is NULL</color>");
                        }

                        // 内容テキスト
                        Debug.Log("ContentText");
                        var ContentText = achievementObj.FindDeep("ContentText").GetComponent<Text>();
                        if (ContentText == null)
                        {
                            Debug.Log("#02");
                            return;
                        }
                        // The name and reward fields are cast straight from the master row, so a
                        // missing or differently typed column throws into the catch.
                        ContentText.text = (string)achievementMstData["achievement_name"];

                        // ボーナステキスト
                        Debug.Log("BonusTxt");
                        var bonusTxt = achievementObj.FindDeep("BonusTxt").GetComponent<Text>();
                        if (bonusTxt == null)
                        {
                            Debug.Log("#03");
                            return;
                        }
                        // Type 8 wraps the count as " ダイヤ <n>個", so 50 gives " ダイヤ 50個". For other
                        // types the count is appended to whatever text the prefab's BonusTxt
                        // already holds.
                        var reward_data_type = (int)achievementMstData["reward_data_type"];
                        if (reward_data_type == 8)
                        {
                            // ダイヤ
                            bonusTxt.text = " ダイヤ ";
                        }
                        bonusTxt.text += (achievementMstData["reward_data_num"].ToString());
                        if (reward_data_type == 8)
                        {
                            bonusTxt.text += "個";
                        }
                        // 条件値
                        var achievementValue = (int)achievementMstData["achievement_value"];

                        // OKボタン
                        Debug.Log("OkButn");
                        // The button gets the raw status and counts, and its claim handler
                        // captures achievementId and this row object.
                        setupAchievementItemButton(achievementId, status, currentNum, achievementValue, achievementObj);

                        // 表示開始
                        achievementObj.SetActive(true);
                        // The row number advances only for rows that were filled completely.
                        achievementIndex++;
                        Debug.Log("<-setAchievementList:for:" + i);
                    }
                }
                if (achievementSelectTabIndex == 2)
                {
                    // 受取済みのみのページでは、受取ボタンを表示しない
                    receiptBtn.SetActive(false);
                }
                else
                {
                    // On tabs 0 and 1, receiptBtn is clickable only if some shown row is
                    // claimable.
                    receiptBtn.GetComponent<Button>().interactable = receiptFlag;
                    receiptBtn.SetActive(true);
                }

                // 新しい達成情報を見たものとして、リストを保存
                if (achievementSelectTabIndex != 2)
                {
                    // Only ids appended during this pass are added to the stored string, starting
                    // from the count loaded at the top.
                    if (checkNewAchievementFlag)
                    {
                        Debug.Log("checkNewAchievement:Save:chackedAchievementIds.Countß=" + chackedAchievementIds.Count);
                        // A comma precedes each appended id except the one at position 0. Stored
                        // "11,12" (count 2) plus new 13 gives "11,12,13"; with nothing stored, new
                        // 13 and 14 give "13,14".
                        for (int idx = chackedAchievementIdsCount; idx < chackedAchievementIds.Count; idx++)
                        {
                            if (idx > 0)
                            {
                                chackedAchievementId += ",";
                            }
                            chackedAchievementId += chackedAchievementIds[idx];
                            Debug.Log("checkNewAchievement:Save:chackedAchievementId=" + chackedAchievementId);
                        }
                        if (!string.IsNullOrEmpty(chackedAchievementId))
                        {
                            PlayerPrefs.SetString(CHACKED_ACHIEVEMENT_ID, chackedAchievementId);
                            PlayerPrefs.Save();
                            Debug.Log("checkNewAchievement:Save:PlayerPrefs.SetString=" + chackedAchievementId);
                        }
                    }

                    // Barrier_Panel is hidden only here, after a complete rebuild of tab 0 or 1.
                    // Tab 2 and the early returns leave it as it was.
                    Barrier_Panel.SetActive(false);
                }
            }
        }
        catch (Exception e)
        {
            // Only the message is logged, and the caller gets no signal that the rebuild failed.
            Debug.Log("setAchievementList:Exception:" + e.Message);
        }
    }

    /// <summary>
    /// Decides whether a tab's "new" marker should show, without building any rows. It reloads the
    /// seen ids, sorts dataList in place, and checks each entry not yet received against those ids.
    /// It saves nothing, so ids count as seen only after setAchievementList shows them.
    /// </summary>
    private void checkNewAchievement(ref List<object> dataList, int achievementCurrentTabIndex)
    {
        Debug.Log("<color='red'>checkNewAchievement-></color>");
        bool checkNewAchievementFlag = false;
        try
        {
            // 新しいアチーブメントがあるかチェックしてニューマークを表示する
            string chackedAchievementId = PlayerPrefs.GetString(CHACKED_ACHIEVEMENT_ID);
            Debug.Log("checkNewAchievement:chackedAchievementId=" + chackedAchievementId);
            if (!string.IsNullOrEmpty(chackedAchievementId))
            {
                var chackedAchievementIdArray = chackedAchievementId.Split(',');
                if (chackedAchievementIdArray != null)
                {
                    chackedAchievementIds = new List<string>();
                    if (chackedAchievementIds == null)
                    {
                        throw new Exception();
                    }
                    Debug.Log("checkNewAchievement:chackedAchievementIds.Count=" + chackedAchievementIds.Count);
                    foreach (var val in chackedAchievementIdArray)
                    {
                        Debug.Log("checkNewAchievement:chackedAchievementId=" + val);
                        chackedAchievementIds.Add(val);
                    }
                }
            }
            else
            {
                chackedAchievementIds = null;
                checkNewAchievementFlag = true;
            }

            // Sorts by status in descending order, and the sort changes the caller's cached list.
            // Statuses 0, 2, 1 become 2, 1, 0, so received entries come first and claimable ones
            // come before those still in progress.
            dataList.Sort(delegate (object a, object b) { return (int)((Hashtable)b)["status"] - (int)((Hashtable)a)["status"]; });

            // リスト数設定
            for (int i = 0; i < dataList.Count; i++)
            {
                Debug.Log("checkNewAchievement:for " + i);
                Hashtable achievementData = (Hashtable)dataList[i];
                if (achievementData == null)
                {
                    Debug.Log("checkNewAchievement(" + i + ") is Null");
                    return;
                }
                var achievementId = (int)achievementData["achievement_id"];
                var status = (int)achievementData["status"];
                // On tabs 0 and 1, received entries never count as new.
                if (achievementCurrentTabIndex != 2 && status == 2)
                {
                    continue;
                }

                // A null seen-list skips this check, because the flag was already set when nothing
                // was stored.
                if (achievementCurrentTabIndex != 2 && chackedAchievementIds != null)
                {
                    Debug.Log("chackedAchievementIds is not Null");
                    bool isExist = chackedAchievementIds.Contains(achievementId.ToString());
                    if (!isExist)
                    {
                        checkNewAchievementFlag = true;
                    }
                }
            }

            // 未確認アイテムがないかチェック
            if (achievementCurrentTabIndex != 2)
            {
                // This tab's marker image shows only when the tab has not been marked checked and
                // some entry is new. Called with index 2, it changes nothing.
                achievementCheckImg[achievementCurrentTabIndex].SetActive((!achievementChecked[achievementCurrentTabIndex]) ? checkNewAchievementFlag : false);
            }
        }
        catch (Exception e)
        {
            Debug.Log("setAchievementList:Exception:" + e);
        }
    }

    /// <summary>
    /// Fetches the daily missions and then the achievements, one request after the other. It caches
    /// each list, updates the markers for tabs 0 and 1, and finally renders tab 0. A failed
    /// response shows the error dialog and stops the chain, while a missing list ends it without
    /// rendering anything.
    /// </summary>
    private void getAchievementList()
    {
        var api = "get_daily_mission";
        GameManager.Ajax(api, null, (req, res) =>
        {
            print(api + "=" + Json.Encode(res));

            if ((int)res["status"] == 200 && (bool)res["success"])
            {
                dailyMissionDataList = (List<object>)res["achievement_data"];
                if (dailyMissionDataList == null)
                {
                    return;
                }
                checkNewAchievement(ref dailyMissionDataList, 0);

                // Here the second request starts only inside the first one's success path. The
                // captured api variable is reassigned before the second callback prints it.
                api = "get_achievement";
                GameManager.Ajax(api, null, (req2, res2) =>
                {
                    print(api + "=" + Json.Encode(res2));

                    if ((int)res2["status"] == 200 && (bool)res2["success"])
                    {
                        achievementDataList = (List<object>)res2["achievement_data"];
                        if (achievementDataList == null)
                        {
                            return;
                        }
                        checkNewAchievement(ref achievementDataList, 1);

                        // Tab 0 is rendered, which matches the index AchievementPage sets before
                        // fetching.
                        setAchievementList(ref dailyMissionDataList);
                    }
                    else
                    {
                        ErorrDialogPage(res2);
                    }
                });
            }
            else
            {
                ErorrDialogPage(res);
            }
        });
    }

    /// <summary>
    /// Gives each tab button its on or off sprite by comparing its position with
    /// achievementSelectTabIndex. tabBtnImageOn and tabBtnImageOff need at least as many entries as
    /// achievementTabBtns.
    /// </summary>
    private void drawAchievementTabBtns()
    {
        if (achievementTabBtns == null)
        {
            return;
        }
        for (int i = 0; i < achievementTabBtns.Length; i++)
        {
            if (i == achievementSelectTabIndex)
            {
                achievementTabBtns[i].GetComponent<Image>().sprite = tabBtnImageOn[i];
            }
            else
            {
                achievementTabBtns[i].GetComponent<Image>().sprite = tabBtnImageOff[i];
            }
        }
    }

    /// <summary>
    /// Opens the achievement screen on tab 0. When CountOn is 0 the panels switch at once.
    /// Otherwise they switch during a one-second black fade-out, CountOn is reset, and the list
    /// loads after a one-second fade-in. Data is fetched only when both cached lists are null;
    /// otherwise the cached daily list is re-rendered.
    /// </summary>
    public void AchievementPage()
    {
        Debug.Log("AchievementPage:CountOn=" + CountOn);

        // 未確認アイテムがあるか
        achievementSelectTabIndex = 0;
        // Clearing achievementCheckFlag records that tab 1 has not been opened yet on this visit;
        // AchievementPage2 reads it to decide whether to clear tab 1's marker.
        achievementCheckFlag = false;

        if (CountOn == 0)
        {
            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);
            DBMenu_Panel.SetActive(true);
            DBList_Panel.SetActive(true);
            Achievement_Panel.SetActive(true);
            AchievementList_Panel.SetActive(true);
            AchievementListScroll_View1.SetActive(true);
            AchievementListScroll_View2.SetActive(false);
            AchievementListScroll_View3.SetActive(false);
            Achievement_Dialog1.SetActive(false);
            Achievement_Dialog2.SetActive(false);
            AllReceive_Panel.SetActive(false);
            Present_Panel.SetActive(false);
            Notification_Panel.SetActive(false);
            Savior_Panel.SetActive(false);
            Equipment_Panel.SetActive(false);
            Item_Panel.SetActive(false);
            Possession_Panel.SetActive(false);
            Memorial_Panel.SetActive(false);
            SupportMenu_Panel.SetActive(false);
            User_Panel.SetActive(false);
            Friend_Panel.SetActive(false);
            Credit_Panel.SetActive(false);
            Agreement_Panel.SetActive(false);
            Help_Panel.SetActive(false);
            Support_Panel.SetActive(false);
            if (TransferGuid_Panel != null)
            {
                TransferGuid_Panel.SetActive(false);
            }
            PrivacyPolicy_Panel.SetActive(false);
            SortDialog_Panel.SetActive(false);

            Dialog_Panel.SetActive(false);
            setupAchievementPage();
            drawAchievementTabBtns();
            if (dailyMissionDataList == null && achievementDataList == null)
            {
                getAchievementList();
            }
            else
            {
                // With cached data this branch also clears tab 1's marker and marks that tab as
                // checked; the faded branch below re-renders without doing so.
                achievementCheckImg[1].SetActive(false);
                achievementChecked[1] = true;
                setAchievementList(ref dailyMissionDataList);
            }
        }
        else
        {
            // All the panel switching below runs inside the fade-out callback, so this method
            // returns before the panels change.
            ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
            fadeManager.FadeOut(1.0f, Color.black, () =>
            {
                BG_Panel.SetActive(true);
                Main_Panel.SetActive(true);
                MainBody_Panel.SetActive(true);
                MainHeader_Panel.SetActive(true);
                MainFooter_Panel.SetActive(true);
                MenuFooter_Panel.SetActive(true);
                DBMenu_Panel.SetActive(true);
                DBList_Panel.SetActive(true);
                Achievement_Panel.SetActive(true);
                AchievementList_Panel.SetActive(true);
                AchievementListScroll_View1.SetActive(true);
                AchievementListScroll_View2.SetActive(false);
                AchievementListScroll_View3.SetActive(false);
                Achievement_Dialog1.SetActive(false);
                Achievement_Dialog2.SetActive(false);
                AllReceive_Panel.SetActive(false);
                Present_Panel.SetActive(false);
                Notification_Panel.SetActive(false);
                Savior_Panel.SetActive(false);
                Equipment_Panel.SetActive(false);
                Item_Panel.SetActive(false);
                Possession_Panel.SetActive(false);
                Memorial_Panel.SetActive(false);
                SupportMenu_Panel.SetActive(false);
                User_Panel.SetActive(false);
                Friend_Panel.SetActive(false);
                Credit_Panel.SetActive(false);
                Agreement_Panel.SetActive(false);
                Help_Panel.SetActive(false);
                Support_Panel.SetActive(false);
                if (TransferGuid_Panel != null)
                {
                    TransferGuid_Panel.SetActive(false);
                }
                PrivacyPolicy_Panel.SetActive(false);
                SortDialog_Panel.SetActive(false);
                Dialog_Panel.SetActive(false);

                // Resetting CountOn makes the next call take the immediate branch.
                CountOn = 0;
                fadeManager.FadeIn(1.0f, Color.black, () =>
                {
                    Debug.Log("フェードイン完了");
                    // Barrier_Panel is hidden once the fade-in finishes, before the list is built.
                    Barrier_Panel.SetActive(false);
                    setupAchievementPage();
                    drawAchievementTabBtns();
                    if (dailyMissionDataList == null && achievementDataList == null)
                    {
                        getAchievementList();
                    }
                    else
                    {
                        setAchievementList(ref dailyMissionDataList);
                    }
                });
            });
        }
    }

    /// <summary>
    /// Switches to tab 1 without a fade and renders the cached achievement list. It sets
    /// achievementCheckFlag so that a later visit to tab 2 also clears tab 1's marker. It also
    /// clears tab 0's marker and marks tab 0 as checked, so checkNewAchievement will not show that
    /// marker again.
    /// </summary>
    public void AchievementPage1()
    {
        achievementCheckFlag = true;
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        DBMenu_Panel.SetActive(true);
        DBList_Panel.SetActive(true);
        Achievement_Panel.SetActive(true);
        AchievementList_Panel.SetActive(true);
        AchievementListScroll_View1.SetActive(false);
        AchievementListScroll_View2.SetActive(true);
        AchievementListScroll_View3.SetActive(false);
        Achievement_Dialog1.SetActive(false);
        Achievement_Dialog2.SetActive(false);
        AllReceive_Panel.SetActive(false);
        Present_Panel.SetActive(false);
        Notification_Panel.SetActive(false);
        Savior_Panel.SetActive(false);
        Equipment_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Possession_Panel.SetActive(false);
        Memorial_Panel.SetActive(false);
        SupportMenu_Panel.SetActive(false);
        User_Panel.SetActive(false);
        Friend_Panel.SetActive(false);
        Credit_Panel.SetActive(false);
        Agreement_Panel.SetActive(false);
        Help_Panel.SetActive(false);
        Support_Panel.SetActive(false);
        if (TransferGuid_Panel != null)
        {
            TransferGuid_Panel.SetActive(false);
        }
        PrivacyPolicy_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        achievementSelectTabIndex = 1;
        drawAchievementTabBtns();
        achievementCheckImg[0].SetActive(false);
        achievementChecked[0] = true;
        // achievementDataList must already have been fetched, because this method does not request
        // it.
        setAchievementList(ref achievementDataList);
    }

    /// <summary>
    /// Switches to tab 2 and renders a merged list of both cached lists, newest reward first. The
    /// merged list is a new object, but it holds the same entry hashtables as the caches, so
    /// setAchievementList's writes to each entry reach the cached lists as well.
    /// </summary>
    public void AchievementPage2()
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        DBMenu_Panel.SetActive(true);
        DBList_Panel.SetActive(true);
        Achievement_Panel.SetActive(true);
        AchievementList_Panel.SetActive(true);
        AchievementListScroll_View1.SetActive(false);
        AchievementListScroll_View2.SetActive(false);
        AchievementListScroll_View3.SetActive(true);
        Achievement_Dialog1.SetActive(false);
        Achievement_Dialog2.SetActive(false);
        AllReceive_Panel.SetActive(false);
        Present_Panel.SetActive(false);
        Notification_Panel.SetActive(false);
        Savior_Panel.SetActive(false);
        Equipment_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Possession_Panel.SetActive(false);
        Memorial_Panel.SetActive(false);
        SupportMenu_Panel.SetActive(false);
        User_Panel.SetActive(false);
        Friend_Panel.SetActive(false);
        Credit_Panel.SetActive(false);
        Agreement_Panel.SetActive(false);
        Help_Panel.SetActive(false);
        Support_Panel.SetActive(false);
        if (TransferGuid_Panel != null)
        {
            TransferGuid_Panel.SetActive(false);
        }
        PrivacyPolicy_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        achievementSelectTabIndex = 2;
        drawAchievementTabBtns();

        // リスト数設定
        // 受取済み達成情報リストを作成し並び替える
        var receiptedAchievementDataList = new List<object>();
        if (receiptedAchievementDataList == null)
        {
            return;
        }
        // Both cached lists must have been fetched before this runs, because AddRange throws on a
        // null argument.
        receiptedAchievementDataList.AddRange(dailyMissionDataList);
        receiptedAchievementDataList.AddRange(achievementDataList);

        receiptedAchievementDataList.Sort(
            delegate (object a, object b)
            {
                // Sorts by reward_date in descending order, counting a missing value as 0: dates
                // 300, none, 500 become 500, 300, none. Dates that are present must be boxed ints.
                return (((Hashtable)b)["reward_date"] != null ? (int)((Hashtable)b)["reward_date"] : 0) -
                        (((Hashtable)a)["reward_date"] != null ? (int)((Hashtable)a)["reward_date"] : 0);
            }
        );

        // 新しいアイテムの表記を消して、新しいアイテムがなくなったものとしてリストを保存
        for (int i = 0; i < achievementCheckImg.Length; i++)
        {
            // Tab 0's marker is always cleared. Tab 1's marker is cleared only when
            // achievementCheckFlag shows that tab 1 was opened after the last AchievementPage
            // call. Any further index is left as it is.
            if (i == 0 || (i == 1 && achievementCheckFlag)) {
                achievementCheckImg[i].SetActive(false);
                achievementChecked[i] = true;
            }
        }

        // On tab 2, setAchievementList shows only status 2 entries, skips the new-id tracking and
        // hides receiptBtn.
        setAchievementList(ref receiptedAchievementDataList);
    }

    /// <summary>
    /// Opens the savior dictionary list behind a one-second black fade. After the fade-out it sets
    /// the back action to DBMenuPage, shows the savior list panels and starts the dictionary
    /// download. The list is built by that coroutine when the download finishes, independently of
    /// the fade-in, whose callback does nothing.
    /// </summary>
    public void SaviorPage()
    {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        fadeManager.FadeOut(1.0f, Color.black, () =>
        {
            GameManager.SetBack(DBMenuPage);
            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);
            DBMenu_Panel.SetActive(false);
            Achievement_Panel.SetActive(false);
            Present_Panel.SetActive(false);
            Notification_Panel.SetActive(false);
            Savior_Panel.SetActive(true);
            SaviorList_Panel.SetActive(true);
            SaviorMain_Panel.SetActive(false);
            UnitList_Panel.SetActive(false);
            Equipment_Panel.SetActive(false);
            Item_Panel.SetActive(false);
            Possession_Panel.SetActive(false);
            Memorial_Panel.SetActive(false);
            SupportMenu_Panel.SetActive(false);
            User_Panel.SetActive(false);
            Friend_Panel.SetActive(false);
            Credit_Panel.SetActive(false);
            Agreement_Panel.SetActive(false);
            Help_Panel.SetActive(false);
            Support_Panel.SetActive(false);
            if (TransferGuid_Panel != null)
            {
                TransferGuid_Panel.SetActive(false);
            }
            PrivacyPolicy_Panel.SetActive(false);
            SortDialog_Panel.SetActive(false);
            Dialog_Panel.SetActive(false);

            // 図鑑情報はサーバーから受け取る
            StartCoroutine(GetSaviorDictionary());
            GameManager.SelectHelp = 0;
            fadeManager.FadeIn(1.0f, Color.black, () =>
            {
                // 図鑑情報はサーバーから受け取ってからリスト作成
            });
        });
    }

    /// <summary>
    /// 図鑑情報をサーバーから受け取り、救世主の一覧を作る
    /// </summary>
    IEnumerator GetSaviorDictionary()
    {
        // A connecting overlay stays up for the whole get_savior_dictionary call and is hidden
        // once the DlApi coroutine completes. Only then is the list initialized, with
        // SaviorUnitSetPage as the handler for a chosen savior. This method does not read the
        // download's result itself.
        GameObject connection = GameManager.ShowConnecting(true, true);
        yield return StartCoroutine(connection.GetComponent<Connecting>().DlApi("get_savior_dictionary", null));
        GameManager.ShowConnecting(false, true);

        SaviorList_Panel.GetComponentInChildren<SaviorListDbScrollSelect>().Init(SaviorUnitSetPage);
    }

    /// <summary>
    /// 救世主を選んだ: その救世主のユニットの一覧を出す (タップしたユニットを図鑑に表示するユニットにする)
    /// </summary>
    public void SaviorUnitSetPage(Hashtable savior)
    {
        // The back action now returns to SaviorPage, which fades and downloads the dictionary
        // again. The chosen savior is kept in saviorstt, and its savior_id is used to build the
        // unit list.
        GameManager.SetBack(SaviorPage);
        saviorstt = savior;
        SaviorList_Panel.SetActive(false);
        SaviorMain_Panel.SetActive(true);
        UnitList_Panel.SetActive(true);
        InitUnitList((int)savior["savior_id"]);
    }

    /// <summary>
    /// 表示するユニットを設定した後: 設定し直した図鑑情報でユニットの一覧を作り直す
    /// </summary>
    public void SaviorUnitSetPage2()
    {
        // Takes the savior hashtable back from the unit scroll component, then rebuilds the unit
        // list for its savior_id.
        saviorstt = UnitList_Panel.GetComponentInChildren<SaviorListDbScrollUnit>().saviorstt;
        InitUnitList((int)saviorstt["savior_id"]);
    }

    /// <summary>
    /// Initializes the unit list for saviorId with a tap handler. The tapped unit is stored in
    /// unitstt, and its savior_id and unit_id are passed to the component's ExecSetSaviorDictionary
    /// coroutine, which runs on this behaviour rather than on the component.
    /// </summary>
    private void InitUnitList(int saviorId)
    {
        SaviorListDbScrollUnit unitList = UnitList_Panel.GetComponentInChildren<SaviorListDbScrollUnit>();
        unitList.Init(unit =>
        {
            unitstt = unit;
            StartCoroutine(unitList.ExecSetSaviorDictionary((int)unit["savior_id"], (int)unit["unit_id"]));
        }, saviorId);
    }
}
