/*
 * Shows the user's friends from the local get_friend table and removes a friend on request. Init
 * keeps all its arguments because ExecFriendRerease calls it again to rebuild the list after a
 * removal. Each node shows the friend's savior icon, name, rank and establishment date. Its
 * release button calls OnButtonTap and then ReleaseBtnTap on the node's ListBtnIconFriendSelect.
 * ExecFriendRerease asks the server to delete the friendship and then deletes the matching local
 * row in a transaction; if either step fails, it shows an error dialog and stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ListPanelDbFriendList : FriendBase
{
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public override void Init(GameObject header, Action onret, Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null)
    {
        this.header = header;
        this.onret = onret;
        this.onclick = onclick;
        this.mode = mode;
        this.onlist = onlist;

        tbtn = (GameObject)Resources.Load("Prefabs/FriendListNode", typeof(GameObject));

        // The numeric value of FRIEND is passed to SetButton as a decimal string.
        SetButton("" + (int)FriendBaseType.FRIEND);
    }

    protected override List<Hashtable> OnCreateList(string where, string order)
    {
        List<Hashtable> new_list = GameManager.GetSql("get_friend", "ref = 0");
        // The loop only logs each row as JSON, shown in red in the Unity console.
        foreach (Hashtable columList in new_list)
        {
            Hashtable other_user_structure = (Hashtable)columList["other_user_structure"];
            Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];

            Debug.Log("<color=red>" + Json.Encode(columList) + "</color>");
        }
        return new_list;
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        Image friendIcon = btn.transform.FindChild("FrinedIconImg").gameObject.GetComponent<Image>();
        Text friendName = btn.transform.FindChild("FrinedName").gameObject.GetComponent<Text>();
        Text rank = btn.transform.FindChild("RankImg/RankTxt2").gameObject.GetComponent<Text>();
        Text lastLogin = btn.transform.FindChild("LoginTxt2").gameObject.GetComponent<Text>();
        GameObject saviorBtnIcon = (GameObject)btn.transform.FindChild("SaviorListBtn").gameObject;
        Button releaseBtn = btn.transform.FindChild("ReleaseBtn").GetComponent<Button>();
        // Clearing first means a tap runs just the two listeners added here, in the order they
        // were added.
        releaseBtn.onClick.RemoveAllListeners();
        releaseBtn.onClick.AddListener(() => btn.GetComponent<ListBtnIconFriendSelect>().OnButtonTap());
        //列挙したものを登録する。（わかりやすいように列挙してある）
        releaseBtn.onClick.AddListener(() => btn.GetComponent<ListBtnIconFriendSelect>().ReleaseBtnTap());

        Hashtable other_user_structure = (Hashtable)list[i]["other_user_structure"];
        Hashtable savior_structure = (Hashtable)other_user_structure["savior_structure"];
        Hashtable saviorData = SaviorFunction.convertSaviorData(savior_structure);

        GameManager.ShowConnecting(false, true);

        // The icon index is savior_id minus one (for example, savior_id 1 gives 0) and is
        // formatted into ICON_UNIT_CHARA together with the savior's class.
        int charaId = (int)saviorData["savior_id"] - 1;
        int dressId = (int)((Hashtable)saviorData["dress_mst"])["dress_type"];
        friendIcon.sprite = OHBehaviour.GetSprite(string.Format(OHDefines.ICON_UNIT_CHARA, charaId, (int)saviorData["class"]));

        friendIcon.gameObject.SetActive(true);
        friendName.text = other_user_structure["nickname"].ToString();
        rank.text = other_user_structure["rank"].ToString();
        // establishment_date is converted from Unix time to a date for the login label.
        lastLogin.text = GameManager.UnixTime.FromUnixTime((int)other_user_structure["establishment_date"]).ToString();
        SaviorFunction.setButtonInfo(saviorBtnIcon.GetComponent<ListBtnIconSaviorSelect>(), saviorData);

        // The finished node is then passed to FriendBase.OnCreateButton.
        base.OnCreateButton(i, btn);
    }

    public IEnumerator ExecFriendRerease(Hashtable rereaseFriend)
    {
        GameObject connection = GameManager.ShowConnecting(true, true);
        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();

        req["user_id"] = GameManager.userid;
        // The friend's user id is taken from the row's other_user_structure.
        req["delete_user_id"] = ((Hashtable)rereaseFriend["other_user_structure"])["user_id"];

        // Waits for the request to finish; the callback replaces res with the reply.
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("delete_friend", req, r => res = r));

        Debug.Log(res["success"]);

        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            // Shows the server's userMessage when error_data is present and a fixed message
            // otherwise; the coroutine then stops without touching local data.
            yield return StartCoroutine(dlg.Show((res.ContainsKey("error_data") ? Convert.ToString(((Hashtable)res["error_data"])["userMessage"]) : "通信が失敗しました"), "一覧に戻る", null, null, delegate (int num)
            {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }

        Debug.Log("通信成功");

        bool sqliteSuccess = false;
        try
        {
            GameManager.userdb.transactionStart();

            // Deletes only this row, matched by its local _id and ref = 0.
            string deleteSql = "delete from get_friend where _id = " + Convert.ToInt64(rereaseFriend["_id"]) + " and ref = 0;";
            GameManager.userdb.ExecuteNonQueryEx(deleteSql);


            GameManager.userdb.transactionCommit();
            sqliteSuccess = true;
        }
        catch (System.Exception e)
        {
            // Any exception rolls back the transaction and is logged, and the dialog below reports
            // the failure.
            GameManager.userdb.transactionRollBack();
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            sqliteSuccess = false;
        }

        if (!sqliteSuccess)
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, delegate (int num)
            {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }

        // After a one-second pause, the list is rebuilt from the updated table using the arguments
        // Init stored.
        yield return new WaitForSeconds(1.0f);
        Init(header, onret, onclick, mode, onlist);
        GameManager.ShowConnecting(false, true);
    }
}
