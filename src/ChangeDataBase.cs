/*
 * Declares only fields and constants, no methods: references to the menu's panels, dialogs and
 * text objects, plus working values for item sale, game settings, achievement lists, the present
 * box and BGM selection. The class is partial, so these fields are visible to every other part of
 * ChangeDataBase. Reference fields without an initializer start as null, and numeric ones start at
 * zero. Code that reads any of them must therefore run after something has assigned them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public partial class ChangeDataBase : OHBehaviour {
	// データベース

	public GameObject SelectScripts;

	//http通信用のコンテンツ格納
	string resultBackContents;

	// point
	int CountOn = 0;
	/// <summary>
	/// Being static, this one value is shared by every ChangeDataBase instance and is not reset
	/// when an instance is destroyed. A value written by one instance is therefore what the next
	/// instance sees first.
	/// </summary>
	public static int inventoryListPageType = 0;

	// base
	GameObject BG_Panel;
	GameObject Main_Panel;
	GameObject MainBody_Panel;
	GameObject MainHeader_Panel;
	GameObject MainFooter_Panel;
	GameObject MenuFooter_Panel;
	// item
	GameObject DBMenu_Panel;
	GameObject DBList_Panel;
	GameObject DB_Btn3;
	GameObject DB_Btn2;

	// 王女アイテム変数
	GameObject DB_Btn17;

	// 実績表彰
	GameObject Achievement_Panel;
	GameObject AchievementList_Panel;
	GameObject AchievementListScroll_View1;
	GameObject AchievementListScroll_View2;
	GameObject AchievementListScroll_View3;
	GameObject Achievement_Dialog1;
	GameObject Achievement_Dialog2;
	GameObject Barrier_Panel;
	GameObject NewAchievementInfo_Dialog;
	GameObject AllReceive_Panel;

	// プレゼントボックス
	GameObject Present_Panel;
	GameObject PresentBace_Panel;
	GameObject PresentList_Content;
	GameObject Present_Dialog;
	GameObject ReceiveDialog_Main;
	GameObject ReceiveDialog_Main2;
	GameObject Present_Dialog2;
	GameObject Present_ScrollbarVertical;

	/// <summary>
	/// With MAX_PRESENTBOX_EACH_PAGE at 20, a full box of 500 entries fills exactly 25 pages (500 /
	/// 20).
	/// </summary>
	private const int MAX_PRESENTBOX_DATA = 500;
	/// <summary>
	/// Unlike the constants around them, these two are mutable instance fields. Each new instance
	/// starts from these numbers, and its copies can be changed at run time without affecting other
	/// instances.
	/// </summary>
	private float presentListScrollViewHeight = 1100f;
	private float presentListScrollViewPositionY = 183f;
	private const int MAX_PRESENTBOX_EACH_PAGE = 20;
	private const int MAX_PRESENTBOX_ITEM_HEIGHT = 240;


	//財産売却
	GameObject SaleDialog_Main;
	GameObject SaleDialog_Main2;

	GameObject Notification_Panel;

	// 王女
	GameObject Savior_Panel;
	GameObject SaviorList_Panel;
	GameObject SaviorMain_Panel;
	// 勇者装備
	GameObject UnitList_Panel;
	// 装飾品
	GameObject Equipment_Panel;
	GameObject EquipmentList_Panel;
	GameObject EquipmentMain_Panel;
	// アイテム
	GameObject Item_Panel;
	GameObject ItemList_Panel;
	GameObject ItemMain_Panel;
	GameObject ItemRemove_Btn;
	// 所持金
	GameObject Possession_Panel;

	// ========================== 作品集 ========================== //
	GameObject Memorial_Panel;
	GameObject MemorialList_Panel;
	GameObject MemorialEpic_Panel;
	GameObject AreaMain_Img;
	GameObject StageMain_Img;
	GameObject QuestMain_Img;
	GameObject MemorialMovie_Panel;
	// ========================== マイメニュー ========================== //
	// サポートメニュー
	GameObject SupportMenu_Panel;
	// ユーザー情報
	GameObject User_Panel;
	GameObject UserMenu_Panel;
	GameObject InfoView_Panel;
	GameObject Copy_Btn;
	// ゲーム設定
	GameObject Setting_Panel;
	// 引継ぎ設定
	GameObject Transfer_Panel;
	// マイユーザー画像登録  //
	GameObject MainImg_Panel;
	// フレンド一覧
	GameObject Friend_Panel;
	GameObject FriendMain_Panel;
	GameObject FriendList_Panel;
	// 申請承認
	GameObject Unapproved_Panel;
	GameObject UnapprovedBase_Panel;
	// 申請中
	GameObject Applying_Panel;
	GameObject ApplyingBase_Panel;
	// 申請検索
	GameObject Search_Panel;
	GameObject SearchID_Panel;
	GameObject SearchFriend_Panel;

	// ========================== 規約関係 ========================== //

	// 権利表記
	private const string CREDIT_URL = "https://v1web.game-site.example/static/credit/";
	// 利用規約
	private const string AGREEMENT_URL = "https://v1web.game-site.example/static/legal/";
	// ヘルプ
	private const string HELPS_URL = "https://v1web.game-site.example/static/help/";
	// お問い合わせ
	private const string SUPPORT_URL = "https://v1web.game-site.example/static/faq/";
	// 運営からのお知らせ
	private const string NOTIFICATION_URL = "https://v1web.game-site.example/static/news/";
	// データ引継ぎ
	private const string TRANSFERGUID_URL = "https://v1web.game-site.example/static/help/detail.php?id=9904";
	// お問い合わせダイアログ
	private const string SUPPORTDIALOG_URL = "https://game-site.example/contact/form?contact_id=";
	// プライバシーポリシー
	private const string POLICY_URL = "https://v1web.game-site.example/static/policy/";
	GameObject Credit_Panel;
	GameObject Agreement_Panel;
	GameObject Help_Panel;
	GameObject Support_Panel;
	GameObject TransferGuid_Panel;
	GameObject PrivacyPolicy_Panel;

	// ========================== Dialog表示 ========================== //

	GameObject SortDialog_Panel;
	GameObject Dialog_Panel;

	// ========================== 王女解放「現在装備している勇者」 ========================== //
	GameObject Savior_Panel2;
	GameObject UnitMain_Panel;

	// ========================== お問い合わせ画像確認ダイアログ ========================== //
	GameObject ConfirmationImg_Panel;		// ユーザー画像認証画面

	// ========================== 作品集ダイアログ ========================== //
	GameObject Memorial_Panel2;
	GameObject MovieUnLock_Panel;

	// ========================== 財産売却 ========================== //
	//アイテム売却
	GameObject Sell_Panel;
	GameObject SellMain_Panel;
	GameObject SellConfirmation_Panel;
	GameObject SellEnd_Panel;
	//マイユーザー
	GameObject User_Panel2;
	GameObject PlayerNameDialog_Panel;
	GameObject CopyDialog_Panel;
	// ================================ BGM ダイアログ画面
	GameObject SelectBGMDialog_Panel;

	// ========================== フレンド ========================== //
	GameObject Friend_Panel2;
	//フレンド解除
	GameObject FriendDetail_Panel;
	GameObject FriendRelease_Panel;
	GameObject Release_Base1;
	GameObject Release_Base2;
	//申請承認
	GameObject UnapprovedDetail_Panel;
	GameObject Approval_Base1;
	GameObject Approval_Base2;
	GameObject Refuse_Base1;
	GameObject Refuse_Base2;
	GameObject UnapprovedError_Panel;
	//申請取り消し
	GameObject ApplyingDetail_Panel;
	GameObject Applying_Base1;
	GameObject Applying_Base2;
	GameObject ApplicationDetail_Panel;
	GameObject Application_Base1;
	GameObject Application_Base2;
	//検索エラー
	GameObject SearchError_Panel;
	GameObject PresenceError_Base;
	GameObject SettledError_Base;
	GameObject OneselfError_Base;
	GameObject OverError_Base;
	//サポートメニュー
	GameObject TransferBase_Panel;
	GameObject Confirmation_Panel;
	GameObject Issue_Panel;
	GameObject SupportDialog_Panel;

	// ========================== マイメニュー ========================== //
	// マイユーザー
	GameObject Name_Txt;
	GameObject ID_Txt;
	GameObject Inauguration_Txt;
	GameObject Rank_Txt;
	GameObject Exp_Txt;
	GameObject En_Txt;
	GameObject Possession_Txt;
	GameObject Achievement_Txt;
	GameObject Friend_Txt;
	Text Name_Txt_text;
	Text ID_Txt_text;
	Text Rank_Txt_text;
	Text Exp_Txt_text;
	Text En_Txt_text;
	Text Possession_Txt_text;
	Text Friend_Txt_text;

	// ========================== 財産売却 ========================== //
	// アイテム売却
	GameObject Item_Txt;
	GameObject Price_Txt2;
	GameObject Possession_Txt2;
	GameObject Item_Txt_b;
	GameObject Price_Txt2_b;
	GameObject Sale_Txt2;
	GameObject Item_Txt_c;
	GameObject Price_Txt2_c;
	GameObject Price_Txt3_c;
	GameObject Sale_Txt2_c;
	Text Item_Txt_text;
	Text Price_Txt2_text;
	Text Possession_Txt2_text;
	Text Item_Txt_b_text;
	Text Price_Txt2_b_text;
	Text Sale_Txt2_text;
	Text Item_Txt_c_text;
	Text Price_Txt2_c_text;
	Text Price_Txt3_c_text;
	Text Sale_Txt2_c_text;
	// マイユーザー
	GameObject InquiryID_Txt;
	Text InquiryID_Txt_text;

	// 引継ぎ変数
	int saleVal = 0; // 母数
	int saleNum = 0; // 売却個数
	InputField saleInputField;// 売却個数inputField
	int salePrice = 0; // 売却価格
	int totalPrice = 0; // 総売却価格
	List<Hashtable> itemData;
	Hashtable itemMst;

	// 王女アイテム使用
	GameObject UnitAlreadySet_Panel;


	// 設定変数
	int volume_bgm = 0;
	int volume_se = 0;
	int volume_voice = 0;
	int text_speed = 0;
	int quality_3d = 0;
	int quality_animation = 0;
	int push_notification = 0;
	int play_movie = 0;
	int battle_effect = 0;
	int auto_battle = 0;
	Sprite buttonImageOn;
	Sprite buttonImageOff;
	Sprite[] toggleBtnImageOn;
	Sprite[] toggleBtnImageOff;
	Text speedText;
	GameObject[] textSpeedBtns;
	float speedTextTimer = 0;
	string speedTextOriginal = "";
	GameObject[] pushNotificationBtns;
	GameObject[] playMovieBtns;
	GameObject[] battleEffectBtns;
	GameObject[] autoBattleBtns;

	// 実績表彰
	GameObject[] achievementCheckImg;
	bool[] achievementChecked; // 全てチェック外れてたらfalseがすでに入ってる
	int achievementSelectTabIndex = 0; // 楽曲データ番号タブ「基本データ・・・0   実績データ・・・1  扉絵データ・・・2  ムービー・・・3」
	/// <summary>
	/// These three lists have no initializer and start as null. Calling Add, Count or Contains on
	/// one before it is assigned throws a NullReferenceException.
	/// </summary>
	List<object> dailyMissionDataList;
	List<object> achievementDataList;
	List<string> chackedAchievementIds;
	const int ACHIEVEMENT_LIST_DATA_MAX = 100; // メニューごとのリスト最大数
	/// <summary>
	/// This string is compared exactly, so its spelling has to stay as it is. Any value stored
	/// under it can only be found again with the identical key.
	/// </summary>
	const string CHACKED_ACHIEVEMENT_ID = "chackedAchievementId";
	GameObject[] achievementTabBtns;
	GameObject receiptBtn;

	Sprite[] tabBtnImageOn;
	Sprite[] tabBtnImageOff;
	Sprite[] achievementStatusImage;
	Sprite[] achievementTypeImage;

	bool achievementCheckFlag = false; // チェックされているかどうか（10日分チェック）

	// プレゼントボックス
	private List<Hashtable> presentBox;
	/// <summary>
	/// Both page counters start at 1, so page numbering is one-based from the start, before any
	/// present data has been loaded.
	/// </summary>
	int presentBoxCurrentPage = 1; // プレゼントリストの現在のページ
	int presentBoxMaxPage = 1; // プレゼントリストの最大ページ
	/// <summary>
	/// The starting value -1 is one that no zero-based index can take, which keeps it distinct from
	/// the first entry, 0.
	/// </summary>
	int beforePresentNum = -1; // 1つ前のプレゼントデータ番号
	private const int MAX_COMMENT_LENGTH = 256;
	private const int MAX_NICKNAME_LENGTH = 256;
	/// <summary>
	/// The epoch is built once per type, with DateTimeKind.Utc. Adding a count of Unix seconds to
	/// it gives a UTC DateTime; for example, AddSeconds(86400) yields 1970-01-02 00:00 UTC.
	/// ToLocalTime is needed to show that result in the device's time zone.
	/// </summary>
	private static readonly System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	//Unit3DIDLE変数
	GameObject Unit3DLocator;
	/// <summary>
	/// Starts false, so until something sets it, nothing is recorded as active.
	/// </summary>
	bool Unit3DActive = false;
	Hashtable saviorstt;
	Hashtable unitstt;

	//BGM一覧変数
	List<int> bgmIds;
	int selBgmType = 1;
	/// <summary>
	/// Starts at -1, like beforePresentNum, so its first value lies outside the zero-based indices.
	/// It also differs from curBgmId, which starts at 0.
	/// </summary>
	int playBgmCur = -1;
	int curBgmId = 0;
	/// <summary>
	/// A field initializer runs when the instance is constructed, before Awake or Start. This field
	/// therefore holds whatever GameManager.home_bgm referred to at that moment. Because strings
	/// are immutable and only the reference is copied, reassigning GameManager.home_bgm later does
	/// not change this field.
	/// </summary>
	string curBgmName = GameManager.home_bgm;
}
