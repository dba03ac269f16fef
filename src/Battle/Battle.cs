/*
 * Runs one quest battle scene as a coroutine-driven state machine. Start reads the current wave
 * from GameManager.quest_data, builds the player and enemy unit lists, loads models, faces and UI
 * prefabs, then starts Process. Process repeatedly dispatches on the shared state field to phase
 * objects or local coroutines until a phase leaves state at Unknown. Win, Lose, Retry, NextWave
 * and the pause-panel retire button set the next state and restart Process themselves. Per-wave
 * statistics are written into waveData, which is the same table stored in battleData, and
 * finishQuest sends that table to the server. Pause and Resume save and restore units and enemy HP
 * through static and GameManager fields so a retry can survive a scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using BattleUIBase;

namespace Battle{
/// <summary>
/// Central battle component. Every phase object gets this instance in Awake and drives the battle
/// through its public fields (state, turn, target, turnAction, auto) and its helper methods for
/// effects, numbers, sounds and messages.
/// </summary>
public class Battle : OHBehaviour
{
	// カメラ位置調整用変数
	public readonly float cameraTimeZoom = 0.3f;
	public readonly float cameraPosZoom = -1.0f;
	/// <summary>
	/// Local position given to the space camera right after the Space prefab is created in Start.
	/// </summary>
	public readonly Vector3 cameraStandard = new Vector3(0f, 1.2f, -2.5f);
	public readonly float playerPosZShoot = -5.0f;
	public readonly float playerPosXShoot = 1.5f;
	public readonly float playerAngleShoot = 8.0f;
	public readonly float cameraPosShoot = -7.0f;

	public readonly Vector3 cameraWinStart = new Vector3( 0.0f, 5.0f,-13.0f );
	public readonly Vector3 cameraWinEnd   = new Vector3( 0.0f, 0.8f,-9.0f );
	public readonly float cameraTimeWin = 0.75f;

	public bool systemCameraForMock = false;

	public bool hideEffect = false;

	private bool playerZero = true;

	private string mBodyId1;
	private string mBodyId2;
	private string mHairId1;
	private string mHairId2;
	private string mWeaponId;
	private string mWeaponPath;
	private string mAnimatorFacePath;
	private string mEffectSkillActivePath;
	private string mEffectSkillAssistPath;
	private string mEffectSkillRestorePath;
	private string mEffectSkillAttackPath;
	private string mEffectFinisher1Path;
	private string mEffectFinisher2Path;
	private string mCameraFinisher2Path;
	private string mEnemyId;
	private string mEnemyName = "enm002_00_01";
	private string mEnemyPath;
	private string mEnemyAnimatorPath;
	private string mBgPath;
	private string mBgEffName;
	private string mBgEffPath;
	private string mEffectFinisher;
	private string mEffectAttackShoot;
	private string mEnemyEffectAttack;
	private string mEnemyEffectSkill;
	private string mUniqueEffect;

	public bool runInBackground = true;

	private bgeff_prm _backgroundEff = bgeff_prm.Effect3;
	public enum bgeff_prm {
		NoEffect = 0,
		Effect1,
		Effect2,
		Effect3,
		Effect4
	}
	private string mRarityId;

	public bool isMotionTest = false;
	public enum MotionTestType
	{
		None = 0,
		Pinch, 
		Atack, 
		Skill, 
		AttackSkill, 
		Finisher, 
		Win0, 
		Win1, 
		Win2, 
		EAttack, 
		EAttackSkill
	}
	
	public MotionTestType motionTestCommand = MotionTestType.None;
		
	public int motionTestBeforeUnitIndex = 0; // プレイヤーは０のみ
		
	/// <summary>
	/// Process dispatches on these values, so they need not be sequential. Unknown, or any value
	/// without a branch in Process, ends the Process loop. Most handlers shown here set Unknown on
	/// entry, so the loop stops unless the handler or a callback chooses a next state.
	/// </summary>
	public enum State
	{
		Unknown = -1,
	
		Introduction = 0,
		UnitActivate = 9,
		TurnPlayer = 10,
		TurnPlayerSkill = 11,
		TurnPlayerItem = 12,
		PlayerUnitOther = 17,
		TurnPlayerAuto = 18,
		TurnPlayerEscape = 19,
		TurnEnemy = 20,
		
		UnitExecute = 30,
		Win = 5,
		Lose = 6,
		Wave = 40,
		Boss = 50,
		BattleFinished = 99,
		TurnPlayerFinisher = 60,
	}
	
	public enum TurnAction
	{
		Unknown = -1,
		
		Attack = 1,
		Guard = 2,
		Skill = 3,
		Finisher = 4,
		Item = 5,
		Escape = 9,
        AttackSkill = 10,
	}

	/// <summary>
	/// Buff step levels, from -2 to +2. Retry resets every negative buff to SetpUpIni (0) and
	/// leaves raised buffs as they are.
	/// </summary>
	public enum ProcType
	{
		StepUpMin = -2,
		SetpUpIni = 0,
		StepUpMax = 2,
		StepDownMax = -2,
		StepNeutral = 0,
		Normal = 0,
		Nothing = 0,
		Down2 = -2,
		Up2 = 2,
		// ステータスアイコン（段階 -2, -1, +1, +2）
		BuffAtk2down30 = -2, BuffAtk1down30 = -1, BuffAtk1up30 = 1, BuffAtk2up30 = 2,
		BuffDef2down30 = -2, BuffDef1down30 = -1, BuffDef1up30 = 1, BuffDef2up30 = 2,
		BuffSpd2down30 = -2, BuffSpd1down30 = -1, BuffSpd1up30 = 1, BuffSpd2up30 = 2,
	}

	// buff[] の添字（BuffType と同じ並び）
	public const int BUFF_TYPE_ATTACK = 0;
	public const int BUFF_TYPE_DEFENSE = 1;
	public const int BUFF_TYPE_AGILITY = 2;

	/// <summary>
	/// proc_type values of the passive skills run when a unit acts (work_terms 9).
	/// </summary>
	public enum EffectIndex
	{
		NormalStatus = 125,
		Heal = 201,
		SpHeal = 202,
		FinisherGauge = 203,
		RecoveryEffectEnhancement = 224,
	}
	
	public enum Voice
	{
		Attack = 1,
		Finisher,
	}

    /// <summary>
    /// PlayBattleNumberWithtAttribute casts its int argument to this enum to pick a colored number
    /// prefab; 0 (None) shows nothing at all.
    /// </summary>
    public enum AttributeType
    {
        None = 0,
        fire = 1,
        ice,
        thunder,
        earth,
        shine,
        dark
    }
	
	public enum Effect
	{
		Slash = 0,
		Fire = 1,
		Recover = 2,
		Wind = 3,
		Flash = 4,
		Pain = 5,
		Poison = 6,
		Charm = 7,
		Sleep = 8,
		Death = 9,
		Up = 10,
		Down = 11,
        Flare = 12,
	}
		
	/// <summary>
	/// PlaySe turns these ids into sound names: 0 becomes "se00" and any other value becomes "bs"
	/// plus four digits, so BossAppear (23) plays "bs0023".
	/// </summary>
	public enum Se
	{
		Click = 0,
		MoveTarget = 1,
		GameOver = 2,
		Healing = 3,
		StatusUp = 4,
		StatusDown = 5,
		FinisherGaugeFull = 6,
		BossAppear = 23,
		None = 0,
	}
	
	public string selectedCommand;
	
	/// <summary>
	/// Read by Process on every loop pass; setting it to a value without a branch ends the loop.
	/// </summary>
	public State state = State.Unknown;

	/// <summary>
	/// Index into unit (players first, then enemies); GetDrop and onOHTest read unit[turn]. Start
	/// of a wave and Retry set it to -1.
	/// </summary>
	public int turn = -1;
	public TurnAction turnAction = TurnAction.Unknown;
	public int skillId = -1;
	public int itemId = -1;
	public int target = -1;	
	public int previousTargetEnemy = -1;
	public int previousTargetPlayer = -1;

	private Battle_Introduction mIntroduction;
	private Battle_UnitActivate mUnitActivate;
	private Battle_TurnPlayer mTurnPlayer;
	private Battle_TurnPlayerSkill mTurnPlayerSkill;
	private Battle_TurnPlayerItem mTurnPlayerItem;
	private Battle_TurnPlayerAuto mTurnPlayerAuto;
	private Battle_TurnPlayerEscape mTurnPlayerEscape;
	private Battle_TurnEnemy mTurnEnemy;
	private Battle_UnitExecute mUnitExecute;
	private Battle_Win mWin;
	private Battle_Wave mWave;
	private Battle_Boss mBoss;
	
	private Battle_TurnPlayerFinisher mTurnPlayerFinisher;

	public Overlay _Overlay;
	public BattleUIBase.UICanvas _Canvas;
	public BattleUIBase.UIView _OverlapLayer;
	public BattleUIBase.UIImage _Screen;
	public BattleUIBase.UIView _UI;
	
	public GameObject _Space_Prefab;
	private Space mSpace;
	
	public GameObject _UIWindowPlayer_Prefab;
	private UIWindowPlayer mUIWindowPlayer;
	
	public GameObject _UIWindowEnemy_Prefab;
	private UIWindowEnemy mUIWindowEnemy;
	
	public GameObject _UIWindowMessage_Prefab;
	private UIWindowMessage mUIWindowMessage;
	
	public GameObject _UIWindowCommand_Prefab;
	private UIWindowCommand mUIWindowCommand;
	
	public GameObject _UIButtonActionOK_Prefab;
	private UIButtonActionOK mUIButtonActionOK;
	
	public GameObject _UIWindowTurn_Prefeb;
	private UIWindowTurn mUIWindowTurn;
	
	public GameObject _UIButtonAuto_Prefab;
	private UIButtonAuto mUIButtonAuto;
	
	public GameObject _UIButtonItem_Prefab;
	private UIButtonItem mUIButtonItem;
	
	public GameObject _UIButtonPause_Prefab;
	private UIButtonPause mUIButtonPause;
		
	public GameObject _UIButtonDrop_Prefab;
	private UIButtonDrop mUIButtonDrop;
	
	public GameObject _UIButtonModelSpeed_Prefab;
	private UIButtonModelSpeed mUIButtonModelSpeed;
	
	public GameObject _UIWindowModelSpeed_Prefab;
	private UIWindowModelSpeed mUIWindowModelSpeed;
	
	public bool auto = false;
	
	public GameObject _UIWindowInfoBar_Prefab;
	private UIWindowInfoBar mUIWindowInfoBar;
	
	public GameObject _UIButtonEscape_Prefab;
	private UIButtonEscape mUIButtonEscape;
	
	public GameObject _UIWindowPlayerExt_Prefab;
	private UIWindowPlayerExt mUIWindowPlayerExt;
	
	private GameObject MajorDamage_Panel;
	private GameObject Victory_Panel;
	private GameObject Continue_Panel;
	private int faceID;
	private int bodyID;	
	
	public GameObject _UIEffect_Prefab;
	
	public GameObject _UIEffectNumber_Prefab;
	public GameObject _UIEffectNumberFire_Prefab;
	public GameObject _UIEffectNumberIce_Prefab;
	public GameObject _UIEffectNumberThunder_Prefab;
	public GameObject _UIEffectNumberEarth_Prefab;
	public GameObject _UIEffectNumberShine_Prefab;
	public GameObject _UIEffectNumberDark_Prefab;
	
	public GameObject _UIEffectFinisher_Prefab;
	
	public GameObject _UIEffectStart_Prefab;
	private BattleUIBase.UIText mUIEffectStart;
	
	public GameObject _UIEffectWin_Prefab;
	private BattleUIBase.UIText mUIEffectWin;
	
	public GameObject _UIEffectLose_Prefab;
	private BattleUIBase.UIText mUIEffectLose;
	
	public GameObject _UIEffectWave_Prefab;
	private UIBase mUIEffectWave;
	
	public GameObject _UIEffectBoss_Prefab;
	private BattleUIBase.UIText mUIEffectBoss;
	
	/// <summary>
	/// Caches keyed by master ids; an entry is loaded once on first use and reused, and nothing in
	/// this class removes entries.
	/// </summary>
	private Dictionary<int , BattleUIBase.UISpriteAnimation> mUIEffectCache = new Dictionary<int,BattleUIBase.UISpriteAnimation>();
	private Dictionary<int, AudioClip> mSeCache = new Dictionary<int, AudioClip>();
	private Dictionary<int, AudioClip> mVoiceCache = new Dictionary<int, AudioClip>();

	public AudioClip _Jingle_Win;
	public AudioClip _Jingle_Lose;
	
	[SerializeField]
	private List<UnitPlayer> mUnitPlayer = new List<UnitPlayer>();
	
	[SerializeField]
	private List<UnitEnemy> mUnitEnemy = new List<UnitEnemy>();

	/// <summary>
	/// Holds all units in a fixed order: players at indices 0 to playerCount-1, then enemies.
	/// NextWave removes enemies from the tail and depends on this order.
	/// </summary>
	[SerializeField]
	private List<UnitBase> mUnit = new List<UnitBase>();

	/// <summary>
	/// Index 0 holds the player side and index 1 the enemy side, matching each unit's side field.
	/// </summary>
	[SerializeField]
	private List<List<UnitBase>> mUnitSide = new List<List<UnitBase>>();
	
	public int lastAttack = -1;
	
	/// <summary>
	/// Static, so it survives scene loads. It is written in Start, Pause and Retry, and Resume
	/// reads it back when GameManager.isRetry is set.
	/// </summary>
	public static List<UnitPlayer> mUnitPlayerSaveData;
	
	/// <summary>
	/// Keyed by wave number strings "1" to "n". waveData is the entry for the current wave and is
	/// the same object, so values written into waveData end up in battleData, which finishQuest
	/// later reads.
	/// </summary>
	public Hashtable battleData;
	public Hashtable waveData;
	
	/// <summary>
	/// 1-based current wave; Win treats wave == waveCount as the last wave.
	/// </summary>
	public int wave = 0;
	public int waveCount = 0;
	
	//クエスト開始時の時間()
	private long startWaveTime;
	
	/// <summary>
	/// Per-wave statistics. NextWave resets them to 0, and SetWaveData copies them into waveData.
	/// </summary>
	public int max_damage = 0;
	
	public int battle_score = 0;
	
	public int max_combo = 0;
	
	public int max_combo_skill = 0;
	
	public int defense_monster_finisher = 0;
	
	/// <summary>
	/// 0 while fighting or after Retry, 1 after the last wave is won, 2 after retiring from the
	/// pause panel; finishQuest sends it to the server.
	/// </summary>
	public int result = 0;//クエスト結果

	//アイテム
	public Hashtable itemNum;
	
	/// <summary>
	/// Working copies that the setting panel sliders edit; UpdateSetting commits them to
	/// GameManager when they differ.
	/// </summary>
	private int volume_bgm;
	
	private int volume_se;
	
	private int volume_voice;
	
	/// <summary>
	/// Highest enemy spd, computed only in Retry; stays 0 until then.
	/// </summary>
	public int maxSpd = 0;
	
	/// <summary>
	/// Running totals added by GetDrop for each defeated enemy across all waves (NextWave does not
	/// reset them); Win shows them after the last wave.
	/// </summary>
	private int dropExp;
	
	private int dropGold;
	
	public bool isBoss = false;
		
	/// <summary>
	/// Loaded from PlayerPrefs in Start; any stored value other than 0 means true.
	/// </summary>
	public bool actionButtonEnabled = false;
	
	public bool targetIndividual = false;
	
	/// <summary>
	/// Time.timeScale set by SetAutoBattleSpeed; 4 runs the battle at four times normal speed.
	/// </summary>
	public float autoTimeScale = 4f;
	
	public string actionName = string.Empty;
	
	/// <summary>
	/// Time scale to restore after a pause. OnPauseButtonClicked captures it before setting the
	/// scale to 0, and CancelAutoBattle forces it back to 1.
	/// </summary>
	private float mBaseTimeScale = 1f;
	
	public void ShowDebugPanel()
	{
	}
	
	public Space space
	{
		get { return mSpace; }
	}
	
	public UIWindowPlayer uiWindowPlayer
	{
		get { return mUIWindowPlayer; }
	}
	
	public UIWindowEnemy uiWindowEnemy
	{
		get { return mUIWindowEnemy; }
	}
	
	public UIWindowMessage uiWindowMessage
	{
		get { return mUIWindowMessage; }
	}
	
	public UIWindowCommand uiWindowCommand
	{
		get { return mUIWindowCommand; }
	}
	
	public UIButtonActionOK uiButtonActionOK
	{
		get { return mUIButtonActionOK; }
	}
	
	public UIWindowTurn uiWindowTurn
	{
		get { return mUIWindowTurn; }
	}
	
	public UIButtonAuto uiButtonAuto
	{
		get { return mUIButtonAuto; }
	}
	
	public UIButtonItem uiButtonItem
	{
		get { return mUIButtonItem; }
	}
	
	public UIButtonPause uiButtonPause
	{
		get { return mUIButtonPause; }
	}
	
	public UIButtonDrop uiButtonDrop
	{
		get { return mUIButtonDrop; }
	}
	
	public UIButtonModelSpeed uiButtonModelSpeed
	{
		get { return mUIButtonModelSpeed; }
	}
	
	public UIWindowModelSpeed uiWindowModelSpeed
	{
		get { return mUIWindowModelSpeed; }
	}
	
	public UIWindowInfoBar uiWindowInfoBar
	{
		get { return mUIWindowInfoBar; }
	}
	
	public UIButtonEscape uiButtonEscape
	{
		get { return mUIButtonEscape; }
	}
	
	public UIWindowPlayerExt uiWindowPlayerExt
	{
		get { return mUIWindowPlayerExt; }
	}
	
	public UIBase uiEffectWave
	{
		get { return mUIEffectWave; }
	}
	
	public List<UnitPlayer> unitPlayer
	{
		get { return mUnitPlayer; }
	}
	
	public List<UnitEnemy> unitEnemy
	{
		get { return mUnitEnemy; }
	}
	
	public List<UnitBase> unit
	{
		get { return mUnit; }
	}
	
	public List<List<UnitBase>> unitSide
	{
		get { return mUnitSide; }
	}
	
	public Battle_UnitExecute unitExecute
	{
		get { return mUnitExecute; }
	}
	
	/// <summary>
	/// Keeps the device screen awake and builds every phase object before Start runs, because
	/// Process uses them as soon as it starts.
	/// </summary>
	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	
		mIntroduction = new Battle_Introduction(this);
		mUnitActivate = new Battle_UnitActivate(this);
		mTurnPlayer = new Battle_TurnPlayer(this);
		mTurnPlayerSkill = new Battle_TurnPlayerSkill(this);
		mTurnPlayerItem = new Battle_TurnPlayerItem(this);
		mTurnPlayerAuto = new Battle_TurnPlayerAuto(this);
		mTurnPlayerEscape = new Battle_TurnPlayerEscape(this);
		mTurnEnemy = new Battle_TurnEnemy(this);
		mUnitExecute = new Battle_UnitExecute(this);
		mWin = new Battle_Win(this);
		mWave = new Battle_Wave(this);
		mBoss = new Battle_Boss(this);
		mTurnPlayerFinisher = new Battle_TurnPlayerFinisher(this);
	}
	
	/// <summary>
	/// Setup has to run in order: wave data, master rows, units, faces, passive skills, models,
	/// then UI. Later steps use objects made by earlier ones, such as the Space passed to the enemy
	/// window. Each yield waits for an asset coroutine to finish before the next step runs.
	/// </summary>
	IEnumerator Start()
	{
		// Wave number carried over from the previous scene; on a retry it is the wave saved by
		// Pause.
		wave = GameManager.wave_num;

		//デバッグ用にクエスト開始前に遷移した場合は
		if(GameManager.quest_data == null)
		{
			//ダミーデータを使って開始する
			debugStartQuest();
		}
		else
		{
			// Server quest data; battle_data holds one table per wave, keyed "1", "2" and so on.
			battleData = (Hashtable)GameManager.quest_data["battle_data"];
			waveData = (Hashtable)battleData[wave.ToString()];
		}
		
		List<Hashtable> quest;
		
		// Tower quests read their master row from a separate table that has the same quest_id key.
		if(GameManager.isTowerQuest == false){
			quest = GameManager.GetSql("quest_mst", "quest_id = "+GameManager.quest_id);
		}else{
			quest = GameManager.GetSql("tower_quest_mst", "quest_id = "+GameManager.quest_id);
		}
		
		// Needs exactly one quest row. With none or several, Start ends here and Process is never
		// started.
		if(quest == null || (quest != null && quest.Count != 1))
		{
			//何かおかしい
			yield break;
		}
		int bg_resource_id = (int)quest[0]["bg_resource_id"];
		
		List<Hashtable> bg = GameManager.GetSql("bg_resource_mst", "resource_id = "+bg_resource_id);
		if(bg == null || (bg != null && bg.Count != 1))
		{
			//何かおかしい
			yield break;
		}
		mBgPath = (string)bg[0]["filename"];
		if(mBgPath != null)
		{
			// The bg filename can carry an extra background effect after a semicolon: "a;b" gives
			// background "a" and effect "b", while a name with no semicolon leaves mBgEffPath
			// null.
			string[] tmp = mBgPath.Split(';');
			if(tmp != null && tmp.Length >= 1)
			{
				mBgPath = tmp[0];
				if(tmp.Length >= 2)
				{
					mBgEffPath = tmp[1];
				}
			}
		}
		runInBackground = false;
		
		// Stored options use 0 for false and any other value for true; a missing key defaults to
		// 0.
		int tOption = PlayerPrefs.GetInt("ActionButtonEnabled", 0);
		if (tOption == 0)
		{
			actionButtonEnabled = false;
		}
		else
		{
			actionButtonEnabled = true;
		}
		
		tOption = PlayerPrefs.GetInt("TargetIndividual", 0);
		if (tOption == 0)
		{
			targetIndividual = false;
		}
		else
		{
			targetIndividual = true;
		}
		
		_Overlay.fade.SetActive(true);
		
		// The hideEffect flag is set before Load so the loaded table sees it.
		MasterPlayerData.hideEffect = hideEffect;
 		if (!MasterPlayerData.Load())
 		{
			Debug.LogError("マスタープレイヤーのロードに失敗");
		}

		UIWindowStatusIcons.Load();

		
		mSpace = _Canvas.AddPrefab<Space>(_Space_Prefab, transform.parent, -2);
		mSpace.spaceCamera.transform.localPosition = cameraStandard;
		
		UnitPlayer.Set(ref mUnitPlayer, new int[0] );
		
		print("Battle waveData="+waveData);
		// Enemies are created from the current wave's monster_data table.
		UnitEnemy.Set(ref mUnitEnemy, (Hashtable)waveData["monster_data"]);
		
		mUnit.Clear();
		
		mUnitSide.Clear();
		mUnitSide.Add(new List<UnitBase>());
				
		// Copies resource paths from MasterPlayerData into each player unit. The same index i is
		// used for MasterPlayerData.id_all and mUnitPlayer, so both must list the party in the
		// same order.
		int pCount = mUnitPlayer.Count;
		for (int i=0; i<pCount; i++)
		{
			MasterPlayerData mpd = MasterPlayerData.table[MasterPlayerData.id_all[i]];
			mUnitPlayer[i].modelBodyPath = mpd.bodyPath;
			mUnitPlayer[i].modelFacePath = mpd.facePath;
			mUnitPlayer[i].textureFacePath = mpd.faceTextPath;
			mUnitPlayer[i].modelHairPath = mpd.hairPath;
			mWeaponPath = mpd.weaponPath;
			mUnitPlayer[i].modelWeaponPath = mWeaponPath;
			mUnitPlayer[i].animatorPath = mpd.animatorPath;
			mUnitPlayer[i].animatorFacePath = mpd.animatorFacePath;
			mUnitPlayer[i].effectAttackHit = mpd.effectAttack;
			// The attack hit entry packs "effect;se;critical se". Only with at least three parts
			// is it split, for example "hit;12;13" gives effect "hit", se 12 and critical se 13.
			// With fewer parts the whole string stays as the effect path.
			if(!string.IsNullOrEmpty(mUnitPlayer[i].effectAttackHit)){
				string[] tmp = mUnitPlayer[i].effectAttackHit.Split(';');
				if(tmp != null && tmp.Length >= 3)
				{
					mUnitPlayer[i].effectAttackHit = tmp[0];
					mUnitPlayer[i].seAttackHit = int.Parse(tmp[1]);
					mUnitPlayer[i].seAttackCriticalHit = int.Parse(tmp[2]);
				}
			}
			mUnitPlayer[i].effectSkillHit = mpd.effectSkill;
			// The skill hit entry packs "effect;se" in the same way and is split only when both
			// parts are present.
			if(!string.IsNullOrEmpty(mUnitPlayer[i].effectSkillHit)){
				string[] tmp = mUnitPlayer[i].effectSkillHit.Split(';');
				if(tmp != null && tmp.Length >= 2)
				{
					mUnitPlayer[i].effectSkillHit = tmp[0];
					mUnitPlayer[i].seSkillHit = int.Parse(tmp[1]);
				}
			}
			mUnitPlayer[i].awakeEffectPath = mpd.awakeEffectPath;
			mUnitPlayer[i].moveEffectPath = mpd.moveEffectPath;
			mUnitPlayer[i].effectFinisherHit = mpd.effectFinisherHit;
			mUnitPlayer[i].effectAttackShoot = mpd.effectAttackShoot;
			mUnitPlayer[i].effectSkillAttack1Path = mpd.effectSkillActivePath;
			mUnitPlayer[i].effectSkillAssistPath = mpd.effectSkillAssistPath;
			mUnitPlayer[i].effectSkillRestorePath = mpd.effectSkillRestorePath;
			mUnitPlayer[i].effectSkillAttack2Path = mpd.effectSkillAttackPath;
			mUnitPlayer[i].effectFinisher1Path = mpd.effectFinisher1Path;
			mUnitPlayer[i].effectFinisher2Path = mpd.effectFinisher2Path;
			mUnitPlayer[i].cameraSkillPath = mpd.cameraSkillPath;
			mUnitPlayer[i].cameraSkillAttackPath = mpd.cameraSkill2Path;
			mUnitPlayer[i].cameraFinisher1Path = mpd.cameraFinisher1Path;
			mUnitPlayer[i].cameraFinisher2Path = mpd.cameraFinisher2Path;
			mUnitPlayer[i].voiceWeaponId = mpd.voiceWeaponId; 
			// Takes the two characters after "wep" in the weapon path, so a path containing
			// "wep16_00" gives "16". Weapon ids 16 and 23 set isShoot.
			mWeaponId = mWeaponPath.Substring(mWeaponPath.IndexOf("wep")+3,2);
			if(mWeaponId.Equals("16") || mWeaponId.Equals("23"))
			{
				mUnitPlayer[i].isShoot = true;
			}
			else
			{
				mUnitPlayer[i].isShoot = false;
			}
			
			// Two-digit code built from disp_order, for example 3 becomes "03".
			mUnitPlayer[i].turnCode = ((int)mpd.master["disp_order"]).ToString("D2");
			
			// Players go into mUnit before any enemy, which keeps the order NextWave relies on.
			mUnit.Add(mUnitPlayer[i]);
			mUnitPlayer[i].side = 0;
			mUnitPlayer[i].number = i;
			
			// Each player's images finish loading before the next player is processed.
			yield return StartCoroutine(mUnitPlayer[i].LoadPlayerSideOnlyImage(i));
			
			mUnitSide[0].Add(mUnitPlayer[i]);
		}

		// The enemy side list is added only after all players, so it sits at index 1.
		mUnitSide.Add(new List<UnitBase>());

		int eCount = mUnitEnemy.Count;		
		for (int i=0; i<eCount; i++)
		{
			mUnit.Add(mUnitEnemy[i]);
			mUnitEnemy[i].side = 1;
			mUnitEnemy[i].number = i;
			
			mUnitSide[1].Add(mUnitEnemy[i]);
		}
		
		int count = mUnit.Count;
		for (int i=0; i<count; i++)
		{
			yield return StartCoroutine(mUnit[i].LoadFace());
		}
		
		// Integer division: spd 40 gives wait 50 and spd 3 gives 666, so a faster unit waits less.
		for (int i=0; i<count; i++)
		{
			mUnit[i].wait = 2000 / mUnit[i].spd;
		}
		
		// On a retry the saved units and enemy HP are restored instead of applying passive skills;
		// in the first run, the save copy is taken after passive skills were applied.
		if( GameManager.isRetry ){
			
			Resume();
			
		}
		else{
			
			InitPassiveSkill();
		}
		
		GameManager.playBgm(GameManager.battle_bgm);

		// The full-screen click handler is registered now but cannot be hit until BattleFinished
		// turns raycasts on again.
		_Screen.AddEventTriggerCallback(OnScreenClick, EventTriggerType.PointerClick);
		_Screen._image.raycastTarget = false;
		_Canvas.blocksRaycasts = false;
		
		// Background, player and enemy models must be loaded before the UI windows, because the
		// enemy window is given mSpace to place its status frames.
		yield return StartCoroutine(mSpace.LoadBackground(mBgPath,mBgEffPath));
		yield return StartCoroutine(mSpace.LoadPlayer(mUnitPlayer));
		yield return StartCoroutine(mSpace.LoadEnemy(mUnitEnemy));
		
		DebugLog("Battle:Start:#01");
		
		mUIWindowPlayer = _UI.AddPrefab<UIWindowPlayer>(_UIWindowPlayer_Prefab);
		if (mUIWindowPlayer != null)
		{
			yield return StartCoroutine(mUIWindowPlayer.Load(mUnitPlayer));
			mUIWindowPlayer.HideTargetFrameAll();
		}

		DebugLog("Battle:Start:#01");
		
		// Enemy status UI goes on the overlap layer, separate from the main UI; NextWave destroys
		// and rebuilds this window for each wave.
		mUIWindowEnemy = _OverlapLayer.AddPrefab<UIWindowEnemy>(_UIWindowEnemy_Prefab);
		
		yield return StartCoroutine(mUIWindowEnemy.Load(mUnitEnemy, mSpace, _OverlapLayer));
		mUIWindowEnemy.HideStatusAll();
		mUIWindowEnemy.HideTargetFrameAll();

		mUIWindowCommand = _UI.AddPrefab<UIWindowCommand>(_UIWindowCommand_Prefab);
		mUIWindowCommand.SetCharacterCamera(this, mSpace);
		mUIWindowCommand.SetActive(false);
		
		mUIButtonActionOK = _UI.AddPrefab<UIButtonActionOK>(_UIButtonActionOK_Prefab);
		mUIButtonActionOK.SetActive(false);
		
		mUIWindowTurn = _UI.AddPrefab<UIWindowTurn>(_UIWindowTurn_Prefeb);
		mUIWindowTurn.view.SetActive(false);
		
		mUIWindowMessage = _UI.AddPrefab<UIWindowMessage>(_UIWindowMessage_Prefab);
		mUIWindowMessage.FadeIn(1.0f, 0.25f);
		
		mUIButtonDrop = _UI.AddPrefab<UIButtonDrop>(_UIButtonDrop_Prefab);
		mUIButtonDrop.SetActive(false);
		
		mUIButtonAuto = _UI.AddPrefab<UIButtonAuto>(_UIButtonAuto_Prefab);
		mUIButtonAuto.SetActive(false);
		// Button callbacks are set once here; the buttons stay hidden until a phase shows them.
		mUIButtonAuto.onButtonClick = OnAutoBattleButtonClicked;
		
		
		mUIButtonPause = _UI.AddPrefab<UIButtonPause>(_UIButtonPause_Prefab);
		mUIButtonPause.SetActive(false);
		mUIButtonPause.onButtonClick = OnPauseButtonClicked;

		mUIButtonItem = _UI.AddPrefab<UIButtonItem>(_UIButtonItem_Prefab);
		mUIButtonItem.SetActive(false);
		
		mUIWindowInfoBar = _UI.AddPrefab<UIWindowInfoBar>(_UIWindowInfoBar_Prefab);
		mUIWindowInfoBar.SetMessage(string.Empty);
		
		mUIButtonEscape = _Overlay.screen.AddPrefab<UIButtonEscape>(_UIButtonEscape_Prefab);
		mUIButtonEscape.SetActive(false);
		
		mUIWindowPlayerExt = _Overlay.screen.AddPrefab<UIWindowPlayerExt>(_UIWindowPlayerExt_Prefab);
		mUIWindowPlayerExt.SetActive(false);
		
		//自動バトルをセットする
		autoBattle = (GameManager.auto_battle == 1) ? true : false;
		
		//プレハブデバッグ用
		OH_DEBUG = false;

		// GameObject.Find skips inactive objects, so both objects must exist and be active here or
		// SetActive fails on null.
		GameObject tDebugObj = GameObject.Find("ExperimentButton");
		tDebugObj.SetActive(OH_DEBUG);
		tDebugObj = GameObject.Find("HomeButton");
		tDebugObj.SetActive(OH_DEBUG);

		faceID = 0;
		bodyID = 1;

		
		//ウェイブ数を計算する
		waveCount = battleData.Values.Count;

		// This save copy holds the party after passive skills were applied, and Resume restores
		// from it after a retry scene change.
		mUnitPlayerSaveData = UnitPlayer.CopyTo(mUnitPlayer);
		// itemNum starts as a copy of the owned counts keyed by item_id string; finishQuest
		// compares it with item_data to report what was used.
		if (GameManager.item_data != null) {
			itemNum = new Hashtable();
			for (int j = 0; j < GameManager.item_data.Count; j++) {
				itemNum[GameManager.item_data[j]["item_id"].ToString()] = (int)GameManager.item_data[j]["num"];
			}
		}

		// Writes wave number and zeroed statistics into waveData and applies monster passive
		// skills for the first wave.
		SetWaveData();
		
		StartCoroutine(_Overlay.FadeIn());
		
		
		//バトルを開始したときの時間が取得できるよ！
		 startWaveTime = ChangeDataBase.Now();
		
		//リトライの場合、直前にゲームオーバーになっているので、
		//負けた状態にして、リトライ用のボタンを表示する
		if( GameManager.isRetry ){
		
			Hashtable monsters = (Hashtable)waveData["monster_data"];
			for(int idx = 0; idx < mUnitEnemy.Count; idx++){
				Hashtable monster = (Hashtable)monsters[(idx+1).ToString()];
				if(monster != null){
					mUnitEnemy[idx].exist = (bool)monster["exist"];
					mUnitEnemy[idx].hp = (int)monster["hp"];
				}
			}
			// A retry scene reload starts in Lose, which shows the retry dialog again; clearing
			// isRetry keeps a later normal start from resuming.
			mUIWindowPlayer.SetStatusAll(mUnitPlayer);
			state = State.Lose;
			GameManager.isRetry = false;
			
		}
		
		// Process runs independently; Start returns after one more frame.
		StartCoroutine(Process());
		yield return null;
	}

 	private void OnButtonModelSpeed(string tIdentity)
	{
		//fadeInしないとLayoutが確定しないみたい。。。
		StartCoroutine(OnButtonModelSpeed_Coroutine());
	}
	
	/// <summary>
	/// Opens the model speed window, waits until it is closed, then applies the chosen enemy and
	/// player animation speeds.
	/// </summary>
	private IEnumerator OnButtonModelSpeed_Coroutine()
	{
		mUIWindowModelSpeed.FadeIn(0.0f, 0.1f);
		
		while (mUIWindowModelSpeed.view.isActive){
			yield return null;
		}
		
		mSpace.enemy.SetAnimationSpeed(mUIWindowModelSpeed.GetEnemyModelSpeed());
		mSpace.player.SetAnimationSpeed(mUIWindowModelSpeed.GetPlayerModelSpeed());
	}
	
		
	void Update()
	{
	}
	
	/// <summary>
	/// Main loop: one handler runs per pass and the loop reads state again when it returns. A
	/// handler that leaves state at Unknown ends the loop, and code that sets a new state later
	/// must call StartCoroutine(Process()) again.
	/// </summary>
	private IEnumerator Process()
	{
		while (true)
		{
			if (state == State.Introduction)
			{
				yield return StartCoroutine(mIntroduction.Run());
			}
			else if (state == State.UnitActivate)
			{
				yield return StartCoroutine(mUnitActivate.Run());
			}
			else if (state == State.TurnPlayer)
			{
				yield return StartCoroutine(mTurnPlayer.Run());
			}
			else if (state == State.TurnPlayerSkill)
			{
				yield return StartCoroutine(mTurnPlayerSkill.Run());
			}
			else if (state == State.TurnPlayerItem)
			{
				yield return StartCoroutine(mTurnPlayerItem.Run());
			}
			else if (state == State.PlayerUnitOther)
			{
				yield return StartCoroutine(PlayerUnitOther());
			}
			else if (state == State.TurnPlayerAuto)
			{
				yield return StartCoroutine(mTurnPlayerAuto.Run());
			}
			else if (state == State.TurnPlayerEscape)
			{
				yield return StartCoroutine(mTurnPlayerEscape.Run());
			}
			else if (state == State.TurnEnemy)
			{
				yield return StartCoroutine(mTurnEnemy.Run());
			}
			else if (state == State.UnitExecute)
			{
				yield return StartCoroutine(mUnitExecute.Run());
			}
			else if (state == State.Win)
			{
				yield return StartCoroutine(Win());
			}
			else if (state == State.Lose)
			{
				yield return StartCoroutine(Lose());
			}
			else if (state == State.BattleFinished)
			{
				yield return StartCoroutine(BattleFinished());
			}
			else if (state == State.Wave)
			{
				yield return StartCoroutine(mWave.Run());
			}
			else if (state == State.Boss)
			{
				yield return StartCoroutine(mBoss.Run());
			}
			else if (state == State.TurnPlayerFinisher)
			{
				yield return StartCoroutine(mTurnPlayerFinisher.Run());
			}
			else
			{
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Shows a short "cannot act" message for about 0.7 seconds in total, then hands control back
	/// to the player turn.
	/// </summary>
	private IEnumerator PlayerUnitOther()
	{
		state = State.Unknown;

		uiWindowMessage.FadeIn(0.0f, 0.1f);
		
		yield return new WaitForSeconds(0.1f);

		mUIWindowMessage.Play("その行動は実行できない", 0.0f);
		
		yield return new WaitForSeconds(0.5f);

		uiWindowMessage.FadeOut(0.0f, 0.1f);
		
		yield return new WaitForSeconds(0.1f);
		
		state = State.TurnPlayer;
		
		yield break;
	}
	
	public void PlayBattleEffect(UIView tParentView, Vector3 tPosition, Effect tEffectId, float tSpeed = 5.0f, float w = 256, float h = 256, float x = 0, float y = 0)
	{
		PlayBattleEffect(tParentView, tPosition, (int)tEffectId, tSpeed, w, h, x, y);
	}
		
	/// <summary>
	/// Sprite animations are cached per effect id as an instantiated copy, which is reused for
	/// every later play of that id. When the id is not in MasterEffectData or the resource fails to
	/// load, an error is logged and no view is created.
	/// </summary>
	public void PlayBattleEffect(UIView tParentView, Vector3 tPosition, int tEffectId, float tSpeed = 5.0f, float w = 256, float h = 256, float x = 0, float y = 0)
	{
		BattleUIBase.UISpriteAnimation tAnim = null;
		if (!this.mUIEffectCache.ContainsKey(tEffectId)) {
			if (MasterEffectData.table.ContainsKey(tEffectId)) {
				string tPath = "SpriteAnimations/" + MasterEffectData.table[tEffectId].file;
				tAnim = Resources.Load<BattleUIBase.UISpriteAnimation>(tPath);
				if (tAnim != null) {
					tAnim = Instantiate(tAnim);
					this.mUIEffectCache.Add(tEffectId, tAnim);
				}else{
					Debug.LogError("バトルエフェクトがロード出来ない！:" + tEffectId + " " + tPath);
				}
			}
			if (tAnim == null)
			{
				Debug.LogError("バトルエフェクトがロード出来ない！:" + tEffectId);
				return;
			}
		}
	else {
			tAnim = this.mUIEffectCache[tEffectId];
		}
		
		BattleUIBase.UIView tEffectView;
		// With no parent view the effect goes on the overlap layer.
		if( tParentView != null ){
			tEffectView = tParentView.AddPrefab<BattleUIBase.UIView>(_UIEffect_Prefab);
		}else{
			tEffectView = _OverlapLayer.AddPrefab<BattleUIBase.UIView>(_UIEffect_Prefab);
		}
		
		tEffectView.SetAnchorToCenter();
		tEffectView.SetPivot(0.5f, 0.5f);
		// Offsets are added to the view's centered anchor position, so tPosition and x, y are both
		// relative to the parent's center.
		tEffectView._x += tPosition.x + x;
		tEffectView._y += tPosition.y + y;
		tEffectView._w = w;
		tEffectView._h = h;
		
		BattleUIBase.UIFlipper tFlipper = tEffectView.GetFlipper("BattleEffect");//ローカル変数
		if (tFlipper != null)
		{
			tFlipper.spriteAnimation = tAnim;
			tFlipper.delay = 0f;
			// Starts the flipper animation with no delay.
			tFlipper.Play(-1f);
		}
	}
	
	/// <summary>
	/// Shows a plain damage or heal number. Only when no parent is given is tPosition added, on the
	/// overlap layer; with a parent the prefab keeps its own position.
	/// </summary>
	public void PlayBattleNumber(UIView tParentView, Vector3 tPosition, int tValue, float tScale = 1f)
	{
		UIEffectNumber tEffect;
		if( tParentView != null ){
			tEffect = tParentView.AddPrefab<UIEffectNumber>(_UIEffectNumber_Prefab);
		}else{
			tEffect = _OverlapLayer.AddPrefab<UIEffectNumber>(_UIEffectNumber_Prefab);
			tEffect.view._x += tPosition.x;
			tEffect.view._y += tPosition.y;
		}
		
		tEffect.value = tValue;
		tEffect.delay = 0f;
		tEffect.view.SetScale(tScale, tScale);
	}
	
	/**
	 * 属性タイプ指定で属性ダメージ表示
	 */
	public void PlayBattleNumberWithtAttribute(UIView tParentView, Vector3 tPosition, int tValue, int tAttributeType, float tScale = 0.5f)
	{
		// A zero value or attribute 0 shows nothing, so non-attribute damage never produces a
		// second number.
		if (tValue == 0 || tAttributeType == 0) {
			return;
		}
		UIEffectNumber tEffect;
		GameObject lPrefab = null;
			switch ((AttributeType)tAttributeType) {
				case AttributeType.fire:
        			lPrefab = _UIEffectNumberFire_Prefab;
					break;
				case AttributeType.ice:
        			lPrefab = _UIEffectNumberIce_Prefab;
					break;
				case AttributeType.thunder:
        			lPrefab = _UIEffectNumberThunder_Prefab;
					break;
				case AttributeType.earth:
        			lPrefab = _UIEffectNumberEarth_Prefab;
					break;
				case AttributeType.shine:
        			lPrefab = _UIEffectNumberShine_Prefab;
					break;
				case AttributeType.None:
					default:
					break;
				case AttributeType.dark:
        			lPrefab = _UIEffectNumberDark_Prefab;
					break;
				}
		// As in PlayBattleNumber, tPosition is applied only when the number goes on the overlap
		// layer.
		if( tParentView != null ){
			tEffect = tParentView.AddPrefab<UIEffectNumber>(lPrefab);
		}else{
			tEffect = _OverlapLayer.AddPrefab<UIEffectNumber>(lPrefab);
			tEffect.view._x += tPosition.x;
			tEffect.view._y += tPosition.y;
		}
		
		tEffect.value = tValue;
		tEffect.delay = 0f;
		tEffect.view.SetScale(tScale, tScale);
	}
	

	
	public IEnumerator PlayEffectFinisher(UIView tParentView, Sprite tImage)
	{
		
		UIEffectFinisher tFinisher = tParentView.AddPrefab<UIEffectFinisher>( _UIEffectFinisher_Prefab );
		
		UIEffectFinisher.Direction tDirection = UIEffectFinisher.Direction.LeftToRight;

		// The int GetRandom includes its upper bound, so r is 0 to 3 and each of the four sweep
		// directions can be chosen.
		int r = GetRandom(0, 3);
		if (r == 0)
		{
			tDirection = UIEffectFinisher.Direction.LeftToRight;
		}
		else if (r == 1)
		{
			tDirection = UIEffectFinisher.Direction.RightToLeft;
		}
		else if (r == 2)
		{
			tDirection = UIEffectFinisher.Direction.TopToBottom;
		}
		else if (r == 3)
		{
			tDirection = UIEffectFinisher.Direction.BottomToTop;
		}
		
		yield return StartCoroutine(tFinisher.Play(tImage, tDirection, 0.2f, 0.5f, 0.2f));//ローカル変数
	}
	
	public void PlaySe(Se tSeId)
	{	
		PlaySe((int)tSeId);
	}

	/// <summary>
	/// Builds the sound name from the id, for example 6 becomes "bs0006"; id 0 is played as "se00".
	/// </summary>
	public void PlaySe(int tSeId)
	{
		if (tSeId == 0){
			GameManager.playSe("se00", null);
		}else{
			GameManager.playSe("bs" + tSeId.ToString("D4"), null);
		}
	 }
	 
	public void FadeOutSe(float tDuration)
	{
		GameManager.fadeOutSe(tDuration);
	}
	
	public void PlayVoice(Voice tVoiceId)
	{	
		PlayVoice((int)tVoiceId);
	}
	
	/// <summary>
	/// Voice clips are loaded from Sounds/VOICE by master file name and cached per id; an unknown
	/// id or a failed load logs an error and plays nothing.
	/// </summary>
	public void PlayVoice(int tVoiceId)
	{
		AudioClip tVoice = null;
		if (!mVoiceCache.ContainsKey(tVoiceId))
		{
			if (MasterVoiceData.table.ContainsKey(tVoiceId))
			{
				string tPath = "Sounds/VOICE/" + MasterVoiceData.table[tVoiceId].file;
				tVoice = Resources.Load<AudioClip>(tPath);
				if (tVoice != null)
				{
					mVoiceCache.Add(tVoiceId, tVoice);
				}
				else
				{
					Debug.LogError("バトルＶＯＩＣＥがロード出来ない！:" + tVoiceId + " " + tPath);
				}
			}
				if (tVoice == null)
			{
				Debug.LogError("バトルＶＯＣＩＥがロード出来ない！:" + tVoiceId);
				return;
			}
		}
		else
		{
			tVoice = mVoiceCache[tVoiceId];
		}
		
		//同じボイスは連打出来ないようにtrue、
		//本番はfalseにするとイイよ！
		AudioManager.Play(tVoice, false);
	}
	
	/// <summary>
	/// Pops the start banner, waits until its tweens finish, then destroys it.
	/// </summary>
	public IEnumerator PlayeEffectStart()
	{
		mUIEffectStart = _UI.AddPrefab<UIText>(_UIEffectStart_Prefab);
		mUIEffectStart.PlayTween("Popup", 1.0f, 0.5f);
		
		yield return new WaitWhile(() => mUIEffectStart.isAnyTweenPlaying);
		
		Destroy(mUIEffectStart.gameObject);
		mUIEffectStart = null;
	}
	
	/// <summary>
	/// Setting state to Unknown first means the outer Process loop will not run Win again while
	/// this coroutine waits.
	/// </summary>
	private IEnumerator Win()
	{
		state = State.Unknown;
		
		// Only the last wave shows drops and the victory sequence; earlier waves move to the next
		// wave.
		if (wave == waveCount)
		{

			// 経験値とゴールド
			if (dropExp > 0)
			{
				// Message 131 has its {exp} placeholder replaced by the total in full-width
				// digits, for example 120 becomes "１２０".
				string tMessage = GetBattleMessage(131, "{exp}", ToLarge(dropExp));
				uiWindowMessage.PlayAdd(tMessage, 0.0f);
				yield return new WaitForSeconds(0.5f);
			}
			if (dropGold > 0)
			{
				string tMessage = GetBattleMessage(132, "{gold}", ToLarge(dropGold));
				uiWindowMessage.PlayAdd(tMessage, 0.0f);
				yield return new WaitForSeconds(0.5f);
			}
			yield return StartCoroutine(mWin.Run());
			
			// The victory voice comes from the player who landed the last attack, when lastAttack
			// is a valid player index.
			if (lastAttack >= 0 && lastAttack < mUnitPlayer.Count)
			{
				GameManager.playVoice(mUnitPlayer[lastAttack].saviorId-1, 16, GetRandom(0, 2));
			}
			
			mUIEffectWin = _UI.AddPrefab<UIText>(_UIEffectWin_Prefab);
			var duration = 1f; // 1.0(secs)
			mUIEffectWin.PlayTween("Popup", 0.0f, duration);
			yield return new WaitWhile(() => mUIEffectWin.isAnyTweenPlaying);
			
			state = State.BattleFinished;
			result = 1;
			
			// Clears every player's prisoner flag after a win, so finishQuest reports no
			// prisoners.
			for (int i=0; i<unitPlayer.Count; i++)
			{
				unitPlayer[i].prisoner = false;
			}
			
		}
		else
		{
			yield return StartCoroutine(NextWave());
		}
		yield return null;
	}
	
	/// <summary>
	/// Plays the game-over sound and a voice from the first player still standing, then shows the
	/// lose banner.
	/// </summary>
	private IEnumerator Lose()
	{
		state = State.Unknown;
		
		GameManager.playBgm();
		PlaySe(Se.GameOver);
		
		// 最初に出陣したスターレットを選択
		for (int i=0; i<mUnitPlayer.Count; i++)
		{
			if (mUnitPlayer[i].exist && mUnitPlayer[i].hp > 0)
			{
				GameManager.playVoice(mUnitPlayer[i].saviorId-1, 14, 0);
				break;
			}
		}
		
		mUIEffectLose = _UI.AddPrefab<UIText>(_UIEffectLose_Prefab);
		var duration = 1f; // 1.0(secs)
		mUIEffectLose.PlayTween("Popup", 0.0f, duration);
		yield return new WaitWhile(() => mUIEffectLose.isAnyTweenPlaying);
		
		// Result 2 comes from retiring in the pause panel and goes straight to the finish screen
		// without offering a retry.
		if (result == 2)
		{
			state = State.BattleFinished;
		}
		else
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(GameObject.Find("Scene").transform);
			// The define_mst row with id 7 supplies the diamond count shown in the retry message.
			Hashtable defineMst = GameManager.GetSqlOne("define_mst", "id = 7");
			int spendDiamond = (int)defineMst["value"];//ローカル変数
			// The OK button reads as purchase rather than retry when the player has fewer than 3
			// diamonds.
			string okButton = (GameManager.diamond < 3) ? "購入" : "リトライ";
			string dialogText = string.Empty;
			if(GameManager.isTowerQuest == false){
				dialogText = "\n<color=#ff3355ff>※LPが0になり「捕虜」となったリーダー以外\nのスターレットは復活しません。</color>";
			}else{
				dialogText = "\n<color=#ff3355ff>※LPが0になったリーダー以外\nのスターレットは復活しません。</color>";
			}
			StartCoroutine(
			dlg.Show("ダイヤを" + spendDiamond.ToString()+ "個使ってリトライしますか？\n所持ダイヤ：" + GameManager.diamond + " 個" +
			"\n<color=#ff3355ff>※リトライを行うと、リーダーおよび</color>" +
			"\n<color=#ff3355ff>「離脱」を行ったスターレットは復活します。</color>" + dialogText, okButton, "やめる", null, delegate(int btnid){
				//リトライ
				if(btnid == 0){
					// With 3 or more diamonds the continue API is called, and Retry runs only
					// after the server confirms success and returns the new diamond count.
					if(GameManager.diamond >= 3){
						Hashtable param = new Hashtable();
						param["quest_id"] = GameManager.quest_id;
						string lAjaxApi;
						if(GameManager.isTowerQuest == false){
							lAjaxApi = "continue_quest";
						}else{
							lAjaxApi = "continue_tower_quest";
						}
						GameManager.Ajax(lAjaxApi, param, delegate(Hashtable req, Hashtable res){
							if((int)res["status"] == 200 && (bool)res["success"]){
								GameManager.diamond = (int)res["diamond"];
								Retry();
							}
							else{
								ErorrDialogPage(res);
							}
						});
					}else{
						// With too few diamonds, Pause saves the battle so that this scene resumes
						// in the Lose state after the shop, then the shop scene loads.
						GameManager.playBgm();
						Pause();
						LoadingLevel.Execution("Shop");
					}
				}
				//やめる
				else{
					// Declining ends the battle; Process is restarted because this Lose run left
					// state at Unknown, which ended the previous loop.
					GameManager.playBgm();
					state = State.BattleFinished;
					StartCoroutine(Process());
				}
			}));
		}
	}
	
	/// <summary>
	/// Turns raycasts on so the full-screen image receives a tap, and waits for OnScreenClick to
	/// set mClick.
	/// </summary>
	private IEnumerator BattleFinished()
	{
		state = State.Unknown;
		
		_Canvas.blocksRaycasts = true;
		_Screen._image.raycastTarget = true;
		mClick = false;
		while (!mClick)
		{
			yield return null;
		}
		
		AudioManager.StopAll();
		 // Only with tutorialid 9 is the result sent to the server; otherwise only tutorialState
		 // is set to 5.
		 if(GameManager.tutorialid == 9){
			yield return StartCoroutine(finishQuest());		
		}else{
			GameManager.tutorialState = 5;
		}
	}
	
	/// <summary>
	/// Fills the wave banner: "Text 1" gets the current wave, "Text 2" the wave count and "Text"
	/// the win condition. CloseWave must destroy it later.
	/// </summary>
	public IEnumerator ShowWave()
	{
		mUIEffectWave = _UI.AddPrefab<UIBase>(_UIEffectWave_Prefab);
		
		var text = mUIEffectWave.gameObject.FindDeep("Text 1").GetComponent<UnityEngine.UI.Text>();
		if (text != null)
		{
			text.text = wave.ToString();
		}
		
		text = mUIEffectWave.gameObject.FindDeep("Text 2").GetComponent<UnityEngine.UI.Text>();
		if (text != null)
		{
			text.text = waveCount.ToString();
		}
		
		text = mUIEffectWave.gameObject.FindDeep("Text").GetComponent<UnityEngine.UI.Text>();
		if (text != null)
		{
			text.text = (string)waveData["win_terms_message"];
		}
		
		// Outside auto battle the message window is hidden and the auto button shows its idle
		// image; during auto battle with tutorialid 9 it shows its playing image.
		if (!auto)
		{
			if (mUIWindowMessage.isVisible)
			{
				mUIWindowMessage.FadeOut(0.0f, 0.1f);
			}
			
			mUIButtonAuto.view._transition.ReplaceImage("UIButtonAuto_Base");
		}
		else if (GameManager.tutorialid == 9) 
		{
			mUIWindowMessage.FadeIn(0.0f, 0.1f);
			mUIButtonAuto.view._transition.ReplaceImage("UIButtonAuto_Play");
		}
		
		if(GameManager.tutorialid == 9){
			mUIButtonAuto.view._button.interactable = true;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Needs ShowWave to have run first, because mUIEffectWave is dereferenced without a check.
	/// </summary>
	public void CloseWave()
	{
		Destroy(mUIEffectWave.gameObject);
		mUIEffectWave = null;
	}
	
	/// <summary>
	/// Pops the boss banner, waits until its tweens finish, then destroys it.
	/// </summary>
	public IEnumerator AppearBoss()
	{
		mUIEffectBoss = _UI.AddPrefab<UIText>(_UIEffectBoss_Prefab);
		mUIEffectBoss.PlayTween("Popup", 1.0f, 1.0f);
		
		yield return new WaitWhile(() => mUIEffectBoss.isAnyTweenPlaying);
		
		Destroy(mUIEffectBoss.gameObject);
		mUIEffectBoss = null;
	}
	
	/// <summary>
	/// Switching auto on also sets autoBattle, which NextWave reads to keep auto on in the next
	/// wave. Switching off clears autoBattle and restores normal speed through CancelAutoBattle.
	/// </summary>
	private void OnAutoBattleButtonClicked(string tIdentity)
	{
		if (!auto)
		{
			auto = true;
			autoBattle = auto;
		}
		else
		{
			autoBattle = false;
			CancelAutoBattle();
		}
		
	}
	
	/// <summary>
	/// Pausing saves the current time scale, which may be the auto speed, and sets the scale to 0;
	/// a second press restores the saved scale.
	/// </summary>
	private void OnPauseButtonClicked(string tIdentity)
	{
		Debug.Log("OnPauseButtonClicked->(" + tIdentity + "), mPause=" + mPause);
		GameManager.playSe("se00", "1");
		if(!mPause){
			mBaseTimeScale = Time.timeScale;
			Time.timeScale = 0f;
			mPause = true;
			showPausePanel();
		}else{
			Time.timeScale = mBaseTimeScale;
			mPause = false;
		}
		Debug.Log("<-OnPauseButtonClicked");
	}

	private bool mPause;
	public bool isPause{
		get{
			return mPause;
		}
	}

	private GameObject mPausePanel;

	public GameObject _PausePanel_Prefab;

	/// <summary>
	/// Rebuilds the pause panel from scratch each time, destroying any previous one. A missing
	/// child or component logs and returns early, leaving the remaining buttons without listeners.
	/// </summary>
	public void showPausePanel(){
		Debug.Log("showPausePanel->");
		if(mPausePanel != null){
		Destroy(mPausePanel);
		mPausePanel = null;
		}
		mPausePanel = (GameObject)Instantiate(_PausePanel_Prefab, new Vector2(0,0), Quaternion.identity);
		if(mPausePanel == null)
		{
			Debug.Log("PausePanel is Null");
			return;
		}
		// The panel is placed under the scene object named "Overlay[2D Upper]".
		mPausePanel.transform.SetParent(GameObject.Find("Overlay[2D Upper]").transform);
		
		var eixtBtn = mPausePanel.FindDeep("ExitBtn").GetComponent<UnityEngine.UI.Button>();
		if(eixtBtn == null)
		{
			Debug.Log("ExitBtn is Null");
			return;
		}
		// Exit closes the panel and restores the saved time scale.
		eixtBtn.onClick.AddListener(() => 
		{
			GameManager.playSe("se00", "1");
			closePausePanel();
		});
		
		RectTransform rectTransform = mPausePanel.GetComponent<RectTransform>();
		if(rectTransform == null)
		{
			Debug.Log("rectTransform is Null");
			return;
		}
		// Width delta 0 and height 1920, placed at the parent's origin.
		rectTransform.sizeDelta = new Vector2(0, 1920);
		rectTransform.localPosition = new Vector3 (0, 0, 0);
		mPausePanel.SetActive(true);

		//クエストミッションタイトル
		Hashtable wave_scenario_data = (Hashtable)waveData["winning_terms_data"];
		var missionTxt = mPausePanel.FindDeep("MissionTxt").GetComponent<Text>();
		missionTxt.text = (string)waveData["win_terms_message"];
		
		var optionBtn = mPausePanel.FindDeep("OptionBtn").GetComponent<UnityEngine.UI.Button>();
		if(optionBtn == null)
		{
			Debug.Log("OptionBtn is Null");
			return;
		}
		optionBtn.onClick.AddListener(() => 
		{
			GameManager.playSe("se00", "1");
			
			showSettingPanel();
		});
		
		var retireBtn = mPausePanel.FindDeep("RetireBtn").GetComponent<UnityEngine.UI.Button>();
		if(retireBtn == null)
		{
			Debug.Log("RetireBtn is Null");
			return;
		}
		// Retire asks for confirmation first; any button other than 0 closes the dialog and
		// nothing else happens.
		retireBtn.onClick.AddListener(() => 
		{
			GameManager.playSe("se00", "1");
			
			string prisonerString = string.Empty;
			if(GameManager.isTowerQuest == false){
			prisonerString = "\n<color=#ff3355>※LPが０になったスターレットは「捕虜」になります。</color>";
			}else{
			prisonerString = "\n<color=#ff3355>※LPが0になったスターレットは「捕虜」になりません。</color>";
			}
			
			ErrorDialog2 dlg = GameManager.ErrorDialog(mPausePanel.transform);
			
			StartCoroutine(
			dlg.Show("本当にリタイアしますか？" + prisonerString, "リタイア", "いいえ", null,
			delegate(int btnid){
			
				if(btnid != 0)
				{
					return;
				}
				
				
				//自動バトル中なら自動バトルを解除する
				CancelAutoBattle();
				
				Destroy(mPausePanel);
				mPausePanel = null;
				Time.timeScale = mBaseTimeScale;
				
				// Result 2 makes Lose skip the retry offer and go straight to the finish screen.
				result = 2;
				state = State.Lose;
				
				StartCoroutine(Process());
				
			})); 
		});
		
		Debug.Log("<-showPausePanel");
	}
	
	/// <summary>
	/// Restores the time scale saved when pausing and clears mPause so the next pause press pauses
	/// again.
	/// </summary>
	public void closePausePanel()
	{
		if(mPausePanel != null){
		Destroy(mPausePanel);
		mPausePanel = null;
		}
		//ゲームを再開する
		Time.timeScale = mBaseTimeScale;
		//次回同じバトルでポーズするかもしれないのでする前にOFFにしておく
		mPause = false;
	}

	public GameObject _SettingPanel_Prefab;
	private GameObject mSettingPanel;

	private bool OH_DEBUG;
	public bool autoBattle;

	/// <summary>
	/// Builds the setting panel fresh on each open. BGM changes apply at once through
	/// GameManager.BGM_Volume, but SE, voice and the effect toggle only change local fields until
	/// closeSettingPanel runs UpdateSetting.
	/// </summary>
	public void showSettingPanel(){
		if(mSettingPanel != null){
		Destroy(mSettingPanel);
		mSettingPanel = null;
		}
		mSettingPanel = (GameObject)Instantiate(_SettingPanel_Prefab, new Vector2(0,0), Quaternion.identity);
		if(mSettingPanel == null)
		{
			Debug.Log("SettingPanel is Null");
			return;
		}
		mSettingPanel.transform.SetParent(GameObject.Find("Overlay[2D Upper]").transform);
		
		volume_bgm = GameManager.volume_bgm;
		volume_se = GameManager.volume_se;
		volume_voice = GameManager.volume_voice;
		
		UnityEngine.UI.Slider bgmSlider = GameObject.Find("BGMSlider").GetComponent<UnityEngine.UI.Slider>();
		if(bgmSlider == null)
		{
			Debug.Log("BGMSlider is null");
			return;
		}
		bgmSlider.value = volume_bgm;
		// Slider values are truncated to int, so 55.8 becomes 55.
		bgmSlider.onValueChanged.AddListener(delegate(float value)
		{
			volume_bgm = (int)value;
			GameManager.BGM_Volume = volume_bgm;
			Debug.Log("BGMSlider.onValueChanged=" + volume_bgm);
			
		});
		
		UnityEngine.UI.Slider seSlider = GameObject.Find("SESlider").GetComponent<UnityEngine.UI.Slider>();
		if(seSlider == null)
		{
			Debug.Log("SESlider is null");
			return;
		}
		seSlider.value = volume_se;
		seSlider.onValueChanged.AddListener(delegate(float value)
		{
			volume_se = (int)value;
			Debug.Log("SESlider.onValueChanged=" + volume_se);
		});
		
		UnityEngine.UI.Slider voiceSlider = GameObject.Find("VoiceSlider").GetComponent<UnityEngine.UI.Slider>();
		if(voiceSlider == null)
		{
			Debug.Log("VoiceSlider is null");
			return;
		}
		voiceSlider.value = volume_voice;
		voiceSlider.onValueChanged.AddListener(delegate(float value)
		{
			volume_voice = (int)value;
			Debug.Log("VoiceSlider.onValueChanged=" + volume_voice);
		});
		
		// 戦闘エフェクトボタン
		toggleBtnImageOn = new Sprite[2];
		if(toggleBtnImageOn == null){
			return;
		}
		toggleBtnImageOff = new Sprite[2];
		if(toggleBtnImageOff == null){
			return;
		}
		// Loads four sprites named "bt0110" followed by a button number (1 or 2) and a suffix (0
		// for on, 1 for off). Any missing sprite stops the setup before the toggle buttons are
		// wired.
		for(int i = 0; i < 2; i++){
			for(int j = 0; j < 2; j++){
				string name = "bt0110" + (i + 1) + j;
				Sprite sprite = this.getSpriteByName(name);
				if(sprite == null)
				{
					Debug.Log("sprite " + name + " is null");
					return;
				}
				sprite.name = name;
				if(j==0){
					toggleBtnImageOn[i] = sprite;
				}else{
					toggleBtnImageOff[i] = sprite;
				}
			}
		}
		
		// Index 0 is the on button and index 1 the off button; battle_effect starts from the saved
		// game setting.
		string[] toggleBtnNames = {"PushOnBtn", "PushOffBtn"};
		battle_effect = GameManager.battle_effect;	//ゲーム設定値で初期化
		
		battleEffectBtns = new GameObject[toggleBtnNames.Length];
		if(battleEffectBtns == null)
		{
			Debug.Log("GameObject[] battleEffectBtns is null");
			return;
		}
		
		for(int i = 0; i < toggleBtnNames.Length; i++)
		{
			battleEffectBtns[i] = GameObject.Find("BattleEffectPanel/" + toggleBtnNames[i]);
			if(battleEffectBtns[i] == null){
				Debug.Log("GameObject " + battleEffectBtns[i] + " is null");
				return;
			}
			UnityEngine.UI.Button button = battleEffectBtns[i].GetComponent<UnityEngine.UI.Button>();
			if(button == null){
				Debug.Log("Button " + battleEffectBtns[i] + " is null");
				return;
			}
			
			button.onClick.AddListener(() => 
			{
				GameManager.playSe("se00", "1");
				// The button's position in toggleBtnNames decides the value: pressing PushOnBtn
				// sets 1 and PushOffBtn sets 0.
				battle_effect = (Array.IndexOf(toggleBtnNames, button.name) == 0) ? 1 : 0;
				Debug.Log("Hit " + button.name + " is " + battle_effect);
				
				drawbattleEffectBtns();
			});
		}
		
		drawbattleEffectBtns();
		
		
		
		var backBtn = mSettingPanel.FindDeep("BackBtn").GetComponent<UnityEngine.UI.Button>();
		if(backBtn == null)
		{
			Debug.Log("BackBtn is Null");
			return;
		}
		backBtn.onClick.AddListener(() => 
		{
			GameManager.playSe("se00", "1");
			closeSettingPanel();
		});
		
		// Exit closes the setting panel and then the pause panel, resuming the battle.
		var exitBtn = mSettingPanel.FindDeep("ExitBtn").GetComponent<UnityEngine.UI.Button>();
		if(exitBtn == null)
		{
			Debug.Log("ExitBtn is Null");
			return;
		}
		exitBtn.onClick.AddListener(() => 
		{
			GameManager.playSe("se00", "1");
			
			closeSettingPanel();
			closePausePanel();
		});
	}
	//戦闘エフェクトボタン
	
	/*
	 * 画像の名前によるSpriteを取得
	 */
	private Sprite getSpriteByName(string name)
	{
		Debug.Log("getSpriteByName:name= " + name);
		// Loads a texture from Resources/images and wraps all of it in a sprite pivoted at bottom
		// center; returns null when the texture is missing.
		Texture2D tex = (Texture2D)Resources.Load("images/" + name);
		if(tex == null){
			Debug.Log("image is null");
			return null;
		}
		
		Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0));
		return sprite;
	}

	private Sprite buttonImageOn;
	private Sprite buttonImageOff;
	private Sprite[] toggleBtnImageOn;
	private Sprite[] toggleBtnImageOff;
	private GameObject[] battleEffectBtns;
	private int battle_effect;	//1, 0=off
	
	/// <summary>
	/// Shows which option is active: when effects are off, button 0 gets its off sprite and button
	/// 1 its on sprite, and the reverse when on.
	/// </summary>
	private void drawbattleEffectBtns()
	{
		if(battle_effect == 0){
			this.battleEffectBtns[0].GetComponent<UnityEngine.UI.Image>().sprite = this.toggleBtnImageOff[0];
			this.battleEffectBtns[1].GetComponent<UnityEngine.UI.Image>().sprite = this.toggleBtnImageOn[1];
		}else{
			this.battleEffectBtns[0].GetComponent<UnityEngine.UI.Image>().sprite = this.toggleBtnImageOn[0];
			this.battleEffectBtns[1].GetComponent<UnityEngine.UI.Image>().sprite = this.toggleBtnImageOff[1];
		}
	}
	
	
	/// <summary>
	/// UpdateSetting is started before the panel is destroyed; it compares the local fields with
	/// GameManager and sends only when something changed.
	/// </summary>
	public void closeSettingPanel()
	{
		StartCoroutine(	UpdateSetting());
				
		if(mSettingPanel != null){
		Destroy(mSettingPanel);
		mSettingPanel = null;
		}
		if(!mPause){
			Time.timeScale = mBaseTimeScale;
		}
	}

	private bool mClick;
	
	/// <summary>
	/// Every tap records a click for BattleFinished, and any tap before the finish state cancels
	/// auto battle.
	/// </summary>
	private void OnScreenClick(string tIdentity, UIView tView, EventTriggerType tType)
	{
		mClick = true;
		if (state != State.BattleFinished)
		{
			CancelAutoBattle();
		}
	}
		
	public void SetAutoBattleSpeed()
	{
		Time.timeScale = autoTimeScale;
	}
	
	/// <summary>
	/// Does nothing unless auto is on. It keeps the time scale at 0 while paused but sets the
	/// restore value to 1, so unpausing returns to normal speed, and it disables the auto button.
	/// </summary>
	public void CancelAutoBattle()
	{
		if (auto)
		{
			uiButtonAuto.view._transition.ReplaceImage("UIButtonAuto_Base");
			_Canvas.blocksRaycasts = true;
			if(!mPause){
			Time.timeScale = 1f;
			}
			mBaseTimeScale = 1f;
			auto = false;
			
			mUIButtonAuto.view._button.interactable = false;
		}
	}
	
	/// <summary>
	/// Turns each decimal digit into its full-width form by shifting from '0' (0x30) to full-width
	/// zero (0xFF10); for example 305 becomes "３０５".
	/// </summary>
	public static string ToLarge(int tValue)
	{
		string tString = tValue.ToString();//ローカル変数
		string tLarge = string.Empty;
		char[] tTemp = {'0'};
		for (int i=0, cnt=tString.Length; i<cnt; i++)
		{
			tTemp[0] = (char)(0xff10 + tString[i] - 0x30);
			tLarge += new string(tTemp);
		}
		return tLarge;
	}
	
	/// <summary>
	/// Unity's float Range includes both bounds.
	/// </summary>
	public static float GetRandom(float tMin, float tMax)
	{
		return UnityEngine.Random.Range(tMin, tMax);
	}
	
	/// <summary>
	/// Unity's int Range excludes its upper bound, so adding 1 makes this version inclusive:
	/// GetRandom(0, 2) returns 0, 1 or 2.
	/// </summary>
	public static int GetRandom(int tMin, int tMax)
	{
		return UnityEngine.Random.Range(tMin, tMax+1);
	}

	//===　リトライ時の状態を保存 =======================================
	
	private void Pause()
	{
		// Saves what Start needs to rebuild this battle after a scene change: wave number, retry
		// flag, screen to return to, party copy and enemy state.
		GameManager.wave_num = wave;
		GameManager.isRetry = true;

		//戻る先を設定する
		GameManager.BackContents = "Purchase_Btn";
		
		//ユニットを保存しとく
		mUnitPlayerSaveData = UnitPlayer.CopyTo(mUnitPlayer);
		
		//敵情報を保存する
		if( mUnitEnemy != null && mUnitEnemy.Count > 0){
			// Enemy state is written back into the wave's monster_data table, whose entries are
			// keyed "1" to "n" in the same order as mUnitEnemy.
			Hashtable monsters = (Hashtable)waveData["monster_data"];
			for(int idx = 0; idx < mUnitEnemy.Count; idx++){
				Hashtable monster = (Hashtable)monsters[(idx+1).ToString()];
				if(monster != null){
					monster["exist"] = mUnitEnemy[idx].exist;
					monster["hp"] = mUnitEnemy[idx].hp;
				}
			}
		}
        // Targets and state are stored in quest_data so they outlive this scene.
        GameManager.quest_data["previousTargetEnemy"] = previousTargetEnemy;
        GameManager.quest_data["previousTargetPlayer"] = previousTargetPlayer;
		GameManager.quest_data["state"] = state;
		
	}
	
	/// <summary>
	/// Reverses Pause. It needs waveData already loaded, the enemies already created from it and
	/// the saved quest_data entries present.
	/// </summary>
	private void Resume()
	{
		mUnitPlayer = UnitPlayer.CopyTo(mUnitPlayerSaveData);
		for (int i=0; i<mUnitPlayer.Count; i++)
		{
			mUnit[i] = mUnitPlayer[i];
			mUnitSide[0][i] = mUnitPlayer[i];
		}
		
		if( mUnitEnemy != null && mUnitEnemy.Count > 0){
			Hashtable monsters = (Hashtable)waveData["monster_data"];
			for(int idx = 0; idx < mUnitEnemy.Count; idx++){
				Hashtable monster = (Hashtable)monsters[(idx+1).ToString()];
				if(monster != null){
					mUnitEnemy[idx].exist = (bool)monster["exist"];
					mUnitEnemy[idx].hp = (int)monster["hp"];
				}
			}
		}
		
        previousTargetEnemy = (int)GameManager.quest_data["previousTargetEnemy"];
        previousTargetPlayer = (int)GameManager.quest_data["previousTargetPlayer"];
        
	}
	//**リトライ用

	private void Retry()
	{
		// Resetting result to 0 keeps a later retire or loss from being read as the earlier
		// outcome.
		result = 0;
		
		// stage_type is converted from any stored form, so the string "3" counts as 3 and selects
		// the boss BGM; 2 or lower, or a missing value, selects normal BGM.
		if(waveData["stage_type"] != null && System.Convert.ToInt32(waveData["stage_type"]) > 2)
 		{
	 		GameManager.playBgm(GameManager.battle_bgm_for_boss);
 		}
		else
		{
	 		GameManager.playBgm(GameManager.battle_bgm);
 		}
		
		int j;
		int cnt = mUnitEnemy.Count;
		maxSpd = 0;
		for(j = 0; j < cnt; j++)
		{
			if(maxSpd < mUnitEnemy[j].spd)
			{
				maxSpd = mUnitEnemy[j].spd;
			}
		}
		
		if (mUIEffectLose != null)
		{
			mUIEffectLose.SetActive(false);
			Destroy(mUIEffectLose.gameObject);
			mUIEffectLose = null;
		}
		
		//中断データを探す
		int index = -1;
		
		cnt = mUnitPlayer.Count;
		for (int i=0; i<cnt; i++)
		{
			UnitPlayer player = mUnitPlayer[i];
			// A prisoner with member_type 1 is always released, so that member is revived on every
			// retry.
			if (player.prisoner && player.member_type == 1)
			{
				player.prisoner = false;
			}
			
			// Every non-prisoner is revived at full HP and SP with status effects cleared. index
			// records the first revived unit, which the command window shows.
			if (!player.prisoner)
			{
				player.exist = true;
				player.getaway = false;
				player.hp = player.hp_Max;
				player.sp = player.sp_Max;
				if (index == -1)
				{
					index = i;
				}
				
				player.turn = 0;
				
				for (j=0; j<player.abnormalStatus.Length; j++)
				{
					player.abnormalStatus[j] = 0;
				}
				
				// Only lowered buffs are reset to SetpUpIni: -2 becomes 0, while +2 is kept.
				for (j=0; j<player.buff.Length; j++)
				{
					if((int)player.buff[j] < 0)
					{
						player.buff[j] = ProcType.SetpUpIni;
					}
				}
			} 
		}
		// The new save copy means a second retry starts from this revived party.
		mUnitPlayerSaveData = UnitPlayer.CopyTo(mUnitPlayer);
		
		mUIWindowCommand.ShowModel(index);
		
		cnt = mUnitPlayer.Count;
		for (int i=0; i<cnt; i++){
			UnitPlayer player = mUnitPlayer[i];
			if (!player.prisoner){
				mUIWindowPlayer[i].SetState(mUnitPlayer[i], false);
				mUIWindowPlayer.SetStatus(mUnitPlayer[i]);
				mUIWindowPlayer[i].FadeIn(0.0f, 0.1f);
				mUIWindowPlayer[i].GetComponent<RectTransform>().transform.localScale = new Vector3( 1, 1, 1 );
			}
		}
		
		// The battle restarts from unit activation; turn -1 means no unit is acting yet.
		turn = -1;
		state = State.UnitActivate;
		
		StartCoroutine(Process());
	}
	
	//**************************//
	public static GameObject FindDeep(GameObject self, string name, bool includeInactive = false)
	{
		// GetComponentsInChildren includes self and, by default, only active objects; the first
		// match in hierarchy order is returned, or null when none matches.
		Transform[] children = self.GetComponentsInChildren<Transform>(includeInactive);
		foreach (Transform child in children)
		{
			if (child.name == name) return child.gameObject;
		}
		return null;
	}
	
	//バトル終了時に送信するデータを作成
	private IEnumerator finishQuest()
	{
		// Builds the result payload: quest and result, then the party, used items and per-wave
		// statistics.
		Hashtable finishQuestData = new Hashtable();
		finishQuestData["quest_id"] = GameManager.quest_id;
		finishQuestData["result"] = result;
		
		//捕虜に１ｐｃでもなったかフラグ
		bool prisoned = false;
		
		Hashtable party_data = new Hashtable();
		
		
		// Party entries are keyed "1" to "n" in party order.
		for(int j = 0; j < mUnitPlayer.Count; j++)
		{
			Hashtable ht = new Hashtable();
			UnitPlayer tUnit = mUnitPlayer[j];
			//捕虜になったかチェック
			if(tUnit.prisoner){
				prisoned = true;
			}
			ht["user_savior_id"] = tUnit.master["user_savior_id"];
			ht["supporter"] = tUnit.master["supporter"];
			ht["getaway"] = tUnit.getaway;
			ht["prisoner"] = tUnit.prisoner;
			ht["dropout_wave"] = tUnit.dropout_wave;
			
			party_data[(j + 1).ToString()] = ht;
		}
		finishQuestData["party_data"] = party_data;
		
		bool useditem = false;
		
		if( GameManager.item_data != null && GameManager.item_data.Count > 0 && itemNum != null){
			Hashtable item_data = null;
			for(int j = 0; j < GameManager.item_data.Count; j++){
				// Reports only items whose remaining count differs from the starting count, as the
				// amount used: 5 owned with 3 left sends num 2. Entries are keyed by list index,
				// so keys can skip numbers.
				if( (int)itemNum[GameManager.item_data[j]["item_id"].ToString()] != (int)GameManager.item_data[j]["num"]){
					if(item_data == null){
						item_data = new Hashtable();
					}
					Hashtable item = new Hashtable();
					item["item_id"] = GameManager.item_data[j]["item_id"];
					item["num"] = (int)GameManager.item_data[j]["num"] - (int)itemNum[GameManager.item_data[j]["item_id"].ToString()];
					item_data[j.ToString()] = item;
					useditem = true;
				}
			}
			if(item_data != null){
				finishQuestData["item_data"] = item_data;
			}
		}
		
		Hashtable battle_data = new Hashtable();
		
		for(int j = 0; j < waveCount; j++)
		{
			Hashtable srcWave = (Hashtable)battleData[(j + 1).ToString()];
			Hashtable dstWave = new Hashtable();
			dstWave["wave"] = srcWave["wave"];
			// NextWave stores the time of each finished wave, so normally only the last wave has
			// no time yet; it gets the time elapsed since its own start.
			if(srcWave["time"] == null){
				
				long now = ChangeDataBase.Now();
				
				dstWave["time"] = (int)(now - startWaveTime);
			}else{
			dstWave["time"] = srcWave["time"];
			}
			
			dstWave["turn"] = srcWave["turn"];
			dstWave["max_damage"] = srcWave["max_damage"];
			dstWave["battle_score"] = srcWave["battle_score"];
			dstWave["max_combo"] = srcWave["max_combo"];
			dstWave["max_combo_skill"] = srcWave["max_combo_skill"];
			dstWave["defense_monster_finisher"] = srcWave["defense_monster_finisher"];
			
			// monsters
			if( srcWave["monster_data"] != null){
				
				Hashtable srcMonsters = (Hashtable)srcWave["monster_data"];
				Hashtable dstMonsters = new Hashtable();
				
				// Monster entries must be keyed "1" to "n" without gaps, because they are read by
				// number up to the table's count.
				for(int m = 1; m <= srcMonsters.Count; m++){
				
					Hashtable srcMonster = (Hashtable)srcMonsters[m.ToString()];
					Hashtable dstMonster = new Hashtable();
				
					dstMonster["monster_id"] = srcMonster["monster_id"];
					dstMonster["idx"] = srcMonster["idx"];
					dstMonster["leader"] = srcMonster["leader"];
					dstMonster["getaway"] = srcMonster["getaway"];
				
					dstMonsters[m.ToString()] = dstMonster;				
				}
				
				dstWave["monster_data"] = dstMonsters;
			}
			
			battle_data[(j + 1).ToString()] = dstWave;
		}
		UnityEngine.Debug.Log("battle_data:" + Json.Encode(battle_data));
		finishQuestData["battle_data"] = battle_data;
		
		//ここからAJAX処理のみ。
		
		string lApi;
		if(GameManager.isTowerQuest == false){
			lApi = "finish_quest";
		}else{
			lApi = "finish_tower_quest";
		}

		// The request goes through the Connecting component on the "Canvas" object; without it
		// nothing is sent and the scene stays where it is.
		Connecting m_con = GameObject.Find("Canvas").GetComponent<Connecting>();
		if(m_con == null){
			yield break;
		}
		Hashtable res = null;
		// Waits for the request to finish; res is set by the callback.
		yield return StartCoroutine(
			m_con.Ajax (lApi,finishQuestData,
			delegate(Hashtable r){
				res = r;
			}
			));
		MonoBehaviour.print("**"+lApi+"="+Json.Encode(res));
		// Needs status 200 and success true; any other response opens the error page.
		if((int)res["status"] == 200 && (bool)res["success"]){
			if(result == 1)//勝利した場合
			{
				GameManager.finish_quest = (Hashtable)res.Clone();
					
				//ストーリー用Finish新実装
				if(GameManager.isTowerQuest == false){
					// After a normal quest win, an after-scenario id leads to the story scene when
					// its scenario query returns null or a row without "status". Otherwise, or
					// with no after-scenario, the result fade runs.
					if(GameManager.quest_data["after_scenario_id"] != null)
					{
						Hashtable scenarioId = GameManager.GetSqlOne("get_scenario", "scenario_id = " + Convert.ToInt32(GameManager.quest_data["after_scenario_id"]));
				
						if(scenarioId == null || (scenarioId != null && !scenarioId.ContainsKey("status")))
						{
							GameManager.scenario = new List<int>();
							GameManager.scenario.Add((int)GameManager.quest_data["after_scenario_id"]);
							GameManager.ret_story = 6;
							LoadingLevel.Execution("BattleStory");
						}else{
							FadeScript fadeScript = GameObject.Find("Scene").GetComponent<FadeScript>();
							fadeScript.FadeRizarudo();
						}
					}else{
						FadeScript fadeScript = GameObject.Find("Scene").GetComponent<FadeScript>();
						fadeScript.FadeRizarudo();
					}
				}else{
					//塔クエ+アクト+ミッションボタン対応
					try{
						// Tower wins update act values from player_data. Missing or badly typed
						// values are ignored by the empty catch, and the screen returns to
						// training.
						GameManager.now_act = Convert.ToInt32(((Hashtable)res["player_data"])["now_act"]);
						GameManager.act_recover_date = Convert.ToInt32(((Hashtable)res["player_data"])["act_recover_date"]);
					}
					catch{
					}
					
					FadeScript fadeScript = GameObject.Find("Scene").GetComponent<FadeScript>();
					GameManager.BackContents = "TrainingBtn";
					fadeScript.FadeQuest();
				}
			}
			else//敗北した場合
			{
					//acts
					try{
						// After a loss, act values are read from the top level of the response;
						// failures are ignored.
						GameManager.now_act = Convert.ToInt32(res["now_act"]);
						GameManager.act_recover_date = Convert.ToInt32(res["act_recover_date"]);
					}
					catch{
					}
					
					//捕虜になった場合は捕虜になったキャラだけ情報をサービス受信
					bool updateMaster = false;
					// Only when some party member became a prisoner are the returned savior
					// structures applied, one at a time.
					if(prisoned){
						Hashtable savior_data = (Hashtable)res["savior_data"];
						foreach(Hashtable row in savior_data.Values){
							string usid = row["user_savior_id"].ToString();
							Debug.Log("Update user_savior_id = " + usid);
							Hashtable tbl = (Hashtable)row["savior_structure"];
							yield return StartCoroutine(GameManager.UpdateSingleSaviorStruct(this, tbl));
						}
					}
					
					//=====================================
					//アイテムを使用した場合はアイテムデータを送信して
					//そのレスポンスから各データがおかしかったかを確認するので
					//ここでマスターのアップデートも行うようにしよう
					//item_mstはゲームマスター申請の必要があり
					//サービス側での生データ読み込み予定もある
					//useditemの場合だけitem_mstを再度読む
					if(!updateMaster)
					{
						// The item master is downloaded again only when items were used; a true
						// result from that call means the master changed.
						if(useditem)
						{
							yield return StartCoroutine(
								m_con.DlApi("get_item", null,
									delegate(bool r){
										updateMaster = r;
								})
							);
						}	
					}
					//=====================================
					
					if(updateMaster)
					{
						//エラーメッセージ出して再起動かかる
						yield return StartCoroutine(GameManager.ErrorDialogCo(this, null, "ゲーム情報が更新されました。\nアプリを再起動して下さい。","起動画面へ", null, null, null));
						// A changed master forces a restart through the CheckOBB scene after the
						// dialog closes.
						GameManager.needreboot = true;
						GameManager.downloaded = false;
						SceneManager.LoadScene("CheckOBB");
							yield break;
					}
					//クエストセレクト画面に戻る
					if(!GameManager.isTowerQuest){
					GameManager.BackContents = "QuestSelQuest";
					}else{
						GameManager.finish_quest = null;
						//塔は敗北でもトレーニングに戻る
						GameManager.BackContents = "TrainingBtn";
					}
					// Normal quests return to quest select; tower quests clear finish_quest and
					// return to training.
					LoadingLevel.Execution("Quest");
					
			}
		}else{
			ErorrDialogPage(res);
		}
		
		GameManager.ShowConnecting(false);
		yield return null;
	}
	//ここまでAJAX処理のみ。
	
	/**
	 * ダメージ計算のためのデータ合わせ
	 */
	private void SetWaveData()
	{
		// Writes the current statistics into waveData, which is shared with battleData. The turn
		// count is taken from the first unit with member_type 1.
		waveData["wave"] = wave;
		
		for (int i=0; i<unitPlayer.Count; i++)
		{
			if (unitPlayer[i].member_type == 1)
			{
				waveData["turn"] = unitPlayer[i].turn;
				break;
			}
		}
		waveData["max_damage"] = max_damage;
		waveData["battle_score"] = battle_score;
		waveData["max_combo"] = max_combo;
		waveData["max_combo_skill"] = max_combo_skill;
		waveData["defense_monster_finisher"] = defense_monster_finisher;
		
		//バトル開始時に敵を強化する
		if (mUnitEnemy != null && mUnitEnemy.Count > 0)
		{
			for (int i=0; i<mUnitEnemy.Count; i++)
			{
				UnitEnemy unit = unitEnemy[i];
				
				// Each monster passive skill is looked up by id and every proc entry is applied. A
				// skill id with no master row makes the method return at once, so later skills and
				// enemies are not processed.
				if (unit.master["monster_passive_skill_data"] != null)
				{
					List<object> tSkills = (List<object>)unit.master["monster_passive_skill_data"];
					for (int j=0; j<tSkills.Count; j++)
					{   
						Hashtable tSkill = (Hashtable)tSkills[j];
						int skillId = (int)tSkill["skill_id"];
                        List<Hashtable> tSql = GameManager.GetSql("monster_passive_skill_mst", "monster_skill_id=" + skillId);
						
						if (tSql == null || (tSql != null && tSql.Count == 0))
						{
							//ないよ！？
							return;
						}
						
						for (int k=0; k<tSql.Count; k++)
						{
							tSkill = tSql[k];
							List<object> pData = (List<object>)tSkill["proc_data"];
							if (pData != null && pData.Count > 0)
							{
								for (int l=0; l<pData.Count; l++)
								{
									ProcessPassiveSkill((Hashtable)pData[l], unit);
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Records the finished wave's time, advances wave, swaps in the next wave's enemies and UI,
	/// then restarts Process in the Wave state.
	/// </summary>
	private IEnumerator NextWave()
	{
		space.spaceCamera.gameObject.SetActive(false);

		// The time is stored in the old waveData before it is replaced, so each wave keeps its own
		// duration.
		long now = ChangeDataBase.Now();
		waveData["time"] = (int)(now - startWaveTime);
		
		wave++;

		if (GameManager.tutorialid != 9)
		{
			// Outside tutorial 9, reaching wave 3 fills every player's finisher gauge.
			if (wave == 3)
			{
				for (int i=0; i<mUnitPlayer.Count; i++)
				{
					UnitPlayer unitPlayer = mUnitPlayer[i];
					unitPlayer.finisherGauge = 1;
					uiWindowPlayer[i].finisherGauge = unitPlayer.finisherGauge;
				}
			}
		}
			
		waveData = (Hashtable)battleData[wave.ToString()];
		// If battleData has no entry for the new wave the coroutine ends, and state stays as the
		// caller left it.
		if (waveData == null)
		{
			yield break;
		}
		
		// Statistics restart for the new wave. The old enemies are then removed from the tail of
		// mUnit, which works only because enemies were appended after all players.
		max_damage = 0;
		battle_score = 0;
		max_combo = 0;
		max_combo_skill = 0;
		defense_monster_finisher = 0;
		
		//モンスターを削除		
		mUnit.RemoveRange(mUnit.Count - mUnitEnemy.Count , mUnitEnemy.Count);
		
		for (int i=0; i<mUnit.Count; i++)
		{
			if (mUnit[i].exist && mUnit[i].hp > 0)
			{
				mUnit[i].turn = 0;
			}
		}
		
		// The old enemy side list is dropped; a new one is added at index 1 below.
		mUnitSide.RemoveRange(1, 1);
		
		for (int i=0; i<mUnitEnemy.Count; i++)
		{
			// Enemy models are found by unit name directly under the space transform; a missing
			// one is skipped.
			Transform enemy = space.transform.Find(mUnitEnemy[i].name);
			
     		if (enemy != null)
     		{
     			enemy.SetParent(null);
     			Destroy(enemy.gameObject);
     		}
		}
		
		mUnitEnemy.Clear();
		
		UnitEnemy.Set(ref mUnitEnemy, (Hashtable)waveData["monster_data"]);
		
		mUnitSide.Add(new List<UnitBase>());
		
		int eCount = mUnitEnemy.Count;		
		for (int i=0; i<eCount; i++)
		{
			mUnit.Add(mUnitEnemy[i]);
			mUnitEnemy[i].side = 1;
			mUnitEnemy[i].number = i;
			
			mUnitSide[1].Add(mUnitEnemy[i]);
		}
		
		int count = mUnit.Count;
		
		int pcLength = mUnitPlayer.Count;
		// Only the new enemies, from index playerCount onward, need faces and waits; players keep
		// theirs.
		for (int i=pcLength; i<count; i++)
		{
			yield return StartCoroutine(mUnit[i].LoadFace());
		}
		
		for (int i=pcLength; i<count; i++)
		{
			mUnit[i].wait = 2000 / mUnit[i].spd;
		}
		
		yield return StartCoroutine(mSpace.LoadEnemy(mUnitEnemy));
		
		Destroy(mUIWindowEnemy.gameObject);
		
		mUIWindowEnemy = _OverlapLayer.AddPrefab<UIWindowEnemy>(_UIWindowEnemy_Prefab);
		
		yield return StartCoroutine(mUIWindowEnemy.Load(mUnitEnemy, mSpace, _OverlapLayer));
		mUIWindowEnemy.HideStatusAll();
		mUIWindowEnemy.HideTargetFrameAll();
		
		if (mUIEffectWin != null)
		{
			Destroy(mUIEffectWin.gameObject);
			mUIEffectWin = null;
		}
		
		
		// startWaveTime is moved to now so the next wave's duration counts from this point.
		turn = -1;
		state = State.Wave;
		
		startWaveTime = now;
		
		SetWaveData();
		
		// autoBattle remembers that auto was on, so it is switched back on for the new wave.
		if(autoBattle){
			auto = autoBattle;
		}
		
		StartCoroutine(Process());
	}
	
	//============================================
	
	//モデルの速度を変える
	private void OHTestChangeEnemySpeed(){
		//モデルスピード
		float speed = mUIWindowModelSpeed.GetEnemyModelSpeed() * 2;
		// Logs twice the enemy model speed from the speed window, and sets the whole player side
		// to 0.25 animation speed.
		Debug.Log("<color='red'>"+speed+"</color>");

		mSpace.player.SetAnimationSpeed(0.25f);
		
		Debug.Log("<color='red'>"+speed+"</color>");
	}
	
	//モデルの速度を変える
	private void OHTestChangePlayerSpeed(int index){
		// Needs an object named "p_body99_00_00" with an Animator below it; when one is found, the
		// player at index sets its animation speed to 10.
		GameObject player = GameObject.Find("p_body99_00_00");
		if(player == null)
		{
			Debug.Log("player is NUll");
			return;
		}
		
		Animator anim = player.GetComponentInChildren<Animator>();
		if(anim == null)
		{
			Debug.Log("anim is NUll");
			return;
		}
		Debug.Log("anim="+anim.name);
		
		mSpace.player[index].SetAnimationSpeed(10);
	}
	
	/// <summary>
	/// Cycles faceID through 0, 1, 2, 3 and back to 0.
	/// </summary>
	private void incrementFaceID()
	{
		if (faceID < 3)
		{
			faceID++;
		}
		else
		{
			faceID = 0;
		}
	}
	
	/// <summary>
	/// Swaps player 0's body prefab for the next body id and attaches a new face and hair under the
	/// head locator, then shows the model in the command window.
	/// </summary>
	private void OHTestChangePlayrsPrefab(){
		
		//胴体を削除
		GameObject player = mSpace.player[0].gameObject;
		Debug.Log("*** player is " + player.name + " ***");
		
		GameObject body = player.FindDeep("body"+bodyID.ToString("D2")+"_00_00(Clone)");
		if (body == null)
		{
			Debug.Log("*** #01 body not found!! *** " + bodyID );
		
			return;
		}
		
		Destroy(body);
		
		// bodyID cycles from 1 to 4 and back to 1; the destroyed body was found by the old id.
		if (bodyID < 4)
		{
			bodyID++;
		}
		else
		{
			bodyID = 1;
		}
		
		//胴体を追加
		string path = "Models/Player/Prefabs/Body/body00/body00"+bodyID.ToString("D2")+"_00_00";
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null)
		{
			Debug.Log("*** #02 prefab not found!! ***");
		
			return;
		}
		
		body = (GameObject)Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
		body.transform.SetParent(player.transform);
		body.transform.Rotate(new Vector3(0, 180, 0));
		body.SetActive(true);

		//p_body99_00_00(p_body99_model)にコールバック呼び出し用のスクリプトをくっつける。
		GameObject lTestModel = body.FindDeep("p_body99_00_00");
		// Adds ModelMotionCallback to the new model object found inside the body.
		lTestModel.AddComponent<ModelMotionCallback>();
		
		//顔
		path = "Models/Player/Prefabs/Face/face000_00";
		prefab = Resources.Load(path) as GameObject;
		
		if (prefab == null)
		{
			Debug.Log("*** #03 prefab not found!! ***" + path);
		
			return;
		}
		
		GameObject face = (GameObject)Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
		// Face and hair are parented to "_Loc_head" with zero local offset and rotation so they
		// follow the head bone.
		GameObject head = FindDeep(body, "_Loc_head" );
        if (head == null)
        {
			Debug.Log("*** _Loc_Head not found!! ***" + path);
        	return;
        }
        face.transform.SetParent(head.transform);
		face.transform.localPosition = Vector3.zero;
       	face.transform.localRotation = Quaternion.identity;
		
		//髪の毛
		path = "Models/Player/Prefabs/Hair/hair" + bodyID.ToString("D3")+"_00";
		prefab = Resources.Load(path) as GameObject;
		
		if (prefab == null)
		{
			Debug.Log("*** #04 prefab not found!! ***" + path);
		
			return;
		}
		
		GameObject hair = (GameObject)Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
		hair.transform.SetParent(head.transform);
		hair.transform.localPosition = Vector3.zero;
		hair.transform.localRotation = Quaternion.identity;
		
		mUIWindowCommand.ShowModel(0);

		Debug.Log("*** player is " + player.name + " *** " + bodyID );
	}
	
	/// <summary>
	/// Puts a fixed face texture on player 0's face mesh with a random tile, then a random hair
	/// texture, and advances faceID.
	/// </summary>
	private void OHTestChangePlayrsFaceTextures()
	{
		GameObject player = mSpace.player[0].gameObject;
				
		GameObject face = player.FindDeep("p_face999_00");
		if (face == null)
		{
			Debug.Log("*** face not found!! ***");
			return;
		}
		
		GameObject sknFace = face.FindDeep("_Skn_face");
		if (sknFace == null)
		{
			Debug.Log("*** sknFace not found!! ***");
			return;
		}
		
		{
			Texture tex = Resources.Load("Models/Player/elements/Face/Textures/t_face000_00") as Texture;
			
			if (tex == null)
			{
				Debug.Log("*** sknFace:texture not found!! ***");
			
				return;
			}
			
			var renderer = sknFace.GetComponent<MeshRenderer>();
			renderer.materials[0].SetTexture("_MainTex", tex);
			
			Material mat = sknFace.GetComponent<Renderer>().material; 
			
			if (mat == null)
			{
				Debug.Log("*** sknFace:Material not found!! ***");
			
				return;
			}
			
			// Shows a quarter of the texture width; the vertical scale is 0.5 or 1.5 and the
			// horizontal offset is one of 0, 0.5 or 0.75.
			mat.mainTextureScale = new Vector2(0.25f, Battle.GetRandom(0, 1)+0.5f);
			float[] tMaterialOffsetXs = new [] { 0.0f, 0.5f, 0.75f };
			mat.mainTextureOffset = new Vector2(tMaterialOffsetXs[Battle.GetRandom(0, 2)], -0.05f);
		}
		
		GameObject hair = player.FindDeep("p_hair999_00");
		if (hair == null)
		{
			Debug.Log("*** hair not found!! ***");
			return;
		}
		
		GameObject sknHair = hair.FindDeep("_Skn_hair");
		if (sknHair == null)
		{
			Debug.Log("*** sknHair not found!! ***");
			return;
		}
		
		{
			// Hair texture numbers 1 to 4 give names like "t_hair003_00".
			int tNumber = Battle.GetRandom(1, 4);
			string path = "Models/Player/chr/Hair/Textures/t_hair" + tNumber.ToString("D3") + "_00";
			
			Texture tex = Resources.Load(path) as Texture;
			
			if (tex == null)
			{
				Debug.Log("*** sknHair:texture " + path +" not found!! ***");
			
				return;
			}

			var renderer = sknHair.GetComponent<SkinnedMeshRenderer>();
			renderer.materials[0].SetTexture("_MainTex", tex);
		}
		
		
		incrementFaceID();
	}
	
	//アニメ―ション再生（デバッグ用）
	private void OHTestAnimSetTrigger()
	{
		// Looks up the face object and its Animator and logs when either is missing; nothing is
		// triggered.
		GameObject playerFace = GameObject.Find("face_01_00_00(Clone)");
		if(playerFace == null)
		{
			Debug.Log("playerFace is NUll");
			return;
		}
		
		Animator faceAnim = playerFace.GetComponentInChildren<Animator>();
		if(faceAnim == null)
		{
			Debug.Log("faceAnim is NUll");
			return;
		}
	}
	
	/// <summary>
	/// Leaves every living enemy at 1 HP, fills each living player's finisher gauge and sets SP and
	/// max SP to 999, then toggles tutorialid between 0 and 9.
	/// </summary>
	public void onOHTest()
	{
		Debug.Log("onOHTest->");

		for (int i=0; i<unitEnemy.Count; i++)
		{
			if (unitEnemy[i].exist && unitEnemy[i].hp > 0)
			{
				unitEnemy[i].hp=1;
				mUIWindowEnemy[unitEnemy[i].number].ShowState(unitEnemy[i]);
			}
		}	

		for(int i = 0; i < mUnitPlayer.Count; i++)
		{
			UnitPlayer unitPlayer = mUnitPlayer[i];
			if(unitPlayer.exist && unitPlayer.hp > 0)
			{
				unitPlayer.finisherGauge = 1;
				uiWindowPlayer[i].finisherGauge = unitPlayer.finisherGauge;
				unitPlayer.sp = unitPlayer.sp_Max = 999;
				mUIWindowPlayer[i].SetSp(unitPlayer.sp, unitPlayer.sp_Max);
			}
		}
		
		if (GameManager.tutorialid == 0)
		{
			GameManager.tutorialid = 9;
		}
		else
		{
			GameManager.tutorialid = 0;
		}
		// The pause button is shown only while tutorialid is not 0.
		mUIButtonPause.SetActive(!(GameManager.tutorialid==0));
		
		// Needs turn to be a valid unit index, or this throws.
		uiWindowPlayer[unit[turn].number].SetHp(unit[turn].hp, unit[turn].hp_Max, unit[turn].isAlert);
		Debug.Log("<-onOHTest");
	}
	
	/// <summary>
	/// Plays voices for ids 1 to 3 in turn, each time waiting until the voice source has a clip and
	/// then for the clip length plus one second.
	/// </summary>
	private IEnumerator hoge()
	{
		for (int i=0; i<3; i++)
		{
			GameManager.playVoice(i+1, 0, 0, false, true);
			
			yield return new WaitWhile(() => GameManager.mpVce == null || (GameManager.mpVce != null && GameManager.mpVce.clip == null));
			
			if (GameManager.mpVce != null && GameManager.mpVce.clip != null)
			{
				float sec = GameManager.mpVce.clip.length;
           		yield return new WaitForSeconds(sec+1);
			}
		}
	}
	
		
	/// <summary>
	/// These panel fields are never assigned in this class, so the panels must be set elsewhere
	/// before these methods are called.
	/// </summary>
	public void BattleMajorDamagePage()
	{
		MajorDamage_Panel.SetActive(true);
	}

	public void BattleMajorDamagePage1()
	{
		MajorDamage_Panel.SetActive(false);
	}

	public void BattleVictoryPage()
	{
		Victory_Panel.SetActive(true);

	}

	public void BattleContinuePage()
	{
		Continue_Panel.SetActive(true);

	}
	
	public void onGoHome()
	{
		Debug.Log("onGoHome->");
		
		// Saves retry state before leaving, so a later start of this battle scene resumes it as a
		// retry.
		Pause();
		
		Destroy(GameObject.Find("Scene"));
		Destroy(GameObject.Find("AudioManager"));
	
		LoadingLevel.Execution("Main");
		Debug.Log("<-onGoHome");
	}
	
		
	public void Log(string msg)
	{
		MonoBehaviour.print(msg);
	}
	
	/// <summary>
	/// params holds pairs of placeholder and value: GetBattleMessage(131, "{exp}", "１５") replaces
	/// every "{exp}". An id with no row returns an empty string.
	/// </summary>
	public string GetBattleMessage(int id, params string[] param)
	{
		string message = string.Empty;
		List<Hashtable> data = GameManager.GetSql("battle_message_mst", "message_id="+id );
		if (data != null && data.Count > 0)
		{
			message = (string)data[0]["message"];
			for (int i=0; i<param.Length; i+=2)
			{
				message = message.Replace(param[i], param[i+1]);
			}
			Debug.Log("GetBattleMessage:" + message);
		}
		return message;
	}

	/// <summary>
	/// Type 1 adds a clone of tData; any other type removes by reference, so removal works only
	/// with the stored clone itself.
	/// </summary>
	public void AddOrRemoveSkillList(int tType, UnitBase unit, Hashtable tData)
	{
		if (tType == 1)
		{
			if (unit.skillList == null)
			{
				unit.skillList = new List<Hashtable>();
			}
			Hashtable tClone = (Hashtable)tData.Clone();
			unit.skillList.Add(tClone);
		}
		else if (unit != null && unit.skillList != null)
		{
			unit.skillList.Remove(tData);
		}
	}
	
	/// <summary>
	/// Outside tutorial 9, waves 1 to 3 map to tutorialState 2 to 4.
	/// </summary>
	public void setTutorialBattleId()
	{
		if (GameManager.tutorialid != 9)
		{
			if (wave == 1)
			{
				GameManager.tutorialState = 2;
			}
			else if (wave == 2)
			{
				GameManager.tutorialState = 3; 
			}
			else if (wave == 3)
			{
				GameManager.tutorialState = 4;
			}
		}
	}
	
	/// <summary>
	/// Fills GameManager with a fixed quest, party, items and options so the scene can start when
	/// no quest data was passed in.
	/// </summary>
	void debugStartQuest()
	{
		GameManager.diamond = 100;
		
		// Parsed by Json.Decode. battle_data holds waves keyed "1" to "3", each with monster_data
		// keyed from "1", which Start, NextWave and finishQuest look up by number.
		string data = @"{""DUMMY_DATA"":false,
""schedule_group_id"":100,""failure_scenario_id"":null,""recommend_level"":1,""mission_data"":[{""data_type"":7,""mission_id"":4,""data_num"":300,""data_id"":0},{""data_type"":3,""mission_id"":4,""data_num"":1,""data_id"":2},{""data_type"":2,""mission_id"":4,""data_num"":1,""data_id"":6}],""wave_scenario_data"":{""1"":{""before_scenario_id"":0,""wave"":1,""after_scenario_id"":0},""2"":{""before_scenario_id"":0,""wave"":2,""after_scenario_id"":0},""3"":{""before_scenario_id"":0,""wave"":3,""after_scenario_id"":0}},
""battle_data"":{
""1"":{""stage_type"":""1"",""after_scenario_id"":null,""battle_score"":0,""max_combo"":0,""turn"":0,
""monster_data"":{
""1"":{""monster_id"":266,""unique_effect_id"":24,""leader"":true,""axis_x"":-1,""axis_y"":0,""axis_z"":6,""getaway"":false,""idx"":1,""exp"":15,""gold"":18,""drop_data_type"":1,""drop_data_id"":2,""drop_data_num"":1},
""2"":{""monster_id"":266,""unique_effect_id"":24,""leader"":true,""axis_x"":0,""axis_y"":0,""axis_z"":6,""getaway"":false,""idx"":2,""exp"":15,""gold"":18,""drop_data_type"":1,""drop_data_id"":2,""drop_data_num"":1},
""3"":{""monster_id"":266,""unique_effect_id"":24,""leader"":true,""axis_x"":1,""axis_y"":0,""axis_z"":6,""getaway"":false,""idx"":3,""exp"":15,""gold"":18,""drop_data_type"":1,""drop_data_id"":2,""drop_data_num"":1}
},
""lose_terms_message"":""リーダーが倒れる"",""win_terms_message"":""敵を撃破せよ"",""defense_monster_finisher"":0,""max_damage"":0,""before_scenario_id"":null,
""winning_terms_data"":{
""1"":{""logical_terms"":0,""winning_value"":0,""winning_terms"":1}},""wave"":1,""max_combo_skill"":0},
""2"":{""stage_type"":""2"",""lose_terms_message"":""リーダーが倒れる"",""after_scenario_id"":null,""win_terms_message"":""敵を撃破せよ"",""wave"":2,""before_scenario_id"":null,
""monster_data"":{
""1"":{""monster_id"":266,""idx"":98,""leader"":false,""axis_x"":0,""axis_y"":0,""axis_z"":6,""unique_effect_id"":24,""exp"":11,""gold"":56},
},
""winning_terms_data"":{""1"":{""logical_terms"":0,""winning_value"":0,""winning_terms"":1}}},
""3"":{""stage_type"":""3"",""lose_terms_message"":""リーダーが倒れる"",""after_scenario_id"":null,""win_terms_message"":""敵を撃破せよ"",""wave"":3,""before_scenario_id"":null,
""monster_data"":{
""1"":{""monster_id"":266,""idx"":1,""leader"":false,""axis_x"":-2,""axis_y"":0,""axis_z"":6,""unique_effect_id"":24,""exp"":11,""gold"":62},
},""winning_terms_data"":{""1"":{""logical_terms"":0,""winning_value"":0,""winning_terms"":1}}}},
""quest_name"":""出撃、スターレット"",""idx"":1,""now_act"":19,""before_scenario_id"":10101,""_id"":18,""quest_category"":1,""dec_act"":1,""epic_scenario_id"":10101,""monster_trend"":1,""description"":""条件無い場合はこんな感じ"",""resource_version"":1,""after_scenario_id"":null,""difficulty"":1,""act_receover_date"":1472446924,""quest_type"":1,""checkkey"":{""quest_id"":10101,""ref"":0,""_id"":18,""stage_id"":101,""idx"":1},""failure_count"":0,""first_reward_data"":[{""data_type"":3,""data_num"":1,""data_id"":1},{""data_type"":4,""data_num"":1,""data_id"":1},{""data_type"":6,""data_num"":1,""data_id"":1}],""bg_resource_id"":3,""status"":200,""ref"":0,""boss_before_scenario_id"":null,""quest_id"":10101,""stage_id"":101,""boss_after_scenario_id"":null
				}";
			
		GameManager.quest_data = Json.Decode(data);

		GameManager.savior_data = new List<Hashtable>();
		
		Hashtable savior_struct = Json.Decode(
		@"{
""1"":{""savior_structure"":{
""resource_head_id"":41,""madness_resistance"":0,""int"":10,""unit_id"":400,""finisher_id"":51,""exp_bonus"":0,""prison_release_time"":0,""impair"":0,""atk"":404,""mnd"":11,""win_motion_gorgeous_id"":2,""diathesis_type"":2,""weapon_id"":51,""vit"":11,""curse_resistance"":0,""face_motion_id"":null,""def"":297,""age"":14,""status_resistance"":0,""ref"":0,""user_savior_id"":12189,""savior_mst"":{""str"":16,""win_motion_salutation_id"":2,""resource_head_id"":41,""madness_resistance"":0,""awake_count"":2,""savior_name_yomi"":""ファイ"",""resource_uniform_body_id"":20,""exp_bonus"":0,""resource_version"":3,""birthday"":""7月7日"",""curse_resistance"":0,""mnd"":8,""win_motion_gorgeous_id"":2,""cv"":""CV佐藤花子（ユニットA）"",""awake_max_level1"":90,""awake_max_level2"":99,""weapon_id"":51,""vit"":11,""int"":10,""agl"":10,""price"":4000,""status_resistance"":0,""con"":10,""age"":14,""palsy_resistance"":0,""dex"":5,""persona_data"":{""1"":{""persona"":7,""idx"":1},
""2"":{""persona"":0,""idx"":2},
""3"":{""persona"":0,""idx"":3}},
""dress_id"":31,""savior_name"":""ファイ"",""move_effect_id"":28,""personality"":""しっかり者"",""mixable"":1,""hurt_resistance"":0,""height"":""153cm"",""sellable"":1,""savior_id"":41,""resource_face_id"":41,""resource_battle_body_id"":245,""win_camera_motion_id"":16,""blood"":""O型"",""awake_effect_id"":33,""win_motion_briskness_id"":2,""three_size"":""77/56/80"",""resource_hair_id"":41,""skill_data"":{""1"":{""skill"":131,""idx"":1},
""2"":{""skill"":0,""idx"":2}},
""dictionary_no"":32,""unit_id"":400,""class"":5,""max_level"":80,""age_type"":2},""con"":11,""governance"":0,""palsy_resistance"":0,""dex"":5,""agl"":10,""move_effect_id"":28,""dress_id"":31,""skill_data"":{""1"":{""skill_id"":7,""skill_type"":1,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""バトル中、ステータス低下を無効にする"",""passive_skill_id"":7,""proc_data"":{""1"":{""work_terms"":0,""proc_param"":""0@0@0@1@0"",""proc_type"":107}},""passive_skill_name"":""しっかり者""}},""2"":{""skill_id"":28,""skill_type"":2,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""行動開始時、ATKとDEFを低確率で上昇させるが、SPDが低下する"",""passive_skill_id"":28,""proc_data"":{""1"":{""work_terms"":9,""proc_param"":""1@1@-1@1500"",""proc_type"":125}},""passive_skill_name"":""鋭い防御""}},""3"":{""skill_id"":5,""active_skill_mst"":{""active_skill_name"":""フェアヘイレン"",""ap"":20,""active_skill_id"":135,""effect_range"":2,""skill_type"":3,""resource_version"":1,""message"":""フェアヘイレン"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""0@0@1@10000"",""proc_type"":125},""2"":{""proc_turn"":1,""proc_param"":""1@1@1@0@0"",""proc_type"":205}},""attack_count"":1,""description"":""味方全体の状態異常を解除し、SPDを上昇させる"",""effect_target"":3},""skill_type"":4,""idx"":1},""4"":{""skill_id"":6,""active_skill_mst"":{""active_skill_name"":""コメートプロジオン"",""ap"":35,""active_skill_id"":131,""effect_range"":2,""skill_type"":1,""resource_version"":1,""message"":""コメートプロジオン"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""210@0@0@0@0@0@0"",""proc_type"":210}},""attack_count"":1,""description"":""敵全体に大ダメージを与える"",""effect_target"":1},""skill_type"":5,""idx"":1}},""hp"":593,""ap"":147,""exp"":262,""hurt_resistance"":0,""awake"":0,""resource_battle_body_id"":245,""savior_id"":41,""battle_type"":4,""resource_face_id"":41,""_id"":147,""win_camera_motion_id"":16,""supporter"":false,""awake_effect_id"":33,""prisoner"":0,""dress_mst"":{""dress_name"":""ソードクラッシャー"",""class"":5,""fire_resistance"":0,""battle_type"":4,""ref"":0,""_id"":31,""dark_resistance"":0,""dress_id"":31,""ice_resistance"":0,""resource_version"":1,""thunder_resistance"":0,""def_addition"":230,""earth_resistance"":0,""checkkey"":{""dress_id"":31,""_id"":31,""ref"":0},""dress_type"":5,""effect_data"":{""1"":{""effect"":28,""idx"":1},
""2"":{""effect"":0,""idx"":2}},""shine_resistance"":0},""accessory_data"":{},""resource_hair_id"":41,""savior_name"":""ファイ"",""level"":3,""member_type"":1,""disp_order"":1,""str"":19,""class"":5,""favorite"":0}},

,""2"":{""savior_structure"":{
""resource_head_id"":40,""madness_resistance"":0,""int"":11,""unit_id"":396,""finisher_id"":49,""exp_bonus"":0,""prison_release_time"":0,""impair"":0,""atk"":338,""mnd"":9,""win_motion_gorgeous_id"":3,""diathesis_type"":4,""weapon_id"":49,""vit"":19,""curse_resistance"":0,""face_motion_id"":null,""def"":298,""age"":14,""status_resistance"":0,""ref"":0,""user_savior_id"":12185,""savior_mst"":{""str"":13,""win_motion_salutation_id"":3,""resource_head_id"":40,""madness_resistance"":0,""awake_count"":2,""savior_name_yomi"":""ミュウ"",""resource_uniform_body_id"":20,""exp_bonus"":0,""resource_version"":3,""birthday"":""7月7日"",""curse_resistance"":0,""mnd"":9,""win_motion_gorgeous_id"":3,""cv"":""CV鈴木花子（ユニットA）"",""awake_max_level1"":90,""awake_max_level2"":99,""weapon_id"":49,""vit"":16,""int"":10,""agl"":7,""price"":4000,""status_resistance"":0,""con"":10,""age"":14,""palsy_resistance"":0,""dex"":5,""persona_data"":{""1"":{""persona"":14,""idx"":1},
""2"":{""persona"":0,""idx"":2},
""3"":{""persona"":0,""idx"":3}},
""dress_id"":30,""savior_name"":""ミュウ"",""move_effect_id"":28,""personality"":""マイペース"",""mixable"":1,""hurt_resistance"":0,""height"":""153cm"",""sellable"":1,""savior_id"":40,""resource_face_id"":40,""resource_battle_body_id"":290,""win_camera_motion_id"":16,""blood"":""B型"",""awake_effect_id"":33,""win_motion_briskness_id"":3,""three_size"":""77/56/80"",""resource_hair_id"":40,""skill_data"":{""1"":{""skill"":129,""idx"":1},
""2"":{""skill"":0,""idx"":2}},
""dictionary_no"":31,""unit_id"":396,""class"":5,""max_level"":80,""age_type"":2},""con"":10,""governance"":0,""palsy_resistance"":0,""dex"":5,""agl"":10,""move_effect_id"":28,""dress_id"":30,""skill_data"":{""1"":{""skill_id"":14,""skill_type"":1,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""バトル中、全属性の耐性を上昇させる"",""passive_skill_id"":14,""proc_data"":{""1"":{""work_terms"":0,""proc_param"":""1@1@1@0@0@0"",""proc_type"":106}},""passive_skill_name"":""マイペース""}},""2"":{""skill_id"":26,""skill_type"":2,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""バトル中、低確率で敵のDEFを無視した攻撃が可能になる"",""passive_skill_id"":26,""proc_data"":{""1"":{""work_terms"":0,""proc_param"":""3000"",""proc_type"":114}},""passive_skill_name"":""油断大敵""}},""3"":{""skill_id"":142,""active_skill_mst"":{""active_skill_name"":""タップファーカイト"",""ap"":25,""active_skill_id"":133,""effect_range"":2,""skill_type"":3,""resource_version"":1,""message"":""タップファーカイト"",""proc_data"":{""1"":{""proc_turn"":2,""proc_param"":""2@0@0@10000"",""proc_type"":125}},""attack_count"":1,""description"":""味方全体のATKを大幅に上昇させる"",""effect_target"":3},""skill_type"":4,""idx"":1},""4"":{""skill_id"":143,""active_skill_mst"":{""active_skill_name"":""メテオール"",""ap"":30,""active_skill_id"":3,""effect_range"":2,""skill_type"":3,""resource_version"":1,""message"":""メテオール"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""2000@2000"",""proc_type"":203},""2"":{""proc_turn"":1,""proc_param"":""190@0@0@0@0@0@0"",""proc_type"":210}},""attack_count"":1,""description"":""敵全体に中ダメージを与え、味方全体のSDゲージを上昇させる"",""effect_target"":3},""skill_type"":5,""idx"":1}},""hp"":774,""ap"":130,""exp"":262,""hurt_resistance"":0,""awake"":0,""resource_battle_body_id"":290,""savior_id"":40,""battle_type"":2,""resource_face_id"":40,""_id"":704,""win_camera_motion_id"":16,""supporter"":false,""awake_effect_id"":33,""prisoner"":0,""dress_mst"":{""dress_name"":""セクシードレス"",""class"":5,""fire_resistance"":0,""battle_type"":2,""ref"":0,""_id"":30,""dark_resistance"":0,""dress_id"":30,""ice_resistance"":0,""resource_version"":1,""thunder_resistance"":0,""def_addition"":150,""earth_resistance"":0,""checkkey"":{""dress_id"":30,""_id"":30,""ref"":0},""dress_type"":6,""effect_data"":{""1"":{""effect"":26,""idx"":1},
""2"":{""effect"":0,""idx"":2}},""shine_resistance"":0},""accessory_data"":{},""resource_hair_id"":40,""savior_name"":""ミュウ"",""level"":3,""member_type"":2,""disp_order"":2,""str"":13,""class"":5,""favorite"":0}},

""3"":{""savior_structure"":{
""resource_head_id"":37,""madness_resistance"":0,""int"":10,""unit_id"":392,""finisher_id"":48,""exp_bonus"":0,""prison_release_time"":0,""impair"":0,""atk"":297,""mnd"":9,""win_motion_gorgeous_id"":1,""diathesis_type"":3,""weapon_id"":48,""vit"":14,""curse_resistance"":0,""face_motion_id"":null,""def"":404,""age"":16,""status_resistance"":0,""ref"":0,""user_savior_id"":12181,""savior_mst"":{""str"":11,""win_motion_salutation_id"":1,""resource_head_id"":37,""madness_resistance"":0,""awake_count"":2,""savior_name_yomi"":""アイン"",""resource_uniform_body_id"":30,""exp_bonus"":0,""resource_version"":3,""birthday"":""11月4日"",""curse_resistance"":0,""mnd"":9,""win_motion_gorgeous_id"":1,""cv"":""CV高橋花子（ユニットB）"",""awake_max_level1"":90,""awake_max_level2"":99,""weapon_id"":48,""vit"":11,""int"":10,""agl"":8,""price"":4000,""status_resistance"":0,""con"":16,""age"":16,""palsy_resistance"":0,""dex"":5,""persona_data"":{""1"":{""persona"":1,""idx"":1},
""2"":{""persona"":0,""idx"":2},
""3"":{""persona"":0,""idx"":3}},
""dress_id"":28,""savior_name"":""アイン"",""move_effect_id"":28,""personality"":""元気"",""mixable"":1,""hurt_resistance"":0,""height"":""158cm"",""sellable"":1,""savior_id"":37,""resource_face_id"":37,""resource_battle_body_id"":75,""win_camera_motion_id"":16,""blood"":""A型"",""awake_effect_id"":33,""win_motion_briskness_id"":1,""three_size"":""80/55/78"",""resource_hair_id"":37,""skill_data"":{""1"":{""skill"":128,""idx"":1},
""2"":{""skill"":0,""idx"":2}},
""dictionary_no"":30,""unit_id"":392,""class"":5,""max_level"":80,""age_type"":1},""con"":19,""governance"":0,""palsy_resistance"":0,""dex"":5,""agl"":9,""move_effect_id"":28,""dress_id"":28,""skill_data"":{""1"":{""skill_id"":1,""skill_type"":1,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""行動開始時、SDゲージを上昇させる"",""passive_skill_id"":1,""proc_data"":{""1"":{""work_terms"":9,""proc_param"":""1500@1500"",""proc_type"":203}},""passive_skill_name"":""元気""}},""2"":{""skill_id"":25,""skill_type"":2,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""バトル中、DEFを30%上昇させる"",""passive_skill_id"":25,""proc_data"":{""1"":{""work_terms"":0,""proc_param"":""0@0@30@0@0@0@0@0"",""proc_type"":101}},""passive_skill_name"":""重力防壁""}},""3"":{""skill_id"":13,""active_skill_mst"":{""active_skill_name"":""ラリアットスラッシュ"",""ap"":35,""active_skill_id"":132,""effect_range"":1,""skill_type"":1,""resource_version"":1,""message"":""ラリアットスラッシュ"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""230@0@0@0@0@0@0"",""proc_type"":210}},""attack_count"":1,""description"":""敵単体に大ダメージを与える"",""effect_target"":1},""skill_type"":4,""idx"":1},""4"":{""skill_id"":128,""active_skill_mst"":{""active_skill_name"":""ネバーギブアップ"",""ap"":25,""active_skill_id"":128,""effect_range"":2,""skill_type"":2,""resource_version"":1,""message"":""ネバーギブアップ"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""5000@5000"",""proc_type"":201}},""attack_count"":1,""description"":""味方全体のLPを中回復する"",""effect_target"":3},""skill_type"":5,""idx"":1}},""hp"":646,""ap"":127,""exp"":262,""hurt_resistance"":0,""awake"":0,""resource_battle_body_id"":75,""savior_id"":37,""battle_type"":1,""resource_face_id"":37,""_id"":473,""win_camera_motion_id"":16,""supporter"":false,""awake_effect_id"":33,""prisoner"":0,""dress_mst"":{""dress_name"":""グラビティメイル"",""class"":5,""fire_resistance"":0,""battle_type"":1,""ref"":0,""_id"":26,""dark_resistance"":0,""dress_id"":28,""ice_resistance"":0,""resource_version"":1,""thunder_resistance"":0,""def_addition"":210,""earth_resistance"":0,""checkkey"":{""dress_id"":28,""_id"":26,""ref"":0},""dress_type"":1,""effect_data"":{""1"":{""effect"":25,""idx"":1},
""2"":{""effect"":0,""idx"":2}},""shine_resistance"":0},""accessory_data"":{},""resource_hair_id"":37,""savior_name"":""アイン"",""level"":3,""member_type"":2,""disp_order"":3,""str"":11,""class"":5,""favorite"":0}},

