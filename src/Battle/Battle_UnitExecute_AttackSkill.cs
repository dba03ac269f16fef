/*
 * Plays one skill by the acting unit. The skill row is read from the player or the monster skill
 * table by b.skillId. Its effect_target and effect_range are turned into a side, a range type and
 * a target number, and the message and the skill animation are shown. Each proc_data entry of the
 * row then runs in order, through playDamage for damage types or playSupport for the rest. Targets
 * 4 and 5 are resolved per entry, so one skill can affect both sides.
 */
namespace Battle
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	//------------------------------------------------------------
	// スキル攻撃アクション
	//------------------------------------------------------------
	public class Battle_UnitExecute_AttackSkill
	{
		private Battle mBattle;
		private Battle_UnitExecute mUnitExecute;
		
		//--------------------------------------------------------
		// コンストラクタ
		//--------------------------------------------------------
		public Battle_UnitExecute_AttackSkill( Battle tBattle, Battle_UnitExecute tUnitExecute )
		{
			mBattle = tBattle;
			mUnitExecute = tUnitExecute;
		}
		
		//--------------------------------------------------------
		// 実行！
		//--------------------------------------------------------
		public IEnumerator Run()
		{
			Battle b = mBattle;
			b.state = Battle.State.Unknown;
			// Player units play this voice before the skill row is loaded, so it plays even when
			// the lookup below ends the action.
			if (b.unit[b.turn].side == Const.SidePlayer)
				GameManager.playVoice(((UnitPlayer)b.unit[b.turn]).saviorId - 1, 31, ((UnitPlayer)b.unit[b.turn]).voiceWeaponId);	//スキル攻撃音声
			int tSide = b.unit[b.turn].side;
			int tNumber = b.unit[b.turn].number;
			Hashtable tSkillData = null;
			List<Hashtable> lh = null;
			string skill_name = null;
			if ( tSide == 0 )
			{
				// Player skills come from active_skill_mst and enemy skills from
				// monster_skill_mst, both keyed by b.skillId. skill_name holds the column used for
				// the message.
				lh = GameManager.GetSql("active_skill_mst", "active_skill_id = " + b.skillId);
				skill_name = "active_skill_name";
			}
			else
			{
				lh = GameManager.GetSql("monster_skill_mst", "monster_skill_id = " + b.skillId);
				skill_name = "monster_skill_name";
			}
			
			// When no row matches, the action ends with no message, effect or damage.
			if (lh == null || (lh != null && lh.Count == 0))
			{
				yield break;
			}
			
			tSkillData = lh[0];
			// effect_target becomes a side index. 1 becomes the opposing side, and 2 and 3 become
			// the acting unit's own side, with 2 also fixing the target to the acting unit. Values
			// 4 and 5 pass through unchanged. Example: an enemy skill with 2 gives side 1 and
			// target tNumber.
			int tTargetSide = (int)tSkillData["effect_target"];
			int tTargetNumber = -1;

			// スキルの対象陣営を書き換える（4=自分以外、5=単体以外）
			if ( tSide == 0 )
			{
				if ( tTargetSide == 1 )
				{
					tTargetSide = 1;
				}
				else
				if ( tTargetSide == 2 || tTargetSide == 3 )
				{
					if ( tTargetSide == 2 )
						tTargetNumber = tNumber;
					tTargetSide = 0;
				}
			}
			else
			{
				if ( tTargetSide == 1 )
				{
					tTargetSide = 0;
				}
				else
				if ( tTargetSide == 2 || tTargetSide == 3 )
				{
					if ( tTargetSide == 2 )
						tTargetNumber = tNumber;
					tTargetSide = 1;
				}
			}
			
			// 攻撃範囲が全体（ランダム）ならターゲット選出
			int tTargetType = (int)tSkillData["effect_range"];
			// Range 3 picks one living unit (exist and hp > 0) at random on the resolved side,
			// then continues as a single-target skill of type 1. The pick needs at least one
			// living unit on that side.
			if ( tTargetType == 3 )
			{
				b.uiWindowEnemy.HideTargetFrameAll();
				List<int> nums = new List<int>();
				if ( tTargetSide == 0 )
				{
					for ( int i = 0; i < b.unitPlayer.Count; i++ )
					{
						if ( b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0 )
						{
							nums.Add( i );
						}
					}
					// nums holds list indices, and the target becomes the chosen unit's number
					// field.
					tTargetNumber = b.unitPlayer[ nums[ Battle.GetRandom(0, nums.Count-1) ] ].number;
				}
				else
				{
					for ( int i = 0; i < b.unitEnemy.Count; i++ )
					{
						if ( b.unitEnemy[i].exist && b.unitEnemy[i].hp > 0 )
						{
							nums.Add( i );
						}
					}
					tTargetNumber = b.unitEnemy[ nums[ Battle.GetRandom(0, nums.Count-1) ] ].number;
				}
				tTargetType = 1;
			}
			
			// 攻撃範囲が単体でターゲット範囲外なら自機を対象にする
			if ( tTargetType == 1 && tTargetNumber == -1 )
			{
				// A single target that is still unset uses b.target. It uses the acting unit
				// instead when the own side is targeted with a negative b.target, or when b.target
				// is at or past b.unit.Count - 1.
				if ( ( tTargetSide == 0 && b.target < 0 ) || b.target >= b.unit.Count - 1 )
				{
					tTargetNumber = tNumber;
				}
				else
				{
					tTargetNumber = b.target;
				}
			}

			b.Log("AttackSkill:" + tSide + ":" + tTargetSide);
			// Only a player skill aimed away from the player's own side marks lastAttack and
			// prepares a hit effect.
			if ( tSide == 0 && tTargetSide != 0 )
			{
				b.lastAttack = b.turn;

				if ( mBattle.hideEffect )																									//演出なしならスキップ
				{
					b.Log("AttackSkill:st0");
					// With hideEffect set, effectHit is cleared instead of a hit effect being
					// loaded.
					b.space.effectHit = null;
				}
				else
				{
					b.Log("AttackSkill:st1");
					// With no target number yet, the index of the first living enemy is stored in
					// tTargetNumber. Every proc entry below also receives this value.
					if ( tTargetNumber == -1 )
					{
						for ( int j = 0; j < b.unitEnemy.Count; j++ )
						{
							if ( b.unitEnemy[j].exist && b.unitEnemy[j].hp > 0 )
							{
								tTargetNumber = j;
								break;
							}
						}
					}
					if ( tTargetType == 1 )
					{
						yield return b.StartCoroutine( b.space.LoadEffectHit(tTargetNumber, b.unit[b.turn].effectSkillHit, false ) );
					}
				}
				b.Log("AttackSkill:st2");
			}

			b.uiWindowMessage.FadeIn(0.0f, 0.1f);
			yield return new WaitForSeconds(0.1f);
			b.uiWindowMessage.Play(b.unit[b.turn].name + "の" + (string)tSkillData[skill_name] + "！", 0, false);
			b.PlaySe( b.unit[b.turn].seSkillHit );

			OHBehaviour.DebugLog( "Battle_UnitExecute_AttackSkill:Run:#01("+GameManager.battle_effect+")" + b.unit[b.turn].name + "の" + (string)tSkillData[skill_name] + "！" );
			if ( GameManager.battle_effect == 1 )
			{
				//------------------------------------------------
				// スキルエフェクト演出
				//------------------------------------------------

				if ( tSide == 0 )
				{
					//プレイヤーの攻撃

					yield return b.StartCoroutine( b.space.player[tNumber].PlaySkill(0) );
					// PlaySkill(0) runs to completion before PlayAttackSkill starts.
					yield return b.StartCoroutine( b.space.player[tNumber].PlayAttackSkill() );
				}
				else
				{
					//敵の攻撃
					if ( b.isBoss && ((UnitEnemy)b.unitSide[tSide][tNumber]).bossVoiceId > -1)
						GameManager.playVoice( ((UnitEnemy)b.unitSide[tSide][tNumber]).bossVoiceId, 33, 0);		//ボスセリフ再生

					yield return b.StartCoroutine( b.space.ZoomEnemyModel( tNumber, mBattle.cameraTimeZoom, mBattle.cameraPosZoom - mBattle.cameraStandard.z ) );
					yield return b.StartCoroutine( b.space.LoadEffectStatus( tTargetNumber, b.unit[b.turn].effectSkillHit, mBattle.uiWindowPlayer ) );

					ModelEnemy me = b.space.enemy[tNumber];
					me.PlayMotion( ModelBase.Motion.AttackSkill );
					me.ShowEffect( ModelBase.Motion.AttackSkill );

					// The enemy waits until the animator enters AttackSkill, then until that
					// motion ends, and the effect is hidden only after both waits.
					yield return new WaitWhile(()=>{ return !me.IsState("AttackSkill"); });
					yield return new WaitWhile(()=>{ return me.IsPlayingMotion(); });

					me.HideEffect();
					// The enemy plays its Exit motion right after the skill motion, before any
					// damage is dealt.
					me.PlayMotion(ModelBase.Motion.Exit);
				}
			}
			else
			{
				// With effects off there is only a 0.1 s pause before the entries run.
				yield return new WaitForSeconds( 0.1f );
			}

			//----------------------------------------------------
			// 攻撃実行
			//----------------------------------------------------

			OHBehaviour.DebugLog( "Battle_UnitExecute_AttackSkill:Run:#02:" + tSide );

			System.Type type = (tSkillData["proc_data"] as object).GetType();
			// proc_data is a list of Hashtables, one per effect. The entries run in order, and
			// each gets its own copies of the side and number, so one entry's remap leaves the
			// next untouched. The camera is returned after every entry, not once at the end.
			List<object> list = (List<object>)tSkillData["proc_data"];
			for ( int i = 0; i < list.Count; i++ )
			{
				Hashtable ht = list[i] as Hashtable;
				int tProcess = (int)ht["proc_type"];
				int targetSide = tTargetSide;
				int targetNumber = tTargetNumber;

				// 攻撃範囲が4か5なら攻撃実行及び効果実行を再計算する
				if ( tSide == 0 )
				{
					// For a player, target 4 sends entry 0 to side 0 and later entries to side 1.
					// Target 5 does the same, and entry 0 also targets the actor itself. Enemies
					// use the reverse: entry 0 goes to side 1 and the rest to side 0.
					if ( tTargetSide == 4 )
					{
						targetSide = ( i == 0 ? 0 : 1 );
					}
					if ( tTargetSide == 5 )
					{
						targetSide = ( i == 0 ? 0 : 1 );
						if ( i == 0 )
							targetNumber = tNumber;

					}
				}
				else
				{
					if ( tTargetSide == 4 )
					{
						targetSide = ( i != 0 ? 0 : 1 );
					}
					if ( tTargetSide == 5 )
					{
						targetSide = ( i != 0 ? 0 : 1 );
						if ( i == 0 )
							targetNumber = tNumber;
					}
				}

				// proc_type 210 and 211 run playDamage in mode 2 with the row's attack_count as
				// the hit count. Every other type runs playSupport.
				if ( tProcess == 210 || tProcess == 211 )
				{
					b.unit[b.turn].attackCount = 0;			//クリアしておく

					//スキルヒット数分だけ攻撃を実行
					int attackCount =  (int)tSkillData["attack_count"];
					// physicalAttack is saved before and written back after playDamage, so
					// whatever value the damage run leaves does not outlast this entry.
					float savePhysicalAttack = b.unit[ b.turn ].physicalAttack;
					yield return b.StartCoroutine( mUnitExecute.playDamage.Run( targetSide, tTargetType, targetNumber, 2, ht, attackCount) );
					b.unit[b.turn].physicalAttack = savePhysicalAttack;
				}
				else
				{
					yield return b.StartCoroutine( mUnitExecute.playSupport.Run( targetSide, tTargetType, targetNumber, 1, ht ) );
				}
			
				//----------------------------------------------------
				// ズーム状態を戻す
				//----------------------------------------------------
				
				yield return b.StartCoroutine( b.space.ReturnCameraPosition() );
			}
			OHBehaviour.DebugLog( "Battle_UnitExecute_AttackSkill:Run:#03" );
		}
	}
}
