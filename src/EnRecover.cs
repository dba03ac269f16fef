/*
 * Handles a tap that asks the server to refill stamina. The request carries the user id. On
 * failure an error dialog shows the server's message; on success the returned stamina, max,
 * recovery date and diamond count replace GameManager's values, which ENDisplayController reads on
 * its next tick, before the end page is shown.
 */
using UnityEngine;
using System.Collections;

public class EnRecover : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update ()
    {
    }

    // ボタンが押されたらEN回復処理を実行
    public void TapExecEnRecover()
    {
        StartCoroutine(ExecEnRecover());
    }

    private IEnumerator ExecEnRecover()
    {
        // 通信中 くるくる表示
        GameObject connection = GameManager.ShowConnecting(true, true);

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        req["user_id"] = GameManager.userid;
        // res is replaced by the callback once the request completes.
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("recover_act", req, (Hashtable r) => { res = r; }));
        // 応答が成功していたら
        Debug.Log(res["success"]);
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show(((Hashtable)res["error_data"])["userMessage"].ToString(), "一覧に戻る", null, null, (int num) =>
            {
                // The spinner is hidden only when the dialog reports a choice.
                GameManager.ShowConnecting(false, true);
            }));

            yield break;
        }

        Debug.Log("通信成功");

        // 通信を行っている程を装って無駄な２秒間のwait
        yield return new WaitForSeconds(2f);

        GameManager.now_act = System.Convert.ToInt32(res["now_act"]);
        GameManager.max_act = System.Convert.ToInt32(res["max_act"]);
        GameManager.act_recover_date = System.Convert.ToInt32(res["act_recover_date"]);
        GameManager.diamond = System.Convert.ToInt32(res["diamond"]);

        // 通信中 くるくる非表示
        GameManager.ShowConnecting(false, true);

        // ENリセプト完了
        GetComponent<ChangeRizarudo>().EnRecoverEndPage();
    }

    public void ChangeSceneShop()
    {
        GetComponent<FadeScript>().FadeShop();
    }
}
