/*
 * Shows stamina as a gauge and as a now/max label with a countdown, and applies the time-based
 * refill to GameManager's shared values. Awake reads the refill interval from define_mst and
 * starts three coroutines that each tick about 15 times a second. UpdateValues moves the shown
 * value one step toward now_act and credits elapsed intervals, while UpdateGauge and UpdateLabel
 * draw from the shown value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ENDisplayController : MonoBehaviour
{
    public Image gauge;
    public Text label;
    private int displayNowEN = 0;
    private int displayMaxEN;
    private int RECOVER_INTERVAL_SECONDS = 180;
    private const float UPDATE_INTERVAL_SECONDS = .06666667f;
    private static readonly System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    private static readonly string ENFormat = "{0}/{1}({2}:{3:D2})";

    void Awake()
    {
        Hashtable define = GameManager.GetSqlOne("define_mst", "id = 1");
        // Seconds per recovered point; this replaces the default of 180.
        RECOVER_INTERVAL_SECONDS = System.Convert.ToInt32(define["value"]);
        displayMaxEN = GameManager.max_act;
        StartCoroutine("UpdateValues");
        StartCoroutine("UpdateLabel");
        StartCoroutine("UpdateGauge");
    }

    // ENゲージ表示更新
    private System.Collections.IEnumerator UpdateGauge()
    {
        var wait = new WaitForSeconds(UPDATE_INTERVAL_SECONDS);

        while (true)
        {
            // Uses the animated value, so the gauge moves one point per tick.
            gauge.fillAmount = (float)displayNowEN / displayMaxEN;
            yield return wait;
        }
    }

    // EN回復までの時間表示更新
    private System.Collections.IEnumerator UpdateLabel()
    {
        var wait = new WaitForSeconds(UPDATE_INTERVAL_SECONDS);
        long minutes = 0;
        long seconds = 0;
        long timeRemaining = 0;

        while (true)
        {

            timeRemaining = GetTimeRemaining();
            // Example: 125 seconds left shows as 2:05.
            minutes = timeRemaining / 60;
            seconds = timeRemaining % 60;
            label.text = string.Format(ENFormat, displayNowEN, displayMaxEN, minutes, seconds);
            yield return wait;
        }
    }

    // ENと回復時間更新
    private System.Collections.IEnumerator UpdateValues()
    {
        var wait = new WaitForSeconds(UPDATE_INTERVAL_SECONDS);
        int currentTime = 0;

        while (true)
        {
            yield return wait;
            displayMaxEN = GameManager.max_act;
            // The shown value moves at most one point per tick toward the real value, so large
            // changes count up or down visibly.
            if (GameManager.now_act > displayNowEN) displayNowEN++;
            if (GameManager.now_act < displayNowEN) displayNowEN--;
            currentTime = (int)GetCurrentUnixTime();
            if (GameManager.now_act == GameManager.max_act)
            {
                // While stamina is full the recovery date tracks now, so the countdown starts a
                // full interval after stamina is spent.
                GameManager.act_recover_date = currentTime;
            }
            else if (currentTime > GetNextRecoveringTime())
            {
                // Catches up on several missed intervals: with an interval of 180, a date of 1000
                // and now at 1400, two points are added, the date becomes 1360, and 140 seconds
                // remain to the next point.
                while (currentTime > GetNextRecoveringTime())
                {
                    GameManager.now_act += 1;
                    GameManager.act_recover_date += RECOVER_INTERVAL_SECONDS;
                }
                // Any overshoot is clamped to max and the timer restarts from now.
                if (GameManager.now_act >= GameManager.max_act)
                {
                    GameManager.now_act = GameManager.max_act;
                    GameManager.act_recover_date = currentTime;
                }
            }
        }
    }

    // 残り回復時間[秒]を取得
    private long GetTimeRemaining()
    {
        if (GameManager.now_act < GameManager.max_act)
        {
            long timeRemaining = GetNextRecoveringTime() - GetCurrentUnixTime();
            // Returns 0 when stamina is full or when a recovery is due but not yet credited.
            if (timeRemaining > 0) return timeRemaining;
        }
        return 0;
    }

    // 次に回復する時間（UnixTime)を取得
    private long GetNextRecoveringTime()
    {
        return GameManager.act_recover_date + RECOVER_INTERVAL_SECONDS;
    }

    // 現在時刻をUnixTimeで取得
    private long GetCurrentUnixTime()
    {
        return GetUnixTime(System.DateTime.Now);
    }

    // DateをUnixTimeで取得
    private long GetUnixTime(System.DateTime dateTime)
    {
        // Local time is converted to UTC before the epoch is subtracted, and the fraction is
        // truncated to whole seconds.
        long unixTime = 0;

        // TimeSpanは100ナノ秒単位
        unixTime = (long)dateTime.ToUniversalTime().Subtract(UnixEpoch).TotalSeconds;

        return unixTime;
    }
}
