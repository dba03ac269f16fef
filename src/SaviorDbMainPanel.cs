/*
 * Shows one unit's profile on the scene object named SaviorMainPanel: Init looks up the unit's
 * savior_mst row and its profile text by select_unit_id and writes them into the panel's text
 * fields. The panel is found once in Awake, so Init has to run after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class SaviorDbMainPanel : OHBehaviour {

    private GameObject SaviorMain_Panel;        //セーバーメインPanel
    private Hashtable SaviorData;
    

    /// <summary>
    /// 実行前に初回呼び出し
    /// </summary>
    void Awake()
    {
        //ゲームオブジェクトの取得
        SaviorMain_Panel = GameObject.Find("SaviorMainPanel");
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	

    /// <summary>
    /// セーバー情報の表示
    /// </summary>
	public void Init(Hashtable SaviorData) {

        //セーバー情報取得(ユニットデータから)
        Hashtable sql = null;
        // select_unit_id must hold a boxed int for this cast.
        sql = GameManager.GetSqlOne("savior_mst", "unit_id = " + (Int32)SaviorData["select_unit_id"], null, 0);


        //紹介文取得
        string proFile = GameManager.GetSql("unit_text_mst", string.Format("unit_id = {0}", SaviorData["select_unit_id"].ToString()),null,0,0).Select(
            data => data["dictionary"].ToString()).First();


        // An age of 0 is shown as the unknown label; First takes the first unit_text_mst row and
        // throws if the unit has none.
        Debug.Log(SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/NameTxt"));
        //名前
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/NameTxt").GetComponent<Text>().text
                  = sql["savior_name"].ToString();
        //CV声優名
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/CvNameTxt").GetComponent<Text>().text
                  = sql["cv"].ToString();
        //誕生日
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/BirthTxt").GetComponent<Text>().text
                  = sql["birthday"].ToString();
        //年齢
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/AgeTxt").GetComponent<Text>().text
                  = (Int32)sql["age"] != 0 ? sql["age"].ToString() : "不詳";
        //身長
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/HeightTxt").GetComponent<Text>().text
                  = sql["height"].ToString();
        //３サイズ
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/ThreeSizeTxt").GetComponent<Text>().text
                  = sql["three_size"].ToString();
        //血液型
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/BloodTypeTxt").GetComponent<Text>().text
                  = sql["blood"].ToString();
        //プロフィール
        SaviorMain_Panel.transform.FindChild("SaviorProFilePanel/ProFileTxt").GetComponent<Text>().text
                  = proFile;

        // The GameObject key is removed from the caller's own table, and that same table is then
        // kept in the SaviorData field.
        SaviorData.Remove("GameObject");

        this.SaviorData = SaviorData;
	}

    //ユニットボタンを押下した場合
    public void TapToUnitButton()
    {
    }
}
