/*
 * Drives the title screen: Start looks up every panel by name once, and the public page methods
 * toggle those panels to show the title, account takeover, download and terms views. AgreementPage
 * plays a random voice line and waits for it to end. It then goes straight to the Tutorial scene
 * if the stored legal version matches GameManager.legalver, and otherwise shows the terms panel,
 * whose accept handler records the version first. Showing the title also offers to resume a
 * pending purchase when a saved receipt key exists. ReDownLoad wipes downloaded files and
 * preferences, keeping only the user ID and token, and asks for a restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Battle;
using UnityEngine;
using UnityEngine.UI;

public class ChangeTitle : OHBehaviour
{
    /// <summary>
    /// Address loaded into the web view by AgreementDialogPage.
    /// </summary>
    const string AGREEMENT_URL = "https://v1web.example/static/legal/";
    public GameObject SelectObject;
    bool movieend;
    bool downloadend;
    float moviestart;

    /// <summary>
    /// All panel fields are filled by GameObject.Find in Start, which sees only active objects. A
    /// panel that is inactive or absent at scene load stays null, which is why Agreement_Panel is
    /// null-checked before it is hidden.
    /// </summary>
    GameObject Title_Panel;
    GameObject Takeover_Panel;
    GameObject TakeoverInputDialog_Panel;
    GameObject Success_Dialog;
    GameObject Error_Dialog;
    GameObject TryDL_Panel;
    GameObject FullDL_Panel;
    GameObject End_Panel;
    GameObject Logo_Panel;
    GameObject DLDialog_Panel;
    GameObject Agreement_Panel;
    GameObject Dialog_Img;
    List<string> newfiles = new List<string>();

    void Update()
    {

    }

    /// <summary>
    /// Returns the build's version string from Application.version, shown on the title screen.
    /// </summary>
    private string GetVersion()
    {
        return Application.version;
    }
    // Use this for initialization
    void Start()
    {
        // The version label is optional, and the label is only written when the object exists.
        GameObject obj = GameObject.Find("VerTxt2");
        if (obj != null)
        {
            obj.GetComponent<Text>().text = GetVersion();
        }
        GameManager.dlSavior7Flag = false;

        {// ここからID切替対応
            GameObject id2 = GameObject.Find("IDText2");
            if (id2 != null)
            {
                // PlayerPrefs.GetString gives an empty string for a missing key, so a player with
                // no stored friend ID is shown as GUEST.
                string id = PlayerPrefs.GetString(OHDefines.FRIEND_ID);
                if (string.IsNullOrEmpty(id))
                {
                    id2.GetComponent<Text>().text = "GUEST";
                }
                else
                {
                    id2.GetComponent<Text>().text = id;
                }
            }
        }// ここまでID切替対応
        // These lookups run while every panel is still active. TitlePage, called at the end of
        // Start, hides them afterwards.
        Title_Panel = GameObject.Find("TitlePanel");
        Takeover_Panel = GameObject.Find("TakeoverPanel");
        TakeoverInputDialog_Panel = GameObject.Find("TakeoverInputDialogPanel");
        Success_Dialog = GameObject.Find("SuccessDialog");
        Error_Dialog = GameObject.Find("ErrorDialog");
        End_Panel = GameObject.Find("EndPanel");
        TryDL_Panel = GameObject.Find("TryDLPanel");
        FullDL_Panel = GameObject.Find("FullDLPanel");
        Logo_Panel = GameObject.Find("LogoPanel");
        DLDialog_Panel = GameObject.Find("DLDialogPanel");
        Agreement_Panel = GameObject.Find("AgreementPanel");
        Dialog_Img = GameObject.Find("DialogImg");
        Debug.Log("GameManager.gamestatus=" + GameManager.gamestatus);
        // TransferBtn is not null-checked, so when gamestatus is 7 or more the button must be
        // present and active at scene load.
        GameObject tranc = GameObject.Find("TransferBtn");
        // ゲームステータスがダウンロード済であれば、引き継ぎボタンは不要
        if (GameManager.gamestatus >= 7)
        {
            tranc.SetActive(false);
        }
        GameManager.playBgm("bgm00");
        // TitlePage also runs RePayment, so a pending-purchase prompt can appear as soon as the
        // title shows.
        TitlePage();
        GameManager.isLoginCheck = false;
    }

    /// <summary>
    /// Resets to the bare title view and then checks for an unfinished purchase. Each call to this
    /// method can show the payment prompt again.
    /// </summary>
    public void TitlePage()
    {
        Debug.Log(string.Format("<color=red>画面幅:{0}</color>", Screen.currentResolution.width));

        // Success_Dialog, Error_Dialog and TakeoverInputDialog_Panel are left in whatever state
        // they were in. Only the panels listed here are reset.
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }

        RePayment();
    }

    /// <summary>
    /// This method and TakeoverPage1 and TakeoverPage2 share one layout and differ only in the
    /// result dialog shown: none here, success in TakeoverPage1, error in TakeoverPage2.
    /// </summary>
    public void TakeoverPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(true);
        TakeoverInputDialog_Panel.SetActive(true);
        Success_Dialog.SetActive(false);
        Error_Dialog.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    public void TakeoverPage1()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(true);
        TakeoverInputDialog_Panel.SetActive(true);
        Success_Dialog.SetActive(true);
        Error_Dialog.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    public void TakeoverPage2()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(true);
        TakeoverInputDialog_Panel.SetActive(true);
        Success_Dialog.SetActive(false);
        Error_Dialog.SetActive(true);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    /// <summary>
    /// Closes only the error dialog, so the takeover input stays open for another attempt.
    /// </summary>
    public void TakeoverEndPage2()
    {
        Error_Dialog.SetActive(false);
    }

    /// <summary>
    /// Shows the end panel over the title. DLDialog_Panel and the takeover dialogs are not touched
    /// here.
    /// </summary>
    public void EndDialogPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(true);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    public void EndDialogDelPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    /// <summary>
    /// Shows the trial-download panel over the title. EndDialogDelPage and TryDLDelPage both return
    /// to the plain title without the payment check that TitlePage runs.
    /// </summary>
    public void TryDLPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TryDL_Panel.SetActive(true);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    public void TryDLDelPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    /// <summary>
    /// The GameManager fields are set before the scene load so the MovieViewer scene can read which
    /// file to play and in which orientation.
    /// </summary>
    public void PlayMovie()
    {
        GameManager.moviePortrait = false;  // true=縦画面、false=横画面
        GameManager.movie = "opening.mp4";
        LoadingLevel.Execution("MovieViewer");
    }

    /// <summary>
    /// Sizes the MainTxt rect for the current screen width and opens a web view centred on the
    /// screen at that size. The margins passed to Init are left, top, right and bottom. Exactly 640
    /// wide sets 588x722. Widths strictly between 641 and 1079 set 660x816. Any other width,
    /// including 641 and 1079 themselves, keeps the rect's existing size. If MainTxt is missing,
    /// nothing is shown.
    /// </summary>
    private void ShowWebView(string url)
    {
        if (Screen.currentResolution.width == 640)
        {
            var gobj = GameObject.Find("MainTxt");
            if (gobj == null) return;
            var rectTransform = gobj.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(588, 722);

            var cobj = GameObject.Find("Canvas");
            var trn = cobj.GetComponent<RectTransform>().localScale;
            var scaleX = 1f;
            Debug.Log(string.Format("<color=red>scaleX:{0}</color>", scaleX));
            Debug.Log("<color=red>ShowDialog:webView:#02</color>");
            var bounds = gobj.GetComponent<RectTransform>().rect;
            Debug.Log(string.Format("<color=red>Bounds:{0}</color>", bounds));
            Debug.Log(string.Format("<color=red>Panel.bounds={0}, {1}, {2}, {3}</color>", bounds.x, bounds.y, bounds.width, bounds.height));
            Debug.Log(string.Format("<color=red>World position:x={0}, y={1}</color>", gobj.transform.position.x, gobj.transform.position.y));
            float w = bounds.width * scaleX;
            float h = bounds.height * scaleX;
            // Screen.currentResolution.width / 2 is integer division before conversion to float,
            // so an odd width loses its half pixel. For example, 1125 gives 562.
            float positionX = Screen.currentResolution.width / 2;
            float positionY = Screen.currentResolution.height / 2;
            Debug.Log(string.Format("<color=red>width:{0}, height:{1}</color>", w, h));
            Debug.Log(string.Format("<color=red>positionX:{0}positionY:{1}</color>", positionX, positionY));

            // Example for a 640x1136 screen with a 588x722 rect: left = 320 - 294 = 26, top = 568
            // - 361 = 207, right = 640 - 26 - 588 = 26, bottom = 1136 - 207 - 722 = 207. This
            // assumes Screen.width and Screen.height match the resolution. The int casts truncate
            // any fraction.
            var x1 = (int)(positionX - (w / 2));
            var x2 = (int)(positionY - (h / 2));
            var x3 = (int)(Screen.width - x1 - w);
            var x4 = (int)(Screen.height - x2 - h);
            Debug.Log(string.Format("<color=red>左:{0}, 上:{1}, 右:{2}, 下:{3}</color>", x1, x2, x3, x4));
            gobj.GetComponent<WebView>().Init(
                x1,
                x2,
                x3,
                x4
            );
            gobj.GetComponent<WebView>().Load(url);
        }
        else if (641 < Screen.currentResolution.width && Screen.currentResolution.width < 1079)
        {
            // Same centring calculation as the 640 branch, with a 660x816 rect.
            var gobj = GameObject.Find("MainTxt");
            if (gobj == null) return;
            var rectTransform = gobj.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(660, 816);

            var cobj = GameObject.Find("Canvas");
            var trn = cobj.GetComponent<RectTransform>().localScale;
            var scaleX = 1f;
            Debug.Log(string.Format("<color=red>scaleX:{0}</color>", scaleX));
            Debug.Log("<color=red>ShowDialog:webView:#02</color>");
            var bounds = gobj.GetComponent<RectTransform>().rect;
            Debug.Log(string.Format("<color=red>Bounds:{0}</color>", bounds));
            Debug.Log(string.Format("<color=red>Panel.bounds={0}, {1}, {2}, {3}</color>", bounds.x, bounds.y, bounds.width, bounds.height));
            Debug.Log(string.Format("<color=red>World position:x={0}, y={1}</color>", gobj.transform.position.x, gobj.transform.position.y));
            float w = bounds.width * scaleX;
            float h = bounds.height * scaleX;
            float positionX = Screen.currentResolution.width / 2;
            float positionY = Screen.currentResolution.height / 2;
            Debug.Log(string.Format("<color=red>width:{0}, height:{1}</color>", w, h));
            Debug.Log(string.Format("<color=red>positionX:{0}positionY:{1}</color>", positionX, positionY));

            var x1 = (int)(positionX - (w / 2));
            var x2 = (int)(positionY - (h / 2));
            var x3 = (int)(Screen.width - x1 - w);
            var x4 = (int)(Screen.height - x2 - h);
            Debug.Log(string.Format("<color=red>左:{0}, 上:{1}, 右:{2}, 下:{3}</color>", x1, x2, x3, x4));
            gobj.GetComponent<WebView>().Init(
                x1,
                x2,
                x3,
                x4
            );
            gobj.GetComponent<WebView>().Load(url);
        }
        else
        {
            // For all other widths the rect keeps its layout size, so the margins come from
            // whatever size MainTxt already has.
            var gobj = GameObject.Find("MainTxt");
            if (gobj == null) return;
            var cobj = GameObject.Find("Canvas");
            var trn = cobj.GetComponent<RectTransform>().localScale;
            var scaleX = 1f;
            Debug.Log(string.Format("<color=red>scaleX:{0}</color>", scaleX));
            Debug.Log("<color=red>ShowDialog:webView:#02</color>");
            var bounds = gobj.GetComponent<RectTransform>().rect;
            Debug.Log(string.Format("<color=red>Bounds:{0}</color>", bounds));
            Debug.Log(string.Format("<color=red>Panel.bounds={0}, {1}, {2}, {3}</color>", bounds.x, bounds.y, bounds.width, bounds.height));
            Debug.Log(string.Format("<color=red>World position:x={0}, y={1}</color>", gobj.transform.position.x, gobj.transform.position.y));
            float w = bounds.width * scaleX;
            float h = bounds.height * scaleX;
            float positionX = Screen.currentResolution.width / 2;
            float positionY = Screen.currentResolution.height / 2;
            Debug.Log(string.Format("<color=red>width:{0}, height:{1}</color>", w, h));
            Debug.Log(string.Format("<color=red>positionX:{0}positionY:{1}</color>", positionX, positionY));

            var x1 = (int)(positionX - (w / 2));
            var x2 = (int)(positionY - (h / 2));
            var x3 = (int)(Screen.width - x1 - w);
            var x4 = (int)(Screen.height - x2 - h);
            Debug.Log(string.Format("<color=red>左:{0}, 上:{1}, 右:{2}, 下:{3}</color>", x1, x2, x3, x4));
            gobj.GetComponent<WebView>().Init(
                x1,
                x2,
                x3,
                x4
            );
            gobj.GetComponent<WebView>().Load(url);

        }


    }

    /// <summary>
    /// Stores the current legal version before loading the tutorial. On later starts,
    /// AgreementPageNext sees a match and skips the terms panel.
    /// </summary>
    public void OnTapAgreeLegal()
    {
        PlayerPrefs.SetInt(OHDefines.LEGAL_VER, GameManager.legalver);
        StartTutorial();
    }

    private void StartTutorial()
    {
        LoadingLevel.Execution("Tutorial");
    }

    /// <summary>
    /// Picks one voice clip at random, polls each frame until GameManager.mpVce reports it
    /// finished, and only then moves on to AgreementPageNext. The screen cannot advance mid-clip.
    /// </summary>
    private IEnumerator playVoice()
    {
        string[] voices = { "vc000020000", "vc001020000", "vc002020000", "vc005020000", "vc007020000", "vc034020000", "vc037020000" };
        var savior = Battle.Battle.GetRandom(0, voices.Length - 1);
        GameManager.playVoice(voices[savior], false);
        yield return new WaitWhile(() => { return !GameManager.mpVce.isDone(); });
        AgreementPageNext();
    }

    public void AgreementPage()
    {
        // The start button's Button component is disabled before the coroutine starts, so repeated
        // taps cannot launch several voice coroutines.
        var btn = GameObject.Find("StartBtn").GetComponent<Button>();
        if (btn != null)
        {
            btn.enabled = false;
        }
        StartCoroutine(playVoice());
    }

    public void AgreementPageNext()
    {
        // 規約最終版に同意していれば、すぐに始まりの物語へ
        if (GameManager.legalver == PlayerPrefs.GetInt(OHDefines.LEGAL_VER, 0))
        {
            StartTutorial();
            return;
        }

        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TakeoverInputDialog_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        // Agreement_Panel is used here without the null check the hide paths have, so the terms
        // panel must have been found in Start.
        Agreement_Panel.SetActive(true);
        Dialog_Img.SetActive(false);
    }

    public void AgreementEndPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TakeoverInputDialog_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        if (Agreement_Panel != null) { Agreement_Panel.SetActive(false); }
    }

    /// <summary>
    /// Opens the terms panel with the dialog image and loads the agreement page into the web view.
    /// AgreementDialogEndPage hides the image and removes the object named WebViewObject if one
    /// exists.
    /// </summary>
    public void AgreementDialogPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TakeoverInputDialog_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
        DLDialog_Panel.SetActive(false);
        Agreement_Panel.SetActive(true);
        Dialog_Img.SetActive(true);

        ShowWebView(AGREEMENT_URL);
    }

    public void AgreementDialogEndPage()
    {
        Dialog_Img.SetActive(false);

        GameObject webViewObject = GameObject.Find("WebViewObject");
        if (webViewObject != null)
        {
            Destroy(webViewObject);
        }
    }

    /// <summary>
    /// Unlike the other return-to-title methods, this one leaves Agreement_Panel and DLDialog_Panel
    /// as they are.
    /// </summary>
    public void FullDLDelPage()
    {
        Title_Panel.SetActive(true);
        Takeover_Panel.SetActive(false);
        TryDL_Panel.SetActive(false);
        FullDL_Panel.SetActive(false);
        Logo_Panel.SetActive(false);
        End_Panel.SetActive(false);
    }

    // iphoneの検証レシートをサーバから再検証する。
    void RePayment()
    {
        print("ChangeTitle:RePayment->");

        // クライアントの保存していたトランザクションIDがあるかどうか
        if (PlayerPrefs.HasKey(Billing.RECEIPT_KEY))
        {
            ShowDialog("決済が完了していません。\n決済を完了しますか？"
                , "はい", "後で", string.Empty
                , new OHBehaviour.ClickedButtonAtIndex(RePaymentCallBack));
        }

        print("<-ChangeTitle:RePayment");
    }

    /// <summary>
    /// Index 0 is the first button, which continues the payment. Any other index only closes the
    /// dialog. The receipt key is not cleared here, so the prompt returns the next time TitlePage
    /// runs.
    /// </summary>
    void RePaymentCallBack(int index)
    {
        print("ChangeTitle:RePaymentCallBack->" + index);

        CloseDialog();

        if (index == 0)
        {
            // A fresh GameObject named Billing is created to host the Billing component that
            // retries the payment.
            GameObject gameObj = new GameObject("Billing");
            if (gameObj != null)
            {
                Billing billing = gameObj.AddComponent<Billing>();
                if (billing != null)
                {
                    billing.RePayment();
                }
            }
        }

        print("<-ChangeTitle:RePaymentCallBack");
    }

    public void ReDownLoad()
    {
        StartCoroutine(ReDownLoadCo());
    }

    /// <summary>
    /// Asks for confirmation, then deletes downloaded data and preferences and tells the player to
    /// restart. res starts at -1, so only an explicit 0 (the first button) from the callback
    /// proceeds. Anything else, including a callback that never fires, counts as a cancel.
    /// </summary>
    IEnumerator ReDownLoadCo()
    {
        int res = -1;
        yield return StartCoroutine(GameManager.ErrorDialogCo(this, null
            , "ユーザーID以外のダウンロードした情報・ファイルを削除します。\n※ゲームデータが削除されることはありません。"
            , "開始", "取り消し", null, (int r) => { res = r; }));

        // キャンセル時は何もしない
        if (res != 0)
        {
            yield break;
        }

        GameManager.ShowConnecting(true, true);

        // データベースファイルを削除
        yield return StartCoroutine(DataDelete(GameManager.datapath));
        // The user ID and token are read before DeleteAll and written back after it. Every other
        // key is lost, including the accepted legal version, the friend ID and any saved receipt
        // key, so the terms panel and guest label can reappear.
        string userid = PlayerPrefs.GetString("userid");
        string token = PlayerPrefs.GetString("usertoken");
        PlayerPrefs.DeleteAll();
        Debug.Log("Delete All Data Of PlayerPrefs!!");
        PlayerPrefs.SetString("userid", userid);
        Debug.Log("Set UserId To PlayerPrefs!!");
        PlayerPrefs.SetString("usertoken", token);
        Debug.Log("Set UserToken To PlayerPrefs!!");
        // Save writes the restored keys to disk at once instead of waiting for a normal shutdown.
        PlayerPrefs.Save();

        yield return Resources.UnloadUnusedAssets();    // アタッチされてなければ、消しません。

        // These flags make the next launch behave like a first run, so the data packages and asset
        // bundles are fetched again.
        CheckOBB.logoFlg = false;       // OBB未ダウンロードで再起動と同じ
        GameManager.needreboot = true;  // 再起動直後でない場合は、再起動させる
        GameManager.downloaded = false; // アセットバンドル未ダウンロードで、ファイルを再ダウンロードさせる
        GameManager.ShowConnecting(false, true);

        yield return StartCoroutine(GameManager.ErrorDialogCo(this, null
            , "ファイルを削除しました。\n情報の削除および再ダウンロードを行いますのでアプリを再起動して下さい。"
            , null, null, null, null));
    }

    /// <summary>
    /// Quotes a value as an SQL identifier: it wraps the text in double quotes and doubles any
    /// embedded quote. A table named my"tbl becomes "my""tbl". A null name becomes "" because
    /// Convert.ToString returns an empty string for null.
    /// </summary>
    static string QuoteIdentifier(object name)
    {
        string text = Convert.ToString(name) ?? string.Empty;
        return "\"" + text.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Deletes every file under path, working depth-first. Any file that cannot be deleted is left
    /// in place. For master.db, user.db and file.db, whose open connection is held on GameManager,
    /// every table is dropped instead, as long as that connection exists. Each emptied subfolder is
    /// then removed, but the root is kept by comparing against GameManager.datapath exactly.
    /// Subfolder paths come from GetDirectories and so never equal it.
    /// </summary>
    IEnumerator DataDelete(string path)
    {

        // ディレクトリが存在しない場合は、無視
        if (Directory.Exists(path) == false)
        {
            yield break;
        }

        // フォルダ内のファイルを処理する
        string[] filePaths = Directory.GetFiles(path);

        foreach (string filePath in filePaths)
        {
            // ファイルを削除する。
            try
            {
                // Clearing attributes first removes any read-only flag, which would otherwise make
                // File.Delete fail.
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }
            catch
            {
                // ファイルがロックされているなどして削除できない場合は何もしない
                // DBファイルの場合、中身だけ削除する
                if (filePath.EndsWith(".db"))
                {
                    DataTable dt;
                    if (filePath.EndsWith("master.db"))
                    {
                        if (GameManager.masterdb == null) { continue; }
                        // sqlite_master lists every table in the database. Each name is quoted
                        // before being put into the DROP statement, so names with spaces or quotes
                        // still work.
                        dt = GameManager.masterdb.ExecuteQuery("select name from sqlite_master where type = 'table'");
                        foreach (DataRow row in dt.Rows)
                        {
                            GameManager.masterdb.ExecuteNonQuery("drop table " + QuoteIdentifier(row["name"]));
                        }
                        // continue moves straight to the next file in the outer loop. .db files
                        // with any other name, and non-.db files that fail to delete, are simply
                        // left behind.
                        continue;
                    }
                    if (filePath.EndsWith("user.db"))
                    {
                        if (GameManager.userdb == null) { continue; }
                        dt = GameManager.userdb.ExecuteQuery("select name from sqlite_master where type = 'table'");
                        foreach (DataRow row in dt.Rows)
                        {
                            GameManager.userdb.ExecuteNonQuery("drop table " + QuoteIdentifier(row["name"]));
                        }
                        continue;
                    }
                    if (filePath.EndsWith("file.db"))
                    {
                        if (GameManager.filedb == null) { continue; }
                        dt = GameManager.filedb.ExecuteQuery("select name from sqlite_master where type = 'table'");
                        foreach (DataRow row in dt.Rows)
                        {
                            GameManager.filedb.ExecuteNonQuery("drop table " + QuoteIdentifier(row["name"]));
                        }
                        continue;
                    }
                }
            }
        }

        // サブフォルダが存在する場合
        string[] directoryPaths = Directory.GetDirectories(path);

        // サブフォルダを処理する
        foreach (string directoryPath in directoryPaths)
        {
            // Yielding on the nested coroutine waits for the whole subtree to finish, so children
            // are emptied before this folder's own delete is attempted.
            yield return StartCoroutine(DataDelete(directoryPath));
        }

        // フォルダを削除する
        if (GameManager.datapath != path)
        {
            try
            {
                // Non-recursive delete: it fails and is ignored if any file survived inside, such
                // as a database whose tables were dropped instead.
                Directory.Delete(path, false);
            }
            catch
            {
                // 中にファイルが残っているなどして削除できない場合は何もしない
            }
        }
    }
}
