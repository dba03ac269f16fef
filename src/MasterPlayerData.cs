/*
 * Builds one record per entry in GameManager.savior_data and stores the records in the static
 * table, keyed by user_savior_id. Load sorts the rows by disp_order, copies stats and ids from
 * each row, then calls SetPath on each new record. SetPath runs further GameManager.GetSql lookups
 * that turn resource, motion, weapon and effect ids into file and camera names. The path, effect
 * and camera properties only return what SetPath stored, so they are null before Load has run and
 * stay null when a lookup finds no row.
 */
using System.Collections;
using System.Collections.Generic;

public class MasterPlayerData : MasterDataBase
{
    public int                  id;
    public string               name;
    public int                  strength;       // 力
    public int                  vitality;       // 体力
    public int                  intelligence;   // 知力
    public int                  mind;           // 精神力
    public int                  dexterity;      // 器用
    public int                  agility;        // 敏捷
    public int                  hp;
    public int                  sp;
    public int                  atk;
    public int                  def;
    public int                  con;
    public int                  battle_type;
    public int                  shape;
    /// <summary>
    /// The row's "skill_data" Hashtable, kept as it is.
    /// </summary>
    public Hashtable            skill;
    /// <summary>
    /// The whole source row; SetPath reads every resource id from it, so it must be assigned before
    /// SetPath runs.
    /// </summary>
    public Hashtable            initprm;
    private bool playerOverLimit = true;

    public int member_type;
    public int disp_order;


	/// <summary>
	/// Holds the same row object as initprm.
	/// </summary>
	public Hashtable master;


    public string bodyPath      { get{return mBodyPath;} }
    public string facePath      { get{return mFacePath;} }
    public string faceTextPath  { get{return mFaceTexturePath;} }
    public string hairPath      { get{return mHairPath;} }
    public string weaponPath    { get{return mWeaponPath;} }
    public string animatorPath  { get{return mAnimatorPath;} }
    public string animatorFacePath  { get{return mAnimatorFacePath;} }

    public string effectAttack { get { return mEffectAttack; } }
    public string effectSkill { get { return mEffectSkill; } }
    public string awakeEffectPath { get { return mAwakeEffectPath; } }
    public string moveEffectPath { get { return mMoveEffectPath; } }
    public string effectFinisherHit { get { return mEffectFinisherHit; } }
    public string effectAttackShoot { get { return mEffectAttackShoot; } }
    public string effectSkillActivePath { get { return mEffectSkillActivePath; } }
    public string effectSkillAssistPath { get { return mEffectSkillAssistPath; } }
    public string effectSkillRestorePath { get { return mEffectSkillRestorePath; } }
    public string effectSkillAttackPath { get { return mEffectSkillAttackPath; } }
    public string effectFinisher1Path { get { return mEffectFinisher1Path; } }
    public string effectFinisher2Path { get { return mEffectFinisher2Path; } }

    public string cameraSkillPath { get { return mCameraSkillPath; } }
    public string cameraSkill2Path { get { return mCameraSkill2Path; } }
    public string cameraFinisher1Path { get { return mCameraFinisher1Path; } }
    public string cameraFinisher2Path { get { return mCameraFinisher2Path; } }


    /// <summary>
    /// Taken from the last two characters of the animator path; see the end of SetPath.
    /// </summary>
    public int voiceWeaponId { get { return mVoiceWeaponId; } }

    /// <summary>
    /// The raw savior_id; shape holds the same value minus one.
    /// </summary>
    public int saviorId;

    string  mBodyPath;
    string  mFacePath;
    string mFaceTexturePath;
    string  mHairPath;
    string  mWeaponPath;
    string  mAnimatorPath;
    string  mAnimatorFacePath;
    string mWinCameraPath;
    string mEffectAttack;
    string mEffectSkill;
    string mAwakeEffectPath;
    string mRarityId;
    string mMoveEffectPath;

