/*
 * Plays the acting unit's finisher. For a player the finisher ids come from the weapon row's
 * finisher_data. The first id names the message, the gauge is emptied, and each listed
 * finisher_mst row runs through DoFinisher. For an enemy a single monster_finisher_mst row
 * supplies the name, targets and proc_data, which run inline. Target mapping, the random pick and
 * the per-entry side remap for 4 and 5 follow the same rules as skills, and the camera is returned
 * only after the effect branch zoomed.
 */
namespace Battle
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	//------------------------------------------------------------
	// フィニッシャーアクション
	//------------------------------------------------------------
	public class Battle_UnitExecute_Finisher
	{
		/// <summary>
		/// The battle whose unit lists, target, gauge windows and 3D space are read and updated
		/// throughout.
		/// </summary>
		private Battle mBattle;
		/// <summary>
		/// Provides the playDamage and playSupport runners called for each proc entry.
		/// </summary>
		private Battle_UnitExecute mUnitExecute;
		
		//--------------------------------------------------------
		// コンストラクタ
		//--------------------------------------------------------
		public Battle_UnitExecute_Finisher( Battle tBattle, Battle_UnitExecute tUnitExecute )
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
			int tSide = b.unit[b.turn].side;
			int tNumber = b.unit[b.turn].number;
			int tTargetSide = 1 - tSide;
			int tTargetType = 1;
			// These start as a single target, b.target on the other side. The finisher rows below
			// may overwrite all three values.
			int tTargetNumber = b.target;
			
			//----------------------------------------------------
			// 攻撃開始（まずはメッセージ表示）
			//----------------------------------------------------
			
			if ( !b.uiWindowMessage.isVisible )
			{
				// The message window fades in only when it is not already visible.
				b.uiWindowMessage.FadeIn(0.0f, 0.1f);
				yield return new WaitForSeconds(0.1f);
			}

			bool tZoom = false;
			Hashtable finisher_data = null;
			if ( tSide == 0 )
			{
				List<Hashtable> lh = null;
				b.lastAttack = b.turn;
				// A player finisher comes from the unit's weapon: the weapon_mst row for the
				// master's weapon_id. Its finisher_data is a Hashtable keyed "1", "2", and so on,
				// and each entry may hold a finisher id.
				lh = GameManager.GetSql("weapon_mst", "weapon_id=" + b.unit[b.turn].master["weapon_id"]);
				if (lh == null || (lh != null && lh.Count == 0))
				{
					// With no weapon row, the action ends before any message, gauge change or
					// damage.
					yield break;
				}
				
				Hashtable ht2 = lh[0];
				// finisher_data stays null when the weapon row has no finisher data; then no name is shown and no entry runs.
				if (ht2["finisher_data"] != null)
				{
					finisher_data = (Hashtable)ht2["finisher_data"];
				}
			}

			OHBehaviour.DebugLog( "Battle_UnitExecute_Finisher:Run:#01("+GameManager.battle_effect+":" + b.unit[b.turn].name + "の攻撃！" );
			if ( tSide == 0 )
			{
				// Entries are read by key i + 1, so the keys are expected to run from 1 to Count.
				// The message uses the first entry that has a finisher id, and then the loop
				// stops.
				for ( int i = 0; finisher_data != null && i < finisher_data.Count; i++ )
				{
					Hashtable ht = ( Hashtable )finisher_data[ ( i + 1 ).ToString() ];
					if ( ht["finisher"] != null )
					{
						List<Hashtable> lh = null;
						int finisherID = (int)ht["finisher"];
						lh = GameManager.GetSql("finisher_mst", "finisher_id=" + finisherID);
						if (lh == null || (lh != null && lh.Count == 0))
						{
							yield break;
						}
						Hashtable finisherData = lh[0];
				
						b.uiWindowMessage.Play( b.unit[b.turn].name + "の" + finisherData["finisher_name"] + "！", 0, false );
						break;
					}
				}

				//プレイヤーの攻撃

				//攻撃
				if ( mBattle.hideEffect )																									//演出なしならスキップ
					b.space.effectHit = null;
				else
					yield return b.StartCoroutine( b.space.LoadEffectHit(tTargetNumber, b.unit[b.turn].effectFinisherHit, false ) );
				GameManager.playVoice(((UnitPlayer)b.unit[b.turn]).saviorId - 1, 32, ((UnitPlayer)b.unit[b.turn]).voiceWeaponId);		//フィニッシュ音声
			}
			else
			{
				List<Hashtable> lh = null;
				// An enemy has one row from monster_finisher_mst, found by the master's
				// monster_finisher_id. That row itself holds the name, the targets and proc_data.
				lh = GameManager.GetSql("monster_finisher_mst", "monster_finisher_id=" + b.unit[b.turn].master["monster_finisher_id"]);
										
				if (lh == null || (lh != null && lh.Count == 0))
				{
					yield break;
				}
				finisher_data = lh[0];
				
				b.uiWindowMessage.Play( b.unit[b.turn].name + "の" + finisher_data["monster_finisher_name"] + "！", 0, false );
			}

			if ( GameManager.battle_effect == 1 )
			{	
				//------------------------------------------------
				// 攻撃エフェクト演出
				//------------------------------------------------

				if ( tSide == 0 )
				{
					// PlayFinisher1 finishes first, then the hit sound plays, then PlayFinisher2
					// runs. PanEnemyModel is not awaited, and tZoom records that the camera must
					// be returned at the end.
					yield return b.StartCoroutine( b.space.player[tNumber].PlayFinisher1() );

					//攻撃ヒットサウンド
					b.PlaySe( b.unit[b.turn].seAttackHit );
					
					//待機
					yield return b.StartCoroutine( b.space.player[tNumber].PlayFinisher2() );

					//敵にカメラ移動
					b.space.PanEnemyModel( tTargetNumber, mBattle.cameraPosZoom);
					tZoom = true;
				}
				else
				{
					//敵の攻撃

					if ( b.isBoss )
					{
						if (((UnitEnemy)b.unitSide[tSide][tNumber]).bossVoiceId > -1)
							GameManager.playVoice( ((UnitEnemy)b.unitSide[tSide][tNumber]).bossVoiceId, 33, 0);		//ボスセリフ再生
						// A boss always waits 1.5 s before the zoom, whether or not a voice was
						// played.
						yield return new WaitForSeconds(1.5f);
					}
					
					//演出の使いまわし（普通攻撃から）
					yield return b.StartCoroutine( b.space.ZoomEnemyModel( tNumber, mBattle.cameraTimeZoom, mBattle.cameraPosZoom - mBattle.cameraStandard.z ) );
					tZoom = true;
					yield return b.StartCoroutine( b.space.LoadEffectStatus( tTargetNumber, b.unit[b.turn].effectFinisherHit, mBattle.uiWindowPlayer ) );

					ModelEnemy me = b.space.enemy[tNumber];
					me.PlayMotion( ModelBase.Motion.Finisher );
					me.ShowEffect( ModelBase.Motion.Finisher );

					// The enemy waits until the animator enters Finisher, then until that motion
					// ends, before hiding the effect and playing Exit.
					yield return new WaitWhile(()=>{ return !me.IsState("Finisher"); });
					yield return new WaitWhile(()=>{ return me.IsPlayingMotion(); });

					me.HideEffect();
					me.PlayMotion(ModelBase.Motion.Exit);
				}
			}
			else
			{
				yield return new WaitForSeconds( 0.1f );
			}
			//----------------------------------------------------
			// 攻撃実行
			//----------------------------------------------------

			//フィニッシャーゲージを減らす
			int targetSide;
			// A player finisher sets the gauge to 0 before any damage and copies the value to that
			// unit's player window so the UI shows it.
			if ( tSide == 0 )
			{
				((UnitPlayer)b.unit[b.turn]).finisherGauge = 0.0f;
				b.uiWindowPlayer[b.unit[ b.turn ].number].finisherGauge = ((UnitPlayer)b.unit[ b.turn ]).finisherGauge;

				// Each entry with a finisher id is looked up in finisher_mst and run in key order.
				// A missing row ends the whole action, which skips later entries and the camera
				// return.
				for ( int i = 0; finisher_data != null && i < finisher_data.Count; i++ )
				{
					Hashtable ht = ( Hashtable )finisher_data[ ( i + 1 ).ToString() ];
					if ( ht["finisher"] != null )
					{
						List<Hashtable> lh = null;
						int finisherID = (int)ht["finisher"];
						lh = GameManager.GetSql("finisher_mst", "finisher_id=" + finisherID);
						if (lh == null || (lh != null && lh.Count == 0))
						{
							yield break;
						}
						Hashtable finisherData = lh[0];
				
						// targetSide is mapped with the same rules as skills, and only the tSide
						// == 0 branch can run here. DoFinisher receives the mapped targetSide.
						tTargetNumber = b.target;
						tTargetSide = (int)finisherData["effect_target"];
						targetSide = tTargetSide;
						if ( tSide == 0 )
						{
							if ( tTargetSide == 1 )
							{
								targetSide = 1;
							}
							else
							if ( tTargetSide == 2 || tTargetSide == 3 )
							{
								// tTargetNumber is reset for each entry, so a number set for
								// one entry does not carry into the next.
								if ( tTargetSide == 2 )
									tTargetNumber = tNumber;
								targetSide = 0;
							}
						}
						else
						{
							if ( tTargetSide == 1 )
							{
								targetSide = 0;
							}
							else
							if ( tTargetSide == 2 || tTargetSide == 3 )
							{
								if ( tTargetSide == 2 )
									tTargetNumber = tNumber;
								targetSide = 1;
							}
						}
						
						// 攻撃範囲が全体（ランダム）ならターゲット選出
						tTargetType = (int)finisherData["effect_range"];
						// Range 3 picks a random living unit and becomes type 1. The list is
						// chosen by testing targetSide, the mapped side, against
						// 0.
						if ( tTargetType == 3 )
						{
							List<int> nums = new List<int>();
							if ( targetSide == 0 )
							{
								for ( int j = 0; j < b.unitPlayer.Count; j++ )
								{
									if ( b.unitPlayer[j].exist && b.unitPlayer[j].hp > 0 )
									{
										nums.Add( j );
									}
								}
								tTargetNumber = b.unitPlayer[ nums[ Battle.GetRandom(0, nums.Count-1) ] ].number;
							}
							else
							{
								for ( int j = 0; j < b.unitEnemy.Count; j++ )
								{
									if ( b.unitEnemy[j].exist && b.unitEnemy[j].hp > 0 )
									{
										nums.Add( j );
									}
								}
								tTargetNumber = b.unitEnemy[ nums[ Battle.GetRandom(0, nums.Count-1) ] ].number;
							}
							tTargetType = 1;
						}
						
						// 攻撃範囲が単体でターゲット範囲外なら自機を対象にする
						if ( tTargetType == 1 && tTargetNumber == -1 )
						{
							// A single target that is still unset uses b.target, or the acting
							// unit's number when b.target is negative or at or past b.unit.Count -
							// 1.
							if ( b.target < 0 || b.target >= b.unit.Count - 1 )
							{
								tTargetNumber = b.unit[ b.turn ].number;
							}
							else
							{
								tTargetNumber = b.target;
							}
						}

						// attack_count comes from each finisher_mst row and applies to every
						// damage entry of that row.
						int attackCount = (int)finisherData[ "attack_count" ];
						yield return b.StartCoroutine( DoFinisher( tSide, tNumber, targetSide, tTargetType, tTargetNumber, attackCount, ( List<object> )finisherData[ "proc_data" ] ) );
					}
				}
			}
			else
			{
				// The single monster row is resolved in place. tTargetSide becomes a side index: 1
				// becomes 0, and 2 and 3 become 1, with 2 also targeting the enemy itself. Values
				// 4 and 5 stay as they are for per-entry handling.
				tTargetSide = (int)finisher_data["effect_target"];
				targetSide = tTargetSide;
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
				tTargetType = (int)finisher_data["effect_range"];
				// Range 3 picks a random living unit on the resolved side and becomes
				// single-target. The pick needs at least one living unit there.
				if ( tTargetType == 3 )
				{
					List<int> nums = new List<int>();
					if ( tTargetSide == 0 )
					{
						for ( int j = 0; j < b.unitPlayer.Count; j++ )
						{
							if ( b.unitPlayer[j].exist && b.unitPlayer[j].hp > 0 )
							{
								nums.Add( j );
							}
						}
						tTargetNumber = b.unitPlayer[ nums[ Battle.GetRandom(0, nums.Count-1) ] ].number;
					}
					else
					{
						for ( int j = 0; j < b.unitEnemy.Count; j++ )
						{
							if ( b.unitEnemy[j].exist && b.unitEnemy[j].hp > 0 )
							{
								nums.Add( j );
							}
						}
						tTargetNumber = b.unitEnemy[ nums[ Battle.GetRandom(0, nums.Count-1) ] ].number;
					}
					tTargetType = 1;
				}
				
				// 攻撃範囲が単体でターゲット範囲外なら自機を対象にする
				if ( tTargetType == 1 && tTargetNumber == -1 )
				{
					if ( b.target < 0 || b.target >= b.unit.Count - 1 )
					{
						tTargetNumber = b.unit[ b.turn ].number;
					}
					else
					{
						tTargetNumber = b.target;
					}
				}

				// Each proc_data entry resets targetSide and the target number from the resolved
				// values before applying the per-entry remap for 4 and 5.
				List<object> list = ( List<object> )finisher_data["proc_data"];
				for ( int i = 0; i < list.Count; i++ )
				{
					Hashtable ht = list[ i ] as Hashtable;
					int tProcess = ( int )ht["proc_type"];
					targetSide = tTargetSide;
					int targetNumber = tTargetNumber;

					// 攻撃範囲が4か5なら攻撃実行及び効果実行を再計算する
					if ( tSide == 0 )
					{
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

					// Here only proc_type 210 runs playDamage, in mode 2 with the row's
					// attack_count. Every other type runs playSupport.
					if ( tProcess == 210 )
					{
						b.unit[b.turn].attackCount = 0;			//クリアしておく

						//スキルヒット数分だけ攻撃を実行
						int attackCount =  (int)finisher_data["attack_count"];
						// physicalAttack is saved and written back so the value left by playDamage
						// does not carry past this entry.
						float savePhysicalAttack = b.unit[ b.turn ].physicalAttack;
						yield return b.StartCoroutine( mUnitExecute.playDamage.Run( targetSide, tTargetType, targetNumber, 2, ht, attackCount ) );
						b.unit[b.turn].physicalAttack = savePhysicalAttack;
					}
					else
					{
						yield return b.StartCoroutine( mUnitExecute.playSupport.Run( targetSide, tTargetType, targetNumber, 1, ht ) );
					}
				}
			}
			
			//----------------------------------------------------
			// ズーム状態を戻す
			//----------------------------------------------------
			
			if ( tZoom )
			{
				// Only the effect branch sets tZoom, so with effects off the camera is not moved
				// back.
				yield return b.StartCoroutine( b.space.ReturnCameraPosition() );
			}
		}

		//--------------------------------------------------------
		// フィニッシャー実行
		//--------------------------------------------------------
		private IEnumerator DoFinisher( int tSide, int tNumber, int tTargetSide, int tTargetType, int tTargetNumber, int attackCount, List<object> list )
		{
			// Runs one finisher_mst row's proc_data in order. Example: a player with target 5 and
			// three entries gives side 0 with tNumber for entry 0, then side 1 with tTargetNumber
			// for entries 1 and 2.
			Battle b = mBattle;
			for ( int i = 0; i < list.Count; i++ )
			{
				Hashtable ht = list[ i ] as Hashtable;
				int tProcess = ( int )ht["proc_type"];
				int targetSide = tTargetSide;
				int targetNumber = tTargetNumber;

				// 攻撃範囲が4か5なら攻撃実行及び効果実行を再計算する
				if ( tSide == 0 )
				{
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

				// Only proc_type 210 runs playDamage, in mode 2 with the passed attackCount. Every
				// other type, including 211, runs playSupport.
				if ( tProcess == 210 )
				{
					b.unit[b.turn].attackCount = 0;			//クリアしておく

					//スキルヒット数分だけ攻撃を実行
					float savePhysicalAttack = b.unit[ b.turn ].physicalAttack;
					// physicalAttack is written back after each damage entry, so the next entry
					// starts from the saved value.
					yield return b.StartCoroutine( mUnitExecute.playDamage.Run( targetSide, tTargetType, targetNumber, 2, ht, attackCount) );
					b.unit[b.turn].physicalAttack = savePhysicalAttack;
				}
				else
				{
					yield return b.StartCoroutine( mUnitExecute.playSupport.Run( targetSide, tTargetType, targetNumber, 1, ht ) );
				}
			}
		}
	}
}
