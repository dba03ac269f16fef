/*
 * Requests a transfer ID from the server, protected by a passphrase the user types, and shows the
 * result. The OK button stays disabled until EndEdit sees non-empty input. TapExecModelChange
 * starts ExecModelChange, which sends the user id and a SHA-256 hash of the passphrase. On
 * success, ShowIdDialog displays the returned ID, its expiry and the plain passphrase, then
 * switches page.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GetModelChange : MonoBehaviour 
{
    public InputField passInput;                 // 合言葉
    public Text modelChangeIdText;                 // ID
    public Text limitTimeText;                   // 有効期限
    public Text modelChangePasswordText;          // パスワード

    public Button okButton;

    /// <summary>
    /// Kept from the input so ShowIdDialog can still show it after the input field is cleared.
    /// </summary>
    string password;


    // Use this for initialization
	void Start () 
    {
        okButton.interactable = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void TapExecModelChange()
    {
        StartCoroutine(ExecModelChange());
    }

    public IEnumerator ExecModelChange()
    {
        //通信用UI
        GameObject connection = GameManager.ShowConnecting(true, true);

        //送信
        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();

        //引継ぎIDを生成
        password = passInput.text;
        
        req["user_id"]      = GameManager.userid;
        req["password"]     = CreatePassword.Sha256(password, "YOUR_PASSWORD_SALT");
        
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("get_model_change", req, (r) => { res = r; }));

        Debug.Log(res["success"]);
        
        // On failure the dialog's callback closes the connecting UI, and the coroutine ends
        // without touching the texts.
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(this.transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました"
            ,"一覧に戻る", null, null, (num) => { GameManager.ShowConnecting(false, true); }));
            yield break;
        }

        Debug.Log("通信成功");

        // After success the connecting UI stays up one extra second before it is closed.
        yield return new WaitForSeconds(1.0f);
        GameManager.ShowConnecting(false, true);
        
        ShowIdDialog(res);
    }

    public void ShowIdDialog(Hashtable res)
    {
        // IDをテキストに格納
        modelChangeIdText.text = res["model_change_id"].ToString();

        // 有効期限をテキストに格納
        limitTimeText.text = "有効期限：" + GameManager.UnixTime.FromUnixTime(System.Convert.ToInt64(res["expire"])).ToString("f", new CultureInfo("ja-JP"));
        modelChangePasswordText.text = password;

        // パスワードの入力欄と、OKボタンの編集不可に設定
        passInput.text = string.Empty;
        // Clearing the input and disabling OK means a new request needs the passphrase typed
        // again.
        okButton.interactable = false;

        // シートを展開
        GetComponent<ChangeDataBase>().TransferIssuePage();
        
    }

    public void EndEdit()
    {
        if(passInput.text == string.Empty)
        {
            okButton.interactable = false;
        }
        else
        {
            okButton.interactable = true;
        }
    }
}
