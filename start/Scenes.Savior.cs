// The scene table's Savior and Communication scenes and the prefabs they load. Savior: ChangeSavior and its panels on
// the Canvas (parties, lists, training: equipment, items, fusion, limit break; farewell, dialogs, sort), the pages
// nested as ChangeSavior shows and hides them. Communication: ChangeCommunication, the talk (CommStory) on its
// CommunicationPanel and the album's lists. Labels that the code only finds by name are made on first use.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Savior()
	{
		GameObject canvas = Canvas("MainHeaderPanel3");
		Transform body = Add("MainBodyPanel", canvas.transform).transform;
		ChangeSavior savior = canvas.AddComponent<ChangeSavior>();
		savior.SelectScripts = canvas;
		Transform top = Add("TopPanel", body).transform;
		for (int i = 1; i <= 4; i++) Icon<ListBtnIconSaviorSelect>(Add("SaviorListBtn", Add("MainPartyStatus" + i, top).transform));

		// the parties: three pages of four status plates
		Transform partyPanel = Add("PartyPanel", body).transform;
		Link(canvas.AddComponent<PartyPanel>(), "targetPanel", "layout", "brank");
		GameObject node = Item("PartyMemberNode");
		((RectTransform)node.transform).sizeDelta = new Vector2(1000, 300);
		GameObject party = Scroll<InfiniteScrollParty>(partyPanel, "PartyScrollView/PartyMemberContent", node, 3, typeof(FixedScrollRectParty));
		party.GetComponent<InfiniteScrollParty>().direction = InfiniteScroll.Direction.Horizontal;
		Link(party.AddComponent<PartyScrollPanel>(), "layout", "brank", "partyNumberImg", "PartySelectBtn:3", "party01", "party02", "party03", "partySelectOn", "partySelectOff");

		// the saviours, in the choosing page and the farewell page: one list for viewing, party choice, selling and material choice
		Transform lists = Add("ListPanel", body).transform;
		ListPanelDbSaviorMaterialSelect materials = Link(canvas.AddComponent<ListPanelDbSaviorMaterialSelect>(), "targetPanel", "layout");
		foreach (Transform panel in new[] { Add("SelectListPanel", lists).transform, Add("FarewellPanel", body).transform })
		{
			GameObject icon = Item("SaviorListBtn");
			Icon<InfiniteBtnIconSaviorSelect>(icon);
			GameObject list = Grid<SaviorListScroll>(panel, "ListBasePanel/SaviorListView/SaviorListContent", icon, 20).gameObject;
			list.AddComponent<SaviorListScrollPartySelect>();
			Link(list.AddComponent<SaviorListScrollSellSelect>(), "sellPriceSumText", "sellBtn", "deselectBtn", "saviorPossessionText");
			list.AddComponent<ContentSizeFitter>();
			list.AddComponent<GridLayoutGroup>();
			SaviorListScrollMaterialSelect choice = list.AddComponent<SaviorListScrollMaterialSelect>();
			foreach (SaviorListScroll scroll in list.GetComponents<SaviorListScroll>()) scroll.scrollbar = list.GetComponent<SaviorListScroll>().scrollbar;
			// the sort line: the order's label opens the sort dialog, its button turns the order round
			Transform drop = Add("DropList", panel).transform;
			Add("SortTxt", Tap("ListImag", drop, savior.SortDialogPage).transform);
			Tap("SelectBtn", drop, savior.ChangeOrderSetting);
			if (panel.name != "SelectListPanel") continue;
			// the material choice's OK and reset, which the page of the choosing list shows and hides
			savior.saviorListScrollMaterialSelect = choice;
			choice.okButton = materials.okButton = Tap("OkBtn", panel, choice.OkButton).gameObject;
			choice.ngButton = materials.ngButton = Tap("NoBtn", panel, choice.NgButton).gameObject;
		}
		Add("SaviorListPanel", lists);
		Add("MaterialSelectListPanel", lists);
		GameObject equipment = Item("EquipmentBtn");
		InfiniteBtnIconEquipmentSelect equipIcon = Icon<InfiniteBtnIconEquipmentSelect>(equipment);
		UnityEventTools.AddPersistentListener(equipment.GetComponent<Button>().onClick, equipIcon.OnButtonTap2);
		UnityEventTools.AddPersistentListener(equipIcon.LayerRelease.AddComponent<Button>().onClick, equipIcon.OnButtonTapRelease);
		GameObject equipments = Scroll<InfiniteScrollGrid>(Add("EquipmentListPanel", lists).transform, "EquipmentListView/EquipmentListContent", equipment, 12);
		Link(equipments.AddComponent<EquipmentListScrollSelect>(), "scrollbar");
		equipments.AddComponent<ContentSizeFitter>();
		equipments.AddComponent<GridLayoutGroup>();

		// training: equipment, items, fusion and limit break, each page with the status plates that ChangeSavior fills
		Transform training = Add("TrainingPanel", body).transform;
		Add("TrainingMainPanel", training);
		Transform equip = Add("EquipmentSaviorPanel", Add("EquipPanel", training).transform).transform;
		EquipmentSaviorPanel equipPanel = canvas.AddComponent<EquipmentSaviorPanel>();
		equipPanel.trainingStatus = Status(equip, "TrainingStatus");
		equipPanel.btnIconObj = equipPanel.trainingStatus.transform.Find("SaviorListBtn").gameObject;
		equipPanel.nameTxt = equipPanel.trainingStatus.transform.Find("NameTxt").gameObject;
		equipPanel.equipmentDetail1 = EquipSlot(equip, "EquipmentDetail 1");
		equipPanel.equipmentDetail2 = EquipSlot(equip, "EquipmentDetail 2");
		Transform itemUse = Add("ItemUsePanel", Add("ItemPanel", training).transform).transform;
		ListPanelTrainingItem items = canvas.AddComponent<ListPanelTrainingItem>();
		items.targetPanel = itemUse.gameObject;
		items.layout = Add("ItemListContent", itemUse).transform;
		canvas.AddComponent<ItemDetailPanel>();
		Transform synthesis = Add("SynthesisMainPanel", Add("SynthesisPanel", training).transform).transform;
		SynthesisMainPanel mix = canvas.AddComponent<SynthesisMainPanel>();
		Status(synthesis, "SynthesisStatus1");
		Status(synthesis, "SynthesisStatus2");
		mix.targetPanel = synthesis.gameObject;
		mix.layout = Add("MaterialImg", synthesis).transform;
		for (int i = 1; i <= 8; i++) Icon<InfiniteBtnIconSaviorSelect>(Add("SaviorListBtn" + i, mix.layout));
		mix.brank = new Sprite { name = "brank" };
		mix.ExecButton = Tap("ExecButton", synthesis, mix.OnTapExecButton).gameObject;
		Transform arousal = Add("ArousalMainPanel", Add("ArousalPanel", training).transform).transform;
		ArousalMainPanel limit = canvas.AddComponent<ArousalMainPanel>();
		Status(arousal, "ArousalStatus1");
		Status(arousal, "ArousalStatus2");
		limit.okBtn = Tap("OkBtn", arousal, savior.ArousalDialogPage);
		int before = canvas.transform.childCount;
		Link(limit, "price", "useItem:4", "useItemText:4", "maskImg:4");
		while (canvas.transform.childCount > before) canvas.transform.GetChild(before).SetParent(arousal, false);

		// the dialogs of the pages; the farewell's buttons are wired by ChangeSavior itself
		Transform dialogs = Add("DialogPanel", body).transform;
		foreach (string name in new[] { "ItemUseDialog", "ItemUseDialog 2", "ItemUseDialog 3", "SynthesisDialog 1", "SynthesisDialog 2", "SynthesisDialog 3",
			"ArousalDialog", "ArousalDialog 2", "FarewellDialog 1", "FarewellDialog 2" })
			Add(name, dialogs);
		Transform check = dialogs.Find("SynthesisDialog 1");
		Tap("OkBtn", check, mix.tapRarityOKBtn);
		Tap("NoBtn", check, mix.tapRarityNGBtn);
		mix.rarityText = Add("RarityTxt", check).AddComponent<Text>();
		mix.equipText = Add("EquipTxt", check).AddComponent<Text>();
		Tap("NoBtn", dialogs.Find("SynthesisDialog 3"), mix.tapRarityNGBtn);
		Tap("OkBtn", dialogs.Find("ArousalDialog"), savior.ArousalEndPage);
		Tap("NoBtn", dialogs.Find("ArousalDialog"), savior.ArousalDialogEndPage);
		Tap("OkBtn", dialogs.Find("ArousalDialog 2"), savior.ArousalDialogEndPage2);

		SortPanel sort = Link(Add("SortDialogPanel", canvas.transform).AddComponent<SortPanel>(), "sortToggles:8", "filterToggles:5");
		Tap("DecideBtn", sort.transform, sort.OnDecide);
		GameObject menu = Add("MenuFooterPanel", canvas.transform);
		menu.AddComponent<iTweenScripts>();
		Link(menu.AddComponent<NoTapPanel>(), "NoTap_Panel");
		menu.AddComponent<MenuFooterPanel>();
		canvas.SetActive(true);
	}

	/// <summary>A saviour's status plate of a training page: its icon (ListBtnIconSaviorSelect) named SaviorListBtn.</summary>
	static GameObject Status(Transform parent, string name)
	{
		GameObject plate = Add(name, parent);
		Icon<ListBtnIconSaviorSelect>(Add("SaviorListBtn", plate.transform));
		return plate;
	}

	/// <summary>An accessory slot of the equipment page (EquipmentDetailBtn); a tap opens the accessory list.</summary>
	static GameObject EquipSlot(Transform parent, string name)
	{
		EquipmentDetailBtn slot = Link(Add(name, parent).AddComponent<EquipmentDetailBtn>(), "AccessoriesImg", "AccessoriesName", "BarImg", "AccessoriesDetailTxt", "ConfigurationTxt");
		UnityEventTools.AddPersistentListener(slot.gameObject.AddComponent<Button>().onClick, slot.OnClick);
		Add("OkBtn", slot.transform);
		return slot.gameObject;
	}

	// the accessory chosen from the list: equip it or go back
	static void Prefab_Prefabs_EquipmentSelectPanel(GameObject template)
	{
		EquipmentSelectPanel panel = template.AddComponent<EquipmentSelectPanel>();
		panel.iconTexture = Add("IconImg", template.transform).AddComponent<Image>();
		panel.equipName = Add("NameTxt", template.transform).AddComponent<Text>();
		panel.description = Add("DescriptionTxt", template.transform).AddComponent<Text>();
		Tap("EquipBtn", template.transform, panel.EquipButton);
		Tap("ReturnBtn", template.transform, panel.BackButton);
	}

	// the effects after a fusion and a limit break: MainPanel's AnimEffect plays the voice; a tap on the panel closes it
	// (the AnimEffect of the whole panel, whose end the page waits for)
	static void Effect(GameObject template)
	{
		Add("MainPanel", template.transform).AddComponent<AnimEffect>();
		UnityEventTools.AddPersistentListener(template.AddComponent<Button>().onClick, template.AddComponent<AnimEffect>().Close);
	}
	static void Prefab_Prefabs_SynthesisEffectPanel(GameObject template) { Effect(template); }
	static void Prefab_Prefabs_ArousalEffectPanel(GameObject template) { Effect(template); }

	static void Prefab_Prefabs_MixMaterialDetailePanel(GameObject template) { template.AddComponent<MixMaterialDetailePanel>(); }

	// a training item's row: the count typed into CountInputField goes to ListBtnTrainingIcon.OnTextChange
	static void Prefab_Prefabs_ItemDetail(GameObject template)
	{
		GameObject count = Add("CountInputField", template.transform);
		UnityEventTools.AddVoidPersistentListener(count.AddComponent<InputField>().onEndEdit, count.AddComponent<ListBtnTrainingIcon>().OnTextChange);
	}

	static void Communication()
	{
		GameObject canvas = Canvas("MainHeaderPanel2");
		ChangeCommunication change = Link(canvas.AddComponent<ChangeCommunication>(), "sprite1", "sprite2");
		change.SelectPage = canvas;
		Transform body = Add("MainBodyPanel", canvas.transform).transform;
		Transform main = Add("MainBasePanel", body).transform;
		Tap("CommunicationBtn", main, change.CommunicationPage);
		Tap("AlbumBtn", main, change.AlbumPage);
		// the talk: CommStory wakes when its page is first shown
		GameObject talk = Add("CommunicationPanel", body);
		Link(talk.AddComponent<CommStory>(), "bgPanel", "fadePanel", "talkPanel", "talkFrame", "talkN0", "talkN1", "talkN2", "talkL0", "talkL1",
			"naviFrame", "navi", "iconImg", "live2d", "prmImgTop", "prmFrame", "prmImg", "prmIcon", "tapPanel").prmImgTop.sprite = new Sprite { name = "prm" };
		// the album's three tabs, each a list of AlbumListScrollController rows
		Transform album = Add("AlbumPanel", body).transform;
		UnityEngine.Events.UnityAction[] pages = { change.AlbumPage, change.AlbumPage2, change.AlbumPage3 };
		for (int i = 1; i <= 3; i++)
		{
			Tap("TabBtn " + i, album, pages[i - 1]);
			Add("TabImg " + i, album);
			// the row prefab, kept under an inactive holder so that its copies are awake
			GameObject row = Add("AlbumNode", Item("AlbumRows").transform);
			Add("LabelTxt", row.transform).AddComponent<Text>();
			GameObject content = Add("AlbumListContent", Add("AlbumListScrollView " + i, album).transform);
			Field(typeof(AlbumListScrollController), "prefab").SetValue(content.AddComponent<AlbumListScrollController>(), row.transform);
		}
		canvas.SetActive(true);
	}
}