    string mEffectFinisherHit;
    string mEffectAttackShoot;
    string mEffectSkillActivePath;
    string mEffectSkillAssistPath;
    string mEffectSkillRestorePath;
    string mEffectSkillAttackPath;
    string mEffectFinisher1Path;
    string mEffectFinisher2Path;

    string mCameraSkillPath;
    string mCameraSkill2Path;
    string mCameraFinisher1Path;
    string mCameraFinisher2Path;

    int mVoiceWeaponId;

    public static bool                                      hideEffect;
    /// <summary>
    /// Rebuilt by Load and keyed by user_savior_id.
    /// </summary>
    public static Dictionary<int, MasterPlayerData>			table;
    public static int[]										id_all = null;

    public static bool Load()
    {
        // Returns false without touching table, so a previously loaded table stays in place.
        if( GameManager.savior_data == null ) return false;

        List<Hashtable> datas = GameManager.savior_data;
        // Sorts the shared GameManager list in place, so other readers of savior_data also see it
        // in disp_order order; every row needs an int "disp_order" or the unboxing cast throws.
        datas.Sort( ( Hashtable a, Hashtable b ) => { return (int)a["disp_order"] - (int)b["disp_order"]; } );

        MasterPlayerData.table = new Dictionary<int, MasterPlayerData>();

        for( int i = 0; i < datas.Count; i ++ )
        {
            Hashtable savior = datas[i];

            int user_savior_id = (int)savior["user_savior_id"];

            // When two rows share a user_savior_id, only the first one after sorting is kept.
            if( !table.ContainsKey( user_savior_id ) )
            {
                MasterPlayerData data = new MasterPlayerData();

                data.id                 = user_savior_id;
                data.initprm            = savior;
                data.name               = (string)savior["savior_name"];
                data.strength           = (int)savior["str"];
                data.vitality           = (int)savior["vit"];
                data.intelligence       = (int)savior["int"];
                data.mind               = (int)savior["mnd"];
                data.dexterity          = (int)savior["dex"];
                data.agility            = (int)savior["agl"];
                data.hp                 = (int)savior["hp"];
                // sp is read from the "ap" column.
                data.sp                 = (int)savior["ap"];
                data.atk                = (int)savior["atk"];
                data.def                = (int)savior["def"];
                data.con                = (int)savior["con"];
                data.battle_type        = (int)savior["battle_type"];
                // Zero-based, e.g. savior_id 1 gives shape 0.
                data.shape              = (int)savior["savior_id"] - 1;
                data.skill              = (Hashtable)savior["skill_data"];
                data.member_type        = (int)savior["member_type"];
                data.disp_order         = (int)savior["disp_order"];
                data.saviorId           = (int)savior["savior_id"];

				data.master = savior;

                // Must come after initprm is assigned, because SetPath reads its ids from there.
                data.SetPath();

                MasterPlayerData.table.Add( user_savior_id, data );
            }
        }

        MasterPlayerData.id_all = new int[MasterPlayerData.table.Count];
        MasterPlayerData.table.Keys.CopyTo( MasterPlayerData.id_all, 0 );

        return true;
    }

    /// <summary>
    /// Runs GameManager.GetSql on the given table and where clause and returns the "filename" of
    /// the first row, e.g. "effect_id = 12" on effect_mst yields that effect's file name. It
    /// returns null when the query returns null or no rows.
    /// </summary>
    string GetPath( string table, string where )
    {
        List<Hashtable> datas = GameManager.GetSql( table, where );
        if( datas != null && datas.Count > 0 )
        {
            return (string)datas[0]["filename"];
        }

        return null;
    }

