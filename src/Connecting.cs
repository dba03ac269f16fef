/*
 * Sends encrypted HTTP requests to the game server and a static resource host, downloads resource
 * files, and stores server responses in local SQLite tables. There are two request paths. The
 * callback-style Ajax queues an AjaxRequest that Update polls. The coroutine-style Ajax repeats
 * AjaxImpl until the result is accepted, with automatic retries and error dialogs in between.
 * AjaxImpl queues calls through the shared GameManager.connectorder/connectable counters, makes
 * sure a connect key exists through CallInitialize, and stores the connect_key returned by
 * successful calls. DlApi fills tables through InsertUserData and ExpandUser, adding master
 * records that ReadMaster decrypts and checks. The download loops write progressValue, which
 * drives a progress bar shown after a five-second icon animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Connecting : MonoBehaviour
{
    public int showcount = 0;
    // 接続オーダーのロック用カウント
    public int lockcount = 0;
    /// <summary>
    /// Three-state flag read by CallInitialize. 0 means a connect key is held and no initialize
    /// call is needed. 1 means a new key must be fetched. A negative value means an initialize call
    /// is in progress, so other callers get false instead of starting a second one. 0 is turned
    /// into 1 whenever GameManager.connectkey is empty.
    /// </summary>
    private int regetConnectKey;
    /// <summary>
    /// Running _id counter for rows written by InsertUserData and ExpandUserWrite. DlApi resets it
    /// to 0 before filling each table, so ids restart at 1 for each table fill.
    /// </summary>
    public int dbindex;

    /// <summary>
    /// One-shot callback scheduled by Timer. start and timeout are both in scaled Time.time, so a
    /// zero timeScale holds the timer back.
    /// </summary>
    public struct TimerRequest
    {
        public float start;
        public float timeout;
        public System.Action callback;

        public TimerRequest(float p1, float p2, System.Action p3)
        {
            start = p1;
            timeout = p2;
            callback = p3;
        }
    }

    /// <summary>
    /// Pending timers checked each frame by Update; each entry is removed right after its callback
    /// runs.
    /// </summary>
    private List<TimerRequest> timers = new List<TimerRequest>();

    /// <summary>
    /// An in-flight request of the callback-style Ajax. It keeps the unencrypted post table, key
    /// and IV so that ExecutionRetryDialog can rebuild it. timeout is an absolute deadline in
    /// realtimeSinceStartup, not a duration.
    /// </summary>
    public struct AjaxRequest
    {
        public WWW www;
        public Hashtable post;
        public System.Action<Hashtable, Hashtable> callback;
        public string iv;
        public string key;
        public float timeout;

        public AjaxRequest(WWW p1, Hashtable p2, System.Action<Hashtable, Hashtable> p3, string p4, string p5, float p6)
        {
            www = p1;
            post = p2;
            callback = p3;
            iv = p4;
            key = p5;
            timeout = p6;
        }
    }

    /// <summary>
    /// Queue of callback-style requests, read and emptied only by Update.
    /// </summary>
    private List<AjaxRequest> ajaxs = new List<AjaxRequest>();

    /// <summary>
    /// The 62-character alphabet GenerateIV picks from.
    /// </summary>
    static readonly string ivChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Each frame, runs the timers whose delay has passed, then checks every queued request. A
    /// finished request is decoded and either handed to its callback or sent to
    /// ExecutionRetryDialog; a request past its deadline gets a 408 result and goes to the retry
    /// dialog. Each RemoveAt is followed by i-- so the next entry, which moves into slot i, is not
    /// skipped.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < timers.Count; i++)
        {
            // For example, start 10.0 and timeout 2.0 fire on the first frame where Time.time is
            // at least 12.0; a zero delay fires on the next Update.
            if (Time.time - timers[i].start >= timers[i].timeout)
            {
                // The callback runs before its entry is removed. A Timer call made inside it
                // appends to the list and is checked later in this same loop.
                timers[i].callback();
                timers.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < ajaxs.Count; i++)
        {
            AjaxRequest request = ajaxs[i];
            // request is a copy of the struct, but it shares the same WWW object as ajaxs[i]. The
            // outer catch uses this copy after the list may have changed.
            if (request.www.isDone)
            {
                // These flags tell the outer catch whether the response already reached the retry
                // dialog or the callback. An exception thrown inside the callback then does not
                // start a second retry. retrying also decides below whether the WWW is disposed
                // here.
                bool retrying = false;
                bool answered = false;
                try
                {
                    // The response IV comes from the SVR_IV header. When the header is missing,
                    // null is passed to responseDecrypt.
                    string iv = ajaxs[i].www.responseHeaders.ContainsKey("SVR_IV") ? ajaxs[i].www.responseHeaders["SVR_IV"] : null;
                    Hashtable res;
                    if (string.IsNullOrEmpty(ajaxs[i].www.error))
                    {
                        try
                        {
                            string txt = ajaxs[i].www.text;
                            // Drops leading characters until the first one in the base64 alphabet
                            // (A–Z, a–z, 0–9, + or /). For example, "\r\nAbc=" becomes "Abc=".
                            // Text with no such character ends as an empty string.
                            while (txt.Length > 0 && (txt[0] < 'A' || txt[0] > 'Z') && (txt[0] < 'a' || txt[0] > 'z') &&
                            (txt[0] < '0' || txt[0] > '9') && txt[0] != '+' && txt[0] != '/')
                            {
                                txt = txt.Substring(1);
                            }
                            string resstr = GameManager.responseDecrypt(txt, ajaxs[i].key, iv);
                            res = Json.Decode(resstr);
                        }
                        catch (FormatException e)
                        {
                            UnityEngine.Debug.Log("#01:" + e.Message + "\n" + e.StackTrace);
                            res = new Hashtable();
                        }
                        // A readable HTTP success is marked 200 even when the body could not be
                        // decoded, so IsErrorOccurred then judges only success and error_data.
                        res["status"] = 200;
                        print("savior post=" + ajaxs[i].post);
                        // A successful reply that carries connect_key replaces the stored key.
                        // AjaxImpl sends the stored key with later calls.
                        if (res.ContainsKey("success") && (bool)res["success"] && res.ContainsKey("connect_key"))
                        {
                            print("savior connect_key updated");
                            GameManager.connectkey = (string)res["connect_key"];
                        }
                    }
                    else
                    {
                        // On an HTTP error the body is still tried as encrypted JSON. Its code is
                        // turned into an int whether it came as a string or a number; for example
                        // "3004" becomes 3004.
                        try
                        {
                            string resstr = GameManager.responseDecrypt(ajaxs[i].www.text, ajaxs[i].key, iv);
                            UnityEngine.Debug.Log("#02");
                            res = Json.Decode(resstr);
                            // If "code" is missing, the GetType call throws. The catch below then
                            // rebuilds the result from the ERROR_TYPE and ERROR_CODE headers.
                            if (!res["code"].GetType().FullName.Equals("System.Int32"))
                            {
                                res["code"] = int.Parse((string)res["code"]);
                            }
                            else
                            {
                                res["code"] = (int)res["code"];
                            }
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.Log("#02:" + e.Message + "\n" + e.StackTrace);
                            res = new Hashtable();
                            res["type"] = ajaxs[i].www.responseHeaders["ERROR_TYPE"];
                            res["code"] = int.Parse(ajaxs[i].www.responseHeaders["ERROR_CODE"]);
                        }
                        string stt = ajaxs[i].www.responseHeaders["STATUS"];
                        int idx = stt.IndexOf(' ');
                        if (idx >= 0 && (stt.IndexOf(' ', idx + 1) - idx) == 4)
                        {
                            stt = stt.Substring(idx + 1, 3);
                        }
                        else
                        {
                            stt = ajaxs[i].www.error.Substring(0, 3);
                        }
                        try
                        {
                            // A status that is not a number, such as "Ser", falls back to 403.
                            res["status"] = int.Parse(stt);
                        }
                        catch (Exception)
                        {
                            res["status"] = 403;
                        }
                    }
                    // Called without an api name, so the create_user and get_user exceptions in
                    // IsErrorOccurred never apply on this path.
                    if (IsErrorOccurred(res))
                    {
                        retrying = true;
                        // The dialog coroutine queues a fresh request once the user presses retry;
                        // the current entry is removed below either way.
                        StartCoroutine(ExecutionRetryDialog(ajaxs[i], res));
                    }
                    else
                    {
                        answered = true;
                        ajaxs[i].callback(ajaxs[i].post, res);
                    }
                }
                catch (Exception e)
                {
                    print(e);
                    if (!retrying && !answered)
                    {
                        Hashtable failed = new Hashtable();
                        failed["status"] = 403;
                        retrying = true;
                        StartCoroutine(ExecutionRetryDialog(request, failed));
                    }
                }
                if (!retrying)
                {
                    request.www.Dispose();
                }
                ajaxs.RemoveAt(i);
                // The connecting indicator is hidden for each request that finishes;
                // ExecutionRetryDialog shows it again when it queues the retry.
                GameManager.ShowConnecting(false);
                i--;
            }
            else if (Time.realtimeSinceStartup >= request.timeout)
            {
                Hashtable expired = new Hashtable();
                expired["status"] = 408;
                StartCoroutine(ExecutionRetryDialog(request, expired));
                ajaxs.RemoveAt(i);
                GameManager.ShowConnecting(false);
                i--;
            }
        }
    }

    /// <summary>
    /// Fire-and-forget request whose completion is handled in Update. A fresh 32-character IV is
    /// sent in the svr_iv header. With prm, the body is prm as JSON, encrypted with key and IV and
    /// sent as ASCII bytes, and Host names the API host. With null prm there is no body and Host
    /// names the static host. The callback receives the original prm and the decoded reply.
    /// </summary>
    public void Ajax(string url, Hashtable prm, string key, System.Action<Hashtable, Hashtable> callback)
    {
        UnityEngine.Debug.Log("<color=yellow>URL = " + url + "</colo>");

        GameManager.ShowConnecting(true);
        string iv = GenerateIV(32);
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-Type", "application/json; charset=UTF-8");

        header.Add("Host", prm != null ? "v1api.service.example" : "v1static.service.example");
        header.Add("svr_iv", iv);

        print("savior url=" + url + ":param=" + (prm == null ? string.Empty : Json.Encode(prm)));
        // The deadline is absolute: now plus DOWNLOAD_TIMEOUT_SECONDS. Update compares it directly
        // with realtimeSinceStartup.
        AjaxRequest req = new AjaxRequest(
            new WWW(url, prm != null ? Encoding.ASCII.GetBytes(GameManager.requestEncrypt(Json.Encode(prm), key, iv)) : null, header),
            prm, callback, iv, key, Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS
        );
        ajaxs.Add(req);
    }

    /// <summary>
    /// Schedules callback to run from Update once sec seconds of scaled game time have passed.
    /// </summary>
    public void Timer(float sec, System.Action callback)
    {
        TimerRequest req = new TimerRequest(Time.time, sec, callback);
        timers.Add(req);
    }

    /// <summary>
    /// Builds a random string of the given length. Each byte from the cryptographic generator is
    /// taken modulo 62 to choose a character. For example, byte 200 gives 200 % 62 = 14, which is
    /// 'e'.
    /// </summary>
    private string GenerateIV(int length)
    {
        StringBuilder builder = new StringBuilder(length);
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            byte[] randomBytes = new byte[length];
            rng.GetBytes(randomBytes);
            for (var i = 0; i < length; ++i)
            {
                var charIndex = randomBytes[i] % ivChars.Length;
                var ch = ivChars[charIndex];
                builder.Append(ch);
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Coroutine form of a request. It reruns AjaxImpl until IsErrorOccurred accepts the result,
    /// then passes the result to callback. A versionup error keeps showing an update dialog and
    /// never returns. A reboot error shows a dialog, passes the result to callback, sets needreboot
    /// and loads the CheckOBB scene. Other failures are retried automatically
    /// DOWNLOAD_AUTORETRY_COUNT times, each after DOWNLOAD_AUTORETRY_INTERVAL. After that a retry
    /// dialog is shown, and then the automatic count starts again. With a count of 3, that is one
    /// attempt, three silent retries, then a dialog.
    /// </summary>
    public IEnumerator Ajax(string api, Hashtable prm, System.Action<Hashtable> callback)
    {
        UnityEngine.Debug.Log("<color=cyan>API = " + api + "</color>");

        int retryauto = 0;
        Hashtable result = null;
        while (true)
        {
            // AjaxImpl runs as a nested enumerator, and its lambda stores the result before the
            // enumerator finishes, so result is set by the time the loop checks it.
            yield return AjaxImpl(api, prm, (r) =>
            {
                result = r;
            });

            if (!IsErrorOccurred(result, api)) { 
                break; 
            }

            // developerMessage is removed from error_data before the result can reach a dialog or
            // the reboot callback.
            if (result.ContainsKey("error_data") &&
                ((Hashtable)result["error_data"]).ContainsKey("developerMessage"))
            {
                ((Hashtable)result["error_data"]).Remove("developerMessage");
            }

            if (result.ContainsKey("error_data") &&
                ((Hashtable)result["error_data"]).ContainsKey("type") &&
                ((string)((Hashtable)result["error_data"])["type"]).Equals("versionup"))
            {
                string errMessage = GetErrorMessage(result);
                // This loop has no exit. Each time the dialog closes, the fixed store page URL is
                // opened and the dialog is shown again.
                do
                {
                    yield return StartCoroutine(GameManager.ErrorDialog(transform).Show(errMessage, "アップデート"));
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
                } while (true);
            }

            if (result.ContainsKey("error_data") &&
                ((Hashtable)result["error_data"]).ContainsKey("type") &&
                ((string)((Hashtable)result["error_data"])["type"]).Equals("reboot"))
            {
                // A line asking the user to restart the app is added to the server's message.
                string errMessage = GetErrorMessage(result) + "\nアプリを再起動して下さい。";
                yield return StartCoroutine(GameManager.ErrorDialog(transform).Show(errMessage, "起動直後から再開"));
                // Callers get the error result before the scene changes; the coroutine then ends
                // without reaching the final callback.
                if (callback != null) { callback(result); }
                GameManager.needreboot = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene("CheckOBB");
                yield break;
            }

            // Silent retry: waits the interval and loops back to call AjaxImpl again.
            if (retryauto < OHDefines.DOWNLOAD_AUTORETRY_COUNT) 
            {
                retryauto++; 
                yield return new WaitForSeconds(OHDefines.DOWNLOAD_AUTORETRY_INTERVAL);
            }
            else 
            {
                // Resetting the counter means that after the user closes the retry dialog, another
                // full round of silent retries follows.
                retryauto = 0;

                string errorMessage = GetErrorMessage(result);
                print("ErrorDialog:start");
                yield return StartCoroutine(GameManager.ErrorDialog(transform).Show(errorMessage, "リトライ"));
                print("ErrorDialog:end");
            }
        }
        // result cannot be null here, because IsErrorOccurred treats null as an error and the loop
        // only exits on an accepted result.
        if (result != null) {callback(result);}
    }

    // 実装
    private IEnumerator AjaxImpl(string api, Hashtable prm, System.Action<Hashtable> callback)
    {
        // A ticket number in the GameManager queue, or -1 when this call takes none (create_id,
        // initialize, or a call that returns before taking one). A path that took a ticket
        // releases it by incrementing connectable and pushing connectordertimeout forward, so the
        // next ticket holder can go.
        int connectorder = -1;
        Hashtable res = null;
        // With a caller-supplied prm this stays true. With null prm it is true only for apis
        // listed in phpkey. The null prm is replaced by an empty table, so phpkey apis are still
        // sent as POST. isApi later decides whether a successful reply's connect_key is stored.
        bool isApi = true;
        if (prm == null)
        {
            isApi = GameManager.phpkey.ContainsKey(api);
            prm = new Hashtable();
        }
        // application_version is written into the caller's own Hashtable, not a copy.
        prm["application_version"] = 10019;
        if (!api.Equals("create_id"))
        {
            int userId = 0;
            // user_id is added only when GameManager.userid parses as an int; otherwise the field
            // is left out.
            if (int.TryParse(GameManager.userid, out userId))
            {
                prm["user_id"] = userId;
            }
            if (api.Equals("initialize"))
            {
                prm["user_token"] = GameManager.usertoken;
            }
            else
            {
                // Takes the next ticket and waits until connectable reaches it. For example, with
                // connectorder at 5 and connectable at 3, this call gets 5 and waits for two
                // earlier calls to release. If nothing is released within
                // CONNECTORDER_TIMEOUT_SECONDS, connectable is raised by one and the deadline
                // restarts, so a ticket that is never released holds up the queue for one timeout
                // period.
                connectorder = GameManager.connectorder++;

                print("api=" + api + ":connectorder=" + connectorder + ":able=" + GameManager.connectable);
                if (connectorder != GameManager.connectable)
                {
                    GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
                    while (connectorder != GameManager.connectable)
                    {
                        if (Time.realtimeSinceStartup > GameManager.connectordertimeout)
                        {
                            GameManager.connectable++;
                            GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
                        }
                        yield return null;
                    }
                }
                // Makes sure a connect key is held. If CallInitialize reports false, the ticket is
                // released and a 408 is returned, which the coroutine Ajax treats as a retryable
                // failure.
                bool first = false;
                yield return StartCoroutine(CallInitialize((r) =>
                {
                    first = r;
                }));
                if (!first)
                {
                    if (connectorder >= 0)
                    {
                        GameManager.connectable++;
                        GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
                    }
                    res = new Hashtable();
                    res["status"] = 408;
                    callback(res);
                    yield break;
                }
                // Added only after CallInitialize, so a newly fetched key is the one sent.
                prm["connect_key"] = GameManager.connectkey;
            }
        }
        print("savior api=" + api);
        // A non-null result from LocalConnect skips the network completely. The ticket is released
        // and the result is returned as is, with no status added.
        res = GameManager.LocalConnect(api, prm);
        if (res != null)
        {
            if (connectorder >= 0)
            {
                GameManager.connectable++;
                GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
            }
            print("end:api=" + api + ":connectorder=" + connectorder + ":GM:order=" + GameManager.connectorder + ":able=" + GameManager.connectable);
            callback(res);
            yield break;
        }
        string key;
        string url;
        // An api in phpkey posts to the API endpoint. An api in mstkey fetches a static master
        // file with no body, because prm is dropped; the file name comes from
        // mstlist[api]["file"]. Any other api gets an immediate 400.
        if (GameManager.phpkey.ContainsKey(api))
        {
            key = GameManager.phpkey[api];
            url = string.Format("https://v1api.service.example/1.0/{0}.php", api);
        }
        else if (GameManager.mstkey.ContainsKey(api))
        {
            key = GameManager.mstkey[api];
            prm = null;
            string path = (string)((Hashtable)GameManager.mstlist[api])["file"];
            url = string.Format("https://v1static.service.example/resource/mst/{0}", path);
        }
        else
        {
            res = new Hashtable();
            res["status"] = 400;
            callback(res);
            yield break;
        }
        // Each request gets its own IV, sent in svr_iv, so the server can decrypt the body.
        string aes_iv = GenerateIV(32);
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-Type", "application/json; charset=UTF-8");

        header.Add("Host", prm != null ? "v1api.service.example" : "v1static.service.example");
        header.Add("svr_iv", aes_iv);
        print("savior url=" + url + ":param=" + (prm == null ? string.Empty : Json.Encode(prm)));

        UnityEngine.Debug.Log(url);

        // The timeout is based on stalls. At each deadline, if progress has changed since the last
        // mark, the deadline is extended and the mark updated. For example, with a 30 s timeout,
        // progress 0.4 against a mark of 0.1 at t=30 moves the deadline to t=60; if progress is
        // still 0.4 at t=60, the call ends with 408.
        float timeout = Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS;
        WWW www = new WWW(url, prm != null ? Encoding.ASCII.GetBytes(GameManager.requestEncrypt(Json.Encode(prm), key, aes_iv)) : null, header);
        print("isDone=" + www.isDone);
        // Waiting one frame lets the WWW start before the baseline progress is read.
        yield return null;
        float prgmark = www.progress;
        while (!www.isDone)
        {
            // Feeds the shared progress bar shown by AnimationProgress.
            progressValue = www.progress;
            yield return null;

            print("now=" + Time.realtimeSinceStartup + ":end=" + timeout);
            if (Time.realtimeSinceStartup >= timeout)
            {
                if (prgmark != www.progress && www.progress <= 1)
                {
                    timeout = Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS;
                    prgmark = www.progress;
                }
                else
                {
                    if (connectorder >= 0)
                    {
                        GameManager.connectable++;
                        GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
                    }
                    print("end:api=" + api + ":connectorder=" + connectorder + ":GM:order=" + GameManager.connectorder + ":able=" + GameManager.connectable);
                    www.Dispose();
                    res = new Hashtable();
                    res["status"] = 408;
                    callback(res);
                    yield break;
                }
            }
        }
        // Read before the body is parsed. A reply without SVR_IV is decrypted with a null IV.
        string iv = www.responseHeaders.ContainsKey("SVR_IV") ? www.responseHeaders["SVR_IV"] : null;
        // The yields here and in the loops below spread the parsing over several frames; stripping
        // three junk characters, for example, takes three frames.
        yield return 0;
        if (string.IsNullOrEmpty(www.error))
        {
            string txt = www.text;

            while (txt.Length > 0 && (txt[0] < 'A' || txt[0] > 'Z') && (txt[0] < 'a' || txt[0] > 'z') &&
                (txt[0] < '0' || txt[0] > '9') && txt[0] != '+' && txt[0] != '/')
            {
                txt = txt.Substring(1);
                yield return 0;
            }

            string resstr = null;
            Dictionary<string, string> headers = www.responseHeaders;
            // The server's DATE response header sets GameManager.now_date.
            if (headers.ContainsKey("DATE"))
            {
                GameManager.now_date = DateTime.Parse(headers["DATE"]);
            }
            // A failed decryption leaves resstr null. The decode below then fails too, and the
            // reply becomes an empty table, so a garbled success ends as just status 200.
            try
            {
                resstr = GameManager.responseDecrypt(txt, key, iv);
            }
            catch (System.Exception)
            {
            }
            yield return 0;

            print("savior resstr=" + (resstr == null ? string.Empty : System.Text.RegularExpressions.Regex.Unescape(resstr)));

            try
            {
                res = JsonToHashtable.Decode(resstr);
            }
            catch (System.Exception)
            {
                res = new Hashtable();
            }
            yield return 0;

            // search_friend replies carry their own status field. It is kept as friend_status
            // before status is overwritten with the HTTP result.
            if (api.Equals("search_friend") && res.ContainsKey("status"))
            {
                res["friend_status"] = res["status"];
            }
            res["status"] = 200;
            // A successful reply from a phpkey call replaces connectkey. If the reply has no
            // connect_key, the key becomes null, and CallInitialize then fetches a new one on the
            // next ordered call.
            if (isApi && res.ContainsKey("success") && (bool)res["success"])
            {
                print("savior connect_key updated");
                GameManager.connectkey = (string)res["connect_key"];
            }
            if (connectorder >= 0)
            {
                GameManager.connectable++;
                GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
            }
            print("end:api=" + api + ":connectorder=" + connectorder + ":GM:order=" + GameManager.connectorder + ":able=" + GameManager.connectable);
        }
        else
        {
            // On an HTTP error the ticket is released before the body is parsed, so queued calls
            // can continue sooner.
            if (connectorder >= 0)
            {
                GameManager.connectable++;
                GameManager.connectordertimeout = Time.realtimeSinceStartup + OHDefines.CONNECTORDER_TIMEOUT_SECONDS;
            }
            print("end:api=" + api + ":connectorder=" + connectorder + ":GM:order=" + GameManager.connectorder + ":able=" + GameManager.connectable);
            string resstr = null;
            try
            {
                resstr = GameManager.responseDecrypt(www.text, key, iv);
            }
            catch (System.Exception)
            {
            }
            yield return 0;
            try
            {
                res = Json.Decode(resstr);
            }
            catch (System.Exception)
            {
            }
            yield return 0;

            // When decryption or decoding failed, an empty table still carries the status set
            // below.
            if (res == null)
            {
                res = new Hashtable();
            }
            try
            {
                res["status"] = int.Parse(www.error.Substring(0, 3));
            }
            catch
            {
                try
                {
                    // 設定
                    string stt = null;

                    if (www.responseHeaders.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> entry in www.responseHeaders)
                        {
                            if (entry.Key.ToLower().Equals("http__code"))
                            {
                                stt = entry.Value;
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(stt))
                    {
                        res["status"] = 403;
                    }
                    else
                    {
                        res["status"] = int.Parse(stt);
                    }
                }
                catch
                {
                    res["status"] = 403;
                }
            }
            yield return 0;
        }
        // Every path that reaches here disposes the WWW before the callback; the timeout path
        // disposed it earlier.
        www.Dispose();
        callback(res);
    }

    /// <summary>
    /// Gets a connect key through the initialize API. It sends the user id, token, locale and
    /// device fields, encrypted with phpkey["initialize"]. A successful reply stores connect_key,
    /// sets the state to 0 and reports true. Timeouts, parse failures and replies without success
    /// set the state back to 1 and report false, so the next ordered call tries again. While a call
    /// is running the state is -1, and other callers get false straight away.
    /// </summary>
    private IEnumerator CallInitialize(System.Action<bool> callback)
    {
        if (regetConnectKey == 0 && string.IsNullOrEmpty(GameManager.connectkey))
        {
            regetConnectKey = 1;
        }

        // 0 means a key is already held, so no request is made.
        if (regetConnectKey == 0)
        {
            callback(true);
            yield break;
        }
        else if (regetConnectKey < 0)
        {
            callback(false);
            yield break;
        }
        // Marked as running before the first yield, so other ordered calls that get here during
        // the request return false instead of sending another initialize.
        regetConnectKey = -1;
        Hashtable data = new Hashtable();
        data["application_version"] = 10019;
        data["user_id"] = Convert.ToInt32(GameManager.userid);
        data["user_token"] = GameManager.usertoken;
        data["store_id"] = 2;
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        string androidId = secure.CallStatic<string>("getString", contentResolver, "android_id");
        AndroidJavaObject TM = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
        string imei = TM.Call<string>("getDeviceId");
        string simId = TM.Call<string>("getSimSerialNumber");
        data["locale"] = Application.systemLanguage.ToString();
        data["model"] = SystemInfo.deviceModel;
        data["device_name"] = SystemInfo.deviceName;
        data["os_name"] = SystemInfo.operatingSystem;
        //OS情報なかった
        data["os_version"] = SystemInfo.operatingSystem;
        data["device_token"] = string.Empty;
        string key = GameManager.phpkey["initialize"];
        string url = "https://v1api.service.example/1.0/initialize.php";
        string aes_iv = GenerateIV(32);
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-Type", "application/json; charset=UTF-8");
        header.Add("Host", "v1api.service.example");
        header.Add("svr_iv", aes_iv);
        // Same stall-based timeout as AjaxImpl: the deadline moves only while download progress
        // keeps changing.
        float timeout = Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS;
        WWW www = new WWW(url, Encoding.ASCII.GetBytes(GameManager.requestEncrypt(Json.Encode(data), key, aes_iv)), header);
        yield return null;
        float prgmark = www.progress;
        while (!www.isDone)
        {
            progressValue = www.progress;
            yield return null;
            print("now=" + Time.realtimeSinceStartup + ":end=" + timeout);
            if (Time.realtimeSinceStartup >= timeout)
            {
                if (prgmark != www.progress && www.progress <= 1)
                {
                    timeout = Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS;
                    prgmark = www.progress;
                }
                else
                {
                    www.Dispose();
                    regetConnectKey = 1;
                    callback(false);
                    yield break;
                }
            }
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            regetConnectKey = 1;
            yield break;
        }
        string iv = www.responseHeaders.ContainsKey("SVR_IV") ? www.responseHeaders["SVR_IV"] : null;
        string txt = www.text;
        // Drops leading characters that are not base64, the same way as the other response paths,
        // but within a single frame.
        while (txt.Length > 0 && (txt[0] < 'A' || txt[0] > 'Z') && (txt[0] < 'a' || txt[0] > 'z') &&
                (txt[0] < '0' || txt[0] > '9') && txt[0] != '+' && txt[0] != '/')
        {
            txt = txt.Substring(1);
        }
        string resstr = null;
        Hashtable res = null;
        try
        {
            resstr = GameManager.responseDecrypt(txt, key, iv);
            res = JsonToHashtable.Decode(resstr);
        }
        catch
        {
            www.Dispose();
            regetConnectKey = 1;
            callback(false);
            yield break;
        }
        www.Dispose();
        // A reply counts only if it decoded and has success set to true; anything else asks for
        // another initialize later.
        if (res == null || !res.ContainsKey("success") || !(bool)res["success"])
        {
            regetConnectKey = 1;
            callback(false);
            yield break;
        }
        GameManager.connectkey = (string)res["connect_key"];
        regetConnectKey = 0;
        callback(true);
    }

    /// <summary>
    /// Downloads one resource to GameManager.datapath. Paths starting with movie/dm, and
    /// AssetBundle/ paths outside sound/se, go through DownloadAssetBundle, which skips files that
    /// already exist. Everything else is fetched whole with WWW and written to disk. Each route
    /// repeats until it succeeds: automatic retries first, then a retry dialog. The callback gets 0
    /// on success and 10 when the file cannot be written even after creating its directories.
    /// </summary>
    public IEnumerator DlData(string path, System.Action<int> callback)
    {
        int retryauto = 0;
        string url = path;
        
        UnityEngine.Debug.Log("<color=magenta>path = " + path + "</color>");

        // For movie files the remote path is the given path itself, and it is saved under the same
        // relative path.
        if (path.StartsWith("movie/dm"))
        {
            
            string downloadURL = "https://v1static.service.example/resource/" + url;
            string outputPath = GameManager.datapath + path;

            object currentValue = null;
            while (true)
            {
                // The nested enumerator is stepped by hand so that the last value it yields can be
                // checked afterwards. DownloadAssetBundle ends with null on success and with the
                // error object on failure. Each value is also passed on to Unity.
                IEnumerator coroutine = DownloadAssetBundle(downloadURL, outputPath);
                while (coroutine.MoveNext()) 
                {
                    currentValue = coroutine.Current;
                    yield return currentValue;
                }

                // A null last value means the download finished or the file was already there.
                if (currentValue == null) { break; }

                UnityEngine.Debug.Log("<color=magenta>url   = " + downloadURL + "</color>");
                UnityEngine.Debug.Log("<color=magenta>path  = " + outputPath + "</color>");
                UnityEngine.Debug.Log("<color=magenta>error = " + currentValue.ToString() +"</color>");

                if (retryauto < OHDefines.DOWNLOAD_AUTORETRY_COUNT) {
                    retryauto++;
                    yield return new WaitForSeconds(OHDefines.DOWNLOAD_AUTORETRY_INTERVAL);
                }
                else
                {
                    retryauto = 0;
                    yield return StartCoroutine(GameManager.ErrorDialog(transform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ"));
                }
            }
            callback(0);
            yield break;
        }

        // The AssetBundle/ prefix is removed, and the remote copy lives under android/. For
        // example, "AssetBundle/chara/x" is fetched from android/chara/x and saved to datapath +
        // "chara/x". sound/se paths skip this branch and use the plain WWW download below, with
        // the same android/ URL.
        if (path.StartsWith("AssetBundle/"))
        {
            path = path.Substring("AssetBundle/".Length);

            UnityEngine.Debug.Log("<color=magenta>path = " + path + "</color>");

            url = "android/" + path;
            if (!path.StartsWith("sound/se"))
            {
                string downloadURL = "https://v1static.service.example/resource/" + url;
                string outputPath = GameManager.datapath + path;

                object currentValue = null;
                while (true)
                {
                    IEnumerator coroutine = DownloadAssetBundle(downloadURL, outputPath);
                    while (coroutine.MoveNext()) 
                    {
                        currentValue = coroutine.Current;
                        yield return currentValue;
                    }
                    
                    if (currentValue == null) { break; }

                    UnityEngine.Debug.Log("<color=magenta>url   = " + downloadURL + "</color>");
                    UnityEngine.Debug.Log("<color=magenta>path  = " + outputPath + "</color>");
                    UnityEngine.Debug.Log("<color=magenta>error = " + currentValue.ToString() +"</color>");

                    if (retryauto < OHDefines.DOWNLOAD_AUTORETRY_COUNT) {
                        retryauto++;
                        yield return new WaitForSeconds(OHDefines.DOWNLOAD_AUTORETRY_INTERVAL);
                    }
                    else
                    {
                        retryauto = 0;
                        yield return StartCoroutine(GameManager.ErrorDialog(transform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ"));
                    }
                }
                callback(0);
                yield break;
            }
        }

        // Plain download loop with the same stall-based timeout. It breaks only when the WWW is
        // done without an error; otherwise the WWW is disposed and retried.
        WWW www = null;
        while (true)
        {
            float timeout = Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS;
            www = new WWW("https://v1static.service.example/resource/" + url);
            yield return null;
            float prgmark = www.progress;
            while (!www.isDone)
            {
                progressValue = www.progress;
                yield return null;
                if (Time.realtimeSinceStartup >= timeout)
                {
                    if (prgmark != www.progress && www.progress <= 1)
                    {
                        timeout = Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS;
                        prgmark = www.progress;
                    }
                    else
                    {
                        // Leaving the wait loop early leaves isDone false, so the check below
                        // treats it as a failed attempt.
                        break;
                    }
                }
            }
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                break;
            }
            www.Dispose();
            if (retryauto < OHDefines.DOWNLOAD_AUTORETRY_COUNT) 
            { 
                retryauto++;
                yield return new WaitForSeconds(OHDefines.DOWNLOAD_AUTORETRY_INTERVAL);
            }
            else
            {
                retryauto = 0;
                yield return StartCoroutine(GameManager.ErrorDialog(transform).Show("通信エラーが発生しました。\n電波の良い場所で再度お試しください。", "リトライ"));
            }
        }
        // The first write attempt assumes the directory exists. If it throws, each parent
        // directory is created and the write is tried once more.
        bool comp = false;
        try
        {
            System.IO.File.WriteAllBytes(GameManager.datapath + path, www.bytes);
            comp = true;
            callback(0);
        }
        catch (Exception)
        {
        }
        if (!comp)
        {
            // Walks every '/' in path and creates the missing prefixes. For "a/b/c.dat" it checks
            // datapath+"a" and then datapath+"a/b".
            int i = -1;
            while ((i = path.IndexOf('/', i + 1)) >= 0)
            {
                if (!System.IO.Directory.Exists(GameManager.datapath + path.Substring(0, i)))
                {
                    System.IO.Directory.CreateDirectory(GameManager.datapath + path.Substring(0, i));
                    yield return 0;
                }
            }
            try
            {
                System.IO.File.WriteAllBytes(GameManager.datapath + path, www.bytes);
                callback(0);
            }
            catch (Exception)
            {
                // 10 reports that the file could not be written even after creating the
                // directories.
                callback(10);
            }
        }
        www.Dispose();
        yield return 0;
    }

    /// <summary>
    /// For apis not in the list, deletes the rows of table api that match where, then inserts row
    /// with its master record added. The master table name is api without its first four
    /// characters, so "get_item" reads item_mst matched on item_id. The listed apis do nothing
    /// here.
    /// </summary>
    public void UpdateApi(string api, Hashtable row, string where, System.Action<bool> callback)
    {
        switch (api)
        {
            case "get_achivement":
            case "get_deck":
            case "get_savior":
            case "get_savior_dictionary":
            case "get_supporter":
            case "get_friend":
            case "get_presentbox":
                break;
            default:
                {
                    string tb = api.Substring(4);
                    GameManager.userdb.ExecuteNonQuery("delete from " + api + " where " + where);
                    InsertUserData(api, ExpandMaster(row, tb + "_id", tb, tb + "_id"));
                }
                break;
        }
    }

    /// <summary>
    /// Fetches api through the coroutine Ajax and rebuilds its local table. A failed or
    /// unsuccessful reply stops quietly. If CheckMaster finds a new master list version,
    /// callback(true) is called and nothing is written. Otherwise the tables are created and the
    /// rows inserted inside one transaction on each database, and callback(false) follows.
    /// isTransaction is true during the insert so that InsertUserData and ExpandSavior leave
    /// transaction handling to this method.
    /// </summary>
    public IEnumerator DlApi(string api, Hashtable data, System.Action<bool> callback = null)
    {
        yield return 0;

        Hashtable res = null;
        yield return StartCoroutine(Ajax(api, data, (r) =>
        {
            res = r;
        }));

        if ((int)res["status"] != 200 || !(bool)res["success"])
        {
            print("savior TopMovie.DlApi(" + api + ") www error:status=" + res["status"] + ":success=" + res["success"]);
            yield break;
        }
        if (CheckMaster(res))
        {
            if (callback != null)
            {
                callback(true);
            }
            yield break;
        }
        if (GameManager.userdb == null)
        {
            GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
        }
        if (GameManager.masterdb == null)
        {
            GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
        }
        GameManager.userdb.transactionStart();
        GameManager.masterdb.transactionStart();
        GameManager.isTransaction = true;
        // CreateTable runs for the api table, and for get_friend also the _request and _wait
        // tables, each in its own committed pair of transactions before any rows are inserted.
        CreateTable(api);
        GameManager.userdb.transactionCommit();
        GameManager.masterdb.transactionCommit();
        if (api == "get_friend")
        {
            GameManager.userdb.transactionStart();
            GameManager.masterdb.transactionStart();
            CreateTable(api + "_request");
            GameManager.userdb.transactionCommit();
            GameManager.masterdb.transactionCommit();
            GameManager.userdb.transactionStart();
            GameManager.masterdb.transactionStart();
            CreateTable(api + "_wait");
            GameManager.userdb.transactionCommit();
            GameManager.masterdb.transactionCommit();
        }
        GameManager.userdb.transactionStart();
        GameManager.masterdb.transactionStart();
        switch (api)
        {
            // Each achievement is expanded with its achievement master record. Its group id and
            // name are then copied from a second achievement master record whose _id equals the
            // first record's ref.
            case "get_achivement":
                {
                    dbindex = 0;
                    foreach (Hashtable row in ((Hashtable)res["achievement_data"]).Values)
                    {
                        Hashtable prm = ExpandMaster(row, "achievement_id", "achievement", "achievement_mst__achievement_id");
                        Hashtable mst = prm["achievement_mst"] as Hashtable;
                        Hashtable group = ReadMaster("achievement", "_id = " + SqlValue(mst["ref"]));
                        mst["achievement_group_id"] = group["achievement_group_id"];
                        mst["achievement_group_name"] = group["achievement_group_name"];
                        InsertUserData(api, prm);
                    }
                }
                break;
            case "get_deck":
                {
                    dbindex = 0;
                    foreach (Hashtable row in ((Hashtable)res["deck_data"]).Values)
                    {
                        // Rows that wrap their content in deck_structure are stored by that inner
                        // table; others are stored as they are.
                        if (row.ContainsKey("deck_structure"))
                        {
                            InsertUserData(api, (Hashtable)row["deck_structure"]);
                        }
                        else
                        {
                            InsertUserData(api, row);
                        }
                    }
                }
                break;
            case "get_savior":
                {
                    dbindex = 0;
                    foreach (Hashtable row in ((Hashtable)res["savior_data"]).Values)
                    {
                        // ExpandSavior adds skill and unit master data to the inner
                        // savior_structure before it is stored.
                        Hashtable r = ExpandSavior((Hashtable)row["savior_structure"]);
                        InsertUserData(api, r);
                    }
                }
                break;
            case "get_savior_dictionary":
                {
                    dbindex = 0;
                    foreach (Hashtable row in ((Hashtable)res["savior_data"]).Values)
                    {
                        Hashtable prm = (Hashtable)row.Clone();
                        // A clone is changed so the decoded reply is left as it was; unit_data is
                        // replaced by GameManager.Ajax2List's result before storing.
                        prm["unit_data"] = GameManager.Ajax2List((Hashtable)prm["unit_data"]);
                        print("savior get_s_dic:prm="+Json.Encode(prm));
                        InsertUserData(api, prm);
                    }
                }
                break;
            // No rows are inserted for supporters; the table is only created above.
            case "get_supporter":
                {
                    dbindex = 0;
                }
                break;
            case "get_friend":
                {
                    dbindex = 0;
                    // Each friend list is iterated only when it was decoded as a Hashtable; a
                    // value decoded as a List is skipped.
                    if (!res["friend_data"].GetType().Name.StartsWith("List"))
                    {
                        foreach (Hashtable row in ((Hashtable)res["friend_data"]).Values)
                        {
                            InsertUserData(api, row);
                        }
                    }
                    if (!res["request_friend_data"].GetType().Name.StartsWith("List"))
                    {
                        foreach (Hashtable row in ((Hashtable)res["request_friend_data"]).Values)
                        {
                            InsertUserData(api + "_request", row);
                        }
                    }
                    if (!res["wait_friend_data"].GetType().Name.StartsWith("List"))
                    {
                        foreach (Hashtable row in ((Hashtable)res["wait_friend_data"]).Values)
                        {
                            InsertUserData(api + "_wait", row);
                        }
                    }
                }
                break;
            case "get_presentbox":
                {
                    dbindex = 0;
                    // This break leaves the outer switch, so a null present list still reaches the
                    // final commit and callback.
                    if (res["present_data"] == null)
                    {
                        break;
                    }
                    foreach (Hashtable row in ((Hashtable)res["present_data"]).Values)
                    {
                        Hashtable prm = (Hashtable)row.Clone();
                        int data_type = Convert.ToInt32(prm["data_type"]);
                        // data_type picks which master record is attached. Types not listed here,
                        // such as 7 or 8, are stored without master data.
                        switch (data_type)
                        {
                            case 1:
                                prm["savior_mst"] = ReadMaster("savior", "unit_id = " + SqlValue(prm["data_id"]));
                                break;
                            case 2:
                                prm["item_mst"] = ReadMaster("item", "item_id = " + SqlValue(prm["data_id"]));
                                break;
                            case 3:
                                prm["mix_material_mst"] = ReadMaster("mix_material", "mix_material_id = " + SqlValue(prm["data_id"]));
                                break;
                            case 4:
                                prm["awake_material_mst"] = ReadMaster("awake_material", "awake_material_id = " + SqlValue(prm["data_id"]));
                                break;
                            case 5:
                                prm["summon_material_mst"] = ReadMaster("summon_material", "summon_material_id = " + SqlValue(prm["data_id"]));
                                break;
                            case 6:
                                prm["accessory_mst"] = ReadMaster("accessory", "accessory_id = " + SqlValue(prm["data_id"]));
                                break;
                            case 9:
                                prm["bgm_mst"] = ReadMaster("bgm", "bgm_id = " + SqlValue(prm["data_id"]));
                                break;
                        }
                        InsertUserData(api, prm);
                    }
                }
                break;
            case "get_bgm":
                {
                    dbindex = 0;
                    if (res["bgm_data"].GetType().Name.StartsWith("List"))
                    {
                        break;
                    }
                    foreach (Hashtable row in ((Hashtable)res["bgm_data"]).Values)
                    {
                        InsertUserData(api, (Hashtable)row["bgm_structure"]);
                    }
                }
                break;
            case "get_bgm_scene":
                {
                    dbindex = 0;
                    foreach (Hashtable row in ((Hashtable)res["scene_data"]).Values)
                    {
                        InsertUserData(api, row);
                    }
                    // The transactions are committed before the BGM lookups and restarted after
                    // them, so the commit after the switch still has open transactions to close.
                    GameManager.userdb.transactionCommit();
                    GameManager.masterdb.transactionCommit();

                    // Scenes 1, 3 and 4 set the home, battle and boss BGM. A missing row or a
                    // bgm_id of 0 falls back to the OHDefines default. A bgm_id with no bgm_mst
                    // filename leaves the current value unchanged.
                    Hashtable ht = GameManager.GetSqlOne("get_bgm_scene", "scene = 1");
                    if (ht == null || ht["bgm_id"] == null || (int)ht["bgm_id"] == 0)
                    {
                        GameManager.home_bgm = OHDefines.BGM_HOME;
                    }
                    else
                    {
                        ht = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + ht["bgm_id"]);
                        if (ht != null && ht["bgm_filename"] != null)
                        {
                            GameManager.home_bgm = (string)ht["bgm_filename"];
                        }
                    }
                    ht = GameManager.GetSqlOne("get_bgm_scene", "scene = 3");
                    if (ht == null || ht["bgm_id"] == null || (int)ht["bgm_id"] == 0)
                    {
                        GameManager.battle_bgm = OHDefines.BGM_ZAKO;
                    }
                    else
                    {
                        ht = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + ht["bgm_id"]);
                        if (ht != null && ht["bgm_filename"] != null)
                        {
                            GameManager.battle_bgm = (string)ht["bgm_filename"];
                        }
                    }
                    ht = GameManager.GetSqlOne("get_bgm_scene", "scene = 4");
                    if (ht == null || ht["bgm_id"] == null || (int)ht["bgm_id"] == 0)
                    {
                        GameManager.battle_bgm_for_boss = OHDefines.BGM_BOSS;
                    }
                    else
                    {
                        ht = GameManager.GetSqlOne("bgm_mst", "bgm_id = " + ht["bgm_id"]);
                        if (ht != null && ht["bgm_filename"] != null)
                        {
                            GameManager.battle_bgm_for_boss = (string)ht["bgm_filename"];
                        }
                    }
                    GameManager.userdb.transactionStart();
                    GameManager.masterdb.transactionStart();
                }
                break;
            case "get_top_banner":
                {
                    dbindex = 0;
                    // lasthomelink is updated from top_banner_version whether or not any banner
                    // rows were sent.
                    if (!res.ContainsKey("top_banner_data") || res["top_banner_data"].GetType().Name.StartsWith("List"))
                    {
                        if (res.ContainsKey("top_banner_version"))
                        {
                            GameManager.lasthomelink = System.Convert.ToInt32(res["top_banner_version"]);
                        }
                        break;
                    }
                    foreach (Hashtable row in ((Hashtable)res["top_banner_data"]).Values)
                    {
                        InsertUserData(api, row);
                    }
                    if (res.ContainsKey("top_banner_version"))
                    {
                        GameManager.lasthomelink = System.Convert.ToInt32(res["top_banner_version"]);
                    }

                }
                break;
            case "get_tower_quest":
                {
                    dbindex = 0;
                    if (!res.ContainsKey("quest_data") || res["quest_data"].GetType().Name.StartsWith("List"))
                    {
                        break;
                    }
                    foreach (Hashtable row in ((Hashtable)res["quest_data"]).Values)
                    {
                        InsertUserData(api, row);
                    }
                }
                break;
            default:
                {
                    // Generic case: mstname is the api without its first four characters, so
                    // "get_item" reads item_data. Each row must carry item_id either directly or
                    // inside item_structure. A row with neither shows an invalid-user-data dialog
                    // and is skipped once the dialog closes.
                    dbindex = 0;
                    string mstname = api.Substring(4);
                    if (res[mstname + "_data"].GetType().Name.Equals("Hashtable"))
                    {
                        foreach (Hashtable row in ((Hashtable)res[mstname + "_data"]).Values)
                        {
                            if (row.ContainsKey(mstname + "_id"))
                            {
                                InsertUserData(api, ExpandMaster(row, mstname + "_id", mstname, mstname + "_id"));
                            }
                            else if (row.ContainsKey(mstname + "_structure") && ((Hashtable)row[mstname + "_structure"]).ContainsKey(mstname + "_id"))
                            {
                                InsertUserData(api, ExpandMaster((Hashtable)row[mstname + "_structure"], mstname + "_id", mstname, mstname + "_id"));
                            }
                            else
                            {
                                ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                                yield return StartCoroutine(dlg.Show("ユーザーデータが不正です。", "Close"));
                            }
                        }
                    }
                }
                break;
        }
        GameManager.userdb.transactionCommit();
        GameManager.masterdb.transactionCommit();
        GameManager.isTransaction = false;
        if (callback != null)
        {
            callback(false);
        }
    }

    /// <summary>
    /// Adds master data to a savior row. When skill_data is a Hashtable, it is replaced by a list
    /// of skills, each with its master record: skill_type 1 and 2 use passive_skill_mst, 3 to 5 use
    /// active_skill_mst, and other types are dropped. The row is then expanded with savior_mst on
    /// unit_id. The caller's row has its skill_data replaced. A master transaction is opened and
    /// committed here only when no outer transaction is active.
    /// </summary>
    public Hashtable ExpandSavior(Hashtable row)
    {
        if (!GameManager.isTransaction)
        {
            GameManager.masterdb.transactionStart();
        }

        Hashtable res = new Hashtable();
        if (!row["skill_data"].GetType().Name.Equals("Hashtable"))
        {
            res = ExpandMaster(row, "unit_id", "savior", "unit_id");

            if (!GameManager.isTransaction)
            {
                GameManager.masterdb.transactionCommit();
            }

            return res;
        }
        Hashtable skill_data = (Hashtable)row["skill_data"];
        List<Hashtable> skill_list = new List<Hashtable>();
        foreach (Hashtable skill in skill_data.Values)
        {
            Hashtable s;
            switch ((int)skill["skill_type"])
            {
                case 1: s = ExpandMaster(skill, "passive_skill", "passive_skill_id = " + SqlValue(skill["skill_id"])); break;
                case 2: s = ExpandMaster(skill, "passive_skill", "passive_skill_id = " + SqlValue(skill["skill_id"])); break;
                case 3: s = ExpandMaster(skill, "active_skill", "active_skill_id = " + SqlValue(skill["skill_id"])); break;
                case 4: s = ExpandMaster(skill, "active_skill", "active_skill_id = " + SqlValue(skill["skill_id"])); break;
                case 5: s = ExpandMaster(skill, "active_skill", "active_skill_id = " + SqlValue(skill["skill_id"])); break;
                default: continue;
            }
            skill_list.Add(s);
        }

        row["skill_data"] = skill_list;

        res = ExpandMaster(row, "unit_id", "savior", "unit_id");

        if (!GameManager.isTransaction)
        {
            GameManager.masterdb.transactionCommit();
        }

        return res;
    }

    /// <summary>
    /// Opens the user database on first use, then hands table creation to
    /// GameManager.CreateDbTableEx.
    /// </summary>
    private void CreateTable(string table)
    {
        if (GameManager.userdb == null)
        {
            GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
        }

        GameManager.CreateDbTableEx(GameManager.userdb, table, true);
    }

    // マスタを拡張
    private Hashtable ExpandMaster(Hashtable src, string srckey, string table, string idkey)
    {
        // Returns a shallow clone of src with a table_mst entry holding the master fields found by
        // idkey = src[srckey]. For example, with unit_id 12 and table savior it reads savior_mst
        // where unit_id = 12 and stores those fields under savior_mst. If the lookup fails,
        // savior_mst is left as an empty table.
        Hashtable ht = (Hashtable)src.Clone();
        ht[table + "_mst"] = new Hashtable();
        Hashtable mst = ReadMaster(table, idkey + " = " + SqlValue(src[srckey]));
        foreach (DictionaryEntry kv in mst)
        {
            ((Hashtable)ht[table + "_mst"])[kv.Key] = kv.Value;
        }
        return ht;
    }

    /// <summary>
    /// Same as the other overload, but the caller supplies the whole where clause.
    /// </summary>
    private Hashtable ExpandMaster(Hashtable src, string table, string where)
    {
        Hashtable ht = (Hashtable)src.Clone();
        ht[table + "_mst"] = new Hashtable();
        Hashtable mst = ReadMaster(table, where);
        foreach (DictionaryEntry kv in mst)
        {
            ((Hashtable)ht[table + "_mst"])[kv.Key] = kv.Value;
        }
        return ht;
    }

    /// <summary>
    /// Reads one master record. When where matches several rows, it narrows them to ref = 0. If not
    /// exactly one row is left, it shows an error dialog and returns an empty table. The data
    /// column is decrypted with the table's mstkey and mstkey["mst"] as IV, then decoded as JSON.
    /// Its checkkey must match the row's _id, ref and each indexed column, otherwise an exception
    /// is thrown. checkkey is removed before the record is returned.
    /// </summary>
    private Hashtable ReadMaster(string table, string where)
    {
        if (GameManager.masterdb == null)
        {
            GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
        }
        print("ReadMaster sql=select * from " + table + "_mst where " + where);
        DataTable q = GameManager.masterdb.ExecuteQueryEx("select * from " + table + "_mst where " + where);
        if (q.Rows.Count > 1)q = GameManager.masterdb.ExecuteQueryEx("select * from " + table + "_mst where " + where + " and ref = 0");
        if (q.Rows.Count != 1)
        {
            GameManager.ErrorDialog(this, null, table + "_mst には " + where + " のデータが" + (q.Rows.Count > 0 ? "複数存在します。" : "ありません。"));
            return new Hashtable();
        }
        DataRow prm = q.Rows[0];
        Hashtable mst = Json.Decode(GameManager.responseDecrypt((string)prm["data"], GameManager.mstkey[table], GameManager.mstkey["mst"]));
        Hashtable check = (Hashtable)mst["checkkey"];
        if ((int)prm["_id"] != (int)check["_id"] || (int)prm["ref"] != (int)check["ref"])
        {
            throw new Exception();
        }
        // indexkey lists column names and their types in alternating order, so j steps by 2 and
        // reads only the names.
        object[] indexes = ((List<object>)GameManager.indexkey[table + "_mst"]).ToArray();
        for (int j = 0; j < indexes.Length; j += 2)
        {
            string idx = (string)indexes[j];
            // An indexed column missing from checkkey must be null in the row. Values that are
            // neither int nor string are not compared.
            if (check.ContainsKey(idx))
            {
                if (prm[idx] is int)
                {
                    if ((int)check[idx] != (int)prm[idx])
                    {
                        throw new Exception();
                    }
                }
                else if (prm[idx] is string)
                {
                    if ((string)check[idx] != (string)prm[idx])
                    {
                        throw new Exception();
                    }
                }
            }
            else if (prm[idx] != null)
            {
                throw new Exception();
            }
        }
        mst.Remove("checkkey");
        return mst;
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, so "O'Neil" becomes "O''Neil";
    /// null becomes an empty string.
    /// </summary>
    private static string EscapeSqlText(object value)
    {
        return value == null ? string.Empty : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Turns a value into an SQL literal. null becomes null. An integer string is normalized, so
    /// "+007" becomes 7. Other finite numbers use round-trip format, so "1.5e3" becomes 1500.
    /// Everything else is quoted with its quotes doubled, including "1,000", which neither parse
    /// accepts, and true, which becomes 'True'.
    /// </summary>
    private static string SqlValue(object value)
    {
        if (value == null)
        {
            return "null";
        }
        string s = Convert.ToString(value, CultureInfo.InvariantCulture);
        long l;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
        {
            return l.ToString(CultureInfo.InvariantCulture);
        }
        double d;
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d))
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }
        return "'" + s.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Writes the top-level row for tablename. It walks the indexkey name/type pairs, adding each
    /// leading column that row contains. Text columns use EscapeSqlText and others use SqlValue.
    /// The walk stops at the first key row lacks. The row gets the next dbindex as _id, ref 0, and
    /// data set to the whole row as JSON, encrypted with phpkey[tablename] and mstkey["mst"]. Keys
    /// after the stop point are handed to ExpandUser, which writes child rows that point to this
    /// _id.
    /// </summary>
    public void InsertUserData(string tablename, Hashtable row)
    {
        if (!GameManager.isTransaction)
        {
            GameManager.userdb.transactionStart();
        }

        string sql = "insert into " + tablename + " ( ";
        string val = "values( ";
        string select = "select data from " + tablename + " where ";
        object[] keys = ((List<object>)GameManager.indexkey[tablename]).ToArray();
        int i = 0;
        for (; i < keys.Length; i += 2)
        {
            string key = (string)keys[i];
            if (!row.ContainsKey(key))
            {
                break;
            }

            sql += key + ", ";
            if (keys[i + 1].Equals("text"))
            {
                val += "'" + EscapeSqlText(row[key]) + "', ";
                select += key + "='" + EscapeSqlText(row[key]) + "' and ";
            }
            else
            {
                val += SqlValue(row[key]) + ", ";
                select += key + "=" + SqlValue(row[key]) + " and ";
                row[key] = row[key];
            }
        }
        // These copies keep the column and value list from before _id is added, so child rows
        // written by ExpandUser repeat the parent's index columns.
        string insert = string.Copy(sql);
        string values = string.Copy(val);
        dbindex++;
        int refer = dbindex;

        sql += "_id, ref, ";
        val += dbindex + ", 0, ";
        val += "\"" + GameManager.requestEncrypt(Json.Encode(row), GameManager.phpkey[tablename], GameManager.mstkey["mst"]) + "\" )";
        sql += "data ) " + val;

        // Removes the trailing " and " from the last condition.
        select = select.Substring(0, select.Length - 5);
        GameManager.userdb.ExecuteNonQueryEx(sql);
        DataTable q = GameManager.userdb.ExecuteQueryEx(select);
        // For example, with indexkey columns user_id, savior_id and skill_data__skill_id, a row
        // without skill_data__skill_id stops i at 4, and ExpandUser continues from there.
        if (i < keys.Length)
        {
            ExpandUser(keys, ref i, row, insert, values, refer, null, tablename);
        }

        if (!GameManager.isTransaction)
            GameManager.userdb.transactionCommit();
    }

    public void ExpandUser(object[] keys, ref int ik, Hashtable prm, string sql, string val, int refer, string cur, string tablename)
    {
        // Recursively writes child rows for nested keys. cur is the prefix of the current level,
        // such as "skill_data__". A key with a further "__" goes down into prm[head], which may be
        // a Hashtable or a list of Hashtables. Each list element restarts at the same key index,
        // so every element is written with the same columns. Keys with no further "__" go to
        // ExpandUserWrite, which inserts one row for this level. The loop stops at the first key
        // outside cur.
        if (ik >= keys.Length)
        {
            return;
        }
        while (ik < keys.Length)
        {
            string key = (string)keys[ik];
            if (cur != null) 
            { 
                if (!key.StartsWith(cur)) 
                { 
                    break; 
                }
                key = key.Substring(cur.Length);
            }

            int i = key.IndexOf("__");
            print("savior Connecting.ExpandUser i="+i);
            if (i >= 0)
            {
                key = key.Substring(0, i);
                // A list counts as a list of objects either when its generic type names Hashtable,
                // or when it is a List<object> whose first element is a Hashtable; an empty
                // List<object> is skipped.
                if (prm[key].GetType().Name.StartsWith("List"))
                {
                    print("savior Connecting.ExpandUser prm[key].GetType=" + prm[key].GetType().FullName);
                    if (prm[key].GetType().FullName.IndexOf("Hashtable") > 0)
                    {
                        int index2 = ik;
                        foreach (Hashtable row in (List<Hashtable>)prm[key])
                        {
                            ik = index2;
                            ExpandUser(keys, ref ik, row, sql, val, refer, cur + key + "__", tablename);
                        }
                    }
                    else if (((List<object>)prm[key]).Count > 0 && ((List<object>)prm[key])[0].GetType().FullName.IndexOf("Hashtable") >= 0)
                    {
                        int index2 = ik;
                        foreach (object row in (List<object>)prm[key])
                        {
                            ik = index2;
                            ExpandUser(keys, ref ik, (Hashtable)row, sql, val, refer, cur + key + "__", tablename);
                        }
                    }
                }
                else
                {
                    ExpandUser(keys, ref ik, (Hashtable)prm[key], sql, val, refer, cur + key + "__", tablename);
                }
            }
            else
            {
                ExpandUserWrite(keys, ref ik, prm, sql, val, refer, cur, tablename);
            }
            ik = ik + 2;
        }
    }

    /// <summary>
    /// Adds every plain column at the current level to the parent's column list, with SqlValue for
    /// the values, so a missing key becomes null. It inserts one row only when prm holds at least
    /// one of these keys. Column names keep their full prefixed form, such as
    /// "skill_data__skill_id". The row's _id is the next dbindex, ref is the parent's _id, and data
    /// is prm as encrypted JSON.
    /// </summary>
    private void ExpandUserWrite(object[] keys, ref int ik, Hashtable prm, string sql, string val, int refer, string cur, string tablename)
    {
        int index1 = ik;
        bool found = false;
        while (ik < keys.Length)
        {
            string key = (string)keys[ik];
            if (cur != null)
            {
                if (!key.StartsWith(cur))
                {
                    break;
                }
                key = key.Substring(cur.Length);
                int j = key.IndexOf("__");
                if (j >= 0)
                {
                    break;
                }
            }
            sql += keys[ik] + ", ";
            val += SqlValue(prm[key]) + ", ";
            if (prm.ContainsKey(key))
            {
                found = true;
            }
            ik = ik + 2;
        }
        if (found)
        {
            dbindex++;
            string insert = string.Copy(sql);
            string values = string.Copy(val);

            GameManager.userdb.ExecuteNonQueryEx(sql + "_id, ref, data ) " + val + dbindex + ", " + refer + ", \"" + GameManager.requestEncrypt(Json.Encode(prm), GameManager.phpkey[tablename], GameManager.mstkey["mst"]) + "\" )");
            refer = dbindex;
        }
        ik = ik - 1;
    }

    // チェック
    public bool CheckMaster(Hashtable res)
    {
        // Reads mstlist_version as a string or an int. When it differs from the stored
        // mstver["mstlist"], the new version is saved under "mstlistnew" and true is returned. For
        // example, stored 12 and received "13" return true with mstlistnew set to 13.
        int ver;
        try
        {
            ver = int.Parse((string)res["mstlist_version"]);
        }
        catch (System.Exception)
        {
            ver = (int)res["mstlist_version"];
        }

        if ((int)GameManager.mstver["mstlist"] == ver)
        {
            return false;
        }
        GameManager.mstver["mstlistnew"] = ver;
        return true;
    }

    // アセットバンドル ダウンロード
    private IEnumerator DownloadAssetBundle(string url, string outputPath)
    {
        // An existing output file counts as done: progress is set to full and the coroutine ends
        // with a null yield. Otherwise SplitFileDownloader is stepped. Float values are progress,
        // and the first non-float value is treated as an error: it is yielded on and the download
        // stops, so the caller sees a non-null last value.
        progressValue = 0f;
        if (System.IO.File.Exists(outputPath))
        {
            UnityEngine.Debug.Log("<color=magenta>" + outputPath + " is Exists.</color>");
            progressValue = 1f;
            yield return null;
            yield break;
        }

        IEnumerator coroutine = SplitFileDownloader.Execution(url, outputPath);
        while (coroutine.MoveNext()) 
        {
            if (coroutine.Current is float) 
            {
                progressValue = (float)coroutine.Current;
                yield return null;
            }
            else
            {
                UnityEngine.Debug.Log("<color=magenta>" + outputPath + " : Error. </color>");    
                yield return coroutine.Current;
                yield break;
            }
        }

        UnityEngine.Debug.Log("<color=magenta>" + outputPath + " : Completed. </color>"); 
        progressValue = 1f;

        yield return null;
    }

    // ErrorDialog -> リトライ -> Execution
    private IEnumerator ExecutionRetryDialog(AjaxRequest request, Hashtable result)
    {
        // Waits for the user to close the retry dialog, then rebuilds the same request: same URL,
        // post and key, a fresh IV and a new deadline. The body is re-encrypted from the stored
        // unencrypted post table. The old WWW is disposed, and the new request is queued for
        // Update.
        string errorMessage = GetErrorMessage(result);
        yield return StartCoroutine(GameManager.ErrorDialog(transform).Show(errorMessage, "リトライ"));

        string url = request.www.url;
        Hashtable post = request.post;
        System.Action<Hashtable, Hashtable> callback = request.callback;
        string iv = GenerateIV(32);
        string key = request.key;
        string host = (post != null ? "v1api.service.example" : "v1static.service.example");
        Dictionary<string, string> header = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json; charset=UTF-8" },
            { "Host", host },
            { "svr_iv", iv }
        };
        request.www.Dispose();

        UnityEngine.Debug.Log("<color=cyan>" + url + "</color>");

        GameManager.ShowConnecting(true);
        request = new AjaxRequest(
            new WWW(url, post != null ? Encoding.ASCII.GetBytes(GameManager.requestEncrypt(Json.Encode(post), key, iv)) : null, header),
            post,
            callback,
            iv,
            key, 
            Time.realtimeSinceStartup + OHDefines.DOWNLOAD_TIMEOUT_SECONDS
        );
        ajaxs.Add(request);
    }

    private bool IsErrorOccurred(Hashtable result, string api = null)
    {
        // Results without a status key skip the status test, so LocalConnect results are judged
        // only by their success and error_data.
        if (result == null) { return true; }

        if (result.ContainsKey("status") && (int)result["status"] != 200) { return true; }

        // create_user results are accepted whenever their status is 200, even if the server
        // reports failure.
        if (api != null && api.Equals("create_user")) { return false; }

        // Only these error types are treated as errors. Any other type, or an unsuccessful reply
        // without error_data, is passed on to the caller as a normal result.
        if (result.ContainsKey("success") && !((bool)result["success"]) && result.ContainsKey("error_data") && ((Hashtable)result["error_data"]).ContainsKey("type"))
        {
            if (((string)((Hashtable)result["error_data"])["type"]).Equals("retry") ||
                ((string)((Hashtable)result["error_data"])["type"]).Equals("reboot") ||
                ((string)((Hashtable)result["error_data"])["type"]).Equals("versionup") ||
                ((string)((Hashtable)result["error_data"])["type"]).Equals("maintenance"))
            {
                UnityEngine.MonoBehaviour.print("tutorialid="+GameManager.tutorialid);
                // The single exception: a reboot with code 3004 from get_user while tutorialid is
                // 1 to 3 is accepted instead of being treated as an error.
                if (((string)((Hashtable)result["error_data"])["type"]).Equals("reboot")&&((int)((Hashtable)result["error_data"])["code"]==3004
                && api != null && api.Equals("get_user") && GameManager.tutorialid >= 1 && GameManager.tutorialid <= 3))
                    return false;
                return true;
            }
        }

        return false;
    }

    private string GetErrorMessage(Hashtable result)
    {
        // Returns an empty string when there is no error. A non-200 status gets a fixed
        // network-error message. Otherwise the userMessage from error_data is shown with its
        // escape sequences unescaped, so a literal \n becomes a line break; without one, "Unknown
        // Error" is returned.
        if (!IsErrorOccurred(result)) { return string.Empty; }

        if (result == null) { return "Response is null."; }

        if ((int)result["status"] != 200) { return "通信エラーが発生しました。\n電波の良い場所で再度お試しください。"; }

        string errMessage = string.Empty;
        if (result.ContainsKey("error_data"))
        {
            Hashtable errorData = (Hashtable)result["error_data"];
            if (errorData.ContainsKey("userMessage"))
            {
                string userMessage = (string)errorData["userMessage"];
                errMessage += System.Text.RegularExpressions.Regex.Unescape(userMessage);
            }
        }

        return !string.IsNullOrEmpty(errMessage) ? errMessage : "Unknown Error";
    }

    #region Progress表示

    /// <summary>
    /// Cached result of looking up ConnectingPanel/param; the lookup is repeated while it is still
    /// null.
    /// </summary>
    private Transform paramTransform__;
    private int step;
    /// <summary>
    /// Cleared by SkipIconAnimation or once the icon has spun for five seconds.
    /// </summary>
    private bool enableIconAnime = true;
    /// <summary>
    /// Download progress from 0 to 1. The request and download loops write it, and the progress bar
    /// reads it.
    /// </summary>
    private float progressValue;
    private Transform progressTransform;
    /// <summary>
    /// Thirty Z-rotation steps in degrees, one per thirtieth of a second.
    /// </summary>
    private readonly int[] steptbl = { -32, -28, -20, -20, -15, -10, -10, -10, -10, -5, -5, -5, -4, -3, -3, -3, -3, -6, -5, -5, -5, -10, -10, -10, -10, -15, -20, -20, -28, -32 };

    private Transform ParamTransform
    {
        get
        {
            if (paramTransform__ == null)
            {
                paramTransform__ = transform.Find("ConnectingPanel/param");
            }
            return paramTransform__;
        }
    }

    /// <summary>
    /// The icon animation, and the progress bar that follows it, start only when the param child
    /// exists.
    /// </summary>
    void Start()
    {
        if(ParamTransform != null)
            StartCoroutine("AnimationProgress");
    }

    /// <summary>
    /// Removes the progress bar if this object is destroyed while it is showing.
    /// </summary>
    void OnDestroy()
    {
        DeleteProgress();
    }

    /// <summary>
    /// Ends the icon spin on the animation's next frame, so the progress bar appears early.
    /// </summary>
    public void SkipIconAnimation()
    {
        enableIconAnime = false;
    }

    /// <summary>
    /// Spins the icon, then shows the LoadingLevel3 progress bar, copying progressValue into it
    /// each frame until progressValue reaches 1, and then removes it.
    /// </summary>
    private IEnumerator AnimationProgress()
    {
        // 開始から5秒間アニメーションさせます。
        int step = 0;
        float beginTime = Time.time;
        while (enableIconAnime)
        {
            // For example, Time.time 12.345 gives floor(370.35) = 370, and 370 % 30 = 10, so the
            // rotation is steptbl[10] = -5. A rotation happens only when the index changes, so at
            // a low frame rate the skipped steps' deltas are never applied.
            int index = Mathf.FloorToInt(Time.time * 30) % 30;
            if (step != index)
            {
                step = index;
                ParamTransform.Rotate(0, 0, steptbl[step]);
            }
            // Replaces enableIconAnime each frame. A SkipIconAnimation call made while this
            // coroutine is waiting still ends the loop, because the while check runs before this
            // line.
            enableIconAnime = (Time.time - beginTime < 5f);
            yield return null;
        }

        progressTransform = Instantiate<Transform>(Resources.Load<Transform>("Prefabs/LoadingLevel3"));
        ProgressBarController progress = progressTransform.transform.Find("ProgressBar").GetComponent<ProgressBarController>();
        Text label = progressTransform.transform.Find("Label").GetComponent<Text>();
        Text label2 = progressTransform.transform.Find("Label2_1").GetComponent<Text>();
        StartCoroutine("AnimationLabel", label);
        do
        {
            progress.Value = progressValue;

            float val = progressValue * 100f;
            // Shows the percentage with two decimals, so 0.375 is shown as 37.50 and 1.0 as
            // 100.00.
            label2.text = val.ToString("00.00");
            yield return null;

        } while (progressValue < 1f);

        DeleteProgress();
    }

    /// <summary>
    /// Cycles the loading message with one, two and three dots every half second until
    /// DeleteProgress stops it.
    /// </summary>
    private IEnumerator AnimationLabel(Text label)
    {
        if(label == null)
            yield break;

        WaitForSeconds wait = new WaitForSeconds(0.5f);
        int index = 0;
        string[] messages = {
            string.Format("{0}.", OHDefines.LOADMSG_DEFAULT),
            string.Format("{0}..", OHDefines.LOADMSG_DEFAULT),
            string.Format("{0}...", OHDefines.LOADMSG_DEFAULT)
        };
        while (true)
        {
            label.text = messages[index++];
            index %= messages.Length;
            
            yield return wait;
        }
    }

    /// <summary>
    /// Runs only once the progress bar exists. It stops both coroutines by name, which works
    /// because both were started by name, and destroys the bar.
    /// </summary>
    private void DeleteProgress()
    {
        if (progressTransform != null)
        {
            StopCoroutine("AnimationProgress");
            StopCoroutine("AnimationLabel");
            DestroyObject(progressTransform.gameObject);
        }
    }

    #endregion

}
