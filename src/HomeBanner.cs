/*
 * Shows the home screen's rotating banners and acts on taps. UpdateDisp loads the banners whose
 * start/end window contains now, ordered by priority, and stops unless gamestatus is 7. It
 * downloads each image and sets prev/next/dot visibility from the count. With more than one banner
 * it starts a single AutoNext loop that advances every 10 seconds. The tap handlers, DrawBanner
 * and that loop all share page as the index into list. OnTapBanner either opens a dialog page
 * after setting url, or sets BackContents and loads another scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeBanner : MonoBehaviour {

    public GameObject SelectPage;
    public GameObject frame;
    public Image banner;


	public  GameObject      prev;
    public  GameObject      next;
	public	GameObject      dots;
	public  Transform       curdot;
    /// <summary>
    /// Set by OnTapBanner just before the dialog page opens for a type-1 banner.
    /// </summary>
    public  string          url;
    int                     page;
    private	List<Hashtable> list;       // DBリスト
    /// <summary>
    /// Stops UpdateDisp from starting a second AutoNext loop; AutoNext clears it when it stops.
    /// </summary>
    private bool            autostarted;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// バナー表示設定
    /// </summary>
    public IEnumerator UpdateDisp()
    {
        // ホームバナーデータ
        long nowdate = ChangeDataBase.Now();
        // A start_date or end_date of 0 leaves that side of the window open.
        list = GameManager.GetSql("get_top_banner", "( start_date = 0 or start_date<= " + nowdate + " ) and ( end_date = 0 or end_date > " + nowdate + " )", "order by priority desc", 0, 0);


        // エラーが発生したら何もしない（表示もしない）
        if (frame == null)
        {
            yield break;
        }
        // Hidden first, so the early exit for a non-home status leaves the frame hidden.
        frame.SetActive(false);//一度非表示にする    

        if(GameManager.gamestatus != 7)   // ホーム以外なら
        {
            yield break;        // 表示や通信をしない
        }
        // バナーリストが存在していたら表示する
        if (list != null && list.Count > 0) {

            // バナーダウンロードを全て行う
            Connecting con = GameManager.GetConnecting();
            for (int i = 0; i < list.Count; i++)
            {
                string name = "image/banner/" + (string)list[i]["banner_image"];

                int resv = -1;
                // Downloads run one after another; dot DotsImg{i} is shown once banner i's
                // download has finished.
                yield return StartCoroutine(con.DlData(name,(r) => {resv=r;}));

                if (dots != null)
                {
                    Transform tf = dots.transform.Find("DotsImg" + i);
                    if (tf != null)
                    {
                        tf.gameObject.SetActive(true);
                    }
                }
            }

            GameManager.ShowConnecting(false, true);        // 既存のバナー通信が無い場合、閉じないといけないので
            // フレームそのものの表示
            frame.SetActive(true);
                
            // 複数バナー事の表示制御
            if (list.Count == 1)
            {
                if (prev != null) { prev.SetActive(false); }
                if (next != null) { next.SetActive(false); }
                if (dots != null) { dots.SetActive(false); }
            }
			else
			{
                if (prev != null) { prev.SetActive(true); }
                if (next != null) { next.SetActive(true); }

                if (dots != null) {

                    dots.SetActive(true);

                    //無効なものは非表示
                    for (int i = list.Count; i < 10; i++)
                    { 
                        // Dots from the banner count up to DotsImg9 are hidden: 3 banners hide
                        // DotsImg3 to DotsImg9.
                        Transform tf = dots.transform.Find("DotsImg" + i);
                        if (tf != null)
                        {
                            tf.gameObject.SetActive(false);
                        }
                    }
                }

                //１０秒で次のバナーは初回のみ
                if(autostarted == false)
                {
                    autostarted = true;
                    StartCoroutine(AutoNext());
                }

            }

            // page survives refreshes, so it restarts at 0 when the new list is shorter: page 4
            // with 3 banners becomes 0.
            if (page >= list.Count) { page = 0; }
            DrawBanner();
            
        }


    }

    /// <summary>
    /// 10秒スリープして次へ
    /// </summary>
    /// <returns></returns>
   private IEnumerator AutoNext()
    {
        yield return new WaitForSeconds(10);   // 10秒待つよ
        // The loop ends when the list is empty or the screen leaves home, and clears autostarted
        // so a later UpdateDisp can restart it.
        if (list == null || list.Count == 0 || GameManager.gamestatus != 7)
        {
            autostarted = false;
            yield break;
        }
        OnTapNext();
        // Each pass starts a new coroutine for the next 10-second wait instead of looping inside
        // this one.
        StartCoroutine(AutoNext());
    }



    /// <summary>
    /// バナー描画
    /// </summary>
    private void DrawBanner()
    {
        banner.sprite = GameManager.GetSprite("image/banner/" + (string)list[page]["banner_image"]);
        // Moving curdot to sibling index page places it at that banner's position among its
        // siblings.
        curdot.SetSiblingIndex(page);
    }



    /// <summary>
    /// バナータップ
    /// </summary>
    public void OnTapBanner()
    {
        Hashtable cb = list[page];
        // banner_type 1 opens a web page built from banner_value. Any other type treats
        // banner_value as a scene key, and an unknown key does nothing.
        if (Convert.ToInt16( cb["banner_type"]) == 1)
        {
            url = "https://web.game.example/" + (string)cb["banner_value"];
            ChangeMain SelectMain = SelectPage.GetComponent<ChangeMain>();
            SelectMain.DialogPanelPage();
        }
        else
        {
            switch((string)cb["banner_value"])
            {
                case "summon":
                    GameManager.BackContents = "BannerSummon";
                    LoadingLevel.Execution("Gatya");
                    break;

                case "gacha":
                    GameManager.BackContents = "BannerGatya";
                    LoadingLevel.Execution("Gatya");
                    break;

                case "event-quest":
                    GameManager.BackContents = "BannerEventQuest";
                    LoadingLevel.Execution("Quest");
                    break;

            }

        }

    }



    public void OnTapPrev()
    {
        // Wraps around: prev from 0 goes to the last banner, and next from the last returns to 0.
        page--;
        if (page < 0) {
            page = list.Count - 1;
        }
        DrawBanner();
    }
    public void OnTapNext()
    {
        page++;
        if (page >= list.Count) {
            page = 0;
        }
        DrawBanner();
    }
}
