/*
 * Builds a read-only detail view of one owned character from a Hashtable record, filling texts,
 * sprites and fill bars across three tab panels, and opens on the profile tab. Init must run
 * first, because OnBack and the lock toggle both read the record and the close callback it stores.
 * OnBack destroys the panel and hands the record to the close callback. The lock toggle runs as a
 * coroutine: it first sends the new flag to the server, then rewrites the character's encrypted
 * JSON row in the local user database inside a transaction, and only then updates the button and
 * the shared favorites list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// 所持サヴィアー詳細画面制御クラス
/// </summary>
public class SaviorDetailPanel : OHBehaviour
{
	//詳細画面を閉じるコールバックデリゲート
    private Action<Hashtable> close = null;

    //ステータスタブ
    public GameObject ProfilePanel;
    //スキルタブ
    public GameObject SkillPanel;
    //バトルタブ
    public GameObject BattlePanel;
    //サヴィアーID
	private int usaviorid;
    //ステータス表示タブボタン
    public Button statesBtn;
    //装備表示タブボタン
    public Button equipmentBtn;
    //その他表示タブボタン
    public Button otherBtn;
    //ステータスボタンON表示
    public Sprite onStates;
    //ステータスボタンOFF表示
    public Sprite offStates;
    //装備ボタンON表示
    public Sprite onEquipment;
    //装備ボタンOFF表示
    public Sprite offEquipment;
    //その他ボタンON表示
    public Sprite onOther;
    //その他ボタンOFF表示
    public Sprite offOther;

	//イベントクエスト親からの呼び出し判定
	public bool notDestroy = false;

	//所持サヴィアーデータ
	private Hashtable saviorData = null;

    //ロックボタン
    public Button LockButton;
    //ロック解除アイコン表示
    public Sprite onLock;
    //ロックアイコン表示
    public Sprite offLock;



    //スタート関数
	void Start()
    {
	
	}
	
    //更新関数
	void Update ()
    {
	
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="svr">所持サヴィアーデータ</param>
	public void Init(Hashtable svr,
					 Action<Hashtable> close = null,
					 bool mayLock = true,
					 bool next = false)
    {
        // A record without nested master data but with an _id is reloaded whole from the local
        // get_savior table. Any other record is shallow-cloned, so reassigning its top-level keys
        // here does not change the caller's table, though nested tables are still shared.
        if (!svr.ContainsKey("savior_mst") && svr.ContainsKey("_id")) {
            svr = GameManager.GetSqlOne("get_savior", string.Format("_id = {0}", Convert.ToString (svr["_id"])));
        } else {
            svr = (Hashtable)svr.Clone();
        }
        // The result replaces svr, so every stat shown below comes from the returned record rather
        // than the one passed in.
        svr = GameManager.SaviorRevisionStatus(svr, true, true);

        // The back handler is registered only when notDestroy is false; otherwise closing is left
        // to whatever opened the panel.
        if (!notDestroy) GameManager.SetBack(OnBack);

        // OnBack passes this record to the close callback, and ExecFavorite reads and updates its
        // favorite and user_savior_id.
        saviorData = svr;
        usaviorid = (int)svr["user_savior_id"];
        this.close = close;
		//サヴィアーキャライメージ設定
		Image CharaImage = FindImage("CharaImage");
		// Both ids are made zero-based for the image path; for example, savior_id 3 and class 2
		// give indices 2 and 1.
		CharaImage.sprite = GetSprite(string.Format(OHDefines.IMG_UNIT, (int)svr["savior_id"] - 1, (int)svr["class"] - 1));

		//サヴィアーマスターデータ
		Hashtable svr_mst = (Hashtable)svr["savior_mst"];
        // If the master data is still missing, the connecting object expands the record, and the
        // connecting indicator is hidden again afterwards.
        if (svr_mst == null) 
        {
            var con = GameManager.GetConnecting();
            svr = con.ExpandSavior(svr);
            GameManager.ShowConnecting(false, true);
            svr_mst = (Hashtable)svr["savior_mst"];
        }

        //ロックボタンの描画
        if ((int)svr["favorite"] == 1) {
            LockButton.image.sprite = onLock;
        } else {
            LockButton.image.sprite = offLock;
        }
        // The sprite is set even when the button is hidden, so the state stays consistent if the
        // button is shown later.
        if (!mayLock) LockButton.gameObject.SetActive(false);

        //サヴィアー名
        transform.FindChild("SaviorMainPanel/StatusPanel/StatusImg 1/StatusImg 01/NameTxt").GetComponent<Text>().text = string.Empty + svr_mst["savior_name_yomi"];

        //サヴィアーの種別/覚醒状態設定
        Image RareImage = FindImage("RareImg");
        // The class index is clamped to at least 0 for the icon, while the awake value is used as
        // is.
        int svrclass = (int)svr["class"] - 1;
        if (svrclass < 0) svrclass = 0;
        int svrtemper = (int)svr["awake"];

        RareImage.sprite = GetSprite(string.Format(OHDefines.ICON_DETAIL_CLASS, svrclass, svrtemper));

		//経験値計算処理
		List<Hashtable> savior_grow_mst = GameManager.GetSql("savior_grow_mst", "class = " + svr["class"] + " and ref != 0", "order by level_data__level");
		// Grow rows come ordered by level, and each row's exp is the amount needed to reach that
		// level. The loop sums the rows below the next level, so the stored exp is treated as a
		// running total. For example, with rows level 2 = 100 and level 3 = 150, a level 2
		// character with exp 130 gives oldExp 100, nexExp 30, maxExp 150 and a bar at 0.2.
		int oldExp = 0;
		int nexExp = 0;
		int maxExp = 0;
		// When no row has level + 1, for example at the top level, nexExp and maxExp both stay 0.
		foreach (Hashtable svrgrw in savior_grow_mst)
		{
			if((int)svr["level"] == (int)svrgrw["level"] - 1)
			{
				maxExp = (int)svrgrw["exp"];
				nexExp = (int)svr["exp"] - oldExp;
				break;
			}
			oldExp += (int)svrgrw["exp"];
		}
		FindText("EXPTxt 2").text = nexExp.ToString();
		FindText("EXPTxt 4").text = maxExp.ToString();
		FindImage("ExpBar").fillAmount = Convert.ToSingle(nexExp) / Convert.ToSingle(maxExp);

		//サヴィアーレベルと覚醒時の最大レベル設定
		transform.FindChild("SaviorMainPanel/StatusPanel/StatusImg 1/StatusImg 01/LvTxt 2").GetComponent<Text>().text = string.Empty + (int)svr["level"];
		int level_max = 0;
		// Awake 0, 1 and 2 choose the base or awakened level cap, and any other value leaves the
		// shown cap at 0.
		if((int)svr["awake"] == 0)
		{
			level_max = (int)svr_mst["max_level"];
		}
		else if((int)svr["awake"] == 1)
		{
			level_max = (int)svr_mst["awake_max_level1"];
		}
		else if((int)svr["awake"] == 2)
		{
			level_max = (int)svr_mst["awake_max_level2"];
		}
		FindText("LvTxt 4").text = string.Empty + level_max;

        //属性一覧表示
        //体力値
        //最大LP
        FindText("LPTxt 2").text = string.Empty + (int)svr["hp"];
        //sp攻撃値
		//最大SP
        FindText("SPTxt 2").text = string.Empty + (int)svr["ap"];
        //攻撃力
        FindText("AtkTxt 2").text = string.Empty + (int)svr["atk"];
        //防御力
        FindText("DefTxt 2").text = string.Empty + (int)svr["def"];
        //素早さ
        FindText("SpdTxt 2").text = string.Empty + (int)svr["agl"];

		//資質画面(スキル+武器 指輪は)
		#region
		//武器情報
        Hashtable weapondata = GameManager.GetSql("weapon_mst", "weapon_id = " + svr["weapon_id"])[0];
		//武器スキル情報
		List<object> svrsk = null;
		// savior の skill_data が iOS-Server 側で undefined になるので個々に解析する
		List<Hashtable> skillList = new List<Hashtable>();
		UnityEngine.Debug.Log(svr["skill_data"].GetType().FullName);
		// skill_data can arrive in three shapes: a List of objects, a Hashtable keyed "1", "2",
		// ..., or a List of Hashtables. The direct cast covers the first shape, and the catch
		// handles the other two.
		try {
		  svrsk = (List<object>)svr["skill_data"];
		} catch {
		  Hashtable svrsk_h = new Hashtable();
		  if (svr["skill_data"].GetType().Name.Equals("Hashtable")) {
			svrsk = null;
			// Keys are read in order from "1" until one is missing. For example, keys "1", "2" and
			// "4" yield only the first two skills.
			int i = 1;
			svrsk_h = (Hashtable)svr["skill_data"];
			while (svrsk_h != null) {
			  Hashtable skill = (Hashtable)svrsk_h[i.ToString()];
			  if (skill == null) break;
			  skillList.Add (skill);
			  i++;
			}
		  } else {
			// The List of Hashtables is converted to objects so the same loop below can scan it as
			// svrsk.
			svrsk = ((List<Hashtable>)svr["skill_data"]).ConvertAll(x=>(object)x);
		  }
		}
		// Skill type 1 fills the personality slot and type 5 fills the active skill slot. When
		// several entries share a type, the last one wins. Only one of svrsk and skillList has
		// entries, so scanning both is harmless.
		Hashtable per = null;
		Hashtable skl = null;
		if(svrsk!=null){
		  foreach(Hashtable sk in svrsk)
		  {
			if((int)sk["skill_type"] == 1) per = sk;
			if((int)sk["skill_type"] == 5) skl = sk;
		  }
		}
		foreach(Hashtable sk in skillList)
		{
		  if((int)sk["skill_type"] == 1) per = sk;
		  if((int)sk["skill_type"] == 5) skl = sk;
		}
		if(per != null)
		{
			FindText("PersonalityTxt").text = string.Empty + ((Hashtable)per["passive_skill_mst"])["passive_skill_name"].ToString();
			FindText("PersonalityDetailTxt").text = string.Empty + ((Hashtable)per["passive_skill_mst"])["description"].ToString();
		}
		else
		{
			// With no personality skill, the name shows なし and the detail text is cleared.
			FindText("PersonalityTxt").text = "なし";
			FindText("PersonalityDetailTxt").text = string.Empty;
		}
		if(skl != null)
		{
			FindText("SkillTxt").text = string.Empty + ((Hashtable)skl["active_skill_mst"])["active_skill_name"].ToString();
			FindText("SkillSPTxt 2").text = string.Empty + ((Hashtable)skl["active_skill_mst"])["ap"].ToString();
			FindText("SkillDetailTxt").text = string.Empty + ((Hashtable)skl["active_skill_mst"])["description"].ToString();
		}
		else
		{
			FindText("SkillTxt").text = "なし";
			FindText("SkillDetailTxt").text = string.Empty;
		}

        //武器タイプ情報
        Hashtable weapontype = GameManager.GetSql("weapon_type_mst", "weapon_type_id = " + weapondata["weapon_type_id"])[0];
		//武器名称
        FindText("WeaponName").text = string.Empty + weapondata["weapon_name"];
		//武器攻撃力追加加算
        FindText("OffensivePowerTxt 2").text = string.Empty + weapondata["atk_addition"];
		//攻撃力種類
		string atktype = "";
		// Battle types 1 to 4 map to labels, and any other value leaves the text empty.
		switch((int)weapondata["battle_type"])
		{
			case 1:
				atktype = "ストライカー";
				break;
			case 2:
				atktype = "ランチャー";
				break;
			case 3:
				atktype = "メイジ";
				break;
			case 4:
				atktype = "ガーディアン";
				break;
		}
        FindText("BattleTypeTxt 2").text = atktype;
		//攻撃属性名称
        string name = string.Empty;
        // Element flags are joined in a fixed order; fire and dark, for example, give 炎闇. No flags
        // gives 無.
        if ((int)weapondata["fire"] == 1) name = name + "炎";
        if ((int)weapondata["ice"] == 1) name = name + "氷";
        if ((int)weapondata["thunder"] == 1) name = name + "雷";
        if ((int)weapondata["earth"] == 1) name = name + "土";
        if ((int)weapondata["shine"] == 1) name = name + "光";
        if ((int)weapondata["dark"] == 1) name = name + "闇";
        if (name == string.Empty) name = "無";
        FindText("AttributeTxt 2").text = string.Empty + name;

		//武器アビリティ情報
		Hashtable ability_data = (Hashtable)weapondata["ability_data"];
		//武器アビリティスキル情報
		List<Hashtable> skl_asl = GameManager.GetSql("active_skill_mst", "active_skill_id = " + ((Hashtable)ability_data["1"])["effect"].ToString() + " or active_skill_id = " + ((Hashtable)ability_data["2"])["effect"].ToString() + " or active_skill_id = " + ((Hashtable)ability_data["3"])["effect"].ToString());
		// The query matches any of the three ability effect ids, so rows come back in query order
		// rather than slot order, and repeated ids collapse into one row. At most two rows are
		// shown.
		if(skl_asl.Count >= 1)
		{
			FindText("SkillTxt 1").text = string.Empty + skl_asl[0]["active_skill_name"];
			FindText("WeaponSkillSPTxt 2").text = string.Empty + skl_asl[0]["ap"];
			FindText("SkillDetailTxt 1").text = string.Empty + skl_asl[0]["description"];
		}
		if(skl_asl.Count >= 2)
		{
			FindText("SkillTxt 2").text = string.Empty + skl_asl[1]["active_skill_name"];
			FindText("WeaponSkillSPTxt 4").text = string.Empty + skl_asl[1]["ap"];
			FindText("SkillDetailTxt 2").text = string.Empty + skl_asl[1]["description"];
		}

		//武器フィニッシャーデータ
		Hashtable finisher_data =(Hashtable)weapondata["finisher_data"];
		// Only finisher slot "1" is read, and the first matching row is used.
		Hashtable finisher = GameManager.GetSql("finisher_mst", "finisher_id = " + ((Hashtable)finisher_data["1"])["finisher"].ToString())[0];
		FindText("DeathblowTxt").text = string.Empty + finisher["finisher_name"];
		FindText("DeathblowDetailTxt").text = string.Empty + finisher["description"];


		//ドレス情報
		Hashtable dress = (Hashtable)svr["dress_mst"];
		// When the record carries no dress master, the ref = 0 row for its dress_id is loaded
		// instead.
		if (dress == null) 
        {
			dress = GameManager.GetSql("dress_mst", "ref = 0 and dress_id = " + svr["dress_id"])[0];
		}
		// The mark sprite index is the dress battle type made zero-based.
		int mark_id = (int)dress["battle_type"] - 1;
		FindImage("MarkImg").sprite = GetSprite(string.Format("images/ic0900009900{0}",mark_id));
		Hashtable effect_data = (Hashtable)dress["effect_data"];

		//ドレスアビリティ情報
		List<Hashtable> skl_data = GameManager.GetSql("passive_skill_mst", "passive_skill_id = " + ((Hashtable)effect_data["1"])["effect"]);

		FindText("DressName").text = string.Empty + dress["dress_name"];
		FindText("DressDefenseTxt 2").text = string.Empty + dress["def_addition"];
		string name2 = string.Empty;
		// Dress types 1 to 6 map to labels, and any other value leaves the text empty.
		switch ((int)dress["dress_type"])
		{
			case 1:
				name2 = "ビキニ";
				break;
			case 2:
				name2 = "プリンセス";
				break;
			case 3:
				name2 = "ワンピース";
				break;
			case 4:
				name2 = "和装";
				break;
			case 5:
				name2 = "サイバー";
				break;
			case 6:
				name2 = "アーミー";
				break;
		}
		FindText("DressTypeTxt 2").text = name2;

		// Only the first passive skill row for the dress's slot "1" effect is shown.
		if(skl_data.Count >= 1)
		{
			FindText("DressAbility").text = string.Empty + skl_data[0]["passive_skill_name"];
			FindText("DressAbilityDetailTxt").text = string.Empty + skl_data[0]["description"];
		}

		//装飾品情報
		List<Hashtable> accessory_data = GameManager.GetSql("get_accessory", "user_savior_id = " + svr["user_savior_id"]);
		// At most two accessories are shown, in the order the query returns them; any further ones
		// are ignored.
		if(accessory_data.Count >= 1)
		{
			FindText("AccessoryName 1").text = string.Empty + ((Hashtable)accessory_data[0]["accessory_mst"])["accessory_name"];
			FindText("AccessoryDetailTxt 1").text = string.Empty + ((Hashtable)accessory_data[0]["accessory_mst"])["description"];
		}
		if(accessory_data.Count >= 2)
		{
			FindText("AccessoryName 2").text = string.Empty + ((Hashtable)accessory_data[1]["accessory_mst"])["accessory_name"];
			FindText("AccessoryDetailTxt 2").text = string.Empty + ((Hashtable)accessory_data[1]["accessory_mst"])["description"];
		}
		#endregion

		//体格
		string body = string.Empty;
		// Build types 1 to 4 map to labels, and any other value leaves the text empty.
		switch ((int)svr["diathesis_type"])
		{
			case 1:
				body = "バランス";
				break;
			case 2:
				body = "アタック";
				break;
			case 3:
				body = "ディフェンス";
				break;
			case 4:
				body = "スピード";
				break;
		}
		FindText("DiathesisTxt").text = body;

		//各パラメータ
		FindImage("VitalityBar").fillAmount = Convert.ToSingle(svr["vit"]) / 40;
		// Like the vitality bar, each parameter bar is the value divided by 40. For example, 20
		// fills half the bar, and Image clamps anything above 40 to a full bar.
		FindImage("MentalBar").fillAmount = Convert.ToSingle(svr["mnd"]) / 40;
		FindImage("PowerBar").fillAmount = Convert.ToSingle(svr["str"]) / 40;
		FindImage("DefenseBar").fillAmount = Convert.ToSingle(svr["con"]) / 40;
		FindImage("DexterityBar").fillAmount = Convert.ToSingle(svr["dex"]) / 40;
		FindImage("AgilityBar").fillAmount = Convert.ToSingle(svr["agl"]) / 40;
		FindImage("BrainpowerBar").fillAmount = Convert.ToSingle(svr["int"]) / 40;
		//耐性情報
		//炎耐性
		if ((int)dress["fire_resistance"] == 0) FindText("AttributeTolerance 1").text = "ー";
		else if ((int)dress["fire_resistance"] > 0) FindText("AttributeTolerance 1").text = "○";
		else if ((int)dress["fire_resistance"] < 0) FindText("AttributeTolerance 1").text = "×";
		//氷耐性
		if ((int)dress["ice_resistance"] == 0) FindText("AttributeTolerance 2").text = "ー";
		else if ((int)dress["ice_resistance"] > 0) FindText("AttributeTolerance 2").text = "○";
		else if ((int)dress["ice_resistance"] < 0) FindText("AttributeTolerance 2").text = "×";
		//雷耐性
		if ((int)dress["thunder_resistance"] == 0) FindText("AttributeTolerance 3").text = "ー";
		else if ((int)dress["thunder_resistance"] > 0) FindText("AttributeTolerance 3").text = "○";
		else if ((int)dress["thunder_resistance"] < 0) FindText("AttributeTolerance 3").text = "×";


		//サヴィアー詳細画面で選択したサヴィアーのセリフ
		var sceneName = SceneManager.GetActiveScene().name;
		// The voice plays only in the Gatya scene and only for class 4 and above, using voice
		// index 20 + class. For example, class 5 plays voice 25 for the zero-based savior id.
		if (sceneName == "Gatya")
		{
			int savior_id = (int)svr["savior_id"] - 1;
			int saviorClass = (int)svr["class"];
			if (saviorClass >= 4) {
				GameManager.playVoice(savior_id, (20 + saviorClass), 0, false, false);
			}
		}

		//サヴィアープロフィール画面表示
		OnClickProfile();
	}

    //サヴィアー育成ページへ戻る
    public void OnBack()
    {
        // Help id 33 is set on leaving; the tabs use 30 to 32.
        GameManager.SelectHelp = 33;

        // The character list is re-sorted only when the favorites list has entries and the Canvas
        // has a ChangeSavior component.
        if (GameManager.favorite_savior_id.Count > 0)
        {
            var changeSavior = GameObject.Find("Canvas").GetComponent<ChangeSavior>();
            if (changeSavior != null)
            {
                changeSavior.SortSaviorList();
            }
        }

        // Unity's Destroy takes effect at the end of the frame, so the callback below still runs.
        // It receives the record, including any favorite change made by ExecFavorite.
        Destroy(gameObject);
        if (close != null)
        {
            close(saviorData);
        }
    }

    //表示をステータスタブにして、各サブタブを非表示にする
    public void OnClickProfile()
    {
        print("savior OnClickProfile");
        // Each tab handler activates one panel, switches the three button sprites to match, and
        // sets that tab's help id.
        ProfilePanel.SetActive(true);
        SkillPanel.SetActive(false);
        BattlePanel.SetActive(false);
        statesBtn.image.sprite = onStates;
        equipmentBtn.image.sprite = offEquipment;
        otherBtn.image.sprite = offOther;
        GameManager.SelectHelp = 30;
    }

    //表示を資質タブに切り替えて、各サブタブを非表示にする
    public void OnClickSkill()
    {
        print("savior OnClickSkill");
        ProfilePanel.SetActive(false);
        SkillPanel.SetActive(true);
        BattlePanel.SetActive(false);
        statesBtn.image.sprite = offStates;
        equipmentBtn.image.sprite = onEquipment;
        otherBtn.image.sprite = offOther;
        GameManager.SelectHelp = 31;
    }

    //表示をバトルタブに切り替えて、各サブタブを非表示にする
    public void OnClickBattle()
    { 
        print("savior OnClickBattle");
        ProfilePanel.SetActive(false);
        SkillPanel.SetActive(false);
        BattlePanel.SetActive(true);
        statesBtn.image.sprite = offStates;
        equipmentBtn.image.sprite = offEquipment;
        otherBtn.image.sprite = onOther;
        GameManager.SelectHelp = 32;
    }

    public void OnClickChara()
    {
        GameManager.user_savior_id = usaviorid;

        //バトル画面へ遷移
        LoadingLevel.Execution("Communication");
    }



    //////////////////// ロック ON | OFF
    //SQLite更新
    public void TapExecFavorite()
    {
        // The toggle is started as a coroutine because it waits on the server request and may wait
        // on error dialogs.
        StartCoroutine(ExecFavorite());
    }
    IEnumerator ExecFavorite()
    {
        // The connecting indicator is hidden in the server-failure dialog callback and after a
        // successful local update.
        var connection = GameManager.ShowConnecting(true, true);

        //サーバー通信用に整形
        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();
        Hashtable userSavior = new Hashtable();
        List<Hashtable> saviorDataList = new List<Hashtable>();

        // The request flips the flag: 0 becomes 1, and any other value becomes 0. It is sent as a
        // one-element savior_data list.
        userSavior["user_savior_id"] = saviorData["user_savior_id"];
        //お気に入り対象データ格納
        if ((int)saviorData["favorite"] == 0)
        { 
            userSavior["favorite"] = 1;
        }
        //お気に入りから外す対象
        else
        {
            userSavior["favorite"] = 0;
        }

        saviorDataList.Add(userSavior);

        req["user_id"] = GameManager.userid;
        req["savior_data"] = saviorDataList;

        //HTTP通信
        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("favorite_savior", req, (r) => {
            // The callback stores the response, so res is read only after the Ajax coroutine has
            // finished.
            res = r;
        }));
        Debug.Log(res["success"]);

        //通信失敗
        if (!(bool)res["success"])
        {
            var dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("通信が失敗しました", "一覧に戻る", null, null, (num) => {
                GameManager.ShowConnecting(false, true);
            }));
            yield break;
        }

        Debug.Log("通信成功");
        // The database handles are opened the first time they are needed and then kept on
        // GameManager.
        if (GameManager.userdb == null) GameManager.userdb = new SqliteDatabase(GameManager.userdbpath);
        if (GameManager.masterdb == null) GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);

        //SQLiteデータ取得
        Hashtable selectData = null;
        //DB更新に成功
        bool sqliteSuccess = false;

        try 
        { 
            // The select and the update run in one transaction, so an exception part way through
            // rolls back every write made here.
            GameManager.userdb.transactionStart();

            var selectSql = "select * from get_savior where user_savior_id = " + (int)saviorData["user_savior_id"] + " and ref = 0;";
            var updateSql = "update get_savior set favorite = " + (int)userSavior["favorite"] + ",data =";

            var dt = GameManager.userdb.ExecuteQueryEx(selectSql);
            var pkey = GameManager.phpkey["get_savior"];

            //SQLite取得結果の展開
            foreach (DataRow row in dt.Rows)
            {
                // The data column holds encrypted JSON. It is decrypted with the get_savior key,
                // its favorite value is set to match the new column value, and it is re-encrypted,
                // so the plain column and the JSON agree.
                selectData = Json.Decode(GameManager.responseDecrypt
                    ((string)row["data"], pkey, GameManager.mstkey["mst"]));
                Debug.Log(Json.Encode(selectData));
                //同一プロパティなら値を上書き
                selectData["favorite"] = (int)userSavior["favorite"];

                //SQL整形
                updateSql = updateSql + "\"" + GameManager.requestEncrypt
                    (Json.Encode(selectData), pkey, GameManager.mstkey["mst"]) + "\"";
                updateSql = updateSql + " where ref = 0 and user_savior_id = " + selectData["user_savior_id"];
                Debug.Log(updateSql);

                //SQLite更新
                GameManager.userdb.ExecuteNonQueryEx(updateSql);
                Debug.Log(selectData);
                Debug.Log(Json.Encode(selectData));
            }

            // The commit happens only after every matching ref = 0 row has been rewritten.
            GameManager.userdb.transactionCommit();
            //DB更新に成功
            sqliteSuccess = true;
        }
        catch (Exception e) 
        { 
            // After a rollback, the failure dialog is shown and the record and button keep their
            // old state.
            GameManager.userdb.transactionRollBack();
            Debug.Log(e.Message);
            //DB更新に失敗
            sqliteSuccess = false;
        }

        //SQLite更新失敗
        if (!sqliteSuccess)
        {
            var dlg = GameManager.ErrorDialog(transform);
            yield return StartCoroutine(dlg.Show("データ更新に失敗しました", "一覧に戻る", null, null, null));
            yield break;
        }

        // Only when both the server and the local database accept the change are the indicator
        // hidden and the record and button updated.
        GameManager.ShowConnecting(false, true);

        //サヴィアー詳細画面のお気に入り更新ボタン制御
        saviorData["favorite"] = (int)userSavior["favorite"];
        //ロック解除中なら
        if ((int)userSavior["favorite"] == 1)
        {
            //ロックボタン表示
            LockButton.image.sprite = onLock;
        }
        else
        {
            //解除ボタン表示
            LockButton.image.sprite = offLock;
        }


        //お気に入りサヴィアーリスト更新
        GameManager.favorite_savior_id.RemoveAll(
            (Hashtable data) =>
            {
                // Ids are compared as Int64, so boxed int and long values for the same character
                // still match.
                return (
                    Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(userSavior["user_savior_id"])
                    );
            }
        );
        // After the removal, the list holds one entry per toggled character with its latest value.
        // That value can be 0, so an entry does not by itself mean the character is locked.
        GameManager.favorite_savior_id.Add(userSavior);
    }
}
