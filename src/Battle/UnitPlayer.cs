/*
 * Builds player-side battle units from master player data and copies unit lists field by field.
 * Set appends units to a caller's list, either for the first few ids of MasterPlayerData.id_all or
 * for the ids given, and each unit is made by SetData from its master entry. CopyTo returns a new
 * list of new units that carry over each source unit's values. The skill getters read the
 * "skill_data" table inside the unit's cloned master hashtable, whose entries are keyed "1", "2",
 * … up to its count. LoadPlayerSideOnlyImage is a coroutine that loads a slot sprite chosen by
 * unit number.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class UnitPlayer : UnitBase
	{
	  public Sprite slotImage = null;
		public Sprite finishImage = null;
		public string modelBodyPath;
		public string modelFacePath;
		public string textureFacePath;
		public string modelHairPath;
		public string modelWeaponPath;
		public bool isShoot = false;
		public string animatorPath;
		public string animatorFacePath;
		public string awakeEffectPath;
		public string moveEffectPath;
		public string cameraSkillPath;
		public string effectSkillPath;
		public string effectSkillActionPath;
		public string effectSkillAssistPath;
		public string effectSkillRestorePath;
		public string effectSkillAttack1Path;
		public string effectSkillAttack2Path;
		public string effectSkillAttackHitPath;
		public string cameraSkillAttackPath;
		public string cameraFinisher1Path;
		public string effectFinisher1Path;
		public string cameraFinisher2Path;
		public string effectFinisher2Path;
		public string effectFinisherHitPath;
		public string cameraWinPath;
		public int voiceWeaponId;
		public bool prisoner = false;
		public int dropout_wave = 0;
		/// <summary>
		/// SetData resets this to 0 for a new unit, and CopyTo carries the current value over.
		/// </summary>
		public float finisherGauge = 0;
		public int saviorId;
		public bool firstDamageEffect;

		//target move系追加パラメータ
		public int actionCursor = 0;

		/// <summary>
		/// These start values stay as they are after SetData, and CopyTo copies whatever the source
		/// unit holds.
		/// </summary>
		public float shootAngle = 8.0f;
		public string previousAction = "attack";
		public int previousTargetEnemy = -1;
		public int previousTargetPlayer = -1;

		//----------------------------------------------
		// 静的関数
		//----------------------------------------------
		public static void Set(ref List<UnitPlayer> rUnitList,params int[] tId)
		{
			// With no ids, up to four units are built from the start of id_all, fewer if id_all is
			// shorter. For example, an id_all of length 2 gives 2 units. The list is appended to
			// and never cleared.
			if(tId == null || tId.Length == 0)
			{ // 指定パラメータ無し
				// とりあえず４体分取る
				int count = 4;

				if(count > MasterPlayerData.id_all.Length)
				{
					count = MasterPlayerData.id_all.Length;
				}

				for(int i = 0;i < count;++i)
				{
					UnitPlayer tPlayer = SetData(MasterPlayerData.id_all[i]);
					rUnitList.Add(tPlayer);
				}
			}
			else
			{
				int count = tId.Length;

				for(int i = 0;i < count;++i)
				{
					// Ids missing from the master table give null and are skipped. For example,
					// Set(ref list, 3, 99), where 99 is absent, appends only the unit for id 3.
					UnitPlayer tPlayer = SetData(tId[i]);

					if(tPlayer != null)
					{
						rUnitList.Add(tPlayer);
					}
				}
			}

		} // end Set()


		public static UnitPlayer SetData(int tId)
		{
			// An unknown id returns null instead of a unit, so callers must check the result.
			if( !MasterPlayerData.table.ContainsKey(tId) )
			{
				return null;
			}

			MasterPlayerData item = MasterPlayerData.table[tId];
			UnitPlayer tPlayer = new UnitPlayer();

			tPlayer.name = item.name;
			tPlayer.strength = item.strength;
			tPlayer.vitality = item.vitality;
			tPlayer.intelligence = item.intelligence;
			tPlayer.mind = item.mind;
			tPlayer.dexterity = item.dexterity;
			// dex_Ini, hp_Max and sp_Max are seeded from the same master values as dexterity, hp
			// and sp, so a new unit starts with full hp and sp.
			tPlayer.dex_Ini = item.dexterity;
			tPlayer.agility = item.agility;
			tPlayer.atk = item.atk;
			tPlayer.def = item.def;
			tPlayer.con = item.con;
			tPlayer.battle_type = item.battle_type;
			tPlayer.hp = item.hp;
			tPlayer.hp_Max = item.hp;
			tPlayer.sp = item.sp;
			tPlayer.sp_Max = item.sp;
			tPlayer.shape = item.shape;
			tPlayer.member_type = item.member_type;
			tPlayer.disp_order = item.disp_order;
			tPlayer.finisherGauge = 0;
			tPlayer.saviorId = item.saviorId;
			// Hashtable.Clone is a shallow copy, so nested tables such as "skill_data" stay shared
			// with the master entry. The unit can replace top-level keys without touching master
			// data, but edits inside nested tables are seen by both.
			tPlayer.master = (Hashtable)item.master.Clone();
			tPlayer.skillPowerUp = 1f;
			tPlayer.statusAbnormalInvalid = false;
			tPlayer.regeneration = false;

			return tPlayer;

		} // end SetData()


		public IEnumerator LoadPlayerSideOnlyImage(int tNumber)
		{
			// The slot number is one-based and zero-padded to two digits. tNumber 0 loads
			// "PlayerSlot_01", and tNumber 9 loads "PlayerSlot_10".
			ResourceRequest tR = Resources.LoadAsync<Sprite>("Textures/PlayerSlot/PlayerSlot_" + string.Format("{0:D2}", (1 + tNumber) ));

			// Yielding the ResourceRequest pauses the coroutine until the asynchronous load has
			// finished.
			yield return tR;

			if( tR.isDone )
			{
				// The as-cast yields null when nothing was found or the asset is not a Sprite, and
				// slotImage is overwritten with that null.
				slotImage = tR.asset as Sprite;
			}

			yield return null;

		} // end LoadPlayerSideOnlyImage()


		public static List<UnitPlayer> CopyTo(List<UnitPlayer> tUnitList)
		{
			// The result keeps the source order and count, and each unit in it is a new object.
			// Fields holding reference types still point at the same objects as the source.
			if( tUnitList == null )
			{
				return null;
			}

			List<UnitPlayer> tNewUnitList = new List<UnitPlayer>();

			if( tNewUnitList == null )
			{
				return null;
			}

			for(int i = 0;i < tUnitList.Count;i += 1)
			{
				UnitPlayer tSource = tUnitList[i];
				UnitPlayer tTarget = new UnitPlayer();

				if( tTarget == null )
				{
					break;
				}

				tTarget.side = tSource.side;
				tTarget.number = tSource.number;
				tTarget.name = tSource.name;
				tTarget.strength = tSource.strength;
				tTarget.vitality = tSource.vitality;
				tTarget.intelligence = tSource.intelligence;
				tTarget.mind = tSource.mind;
				tTarget.dexterity = tSource.dexterity;
				tTarget.dex_Ini = tSource.dex_Ini;
				tTarget.skillPowerUp = tSource.skillPowerUp;
				tTarget.statusAbnormalInvalid = tSource.statusAbnormalInvalid;
				tTarget.regeneration = tSource.regeneration;
				tTarget.agility = tSource.agility;
				tTarget.atk = tSource.atk;
				tTarget.def = tSource.def;
				tTarget.con = tSource.con;
				tTarget.battle_type = tSource.battle_type;
				tTarget.hp = tSource.hp;
				tTarget.hp_Max = tSource.hp_Max;
				tTarget.sp = tSource.sp;
				tTarget.sp_Max = tSource.sp_Max;
				tTarget.shape = tSource.shape;
				tTarget.effectAttackHit = tSource.effectAttackHit;
				tTarget.effectSkillHit = tSource.effectSkillHit;
				tTarget.weaponR = tSource.weaponR;
				tTarget.weaponL = tSource.weaponL;
				tTarget.wait = tSource.wait;
				tTarget.exist = tSource.exist;
				tTarget.fullFace = tSource.fullFace;
				tTarget.turnFace = tSource.turnFace;
				tTarget.turnCode = tSource.turnCode;
				tTarget.turn = tSource.turn;
				tTarget.member_type = tSource.member_type;
				tTarget.disp_order = tSource.disp_order;
				tTarget.prisoner = tSource.prisoner;
				tTarget.getaway = tSource.getaway;
				tTarget.dropout_wave = tSource.dropout_wave;
				tTarget.buff = tSource.buff;
				tTarget.finisherGauge = tSource.finisherGauge;
				tTarget.slotImage = tSource.slotImage;
				tTarget.finishImage = tSource.finishImage;
				tTarget.modelBodyPath = tSource.modelBodyPath;
				tTarget.modelFacePath = tSource.modelFacePath;
				tTarget.modelHairPath = tSource.modelHairPath;
				tTarget.modelWeaponPath = tSource.modelWeaponPath;
				tTarget.animatorPath = tSource.animatorPath;
				tTarget.awakeEffectPath = tSource.awakeEffectPath;
				tTarget.moveEffectPath = tSource.moveEffectPath;
				// The master table gets its own shallow clone, which requires every source unit to
				// have a non-null master.
				tTarget.master = (Hashtable)tSource.master.Clone();
				tTarget.availabilityDef = tSource.availabilityDef;
				tTarget.physicalAttack = tSource.physicalAttack;
				tTarget.attackCount = tSource.attackCount;

				// The copy gets a new list, but it holds the same Hashtable entries as the source.
				// A null source list leaves the new unit's skillList as the constructor set it.
				if( tSource.skillList != null )
				{
					tTarget.skillList = new List<Hashtable>();

					for(int j = 0;j < tSource.skillList.Count; j += 1)
					{
						tTarget.skillList.Add(tSource.skillList[j]);
					}
				}

				// Values are written into the array the new unit already owns, so that array must
				// be at least as long as the source's array.
				for(int j = 0;j < tSource.abnormalStatus.Length;j += 1)
				{
					tTarget.abnormalStatus[j] = tSource.abnormalStatus[j];
				}

				tTarget.abnormalStatusPrevention = tSource.abnormalStatusPrevention;
				tTarget.abnormalStatusPreventionRate = tSource.abnormalStatusPreventionRate;
				tTarget.cameraFinisher1Path = tSource.cameraFinisher1Path;
				tTarget.cameraFinisher2Path = tSource.cameraFinisher2Path;
				tTarget.cameraSkillAttackPath = tSource.cameraSkillAttackPath;
				tTarget.cameraSkillPath = tSource.cameraSkillPath;
				tTarget.cameraWinPath = tSource.cameraWinPath;
				tTarget.effectAttackShoot = tSource.effectAttackShoot;
				tTarget.effectFinisher1Path = tSource.effectFinisher1Path;
				tTarget.effectFinisher2Path = tSource.effectFinisher2Path;
				tTarget.effectFinisherHitPath = tSource.effectFinisherHitPath;
				tTarget.effectFinisherHit = tSource.effectFinisherHit;
				tTarget.effectSkillActionPath = tSource.effectSkillActionPath;
				tTarget.effectSkillAssistPath = tSource.effectSkillAssistPath;
				tTarget.effectSkillAttack1Path = tSource.effectSkillAttack1Path;
				tTarget.effectSkillAttack2Path = tSource.effectSkillAttack2Path;
				tTarget.effectSkillAttackHitPath = tSource.effectSkillAttackHitPath;
				tTarget.effectSkillPath = tSource.effectSkillPath;
				tTarget.effectSkillRestorePath = tSource.effectSkillRestorePath;
				tTarget.textureFacePath = tSource.textureFacePath;
				tTarget.actionCursor = tSource.actionCursor;
				tTarget.animatorFacePath = tSource.animatorFacePath;
				tTarget.isShoot = tSource.isShoot;
				tTarget.previousAction = tSource.previousAction;
				tTarget.previousTargetEnemy = tSource.previousTargetEnemy;
				tTarget.previousTargetPlayer = tSource.previousTargetPlayer;
				tTarget.shootAngle = tSource.shootAngle;
				tTarget.damageCorrect = tSource.damageCorrect;
				tTarget.seAttackHit = tSource.seAttackHit;
				tTarget.seAttackCriticalHit = tSource.seAttackCriticalHit;
				tTarget.saviorId = tSource.saviorId;
				tTarget.agl_doping = tSource.agl_doping;
				tTarget.firstDamageEffect = tSource.firstDamageEffect;
				tTarget.voiceWeaponId = tSource.voiceWeaponId;

				tNewUnitList.Add(tTarget);
			}

			return tNewUnitList;

		} // end CopyTo()


		//----------------------------------------------
		// 内部関数
		//----------------------------------------------
		public int[] GetSkillId()
		{
			// skill_data keys are the strings "1" to "N". Entry "k" goes to index k-1; with 3
			// entries, keys "1", "2" and "3" fill indices 0, 1 and 2. Each "skill_id" must be a
			// boxed int for the cast to succeed.
			Hashtable table = (Hashtable)this.master["skill_data"];

			int[] tIdList = new int[table.Count];

			for(int i = 0;i < table.Count;i++)
			{
				tIdList[i] = (int)((Hashtable)table[(i + 1).ToString()])["skill_id"];
			}

			return tIdList;

		} // end GetSkillId()


		public int[] GetActiveSkillId()
		{
			Hashtable table = (Hashtable) this.master["skill_data"];

			List<int> tIdList = new List<int>();

			for(int i = 0; i < table.Count; i++)
			{
				int skill_type = (int)((Hashtable)table[(i + 1).ToString()])["skill_type"];

				// Only skill types 3, 4 and 5 count as active, and table order is kept. For
				// example, entries with types [1, 3, 5] return the ids of entries "2" and "3".
				if(skill_type == 3 || skill_type == 4 || skill_type == 5)
				{ // アクティブ
					tIdList.Add((int)((Hashtable)table[(i + 1).ToString()])["skill_id"]);
				}
			}

			int[] actives = new int[tIdList.Count];
			// List.CopyTo fills the array, which was sized to the exact count, so the result has
			// no unused slots.
			tIdList.CopyTo(actives);

			return actives;

		} // end GetActiveSkillId()


		public int[] GetSkillType()
		{
			Hashtable table = (Hashtable)this.master["skill_data"];

			int[] tTypeList = new int[table.Count];

			for(int i = 0;i < table.Count;i++)
			{
				// Indices line up with GetSkillId, so tTypeList[i] is the type of the skill at
				// GetSkillId()[i].
				tTypeList[i] = (int)((Hashtable)table[(i + 1).ToString()])["skill_type"];
			}

			return tTypeList;

		} // end GetSkillType()

	}

} // namespace Battle