    /// <summary>
    /// Fills the private path fields from ids in initprm, either through GetPath or by reading
    /// string columns directly.
    /// </summary>
    void SetPath()
    {
        // Each id is unboxed as an int and appended to the where clause, e.g.
        // resource_battle_body_id 7 gives "resource_id = 7".
        mBodyPath          = GetPath( "unit_resource_body_mst", "resource_id = " + (int)initprm["resource_battle_body_id"] );
        mHairPath          = GetPath( "unit_resource_hair_mst", "resource_id = " + (int)initprm["resource_hair_id"] );
        mFacePath          = GetPath( "unit_resource_head_mst", "resource_id = " + (int)initprm["resource_head_id"] );
        mFaceTexturePath   = GetPath( "unit_resource_face_mst", "resource_id = " + (int)initprm["resource_face_id"] );

        mWinCameraPath = GetPath( "common_motion_mst", "motion_id = " + (int)initprm["win_camera_motion_id"] );

        mMoveEffectPath = GetPath( "effect_mst", "effect_id = " + (int)initprm["move_effect_id"] );
        mAwakeEffectPath = GetPath( "effect_mst", "effect_id = " + (int)initprm["awake_effect_id"] );

        // Two-step lookup: the weapon_mst row supplies a resource_id, and that id selects the
        // weapon_resource_mst row that every field below reads from.
        List<Hashtable> wps = GameManager.GetSql( "weapon_mst", "weapon_id = " + (int)initprm["weapon_id"] );
        // An early return here or below leaves the weapon, animator, effect and camera paths null
        // and mVoiceWeaponId at 0, while the body, hair, face and move/awake paths above are
        // already set.
        if( wps == null || wps.Count <= 0 ) return;

        Hashtable wp = wps[0];

        List<Hashtable> datas = GameManager.GetSql( "weapon_resource_mst", "resource_id = " + (int)wp["resource_id"] );
        if( datas == null || datas.Count <= 0 ) return;

        Hashtable data = datas[0];

        // Model and motion names come straight from the resource row instead of going through
        // GetPath.
        mWeaponPath         = (string)data["model"];
        mAnimatorPath       = (string)data["motion"];
        mAnimatorFacePath   = (string)data["face_motion"];

        mEffectAttack         = GetPath( "effect_mst", "effect_id = " + (int)data["hit_effect_id"] );
       

        mEffectSkill          = GetPath( "effect_mst", "effect_id = " + (int)data["skill_attack_hit_effect_id"] );




        mEffectFinisherHit         = GetPath( "effect_mst", "effect_id = " + (int)data["finisher_hit_effect_id"] );
        mEffectAttackShoot         = GetPath( "effect_mst", "effect_id = " + (int)data["shoot_effect_id"] );

        mEffectSkillActivePath         = GetPath( "effect_mst", "effect_id = " + (int)data["skill_activate_effect_id"] );
        mEffectSkillAssistPath         = GetPath( "effect_mst", "effect_id = " + (int)data["skill_assist_effect_id"] );
        mEffectSkillRestorePath         = GetPath( "effect_mst", "effect_id = " + (int)data["skill_restore_effect_id"] );
        mEffectSkillAttackPath         = GetPath( "effect_mst", "effect_id = " + (int)data["skill_attack_effect_id"] );

        mEffectFinisher1Path         = GetPath( "effect_mst", "effect_id = " + (int)data["finisher_effect_id1"] );
        mEffectFinisher2Path         = GetPath( "effect_mst", "effect_id = " + (int)data["finisher_effect_id2"] );




        // Camera names are also plain strings on the resource row.
        mCameraSkillPath         = (string)data["skill_camera"];

        mCameraSkill2Path         = (string)data["skill_attack_camera"];
        mCameraFinisher1Path         = (string)data["finisher_camera1"];
        mCameraFinisher2Path         = (string)data["finisher_camera2"];

        // E.g. an animator path ending in "03" gives 3. A null path or one shorter than two
        // characters gives 0, and int.Parse throws FormatException when the last two characters
        // are not digits.
        mVoiceWeaponId = ( mAnimatorPath != null && mAnimatorPath.Length >= 2 ) ? int.Parse( mAnimatorPath.Substring( mAnimatorPath.Length - 2) ) : 0;
    }
}