""4"":{""savior_structure"":{
""resource_head_id"":20,""madness_resistance"":0,""int"":11,""unit_id"":388,""finisher_id"":50,""exp_bonus"":0,""prison_release_time"":0,""impair"":0,""atk"":312,""mnd"":17,""win_motion_gorgeous_id"":2,""diathesis_type"":1,""weapon_id"":50,""vit"":12,""curse_resistance"":0,""face_motion_id"":null,""def"":298,""age"":16,""status_resistance"":0,""ref"":0,""user_savior_id"":12177,""savior_mst"":{""str"":10,""win_motion_salutation_id"":2,""resource_head_id"":20,""madness_resistance"":0,""awake_count"":2,""savior_name_yomi"":""グレイス"",""resource_uniform_body_id"":15,""exp_bonus"":0,""resource_version"":3,""birthday"":""8月29日"",""curse_resistance"":0,""mnd"":16,""win_motion_gorgeous_id"":2,""cv"":""CV田中花子（ユニットB）"",""awake_max_level1"":90,""awake_max_level2"":99,""weapon_id"":50,""vit"":11,""int"":10,""agl"":9,""price"":4000,""status_resistance"":0,""con"":9,""age"":16,""palsy_resistance"":0,""dex"":5,""persona_data"":{""1"":{""persona"":4,""idx"":1},
""2"":{""persona"":0,""idx"":2},
""3"":{""persona"":0,""idx"":3}},
""dress_id"":29,""savior_name"":""グレイス"",""move_effect_id"":28,""personality"":""平穏"",""mixable"":1,""hurt_resistance"":0,""height"":""161cm"",""sellable"":1,""savior_id"":20,""resource_face_id"":20,""resource_battle_body_id"":150,""win_camera_motion_id"":16,""blood"":""B型"",""awake_effect_id"":33,""win_motion_briskness_id"":2,""three_size"":""91/61/85"",""resource_hair_id"":20,""skill_data"":{""1"":{""skill"":130,""idx"":1},
""2"":{""skill"":0,""idx"":2}},
""dictionary_no"":29,""unit_id"":388,""class"":5,""max_level"":80,""age_type"":1},""con"":10,""governance"":0,""palsy_resistance"":0,""dex"":6,""agl"":10,""move_effect_id"":28,""dress_id"":29,""skill_data"":{""1"":{""skill_id"":4,""skill_type"":1,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""バトル中、回復スキルの効果を上昇させる"",""passive_skill_id"":4,""proc_data"":{""1"":{""work_terms"":0,""proc_param"":""4000@10000"",""proc_type"":224}},""passive_skill_name"":""平穏""}},""2"":{""skill_id"":27,""skill_type"":2,""idx"":1,""passive_skill_mst"":{""resource_version"":1,""description"":""行動開始時、SPDを低確率で大幅に上昇させる"",""passive_skill_id"":27,""proc_data"":{""1"":{""work_terms"":9,""proc_param"":""0@0@2@2500"",""proc_type"":125}},""passive_skill_name"":""ルールメイク""}},""3"":{""skill_id"":134,""active_skill_mst"":{""active_skill_name"":""エヴェリーナ"",""ap"":35,""active_skill_id"":134,""effect_range"":2,""skill_type"":2,""resource_version"":1,""message"":""エヴェリーナ"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""2500@2500"",""proc_type"":201},""2"":{""proc_turn"":1,""proc_param"":""2000@2000"",""proc_type"":203}},""attack_count"":1,""description"":""味方全体のLPを小回復し、SDゲージを上昇させる"",""effect_target"":3},""skill_type"":4,""idx"":1},""4"":{""skill_id"":130,""active_skill_mst"":{""active_skill_name"":""バルダサーレ"",""ap"":25,""active_skill_id"":130,""effect_range"":1,""skill_type"":1,""resource_version"":1,""message"":""バルダサーレ"",""proc_data"":{""1"":{""proc_turn"":1,""proc_param"":""0@-2@0@10000"",""proc_type"":125},""2"":{""proc_turn"":1,""proc_param"":""290@0@0@0@0@0@0"",""proc_type"":210}},""attack_count"":1,""description"":""敵単体に超大ダメージを与えるが、自身のDEFを大幅に低下させる"",""effect_target"":5},""skill_type"":5,""idx"":1}},""hp"":651,""ap"":212,""exp"":262,""hurt_resistance"":0,""awake"":0,""resource_battle_body_id"":150,""savior_id"":20,""battle_type"":3,""resource_face_id"":20,""_id"":76,""win_camera_motion_id"":16,""supporter"":false,""awake_effect_id"":33,""prisoner"":0,""dress_mst"":{""dress_name"":""ルールメイカー"",""class"":5,""fire_resistance"":0,""battle_type"":3,""ref"":0,""_id"":27,""dark_resistance"":0,""dress_id"":29,""ice_resistance"":0,""resource_version"":1,""thunder_resistance"":0,""def_addition"":120,""earth_resistance"":0,""checkkey"":{""dress_id"":29,""_id"":27,""ref"":0},""dress_type"":2,""effect_data"":{""1"":{""effect"":27,""idx"":1},
""2"":{""effect"":0,""idx"":2}},""shine_resistance"":0},""accessory_data"":{},""resource_hair_id"":20,""savior_name"":""グレイス"",""level"":3,""member_type"":2,""disp_order"":4,""str"":11,""class"":5,""favorite"":0}}
					}");

			// Party entries are read by keys "1" to "n", so the keys must be consecutive.
			for( int idx = 0; idx < savior_struct.Count; idx++ ){
			
				Hashtable team1 = (Hashtable)savior_struct[(idx + 1).ToString()];
				GameManager.savior_data.Add((Hashtable)team1["savior_structure"]);
			}
			
			//アイテムをてきとーに持っておく
			GameManager.item_data = new List<Hashtable>();
			
			// Owned items; Start copies these counts into itemNum.
			Hashtable item_lists = Json.Decode(@"{
""1"":{""item_data"":{""item_id"":1,""num"":1}},
""2"":{""item_data"":{""item_id"":11,""num"":5}},
""3"":{""item_data"":{""item_id"":12,""num"":10}}
				}");
			for( int idx = 0; idx < item_lists.Count; idx++ ){
			
				Hashtable item_list = (Hashtable)item_lists[(idx + 1).ToString()];
				GameManager.item_data.Add((Hashtable)item_list["item_data"]);
			}
			
			// The quest id is fixed here and Start uses it for its quest_mst query, so a matching
			// row must exist.
			GameManager.quest_id = 110028;
			//battleDataに直接さわるので展開する
			battleData = (Hashtable)((Hashtable)GameManager.quest_data["battle_data"]).Clone();
			// battleData is a shallow clone, so waveData and the other per-wave tables are still
			// shared with quest_data.
			waveData = (Hashtable)battleData[wave.ToString()];

			
			//オプションもてきとーにいれとくか
			GameManager.volume_bgm = 100;
			GameManager.volume_se = 100;
			GameManager.volume_voice = 100;
			
			// Other options are set directly on GameManager so the setting panel starts from known
			// values.
			GameManager.battle_effect = 1;

			GameManager.now_act = 19;
			GameManager.max_act = 20;
			GameManager.tutorialid =  9;
	}
	
	/// <summary>
	/// Counts down from 99: spd 40 gives 59.
	/// </summary>
	public int GetCountValue(int spd)
	{
		return 99 - spd;
	}
	
	/// <summary>
	/// Applies one passive proc entry to a living unit and updates both the unit's fields and its
	/// master table. proc_param is split on '@' into positional values; empty positions are
	/// skipped.
	/// </summary>
	private void ProcessPassiveSkill(Hashtable tData, UnitBase unit)
	{
		if (!unit.exist || unit.hp <= 0)
		{
			return;
		}
		
		int tValue;
		float tStatus;
		Hashtable tRate;
		int tProcType = (int)tData["proc_type"];
		string[] tParams = null;
		if (tData["proc_param"] != null)
		{
			tParams = ((string)tData["proc_param"]).Split('@');
		}
		
		switch (tProcType)
		{
			// Type 101 raises stats by percentages, optionally only for one battle_type (0 means
			// all).
			case 101:
				if (!string.IsNullOrEmpty(tParams[0]))
				{
					int tBattleType = int.Parse(tParams[0]);
					if (tBattleType == 0 || unit.battle_type == tBattleType)
					{
						if (!string.IsNullOrEmpty(tParams[1]))
						{
							tValue = int.Parse(tParams[1]);
							if (tValue != 0)
							{
								tStatus = Convert.ToSingle(unit.master["atk"]);
								// Percent increase on the master value: atk 400 with 30 gives 400
								// + 400 × 30 / 100 = 520, and unit.atk is truncated to int.
								tStatus += tStatus * tValue / 100f;
								unit.master["atk"] = tStatus;
								unit.atk = (int)tStatus;
							}
						}
						if (!string.IsNullOrEmpty(tParams[2]))
						{
							tValue = int.Parse(tParams[2]);
							if (tValue != 0)
							{
								tStatus = Convert.ToSingle(unit.master["def"]);
								tStatus += tStatus * tValue / 100f;
								unit.master["def"] = tStatus;
								unit.def = (int)tStatus;
							}
						}
						if (!string.IsNullOrEmpty(tParams[3]))
						{
							tValue = int.Parse(tParams[3]);
							if (tValue != 0)
							{
								tStatus = Convert.ToSingle(unit.master["hp"]);
								tStatus += tStatus * tValue / 100f;
								unit.master["hp"] = tStatus;
								// HP and AP raises also refill the current value, so the unit
								// starts at its new maximum.
								unit.hp_Max = unit.hp = (int)tStatus;
							}
						}
						if (!string.IsNullOrEmpty(tParams[4]))
						{
							tValue = int.Parse(tParams[4]);
							if (tValue != 0)
							{
								tStatus = Convert.ToSingle(unit.master["ap"]);
								tStatus += tStatus * tValue / 100f;
								unit.master["ap"] = tStatus;
								unit.sp_Max = unit.sp = (int)tStatus;
							}
						}
						if (tParams.Length >= 6 && !string.IsNullOrEmpty(tParams[5]))
						{
							tValue = int.Parse(tParams[5]);
							if (tValue != 0)
							{
								unit.dex += tValue;
							}
						}
						if (tParams.Length >= 7 && !string.IsNullOrEmpty(tParams[6]))
						{
							tValue = int.Parse(tParams[6]);
							if (tValue != 0)
							{
								tStatus = Convert.ToSingle(unit.master["agl"]);
								tStatus += tStatus * tValue / 100f;
								unit.master["agl"] = tStatus;
								unit.agl = (int)tStatus;
							}
						}
					}
				}
				break;
				
			// Type 104 adds flat points to base stats and then recomputes HP, AP, ATK and DEF from
			// them, overwriting earlier values.
			case 104:
				if (!string.IsNullOrEmpty(tParams[0]))
				{
					unit.vitality += int.Parse(tParams[0]);
				}
				if (!string.IsNullOrEmpty(tParams[1]))
				{
					unit.mind += int.Parse(tParams[1]);
				}
				if (!string.IsNullOrEmpty(tParams[2]))
				{
					unit.strength += int.Parse(tParams[2]);
				}
				if (!string.IsNullOrEmpty(tParams[3]))
				{
					unit.con += int.Parse(tParams[3]);
				}
				if (!string.IsNullOrEmpty(tParams[4]))
				{
					unit.dexterity += int.Parse(tParams[4]);
				}
				if (!string.IsNullOrEmpty(tParams[5]))
				{
					unit.agility += int.Parse(tParams[5]);
				}
				if (!string.IsNullOrEmpty(tParams[6]))
				{
					unit.intelligence += int.Parse(tParams[6]);
				}
				
				// Half the level is used, so level 3 gives 1.5.
				float tLevel = (int)unit.master["level"] / 2f;
				
				// For level 3, vitality 11 and intelligence 10: (11 × 1.5 × 10.15 + 10 × 80) / 2 +
				// 11 × 10 = 593.7, so HP becomes 593.
				tStatus = (unit.vitality * tLevel * 10.15f + unit.intelligence * 80f) / 2f + unit.vitality * 10f;
				unit.hp_Max = unit.hp = (int)tStatus;
				unit.master["hp"] = tStatus;
				
				tStatus = (unit.mind * tLevel * 0.35f + unit.intelligence * 7f) / 2f + unit.mind * 10f;
				unit.sp_Max = unit.sp = (int)tStatus;
				unit.master["ap"] = tStatus;
				
				tStatus = (unit.strength * tLevel * 4.5f + unit.intelligence * 30f) / 2f + unit.strength * 10f;
				unit.atk = (int)tStatus;
				unit.master["atk"] = tStatus;
				
				tStatus = (unit.con * tLevel * 4.5f + unit.intelligence * 30f) / 2f + unit.con * 10f;
				unit.def = (int)tStatus;
				unit.master["def"] = tStatus;
				break;
				
			// Type 107 sets resistances outright rather than adding to them.
			case 107:
				if (!string.IsNullOrEmpty(tParams[0]))
				{
					unit.master["hurt_resistance"] = int.Parse(tParams[0]);
				}
				if (!string.IsNullOrEmpty(tParams[1]))
				{
					unit.master["madness_resistance"] = int.Parse(tParams[1]);
				}
				if (!string.IsNullOrEmpty(tParams[2]))
				{
					unit.master["palsy_resistance"] = int.Parse(tParams[2]);
				}
				if (!string.IsNullOrEmpty(tParams[3]))
				{
					unit.master["curse_resistance"] = int.Parse(tParams[3]);
				}
				if (!string.IsNullOrEmpty(tParams[4]))
				{
					unit.master["status_resistance"] = int.Parse(tParams[4]);
				}
				break;
				
			// Type 110 stores an exp bonus: the first parameter gives the multiplier (150 becomes
			// 1.5). The second, divided by 100, is compared with a roll from 0 to 100 in GetDrop,
			// so 3000 becomes 30 and succeeds about 30% of the time.
			case 110:
				tRate = new Hashtable();
				tRate["climb_rate"] = int.Parse(tParams[0]) / 100f;
				tRate["exec_rate"] = int.Parse(tParams[1]) / 100f;
				unit.master["get_exp_up"] = tRate;
				break;
				
			case 112:
				tRate = new Hashtable();
				tRate["climb_rate"] = int.Parse(tParams[0]) / 100f;
				tRate["exec_rate"] = int.Parse(tParams[1]) / 100f;
				unit.master["get_gold_up"] = tRate;
				break;
				
			// Type 206 stores status prevention values as given.
			case 206:
				if (!string.IsNullOrEmpty(tParams[0]))
				{
					unit.abnormalStatusPrevention = int.Parse(tParams[0]);
				}
				if (!string.IsNullOrEmpty(tParams[1]))
				{
					unit.abnormalStatusPreventionRate = int.Parse(tParams[1]);
				}
				break;
		}
	}
	
	/// <summary>
	/// Collects proc entries from each player's accessories and skill_type 1 and 2 passive skills,
	/// orders them so 104 runs before 101, and applies them.
	/// </summary>
	private void InitPassiveSkill()
	{
		DebugLog("InitPassiveSkill->");
		for (int i=0; i<unitPlayer.Count; i++)
		{
			List<Hashtable> tProcList = new List<Hashtable>();
			UnitPlayer tUnit = unitPlayer[i];
			
			// Accessories and skills are read by keys "1" to "n", so their keys must be
			// consecutive.
			if (tUnit.master["accessory_data"] != null)
			{
				Hashtable tAccessories = (Hashtable)tUnit.master["accessory_data"];
				for (int j=0; j<tAccessories.Count; j++)
				{
					Hashtable tAccessory = (Hashtable)tAccessories[(j + 1).ToString()];
					List<object> tProcData = (List<object>)tAccessory["proc_data"];
					if (tProcData != null && tProcData.Count > 0)
					{
						for (int k=0; k<tProcData.Count; k++)
						{
							tProcList.Add((Hashtable)tProcData[k]);
						}
					}
				}
			}
			
			if (tUnit.master["skill_data"] != null)
			{
				Hashtable tSkills = (Hashtable)tUnit.master["skill_data"];
				for (int j=0; j<tSkills.Count; j++)
				{
					Hashtable tSkill = (Hashtable)tSkills[(j + 1).ToString()];
					int tSkillType = (int)tSkill["skill_type"];
					// A skill id with no passive master row makes the whole method return, so
					// later players get no passive skills applied.
					if (tSkillType == 1 || tSkillType == 2)
					{
						int tSkillId = (int)tSkill["skill_id"];
						List<Hashtable> tSql = GameManager.GetSql("passive_skill_mst", "passive_skill_id=" + tSkillId);
						if (tSql == null || (tSql != null && tSql.Count == 0))
						{
							return;
						}
						for (int k=0; k<tSql.Count; k++)
						{
							List<object> tProcData = (List<object>)tSql[k]["proc_data"];
							if (tProcData != null && tProcData.Count > 0)
							{
								for (int l=0; l<tProcData.Count; l++)
								{
									tProcList.Add((Hashtable)tProcData[l]);
								}
							}
						}
					}
				}
			}
			
			//101は104より後に処理する
			int tFirstRate = -1;
			int tLastBase = -1;
			// Swaps an earlier 101 with a later 104 so percentage boosts are applied after the
			// recomputation that would overwrite them. For [101, 107, 104], reaching index 2 swaps
			// indices 0 and 2 to give [104, 107, 101], then looks for the next 101 after the moved
			// 104.
			for (int j=0; j<tProcList.Count; j++)
			{
				int tProcType = (int)tProcList[j]["proc_type"];
				if (tProcType == 101)
				{
					if (tFirstRate == -1 || tFirstRate > j)
					{
						tFirstRate = j;
					}
				}
				else if (tProcType == 104 && tLastBase < j)
				{
					tLastBase = j;
				}
				
				// After a swap, tLastBase points to the slot of the moved 104, and the search
				// picks the next 101 after it as the new candidate.
				if (tFirstRate > -1 && tFirstRate < tLastBase)
				{
					Hashtable tTemp = tProcList[tFirstRate];
					tProcList[tFirstRate] = tProcList[tLastBase];
					tProcList[tLastBase] = tTemp;
					tLastBase = tFirstRate;
					for (int k=tLastBase+1; k<tProcList.Count; k++)
					{
						if ((int)tProcList[k]["proc_type"] == 101)
						{
							tFirstRate = k;
							break;
						}
					}
				}
			}
			
			// Applied in list order, so the reordering decides which stat changes build on which.
			for (int j=0; j<tProcList.Count; j++)
			{
				ProcessPassiveSkill(tProcList[j], tUnit);
			}
		}
		DebugLog("<-InitPassiveSkill");
	}
	
	/// <summary>
	/// Copies changed slider and toggle values into GameManager, applying BGM, SE and voice
	/// volumes. It returns when nothing changed and otherwise sends the full settings set to the
	/// server.
	/// </summary>
	public IEnumerator UpdateSetting()
	{
		Debug.Log("*** UpdateSetting ***");
		
		bool dirtyFlag = false;
		Hashtable data = new Hashtable();
		
		if (volume_bgm != GameManager.volume_bgm)
		{
			GameManager.volume_bgm = volume_bgm;
			GameManager.BGM_Volume = GameManager.volume_bgm;
			dirtyFlag = true;
		}
		if (volume_se != GameManager.volume_se)
		{
			GameManager.volume_se = volume_se;
			GameManager.SE_Volume = GameManager.volume_se;
			dirtyFlag = true;
		}
		if (volume_voice != GameManager.volume_voice)
		{
			GameManager.volume_voice = volume_voice;
			GameManager.Voice_Volume = GameManager.volume_voice;
			dirtyFlag = true;
		}
		if (battle_effect != GameManager.battle_effect)
		{
			GameManager.battle_effect = battle_effect;
			dirtyFlag = true;
		}
		
		if (!dirtyFlag)
		{
			yield break;
		}
		
		// No request is sent when quest_data has a DUMMY_DATA entry set to false, as the data from
		// debugStartQuest does; when the key is absent the settings are sent.
		if (GameManager.quest_data["DUMMY_DATA"] != null && !(bool)GameManager.quest_data["DUMMY_DATA"])
		{
			yield break;
		}
		
		// The server receives every option, not only the changed ones.
		data["bgm"] = GameManager.volume_bgm;
		data["se"] = GameManager.volume_se;
		data["voice"] = GameManager.volume_voice;
		data["text_speed"] = GameManager.text_speed;
		data["quality_3d"] = GameManager.quality_3d;
		data["quality_animation"] = GameManager.quality_animation;
		data["push_notification"] = GameManager.push_notification;
		data["play_movie"] = GameManager.play_movie;
		data["auto_battle"] = GameManager.auto_battle;
		data["battle_effect"] = GameManager.battle_effect;
		
		// The response is only logged unless it fails, which opens the error page.
		GameManager.Ajax("update_setting", data, delegate(Hashtable req, Hashtable res){
			MonoBehaviour.print("update_setting=" + Json.Encode(res));
			Debug.Log("update_setting:#00:status=" + res["status"] + ", success=" + res["success"]);
			if (!((int)res["status"] == 200 && (bool)res["success"]))
			{
				ErorrDialogPage(res);
			}
		});
		
		yield return null;
	}
	
	public int GetAttackCountPlayer()
	{
		int count = 1;
		return count;
	}
	
	public int GetAttackCountEnemy()
	{
		int count = 1;
		return count;
	}
	
	/// <summary>
	/// For active_skill_mst and passive_skill_mst this returns built-in rows when the where clause
	/// is "key=value" with an int value that matches a row, such as "passive_skill_id=36".
	/// Otherwise, or with no where clause, it falls back to GameManager.GetSql.
	/// </summary>
	public List<Hashtable> GetSqlForDebug(string table, string where = null)
	{
		if (where != null)
		{
			List<Hashtable> tList = new List<Hashtable>();
			if (table == "active_skill_mst")
			{
				Hashtable tSkill = Json.Decode(@"{
	""active_skill_id"":1,
	""active_skill_name"":""麻痺撃B"",
	""skill_type"":1,
	""ap"":5,
	""effect_range"":1,
	""message"":""すきるだー"",
	""proc_data"":[
		{
			""proc_type"":211,
			""proc_turn"":1,
			""proc_param"":""100@1@1@1@1@1@1""
		},
		{
			""proc_type"":101,
			""proc_turn"":1,
			""proc_param"":""100@1@1@1@1@1@1""
		}
	],
	""attack_count"":1,
	""wait"":100,
	""description"":""麻痺効果を付与した攻撃(中)"",
	""effect_target"":1
}");
				tList.Add(tSkill);
				tSkill = Json.Decode(@"{
	""active_skill_id"":2,
	""active_skill_name"":""麻痺撃B"",
	""skill_type"":1,
	""ap"":5,
	""effect_range"":1,
	""message"":""すきるだー"",
	""proc_data"":[
		{
			""proc_turn"":1,
			""proc_param"":""100@1@1@1@1@1@1"",
			""proc_type"":211
		}
	],
	""attack_count"":1,
	""wait"":100,
	""description"":""麻痺効果を付与した攻撃(中)"",
	""effect_target"":1
}");
				tList.Add(tSkill);
			}
			else if (table == "passive_skill_mst")
			{
				Hashtable tSkill = Json.Decode(@"{
""passive_skill_id"":36,
""description"":""一定確率(5％程度？)で自身へのダメージ半減"",
""proc_data"":[
	{
		""proc_type"":108,
		""work_terms"":0,
		""proc_param"":""50@5""
	}
],
""passive_skill_name"":""幸運""
					}");
				tList.Add(tSkill);
			}
			
			// Splits "key=value" on '=' and trims both sides; the value must parse as an int.
			string[] tWhere = where.Split('=');
			for (int i=0; i<tList.Count; i++)
			{
				Hashtable tRow = tList[i];
				string tKey = tWhere[0].Trim();
				string tValue = tWhere[1].Trim();
				if (tRow[tKey] != null && (int)tRow[tKey] == int.Parse(tValue))
				{
					List<Hashtable> tResult = new List<Hashtable>();
					tResult.Add(tRow);
					return tResult;
				}
			}
		}
		return GameManager.GetSql(table, where);
	}
	
	/// <summary>
	/// Returns the saviorId of the first living player with member_type 1, or -1 when none is left.
	/// </summary>
	public int GetLeaderID()
	{
		for (int i=0; i<mUnitPlayer.Count; i++)
		{
			if (mUnitPlayer[i].exist && mUnitPlayer[i].hp > 0 && mUnitPlayer[i].member_type == 1)
			{
				return mUnitPlayer[i].saviorId;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Ids 121 to 126 fill {target} and ids 127 to 129 fill {source}; any other id, or an empty
	/// message, leaves s unchanged. A new line is appended to an existing message with a line
	/// break.
	/// </summary>
	public string MakeStatusMessage(string s, int id, string name)
	{
		string tMessage = null;
		if (id >= 121 && id <= 126)
		{
			tMessage = GetBattleMessage(id, "{target}", name);
		}
		else if (id >= 127 && id <= 129)
		{
			tMessage = GetBattleMessage(id, "{source}", name);
		}
		
		if (!string.IsNullOrEmpty(tMessage))
		{
			if (string.IsNullOrEmpty(s))
			{
				s = tMessage;
			}
			else
			{
				s = s + "\n" + tMessage;
			}
		}
		return s;
	}
	
	/// <summary>
	/// Names the enemy's drop by its drop type, shows a drop message, then adds exp and gold to the
	/// battle totals, each possibly raised by the acting unit's bonus.
	/// </summary>
	public IEnumerator GetDrop(UnitEnemy enemy)
	{
		string item = string.Empty;
		string s = string.Empty;
		
		if (enemy.master["drop_data_type"] != null)
		{
			int drop_data_type = (int)enemy.master["drop_data_type"];
			int drop_data_id = (int)enemy.master["drop_data_id"];
			List<Hashtable> lh;
			// Each type reads its name from its own master table; type 8 uses a fixed name, and
			// other types give no name, so no drop message is shown.
			switch (drop_data_type)
			{
				case 1:
					lh = GameManager.GetSql("savior_mst", "unit_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["savior_name"];
					}
					break;
				case 2:
					lh = GameManager.GetSql("item_mst", "item_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["item_name"];
					}
					break;
				case 3:
					lh = GameManager.GetSql("mix_material_mst", "mix_material_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["mix_material_name"];
					}
					break;
				case 4:
					lh = GameManager.GetSql("awake_material_mst", "awake_material_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["awake_material_name"];
					}
					break;
				case 5:
					lh = GameManager.GetSql("summon_material_mst", "summon_material_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["summon_material_name"];
					}
					break;
				case 6:
					lh = GameManager.GetSql("accessory_mst", "accessory_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["accessory_name"];
					}
					break;
				case 8:
					item = "ダイヤ";
					break;
				case 9:
					lh = GameManager.GetSql("bgm_mst", "bgm_id=" + drop_data_id);
					if (lh != null && lh.Count > 0)
					{
						item = (string)lh[0]["bgm_name"];
					}
					break;
			}
		}
		
		int pcs = 0;
		if (enemy.master["drop_data_num"] != null)
		{
			pcs = (int)enemy.master["drop_data_num"];
		}
		
		// The drop counter and message appear only when the count is positive and a name was
		// found.
		if (pcs > 0 && !string.IsNullOrEmpty(item))
		{
			uiButtonDrop.dropCount.value += pcs;
			s = GetBattleMessage(133, "{item}", item, "{pcs}", ToLarge(pcs));
			uiWindowMessage.PlayAdd(s, 0.0f);
			yield return new WaitForSeconds(0.5f);
		}
		
		// The bonus comes from unit[turn], the acting unit. With climb_rate 1.5, 15 exp becomes 22
		// when the roll is below exec_rate.
		int exp = enemy.exp;
		if (unit[turn].master["get_exp_up"] != null)
		{
			Hashtable ht = (Hashtable)unit[turn].master["get_exp_up"];
			if (GetRandom(0f, 100f) < (float)ht["exec_rate"])
			{
				exp = (int)(exp * (float)ht["climb_rate"]);
			}
		}
		dropExp += exp;
		
		int gold = enemy.gold;
		if (unit[turn].master["get_gold_up"] != null)
		{
			Hashtable ht = (Hashtable)unit[turn].master["get_gold_up"];
			if (GetRandom(0f, 100f) < (float)ht["exec_rate"])
			{
				gold = (int)(gold * (float)ht["climb_rate"]);
			}
		}
		dropGold += gold;
		
		yield return null;
	}
	
	/// <summary>
	/// Adds percent to a 0 to 1 gauge and clamps it: 0.8 plus 30 gives 1.0 and plays the full-gauge
	/// sound once. A full gauge is left alone, so the sound does not repeat.
	/// </summary>
	public void RaiseFinisherGauge(UnitPlayer player, int percent = 10)
	{
		if (player.finisherGauge >= 1f)
		{
			return;
		}
		
		player.finisherGauge += percent / 100f;
		if (player.finisherGauge >= 1f)
		{
			player.finisherGauge = 1f;
			PlaySe(Se.FinisherGaugeFull);
		}
		mUIWindowPlayer[player.number].finisherGauge = player.finisherGauge;
	}
	
}

}
