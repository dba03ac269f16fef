/*
 * Rebuilds the turn-order strip from a list of units, one element per unit in list order. Set
 * destroys the old elements and sizes the window at 70 per entry, plus 2 between entries, plus 16
 * (three units give 230, an empty list gives 14). It then creates and fills a fresh element for
 * each unit.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Battle
{
	public class UIWindowTurn : UIBase
	{
		public GameObject _UIWindowTurnElement_Prefab;
		private List<UIWindowTurnElement> mTurnWindowUnit = new List<UIWindowTurnElement>();

		public void Set(List<UnitBase> tList)
		{
			for (int ii = 0, max = mTurnWindowUnit.Count; ii < max; ++ii)
			{
				GameObject.DestroyImmediate(mTurnWindowUnit[ii].gameObject);
			}
			mTurnWindowUnit.Clear();

			var units = tList.ToArray();
			int cCount = tList.Count;
			view._h = ((70 * cCount) + (2 * (cCount - 1)) + 16);
			for (int ii = 0, max = cCount; ii < max; ++ii)
			{
                mTurnWindowUnit.Add(view.AddPrefab<UIWindowTurnElement>(_UIWindowTurnElement_Prefab, null));
				mTurnWindowUnit[ii].Set(ii, units[ii].side, units[ii].turnFace, units[ii].turnCode);
			}
		}
		void Start()
		{
		}
		void Update()
		{
		}
	}
}
