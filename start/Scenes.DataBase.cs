// The DataBase scene's prefabs whose parts the code finds deep (FindDeep makes none): an achievement's node.
using UnityEngine;

public static partial class Scenes
{
	static void Prefab_Prefabs_AchievementListNodeX(GameObject template)
	{
		Parts(template, "OkBtn/Text", "BonusTxt", "AchievementBageImg", "IconImg", "ContentText");
	}
}
