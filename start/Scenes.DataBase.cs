// The DataBase scene's prefabs: an achievement's node, whose parts the code finds deep (FindDeep makes none); the row of
// a friend search's result (ListPanelDbFriendSearch), a list button with the user's leader.
using UnityEngine;

public static partial class Scenes
{
	static void Prefab_Prefabs_AchievementListNodeX(GameObject template)
	{
		Parts(template, "OkBtn/Text", "BonusTxt", "AchievementBageImg", "IconImg", "ContentText");
	}

	static void Prefab_Prefabs_UserBaseImg(GameObject template)
	{
		Icon<ListBtnIcon>(template);
		Icon<ListBtnIconSaviorSelect>(Add("SaviorListBtn", template.transform));
	}
}
