// The scene table's Shop, the scene that each "not enough diamonds" path loads. The code holds no shop controller, only
// its two lists on the Canvas: the items (ListPanelDbShopItem, from item_shop_mst) and the BGM (ListPanelDbShopBgm, from
// bgm_shop_mst, whose rows' play buttons go through ShopListScrollBgm on BgmContent). The shop's tabs start them, as
// its controller would; a list's onclick, which only that controller would hand in, is none.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Shop()
	{
		GameObject canvas = Canvas("MainHeaderPanel3");
		Transform body = Add("MainBodyPanel", canvas.transform).transform;
		ListPanelDbShopItem items = canvas.AddComponent<ListPanelDbShopItem>();
		items.targetPanel = Add("ItemListView", body);
		items.layout = Add("ItemContent", items.targetPanel.transform).transform;
		ListPanelDbShopBgm bgm = Link(canvas.AddComponent<ListPanelDbShopBgm>(), "soundPlay", "soundStop");
		bgm.targetPanel = Add("BgmListView", body);
		GameObject content = Add("BgmContent", bgm.targetPanel.transform);
		content.AddComponent<ShopListScrollBgm>();
		bgm.layout = content.transform;
		Transform tabs = Add("ShopTabPanel", canvas.transform).transform;
		Tap("ShopItemBtn", tabs, () => items.Init(null, null));
		Tap("ShopBgmBtn", tabs, () => bgm.Init(null, null));
		canvas.SetActive(true);
	}

	// a shop item: its buy button holds the list button (ListBtnIconShopItemSelect)
	static void Prefab_Prefabs_ItemNode(GameObject template)
	{
		Add("OkBtn", template.transform).AddComponent<ListBtnIconShopItemSelect>();
	}

	// a shop BGM: the row holds the list button, whose play button plays the sample
	static void Prefab_Prefabs_BgmNode(GameObject template)
	{
		ListBtnIconShopBgmSelect row = template.AddComponent<ListBtnIconShopBgmSelect>();
		Tap("Play＿StopBtn", template.transform, row.OnBgmBtnTap);
	}
}
