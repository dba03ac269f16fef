/*
 * Plays a guard: shows the guard message for the acting unit, then pauses 0.8 s. An enemy guard
 * first zooms the camera to that enemy and returns it afterwards. Beyond setting the state to
 * Unknown, no unit values are changed here.
 */
namespace Battle
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	//------------------------------------------------------------
	// 防御アクション
	//------------------------------------------------------------
	public class Battle_UnitExecute_Guard
	{
		/// <summary>
		/// Only the battle is stored, and the executor passed to the constructor is not kept.
		/// </summary>
		private Battle mBattle;
		
		//--------------------------------------------------------
		// コンストラクタ
		//--------------------------------------------------------
		public Battle_UnitExecute_Guard( Battle tBattle, Battle_UnitExecute tUnitExecute )
		{
			mBattle = tBattle;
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
	
			//----------------------------------------------------
			// メッセージ表示
			//----------------------------------------------------
			
			b.uiWindowMessage.Play(b.unit[b.turn].name + "は防御した", 0, false);
			
			//----------------------------------------------------
			// 演出
			//----------------------------------------------------
			bool tZoom = false;
			// A player's guard pauses 0.8 s without moving the camera.
			if ( tSide == 0 )
			{
				//プレイヤーなら少し待つ
				yield return new WaitForSeconds(0.8f);
			}
			else
			{
				// Unlike the attacks, this zoom uses a fixed time of 0.3 and a distance of 6
				// rather than the battle's camera settings.
				yield return b.StartCoroutine( b.space.ZoomEnemyModel( tNumber, 0.3f, 6) );
				tZoom = true;
				yield return new WaitForSeconds(0.8f);
			}
			
			//----------------------------------------------------
			// ズーム状態を戻す
			//----------------------------------------------------
			
			if ( tZoom )
			{
				yield return b.StartCoroutine( b.space.ReturnCameraPosition() );
			}
		}
	}
}
