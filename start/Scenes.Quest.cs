// The scene table's parts for the quest scenes (Quest, Rizarudo): the buttons their scenes wire and the prefabs whose
// components and links the code needs.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>A button at name under parent that calls the given methods when tapped, as the inspector wires it.</summary>
	static Button Wire(Transform parent, string name, params UnityAction[] calls)
	{
		Transform t = parent.Find(name);
		Button button = t.GetComponent<Button>() ?? t.gameObject.AddComponent<Button>();
		foreach (UnityAction call in calls) UnityEventTools.AddPersistentListener(button.onClick, call);
		return button;
	}

	// the result's buttons: retry (the EN check) and its dialog's OK back to the quest's party page, EN recovery for diamonds
	// or the shop without them, and the conquered area's governance
	static void ResultButtons(GameObject canvas, ChangeRizarudo result, EnRecover recover, ResultUnitPanel units, FadeScript fade)
	{
		ClickDecision click = canvas.GetComponent<ClickDecision>();
		// the dialogs that the result shows in its DialogPanel (the EN recovery one stands beside it: the code finds its text deep while DialogPanel is off)
		Transform dialogs = Add("DialogPanel", canvas.transform).transform;
		Transform restart = ((Button)Field(typeof(ResultUnitPanel), "ReStartBtn").GetValue(units)).transform;
		Wire(restart.parent, restart.name, result.RetryPage);
		Wire(dialogs, "RetryDialog/OkBtn", () => click.OnClick((int)ClickDecision.BACK.RETURN_QUEST_BTN), fade.FadeQuest);
		Wire(canvas.transform, "EnRecoverDialog/OkBtn", result.DiaNumCheck);
		Wire(dialogs, "EnRecoverEndDialog/OkBtn", result.DialogEndPage);
		Wire(dialogs, "SellDiaDialog/OkBtn", recover.ChangeSceneShop);
		Transform area = ((Button)Field(typeof(ResultUnitPanel), "AreaBtn").GetValue(units)).transform;
		Wire(area.parent, area.name, () => click.OnClick((int)ClickDecision.BACK.NEW_GOVERNANCE), fade.FadeQuest);
	}

	/// <summary>A list of kind T on the canvas that lays its buttons out in panel.</summary>
	static T Panel<T>(GameObject canvas, Transform panel) where T : ListPanelIcon
	{
		T list = canvas.AddComponent<T>();
		list.targetPanel = panel.gameObject;
		list.layout = Add("layout", panel).transform;
		return list;
	}

	// an area's row of the governance details (ListPanelDbGovernanceArea): its consul and the button to change them
	static void Prefab_Prefabs_GovernanceDetail(GameObject template)
	{
		Icon<ListBtnIconSaviorSelect>(Add("SaviorListBtn", template.transform));
		Icon<ListBtnIconGovernance>(Add("ChangeBtn", template.transform));
	}

	// a floor of the training tower: its tap (ClickImg) shows the floor's details, with the floor's images
	static GameObject TowerFloor()
	{
		GameObject floor = Item("TowerNode");
		TowerQuestBtn button = Link(Add("ClickImg", floor.transform).AddComponent<TowerQuestBtn>(), "onNode", "nomalNode", "noNode");
		Field(typeof(TowerQuestBtn), "questNumberTxt").SetValue(button, Add("QuestNumberTxt", floor.transform).AddComponent<Text>());
		Field(typeof(TowerQuestBtn), "itemBaseImg").SetValue(button, Add("ItemBaseImg", floor.transform).AddComponent<Image>());
		Field(typeof(TowerQuestBtn), "lockImg").SetValue(button, Add("LockImg", floor.transform).AddComponent<Image>());
		Wire(floor.transform, "ClickImg", button.OnButtonTap);
		return floor;
	}

	// the tower quest's settings page: the details under `ConfirmationPanel 2/InformationPanel 2`, with the tabs it finds deep
	static void TowerSettings(TowerBattleSettingPanel settings, Transform body)
	{
		Transform information = Add("InformationPanel 2", Add("ConfirmationPanel 2", body).transform).transform;
		foreach (string panel in new[] { "InformationDetailPanel", "TrendDetailPanel", "LimitDetailPanel", "RemunerationDetailPanel" }) Add(panel, information);
		for (int i = 1; i <= 4; i++) Add("TabImg " + i, information);
		Field(typeof(TowerBattleSettingPanel), "parentPanel").SetValue(settings, information);
	}

	// the dialog of a held saviour (SaviorListScroll): its OK takes the saviour along to be rescued
	static void Prefab_Prefabs_PrisonerMainPanel(GameObject template) { template.AddComponent<PrisonerMainPanel>(); }

	// a saviour's row of the result's second page (ResultUnitPanel)
	static void Prefab_Prefabs_RizarudoStatus(GameObject template) { Icon<ListBtnIconSaviorSelect>(Add("SaviorListBtn", template.transform)); }
}
