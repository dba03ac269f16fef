/*
 * Holds constants shared across the game: key names, timing values, relative asset paths and
 * composite-format patterns for images, sounds, scenarios and models, plus enums for scenes,
 * summons and item data. Two string arrays are indexed by enums, so their entries must stay in the
 * same order as the enum members.
 */
using UnityEngine;

public class OHDefines {
    /// <summary>
    /// Key names; changing a value means anything saved under the old name is no longer found
    /// through the constant.
    /// </summary>
    public static readonly string FILELIST_VER = "filelistver";
    public static readonly string TUTORIAL_END = "tutorialend";
    public static readonly string DOWNLOADED = "downloaded";

    public static readonly string LEGAL_VER = "legalver";

    public static readonly string USER_ID = "userid";
    public static readonly string USER_TOKEN = "usertoken";
    public static readonly string LAST_NEWS = "lastnews";
    public static readonly string MST_VER = "mstver";
    public static readonly string FRIEND_ID = "friendid";
    
	public static readonly string BIRTHDAY_KEY         = "Birthday";
	public static readonly string RESET_MONTH_KEY      = "ResetMonth";
	public static readonly string PURCHASE_AMOUNT_KEY  = "PurchaseAmount";
	public static readonly string BATTLE_DATA_KEY      = "BattleData";         // バトル開始～終了時に一時的に記録する情報

    /// <summary>
    /// In seconds, like the other float timing values here.
    /// </summary>
    public static readonly float DOWNLOAD_TIMEOUT_SECONDS = 60;
	//!	@brief	ダウンロードリトライ　間隔
	public static readonly float DOWNLOAD_AUTORETRY_INTERVAL = 5.0f;
	public static readonly int   DOWNLOAD_AUTORETRY_COUNT = 2;

	//! @brief	注文通信　タイムアウト設定
	public static readonly float CONNECTORDER_TIMEOUT_SECONDS = 300.0f;

	//!	@brief	ホーム画面のバナー表示切り替え間隔(sec)
	public static readonly long HOME_BANNER_INTERVALS = 600;

	//!	@brief	ティップス(Loadingの背景画像)ファイルパス
	public static readonly string  TIPS_FORM  = "image/dbg/bg014{0:D3}.jpg" ; 
  
    /// <summary>
    /// Relative directories end with a slash so a file name can be appended directly.
    /// </summary>
    public static readonly string BTL_SCR = "scenario/quest/";

	//!	@brief	シナリオ背景　ファイルパス
    public static readonly string BG_HEAD = "bg";
    public static readonly string BG_DIR = "image/abg/"           ;

    //!	@brief	シナリオキャラクター　ファイルパス
    public static readonly string CH_HEAD = "ch";
    public static readonly string CH_DIR = "image/ch/";

	//!	@brief	共通動画　 ファイルパス
    public static readonly string[] COM_FILES = new string[] {
		"model.json"                   ,
		"model.moc"                    ,
		"physics.json"                 ,
		"expressions/f00.exp.json"     ,
		"expressions/f01.exp.json"     ,
		"expressions/f02.exp.json"     ,
		"expressions/f03.exp.json"     ,
		"expressions/f04.exp.json"     ,
		"expressions/f05.exp.json"     ,
		"expressions/f06.exp.json"     ,
		"expressions/f07.exp.json"     ,
		"expressions/f08.exp.json"     ,
		"expressions/f09.exp.json"     ,
		"expressions/f10.exp.json"     ,
		"expressions/f11.exp.json"     ,
		"expressions/f12.exp.json"     ,
		"expressions/f13.exp.json"     ,
		"model.2048/texture_00.png"    ,
		"motions/m_00.mtn"             ,
		"motions/m_01.mtn"             ,
		"motions/m_02.mtn"             ,
		"motions/m_03.mtn"             ,
		"motions/m_04.mtn"             ,
		"motions/m_05.mtn"             ,
		"motions/m_06.mtn"             ,
		"motions/m_07.mtn"             ,
		"motions/m_08.mtn"             ,
		"motions/m_09.mtn"             ,
		"motions/m_10.mtn"             ,
		"motions/m_11.mtn"             ,
		"motions/m_idle_00.mtn"        ,
		"motions/m_moving_06.mtn"      ,
		"motions/m_relay_00.mtn"       ,
		"motions/m_relay_01.mtn"       ,
		"motions/m_relay_02.mtn"       ,
		"motions/m_relay_03.mtn"       ,
		} ;
	/// <summary>
	/// All four script paths are identical and start with ../, one level above whatever folder they
	/// are resolved against.
	/// </summary>
	public static readonly string COM_SCR  = "../log/preview.json" ; 
	public static readonly string COM_TOP_SCR  = "../log/preview.json" ; 
	public static readonly string COM_COM_SCR  = "../log/preview.json" ; 
	public static readonly string COM_MINI_SCR  = "../log/preview.json" ; //トップ画面の10分もののスクリプト

