/*
 * Shared base for turn coroutines. Subclasses assign mBattle, then use DeSkill to count down the
 * acting unit's timed skills and showMessage to write battle text.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Battle
{
	public class Battle_TurnBase  // 基底クラス
	{
		protected Battle mBattle;

		public Battle_TurnBase() { }

		/// <summary>
		/// Counts down each of the acting unit's skill entries that carry proc_turn. A stored 3
		/// becomes 2 and its per-turn effect is started without waiting. An entry whose count
		/// reaches 0 runs playSupport instead, and that count is not written back.
		/// </summary>
		protected IEnumerator DeSkill()
		{
			Battle b = mBattle;
			bool isVisibleSave = b.uiWindowMessage.isVisible;

			UnitBase unit = b.unit[b.turn];
			if (unit.skillList != null)
			{
				// Iterating a copy keeps the loop valid if skillList changes while it yields.
				foreach (Hashtable ht in new List<Hashtable>(unit.skillList))
				{
					if (ht["proc_turn"] != null)
					{
						int procTurn = (int)ht["proc_turn"] - 1;  // 持続ターン数を取得しカウントダウン
						if (procTurn == 0)
						{
							// 効果無くなったのでターンスキルの発動終了
							yield return b.StartCoroutine(b.unitExecute.playSupport.Run(unit.side, 1, unit.number, -1, ht));
						}
						else
						{
							ht["proc_turn"] = procTurn;
							// 毎ターン効果がある処理を起動
							b.StartCoroutine(ExecuteByProcType(ht, unit));
						}
					}
				}
			}

			// Fades the message window again only if these effects opened it.
			if (!isVisibleSave && b.uiWindowMessage.isVisible)
			{
				b.uiWindowMessage.FadeOut(0, 0.1f);
				yield return new WaitForSeconds(0.1f);
			}

			yield return null;
		}

		/// <summary>
		/// Empty or null text does nothing. A hidden window fades in for 0.1 s and gets fresh text;
		/// a visible one has the text appended.
		/// </summary>
		protected IEnumerator showMessage(string s)
		{
			Debug.Log("Battle_TurnBase:showMessage:" + s);
			if (!string.IsNullOrEmpty(s))
			{
				Battle b = mBattle;
				if (!b.uiWindowMessage.isVisible)
				{
					b.uiWindowMessage.FadeIn(0, 0.1f);
					yield return new WaitForSeconds(0.1f);
					b.uiWindowMessage.Play(s, 0, false);
				}
				else
				{
					b.uiWindowMessage.PlayAdd(s, 0, false);
				}
			}
		}

		/// <summary>
		/// Only proc_type 119 does anything; other types finish after one frame.
		/// </summary>
		private IEnumerator ExecuteByProcType(Hashtable tData, UnitBase tUnit)
		{
			Battle b = mBattle;
			int tProcType = (int)tData["proc_type"];

			switch (tProcType)
			{
				case 119:  // 行動阻害解除
					int tTargetSide = (int)tData["target_side"];
					int tTargetType = (int)tData["target_type"];
					int tTargetNumber = (int)tData["target_number"];
					yield return b.StartCoroutine(b.unitExecute.playRecover.Run(tTargetSide, tTargetType, tTargetNumber, (Hashtable)tData["proc_data"]));
					break;
			}
			yield return null;
		}
	}
}
