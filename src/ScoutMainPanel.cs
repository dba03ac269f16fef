/*
 * Builds the summoning-material screen from the summon_material_mst master rows, pairing each row
 * with the owned count and with one of five input fields. It keeps a gold total in step with the
 * entered amounts. Init fills summonMaterial and inputFieldList in the same loop, so index i in
 * one matches index i in the other, and GoldUpdate relies on that pairing. DialogPage copies the
 * entered values into the confirmation texts. ExecScout checks gold and owned counts, sends
 * do_scout, reloads owned materials, adds the returned character and hands it to
 * ChangeGatya.ScoutEffectPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoutMainPanel : MonoBehaviour
{
    /// <summary>
    /// Values of summon_material_id in the master rows; each one selects an input field in Init and
    /// an input text in ExecScout.
    /// </summary>
    const int AngelItem = 1;//天使の羽
    const int MoonItem = 2;//祝福の月
    const int CrutasItem = 3;//クルタスチップ
    const int FreedaItem = 4;//フリーダス結晶
    const int CardItem = 5;//出世カード

    public InputField angelInputField;//天使の羽
    public InputField moonInputField;//祝福の月
    public InputField crutasInputField;//クルタスチップ
    public InputField freedaInputField;//フリーダス結晶
    public InputField cardInputField;//出世カード

    public Text goldText;//召喚に必要なG
    public Text Angel;//天使の羽
    public Text Moon;//祝福の月
    public Text crutas;//クルタスチップ
    public Text freeda;//フリーダス結晶
    public Text card;//出世カード
    public Text gold;//ダイアログに表示される所持金

    /// <summary>
    /// One cloned master row per material, with num holding the owned count; rebuilt by Init and
    /// emptied after a successful summon.
    /// </summary>
    public List<Hashtable> summonMaterial = new List<Hashtable>();//召喚素材
    public List<InputField> inputFieldList = new List<InputField>();

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Must run before GoldUpdate, DialogPage or ExecScout, since all of them read the two lists it
    /// rebuilds. Each master row gets num from the first get_summon_material row with ref = 0 for
    /// its id. When no such row exists, num is 99 while GameManager.tutorialid is below 9, and 0
    /// afterwards.
    /// </summary>
    public void Init()
    {
        summonMaterial = new List<Hashtable>();
        inputFieldList = new List<InputField>();

        List<Hashtable> getMaterialLs = GameManager.GetSql("summon_material_mst", null, null, 0, 0);

        foreach (Hashtable getMaterial in getMaterialLs)
        {
            List<Hashtable> haveMaterialLs = GameManager.GetSql("get_summon_material", "ref = 0 and summon_material_id = " + getMaterial["summon_material_id"], null, 0, 0);
            if (haveMaterialLs.Count > 0)
            {
                Hashtable ownMaterial = haveMaterialLs[0];
                getMaterial["num"] = ownMaterial["num"];
            }
            else if (GameManager.tutorialid < 9)
            {
                getMaterial["num"] = 99;
            }
            else
            {
                getMaterial["num"] = 0;
            }

            // Stores a shallow copy that already includes num; ExecScout later compares the
            // entered amounts against this num.
            Hashtable summonlist = (Hashtable)getMaterial.Clone();

            summonMaterial.Add(summonlist);

            InputField input = null;

            switch ((int)summonlist["summon_material_id"])
            {
                case AngelItem:
                    input = angelInputField;
                    // MaterialPanel ids run 0 to 4, one below the material id, e.g. MoonItem (2)
                    // gets id 1.
                    input.GetComponent<MaterialPanel>().id = 0;
                    break;
                case MoonItem:
                    input = moonInputField;
                    input.GetComponent<MaterialPanel>().id = 1;
                    break;
                case CrutasItem:
                    input = crutasInputField;
                    input.GetComponent<MaterialPanel>().id = 2;
                    break;
                case FreedaItem:
                    input = freedaInputField;
                    input.GetComponent<MaterialPanel>().id = 3;
                    break;
                case CardItem:
                    input = cardInputField;
                    input.GetComponent<MaterialPanel>().id = 4;
                    break;
            }

            // The usage limits from the master row go to the field's MaterialPanel; Init itself
            // never clamps the entered text.
            input.GetComponent<MaterialPanel>().useMax = (int)summonlist["max_use"];
            input.GetComponent<MaterialPanel>().useMin = (int)summonlist["min_use"];

            Transform t = input.transform.parent;
            t.FindChild("NameTxt").GetComponent<Text>().text = summonlist["summon_material_name"].ToString();
            t.FindChild("ItemDetailTxt").GetComponent<Text>().text = summonlist["description"].ToString();
            // The icon path uses the material id minus one, formatted as a single digit, so ids 1
            // to 5 give suffixes 0 to 4.
            t.FindChild("ItemIcon/ItemImg").GetComponent<Image>().sprite = GameManager.GetSprite(string.Format("/image/icon/item/ic0400009930{0:D1}.png", (int)summonlist["summon_material_id"] - 1));

            inputFieldList.Add(input);
        }

        this.GoldUpdate();

        GetComponent<ChangeGatya>().FreePanelPage();
    }

    /// <summary>
    /// Sums amount times unit gold over the paired lists, e.g. inputs 2 and 3 with gold 100 and 50
    /// give 2*100 + 3*50 = 350. Every field must hold integer text, since Convert.ToInt32 throws
    /// otherwise.
    /// </summary>
    public void GoldUpdate()
    {
        int result = 0;
        int count = 0;

        foreach (InputField getInput in inputFieldList)
        {
            result += System.Convert.ToInt32(getInput.text) * (int)summonMaterial[count]["gold"];
            count++;
        }
        goldText.text = result.ToString();
    }

    /// <summary>
    /// 確認ダイアログ表示前のデータ更新
    /// </summary>
    public void DialogPage()
    {
        // Any field at 0 shows an error dialog and calls FreePanelPage; break keeps it to one
        // dialog even if several fields are 0.
        foreach (InputField getInput in inputFieldList)
        {
            if (System.Convert.ToInt32(getInput.text) == 0)
            {
                ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                StartCoroutine(dlg.Show("各種１個以上を指定して下さい", "はい", null, null, null));
                GetComponent<ChangeGatya>().FreePanelPage();
                break;
            }
        }

        Angel.text = angelInputField.text;
        Moon.text = moonInputField.text;
        crutas.text = crutasInputField.text;
        freeda.text = freedaInputField.text;
        card.text = cardInputField.text;

        gold.text = goldText.text;
    }

    /// <summary>
    /// TapExecScoutのコルーチン呼び出しを行う
    /// </summary>
    public void TapExecScout()
    {
        StartCoroutine(ExecScout());
    }

    /// <summary>
    /// 天使の召喚を実行する
    /// </summary>
    /// <returns></returns>
    public IEnumerator ExecScout()
    {
        // The connecting overlay is hidden on each exit path below before a dialog or the effect
        // page shows, and its Connecting component carries the request.
        GameObject connection = GameManager.ShowConnecting(true, true);

        List<Hashtable> useMaterialDataList = new List<Hashtable>();

        // The gold check applies only when GameManager.tutorialid is exactly 9; any other value
        // goes straight to the material check.
        if (System.Convert.ToInt32(goldText.text) > GameManager.gold && GameManager.tutorialid == 9)
        {
            Debug.LogFormat("<color=blue>現在の所持金{0}</color>\n<color=blue>費用{1}</color>", GameManager.gold.ToString(), goldText.text);          
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            GameManager.ShowConnecting(false, true);
            StartCoroutine(dlg.Show("所持金が足りません", "戻る", null, null, (num) =>
            {
                GetComponent<ChangeGatya>().FreePanelEndPage();
            }));
            yield break;
        }

        // Builds one request entry per material in summonMaterial order, reading the amount from
        // the field matched by id. The first amount above the owned num aborts the whole summon
        // before anything is sent.
        foreach (Hashtable getMaterial in summonMaterial)
        {
            Hashtable useMaterialData = new Hashtable();
            useMaterialData["summon_material_id"] = getMaterial["summon_material_id"];

            switch ((int)useMaterialData["summon_material_id"])
            {
                case AngelItem:
                    useMaterialData["num"] = System.Convert.ToInt32(angelInputField.text);
                    break;
                case MoonItem:
                    useMaterialData["num"] = System.Convert.ToInt32(moonInputField.text);
                    break;
                case CrutasItem:
                    useMaterialData["num"] = System.Convert.ToInt32(crutasInputField.text);
                    break; 
                case FreedaItem:
                    useMaterialData["num"] = System.Convert.ToInt32(freedaInputField.text);
                    break;
                case CardItem:
                    useMaterialData["num"] = System.Convert.ToInt32(cardInputField.text);
                    break;
            }

            if((int)useMaterialData["num"] > (int)getMaterial["num"])
            {
                Debug.LogFormat("<color=blue>所持数不足　アイテム名={0}</color>\n<color=blue>所持数={1}</color>", getMaterial["summon_material_name"], (int)getMaterial["num"]);
                
                ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
                GameManager.ShowConnecting(false, true);
                StartCoroutine(dlg.Show("登録素材が足りません", "戻る", null, null, (num) =>
                {
                    GameManager.ShowConnecting(false, true);
                    GetComponent<ChangeGatya>().FreePanelEndPage();
                }));
                yield break;
            }

            //ガチャ情報を追加
            useMaterialDataList.Add(useMaterialData);
        }

        // APIマスターチェック
        yield return StartCoroutine(GameManager.CheckMasterVer(this));

        // APIマスターチェックにひっかかり、進行不能になった場合は起動画面へ戻す。
        if (GameManager.needreboot && GameManager.gamestatus >= 6)
        {
            // When the master check asks for a restart (needreboot with gamestatus at 6 or more),
            // the summon stops, downloaded is cleared, and the CheckOBB scene is loaded after the
            // dialog closes.
            GameManager.ShowConnecting(false, true);
            yield return StartCoroutine(GameManager.ErrorDialogCo(this, null, "ゲーム情報が更新されました。\n召喚を中止します。\nアプリを再起動して下さい。", "起動画面へ", null, null, null));
            GameManager.downloaded = false;
            SceneManager.LoadScene("CheckOBB");
            yield break;
        }

        Hashtable req = new Hashtable();
        Hashtable res = new Hashtable();

        req["user_id"] = GameManager.userid;
        req["summon_material_data"] = useMaterialDataList;
        req["gold"] = System.Convert.ToInt32(goldText.text);

        yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("do_scout", req, (r) =>
        {
            res = r;
        }));

        // 通信エラー
        Debug.Log(res["success"]);
        // On failure the server's userMessage is shown and the panel returns via FreePanelPage;
        // gold, materials and both lists stay as they were.
        if (!(bool)res["success"])
        {
            ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
            Hashtable errorData = (Hashtable)res["error_data"];
            yield return StartCoroutine(dlg.Show(errorData["userMessage"].ToString(), "戻る", null, null, (num) =>
            {
                GameManager.ShowConnecting(false, true);
                GetComponent<ChangeGatya>().FreePanelPage();
            }));

            yield break;
        }

        Debug.Log("通信成功");

        //リロードAPIリスト(ガチャの召喚素材はすべて消費する)
        List<string> apis = new List<string>(){
                    "get_summon_material",
        };
        //選別のロードAPIリストを渡す
        yield return StartCoroutine(GameManager.ReloadApi(apis, null));

        // Only entry "1" of savior_data is read; its savior_structure is both inserted and passed
        // to the effect page.
        Hashtable saviorStructure_ = (Hashtable)res["savior_data"];
        Hashtable saviorStructure = (Hashtable)saviorStructure_["1"];

        // The new character is stored locally only while the count is below savior_max_num; the
        // effect page is shown either way.
        if (SaviorFunction.GetSaviorCount() < GameManager.savior_max_num)
        {
            yield return StartCoroutine(GameManager.InsertSingleSaviorStruct(this, (Hashtable)saviorStructure["savior_structure"]));
        }

        // Gold is taken from the server reply rather than subtracted locally.
        GameManager.gold = (int)res["gold"];

        // summonMaterial is emptied next, so Init must run again before GoldUpdate or another
        // ExecScout, both of which index into it.
        GameManager.ShowConnecting(false, true);

        // 召喚素材情報リセット
        summonMaterial = new List<Hashtable>();

        //内部でFreePanelEndPageも呼ばれる。
        GetComponent<ChangeGatya>().ScoutEffectPage((Hashtable)saviorStructure["savior_structure"]);
        
    }
}