  	/// <summary>
  	/// Format patterns for String.Format: D4 pads to four digits and D3 to three, e.g. a second
  	/// argument of 5 becomes 005.
  	/// </summary>
  	public static readonly string COM_CH_DIR  = "live/live2d_{0:D4}_00_{1:D3}_00/" ; 
	public static readonly string COM_CH_FILE   = "model.json" ; 
	public static readonly string COM_CH_FACE   = "F{0:D2}.exp.json" ; 

	/// <summary>
	/// E.g. motion 3 gives motions/m_03.mtn; the relay motion is a fixed file.
	/// </summary>
	public static readonly string COM_CH_MOTION   = "motions/m_{0:D2}.mtn" ; 
	public static readonly string COM_CH_IDLE     = "motions/m_idle_{0:D2}.mtn" ; 
	public static readonly string COM_CH_RELAY   = "motions/m_relay_01.mtn" ; 

	//!	@brief	共通 背景　ファイルパス
	public static readonly string COM_BG  = "image/cbg/cbg001.jpg"  ;
  
	//!	@brief	ユニット画像　ファイルパス
	//!	@date	2015.03.18	シナリオ解放画像を統合
	public static readonly string  ICON_BLANK		        = "images/ic01000099999" ;	//!< 空欄("eAsset/images/ic01000099999.png")
	/// <summary>
	/// These two icon names have no extension, so GetSprite loads them from Resources, while the
	/// patterns below contain a dot and are read from the data path.
	/// </summary>
	public static readonly string  ICON_CHECK		        = "images/ic09000000000" ;	//!< check("eAsset/images/ic09000000000.png")

	public static readonly string  ICON_NAME_CHARA			= "image/icon/unit/00/ic01000000{0:D3}.png"	;
	/// <summary>
	/// Argument 1 appears first, in both the folder and the file name, e.g. arguments 7 and 3 give
	/// image/icon/unit/03/ic01000103007.png.
	/// </summary>
	public static readonly string  ICON_UNIT_CHARA			= "image/icon/unit/{1:D2}/ic010001{1:D2}{0:D3}.png"	;
	public static readonly string  ICON_UNIT_BTYPE			= "image/icon/unit/ic02000099{0:D3}.png"	;
	/// <summary>
	/// D1 sets a minimum, not a maximum, so a second argument of 12 still prints two digits and
	/// lengthens the name; arguments 5 and 2 give ic03000099052.png.
	/// </summary>
	public static readonly string  ICON_UNIT_CLASS			= "image/icon/unit/ic03000099{0:D2}{1:D1}.png"	;
	public static readonly string  ICON_DETAIL_CLASS		= "image/icon/unit/ic14000099{0:D2}{1:D1}.png"	;
	public static readonly string  ICON_ACCESSORY			= "image/icon/acce/ic05000099{0:D3}.png"	;

	/// <summary>
	/// E.g. arguments 1 and 20 give image/sch/ch001002000000.png.
	/// </summary>
	public static readonly string  IMG_UNIT					= "image/sch/ch{0:D3}{1:D4}00000.png"	;
	/// <summary>
	/// No extension, so it is a Resources name for GetSprite.
	/// </summary>
	public static readonly string  IMG_CLASS				= "images/in0090{0:D2}" ;

	//!	@brief	召喚画面用　プレートリソース名
	public static readonly string  PLATE_SUMMON     = "image/bnr/bn009{0:D3}00.png" ;	//!< プレート画像のファイル名
	/// <summary>
	/// Plate and banner share the three-digit number and differ only in the last two digits.
	/// </summary>
	public static readonly string  BANNER_SUMMON    = "image/bnr/bn009{0:D3}01.png" ;      //!< バナー画像のファイル名
														
	//!	@brief	イベントクエスト選択用　バナーリソース名
	public static readonly string  BANNER_EVQUEST     = "image/bnr/bn005{0:D5}0.png" ;
																
	//!	@brief	ローディングメッセージ
	public static readonly string LOADMSG_DEFAULT  = "LOADING";
	public static readonly string LOADMSG_MOVIE    = "DOWNLOADING MOVIES";
	public static readonly string LOADMSG_MASTER   = "LOADING GAME DATAS";
	public static readonly string LOADMSG_USER     = "LOADING USER DATAS";
	public static readonly string LOADMSG_FILES    = "DOWNLOADING FILES";
	public static readonly string LOADMSG_FILELIST = "LOADING FILE LIST";

	//!	@brief	各シーン共通BGM
	public static readonly string BGM_HOME  = "bgm00";
	/// <summary>
	/// BGM names carry no directory; BGM_PATH supplies it.
	/// </summary>
	public static readonly string BGM_ZAKO  = "bgm03";
	public static readonly string BGM_BOSS  = "bgm04";
																
