/*
 * Shows the player's progress through the current rank as a fill amount. The progress is
 * experience above the current rank's threshold divided by the gap to the next rank's threshold,
 * both read from player_rank_mst. The fill steps toward SelectTime by 0.01 per frame and is saved
 * under "nowTime2", which is never read back here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BarControl2 : MonoBehaviour
{
    private const string KEY_TIME = "nowTime2";
    Image image;
    bool chk = false;
    public float SelectTime;
    float SetTime;


    // Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();
        int ranknum = GameManager.rank+1;
        List<Hashtable> exp_list = GameManager.GetSql("player_rank_mst", "rank = " + ranknum, null, 0, 0);
        Hashtable basicexp = GameManager.GetSqlOne("player_rank_mst", "rank = " + GameManager.rank, null, 0);
        float all_exp =0;
        float defaultTime=0;
        // If either rank row or its exp is missing, for example at the highest rank with no next
        // row, defaultTime stays 0 and the bar starts empty.
        if (exp_list.Count > 0 && exp_list[0] != null && exp_list[0]["exp"] != null&&basicexp!=null && basicexp["exp"]!=null)
        {
           // Converting to float makes the division below floating point. Example: current
           // threshold 100, next 300 and exp 250 give 150 / 200 = 0.75.
           all_exp = System.Convert.ToSingle((int)exp_list[0]["exp"] - System.Convert.ToSingle((int)basicexp["exp"]));
           defaultTime=((GameManager.exp - (int)basicexp["exp"]) / all_exp) / 1f;
        }

        // Exp exactly at the next threshold gives 1, a full bar; exp at or below the current
        // threshold gives an empty bar.
        if(0f < defaultTime && defaultTime <= 1f) {
            image.fillAmount = defaultTime;
            SelectTime = image.fillAmount;
        }else{
            image.fillAmount = 0f;
            SelectTime = image.fillAmount;
        }

        AnimPlay ();
    }

    // Update is called once per frame
    void Update()
    {
        // Starts a one-step coroutine every frame, so the fill moves at most 0.01 per frame toward
        // SelectTime.
        StartCoroutine ("AnimUpDate");
    }

    void AnimPlay(){
        chk = true;
    }

    void AnimStop(){
        SetTime = image.fillAmount;
        PlayerPrefs.SetFloat(KEY_TIME, SetTime);
        PlayerPrefs.Save();
    }

    IEnumerator AnimUpDate(){
        if (chk == true) {
            if (image.fillAmount < SelectTime) {
                image.fillAmount = image.fillAmount + 0.01f;
                AnimStop ();
                yield return null;
            } else if (image.fillAmount > SelectTime) {
                image.fillAmount = image.fillAmount - 0.01f;
                AnimStop ();
                yield return null;
            }
        }
    }
}
