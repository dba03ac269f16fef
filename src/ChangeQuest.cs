/*
 * Drives the quest screens of a Unity UI: the area top page, the stage page of one area, and the
 * quest list. It does this by toggling panels and by swapping a single prefab instance, CurPanel,
 * under MainBody_Panel. QuestPage loads the top prefab and runs AreaCheck, which maps each area
 * slot to a database row through GameManager.GetSql and marks it new, cleared or locked.
 * QuestStagePage resolves the area from GameManager.area_num and may divert to a story scene
 * first. Otherwise, behind a fade, it loads that area's stage prefab and runs StageCheck, which
 * rebuilds its references from CurPanel through StageGemeObjectMakes. iReleace is reset and
 * recounted by both checks, and Update copies the stage scrollbar value into GameManager while the
 * stage page is flagged as shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ChangeQuest : MonoBehaviour {
    private const string EVENTQUEST_URL = "https://v1web.game-portal.example/static/stage/detail/?stage_id=";
    public GameObject SelectPage;
    private string resultBackContents;
    public Sprite sprite1;
    public Sprite sprite2;

    private GameObject BG_Panel;
    private GameObject Main_Panel;
    private GameObject MainBody_Panel;
    private GameObject MainHeader_Panel;
    private GameObject MainFooter_Panel;
    private GameObject MenuFooter_Panel;
    private GameObject Quest_Panel;

    /// <summary>
    /// The one prefab instance currently shown under MainBody_Panel; LoadPrefab destroys it before
    /// loading the next, and StageGemeObjectMakes searches inside it.
    /// </summary>
    private GameObject CurPanel;
    /// <summary>
    /// Resource name, under Prefabs/Quest/, of the prefab that QuestPage loads.
    /// </summary>
    private string QuestTop_Panel;
    /// <summary>
    /// Stage prefab names indexed by GameManager.area_num - 1, so area_num 1 loads element 0.
    /// </summary>
    private string[] QuestStage_Panel;
    private GameObject QuestSelect_Panel;
    private GameObject QuestListScroll_Panel;
    private GameObject QuestArena_Panel;
    private GameObject QuestGuild_Panel;
    private GameObject Event_Panel;
    private GameObject Event_Quest_Panel;
    private GameObject Confirmation_Panel;
    private GameObject Profile_Panel;
    private GameObject Skill_Panel;
    private GameObject Battle_Panel;
    private GameObject Information_Panel;
    private GameObject PartyMember_Panel1;
    private GameObject PartyMember_Panel2;
    private GameObject PartyMember_Panel3;
    private GameObject ClearDetail_Panel;
    private GameObject MissionDetail_Panel;
    private GameObject RewardDetail_Panel;
    private GameObject DropDetail_Panel;
    private GameObject Dialog_Panel;
    private GameObject QuestAreaConfirmation_Panel;
    private GameObject QuestStageConfirmation_Panel;
    private GameObject QuestSelectConfirmation_Panel;
    private GameObject EventStartDialog_Panel;
    private GameObject EventShortagetDialog_Panel;
    private GameObject EventShortagetDialog_Panel1;
    private GameObject HelperFriend_Panel;
    private GameObject HelperFriendListImg_Panel;
    private GameObject GuestListImg_Panel;
    private GameObject ErorrDialog_Panel;
    private GameObject Item_Panel;
    private GameObject ItemList_Panel;
    private GameObject ItemMain_Panel;
    private GameObject PrisonerDialog_Panel;
    private GameObject DetailImg_Panel;
    private GameObject ConfirmationDialog_Panel;
    private GameObject RecaptureQuestImg_Panel;
    private GameObject RecaptureDiaImg_Panel;
    private GameObject GovernanceDetail_Panel;
    private GameObject GovernanceSaviorList_Panel;
    private GameObject GovernanceDialog_Panel;
    private GameObject GovernanceNgDialog_Panel;
    private GameObject FirstGovernanceDialog_Panel;
    private GameObject Prisoner_panel;
    private GameObject Savior_DetailPanel;
    private GameObject EventQuestDetail_Panel;
    private GameObject TowerEvent_Panel;
    private GameObject TowerEventMain_Img;
    private GameObject Confirmation_Panel2;
    private GameObject Information_Panel2;
    private GameObject InformationDetail_Panel;
    private GameObject PartyMember_Panel01;
    private GameObject PartyMember_Panel02;
    private GameObject PartyMember_Panel03;
    private GameObject TrendDetail_Panel;
    private GameObject LimitDetail_Panel;
    private GameObject RemunerationDetail_Panel;
    private GameObject Stage_Scrollbar;
    /// <summary>
    /// Gates the copy in Update; QuestPage clears it and QuestStagePage sets it from the active
    /// state of the loaded prefab.
    /// </summary>
    private bool isStagePageShown = false;

    /// <summary>
    /// Number of area slots; AreaCheck names them AreaImg01 through AreaImg06 by zero-padding i +
    /// 1.
    /// </summary>
    private int AREA_IMAGE_VOL = 6;
    /// <summary>
    /// Count of entries read by the latest AreaCheck or StageCheck; in AreaCheck, slots with index
    /// below it are painted as open.
    /// </summary>
    private int iReleace = 0;
    private int iFromArea = 0;
    private GameObject[] Area_Img;
    private GameObject[] Planet_Img;
    private GameObject[] QuestAreaExplanation_Img;
    private GameObject[] QuestArea_Txt;
    private Text[] QuestArea_Txt_text;
    private GameObject[] AreaTitle_Txt;
    private Text[] AreaTitle_Txt_text;
    private GameObject[] Clear_Img;
    private GameObject[] New_Img;
    private GameObject AreaConfirmation_Text;
    private Text AreaConfirmation_Text_text;

    /// <summary>
    /// Number of stage slots; the last one, index 10, is labelled SUB STAGE instead of a number.
    /// </summary>
    private int STAGE_IMAGE_VOL = 11;
    private int iFromStage = 0;
    private GameObject[] Stage_Img;
    private GameObject[] Place_Img;
    private GameObject[] QuestStageExplanation_Img;
    private GameObject[] QuestStage_Txt;
    private Text[] QuestStage_Txt_text;
    private GameObject[] StageTitle_Txt;
    private Text[] StageTitle_Txt_text;
    private GameObject[] Clear_StageImg;
    private GameObject[] New_StageImg;
    private GameObject StageConfirmation_Text;
    private Text StageConfirmation_Text_text;

    /// <summary>
    /// Number of quest list nodes, named QuestListNode01 through QuestListNode12.
    /// </summary>
    private int QUEST_VOL = 12;
    private GameObject QuestList_Content;
    private GameObject[] QuestList_Node;
    private GameObject[] QuestTitle_Txt;
    private Text[] QuestTitle_Txt_text;
    private GameObject[] QuestLevel_Txt;
    private Text[] QuestLevel_Txt_text;
    private GameObject[] Clear_QuestImg;
    private GameObject[] New_QuestImg;
    private GameObject QuestConfirmation_Text;
    private Text QuestConfirmation_Text_text;
    //--20170221 クエスト一覧に番号を定義するオブジェクトを追加
    private GameObject[] QuestNumber;
    //--20170221
    //--20170306 クエスト一覧にチェックマークのオブジェクトを追加
    private GameObject[] CheckMark_Img_1;
    private GameObject[] CheckMark_Img_2;
    private GameObject[] CheckMark_Img_3;
    //--20170306

    //--20161221 助っ人状態へボタンの追加
    public Sprite AssistGuestEnable;
    public Sprite AssistGuestDisable;

    public Sprite AssistFriendEnable;
    public Sprite AssistFriendDisable;
    public Image AssistGuestButton;
    public Image AssistFriendButton;
    public GameObject GuestContent;
    public GameObject FriendContent;
    //--20161221
    private bool isReturnQuest;
    private bool isFriendPage;
    public bool isReturnParty;

    private int deck_num = 1;  ///--20170323
    Hashtable quest_status;
    Hashtable helper_data;

    int dispwaves, dispwave;

    /// <summary>
    /// Replaces CurPanel: any existing instance is always removed, and a new one is created only
    /// when name is given and the resource loads; otherwise CurPanel stays null for callers that
    /// read it next.
    /// </summary>
    void LoadPrefab(string name = null) {
        if (CurPanel != null) {
            // Deactivating before Destroy hides the panel at once, because Unity only destroys the
            // object at the end of the frame.
            CurPanel.SetActive(false);
            Destroy(CurPanel);
            CurPanel = null;
        }

        if (name == null)
            return;

        GameObject go = (GameObject)Resources.Load("Prefabs/Quest/" + name, typeof(GameObject));
        if (go != null) {
            CurPanel = Instantiate(go) as GameObject;
            if (CurPanel != null) {
                CurPanel.name = name;
                // SetParent keeps the world transform by default, so scale and position are reset
                // next to place the instance at the parent's origin at unit scale.
                CurPanel.transform.SetParent(MainBody_Panel.transform);
                CurPanel.transform.localScale = Vector3.one;
                CurPanel.transform.localPosition = Vector3.zero;

                // クリックイベントを追加する.
                this.GetComponent<ClickDecision>().SetAddListener(CurPanel);

                RectTransform rect = CurPanel.GetComponent<RectTransform>();
                // Forces a fixed size delta of 2 by 1920 whatever the prefab stored.
                rect.sizeDelta = new Vector2(2f, 1920f);

                // Only prefabs that have this child path get their scrollbar reset to the start;
                // for others Find returns null and the step is skipped.
                Transform scrollBar = CurPanel.transform.Find("StageScrollPanel/StageScrollbar");
                if (scrollBar != null) {
                    Scrollbar scrollbar = scrollBar.GetComponent<Scrollbar>();
                    if (scrollbar != null) {
                        scrollbar.value = 0.0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each frame, while the stage page is shown and Stage_Scrollbar is set, publishes the
    /// scrollbar position to GameManager.StageValue.
    /// </summary>
    void Update() {
        if (Stage_Scrollbar != null && isStagePageShown) {
            GameManager.StageValue = Stage_Scrollbar.GetComponent<Scrollbar>().value;
        }
    }

    /// <summary>
    /// Runs three passes: it resolves the slot objects by scene-wide name, reads area data, then
    /// paints each slot.
    /// </summary>
    public void AreaCheck() {
        iReleace = 0;
        List<Hashtable> area_mst = new List<Hashtable>();

        for (int i = 0; i < AREA_IMAGE_VOL; i++) {
            string numStr = "AreaImg" + (i + 1).ToString().PadLeft(2, '0');
            Area_Img[i] = GameObject.Find(numStr);
            Planet_Img[i] = Area_Img[i].transform.FindChild("PlanetImg").gameObject;
            QuestAreaExplanation_Img[i] = Area_Img[i].transform.FindChild("QuestAreaExplanationImg").gameObject;
            QuestArea_Txt[i] = QuestAreaExplanation_Img[i].transform.FindChild("QuestAreaTxt").gameObject;
            QuestArea_Txt_text[i] = QuestArea_Txt[i].GetComponent<Text>();
            AreaTitle_Txt[i] = QuestAreaExplanation_Img[i].transform.FindChild("AreaTitleTxt").gameObject;
            AreaTitle_Txt_text[i] = AreaTitle_Txt[i].GetComponent<Text>();
            Clear_Img[i] = QuestAreaExplanation_Img[i].transform.FindChild("ClearImg").gameObject;
            New_Img[i] = QuestAreaExplanation_Img[i].transform.FindChild("NewImg").gameObject;
        }

        for (int i = 0; i < AREA_IMAGE_VOL; i++) {
            // The slot index maps to an area row with galaxy_id 1 and idx i + 1; the first index
            // with no row ends the reads, so that slot and every later one is painted as locked.
            List<Hashtable> result = GameManager.GetSql("area_mst", "galaxy_id = 1 and idx=" + (i + 1), null, 0, 0);

            if (result.Count < 1)
                break;

            int _area_id = (int)result[0]["area_id"];

            // An empty get_area result makes _result[0] throw ArgumentOutOfRangeException, and
            // both catch branches stop the loop. iReleace therefore counts only the leading run of
            // areas that returned data; for example, if idx 1 to 3 succeed and idx 4 fails,
            // iReleace is 3.
            try {
                List<Hashtable> _result = GameManager.GetSql("get_area", "area_id = " + _area_id, null, 0, 0);
                Hashtable area_mst_tmp = (Hashtable)_result[0]["area_mst"];
                Hashtable _ht = new Hashtable();
                _ht["area_id"] = _result[0]["area_id"];
                _ht["status"] = _result[0]["status"];
                _ht["area_name"] = area_mst_tmp["area_name"];
                area_mst.Add(_ht);
                iReleace++;
            }
            catch (ArgumentOutOfRangeException) {
                break;
            }
            catch (Exception) {
                break;
            }
        }

        for (int i = 0; i < AREA_IMAGE_VOL; i++) {
            QuestArea_Txt_text[i].text = "AREA " + (i + 1).ToString();

            // Slots below iReleace show their status and name; the rest go to the locked branch.
            if (iReleace > i) {
                if (area_mst[i]["status"].Equals(null))
                    break;

                // Equals on the boxed value matches only a boxed int, so status 0 shows the New
                // badge, 2 shows the Clear badge, and any other value, including 0 stored as
                // another numeric type, shows neither.
                if (area_mst[i]["status"].Equals(0)) {
                    if (Clear_Img[i] != null)
                        Clear_Img[i].SetActive(false);

                    if (New_Img[i] != null)
                        New_Img[i].SetActive(true);
                }
                else if (area_mst[i]["status"].Equals(2)) {
                    if (Clear_Img[i] != null)
                        Clear_Img[i].SetActive(true);

                    if (New_Img[i] != null)
                        New_Img[i].SetActive(false);
                }
                else {
                    if (Clear_Img[i] != null)
                        Clear_Img[i].SetActive(false);

                    if (New_Img[i] != null)
                        New_Img[i].SetActive(false);
                }

                if (!area_mst[i]["area_name"].Equals(null)) {
                    string area_name = area_mst[i]["area_name"].ToString();
                    AreaTitle_Txt_text[i].text = area_name;
                    // The shared confirmation text is overwritten for each open slot, so it ends
                    // up holding the name of the last open area.
                    AreaConfirmation_Text_text.text = area_name;
                }
            }
            else {
                // Locked slots get dimmed text, a placeholder title, and buttons that cannot be
                // clicked. Nothing here restores these for open slots; QuestPage loads a fresh
                // prefab just before calling this, so open slots keep the prefab defaults.
                QuestArea_Txt_text[i].color = new Color(0, 0.5f, 0.6f, 1.0f);
                AreaTitle_Txt_text[i].text = "？？？？？";
                AreaTitle_Txt_text[i].color = new Color(0.7f, 0.7f, 0.7f, 1.0f);

                if (Clear_Img[i] != null)
                    Clear_Img[i].SetActive(false);
                if (New_Img[i] != null)
                    New_Img[i].SetActive(false);
				if(Planet_Img[i] != null)
					Planet_Img[i].GetComponent<Button>().interactable = false;
				if(QuestAreaExplanation_Img[i] != null)
					QuestAreaExplanation_Img[i].GetComponent<Button>().interactable = false;
            }
        }
    }

    /// <summary>
    /// Same pattern as AreaCheck, but for the stages of GameManager.area_id. It differs in how it
    /// handles a stage with no data.
    /// </summary>
    public void StageCheck() {
        iReleace = 0;
        List<Hashtable> stage_mst = new List<Hashtable>();

        for (int i = 0; i < STAGE_IMAGE_VOL; i++) {
            // The first idx with no stage_mst row for this area ends the reads, leaving later
            // slots without entries.
            List<Hashtable> result = GameManager.GetSql("stage_mst", "idx=" + (i + 1) + " and area_id=" + GameManager.area_id, null, 0, 0);
            if (result.Count < 1)
                break;

            int stage_id = (int)result[0]["stage_id"];

            // When get_stage is empty, the ArgumentOutOfRangeException branch still adds an empty
            // entry, so the list index stays aligned with idx. For example, if idx 2 is empty,
            // stage_mst[1] has no status and only Stage_Img[1] is hidden, while idx 3 is still
            // shown; any other exception stops the loop.
            try {
                List<Hashtable> _result = GameManager.GetSql("get_stage", "stage_id = " + stage_id, null, 0, 0);
                Hashtable stage_mst_tmp = (Hashtable)_result[0]["stage_mst"];
                Hashtable _ht = new Hashtable();
                _ht["stage_id"] = _result[0]["stage_id"];
                _ht["status"] = _result[0]["status"];
                _ht["stage_name"] = stage_mst_tmp["stage_name"];
                stage_mst.Add(_ht);
                iReleace++;
            }
            catch (ArgumentOutOfRangeException) {
                Hashtable _ht = new Hashtable();

                stage_mst.Add(_ht);
                iReleace++;
            }
            catch (Exception) {
                break;
            }
        }

        // Rebuilds the slot references from the current CurPanel, so the stage prefab must already
        // be loaded.
        StageGemeObjectMakes();

        for (int i = 0; i < STAGE_IMAGE_VOL; i++) {
            QuestStage_Txt_text[i].text = "STAGE " + (i + 1).ToString();
            if (i == (STAGE_IMAGE_VOL - 1)) {
                QuestStage_Txt_text[i].text = "SUB STAGE";
            }

            // Slots past the read entries, or whose entry is empty, are hidden instead of painted.
            if (i < stage_mst.Count && stage_mst[i].ContainsKey("status")) {
                if (stage_mst[i]["status"].Equals(null))
                    break;

                if (stage_mst[i]["status"].Equals(0)) {
                    if (Clear_StageImg[i] != null)
                        Clear_StageImg[i].SetActive(false);

                    if (New_StageImg[i] != null)
                        New_StageImg[i].SetActive(true);
                }
                else if (stage_mst[i]["status"].Equals(2)) {
                    if (Clear_StageImg[i] != null)
                        Clear_StageImg[i].SetActive(true);

                    if (New_StageImg[i] != null)
                        New_StageImg[i].SetActive(false);
                }
                else {
                    if (Clear_StageImg[i] != null)
                        Clear_StageImg[i].SetActive(false);

                    if (New_StageImg[i] != null)
                        New_StageImg[i].SetActive(false);
                }

                if (!stage_mst[i]["stage_name"].Equals(null)) {
                    string stage_name = stage_mst[i]["stage_name"].ToString();
                    StageTitle_Txt_text[i].text = stage_name;
                    // As with the area names, the confirmation text ends up holding the name of
                    // the last stage painted.
                    StageConfirmation_Text_text.text = stage_name;
                }
            }
            else {
                Stage_Img[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reallocates every stage array on each call, so the references always point into the current
    /// CurPanel. For example, slot 0 is found at StageScrollPanel/StageBaseImg/StageImg01.
    /// </summary>
    public void StageGemeObjectMakes() {
        Transform TempTrans;
        Stage_Img = new GameObject[STAGE_IMAGE_VOL];
        Place_Img = new GameObject[STAGE_IMAGE_VOL];
        QuestStageExplanation_Img = new GameObject[STAGE_IMAGE_VOL];
        QuestStage_Txt = new GameObject[STAGE_IMAGE_VOL];
        QuestStage_Txt_text = new Text[STAGE_IMAGE_VOL];
        StageTitle_Txt = new GameObject[STAGE_IMAGE_VOL];
        StageTitle_Txt_text = new Text[STAGE_IMAGE_VOL];
        Clear_StageImg = new GameObject[STAGE_IMAGE_VOL];
        New_StageImg = new GameObject[STAGE_IMAGE_VOL];
        //--20170407
        TempTrans = Dialog_Panel.transform.FindChild("QuestStageConfirmationPanel/ConfirmationMainImg/StageConfirmationText");
        StageConfirmation_Text = TempTrans.gameObject;
        StageConfirmation_Text_text = StageConfirmation_Text.GetComponent<Text>();

        for (int i = 0; i < STAGE_IMAGE_VOL; i++) {
            string numStr = "StageScrollPanel/StageBaseImg/StageImg" + (i + 1).ToString().PadLeft(2, '0');
            Stage_Img[i] = CurPanel.transform.FindChild(numStr).gameObject;
            Place_Img[i] = Stage_Img[i].transform.FindChild("PlaceImg").gameObject;
            QuestStageExplanation_Img[i] = Stage_Img[i].transform.FindChild("QuestStageExplanationImg").gameObject;
            QuestStage_Txt[i] = QuestStageExplanation_Img[i].transform.FindChild("QuestStageTxt").gameObject;
            QuestStage_Txt_text[i] = QuestStage_Txt[i].GetComponent<Text>();
            StageTitle_Txt[i] = QuestStageExplanation_Img[i].transform.FindChild("StageTitleTxt").gameObject;
            StageTitle_Txt_text[i] = StageTitle_Txt[i].GetComponent<Text>();
            Clear_StageImg[i] = QuestStageExplanation_Img[i].transform.FindChild("ClearImg").gameObject;
            New_StageImg[i] = QuestStageExplanation_Img[i].transform.FindChild("NewImg").gameObject;
        }
    }

    /// <summary>
    /// Check quest list
    /// </summary>
    public void QuestCheck() {
        // The panels are activated before the lookup because GameObject.Find returns only active
        // objects; the list contents are then built by QuestListScrollSelect.Init.
        Quest_Panel.SetActive(true);
        QuestSelect_Panel.SetActive(true);
        QuestListScroll_Panel.SetActive(true);
        
        GameObject.Find("QuestListContent").GetComponent<QuestListScrollSelect>().Init();
    }

    /// <summary>
    /// Checkmark Image being return
    /// </summary>
    /// <param name="clear">1 when cleared.</param>
    public Sprite getCheckMarkImg(int clear) {
        // A clear value of exactly 1 picks the first texture; every other value picks the second.
        // Each call creates a new Sprite that covers the whole texture, with its pivot at the
        // bottom-left corner.
        Texture2D texture;
        if (clear == 1) {
            texture = Resources.Load("images/in000381") as Texture2D;
        } else {
            texture = Resources.Load("images/in000380") as Texture2D;
        }

        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
    }

    /// <summary>
    /// Set Difficulty
    /// </summary>
    /// <returns>The dificulty.</returns>
    /// <param name="dff">Diff.</param>
    public string setDifficulty(int dff) {
        // Maps levels 1 to 6 to labels; 0 and any value outside 1 to 6 return an empty string.
        string result = string.Empty;
        switch (dff) {
            case 1:// VERY EASY
                result = "VERY EASY";
                break;
            case 2:// EASY
                result = "EASY";
                break;
            case 3:// NORMAL
                result = "NORMAL";
                break;
            case 4:// HARD
                result = "HARD";
                break;
            case 5:// VERY HARD
                result = "VERY HARD";
                break;
            case 6:// EXTREAM
                result = "EXTREAM";
                break;
            case 0:
                break;
        }
        return result;
    }

    public void QuestGemeObjectMakes() {
        // Each node under this content object must have TitleTxt, EnergyImg/EnergyTxt,
        // NumberLabel/SceneTxt, ClearImg, NewImg and three CheckMarkImg children whose names
        // contain a space.
        QuestList_Content = QuestSelect_Panel.transform.FindChild("QuestListScrollPanel/QuestListScrollView/QuestListContent").gameObject;

        QuestList_Node = new GameObject[QUEST_VOL];
        QuestTitle_Txt = new GameObject[QUEST_VOL];
        QuestTitle_Txt_text = new Text[QUEST_VOL];
        QuestLevel_Txt = new GameObject[QUEST_VOL];
        QuestLevel_Txt_text = new Text[QUEST_VOL];
        //--20170221 クエスト一覧に番号を定義するオブジェクトを追加
        QuestNumber = new GameObject[QUEST_VOL];
        //--20170221
        Clear_QuestImg = new GameObject[QUEST_VOL];
        New_QuestImg = new GameObject[QUEST_VOL];
        //--20170306 クエスト一覧にチェックマークのオブジェクトを追加
        CheckMark_Img_1 = new GameObject[QUEST_VOL];
        CheckMark_Img_2 = new GameObject[QUEST_VOL];
        CheckMark_Img_3 = new GameObject[QUEST_VOL];
        QuestConfirmation_Text = Dialog_Panel.transform.FindChild("QuestSelectConfirmationPanel/ConfirmationMainImg/SelectConfirmationText").gameObject;
        QuestConfirmation_Text_text = QuestConfirmation_Text.GetComponent<Text>();

        for (int i = 0; i < QUEST_VOL; i++) {
            string numStr = "QuestListNode" + (i + 1).ToString().PadLeft(2, '0');
            Transform _Tmp = QuestList_Content.transform.FindChild(numStr);
            QuestList_Node[i] = _Tmp.gameObject;
            QuestTitle_Txt[i] = _Tmp.FindChild("TitleTxt").gameObject;
            QuestTitle_Txt_text[i] = QuestTitle_Txt[i].GetComponent<Text>();
            QuestLevel_Txt[i] = _Tmp.FindChild("EnergyImg/EnergyTxt").gameObject;
            QuestNumber[i] = _Tmp.FindChild("NumberLabel/SceneTxt").gameObject;
            Clear_QuestImg[i] = _Tmp.FindChild("ClearImg").gameObject;
            New_QuestImg[i] = _Tmp.FindChild("NewImg").gameObject;
            QuestLevel_Txt_text[i] = QuestLevel_Txt[i].GetComponent<Text>();
            CheckMark_Img_1[i] = _Tmp.FindChild("CheckMarkImg 1").gameObject;
            CheckMark_Img_2[i] = _Tmp.FindChild("CheckMarkImg 2").gameObject;
            CheckMark_Img_3[i] = _Tmp.FindChild("CheckMarkImg 3").gameObject;
        }
    }
    /// <summary>
    /// Reads the last two characters of id as a number and prefixes "no.". For example, "10105"
    /// gives "05", parsed as 5, so the result is "no.5". The id needs at least two characters, and
    /// its last two must be digits, or the parse fails.
    /// </summary>
    public string getQuestNumber(string id) {
        int len = id.Length;
        string[] Numbers = new string[len];
        for (int i = 0; i < len; i++) {
            Numbers[i] = id.Substring(i, 1);
        }
        int No = int.Parse(Numbers[len - 2] + Numbers[len - 1]);
        return String.Concat("no.", No);
    }

    /// <summary>
    /// クエストエリア画面へ戻す.
    /// </summary>
    public void BackQuestPage() {
        // Calls through the ChangeQuest attached to the object named Canvas, which need not be
        // this instance.
        GameObject canvas = GameObject.Find("Canvas");
        ChangeQuest changeQuest = canvas.GetComponent<ChangeQuest>();
        changeQuest.QuestPage();
    }

    /// <summary>
    /// Resets the event data, the back handler and the helper selection before rebuilding the top
    /// page.
    /// </summary>
    public void QuestPage() {
        GameManager.eventData = null;
        GameManager.SetBack(null, null, 0, false);
        GameManager.SelectHelp = 0;

        Quest_Panel.SetActive(true);
        // The prefab is loaded before AreaCheck because AreaCheck finds the area slots by name in
        // the scene.
        LoadPrefab(QuestTop_Panel);
        AreaCheck();
        QuestSelect_Panel.SetActive(false);
        QuestListScroll_Panel.SetActive(false);
        QuestArena_Panel.SetActive(false);
        QuestGuild_Panel.SetActive(false);
        BG_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Savior_DetailPanel.SetActive(false);
        Confirmation_Panel.SetActive(false);
        Confirmation_Panel2.SetActive(false);
        TowerEvent_Panel.SetActive(false);
        Event_Panel.SetActive(false);
        Event_Quest_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        isStagePageShown = false;
        GovernanceDetail_Panel.SetActive(false);
        GovernanceSaviorList_Panel.SetActive(false);
        Prisoner_panel.SetActive(false);
        GameManager.FadeMode = "Yes";
    }

    /// <summary>
    /// エリア一覧画面のステージ選択へ戻す.
    /// </summary>
    public void BackQuestStagePage() {
        GameObject canvas = GameObject.Find("Canvas");
        ChangeQuest changeQuest = canvas.GetComponent<ChangeQuest>();
        changeQuest.QuestStagePage();
    }

    /// <summary>
    /// Used as the back target of the quest list; it rebuilds the stage page for
    /// GameManager.area_num.
    /// </summary>
    public void QuestStagePage() {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        // If the area has no row, SystemError is raised and the screen is left as it is.
        List<Hashtable> _result = GameManager.GetSql("area_mst", "galaxy_id = 1 and idx=" + GameManager.area_num, null, 0, 0);
        if (_result.Count < 1) {
            GameManager.SystemError();
            return;
        }

        GameManager.area_id = (int)_result[0]["area_id"];

        // The cast needs before_scenario_id to be stored as an int.
        int scenId = (int)_result[0]["before_scenario_id"];

        //--9999 エリアに進入する際、そのエリアのシナリオのステータスを見てシナリオ演出を再生
        if (scenId > 0) {
            Hashtable _result1 = GameManager.GetSqlOne("get_scenario", "scenario_id = " + scenId, null, 0);
            // A positive scenario id with no status row queues that scenario, records
            // QuestSelStage as the return point, loads the BattleStory scene, and returns without
            // building the stage page.
            if (_result1 == null || !_result1.ContainsKey("status")) {
                GameManager.scenario = new List<int>();
                GameManager.scenario.Add(scenId);
                GameManager.ret_story = 1;
                GameManager.BackContents = "QuestSelStage";
                LoadingLevel.Execution("BattleStory");
                return;
            }
        }

        // The page is built inside the fade-out callback so it is swapped while the screen is
        // covered; the back handler set here returns to the area top page.
        fadeManager.FadeOut(0, Color.black,
            () => {
                GameManager.ShowConnecting(true, true);
                GameManager.SetBack(() => BackQuestPage(),
                    null, 0, false);

                Quest_Panel.SetActive(true);
                LoadPrefab(QuestStage_Panel[GameManager.area_num - 1]);

                StageCheck();
                QuestSelect_Panel.SetActive(false);
                QuestListScroll_Panel.SetActive(false);
                QuestArena_Panel.SetActive(false);
                QuestGuild_Panel.SetActive(false);
                BG_Panel.SetActive(true);
                MainBody_Panel.SetActive(true);
                Main_Panel.SetActive(true);
                MainHeader_Panel.SetActive(true);
                MainFooter_Panel.SetActive(true);
                MenuFooter_Panel.SetActive(true);
                Event_Panel.SetActive(false);
                Event_Quest_Panel.SetActive(false);
                Confirmation_Panel.SetActive(false);
                Savior_DetailPanel.SetActive(false);
                TowerEvent_Panel.SetActive(false);
                Confirmation_Panel2.SetActive(false);
                Dialog_Panel.SetActive(false);
                Item_Panel.SetActive(false);

                GovernanceDetail_Panel.SetActive(false);
                GovernanceSaviorList_Panel.SetActive(false);
                Prisoner_panel.SetActive(false);
                // Enables the scrollbar copy in Update only if the loaded prefab is active.
                isStagePageShown = CurPanel.gameObject.activeSelf;

                // Hides the connecting indicator once the page is built, then fades back in over
                // 0.2 seconds.
                GameManager.ShowConnecting(false, true);

                fadeManager.FadeIn(0.2f, Color.black, () => { });
            });
    }

}