	//! @brief	FLASH
	public static readonly float[] FADE_COLOR = new float[]{0.0f, 0.0f, 0.0f, 0.25f};//!< use OHCameraClearFlags.SolidColor
	public static readonly float FADE_TIME = 0.0f;

	public static readonly string BGM_PATH = "sound/bgm/";
	public static readonly string SE_PATH = "sound/se/";
	public static readonly string VOICE_PATH = "sound/";
															
#region csv from OHGame
																

	/// <summary>
	/// Indexed by ret_story, so both must keep the same order and length of eight, e.g.
	/// (int)ret_story.Battle is 2 and selects Battle/Scenes/Battle.
	/// </summary>
	public static readonly string[] ret_scene_name = new string[] {
		"Main"					,					//!< HOME
		"Quest"					,					//!< FIELD
		"Battle/Scenes/Battle",	//!< BATTLE
		"DataBase"				,					//!< MEMORIAL(ゲームデータ)
		"Tutorial"				,					//!< TUTORIAL
		"Title"					,					//!< TITLE
    	"Rizarudo"				,					//!< RESULT
        "MovieViewer"				,					//!< MOVIE
	};
	/// <summary>
	/// Members run from 0 for Home to 7 for Movie, matching ret_scene_name positions.
	/// </summary>
	public enum ret_story{
		Home		,		//!< HOME
		Quest		,		//!< FIELD
		Battle		,		//!< BATTLE
		Memorial	,		//!< MEMORIAL(ゲームデータ)
		Tutorial	,		//!< TUTORIAL
		Title		,		//!< TITLE
		Result		,		//!< RESULT
		Movie			//!< MOVIE
	};

#region チュートリアル
	//!	@brief	サモンタイプ
	public enum SUMMON_TYPE{
		/// <summary>
		/// Values are set explicitly from 1, so 0 is not a valid summon type and reordering members
		/// does not change them.
		/// </summary>
		Material = 1,	//!< マテリアル召喚
		Diamond  = 2,	//!< ダイヤ召喚
		Accessory= 3,	//!< 装備召喚
	}

	//!	@brief	サモンID
	public enum SUMMON_ID{
		/// <summary>
		/// Numbered explicitly from 1 to 7, so each member keeps its value if the list is
		/// reordered.
		/// </summary>
		DiamondTutorial      = 1,   //!< ダイヤ召喚(チュートリアル無料)
		MaterialTutorial     = 2,   //!< ガチャメダル召喚(チュートリアル無料)
		DiamondSavior        = 3,   //!< ダイヤ召喚(救済無料/通常召喚)
		DiamondSaviorFree    = 4,   //!< ダイヤ召喚(救済無料/ピックアップ召喚)
		Material             = 5,   //!< ガチャメダル召喚
		DiamondAccessory     = 6,   //!< ダイヤ召喚(装備召喚)
		DiamondAccessoryFree = 7,   //!< ダイヤ召喚(装備召喚/救済無料)
	}
#endregion

	//! @brief アイテムデータタイプ等
	public enum DataType
	{
		/// <summary>
		/// Unused holds 0 so real types count from 1, giving Unit 1 up to BGM 9.
		/// </summary>
		Unused = 0,				//!< 未使用は0 (1始まりの列挙型)
		Unit,					//!< ユニットデータ
		Item,					//!< アイテム経験値用
		MixMaterial,			//!< 強化素材アイテム
		AwakeMaterial,			//!< 覚醒素材アイテム
		SummonMaterial,			//!< 召喚素材アイテム
		Accessory,				//!< アクセサリ
		Gold,					//!< ゴールド
		Diamond,				//!< ダイヤ
		BGM,					//!< BGM

		/// <summary>
		/// Count is 10, the number of members before it, and equals the length of DATA_TYPE.
		/// </summary>
		Count
	};

	/// <summary>
	/// Display labels indexed by DataType, e.g. DATA_TYPE[(int)DataType.Gold] is entry 7, the gold
	/// label; index 0 is empty for Unused.
	/// </summary>
	public static readonly string[] DATA_TYPE = new string[] {
		string.Empty,			//!< 未使用
		"ユニット",				//!< ユニットデータ
		"アイテム",				//!< アイテム経験値用
		"強化素材アイテム",		//!< 強化素材アイテム
		"覚醒素材アイテム",		//!< 覚醒素材アイテム
		"召喚素材アイテム",		//!< 召喚素材アイテム
		"アクセサリ",			//!< アクセサリ
		"ゴールド",				//!< ゴールド
		"ダイヤ",				//!< ダイヤ
		"BGM",					//!< BGM
	};
#endregion
}
