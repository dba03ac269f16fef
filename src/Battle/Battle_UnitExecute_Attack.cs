/*
 * Plays one normal attack by the unit whose turn it is, against b.target on the other side. The
 * message window fades in and the attack message is shown. When battle_effect is 1, the camera
 * zooms and the motion and effects play: a player moves to the enemy while its attack motion runs,
 * and an enemy plays its Attack motion in place. playDamage then applies one hit. The camera is
 * returned only if it was zoomed.
 */
namespace Battle
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	//------------------------------------------------------------
	// 通常攻撃アクション
	//------------------------------------------------------------
	public class Battle_UnitExecute_Attack
	{
		/// <summary>
		/// The battle whose turn index, unit lists, target, UI windows and 3D space every step of
		/// Run reads and drives.
		/// </summary>
		private Battle mBattle;
		/// <summary>
		/// Provides the playDamage runner that resolves the hit after the animation has started.
		/// </summary>
		private Battle_UnitExecute mUnitExecute;
		
		//--------------------------------------------------------
		// コンストラクタ
		//--------------------------------------------------------
		public Battle_UnitExecute_Attack( Battle tBattle, Battle_UnitExecute tUnitExecute )
		{
			mBattle = tBattle;
			mUnitExecute = tUnitExecute;
		}
		
		//--------------------------------------------------------
		// 実行！
		//--------------------------------------------------------
		public IEnumerator Run()
		{
			// A normal attack always makes one hit, and the same count is passed to playDamage for
			// both sides.
			int attackCount = 1;

			Battle b = mBattle;
			// The state goes to Unknown at the start, and nothing in this method sets it to
			// another value.
			b.state = Battle.State.Unknown;
			int tSide = b.unit[b.turn].side;
			int tNumber = b.unit[b.turn].number;
			// Sides are 0 and 1, so the target is always on the other side. Range type 1 is a
			// single target, taken from b.target.
			int tTargetSide = 1 - tSide;
			int tTargetType = 1;
			int tTargetNumber = b.target;
	
			//----------------------------------------------------
			// 攻撃開始（まずはメッセージ表示）
			//----------------------------------------------------
			
			b.uiWindowMessage.FadeIn(0.0f, 0.1f);
			yield return new WaitForSeconds(0.1f);
			b.uiWindowMessage.Play(b.unit[b.turn].name + "の攻撃！", 0, false);

			Coroutine tPlayerAttack = null;

			// プレイヤーの攻撃なら攻撃したキャラを記憶する
			if (tSide == 0)
			{
				b.lastAttack = b.turn;
			}
			
			bool tZoom = false;
			OHBehaviour.DebugLog( "Battle_UnitExecute_Attack:Run:#01("+GameManager.battle_effect+"):" + b.unit[b.turn].name + "の攻撃！" );
			if ( GameManager.battle_effect == 1 )
			{
				//------------------------------------------------
				// 攻撃エフェクト演出
				//------------------------------------------------

				if (tSide == 0)
				{
					//プレイヤーの攻撃
					yield return b.StartCoroutine( b.space.LoadEffectHit( tTargetNumber, b.unit[b.turn].effectAttackHit, true ) );
					
					//まずは攻撃位置を移動
					int tDirection = 0;

					// The player moves to the target enemy's attack point. For a shooter the z is
					// replaced by playerPosZShoot, x is reduced by playerPosXShoot and the angle
					// is set to playerAngleShoot, and the camera uses cameraPosShoot instead of
					// cameraPosZoom.
					Vector3 playerpos = b.space.enemy[tTargetNumber].GetAttackPoint(0f);
					float playerangle = 0;
					if(((UnitPlayer)b.unit[b.turn]).isShoot == false)
					{
						yield return b.StartCoroutine( b.space.ZoomEnemyModel( tTargetNumber, mBattle.cameraTimeZoom, mBattle.cameraPosZoom - mBattle.cameraStandard.z ) );
					}
					else
					{
						playerpos.z = mBattle.playerPosZShoot;
						playerpos.x -= mBattle.playerPosXShoot;
						playerangle = mBattle.playerAngleShoot;
						yield return b.StartCoroutine( b.space.ZoomEnemyModel( tTargetNumber, mBattle.cameraTimeZoom, mBattle.cameraPosShoot - mBattle.cameraStandard.z ) );
					}
					tZoom = true;
					
					//攻撃
					GameManager.playVoice(((UnitPlayer)b.unit[b.turn]).saviorId - 1, 5, Battle.GetRandom(0, 2));
					// The motion coroutine is started but not awaited, so the hit can be resolved
					// while the motion plays. It is awaited after playDamage finishes.
					tPlayerAttack = b.StartCoroutine( b.space.player[tNumber].PlayAttackMotion( tDirection, 2.0f, 0.1f, playerpos, playerangle ) );

					// The damage step begins only after both the shoot-effect and hit-effect
					// waiting flags have cleared.
					while ( b.space.effectShootWaitting)
						yield return null;

					while ( b.space.effectHitWaitting)
						yield return null;
				}
				else
				{
					//敵の攻撃
					if ( b.isBoss )
					{
						if (((UnitEnemy)b.unitSide[tSide][tNumber]).bossVoiceId > -1)
							GameManager.playVoice( ((UnitEnemy)b.unitSide[tSide][tNumber]).bossVoiceId, 33, 0);		//ボスセリフ再生
						// A boss always gets a 1.5 s pause before the zoom, whether or not a voice
						// was played.
						yield return new WaitForSeconds(1.5f);
					}
					yield return b.StartCoroutine( b.space.ZoomEnemyModel( tNumber, mBattle.cameraTimeZoom, mBattle.cameraPosZoom - mBattle.cameraStandard.z ) );
					tZoom = true;
					yield return b.StartCoroutine( b.space.LoadEffectStatus( tTargetNumber, b.unit[b.turn].effectAttackHit, mBattle.uiWindowPlayer ) );

					ModelEnemy me = b.space.enemy[tNumber];
					me.PlayMotion( ModelBase.Motion.Attack );
					me.ShowEffect( ModelBase.Motion.Attack );

					// First wait until the animator reaches the Attack state, so the second wait
					// cannot end early on the motion that was playing before.
					yield return new WaitWhile(()=>{ return !me.IsState("Attack"); });
					yield return new WaitWhile(()=>{ return me.IsPlayingMotion(); });

					me.HideEffect();
				}
			}
			else
			{
				// With effects off there is only a 0.1 s pause, and tZoom stays false, so the
				// camera is not reset at the end.
				yield return new WaitForSeconds( 0.1f );
			}
			
			//----------------------------------------------------
			// 攻撃実行
			//----------------------------------------------------

			OHBehaviour.DebugLog( "Battle_UnitExecute_Attack:Run:#02:" + tSide );
			if ( tSide == 0 )
			{
				// Only player attacks raise the finisher gauge, and the gauge rises before the
				// damage is applied.
				b.RaiseFinisherGauge( b.unit[ b.turn ] as UnitPlayer );
				b.unit[b.turn].attackCount = 0;				// クリアしておく（自動的にcountupされる）
				yield return b.StartCoroutine( mUnitExecute.playDamage.Run( tTargetSide, tTargetType, tTargetNumber, 1, null, attackCount ) );
				
				if ( tPlayerAttack != null )
					yield return tPlayerAttack;
			}
			else
			if ( tSide == 1 )
			{
				b.unit[b.turn].attackCount = 0;				// クリアしておく（自動的にcountupされる）
				// An enemy's damage runs alongside its motion: after 0.5 s the enemy plays its
				// Exit motion, and then the damage coroutine is awaited.
				Coroutine c = b.StartCoroutine( mUnitExecute.playDamage.Run( tTargetSide, tTargetType, tTargetNumber, 1, null, attackCount ) );
				yield return new WaitForSeconds( 0.5f );
				b.space.enemy[tNumber].PlayMotion( ModelBase.Motion.Exit );
				yield return c;
			}


			//----------------------------------------------------
			// ズーム状態を戻す
			//----------------------------------------------------
			
			if ( tZoom )
			{
				// The camera is returned only when one of the effect branches above zoomed it.
				yield return b.StartCoroutine( b.space.ReturnCameraPosition() );
			}

			OHBehaviour.DebugLog( "Battle_UnitExecute_Attack:Run:#03" );
		}
	}
}
