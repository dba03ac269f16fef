/*
 * Holds the Battle reference and a Battle_UnitExecute_Win built with this instance. Run simply
 * waits for that victory sequence to finish. The three properties expose the animation, damage and
 * recover runner fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class Battle_Win
	{
		private Battle mBattle;
		private Battle_UnitExecute_Win mWin;
		private Battle_UnitExecute_PlayAnimation mPlayAnimation;
		private Battle_UnitExecute_PlayDamage mPlayDamage;
		private Battle_UnitExecute_PlayRecover mPlayRecover;
		
		public Battle_Win(Battle tBattle)
			
		{
			mBattle = tBattle;
			// Passing this lets the victory runner keep a reference back to the object that owns
			// it.
			mWin = new Battle_UnitExecute_Win(tBattle, this);
		}

		public Battle_UnitExecute_PlayAnimation playAnimation
		{
			get {
				return mPlayAnimation;
			}
		}

		public Battle_UnitExecute_PlayDamage playDamage
		{
			get {
				return mPlayDamage;
			}
		}

		public Battle_UnitExecute_PlayRecover playRecover
		{
			get {
				return mPlayRecover;
			}
		}

		public IEnumerator Run()
		{
			Battle b = mBattle;

			yield return b.StartCoroutine (mWin.Run ());

		}
	}
}
