/*
 * Looks up a GameObject by exact name among itself and its descendants; with duplicate names, the
 * first in GetComponentsInChildren order wins.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	// 自分と子孫から名前の一致する最初のオブジェクトを探す（includeInactive が false なら非アクティブは除く）。見つからなければ null。
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false)
	{
		foreach (Transform child in self.GetComponentsInChildren<Transform>(includeInactive))
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}
}
