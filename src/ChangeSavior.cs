/*
 * Drives the savior screens of one scene: the four-slot party summary, party editing, selection
 * lists, the training subpages for equipment, item use, synthesis and arousal, the farewell list
 * and their dialogs. Start caches scene objects by name, picks a first page from
 * ClickDecision.getBackContents and loads sort settings from PlayerPrefs. Page methods switch
 * panels, set the back target through GameManager.SetBack and the footer callbacks, and often run
 * inside a ScreenFadeManager fade. List pages hand their entries to InitSortSaviorList, which
 * fills shared buckets that SortSaviorList then filters, orders and pushes to the scroll, so that
 * call must come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

using System;
using System.Linq.Expressions;
using System.Reflection;


/// <summary>
/// Besides the scene objects found by name, several methods fetch components from this same
/// GameObject with GetComponent: PartyPanel, EquipmentSaviorPanel, SynthesisMainPanel,
/// ArousalMainPanel, ListPanelTrainingItem and ListPanelDbSaviorMaterialSelect. Those components
/// therefore have to sit next to this one.
/// </summary>
public class ChangeSavior : MonoBehaviour
{
    // OkNum
    private const int DISPLAY_MODE_1 = 10;
    /// <summary>
    /// Display modes passed to setObjectText and LvTextSet. DISPLAY_MODE_1 above shows level and
    /// stats only. DISPLAY_MODE_2 also fills the experience texts and the experience bar.
    /// </summary>
    private const int DISPLAY_MODE_2 = 20;
    /// <summary>
    /// Arousal view of the current stage. The max-level text keeps the cap of the savior's own
    /// awake stage and is drawn black.
    /// </summary>
    private const int DISPLAY_MODE_3_1 = 31;
    /// <summary>
    /// Arousal preview of the next stage. Awake is taken as one higher for the max level and for
    /// the icon button, and the max level is drawn blue. The whole block is hidden when awake is
    /// already 2.
    /// </summary>
    private const int DISPLAY_MODE_3_2 = 32;

    // color rgb
    private const int COLOR_RED = 1;
    /// <summary>
    /// Color codes read by SetRGB(int). Any other value falls through to black.
    /// </summary>
    private const int COLOR_BLUE = 2;
    private const int COLOR_BLACK = 3;

    /// <summary>
    /// Object whose ChangeSavior component Start asks to open the first page. On two of its routes,
    /// Start logs a warning when that component is absent.
    /// </summary>
    public GameObject SelectScripts;
    /// <summary>
    /// Value read from ClickDecision.getBackContents in Start to choose the first page.
    /// </summary>
    private string resultBackContents;

    /// <summary>
    /// Scene objects found by name in Start. Page methods switch these on and off in long fixed
    /// lists, so a new panel has to be added to every page method that should hide it.
    /// MainPartyStatus_1 to _4 are the four party slot blocks on the top page.
    /// </summary>
    private GameObject BG_Panel,
                        Main_Panel,
                        MainBody_Panel,
                        MainHeader_Panel,
                        MainFooter_Panel,
                        MenuFooter_Panel,
                        Top_Panel,
                        Party_Panel,
                        PartyMember_Panel1,
                        PartyMember_Panel2,
                        PartyMember_Panel3,
                        List_Panel,
                        SelectList_Panel,
                        SaviorList_Panel,
                        EquipmentList_Panel,
                        MaterialSelectList_Panel,
                        Training_Panel,
                        TrainingMain_Panel,
                        Equip_Panel,
                        EquipmentSavior_Panel,
                        Item_Panel,
                        ItemUse_Panel,
                        Synthesis_Panel,
                        SynthesisMain_Panel,
                        Arousal_Panel,
                        ArousalMain_Panel,
                        Farewell_Panel,
                        SortDialog_Panel,
                        Dialog_Panel,
                        ItemUse_Dialog,
                        ItemUse_Dialog2,
                        ItemUse_Dialog3,
                        Synthesis_Dialog1,
                        Synthesis_Dialog2,
                        Synthesis_Dialog3,
                        Arousal_Dialog,
                        Arousal_Dialog2,
                        Farewell_Dialog1,
                        Farewell_Dialog2,
                        Erorr_Dialog,
                        Savior_List_Btn,
                        Name_Txt,
                        Lv_Img,
                        Lv_Txt_1,
                        Lv_Txt_3,
                        Status_Img,
                        Status_Txt_2,
                        Status_Txt_4,
                        Status_Txt_6,
                        Status_Txt_8,
                        Status_Txt_10,
                        Status_Txt_12,
                        MainPartyStatus_1,
                        MainPartyStatus_2,
                        MainPartyStatus_3,
                        MainPartyStatus_4;

    /// <summary>
    /// Cached widgets of party slot 1, all children of MainPartyStatus_1. The _b, _c and _d groups
    /// below repeat the same layout for slots 2, 3 and 4. Each group is filled by its own block in
    /// SaviorPage.
    /// </summary>
    private Image Savior_List_Btn_Img;
    private Text Name_Txt_Txt,
                Lv_Txt_1_Txt,
                Lv_Txt_3_Txt,
                Status_Txt_2_Txt,
                Status_Txt_4_Txt,
                Status_Txt_6_Txt,
                Status_Txt_8_Txt,
                Status_Txt_10_Txt,
                Status_Txt_12_Txt;

    /// <summary>
    /// Slot 2 widgets, children of MainPartyStatus_2.
    /// </summary>
    private GameObject Savior_List_Btn_b,
                        Name_Txt_b,
                        Lv_Img_b,
                        Lv_Txt_1_b,
                        Lv_Txt_3_b,
                        Status_Img_b,
                        Status_Txt_2_b,
                        Status_Txt_4_b,
                        Status_Txt_6_b,
                        Status_Txt_8_b,
                        Status_Txt_10_b,
                        Status_Txt_12_b,
                        MainPartyStatus_1_b,
                        MainPartyStatus_2_b,
                        MainPartyStatus_3_b,
                        MainPartyStatus_4_b;

    private Image Savior_List_Btn_Img_b;
    private Text Name_Txt_Txt_b,
                Lv_Txt_1_Txt_b,
                Lv_Txt_3_Txt_b,
                Status_Txt_2_Txt_b,
                Status_Txt_4_Txt_b,
                Status_Txt_6_Txt_b,
                Status_Txt_8_Txt_b,
                Status_Txt_10_Txt_b,
                Status_Txt_12_Txt_b;

    /// <summary>
    /// Slot 3 widgets, children of MainPartyStatus_3.
    /// </summary>
    private GameObject Savior_List_Btn_c,
                        Name_Txt_c,
                        Lv_Img_c,
                        Lv_Txt_1_c,
                        Lv_Txt_3_c,
                        Status_Img_c,
                        Status_Txt_2_c,
                        Status_Txt_4_c,
                        Status_Txt_6_c,
                        Status_Txt_8_c,
                        Status_Txt_10_c,
                        Status_Txt_12_c,
                        MainPartyStatus_1_c,
                        MainPartyStatus_2_c,
                        MainPartyStatus_3_c,
                        MainPartyStatus_4_c;

    private Image Savior_List_Btn_Img_c;
    private Text Name_Txt_Txt_c,
                Lv_Txt_1_Txt_c,
                Lv_Txt_3_Txt_c,
                Status_Txt_2_Txt_c,
                Status_Txt_4_Txt_c,
                Status_Txt_6_Txt_c,
                Status_Txt_8_Txt_c,
                Status_Txt_10_Txt_c,
                Status_Txt_12_Txt_c;

    /// <summary>
    /// Slot 4 widgets, children of MainPartyStatus_4.
    /// </summary>
    private GameObject Savior_List_Btn_d,
                        Name_Txt_d,
                        Lv_Img_d,
                        Lv_Txt_1_d,
                        Lv_Txt_3_d,
                        Status_Img_d,
                        Status_Txt_2_d,
                        Status_Txt_4_d,
                        Status_Txt_6_d,
                        Status_Txt_8_d,
                        Status_Txt_10_d,
                        Status_Txt_12_d,
                        MainPartyStatus_1_d,
                        MainPartyStatus_2_d,
                        MainPartyStatus_3_d,
                        MainPartyStatus_4_d;

    private Image Savior_List_Btn_Img_d;
    private Text Name_Txt_Txt_d,
                Lv_Txt_1_Txt_d,
                Lv_Txt_3_Txt_d,
                Status_Txt_2_Txt_d,
                Status_Txt_4_Txt_d,
                Status_Txt_6_Txt_d,
                Status_Txt_8_Txt_d,
                Status_Txt_10_Txt_d,
                Status_Txt_12_Txt_d;


    /// <summary>
    /// Status blocks on the training subpages, each filled by setObjectText. Training_Status sits
    /// under EquipmentSavior_Panel; the synthesis blocks sit under SynthesisMain_Panel and the
    /// arousal blocks under ArousalMain_Panel.
    /// </summary>
    private GameObject Training_Status,
                        Training_LvImg,
                        Training_StatusImg;

    /// <summary>
    /// Synthesis1 shows the base savior as it is. Synthesis2 is then overwritten by LvUpCheck with
    /// the outcome of the chosen materials.
    /// </summary>
    private GameObject Synthesis1_Status,
                        Synthesis1_LvImg,
                        Synthesis1_StatusImg;
    
    private GameObject Synthesis2_Status,
                        Synthesis2_LvImg,
                        Synthesis2_StatusImg;

    /// <summary>
    /// Arousal1 is drawn in DISPLAY_MODE_3_1 for the current stage, and Arousal2 in
    /// DISPLAY_MODE_3_2 for the next one.
    /// </summary>
    private GameObject Arousal1_Status,
                        Arousal1_LvImg,
                        Arousal1_StatusImg;
    
    private GameObject Arousal2_Status,
                        Arousal2_LvImg,
                        Arousal2_StatusImg;

    int tapId = -1;
    int total = -1;

    /// <summary>
    /// Tab buttons passed to ButtonOn and ButtonOff by the three Detail tab handlers.
    /// </summary>
    GameObject Status_Btn;
    GameObject Equipment_Btn;
    GameObject Other_Btn;

    GameObject Status_Panel;
    GameObject Equipment_Panel;
    GameObject Other_Panel;

    /// <summary>
    /// Assigned from outside this class. SelectListPageSynthesisMaterial drives this list directly
    /// instead of looking one up by name.
    /// </summary>
    public SaviorListScrollMaterialSelect saviorListScrollMaterialSelect;
    /// <summary>
    /// Set only in Start, and only while tutorialid is below 9. PartyMemberPage treats a non-null
    /// value as the tutorial being active.
    /// </summary>
    private Button TutoBackBtn;

    /// <summary>
    /// Set to true only by SelectListPageSaviorList; the other list entry points set it to false.
    /// </summary>
    public bool isMixMaterialSelect = false;
    public bool isBattlePage = false;
    /// <summary>
    /// One-shot flag. The list entry points set it, SelectListSaviorVal and SaviorListScroll.Init
    /// read it, and SelectListPage clears it right after that Init call. It therefore affects a
    /// single list opening.
    /// </summary>
    private bool isSimpleDb = false;

    /// <summary>
    /// Sort labels shown in the drop-down text, index-aligned with sort_no_list.
    /// GameManager.sort_no indexes both arrays, so it must stay within 0 to 7.
    /// </summary>
    string[] sort_no_kanalist = { "レベル", "LP", "SP", "ATK", "DEF", "SPD", "レアリティ", "入手" };
    /// <summary>
    /// Hashtable keys used as the primary sort key. Index 6 adds an awake tie-break, and index 7 is
    /// the only key that is also applied to materials.
    /// </summary>
    string[] sort_no_list = { "level", "hp", "ap", "atk", "def", "agl", "class", "user_savior_id"};

    /// <summary>
    /// Buckets built by InitSortSaviorList and rebuilt by FarewellSellAfter: revised non-material
    /// entries, the selected party entries taken out of them, and material entries. SortSaviorList
    /// reads all three each time it runs.
    /// </summary>
    List<Hashtable> sort_base_savior_list = new List<Hashtable>();
    List<Hashtable> sort_base_party_list = new List<Hashtable>();
    List<Hashtable> sort_base_material_list = new List<Hashtable>();

    /// <summary>
    /// Sprites for the order button, loaded in Start. SortSaviorList shows the first when sort_desc
    /// is 1, which is also when it orders descending, and the second otherwise.
    /// </summary>
    private Sprite Drop_List_BtnImage_Desc;
    private Sprite Drop_List_BtnImage_Asc;
    
    /// <summary>
    /// Drop-down parts found under the current list panel by InitSortSaviorList. SortSaviorList
    /// writes to them, so it cannot run before some list has been initialised.
    /// </summary>
    private GameObject Drop_List,
                        Drop_List_Text,
                        Drop_List_Btn;
    /// <summary>
    /// Scroll component of the current list page. Each page method assigns it before sorting, and
    /// SortSaviorList hands it the sorted list.
    /// </summary>
    private SaviorListScroll Savior_List_Scroll;
    /// <summary>
    /// Grid under the current list panel. It is re-initialised after every sort with
    /// sort_base_onclick and the scroll.
    /// </summary>
    private InfiniteScrollGrid Infinite_Scroll_Grid;
    /// <summary>
    /// Tap handler of the current list, stored by InitSortSaviorList and passed on to the grid. It
    /// is null on the farewell list.
    /// </summary>
    private Action<Hashtable> sort_base_onclick = null;

    void Start()
    {
        // Tutorial gate. While tutorialid is below 9, the back button is cached in TutoBackBtn and
        // the other footer, help and tab buttons are made non-interactive.
        if (GameManager.tutorialid < 9 )
        {
            TutoBackBtn = GameObject.Find("BackBtn").GetComponent<Button>();

            string[] footerbtn = new string[] {"SaviorMenuBtn 2", "SaviorMenuBtn 3", "SaviorMenuBtn 4", "HelpBtn" , "TabImg"};
            foreach (string footerbut in footerbtn)
            {
                GameObject.Find(footerbut).GetComponent<Button>().interactable = false;
                
                // GameManager.isBack is cleared on every pass. PartyMemberPage sets it back to
                // true while TutoBackBtn exists.
                GameManager.isBack = false;

            }
        }
        // activeパネル生成
        BG_Panel = GameObject.Find("BGPanel");
        // GameObject.Find only returns active objects, so every panel and dialog named here must
        // be active when Start runs. Later code toggles these cached references instead of
        // searching again.
        Main_Panel = GameObject.Find("MainPanel");
        MainBody_Panel = GameObject.Find("MainBodyPanel");
        MainHeader_Panel = GameObject.Find("MainHeaderPanel3");
        MainFooter_Panel = GameObject.Find("MainFooterPanel");
        MenuFooter_Panel = GameObject.Find("MenuFooterPanel");
        Top_Panel = GameObject.Find("TopPanel");
        Party_Panel = GameObject.Find("PartyPanel");
        PartyMember_Panel1 = GameObject.Find("PartyMemberPanel1");
        PartyMember_Panel2 = GameObject.Find("PartyMemberPanel2");
        PartyMember_Panel3 = GameObject.Find("PartyMemberPanel3");
        List_Panel = GameObject.Find("ListPanel");
        SelectList_Panel = GameObject.Find("SelectListPanel");
        SaviorList_Panel = GameObject.Find("SaviorListPanel");
        EquipmentList_Panel = GameObject.Find("EquipmentListPanel");
        MaterialSelectList_Panel = GameObject.Find("MaterialSelectListPanel");
        Training_Panel = GameObject.Find("TrainingPanel");
        TrainingMain_Panel = GameObject.Find("TrainingMainPanel");
        Equip_Panel = GameObject.Find("EquipPanel");
        EquipmentSavior_Panel = GameObject.Find("EquipmentSaviorPanel");
        Item_Panel = GameObject.Find("ItemPanel");
        ItemUse_Panel = GameObject.Find("ItemUsePanel");
        Synthesis_Panel = GameObject.Find("SynthesisPanel");
        SynthesisMain_Panel = GameObject.Find("SynthesisMainPanel");
        Arousal_Panel = GameObject.Find("ArousalPanel");
        ArousalMain_Panel = GameObject.Find("ArousalMainPanel");
        Farewell_Panel = GameObject.Find("FarewellPanel");
        SortDialog_Panel = GameObject.Find("SortDialogPanel");
        Dialog_Panel = GameObject.Find("DialogPanel");
        ItemUse_Dialog = GameObject.Find("ItemUseDialog");
        // Each dialog is hidden right after it is found. Hiding it before the lookup would make
        // GameObject.Find return null.
        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2 = GameObject.Find("ItemUseDialog 2");
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3 = GameObject.Find("ItemUseDialog 3");
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1 = GameObject.Find("SynthesisDialog 1");
        Synthesis_Dialog2 = GameObject.Find("SynthesisDialog 2");
        Synthesis_Dialog3 = GameObject.Find("SynthesisDialog 3");
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog = GameObject.Find("ArousalDialog");
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2 = GameObject.Find("ArousalDialog 2");
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1 = GameObject.Find("FarewellDialog 1");
        Farewell_Dialog2 = GameObject.Find("FarewellDialog 2");
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog = GameObject.Find("ErorrDialogPanel");

        // Slot blocks and their children are looked up by relative path. A path that doesn't match
        // the hierarchy makes FindChild return null, and the following .gameObject access then
        // throws.
        MainPartyStatus_1 = GameObject.Find("MainPartyStatus1");
        MainPartyStatus_2 = GameObject.Find("MainPartyStatus2");
        MainPartyStatus_3 = GameObject.Find("MainPartyStatus3");
        MainPartyStatus_4 = GameObject.Find("MainPartyStatus4");

        Savior_List_Btn = MainPartyStatus_1.transform.FindChild("SaviorListBtn").gameObject;
        Name_Txt = MainPartyStatus_1.transform.FindChild("NameTxt").gameObject;
        Lv_Img = MainPartyStatus_1.transform.FindChild("LvImg").gameObject;
        Lv_Txt_1 = MainPartyStatus_1.transform.FindChild("LvImg/LvTxt 1").gameObject;
        Lv_Txt_3 = MainPartyStatus_1.transform.FindChild("LvImg/LvTxt 3").gameObject;
        Status_Img = MainPartyStatus_1.transform.FindChild("StatusImg").gameObject;
        Status_Txt_2 = MainPartyStatus_1.transform.FindChild("StatusImg/StatusTxt 2").gameObject;
        Status_Txt_4 = MainPartyStatus_1.transform.FindChild("StatusImg/StatusTxt 4").gameObject;
        Status_Txt_6 = MainPartyStatus_1.transform.FindChild("StatusImg/StatusTxt 6").gameObject;
        Status_Txt_8 = MainPartyStatus_1.transform.FindChild("StatusImg/StatusTxt 8").gameObject;
        Status_Txt_10 = MainPartyStatus_1.transform.FindChild("StatusImg/StatusTxt 10").gameObject;
        Status_Txt_12 = MainPartyStatus_1.transform.FindChild("StatusImg/StatusTxt 12").gameObject;
        Savior_List_Btn_Img = Savior_List_Btn.GetComponent<Image>();
        Name_Txt_Txt = Name_Txt.GetComponent<Text>();
        Lv_Txt_1_Txt = Lv_Txt_1.GetComponent<Text>();
        Lv_Txt_3_Txt = Lv_Txt_3.GetComponent<Text>();
        Status_Txt_2_Txt = Status_Txt_2.GetComponent<Text>();
        Status_Txt_4_Txt = Status_Txt_4.GetComponent<Text>();
        Status_Txt_6_Txt = Status_Txt_6.GetComponent<Text>();
        Status_Txt_8_Txt = Status_Txt_8.GetComponent<Text>();
        Status_Txt_10_Txt = Status_Txt_10.GetComponent<Text>();
        Status_Txt_12_Txt = Status_Txt_12.GetComponent<Text>();

        Savior_List_Btn_b = MainPartyStatus_2.transform.FindChild("SaviorListBtn").gameObject;
        Name_Txt_b = MainPartyStatus_2.transform.FindChild("NameTxt").gameObject;
        Lv_Img_b = MainPartyStatus_2.transform.FindChild("LvImg").gameObject;
        Lv_Txt_1_b = MainPartyStatus_2.transform.FindChild("LvImg/LvTxt 1").gameObject;
        Lv_Txt_3_b = MainPartyStatus_2.transform.FindChild("LvImg/LvTxt 3").gameObject;
        Status_Img_b = MainPartyStatus_2.transform.FindChild("StatusImg").gameObject;
        Status_Txt_2_b = MainPartyStatus_2.transform.FindChild("StatusImg/StatusTxt 2").gameObject;
        Status_Txt_4_b = MainPartyStatus_2.transform.FindChild("StatusImg/StatusTxt 4").gameObject;
        Status_Txt_6_b = MainPartyStatus_2.transform.FindChild("StatusImg/StatusTxt 6").gameObject;
        Status_Txt_8_b = MainPartyStatus_2.transform.FindChild("StatusImg/StatusTxt 8").gameObject;
        Status_Txt_10_b = MainPartyStatus_2.transform.FindChild("StatusImg/StatusTxt 10").gameObject;
        Status_Txt_12_b = MainPartyStatus_2.transform.FindChild("StatusImg/StatusTxt 12").gameObject;
        Savior_List_Btn_Img_b = Savior_List_Btn_b.GetComponent<Image>();
        Name_Txt_Txt_b = Name_Txt_b.GetComponent<Text>();
        Lv_Txt_1_Txt_b = Lv_Txt_1_b.GetComponent<Text>();
        Lv_Txt_3_Txt_b = Lv_Txt_3_b.GetComponent<Text>();
        Status_Txt_2_Txt_b = Status_Txt_2_b.GetComponent<Text>();
        Status_Txt_4_Txt_b = Status_Txt_4_b.GetComponent<Text>();
        Status_Txt_6_Txt_b = Status_Txt_6_b.GetComponent<Text>();
        Status_Txt_8_Txt_b = Status_Txt_8_b.GetComponent<Text>();
        Status_Txt_10_Txt_b = Status_Txt_10_b.GetComponent<Text>();
        Status_Txt_12_Txt_b = Status_Txt_12_b.GetComponent<Text>();

        Savior_List_Btn_c = MainPartyStatus_3.transform.FindChild("SaviorListBtn").gameObject;
        Name_Txt_c = MainPartyStatus_3.transform.FindChild("NameTxt").gameObject;
        Lv_Img_c = MainPartyStatus_3.transform.FindChild("LvImg").gameObject;
        Lv_Txt_1_c = MainPartyStatus_3.transform.FindChild("LvImg/LvTxt 1").gameObject;
        Lv_Txt_3_c = MainPartyStatus_3.transform.FindChild("LvImg/LvTxt 3").gameObject;
        Status_Img_c = MainPartyStatus_3.transform.FindChild("StatusImg").gameObject;
        Status_Txt_2_c = MainPartyStatus_3.transform.FindChild("StatusImg/StatusTxt 2").gameObject;
        Status_Txt_4_c = MainPartyStatus_3.transform.FindChild("StatusImg/StatusTxt 4").gameObject;
        Status_Txt_6_c = MainPartyStatus_3.transform.FindChild("StatusImg/StatusTxt 6").gameObject;
        Status_Txt_8_c = MainPartyStatus_3.transform.FindChild("StatusImg/StatusTxt 8").gameObject;
        Status_Txt_10_c = MainPartyStatus_3.transform.FindChild("StatusImg/StatusTxt 10").gameObject;
        Status_Txt_12_c = MainPartyStatus_3.transform.FindChild("StatusImg/StatusTxt 12").gameObject;
        Savior_List_Btn_Img_c = Savior_List_Btn_c.GetComponent<Image>();
        Name_Txt_Txt_c = Name_Txt_c.GetComponent<Text>();
        Lv_Txt_1_Txt_c = Lv_Txt_1_c.GetComponent<Text>();
        Lv_Txt_3_Txt_c = Lv_Txt_3_c.GetComponent<Text>();
        Status_Txt_2_Txt_c = Status_Txt_2_c.GetComponent<Text>();
        Status_Txt_4_Txt_c = Status_Txt_4_c.GetComponent<Text>();
        Status_Txt_6_Txt_c = Status_Txt_6_c.GetComponent<Text>();
        Status_Txt_8_Txt_c = Status_Txt_8_c.GetComponent<Text>();
        Status_Txt_10_Txt_c = Status_Txt_10_c.GetComponent<Text>();
        Status_Txt_12_Txt_c = Status_Txt_12_c.GetComponent<Text>();

        Savior_List_Btn_d = MainPartyStatus_4.transform.FindChild("SaviorListBtn").gameObject;
        Name_Txt_d = MainPartyStatus_4.transform.FindChild("NameTxt").gameObject;
        Lv_Img_d = MainPartyStatus_4.transform.FindChild("LvImg").gameObject;
        Lv_Txt_1_d = MainPartyStatus_4.transform.FindChild("LvImg/LvTxt 1").gameObject;
        Lv_Txt_3_d = MainPartyStatus_4.transform.FindChild("LvImg/LvTxt 3").gameObject;
        Status_Img_d = MainPartyStatus_4.transform.FindChild("StatusImg").gameObject;
        Status_Txt_2_d = MainPartyStatus_4.transform.FindChild("StatusImg/StatusTxt 2").gameObject;
        Status_Txt_4_d = MainPartyStatus_4.transform.FindChild("StatusImg/StatusTxt 4").gameObject;
        Status_Txt_6_d = MainPartyStatus_4.transform.FindChild("StatusImg/StatusTxt 6").gameObject;
        Status_Txt_8_d = MainPartyStatus_4.transform.FindChild("StatusImg/StatusTxt 8").gameObject;
        Status_Txt_10_d = MainPartyStatus_4.transform.FindChild("StatusImg/StatusTxt 10").gameObject;
        Status_Txt_12_d = MainPartyStatus_4.transform.FindChild("StatusImg/StatusTxt 12").gameObject;
        Savior_List_Btn_Img_d = Savior_List_Btn_d.GetComponent<Image>();
        Name_Txt_Txt_d = Name_Txt_d.GetComponent<Text>();
        Lv_Txt_1_Txt_d = Lv_Txt_1_d.GetComponent<Text>();
        Lv_Txt_3_Txt_d = Lv_Txt_3_d.GetComponent<Text>();
        Status_Txt_2_Txt_d = Status_Txt_2_d.GetComponent<Text>();
        Status_Txt_4_Txt_d = Status_Txt_4_d.GetComponent<Text>();
        Status_Txt_6_Txt_d = Status_Txt_6_d.GetComponent<Text>();
        Status_Txt_8_Txt_d = Status_Txt_8_d.GetComponent<Text>();
        Status_Txt_10_Txt_d = Status_Txt_10_d.GetComponent<Text>();
        Status_Txt_12_Txt_d = Status_Txt_12_d.GetComponent<Text>();

        // Status blocks of the training subpages are searched under their already cached parent
        // panels rather than across the whole scene.
        Training_Status = EquipmentSavior_Panel.transform.FindChild("TrainingStatus").gameObject;
        Training_LvImg = Training_Status.transform.FindChild("LvImg").gameObject;
        Training_StatusImg = Training_Status.transform.FindChild("StatusImg").gameObject;

        Synthesis1_Status = SynthesisMain_Panel.transform.FindChild("SynthesisStatus1").gameObject;
        Synthesis1_LvImg = Synthesis1_Status.transform.FindChild("LvImg").gameObject;
        Synthesis1_StatusImg = Synthesis1_Status.transform.FindChild("StatusImg").gameObject;
        
        Synthesis2_Status = SynthesisMain_Panel.transform.FindChild("SynthesisStatus2").gameObject;
        Synthesis2_LvImg = Synthesis2_Status.transform.FindChild("LvImg").gameObject;
        Synthesis2_StatusImg = Synthesis2_Status.transform.FindChild("StatusImg").gameObject;

        Arousal1_Status = ArousalMain_Panel.transform.FindChild("ArousalStatus1").gameObject;
        Arousal1_LvImg = Arousal1_Status.transform.FindChild("LvImg").gameObject;
        Arousal1_StatusImg = Arousal1_Status.transform.FindChild("StatusImg").gameObject;

        Arousal2_Status = ArousalMain_Panel.transform.FindChild("ArousalStatus2").gameObject;
        Arousal2_LvImg = Arousal2_Status.transform.FindChild("LvImg").gameObject;
        Arousal2_StatusImg = Arousal2_Status.transform.FindChild("StatusImg").gameObject;



        // Choose the first page. Each branch asks the ChangeSavior on SelectScripts, which need
        // not be this component, to open its page.
        resultBackContents = ClickDecision.getBackContents();
        if (resultBackContents == "PartyOrganization_Btn")
        {
            // For PartyOrganization_Btn the selection list opens with SelectListPage's default
            // null tap callback.
            ChangeSavior script = SelectScripts.GetComponent<ChangeSavior>();
            if (script != null)
            {
                script.SelectListPage();
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "EquipmentDetail_Btn")
        {
            ChangeSavior script = SelectScripts.GetComponent<ChangeSavior>();
            if (script != null)
            {
            }
            else
            {
                Debug.LogWarning("set Script!");
            }
        }
        else if (resultBackContents == "BattlePage_Btn")
        {
            // For the battle page, FadeMode is set to "No" so PartyMemberPage takes its fading
            // path. isBattlePage is set on this component, which makes that path point the back
            // button at BackBattlePage.
            ChangeSavior script = SelectScripts.GetComponent<ChangeSavior>();
            GameManager.FadeMode = "No";
            isBattlePage = true;
            script.BattlePagePartyChange();
        }
        else
        {
            // Any other value opens the top page with the party summary.
            ChangeSavior script = SelectScripts.GetComponent<ChangeSavior>();
            script.SaviorPage();

        }

        // Sort settings are read only after the first page has been opened. The defaults are
        // sort_no 0, every filter slot 1 and sort_desc 1; in SortSaviorList that means every
        // battle type shown, in descending order.
        GameManager.sort_no = PlayerPrefs.GetInt("sort_no", 0);
        for (int i = 0; i < GameManager.sort_filter.Length; i++)
        {
            GameManager.sort_filter[i] = PlayerPrefs.GetInt("sort_filter" + i, 1);
        }
        GameManager.sort_desc = PlayerPrefs.GetInt("sort_desc", 1);

        // If either order-button sprite cannot be loaded, Start logs it and returns, so playBgm is
        // skipped.
        Drop_List_BtnImage_Desc = GameManager.GetSprite("images/lb000041");
        if ( Drop_List_BtnImage_Desc == null) {
            Debug.Log("sprite lb000041 is null");
            return;
        }
        Drop_List_BtnImage_Asc = GameManager.GetSprite("images/lb000042");
        if ( Drop_List_BtnImage_Asc == null) {
            Debug.Log("sprite lb000042 is null");
            return;
        }

        GameManager.playBgm("bgm01");

    }

    void Update()
    {

    }

    /// <summary>
    /// Always returns four entries, one for each disp_order from 1 to 4 of the given deck. A slot
    /// without a get_deck row is null, and so is a slot whose savior lookup fails, because
    /// getSaviorData returns null then. Callers index 0 to 3 without checking the count.
    /// </summary>
    public List<Hashtable> getMainParty(int id)
    {
        List<Hashtable> parry = new List<Hashtable>();
        for (int i = 0; i < 4; i++)
        {
            List<Hashtable> get_deck = GameManager.GetSql("get_deck", "deck_id = " + id + " and disp_order = " + (i + 1), null, 0, 0);

            if (get_deck.Count < 1)
            {
                parry.Add (null);
                continue;
            }

            // When a slot has more than one deck row, only the first one is used.
            parry.Add(getSaviorData((int)get_deck[0]["user_savior_id"]));

        }
        return parry;
    }

    /// <summary>
    /// Loads one get_savior row by user_savior_id and adds the fields the screens read: master
    /// fields from its nested savior_mst, next_exp, a hit string and dress_type. A negative id
    /// gives null. Any exception also gives null after logging, including an empty query result,
    /// where index 0 throws ArgumentOutOfRangeException.
    /// </summary>
    public Hashtable getSaviorData(int user_svr_id)
    {
        if (user_svr_id < 0)
        {
            return null;
        }

        Hashtable savior_data = new Hashtable();

        try
        {
            Hashtable data = GameManager.GetSql("get_savior", "user_savior_id = " + user_svr_id, null, 0, 0)[0];
            Hashtable db_data = (Hashtable)data["savior_mst"];

            // Master values are copied to the top level, so LvTextSet and setMaxLevel can read
            // max_level and awake_max_level1/2 directly.
            data["savior_id"] = db_data["savior_id"];
            data["savior_name"] = db_data["savior_name"];
            data["max_level"] = db_data["max_level"];
            data["awake_max_level1"] = db_data["awake_max_level1"];
            data["awake_max_level2"] = db_data["awake_max_level2"];
            data["awake_count"] = db_data["awake_count"];

            string limitLv = String.Format("{0:D}", (int)data["level"] + 1);

            List<Hashtable> growData;

            // From level 99 on, next_exp is 0 and no grow row is queried. Below that, the grow row
            // for the class and the next level supplies it. For example, class 3 at level 10 reads
            // the row with class = 3 and level_data__level = 11.
            if ((int)data["level"] >= 99)
            {
                data["next_exp"] = 0;
            }
            else
            {
                growData = GameManager.GetSql("savior_grow_mst", "class = " + data["class"].ToString() + " and level_data__level = " + ((int)data["level"] + 1), null, 0, 0);
                data["next_exp"] = growData[0]["exp"];

            }

            data["ap"] = data["ap"];
            data["hp"] = data["hp"];
            data["agl"] = data["agl"];
            data["atk"] = data["atk"];
            data["def"] = data["def"];

            // Hit depends on the equipped weapon's weapon_type_id. A weapon or dress id with no
            // master row throws here, and the whole method then returns null.
            Hashtable wp = GameManager.GetSql("weapon_mst", "weapon_id = " + data["weapon_id"].ToString(), null, 0, 0)[0];
            float Hit = SaviorFunction.calcHit((int)data["dex"], (int)data["agl"], (int)wp["weapon_type_id"]);
            // Hit is stored as a string. Under 1 it becomes "1"; otherwise it is floored and gets
            // a plus sign, so 12.7 becomes "12+".
            if (Hit < 1)
            {
                data["hit"] = 1.ToString();
            }
            else
            {
                Hit = Mathf.Floor(Hit);
                data["hit"] = Hit.ToString() + "+";
            }

            Hashtable dress = GameManager.GetSql("dress_mst", "dress_id = " + data["dress_id"].ToString(), null, 0, 0)[0];
            data["dress_type"] = (dress["dress_type"]);

            // The queried row itself, carrying the added fields, is what gets returned.
            savior_data = data;
        }
        catch (ArgumentOutOfRangeException outOfRange)
        {
            Debug.LogError("outOfRange = " + outOfRange.ToString());
            return null;
        }
        catch (Exception e)
        {
            Debug.LogError("e = " + e.ToString());
            return null;
        }

        return savior_data;
    }

    /// <summary>
    /// Fills one status block (name, level, max level, stats and icon button) for a savior loaded
    /// by id, in one of the DISPLAY_MODE layouts. The data first passes through
    /// GameManager.SaviorRevisionStatus, so the shown stats are the revised ones.
    /// </summary>
    public void setObjectText(GameObject obj, int id, int mode)
    {
        Hashtable saviorData = GameManager.SaviorRevisionStatus(getSaviorData(id), false, true);

        GameObject lvimg =  obj.transform.FindChild("LvImg").gameObject;
        GameObject statusimg =  obj.transform.FindChild("StatusImg").gameObject;
        GameObject savior_list_btn = obj.transform.FindChild("SaviorListBtn").gameObject;

        // When there is no data, or when the next-stage preview is asked for a savior already at
        // awake 2, the block is hidden and nothing else runs. ArousalDialogPage2 passes -1 here,
        // for which getSaviorData returns null.
        if (saviorData == null || saviorData.Count <= 0 || ( mode == DISPLAY_MODE_3_2 && (int)saviorData["awake"] == 2 ))
        {
            // stature name , icon 
            obj.transform.FindChild("NameTxt").gameObject.SetActive(false);

            // Lv
            lvimg.SetActive(false);

            // Status
            statusimg.SetActive(false);

            // saviorListBtn
            savior_list_btn.SetActive(false);

            return;
        }

        savior_list_btn.SetActive(true);
        
        // stature name , icon 
        obj.transform.FindChild("NameTxt").gameObject.SetActive(true);
        obj.transform.FindChild("NameTxt").GetComponent<Text>().text = saviorData["savior_name"].ToString();

        // Lv
        lvimg.SetActive(true);
        lvimg.transform.FindChild("LvTxt 1").GetComponent<Text>().text = saviorData["level"].ToString();
        // The level is set back to black here. LvUpCheck colors the same text blue when it
        // previews a level-up on Synthesis2_Status.
        lvimg.transform.FindChild("LvTxt 1").GetComponent<Text>().color = SetRGB(COLOR_BLACK);
        LvTextSet(lvimg.transform.FindChild("LvTxt 3").gameObject, saviorData, mode);
        // LvTextSet colors the max level blue in every mode except DISPLAY_MODE_3_1. This override
        // turns it black again for modes 1 and 2, so only DISPLAY_MODE_3_2 keeps blue.
        if (mode != DISPLAY_MODE_3_1 && mode != DISPLAY_MODE_3_2)
        {
            lvimg.transform.FindChild("LvTxt 3").GetComponent<Text>().color = SetRGB(COLOR_BLACK);
        }

        // Status
        statusimg.SetActive(true);

        // Only DISPLAY_MODE_2 fills the experience texts and bar. The bar fill is now_exp divided
        // by next_exp, so 150 and 600 give 0.25.
        if (mode == DISPLAY_MODE_2)
        {
            Hashtable expHash = new Hashtable();
            expHash = SaviorFunction.calcExp(saviorData);

            statusimg.transform.FindChild("ExpTxt 2").GetComponent<Text>().text = expHash["now_exp"].ToString();
            statusimg.transform.FindChild("ExpTxt 4").GetComponent<Text>().text = expHash["next_exp"].ToString();
            statusimg.transform.FindChild("BarBaseImg/EXPBar").GetComponent<Image>().fillAmount = Convert.ToSingle(expHash["now_exp"]) / Convert.ToSingle(expHash["next_exp"]);
        }

        statusimg.transform.FindChild("LpTxt 2").GetComponent<Text>().text = saviorData["hp"].ToString();
        statusimg.transform.FindChild("SpTxt 2").GetComponent<Text>().text = saviorData["ap"].ToString();
        statusimg.transform.FindChild("SpdTxt 2").GetComponent<Text>().text = saviorData["agl"].ToString();
        statusimg.transform.FindChild("AtkTxt 2").GetComponent<Text>().text = saviorData["atk"].ToString();
        statusimg.transform.FindChild("DefTxt 2").GetComponent<Text>().text = saviorData["def"].ToString();
        statusimg.transform.FindChild("HitTxt 2").GetComponent<Text>().text = saviorData["hit"].ToString();

        Button listBtn = obj.transform.FindChild("SaviorListBtn").GetComponent<Button>();
        // For the preview, a shallow copy gets awake + 1. The icon button then shows the next
        // stage while the revised table itself keeps the current value.
        if (mode == DISPLAY_MODE_3_2)
        {
            saviorData = (Hashtable)saviorData.Clone();
            saviorData["awake"] = (int)saviorData["awake"] + 1;
        }

        SaviorFunction.setButtonInfo(listBtn.GetComponent<ListBtnIconSaviorSelect>(), saviorData, false);
    }

    /// <summary>
    /// Maps a COLOR_ code to a Color. Unknown codes give black.
    /// </summary>
    public Color SetRGB(int color)
    {
        int clr = (int)color;
        switch (clr)
        {
            case COLOR_RED:
                return SetRGB(255, 51, 85);
            case COLOR_BLUE:

                return SetRGB(48, 165, 246);
            case COLOR_BLACK:
            default:
                return SetRGB(0, 0, 0);
        }

    }
    /// <summary>
    /// Scales channels from 0-255 to Unity's 0-1 range with full alpha; 51, for example, becomes
    /// 0.2.
    /// </summary>
    public Color SetRGB(int r, int g, int b)
    {
        return new Color((r / 255.0f), (g / 255.0f), (b / 255.0f));
    }

    /// <summary>
    /// Shows a stat-increase label only when its value is non-zero, so TextSet never receives 0
    /// from here.
    /// </summary>
    public void TextActive(GameObject obj, int data)
    {
        if (data != 0)
        {
            obj.SetActive(true);
            TextSet(obj, data);
        }
        else
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// A positive value reads "(+5)" in blue. Any other value reads like "(-3)" in red, the minus
    /// sign coming from ToString.
    /// </summary>
    public void TextSet(GameObject obj, int data)
    {
        if ( data > 0 )
        {
            obj.GetComponent<Text>().text = "(+" + data.ToString() + ")";
            obj.GetComponent<Text>().color = SetRGB(COLOR_BLUE);
        }
        else
        {
            obj.GetComponent<Text>().color = SetRGB(COLOR_RED);
            obj.GetComponent<Text>().text = "(" + data.ToString() + ")";
        }

    }

    /// <summary>
    /// Previews on a status block what the savior would reach after gaining get_exp. The gain is
    /// added to the current now_exp, and SaviorFunction.calcAfterExp turns that total into the
    /// shown exp, the next exp and the lv_up count. calcLvUpStatus then gives the stats after lv_up
    /// levels.
    /// </summary>
    public void LvUpCheck(GameObject obj, int savior_id, int get_exp)
    {
        Hashtable saviorData = getSaviorData(savior_id);

        Hashtable currentExpHash = SaviorFunction.calcExp(saviorData);
        int currentExp = Convert.ToInt32(currentExpHash["now_exp"]) + get_exp;
        Hashtable afterExpHash = SaviorFunction.calcAfterExp(saviorData, currentExp);

        obj.transform.FindChild("StatusImg/ExpTxt 2").GetComponent<Text>().text = afterExpHash["after_exp"].ToString();
        obj.transform.FindChild("StatusImg/ExpTxt 4").GetComponent<Text>().text = afterExpHash["after_next_exp"].ToString();
        obj.transform.FindChild("StatusImg/BarBaseImg/EXPBar").GetComponent<Image>().fillAmount = Convert.ToSingle(afterExpHash["after_exp"]) / Convert.ToSingle(afterExpHash["after_next_exp"]);

        // calcLvUpStatus receives the data before SaviorRevisionStatus replaces it, while the
        // no-level-up branch below shows the revised values.
        Hashtable LvUpStatus = SaviorFunction.calcLvUpStatus(saviorData, (int)afterExpHash["lv_up"]);
        saviorData = GameManager.SaviorRevisionStatus(saviorData, false, true);

        Text LvTxt = obj.transform.FindChild("LvImg/LvTxt 1").GetComponent<Text>();

        // With a level-up, the target level turns blue, the LevelUp image is shown and the
        // per-stat increases appear. The hit value from the level-up table gets a plus sign
        // appended.
        if ( (int)afterExpHash["lv_up"] != 0)
        {
            LvTxt.text = LvUpStatus["level"].ToString();
            LvTxt.color = SetRGB(COLOR_BLUE);
            obj.transform.FindChild("StatusImg/LpTxt 2").GetComponent<Text>().text = LvUpStatus["hp"].ToString();
            obj.transform.FindChild("StatusImg/SpTxt 2").GetComponent<Text>().text = LvUpStatus["ap"].ToString();
            obj.transform.FindChild("StatusImg/SpdTxt 2").GetComponent<Text>().text = LvUpStatus["agl"].ToString();
            obj.transform.FindChild("StatusImg/AtkTxt 2").GetComponent<Text>().text = LvUpStatus["atk"].ToString();
            obj.transform.FindChild("StatusImg/DefTxt 2").GetComponent<Text>().text = LvUpStatus["def"].ToString();
            obj.transform.FindChild("StatusImg/HitTxt 2").GetComponent<Text>().text = LvUpStatus["hit"].ToString() + "+";
            obj.transform.FindChild("SaviorListBtn/LevelUp").GetComponent<Image>().gameObject.SetActive(true);
            ParamAddText(obj, LvUpStatus, true);
        }
        else
        {
            // Without a level-up, the revised current stats are shown in black and the increase
            // labels are hidden. Hit is recomputed from dex, agl and the weapon type and truncated
            // to an integer with no plus sign, unlike the string getSaviorData builds.
            LvTxt.text = saviorData["level"].ToString();
            LvTxt.color = SetRGB(COLOR_BLACK);
            obj.transform.FindChild("StatusImg/LpTxt 2").GetComponent<Text>().text = saviorData["hp"].ToString();
            obj.transform.FindChild("StatusImg/SpTxt 2").GetComponent<Text>().text = saviorData["ap"].ToString();
            obj.transform.FindChild("StatusImg/AtkTxt 2").GetComponent<Text>().text = saviorData["atk"].ToString();
            obj.transform.FindChild("StatusImg/DefTxt 2").GetComponent<Text>().text = saviorData["def"].ToString();
            obj.transform.FindChild("StatusImg/SpdTxt 2").GetComponent<Text>().text = saviorData["agl"].ToString();

            Hashtable wp = GameManager.GetSql("weapon_mst", "weapon_id = " + saviorData["weapon_id"].ToString(), null, 0, 0)[0];
            obj.transform.FindChild("StatusImg/HitTxt 2").GetComponent<Text>().text = ((int)SaviorFunction.calcHit((int)saviorData["dex"], (int)saviorData["agl"], (int)wp["weapon_type_id"])).ToString();
            obj.transform.FindChild("SaviorListBtn/LevelUp").GetComponent<Image>().gameObject.SetActive(false);
            ParamAddText(obj, LvUpStatus, false);
        }

    }

    /// <summary>
    /// Writes the max level for the awake stage: 0 uses max_level, 1 uses awake_max_level1 and 2
    /// uses awake_max_level2. Any other stage leaves the text empty. In DISPLAY_MODE_3_2 the stage
    /// is taken one higher, so awake 1 shows awake_max_level2.
    /// </summary>
    public void LvTextSet(GameObject obj, Hashtable data , int mode)
    {
        int awakeState = (int)data["awake"];

        string maxLevel = string.Empty;

        if (mode == DISPLAY_MODE_3_2) awakeState++;

        switch (awakeState)
        {
            case 2:
                maxLevel = data["awake_max_level2"].ToString();
                break;
            case 1:
                maxLevel = data["awake_max_level1"].ToString();
                break;
            case 0:
                maxLevel = data["max_level"].ToString();
                break;
        }
        obj.GetComponent<Text>().text = maxLevel;
        // The text is black in DISPLAY_MODE_3_1 and blue in every other mode. setObjectText
        // recolors modes 1 and 2 afterwards.
        if ( mode == DISPLAY_MODE_3_1)
        {
            obj.GetComponent<Text>().color = SetRGB(COLOR_BLACK);
        }
        else
        {
            obj.GetComponent<Text>().color = SetRGB(COLOR_BLUE);

        }

    }

    /// <summary>
    /// Shows or hides the six increase labels. When active is true, the keys hpUp, spUp, atkUp,
    /// defUp, spdUp and hitUp must be present as ints in the calcLvUpStatus result.
    /// </summary>
    public void ParamAddText(GameObject obj, Hashtable saviorData, bool active)
    {
        if (active)
        {
            TextActive(obj.transform.FindChild("StatusImg/LpTxt Up").gameObject, (int)saviorData["hpUp"]);
            TextActive(obj.transform.FindChild("StatusImg/SpTxt Up").gameObject, (int)saviorData["spUp"]);
            TextActive(obj.transform.FindChild("StatusImg/AtkTxt Up").gameObject, (int)saviorData["atkUp"]);
            TextActive(obj.transform.FindChild("StatusImg/DefTxt Up").gameObject, (int)saviorData["defUp"]);
            TextActive(obj.transform.FindChild("StatusImg/SpdTxt Up").gameObject, (int)saviorData["spdUp"]);
            TextActive(obj.transform.FindChild("StatusImg/HitTxt Up").gameObject, (int)saviorData["hitUp"]);
        }
        else
        {
            obj.transform.FindChild("StatusImg/LpTxt Up").gameObject.SetActive(false);
            obj.transform.FindChild("StatusImg/SpTxt Up").gameObject.SetActive(false);
            obj.transform.FindChild("StatusImg/AtkTxt Up").gameObject.SetActive(false);
            obj.transform.FindChild("StatusImg/DefTxt Up").gameObject.SetActive(false);
            obj.transform.FindChild("StatusImg/SpdTxt Up").gameObject.SetActive(false);
            obj.transform.FindChild("StatusImg/HitTxt Up").gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Top page of the savior menu, showing the party of GameManager.deck_id in the four slot
    /// blocks. It registers itself as the back target and sets FadeMode to "No", which makes the
    /// next PartyMemberPage call fade and rebuild the party content.
    /// </summary>
    public void SaviorPage()
    {
        Transform labeltxtTrans;
        labeltxtTrans = SelectList_Panel.transform.Find("LabelImg/LabelTxt");
        if (labeltxtTrans != null)
        {
            labeltxtTrans.GetComponent<Text>().text = "スターレット選択";
        }
        // The ExecCheckPrisoner coroutine is started with this component as owner and runs
        // alongside the page setup.
        StartCoroutine(SaviorFunction.ExecCheckPrisoner(this, null));

        GameManager.SetBack(SaviorPage, "Savior", 1);
        GameManager.SelectHelp = (int)HELP_TYPE.SAVIOR;
        // Placeholder icon put on the button of an empty slot.
        Sprite NoneTex = (Sprite)Resources.Load("images/ic01000099999", typeof(Sprite));

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(true);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        GameManager.FadeMode = "No";


        List<Hashtable> mainParty = getMainParty(GameManager.deck_id);

        // Slot 1 of four parallel blocks. An empty slot hides its texts, shows the placeholder
        // icon and clears the button's data and overlay layers. A filled slot is revised with
        // SaviorRevisionStatus(.., true, true) and written to the cached texts.
        if (mainParty[0] == null || mainParty[0].Count <= 0)
        {
            // stature name , icon 
            Name_Txt.SetActive(false);

            // Lv
            Lv_Img.SetActive(false);

            // Status
            Status_Img.SetActive(false);
            Savior_List_Btn.GetComponent<Image>().sprite = NoneTex;

            // ボタン情報リセット
            ListBtnIconSaviorSelect script = Savior_List_Btn.GetComponent<ListBtnIconSaviorSelect>();
            script.SetSaviorData(null);
            script.Reset();
            script.LayerClass.SetActive(false);
            script.LayerLv.SetActive(false);
            script.LayerLv2.SetActive(false);
            script.LayerFrame.SetActive(false);
        }
        else
        {
            mainParty[0] = GameManager.SaviorRevisionStatus(mainParty[0], true, true);
            // stature name , icon 
            Name_Txt.SetActive(true);

            // Lv
            Lv_Img.SetActive(true);

            // Status
            Status_Img.SetActive(true);

            Name_Txt_Txt.text = mainParty[0]["savior_name"].ToString();

            Lv_Txt_1_Txt.text = mainParty[0]["level"].ToString();
            // The max-level key follows the awake stage through setMaxLevel; awake 1, for example,
            // reads awake_max_level1.
            Lv_Txt_3_Txt.text = mainParty[0][setMaxLevel((int)mainParty[0]["awake"])].ToString();
            Status_Txt_2_Txt.text = mainParty[0]["hp"].ToString();
            Status_Txt_4_Txt.text = mainParty[0]["ap"].ToString();
            // The status texts are not in stat order: 2 is hp, 4 ap, 6 atk, 8 def, 10 agl and 12
            // hit. The _b, _c and _d blocks repeat the same mapping.
            Status_Txt_10_Txt.text = mainParty[0]["agl"].ToString();
            Status_Txt_6_Txt.text = mainParty[0]["atk"].ToString();
            Status_Txt_8_Txt.text = mainParty[0]["def"].ToString();
            Status_Txt_12_Txt.text = mainParty[0]["hit"].ToString();

            ListBtnIconSaviorSelect script = Savior_List_Btn.GetComponent<ListBtnIconSaviorSelect>();
            // The button is reset, dressed with setButtonInfo and then given the data; every
            // filled slot uses this same order.
            script.Reset();

            SaviorFunction.setButtonInfo(script, mainParty[0], false);
            script.SetSaviorData(mainParty[0]);
        }

        // Slot 2, handled like slot 1 but with the _b fields.
        if (mainParty[1] == null || mainParty[1].Count <= 0)
        {
            // stature name , icon 
            Name_Txt_b.SetActive(false);

            // Lv
            Lv_Img_b.SetActive(false);

            // Status
            Status_Img_b.SetActive(false);
            Savior_List_Btn_b.GetComponent<Image>().sprite = NoneTex;

            // ボタン情報リセット
            ListBtnIconSaviorSelect script = Savior_List_Btn_b.GetComponent<ListBtnIconSaviorSelect>();
            script.SetSaviorData(null);
            script.Reset();
            script.LayerClass.SetActive(false);
            script.LayerLv.SetActive(false);
            script.LayerLv2.SetActive(false);
            script.LayerFrame.SetActive(false);
        }
        else
        {
            mainParty[1] = GameManager.SaviorRevisionStatus(mainParty[1], true, true);
            // stature name , icon 
            Name_Txt_b.SetActive(true);

            // Lv
            Lv_Img_b.SetActive(true);

            // Status
            Status_Img_b.SetActive(true);

            Name_Txt_Txt_b.text = mainParty[1]["savior_name"].ToString();

            Lv_Txt_1_Txt_b.text = mainParty[1]["level"].ToString();
            Lv_Txt_3_Txt_b.text = mainParty[1][setMaxLevel((int)mainParty[1]["awake"])].ToString();
            Status_Txt_2_Txt_b.text = mainParty[1]["hp"].ToString();
            Status_Txt_4_Txt_b.text = mainParty[1]["ap"].ToString();
            Status_Txt_10_Txt_b.text = mainParty[1]["agl"].ToString();
            Status_Txt_6_Txt_b.text = mainParty[1]["atk"].ToString();
            Status_Txt_8_Txt_b.text = mainParty[1]["def"].ToString();
            Status_Txt_12_Txt_b.text = mainParty[1]["hit"].ToString();

            ListBtnIconSaviorSelect script = Savior_List_Btn_b.GetComponent<ListBtnIconSaviorSelect>();
            script.Reset();
            SaviorFunction.setButtonInfo(script, mainParty[1], false);
            script.SetSaviorData(mainParty[1]);
        }

        // Slot 3, handled the same way with the _c fields.
        if (mainParty[2] == null || mainParty[2].Count <= 0)
        {
            // stature name , icon 
            Name_Txt_c.SetActive(false);

            // Lv
            Lv_Img_c.SetActive(false);

            // Status
            Status_Img_c.SetActive(false);
            Savior_List_Btn_c.GetComponent<Image>().sprite = NoneTex;

            // ボタン情報リセット
            ListBtnIconSaviorSelect script = Savior_List_Btn_c.GetComponent<ListBtnIconSaviorSelect>();
            script.SetSaviorData(null);
            script.Reset();
            script.LayerClass.SetActive(false);
            script.LayerLv.SetActive(false);
            script.LayerLv2.SetActive(false);
            script.LayerFrame.SetActive(false);
        }
        else
        {
            mainParty[2] = GameManager.SaviorRevisionStatus(mainParty[2], true, true);
            // stature name , icon 
            Name_Txt_c.SetActive(true);

            // Lv
            Lv_Img_c.SetActive(true);

            // Status
            Status_Img_c.SetActive(true);

            Name_Txt_Txt_c.text = mainParty[2]["savior_name"].ToString();

            Lv_Txt_1_Txt_c.text = mainParty[2]["level"].ToString();
            Lv_Txt_3_Txt_c.text = mainParty[2][setMaxLevel((int)mainParty[2]["awake"])].ToString();
            Status_Txt_2_Txt_c.text = mainParty[2]["hp"].ToString();
            Status_Txt_4_Txt_c.text = mainParty[2]["ap"].ToString();
            Status_Txt_10_Txt_c.text = mainParty[2]["agl"].ToString();
            Status_Txt_6_Txt_c.text = mainParty[2]["atk"].ToString();
            Status_Txt_8_Txt_c.text = mainParty[2]["def"].ToString();
            Status_Txt_12_Txt_c.text = mainParty[2]["hit"].ToString();
            ListBtnIconSaviorSelect script = Savior_List_Btn_c.GetComponent<ListBtnIconSaviorSelect>();
            script.Reset();
            SaviorFunction.setButtonInfo(script, mainParty[2], false);
            script.SetSaviorData(mainParty[2]);
        }

        // Slot 4, handled the same way with the _d fields.
        if (mainParty[3] == null || mainParty[3].Count <= 0)
        {

            // stature name , icon 
            Name_Txt_d.SetActive(false);

            // Lv
            Lv_Img_d.SetActive(false);

            // Status
            Status_Img_d.SetActive(false);
            Savior_List_Btn_d.GetComponent<Image>().sprite = NoneTex;

            // ボタン情報リセット
            ListBtnIconSaviorSelect script = Savior_List_Btn_d.GetComponent<ListBtnIconSaviorSelect>();
            script.SetSaviorData(null);
            script.Reset();
            script.LayerClass.SetActive(false);
            script.LayerLv.SetActive(false);
            script.LayerLv2.SetActive(false);
            script.LayerFrame.SetActive(false);
        }
        else
        {

            mainParty[3] = GameManager.SaviorRevisionStatus(mainParty[3], true, true);
            // stature name , icon 
            Name_Txt_d.SetActive(true);

            // Lv
            Lv_Img_d.SetActive(true);

            // Status
            Status_Img_d.SetActive(true);

            Name_Txt_Txt_d.text = mainParty[3]["savior_name"].ToString();

            Lv_Txt_1_Txt_d.text = mainParty[3]["level"].ToString();
            Lv_Txt_3_Txt_d.text = mainParty[3][setMaxLevel((int)mainParty[3]["awake"])].ToString();
            Status_Txt_2_Txt_d.text = mainParty[3]["hp"].ToString();
            Status_Txt_4_Txt_d.text = mainParty[3]["ap"].ToString();
            Status_Txt_10_Txt_d.text = mainParty[3]["agl"].ToString();
            Status_Txt_6_Txt_d.text = mainParty[3]["atk"].ToString();
            Status_Txt_8_Txt_d.text = mainParty[3]["def"].ToString();
            Status_Txt_12_Txt_d.text = mainParty[3]["hit"].ToString();

            ListBtnIconSaviorSelect script = Savior_List_Btn_d.GetComponent<ListBtnIconSaviorSelect>();
            script.Reset();
            SaviorFunction.setButtonInfo(script, mainParty[3], false);
            script.SetSaviorData(mainParty[3]);
        }


        // tutorial

        if (GameManager.tutorialid < 9 )
        {
            // Tutorial step. At tutorialState 12, reaching this page advances it to 13 and
            // disables menu button 1. PartyMemberPage sets the state back to 12 while the tutorial
            // back button exists.
            if ( GameManager.tutorialState == 12 )
            {
                GameManager.tutorialState = 13;
                GameObject.Find("SaviorMenuBtn 1").GetComponent<Button>().interactable = false;
                GameManager.isBack = false;
            }
        }
    }

    /// <summary>
    /// Returns the Hashtable key that holds the max level for an awake count. Counts 2 and 1 map to
    /// the awake keys, and any other value falls back to max_level, unlike LvTextSet.
    /// </summary>
    private string setMaxLevel(int awake_count)
    {
        string returnText = string.Empty;;
        switch (awake_count)
        {
            case 2:
                returnText = "awake_max_level2";
                break;
            case 1:
                returnText = "awake_max_level1";
                break;
            default:
                returnText = "max_level";
                break;
        }
        return returnText;

    }

    /// <summary>
    /// Opens party editing. With FadeMode "No" it fades out, shows the party panel, sets FadeMode
    /// to "Yes" and calls PartyScrollPanel.Init with SelectListPagePartyEdit. Otherwise it only
    /// switches panels and callbacks and keeps the content built earlier.
    /// </summary>
    public void PartyMemberPage()
    {
        // TutoBackBtn exists only during the tutorial. Here isBack is enabled again and
        // tutorialState is set to 12, the value that SaviorPage advances.
        if (TutoBackBtn != null)
        {
            GameManager.isBack = true;
            GameManager.tutorialState = 12;
        }
        PartyScrollPanel script;
        BackStack backbtnScript;
        MenuFooterPanel menubtnScript;
        GameManager.SelectHelp = (int)HELP_TYPE.NONE;
        Hashtable tapBtnDataHash;
        int deckId = 1;

        // FadeMode "No" marks a fresh entry. The fade callback switches it to "Yes", so a later
        // call takes the quick path below until SaviorPage or Start resets it.
        if (GameManager.FadeMode == "No")
        {
            ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
            // On this route, all panel switching and callback wiring happens inside the fade-out
            // callback.
            fadeManager.FadeOut(1.0f, Color.black, delegate ()
            {

                BG_Panel.SetActive(true);
                Main_Panel.SetActive(true);
                MainBody_Panel.SetActive(true);
                MainHeader_Panel.SetActive(true);
                MainFooter_Panel.SetActive(true);
                MenuFooter_Panel.SetActive(true);
                Top_Panel.SetActive(false);
                Party_Panel.SetActive(true);
                List_Panel.SetActive(false);
                Training_Panel.SetActive(false);
                Farewell_Panel.SetActive(false);
                SortDialog_Panel.SetActive(false);
                Dialog_Panel.SetActive(false);
                GameManager.FadeMode = "Yes";

                script = GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>();
                backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
                // Outside the battle page, the back button runs PartyScrollPanel.ExecChange and
                // GameManager's back target is SaviorPage. From the battle page, it runs
                // BackBattlePage and the back target is the empty dummy. The menu footer runs
                // ExecChange on both routes.
                if (!isBattlePage)
                {
                    backbtnScript.setCallback(script.ExecChange);
                    GameManager.SetBack(SaviorPage);
                }
                else
                {
                    backbtnScript.setCallback(script.BackBattlePage);
                    GameManager.SetBack(dummy);
                }


                menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
                menubtnScript.setCallback(script.ExecChange);
                GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>().Init(SelectListPagePartyEdit);
                fadeManager.FadeIn(1.0f, Color.black, delegate () { });
            });

            return;
        }

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(true);
        // On the quick path, the tapped deck id is read with 1 as default.
        tapBtnDataHash = GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>().tapBtnData;
        deckId = 1;
        if (tapBtnDataHash != null)
        {
            deckId = (int)tapBtnDataHash["deck_id"];
        }
        switch (deckId)
        {
            case 1:

                break;
            case 2:

                break;
            case 3:
                break;
        }
       // tapBtnData is cleared, so a later call falls back to deck 1 unless the content sets it
       // again.
       GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>().tapBtnData = null;
        List_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        script = GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>();
        backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        if (!isBattlePage)
        {
            backbtnScript.setCallback(script.ExecChange);
            GameManager.SetBack(SaviorPage);
        }
        else
        {
            backbtnScript.setCallback(script.BackBattlePage);
            GameManager.SetBack(dummy);
        }
        menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(script.ExecChange);
    }

    /// <summary>
    /// Switches to the party panel without fading. The back and menu buttons are wired to
    /// ExecChange of the PartyPanel on this GameObject, with SaviorPage as back target; the error
    /// dialog is hidden too.
    /// </summary>
    public void PartyMemberPage2()
    {
        print("savior " + MethodBase.GetCurrentMethod().Name);
        PartyPanel script;
        script = GetComponent<PartyPanel>();
        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        backbtnScript.setCallback(script.ExecChange);
        MenuFooterPanel menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(script.ExecChange);

        GameManager.SetBack(SaviorPage);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(true);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Erorr_Dialog.SetActive(false);
        Dialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Same as PartyMemberPage2, except that the error dialog is left as it is.
    /// </summary>
    public void PartyMemberPage3()
    {
        print("savior " + MethodBase.GetCurrentMethod().Name);

        PartyPanel script;
        script = GetComponent<PartyPanel>();
        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        backbtnScript.setCallback(script.ExecChange);
        MenuFooterPanel menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(script.ExecChange);

        GameManager.SetBack(SaviorPage);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(true);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Entry points to the selection list from training. Each one sets the flags, makes
    /// TrainingPage the back target and passes the page to open on a tap. The equipment, synthesis
    /// and arousal routes request the simple query through isSimpleDb.
    /// </summary>
    public void SelectListPageEquip()
    {
        isMixMaterialSelect = false;
        isSimpleDb = true;
        GameManager.SetBack(TrainingPage);
        SelectListPage(EquipmentSaviorPage);
    }

    public void SelectListPageItemUse()
    {
        // Item use leaves isSimpleDb untouched, so it gets the full query, because SelectListPage
        // clears the flag after each use.
        isMixMaterialSelect = false;
        GameManager.SetBack(TrainingPage);
        SelectListPage(ItemUsePage);
    }

    public void SelectListPageSynthesis()
    {
        isMixMaterialSelect = false;
        isSimpleDb = true;
        GameManager.SetBack(TrainingPage);
        
        SelectListPage(SynthesisPage);
    }

    public void SelectListPageArousal()
    {
        isMixMaterialSelect = false;
        GameManager.SetBack(TrainingPage);
        isSimpleDb = true;
        SelectListPage(ArousalMainPage);
    }

    /// <summary>
    /// Lists every savior and material from the top page. A tap opens SaviorDetailPage, and back
    /// returns to SaviorPage.
    /// </summary>
    public void SelectListPageSaviorList()
    {
        Transform labeltxtTrans;
        labeltxtTrans = SelectList_Panel.transform.Find("LabelImg/LabelTxt");
        if (labeltxtTrans != null)
        {
            labeltxtTrans.GetComponent<Text>().text = "スターレット一覧";
        }
        isMixMaterialSelect = true;
        isSimpleDb = true;
        GameManager.SetBack(SaviorPage);
        SelectListPage(SaviorDetailPage);
    }

    /// <summary>
    /// Writes the owned count, saviors plus mix materials, next to GameManager.savior_max_num; 40
    /// and 5, for example, show 45. With isSimpleDb, only the _id column of rows with ref = 0 is
    /// fetched. Otherwise the full get_savior and get_mix_material results are counted.
    /// </summary>
    public void SelectListSaviorVal()
    {
        int allSaviorCnt = 0;
        if (isSimpleDb)
        {
            List<Hashtable> saviorList = GameManager.SimpleSqlSelect("get_savior", "_id", "ref = 0");
            List<Hashtable> mixList = GameManager.SimpleSqlSelect("get_mix_material", "_id", "ref = 0");
            allSaviorCnt = saviorList.Count + mixList.Count;
        }
        else
        {
            List<Hashtable> saviorList = GameManager.GetSql("get_savior");
            List<Hashtable> mixList = GameManager.GetSql("get_mix_material");
            allSaviorCnt = saviorList.Count + mixList.Count;
        }

        SelectList_Panel.transform.FindChild("AffiliationImg/AffiliationTxt 2").GetComponent<Text>().text = allSaviorCnt.ToString();
        SelectList_Panel.transform.FindChild("AffiliationImg/AffiliationTxt 4").GetComponent<Text>().text = GameManager.savior_max_num.ToString();
    }

    /// <summary>
    /// Opens the shared selection list behind a fade. All work runs in the fade-out callback, so
    /// isSimpleDb is read and cleared only when that callback runs. The callback parameter becomes
    /// the tap handler of both the scroll and the grid.
    /// </summary>
    public void SelectListPage(Action<Hashtable> callback = null)
    {
        print("savior " + MethodBase.GetCurrentMethod().Name);

        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        fadeManager.FadeOut(1.0f, Color.black, delegate () {
        SelectListSaviorVal();

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(true);
        SelectList_Panel.SetActive(true);
        SaviorList_Panel.SetActive(false);
        EquipmentList_Panel.SetActive(false);
        MaterialSelectList_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        // The OK and NG buttons of ListPanelDbSaviorMaterialSelect are hidden on this list.
        GetComponent<ListPanelDbSaviorMaterialSelect>().okButton.SetActive(false);
        GetComponent<ListPanelDbSaviorMaterialSelect>().ngButton.SetActive(false);
        Savior_List_Scroll = GameObject.Find("SaviorListContent").GetComponent<SaviorListScroll>();
        Savior_List_Scroll.isSort = true;
        // Init receives isSimpleDb before it is cleared. InitSortSaviorList then takes the
        // scroll's list, and SortSaviorList uses the Savior_List_Scroll assigned just above.
        GameObject.Find("SaviorListContent").GetComponent<SaviorListScroll>().Init(callback, isSimpleDb);
        isSimpleDb = false;
        InitSortSaviorList(Savior_List_Scroll.list, SelectList_Panel, callback);
        SortSaviorList();
        fadeManager.FadeIn(1.0f, Color.black, delegate () { });
        });
    }

    //ボタンテクスチャー取得
    Sprite ButtonTexture(string file_name, int btn_id)
    {
        // file_name is a format string with one placeholder, so "btn_{0}" with btn_id 2 loads
        // images/btn_2. The sprite pivots at the bottom centre with one pixel per unit. A texture
        // that cannot be loaded gives null.
        String path_file_name = String.Format(file_name, btn_id);
        Texture2D tex = (Texture2D)Resources.Load("images/" + path_file_name);
        if (tex == null) {
            Debug.Log("image is null");
            return null;
        }
        Sprite sprite = Sprite.Create(tex , new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0f), 1.0f);
        if (sprite == null) {
            Debug.Log("sprite " + path_file_name + " is null");
            return null;
        }
        return sprite;
    }


    //ボタンオン
    public void ButtonOn(GameObject obj, int btn_id)
    {
    }

    //ボタンオフ
    public void ButtonOff(GameObject obj, int btn_id)
    {
    }

    /// <summary>
    /// Each Detail tab handler calls ButtonOn for its own tab and ButtonOff for the other two,
    /// using ids 0, 1 and 2.
    /// </summary>
    public void DetailStatusButton()
    {
        ButtonOn(Status_Btn, 0);
        ButtonOff(Equipment_Btn, 1);
        ButtonOff(Other_Btn, 2);

    }

    public void DetailEquipmentButton()
    {
        ButtonOff(Status_Btn, 0);
        ButtonOn(Equipment_Btn, 1);
        ButtonOff(Other_Btn, 2);
    }

    public void DetailOtherButton()
    {
        ButtonOff(Status_Btn, 0);
        ButtonOff(Equipment_Btn, 1);
        ButtonOn(Other_Btn, 2);
    }

    /// <summary>
    /// Opens the material picker for synthesis. The serialized saviorListScrollMaterialSelect is
    /// given the base savior, the tapped slot id, the materials already set and
    /// SynthesisPageSetSavior as its tap handler. Back leads to SynthesisPageSetSaviorOnBack.
    /// </summary>
    public void SelectListPageSynthesisMaterial(Hashtable saviorData, List<Hashtable> settedSaviorDataList, int tapBtnId)
    {
        print("savior " + MethodBase.GetCurrentMethod().Name);
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        isSimpleDb = true;
        SelectListSaviorVal();
        isSimpleDb = false;
        // Unlike SelectListPage, the count is written before the fade starts, and isSimpleDb is
        // cleared at once.
        fadeManager.FadeOut(1.0f, Color.black, delegate () {

            GameManager.SetBack(SynthesisPageSetSaviorOnBack);

            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);
            Top_Panel.SetActive(false);
            Party_Panel.SetActive(false);
            List_Panel.SetActive(true);
            SelectList_Panel.SetActive(true);
            SaviorList_Panel.SetActive(false);
            EquipmentList_Panel.SetActive(false);
            MaterialSelectList_Panel.SetActive(false);
            Training_Panel.SetActive(false);
            Farewell_Panel.SetActive(false);
            SortDialog_Panel.SetActive(false);
            Dialog_Panel.SetActive(false);
            // This assignment compiles only because SaviorListScrollMaterialSelect converts to
            // SaviorListScroll, the type that SortSaviorList feeds.
            Savior_List_Scroll = saviorListScrollMaterialSelect.GetComponent<SaviorListScrollMaterialSelect>();
            Savior_List_Scroll.isSort = true;
            saviorListScrollMaterialSelect.GetComponent<SaviorListScrollMaterialSelect>().Init(SynthesisPageSetSavior, saviorData, tapBtnId, settedSaviorDataList, true);
            InitSortSaviorList(Savior_List_Scroll.list, SelectList_Panel, SynthesisPageSetSavior);
            SortSaviorList();
            fadeManager.FadeIn(1.0f, Color.black, delegate () { });
        });

    }

    /// <summary>
    /// Opens the selection list for filling a party slot. A tap goes to PartyScrollPanel.SetParty,
    /// and back returns to PartyMemberPage, which takes its quick path while FadeMode is still
    /// "Yes".
    /// </summary>
    public void SelectListPagePartyEdit(Hashtable saviorData)
    {
        print("savior " + MethodBase.GetCurrentMethod().Name);
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        // Here the simple-query count is taken inside the fade-out callback.
        fadeManager.FadeOut(1.0f, Color.black, delegate () {
        isSimpleDb = true;
        SelectListSaviorVal();
        isSimpleDb = false;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        List_Panel.SetActive(true);
        SelectList_Panel.SetActive(true);
        SaviorList_Panel.SetActive(false);
        EquipmentList_Panel.SetActive(false);
        MaterialSelectList_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Erorr_Dialog.SetActive(false);
        Party_Panel.SetActive(true);
        // The party panel is activated at zero scale so GameObject.Find can reach
        // PartyMemberContent without the panel showing. Once the list is set up, the panel goes
        // back to scale one and is deactivated.
        Party_Panel.transform.localScale = Vector2.zero;


        PartyScrollPanel script = GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>();

        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        // Back and menu callbacks are cleared, so they don't run PartyScrollPanel.ExecChange while
        // this list is shown.
        backbtnScript.setCallback(null);
        MenuFooterPanel menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(null);
        GameManager.SetBack(PartyMemberPage);

        Savior_List_Scroll = GameObject.Find("SaviorListContent").GetComponent<SaviorListScrollPartySelect>();
        Savior_List_Scroll.isSort = true;
        GameObject.Find("SaviorListContent").GetComponent<SaviorListScrollPartySelect>().Init(GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>().SetParty);
        InitSortSaviorList(Savior_List_Scroll.list, SelectList_Panel, script.SetParty);
        SortSaviorList();

        Party_Panel.transform.localScale = Vector2.one;
        Party_Panel.SetActive(false);

        fadeManager.FadeIn(1.0f, Color.black, delegate () { });
        });
    }


    /// <summary>
    /// Shows SaviorList_Panel behind a fade without initialising any list.
    /// </summary>
    public void SaviorListPage()
    {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        fadeManager.FadeOut(1.0f, Color.black, delegate () {

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(true);
        SelectList_Panel.SetActive(false);
        SaviorList_Panel.SetActive(true);
        EquipmentList_Panel.SetActive(false);
        MaterialSelectList_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);
        fadeManager.FadeIn(1.0f, Color.black, delegate () { });
        });
    }
    /// <summary>
    /// Tap target of SelectListPageSaviorList. The is_material flag, which must be present, picks
    /// between the savior detail and the mix material detail, both built into MainBody_Panel.
    /// </summary>
    public void SaviorDetailPage(Hashtable saviorData)
    {
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        if (((bool)saviorData["is_material"] == false))
        {
            SaviorFunction.CreateSaviorDetail(saviorData, MainBody_Panel ,true);
        }
        else
        {
            SaviorFunction.CreateMixMaterialDetail(saviorData, MainBody_Panel);
        }
    }

    /// <summary>
    /// Opens the equipment list for the given detail button. The footer callbacks are cleared, and
    /// EquipmentSaviorPageOnBack becomes the back target.
    /// </summary>
    public void EquipmentListPage(EquipmentDetailBtn detailBtn)
    {
        EquipmentSaviorPanel script;
        script = GetComponent<EquipmentSaviorPanel>();

        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        backbtnScript.setCallback(null);
        MenuFooterPanel menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(null);
        GameManager.SetBack(EquipmentSaviorPageOnBack);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(true);
        SelectList_Panel.SetActive(false);
        SaviorList_Panel.SetActive(false);
        EquipmentList_Panel.SetActive(true);
        MaterialSelectList_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        // The content's ContentSizeFitter and GridLayoutGroup are disabled before
        // EquipmentListScrollSelect.Init, so those layout components stop sizing and arranging its
        // children.
        GameObject.Find("EquipmentListContent").GetComponent<ContentSizeFitter>().enabled = false;
        GameObject.Find("EquipmentListContent").GetComponent<GridLayoutGroup>().enabled = false;

        GameObject.Find("EquipmentListContent").GetComponent<EquipmentListScrollSelect>().equipBtn = detailBtn;
        GameObject.Find("EquipmentListContent").GetComponent<EquipmentListScrollSelect>().Init();

    }

    /// <summary>
    /// Training menu. ExecCheckPrisoner starts before the fade, while the back target and help type
    /// are set in the fade-out callback.
    /// </summary>
    public void TrainingPage()
    {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        StartCoroutine(SaviorFunction.ExecCheckPrisoner(this, null));

        fadeManager.FadeOut(1.0f, Color.black, delegate () {

            GameManager.SetBack(SaviorPage);
            GameManager.SelectHelp = (int)HELP_TYPE.SAVIOR_ADD;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(true);
        Equip_Panel.SetActive(false);

        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(false);
        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        fadeManager.FadeIn(1.0f, Color.black, delegate () { });
        });
	}

    /// <summary>
    /// Returns from the equipment list to the equipment page without re-initialising it. It
    /// restores the ExecChange callbacks that EquipmentListPage cleared.
    /// </summary>
    public void EquipmentSaviorPageOnBack()
    {
        EquipmentSaviorPanel script;
        script = GetComponent<EquipmentSaviorPanel>();

        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        backbtnScript.setCallback(script.ExecChange);
        MenuFooterPanel menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(script.ExecChange);

        GameManager.SetBack(SelectListPageEquip);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(true);
        EquipmentSavior_Panel.SetActive(true);

        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(false);
        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);


    }

    /// <summary>
    /// Tap target after SelectListPageEquip. An entry without savior_mst is first reloaded in full
    /// by _id through GetSqlOne.
    /// </summary>
    public void EquipmentSaviorPage(Hashtable SaviorData)
    {
        if (!SaviorData.ContainsKey("savior_mst"))
        {
            SaviorData = GameManager.GetSqlOne("get_savior", String.Format("_id = {0}", Convert.ToString(SaviorData["_id"])));
        }
        EquipmentSaviorPanel script;
        script = GetComponent<EquipmentSaviorPanel>();

        GameManager.SetBack(SelectListPageEquip);

        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        backbtnScript.setCallback(script.ExecChange);
        MenuFooterPanel menubtnScript = MenuFooter_Panel.GetComponent<MenuFooterPanel>();
        menubtnScript.setCallback(script.ExecChange);

        GameManager.SelectHelp = (int)HELP_TYPE.SAVIOR_ADD_EQUIP;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(true);
        EquipmentSavior_Panel.SetActive(true);

        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(false);
        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        // setObjectText reloads the savior by user_savior_id on its own. The panel script then
        // receives the data revised with SaviorRevisionStatus(.., true, false).
        setObjectText(Training_Status, (int)SaviorData["user_savior_id"], DISPLAY_MODE_1);
        SaviorData = GameManager.SaviorRevisionStatus(SaviorData, true, false);
        script.Init(SaviorData);
    }

    /// <summary>
    /// Tap target after SelectListPageItemUse. It shows the item-use panel and initialises
    /// ListPanelTrainingItem, with SelectListPageItemUse as back target.
    /// </summary>
    public void ItemUsePage(Hashtable SaviorData)
    {
		GameManager.SetBack(SelectListPageItemUse);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(false);
        Item_Panel.SetActive(true);
        ItemUse_Panel.SetActive(true);

        Synthesis_Panel.SetActive(false);
        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        GetComponent<ListPanelTrainingItem>().Init();
    }

    /// <summary>
    /// Synthesis base page. SynthesisMainPanel.Init receives the base savior and
    /// SelectListPageSynthesisMaterial as the handler for picking materials. Both status blocks
    /// show the base in DISPLAY_MODE_2; then the gold is set to 0 and Synthesis2 goes through
    /// LvUpCheck with no gained exp.
    /// </summary>
    public void SynthesisPage(Hashtable SaviorData)
    {
        if (!SaviorData.ContainsKey("savior_mst"))
        {
            SaviorData = GameManager.GetSqlOne("get_savior", String.Format("_id = {0}", Convert.ToString(SaviorData["_id"])));
        }

        GameManager.SetBack(SelectListPageSynthesis);
        GameManager.SelectHelp = (int)HELP_TYPE.SAVIOR_ADD_SYNTHESIS;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(true);
        SynthesisMain_Panel.SetActive(true);

        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);

        GetComponent<SynthesisMainPanel>().Init(SaviorData, SelectListPageSynthesisMaterial);
        setObjectText(Synthesis1_Status, (int)SaviorData["user_savior_id"], DISPLAY_MODE_2);
        setObjectText(Synthesis2_Status, (int)SaviorData["user_savior_id"], DISPLAY_MODE_2);

        // The base data is read back from the panel after Init. That table drives LvUpCheck here
        // and in the later material updates.
        Hashtable baseSaviorData = GetComponent<SynthesisMainPanel>().saviorData;

        setGold(SynthesisMain_Panel, 0);
        LvUpCheck(Synthesis2_Status.gameObject, (int)baseSaviorData["user_savior_id"], 0);

    }

    /// <summary>
    /// Tap target of the material picker. When an entry is reloaded, it keeps the list's
    /// is_material flag, saved before the reload and written back afterwards.
    /// </summary>
    public void SynthesisPageSetSavior(Hashtable setSaviorData)
    {
        if (!setSaviorData.ContainsKey("savior_mst"))
        {
            bool isMaterial = (bool)setSaviorData["is_material"];
            setSaviorData = GameManager.GetSqlOne("get_savior", String.Format("_id = {0}", Convert.ToString(setSaviorData["_id"])));
            setSaviorData["is_material"] = isMaterial;
        }
        // The rest runs as a coroutine so it can wait on GameManager.WaitTapSe.
        StartCoroutine(SynthesisPageSetSaviorCo(setSaviorData));
    }

    private IEnumerator SynthesisPageSetSaviorCo(Hashtable setSaviorData)
    {

        // The connecting indicator stays up from here until the totals are recomputed at the end.
        GameManager.ShowConnecting(true);
	
		yield return StartCoroutine(GameManager.WaitTapSe());

        GameManager.SetBack(SelectListPageSynthesis);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(true);
        SynthesisMain_Panel.SetActive(true);

        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);

        // SetMaterial updates the panel's materialDataList. GetMoney and GetExp compute the cost
        // and the preview from that list.
        GetComponent<SynthesisMainPanel>().SetMaterial();
        Hashtable baseSaviorData = GetComponent<SynthesisMainPanel>().saviorData;

        setGold(SynthesisMain_Panel, GetMoney(baseSaviorData));
        LvUpCheck(Synthesis2_Status.gameObject, (int)baseSaviorData["user_savior_id"], GetExp(baseSaviorData));
        GameManager.ShowConnecting(false);
    }

    public void SynthesisPageSetSaviorOnBack()
    {
        StartCoroutine(SynthesisPageSetSaviorOnBackCo());
    }

    /// <summary>
    /// Back from the picker. It waits for Resources.UnloadUnusedAssets to finish, restores the
    /// synthesis page and recomputes cost and preview from the materials already set, without
    /// calling SetMaterial.
    /// </summary>
    private IEnumerator SynthesisPageSetSaviorOnBackCo()
    {
        yield return Resources.UnloadUnusedAssets();
        GameManager.SetBack(SelectListPageSynthesis);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(true);
        SynthesisMain_Panel.SetActive(true);

        Arousal_Panel.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);

        Hashtable baseSaviorData = GetComponent<SynthesisMainPanel>().saviorData;

        setGold(SynthesisMain_Panel, GetMoney(baseSaviorData));
        LvUpCheck(Synthesis2_Status.gameObject, (int)baseSaviorData["user_savior_id"], GetExp(baseSaviorData));
    }

    /// <summary>
    /// Sums experience over every non-null material slot, with a 1.5 rate when the material's
    /// battle_type matches the base's. A savior material gives class * level * class * 100; class
    /// 3, level 10, same type gives 3 * 10 * 300 * 1.5 = 13500. A mix material gives its master
    /// exp, so 1000 becomes 1500. Each term is truncated to int before being added.
    /// </summary>
    public int GetExp(Hashtable baseSaviorData)
    {
        int getExp = 0;
        foreach (Hashtable setSavior in GetComponent<SynthesisMainPanel>().materialDataList)
        {
            if (setSavior != null)
            {
                float rate = 1.0f;
                if ((bool)setSavior["is_material"] == false)
                {
                    if ((int)setSavior["battle_type"] == (int)baseSaviorData["battle_type"])
                    {
                        rate = 1.5f;
                    }
                    getExp += (int)((int)setSavior["class"] * (int)setSavior["level"] * ((int)setSavior["class"] * 100) * rate);
                }
                else
                {
                    Hashtable db_mix_material = (Hashtable)setSavior["mix_material_mst"];
                    if ((int)db_mix_material["battle_type"] == (int)baseSaviorData["battle_type"])
                    {
                        rate = 1.5f;
                    }
                    getExp += (int)((int)db_mix_material["exp"] * rate);
                }
            }
        }
        return getExp;
    }


    /// <summary>
    /// Writes the amount into PriceImg/PriceTxt 2 under the given panel.
    /// </summary>
    public void setGold(GameObject obj, int get_money)
    {
        obj.transform.FindChild("PriceImg/PriceTxt 2").GetComponent<Text>().text = get_money.ToString();
    }


    /// <summary>
    /// Cost is the base level times 100 for each filled material slot. Level 20 with three
    /// materials costs 20 * 300 = 6000. Null slots are skipped, and no materials give 0.
    /// </summary>
    public int GetMoney(Hashtable baseSaviorData)
    {
        int getMoney = 0;
        int materialNum = 0;
        foreach (Hashtable hash in GetComponent<SynthesisMainPanel>().materialDataList)
        {
            if (hash != null)
            {
                materialNum++;
            }
        }

        getMoney = (int)baseSaviorData["level"] * (materialNum * 100);



        return getMoney;
    }

    /// <summary>
    /// Arousal page for a tapped savior. After ArousalMainPanel.Init receives the data, Arousal1
    /// shows the current stage and Arousal2 the next one.
    /// </summary>
    public void ArousalMainPage(Hashtable SaviorData)
    {
        if (!SaviorData.ContainsKey("savior_mst"))
        {
            SaviorData = GameManager.GetSqlOne("get_savior", String.Format("_id = {0}", Convert.ToString(SaviorData["_id"])));
        }

		GameManager.SetBack(SelectListPageArousal);

        GameManager.SelectHelp = (int)HELP_TYPE.SAVIOR_ADD_BREAKTHROUGH;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(false);
        Arousal_Panel.SetActive(true);
        ArousalMain_Panel.SetActive(true);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);

        GetComponent<ArousalMainPanel>().Init(SaviorData);
        setObjectText(Arousal1_Status, (int)SaviorData["user_savior_id"], DISPLAY_MODE_3_1);
        setObjectText(Arousal2_Status, (int)SaviorData["user_savior_id"], DISPLAY_MODE_3_2);
        // At awake 2 or more, an error dialog appears whose button returns to the arousal
        // selection list. At awake 2, setObjectText has already hidden Arousal2.
        if ((int)SaviorData["awake"] >= 2)
        {
           GameManager.ErrorDialog(this, transform, "これ以上は限界突破できません", "戻る", null, null, delegate (int r)
           {
               SelectListPageArousal();
           });
            
        }
    }


    /// <summary>
    /// Closes the confirmation and runs ArousalMainPanel.ExecArousal as a coroutine owned by this
    /// component.
    /// </summary>
    public void ArousalEndPage()
    {
        Arousal_Dialog.SetActive(false);
        Dialog_Panel.SetActive(false);
        StartCoroutine(ArousalEndPageCoroutine());
    }
    /// <summary>
    /// Waits for the nested ExecArousal coroutine to finish.
    /// </summary>
    public IEnumerator ArousalEndPageCoroutine()
    {
        ArousalMainPanel arousalMainPanelScript = this.GetComponent<ArousalMainPanel>();
        yield return StartCoroutine(arousalMainPanelScript.ExecArousal());
    }

    /// <summary>
    /// Restores the arousal page with TrainingPage as back target, without re-initialising
    /// ArousalMainPanel.
    /// </summary>
    public void ArousalPageOnBack()
    {
        GameManager.SetBack(TrainingPage);

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(true);
        TrainingMain_Panel.SetActive(false);
        Equip_Panel.SetActive(false);
        Item_Panel.SetActive(false);
        Synthesis_Panel.SetActive(false);
        Arousal_Panel.SetActive(true);
        ArousalMain_Panel.SetActive(true);
        Arousal_Dialog.SetActive(false);
        Farewell_Panel.SetActive(false);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Farewell list behind a fade. SaviorListScrollSellSelect is initialised with three nulls and
    /// sorted with no tap handler, so sort_base_onclick is null for its grid.
    /// </summary>
    public void FarewellPage()
    {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        fadeManager.FadeOut(1.0f, Color.black, delegate () {

        GameManager.SetBack(SaviorPage);

        GameManager.SelectHelp = (int)HELP_TYPE.SAVIOR_BIDDING;

        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        Top_Panel.SetActive(false);
        Party_Panel.SetActive(false);
        List_Panel.SetActive(false);
        Training_Panel.SetActive(false);
        Farewell_Panel.SetActive(true);
        SortDialog_Panel.SetActive(false);
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);


        // Layout components on the list content are disabled before the sell scroll is
        // initialised.
        GameObject.Find("SaviorListContent").GetComponent<ContentSizeFitter>().enabled = false;
        GameObject.Find("SaviorListContent").GetComponent<GridLayoutGroup>().enabled = false;

        Savior_List_Scroll = GameObject.Find("SaviorListContent").GetComponent<SaviorListScrollSellSelect>();
        Savior_List_Scroll.isSort = true;
        GameObject.Find("SaviorListContent").GetComponent<SaviorListScrollSellSelect>().Init(null,null,null);
        InitSortSaviorList(Savior_List_Scroll.list, Farewell_Panel);
        SortSaviorList();
        fadeManager.FadeIn(1.0f, Color.black, delegate () { });
        });
    }

    /// <summary>
    /// Shows Dialog_Panel with the arousal confirmation and switches every other dialog off. The
    /// matching End method hides the overlay and all dialogs.
    /// </summary>
    public void ArousalDialogPage()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(true);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void ArousalDialogEndPage()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Result dialog after arousal. Arousal1 is refreshed from the panel's saviorData, and Arousal2
    /// is hidden by passing -1.
    /// </summary>
    public void ArousalDialogPage2()
    {
        ArousalMainPanel arousalMainPanelScript = this.GetComponent<ArousalMainPanel>();

        setObjectText(Arousal1_Status, (int)arousalMainPanelScript.saviorData["user_savior_id"], DISPLAY_MODE_3_1);
        setObjectText(Arousal2_Status, -1, DISPLAY_MODE_3_2);

        int arousalCount = (int)arousalMainPanelScript.saviorData["awake"];

        // For awake 1 or 2 a voice plays, chosen by savior_id - 1, the fixed value 27 and awake -
        // 1; awake 2, for example, passes 1.
        if (arousalCount == 1 || arousalCount == 2)
        {
            GameManager.playVoice((int)arousalMainPanelScript.saviorData["savior_id"] - 1, 27, arousalCount - 1, false);
        }

        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(true);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Hides the overlay and every dialog after the arousal result.
    /// </summary>
    public void ArousalDialogEndPage2()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }


    /// <summary>
    /// Shows the first synthesis dialog over Dialog_Panel.
    /// </summary>
    public void SynthesisDialogPage1()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(true);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void SynthesisDialogEndPage1()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Shows the second synthesis dialog over Dialog_Panel.
    /// </summary>
    public void SynthesisDialogPage2()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(true);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void SynthesisDialogEndPage2()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Shows the third synthesis dialog over Dialog_Panel.
    /// </summary>
    public void SynthesisDialogPage3()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Synthesis_Dialog3.SetActive(true);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void SynthesisDialogEndPage3()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }


    /// <summary>
    /// Shows the first farewell dialog and wires its OK and No buttons to the sell scroll's
    /// tapRarityOKBtn and tapRarityNGBtn.
    /// </summary>
    public void FarewellDialogPage1()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(true);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);

        SaviorListScrollSellSelect script;
        script = GameObject.Find("SaviorListContent").GetComponent<SaviorListScrollSellSelect>();

        // Listeners are removed first, so repeated openings don't stack handlers and call the
        // scroll several times per tap.
        Farewell_Dialog1.transform.FindChild("OkBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        Farewell_Dialog1.transform.FindChild("NoBtn").GetComponent<Button>().onClick.RemoveAllListeners();


        Farewell_Dialog1.transform.FindChild("OkBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            script.tapRarityOKBtn();
        });

        Farewell_Dialog1.transform.FindChild("NoBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            script.tapRarityNGBtn();
        });


    }

    public void FarewellDialogEndPage1()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Second farewell dialog, wired to the same two handlers in the same way.
    /// </summary>
    public void FarewellDialogPage2()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(true);
        Erorr_Dialog.SetActive(false);

        SaviorListScrollSellSelect script;
        script = GameObject.Find("SaviorListContent").GetComponent<SaviorListScrollSellSelect>();

        Farewell_Dialog2.transform.FindChild("OkBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        Farewell_Dialog2.transform.FindChild("NoBtn").GetComponent<Button>().onClick.RemoveAllListeners();


        Farewell_Dialog2.transform.FindChild("OkBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            script.tapRarityOKBtn();
        });

        Farewell_Dialog2.transform.FindChild("NoBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            script.tapRarityNGBtn();
        });


    }

    public void FarewellDialogEndPage2()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }
    /// <summary>
    /// First of three item-use dialogs, each paired with its own End method.
    /// </summary>
    public void ItemUseDialogPage()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(true);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void ItemUseDialogEndPage()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void ItemUseDialogPage2()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(true);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void ItemUseDialogEndPage2()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void ItemUseDialogPage3()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(true);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    public void ItemUseDialogEndPage3()
    {
        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// SortPanel.InitSortSetting runs before the sort dialog is shown.
    /// </summary>
    public void SortDialogPage()
    {
        SortDialog_Panel.GetComponent<SortPanel>().InitSortSetting();

        SortDialog_Panel.SetActive(true);
    }

    public void SortDialogEndPage()
    {
        SortDialog_Panel.SetActive(false);
    }

    /// <summary>
    /// Shows the error dialog over Dialog_Panel.
    /// </summary>
    public void ErorrDialogPage()
    {
        Dialog_Panel.SetActive(true);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(true);
    }

    public void ErorrDialogEndPage()
    {

        Dialog_Panel.SetActive(false);

        ItemUse_Dialog.SetActive(false);
        ItemUse_Dialog2.SetActive(false);
        ItemUse_Dialog3.SetActive(false);
        Synthesis_Dialog1.SetActive(false);
        Synthesis_Dialog2.SetActive(false);
        Synthesis_Dialog3.SetActive(false);
        Arousal_Dialog.SetActive(false);
        Arousal_Dialog2.SetActive(false);
        Farewell_Dialog1.SetActive(false);
        Farewell_Dialog2.SetActive(false);
        Erorr_Dialog.SetActive(false);
    }

    /// <summary>
    /// Battle-page route into party editing. After PartyMemberPage, the back button is pointed at
    /// BackBattlePage and the back target at dummy. With isBattlePage set, PartyMemberPage's fade
    /// callback chooses the same pair.
    /// </summary>
    public void BattlePagePartyChange()
    {
        PartyMemberPage();
        BackStack backbtnScript = MainFooter_Panel.transform.FindChild("BackBtn").GetComponent<BackStack>();
        PartyScrollPanel pScript = GameObject.Find("PartyMemberContent").GetComponent<PartyScrollPanel>();
        backbtnScript.setCallback(pScript.BackBattlePage);
        GameManager.SetBack(dummy);
    }

    /// <summary>
    /// Empty action passed to GameManager.SetBack on the battle-page routes in place of a page.
    /// </summary>
    public void dummy()
    {
    }

    /// <summary>
    /// Prepares a list page for sorting. It finds the drop-down and grid under listPanel, rebuilds
    /// the three buckets from list and stores the tap handler. Every entry must carry is_material.
    /// </summary>
    public void InitSortSaviorList(List<Hashtable> list, GameObject listPanel ,System.Action<Hashtable> onCilck = null)
    {
        // sort menu
        Drop_List = listPanel.transform.Find("DropList").gameObject;
        Drop_List.SetActive(true);
        Drop_List_Text = Drop_List.transform.Find("ListImag/SortTxt").gameObject;
        Drop_List_Btn = Drop_List.transform.Find("SelectBtn").gameObject;

        Infinite_Scroll_Grid = listPanel.transform.Find("ListBasePanel/SaviorListView/SaviorListContent").GetComponent<InfiniteScrollGrid>();

        sort_base_savior_list = new List<Hashtable>();

        // Savior entries are revised once here, so later sorts compare revised stats without
        // recomputing them.
        foreach (Hashtable data in list.Where(data => !(bool)data["is_material"]).ToList())
        {
            sort_base_savior_list.Add(GameManager.SaviorRevisionStatus(data,false, true));
        }

        sort_base_party_list = new List<Hashtable>();
        // Only the first entry is checked for is_selected, but every entry is then cast, so either
        // all entries carry the key or none do. Selected entries move to the party bucket; the
        // rest stay sortable.
        if (sort_base_savior_list.Count > 0 && sort_base_savior_list[0].ContainsKey("is_selected"))
        {
            sort_base_party_list = sort_base_savior_list.Where(data =>
            {
                bool is_selected = true;

                return (bool)data["is_selected"] == is_selected;
            }).ToList();

            sort_base_savior_list = sort_base_savior_list.Where(data =>
            {
                return !(bool)data["is_selected"];
            }).ToList();

        }
        // Material entries are kept without revision.
        sort_base_material_list = list.Where(data =>
        {
            bool is_material = true;

            return (bool)data["is_material"] == is_material;
        }).ToList();

        sort_base_onclick = onCilck;

        // Pending prisoner and favorite changes are discarded, because the buckets have just been
        // rebuilt from the source list.
        GameManager.prisoner_savior_id.Clear();
        GameManager.favorite_savior_id.Clear();
    }

    /// <summary>
    /// Filters and orders the buckets using GameManager's sort_no, sort_filter and sort_desc, then
    /// hands the result to Savior_List_Scroll and re-initialises the grid. The selected party
    /// entries come first, unsorted, followed by the matching saviors and then the matching
    /// materials.
    /// </summary>
    public void SortSaviorList()
    {
        // 1.ソート順
        int sort_no = GameManager.sort_no;
        //2.フィルタ
        int[] sort_filter = new int[5];
        // Filter slot 0 is the favorite switch, and slots 1 to 4 switch battle types 1 to 4 on.
        // CopyTo throws if GameManager.sort_filter is longer than five.
        GameManager.sort_filter.CopyTo(sort_filter, 0);
        //3.昇順降順

        int sort_desc = GameManager.sort_desc;



        // The label is the chosen name with 順 appended.
        Drop_List_Text.GetComponent<Text>().text = sort_no_kanalist[sort_no] + "順";

        Drop_List_Btn.GetComponent<Image>().sprite = (sort_desc == 1) ? Drop_List_BtnImage_Desc : Drop_List_BtnImage_Asc;

        // savior_idチェック
        if (GameManager.prisoner_savior_id.Count > 0)
        {
            // Each queued prisoner id sets prisoner to 0 on the matching bucket entry. Ids with no
            // match are ignored, and the queue is emptied.
            foreach (long savior_id in GameManager.prisoner_savior_id)
            {
                foreach (Hashtable data in sort_base_savior_list)
                {
                    if (savior_id == Convert.ToInt64(data["user_savior_id"]))
                    {
                        data["prisoner"] = 0;
                        break;
                    }
                }
            }
            GameManager.prisoner_savior_id.Clear();
        }

        // favorite
        if (GameManager.favorite_savior_id.Count > 0)
        {
            // Each queued favorite change copies its favorite value onto the entry with the same
            // user_savior_id, and then the queue is emptied.
            foreach (Hashtable data in GameManager.favorite_savior_id)
            {
                foreach (Hashtable data_target in sort_base_savior_list)
                {
                    if (Convert.ToInt64(data["user_savior_id"]) == Convert.ToInt64(data_target["user_savior_id"]))
                    {
                        data_target["favorite"] = (int)data["favorite"];
                        break;
                    }
                }
            }
            GameManager.favorite_savior_id.Clear();
        }

        // ソートで使用するフィルターをlist化する
        List<int> sort_array = new List<int> ();
        // sort_array holds the battle types that are switched on; a filter of {0,1,0,1,0} gives
        // [1, 3].
        for(int i=1;i<=4;i++){
            if(sort_filter[i]==1){
                sort_array.Add(i);
            }
        }

        int suki = sort_filter[0];

        List<Hashtable> filter_list;

        // With all four types on, every savior is kept regardless of the favorite switch. No type
        // and no favorite gives an empty list. Otherwise a savior stays if its battle_type is on,
        // or if the favorite switch is on and its favorite is 1; {1,0,0,0,0} keeps only favorites.
        if (sort_array.Count == 4)
        {
            filter_list = new List<Hashtable>(sort_base_savior_list);
        }
        else if (sort_array.Count == 0 && suki == 0)
        {
            filter_list = new List<Hashtable>();
        }
        else
        {
            filter_list = new List<Hashtable>();
            foreach (Hashtable data in sort_base_savior_list)
            {
                bool isSelect = false;
                if (sort_array.Count > 0) //タイプフィルターリストに入っていたらフィルターに追加
                {
                    if (sort_array.IndexOf((int)data["battle_type"]) != -1)
                    {
                        isSelect = true;
                    }
                }
                if (!isSelect && suki == 1)
                {
                    if ((int)data["favorite"] == 1)//お気に入りの時
                    {
                        isSelect = true;
                    }
                }
                if (isSelect)
                {
                    filter_list.Add(data);
                }
            }
        }

        if (filter_list.Count > 0)
        {
            if (sort_desc == 1)
            {
                // The primary key comes from sort_no_list. For sort_no 6, ties are broken by
                // awake, and then always by unit_id, in the same direction. LINQ ordering is
                // stable, so entries equal on every key keep their bucket order.
                IOrderedEnumerable<Hashtable> ordered = filter_list.OrderByDescending(data => (int)data[sort_no_list[sort_no]]);
                if (sort_no == 6)
                {
                    ordered = ordered.ThenByDescending(data => (int)data["awake"]);
                }
                filter_list = ordered.ThenByDescending(data => (int)data["unit_id"]).ToList();
            }
            else
            {
                IOrderedEnumerable<Hashtable> ordered = filter_list.OrderBy(data => (int)data[sort_no_list[sort_no]]);
                if (sort_no == 6)
                {
                    ordered = ordered.ThenBy(data => (int)data["awake"]);
                }
                filter_list = ordered.ThenBy(data => (int)data["unit_id"]).ToList();
            }
        }

        List<Hashtable> material_filetr_list;
        // Materials ignore the favorite switch. All four types keep every material, none keeps
        // none, and otherwise the battle_type in mix_material_mst decides.
        if (sort_array.Count == 4)
        {
            material_filetr_list = new List<Hashtable>(sort_base_material_list);
        }
        else if (sort_array.Count == 0)
        {
            material_filetr_list = new List<Hashtable>();
        }
        else
        {
            material_filetr_list = new List<Hashtable>();
            foreach (Hashtable data in sort_base_material_list)
            {
                Hashtable checkData = (Hashtable)data["mix_material_mst"];
                if (sort_array.Count > 0) //タイプフィルターリストに入っていたらフィルターに追加
                {
                    if (sort_array.IndexOf((int)checkData["battle_type"]) != -1)
                    {
                        material_filetr_list.Add(data);
                    }
                }
            }

        }
        
        if (material_filetr_list.Count > 0)
        {
            if (sort_desc == 1)
            {
                // Materials follow only the user_savior_id sort (sort_no 7). For every other
                // choice they are ordered by mix_material_id, in the chosen direction.
                if (sort_no == 7)
                {
                    material_filetr_list = material_filetr_list.OrderByDescending(data => (int)data[sort_no_list[sort_no]]).ToList();
                }
                else
                {
                    material_filetr_list = material_filetr_list.OrderByDescending(data => (int)data["mix_material_id"]).ToList();
                }
            }
            else
            {
                if (sort_no == 7)
                {
                    material_filetr_list = material_filetr_list.OrderBy(data => (int)data[sort_no_list[sort_no]]).ToList();
                }
                else
                {
                    material_filetr_list = material_filetr_list.OrderBy(data => (int)data["mix_material_id"]).ToList();
                }
            }
            filter_list.AddRange(material_filetr_list);
        }



        // Party entries are put in front without filtering or sorting.
        if (sort_base_party_list.Count > 0)
        {
            filter_list.InsertRange(0, sort_base_party_list);
        }

        // Savior_List_Scroll and Infinite_Scroll_Grid must both have been set by the page and by
        // InitSortSaviorList before this point.
        Savior_List_Scroll.setSortList(filter_list);
        Infinite_Scroll_Grid.Init(sort_base_onclick, Savior_List_Scroll);
    }    

    /// <summary>
    /// Flips the order: 0 becomes 1 and any other value becomes 0. The result is stored in
    /// PlayerPrefs and the list is re-sorted.
    /// </summary>
    public void ChangeOrderSetting()
    {
        GameManager.sort_desc = (GameManager.sort_desc == 0) ? 1 : 0;
        PlayerPrefs.SetInt("sort_desc", GameManager.sort_desc);
        SortSaviorList();
    }

    /// <summary>
    /// Replaces the bucket entry with the same user_savior_id by the revised correctData and
    /// returns that revised table. With no match, the input comes back unrevised. Ids are compared
    /// as Int64, so int and long values still match.
    /// </summary>
    public Hashtable CorrectSaviorList(Hashtable correctData)
    {
        foreach ( ValueIndex<Hashtable, int>a in sort_base_savior_list.Select((v, i) => { return new ValueIndex<Hashtable, int>(v, i); }))
        {
            if( Convert.ToInt64(a.v["user_savior_id"]) == Convert.ToInt64(correctData["user_savior_id"]))
            {
                sort_base_savior_list[a.i] = GameManager.SaviorRevisionStatus(correctData, false, true);
                // Returning right after the write means the enumeration never continues over the
                // changed list.
                return sort_base_savior_list[a.i];
            }
        }
        return correctData;
    }

    /// <summary>
    /// Rebuilds the savior and material buckets from the list left after selling, then re-sorts.
    /// The party bucket and the pending queues stay as they are, and every entry must carry
    /// is_material.
    /// </summary>
    public void FarewellSellAfter(List<Hashtable> list)
    {

        sort_base_savior_list = new List<Hashtable>();

        foreach (Hashtable data in list.Where(data => !(bool)data["is_material"]).ToList())
        {
            sort_base_savior_list.Add(GameManager.SaviorRevisionStatus(data, false, true));
        }

        sort_base_material_list = list.Where(data =>
        {
            bool is_material = true;

            return (bool)data["is_material"] == is_material;
        }).ToList();

        SortSaviorList();
    }
}
