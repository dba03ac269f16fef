/*
 * Runs the boss encounter's opening as a coroutine while the battle is held in State.Unknown. It
 * plays the appearance sound and the leader's battle-start voice, then waits for unit and message
 * tweens to settle. It then runs Battle.AppearBoss and fades the message window, waiting for the
 * fade. Last, it re-enables the space camera and player window, hands over to State.UnitActivate
 * and sets the tutorial battle id.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
	public class Battle_Boss
	{
		private Battle mBattle;

		public Battle_Boss(Battle tBattle)
		{
			mBattle = tBattle;
		}

		public IEnumerator Run()
		{
			Battle b = mBattle;
			b.state = Battle.State.Unknown;

			b.PlaySe(Battle.Se.BossAppear);

			// Only the first living unit with member_type 1 gets a voice, because the loop stops
			// there.
			for (int i = 0; i < b.unitPlayer.Count; ++i)
			{
				if (b.unitPlayer[i].exist && b.unitPlayer[i].hp > 0 && b.unitPlayer[i].member_type == 1)
				{	//リーダーの英傑
					GameManager.playVoice(((UnitPlayer)b.unit[i]).saviorId - 1, 	//英傑ＩＤ
						13, 0, false, false);	// 戦闘開始時
					break;
				}
			}

			{
				bool tBusy = true;
				while (tBusy)
				{
					
					yield return null;
					tBusy = false;
					if (b.uiWindowPlayer.isAnyTweenPlayingOfUnit)
					{
						tBusy = true;
					}
					if (b.uiWindowMessage.isAnyTweenPlaying)
					{
						tBusy = true;
					}
				}
			}

			bool isBossCamera = false;
			Transform t = null;

			yield return b.StartCoroutine(b.AppearBoss());

			b.uiWindowMessage.FadeOut(0, 0.1f);
			yield return new WaitWhile(() => b.uiWindowMessage.isAnyTweenPlaying);

			b.space.spaceCamera.gameObject.SetActive(true);
			if (isBossCamera)
			{
				GameObject.Destroy(t.gameObject);
				Resources.UnloadUnusedAssets();
			}
			b.uiWindowPlayer.gameObject.SetActive(true);

			b.state = Battle.State.UnitActivate;  // ターンスキル起動

			b.setTutorialBattleId();

			yield return null;
		}
	}
	

}
