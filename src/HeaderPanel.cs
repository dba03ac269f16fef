/*
 * Refreshes the header's rank, gold, remaining-experience and diamond texts every frame from
 * GameManager's static values, and offers a full EN refill paid in diamonds. The experience still
 * needed comes from a player_rank_mst query, rerun only when the rank rises or experience changes,
 * detected through the remembered previous values. OnEnRecovery checks the EN cap, then starts
 * EnRecovery. EnRecovery reads the cost from define_mst and asks for confirmation. It then either
 * sends the player to the shop or calls recover_act and copies back the returned EN and diamond
 * values.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

// システムテキストの制御の制御＆一時スクリプト
public class HeaderPanel : MonoBehaviour 
{

    public Text RankText;
    public Text MoneyText;
    public Text ExpText;
    public Text DiaText;
    public Text TimeText;

    readonly System.DateTime InitialTime = new DateTime(1970, 1, 1, 0, 0, 0, 0); // ()内は左から年月日時分秒ミリ秒
    readonly System.TimeSpan InitialSpan = new TimeSpan(0, 0, 0);
    
    private int beforLelel = GameManager.rank; // ランクアップしているかチェックするため
    private int nextExp = GameManager.exp;
    private int beforExp = GameManager.exp; // 経験値が変化しているかチェックするため

    // Use this for initialization
    void Start ()
    {
        //コンストラクタの位置が悪く、ランク等がまだ反映されていなかったため初見のみスタートで調整
        nextExp = getNextExp(GameManager.rank);
    }
	
	// Update is called once per frame
	void Update ()
    {
        RankText.text = GameManager.rank.ToString();
        MoneyText.text = GameManager.gold.ToString();

        

        // ランクアップまたは経験値が変化していたら次のランクまでの経験値を再計算
        if (beforLelel<GameManager.rank || beforExp != GameManager.exp)
        {
            nextExp = getNextExp(GameManager.rank);
            beforLelel = GameManager.rank;
            beforExp = GameManager.exp;
        }
        ExpText.text = "あと" + nextExp.ToString();

        DiaText.text = GameManager.diamond.ToString();

    }


    //次のランク迄の経験値
    public int getNextExp(int rank)
    {
        int nexttank = rank + 1;
        List<Hashtable> row = GameManager.GetSql("player_rank_mst", "rank = " + nexttank, null, 0, 0);
        // For a rank with no following row in the table, the remaining experience shows as 0.
        if (row.Count == 0) return 0;
        // exp is converted through float and truncated, so any numeric type stored in the row
        // works.
        int newTankExp = (int)Convert.ToSingle(row[0]["exp"]);


        // A next-rank threshold of 1500 with 1200 current experience leaves 300.
        return newTankExp - GameManager.exp;
    }




    // ENタップ→回復
    public void OnEnRecovery()
    {
        GameManager.playSe("se00", null);

        // 全回復済なら何もしない
        if (GameManager.now_act >= GameManager.max_act)
        {
            GameManager.ErrorDialog(this, null, "ENはこれ以上回復できません。", "閉じる", null, null, null);
            return;
        }

        // 回復シーケンス
        StartCoroutine(EnRecovery());


    }

    // 回復シーケンス
    private IEnumerator EnRecovery()
    {

        // 全回復にかかるダイヤ取得
        Hashtable hta = GameManager.GetSqlOne("define_mst", "id = 4", null, 0);
        if(hta == null)
        {
            GameManager.SystemError();
            yield break;
        }
        int needdiamonds = (int)(hta["value"]);    // 必要ダイヤモンド


        // Stays -1 unless the dialog callback reports a choice, so closing without a choice counts
        // as neither button.
        int resd = -1;

   
        //// 必要ダイヤより持ってないなら情報出して購入画面に分岐。
        if (GameManager.diamond < needdiamonds)
        {
            // With too few diamonds the first button leads to the shop instead of the refill; resd
            // 0 means that first button was chosen.
            yield return StartCoroutine(GameManager.ErrorDialogCo(this, transform, "ダイヤを" + needdiamonds + "個消費し\nENを全回復しますか", "ダイヤを購入", "いいえ", null, (r) => { resd = r; }));

            if (resd == 0)
            {
                //購入画面に遷移させるよ
                GameManager.SetBack(null, null, 0, false);
                LoadingLevel.Execution("Shop");

                yield break;
            }
        }
        else
        {
            yield return StartCoroutine(GameManager.ErrorDialogCo(this, transform, "ダイヤを" + needdiamonds + "個消費し\nENを全回復しますか", "はい", "いいえ", null, (r) => { resd = r; }));

            if (resd != 0)
            {
                yield break;
            }

            // 通信
            List<string> ls = new List<string>();

            //通信
            Connecting con = GameManager.GetConnecting();
            Hashtable resh = null;
            yield return StartCoroutine(con.Ajax("recover_act", null, (r) => { resh = r; }   ));
            // The connecting UI is closed before the result is checked, so it is also closed on
            // failure.
            GameManager.ShowConnecting(false, true);
            
            //通信エラーの場合
            if (resh == null || !resh.ContainsKey("success") || !(bool)resh["success"])
            {
                GameManager.ErrorDialog(this, transform, "全回復が出来ませんでした。", "閉じる", null, null, null);
                yield break;
            }

            // On success the server's values replace the local EN and diamond counts; the cost is
            // not subtracted locally.
            GameManager.now_act = Convert.ToInt32(resh["now_act"]);
            GameManager.max_act = Convert.ToInt32(resh["max_act"]);
            GameManager.diamond = Convert.ToInt32(resh["diamond"]);

        }
        

    }
}
