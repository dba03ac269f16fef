/*
 * Applies the finish_quest player data to GameManager, shows gold and rank, then animates the
 * experience bar toward the fraction between this rank's and the next rank's exp thresholds,
 * opening the rank-up page once the bar is done.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// リザルト画面1ページ目のプレイヤー情報 (ランク・経験値・獲得ゴールド)
public class ResultMainPanel : MonoBehaviour
{
	public Text rankText;		// ランク
	public Text nextExpText;	// 次のランクまでの経験値
	public Text goldText;		// 獲得ゴールド
	public Image expBar;		// 経験値バー

	// クエスト終了(finish_quest)の player_data でプレイヤーのランクと経験値、ENを更新して表示する
	// バーは今の位置から伸ばし、ランクが上がったらランクアップダイアログを出す
	public IEnumerator UserLevelSetToPanel()
	{
		int beforeRank = GameManager.rank;
		Hashtable player = (Hashtable)GameManager.finish_quest["player_data"];
		// With no player_data the stored values stay, so the rank cannot rise here.
		if (player != null)
		{
			GameManager.rank = Convert.ToInt32(player["rank"]);
			GameManager.exp = Convert.ToInt32(player["exp"]);
			GameManager.now_act = Convert.ToInt32(player["now_act"]);
			GameManager.max_act = Convert.ToInt32(player["max_act"]);
			GameManager.act_recover_date = Convert.ToInt32(player["act_recover_date"]);
		}

		goldText.text = Convert.ToString(GameManager.finish_quest["get_gold"]);
		rankText.text = GameManager.rank.ToString();

		Hashtable now = GameManager.GetSqlOne("player_rank_mst", "rank = " + GameManager.rank);
		Hashtable next = GameManager.GetSqlOne("player_rank_mst", "rank = " + (GameManager.rank + 1));
		float rate = 1f;
		if (now != null && next != null)
		{
			int nowExp = Convert.ToInt32(now["exp"]);
			int nextExp = Convert.ToInt32(next["exp"]);
			// E.g. thresholds 100 and 200 with exp 150 give rate 0.5 and 50 to go; with no next
			// rank row the bar stays full.
			rate = Mathf.Clamp01((float)(GameManager.exp - nowExp) / (nextExp - nowExp));
			nextExpText.text = (nextExp - GameManager.exp).ToString();
		}
		else
		{
			nextExpText.text = "0";		// 最大ランク
		}

		// ランクが上がった時は一度満タンまで伸ばしてから新しいランクの位置へ
		if (GameManager.rank > beforeRank)
		{
			yield return StartCoroutine(Fill(1f));
			expBar.fillAmount = 0f;
		}
		yield return StartCoroutine(Fill(rate));

		if (GameManager.rank > beforeRank)
		{
			GameObject.Find("Canvas").GetComponent<ChangeRizarudo>().RankUpPage();
		}
	}

	private IEnumerator Fill(float to)
	{
		// Grows 0.02 per frame, so 0 to 0.5 takes 25 frames; a target below the current fill is
		// set at once.
		while (expBar.fillAmount < to)
		{
			expBar.fillAmount = Mathf.Min(to, expBar.fillAmount + 0.02f);
			yield return null;
		}
		expBar.fillAmount = to;
	}
}
