/*
 * Fills one gacha plate from a summon row and routes its taps back to the caller. Init stores
 * summon_id and two callbacks, then shows the end date, the single and ten-times diamond prices,
 * and a banner sprite picked with id - 1. Each tap handler plays a sound and invokes a stored
 * callback, so Init must run before any tap.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class GatyaPlate : MonoBehaviour {

    int id;
    System.Action<int> detail;
    System.Action<int,int> exec;
   

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Init (Hashtable stt,System.Action<int> detail,System.Action<int, int> exec)
    {
        id = (int)stt["summon_id"];
        this.detail = detail;
        this.exec = exec;
   


        //開催期間
        DateTime strc = ChangeDataBase.FromUnixTime((int)stt["end_date"]);

        gameObject.FindDeep("PeriodTxt 2").GetComponent<Text>().text = strc.ToString("MM/dd HH:mm");


        //ガチャ
        gameObject.FindDeep("TollBtn1").FindDeep("Text").GetComponent<Text>().text = (int)stt["diamond"] + "個";
        // The second button shows ten times the single price, so 30 becomes 300.
        gameObject.FindDeep("TollBtn2").FindDeep("Text").GetComponent<Text>().text = ((int)stt["diamond"] * 10) + "個";



        //プレートの背景
        gameObject.FindDeep("BannerImg").GetComponent<Image>().sprite = GameManager.GetSprite(string.Format(OHDefines.PLATE_SUMMON, id - 1));
    }
    
    /// <summary>
    /// タップしたら対象役の詳細
    /// </summary>
    public void OnTapDetail()
    {
        GameManager.playSe("se00", "1");
        detail(this.id);
    }




    /// <summary>
    /// 単発ガチャ
    /// </summary>
    public void OnTapOnce()
    {
        GameManager.playSe("se00", "1");
        exec(this.id, 1);
    }

    /// <summary>
    /// 11連ガチャ
    /// </summary>
    public void OnTapEleven()
    {
        GameManager.playSe("se00", "1");
        exec(this.id,11);
    }
    
}
