/*
 * Runs the item-choice step of a player's turn as a coroutine. Run fills a four-slot command
 * window from the owned item list, keeps slot 2 for back, and hooks OnAction to panel picks and
 * OnExcute to the OK button. OnAction looks the item up in item_mst, shows its text, and opens
 * single or all-target frames on the player or enemy window; OnTargetPlayer and OnTargetEnemy move
 * the cursor and remember the pick. Run polls once per frame until a choice is confirmed, then
 * sets battle.state to TurnPlayer for back or UnitExecute otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BattleUIBase;

namespace Battle {
	
public class Battle_TurnPlayerItem {
	Battle mBattle;
	/// <summary>
	/// Set only by OnExcute, and only once a panel is chosen; Run clears it before waiting and
	/// checks it every frame.
	/// </summary>
	bool mExcute;
	/// <summary>
	/// Key of the chosen panel, either an item id as text or "back"; null or empty means nothing is
	/// chosen, which keeps Run's wait loop open.
	/// </summary>
	string mSelectedItem = string.Empty;
	
	public Battle_TurnPlayerItem(Battle tBattle) {
		mBattle = tBattle;
	}
	
	/// <summary>
	/// Records the picked key, highlights it and enables OK; for an item it also writes
	/// battle.itemId and prepares battle.target before OK is pressed.
	/// </summary>
	void OnAction(string tAction) {
		var battle = mBattle;
		battle.PlaySe(Battle.Se.Click);
		
		var number = battle.unit[battle.turn].number;
		
		mSelectedItem = tAction;
		battle.uiWindowCommand.Select(mSelectedItem);
		battle.uiButtonActionOK.interactive = true;
		
		if(tAction.ToLower() != "back") {
			// Every key other than back is an item id written by Run, so parsing reads it back.
			battle.itemId = int.Parse(tAction);

			Hashtable itemData = null;
			
			var leftItemList = GameManager.GetSql ("item_mst", "item_id="+battle.itemId);
			// With no master row the method returns here, keeping the selection and the enabled OK
			// button set above.
			if (leftItemList == null || (leftItemList != null && leftItemList.Count < 1)) {
				return;
			}
			
			itemData = leftItemList[0];

			battle.uiWindowCommand.SetDescriptionData((string)itemData["item_name"],(string)itemData["description"]);

			// Targeting starts on the actor's side. A player actor with effect_target 1 switches
			// to the enemy side, and a non-player actor with effect_target 2 or 3 switches to the
			// player side.
			var effectTarget = (int)itemData["effect_target"];
			var targetSide = battle.unit[battle.turn].side;
			if(targetSide == Const.SidePlayer){
				if(effectTarget == 1){
					targetSide = Const.SideEnemy;
				}
			}else{
				if(effectTarget == 2 || effectTarget == 3){
					targetSide = Const.SidePlayer;
				}
			}
			
			var effectRange = (int)itemData["effect_range"];
			if(targetSide == Const.SidePlayer){
				battle.uiWindowEnemy.HideTargetFrameAll();
				battle.uiWindowPlayer.HideTargetFrameAll();
				if(effectRange == Const.EffectRangeSingle){
					battle.uiWindowPlayer.SetTargetingStateAll(battle.unitPlayer, true, true, OnTargetPlayer);
					
					// The default cursor is the remembered target: one value for the whole battle,
					// or one per acting player unit when targetIndividual is set. A range other
					// than single shows frames on every unit and sets no target.
					var previousTarget = -1;
					if(!battle.targetIndividual) {
						previousTarget = battle.previousTargetPlayer;
					}else{
						previousTarget = battle.unitPlayer[number].previousTargetPlayer;
					}
					battle.target = battle.uiWindowPlayer.ShowDefaultTargetFrame(battle.unitPlayer, true, previousTarget);
				}else{
					battle.uiWindowPlayer.ShowTargetFrameAll(battle.unitPlayer, true);
				}
			}else{
				battle.uiWindowPlayer.HideTargetFrameAll();
				battle.uiWindowEnemy.HideTargetFrameAll();
				if(effectRange == Const.EffectRangeSingle){
					battle.uiWindowEnemy.SetTargetingStateAll(true, OnTargetEnemy);
					
					var previousTarget = -1;
					if(!battle.targetIndividual) {
						previousTarget = battle.previousTargetEnemy;
					}else{
						previousTarget = battle.unitPlayer[number].previousTargetEnemy;
					}
					battle.target = battle.uiWindowEnemy.ShowDefaultTargetFrame(previousTarget);
				}else{
					battle.uiWindowEnemy.ShowTargetFrameAll();
				}
			}
		}else{
			battle.uiWindowCommand.SetDescriptionData(string.Empty,string.Empty);
			battle.uiWindowPlayer.HideTargetFrameAll();
			battle.uiWindowEnemy.HideTargetFrameAll();
		}
	}

	
	/// <summary>
	/// With no current target (negative) the frame appears at once; otherwise the cursor glides
	/// from the old index over 0.1 seconds, so the old value must be passed before battle.target is
	/// overwritten. The result becomes the remembered default.
	/// </summary>
	void OnTargetPlayer(int tTargetPlayer) {
		var battle = mBattle;
		if(battle.target < 0) {
			battle.target = tTargetPlayer;
			if(battle.target >= 0) {
				battle.uiWindowPlayer[battle.target].ShowTargetFrame(0.0f);
			}
		} else {
			battle.StartCoroutine(battle.uiWindowPlayer.MoveCursor(battle, battle.target, tTargetPlayer, 0.1f));
			battle.target = tTargetPlayer;
		}

		var number = battle.unit[battle.turn].number;
		if(!battle.targetIndividual) {
			battle.previousTargetPlayer = battle.target;
		}else{
			battle.unitPlayer[number].previousTargetPlayer = battle.target;
		}
	}

	void OnTargetEnemy(int tTargetEnemy) {
		var battle = mBattle;
		if(battle.target < 0) {
			battle.target = tTargetEnemy;
			if(battle.target >= 0) {
				battle.uiWindowEnemy[battle.target].ShowTargetFrame(0.0f);
			}
		} else {
			battle.StartCoroutine(battle.uiWindowEnemy.MoveCursor(battle, battle.target, tTargetEnemy, 0.1f));
			battle.target = tTargetEnemy;
		}

		var number = battle.unit[battle.turn].number;
		if(!battle.targetIndividual) {
			battle.previousTargetEnemy = battle.target;
		}else{
			battle.unitPlayer[number].previousTargetEnemy = battle.target;
		}
	}

	
	/// <summary>
	/// A press with nothing selected is ignored.
	/// </summary>
	void OnExcute() {
		if(!string.IsNullOrEmpty(mSelectedItem)) {
			mExcute = true;
		}
	}
	
	public IEnumerator Run() {
		var battle = mBattle;
		battle.state = Battle.State.Unknown;
		
		var number = battle.unit[battle.turn].number;
		
		mSelectedItem = null;
		UIWindowCommand.PanelData[] panelData = new UIWindowCommand.PanelData[4];
		
		// Collects every owned item id in list order; i later also indexes item_data for the owned
		// count.
		int[] tItemIdArray = new int[GameManager.item_data.Count];
		for (int i = 0; i < GameManager.item_data.Count; i++) {
			tItemIdArray[i] = (int)GameManager.item_data[i]["item_id"];
		}

		Hashtable itemData = null;
		
		int panelCount = tItemIdArray.Length;
		int j = 0;
		// Slots from the item count up to 3 get blank disabled panels; with four or more ids none
		// are filled here.
		for (int k = panelCount; k < 4; k++) {
			panelData[k] = new UIWindowCommand.PanelData(string.Empty, 
			                                             true, 
			                                             string.Empty, 
			                                             string.Empty, 
			                                             string.Empty, 
			                                             -1, 
			                                             null, 
			                                             new Rect(), 
			                                             null);
		}
		
		for (int i = 0; i < panelCount; i++) {
			var tItemId = tItemIdArray[i];
			
			var leftItemList = GameManager.GetSql ("item_mst", "item_id="+tItemId);
			if (leftItemList != null && leftItemList.Count > 0) {
				itemData = leftItemList[0];
			
				// Slot 2 belongs to back, so found items land in slots 0, 1 and then 3.
				var index = j;
				if(index == 2) {
					index = 3;
				}

				// Icon number from id: below 10000 subtract 1, otherwise subtract 10001, padded to
				// three digits; id 5 gives 004 and id 10003 gives 002.
				var itemId2 = 0;
				if(tItemId < 10000) {
					itemId2 = tItemId - 1;
				}else{
					itemId2 = tItemId - 10001;
				}
				var tIcon = GameManager.GetSprite(string.Format("image/icon/item/ic04000099{0:D3}.png", itemId2));
				if (tIcon == null) {
					Debug.Log(tIcon + " is null");
					yield break;
				}
				
				// Text is remaining/owned, e.g. 2/3; the panel is disabled when the remaining
				// count in battle.itemNum is 0.
				var numStr = battle.itemNum[tItemId.ToString()] + "/" + GameManager.item_data[i]["num"].ToString();
				panelData[index] = new UIWindowCommand.PanelData(tItemId.ToString(),
				                                             (int)battle.itemNum[tItemId.ToString()]==0, 
				                                             string.Empty, 
				                                             string.Empty, 
				                                             string.Empty, 
				                                             -1, 
				                                             tIcon, 
				                                             new Rect(0, 0, 200,200), 
				                                             numStr);
				j++;
			}
		}
		// Written last, so back overwrites anything the loops placed in slot 2.
		panelData[2] = new UIWindowCommand.PanelData("back", false, 
		                                             "戻る",
		                                             "BACK",
		                                             null, 
		                                             0, 
		                                             null, 
		                                             new Rect(), 
		                                             null);
		
		battle.uiWindowCommand.Set(true, panelData);
		battle.uiWindowCommand.SetInformationType(UIWindowCommand.InformationType.Description);
		battle.uiWindowCommand.Select(mSelectedItem);
		battle.uiWindowCommand.onSelected = OnAction;
		
		battle.uiWindowCommand.FadeIn(0.0f, 0.25f);
		battle.uiButtonActionOK.onClick = OnExcute;
		battle.uiButtonActionOK.interactive = false;
		mExcute = false;
		battle.uiButtonActionOK.FadeIn(0.0f, 0.25f);
		battle.uiWindowInfoBar.SetMessage("使用するアイテムを選択してください", 0.0f, 0.25f);
		mSelectedItem = null;
		
		battle._Canvas.blocksRaycasts = true;
		battle._Screen._image.raycastTarget = false;
		var tDone = false;
		// Ends only when not paused, a choice exists, and OK was pressed or back was chosen.
		while(!tDone) {
			if(!battle.isPause && !string.IsNullOrEmpty(mSelectedItem) && (mExcute || mSelectedItem == "back")) {
				tDone = true;
			}
			yield return null;
		}
		
		battle._Canvas.blocksRaycasts = false;
		
		battle.uiWindowPlayer.HideTargetFrameAll();
		battle.uiWindowEnemy.HideTargetFrameAll();
		battle.uiWindowInfoBar.FadeOutMessage(0.0f, 0.1f);
		battle.uiWindowCommand.FadeOut(0.0f, 0.1f);
		battle.uiButtonActionOK.FadeOut(0.0f, 0.1f);
		// Back waits out the 0.1 second fades and returns to the turn-command state; an item keeps
		// battle.itemId and battle.target as chosen and moves on to UnitExecute.
		if(mSelectedItem == "back") {
			yield return new WaitForSeconds(0.1f);
			battle.state = Battle.State.TurnPlayer;
			yield break;
		}else{
			battle.PlaySe(Battle.Se.Click);
		}
		
		battle.uiWindowMessage.FadeIn(0.0f, 0.1f);
		battle.uiWindowPlayer[number].Up();
		battle.uiWindowTurn.FadeOut(0.0f, 0.1f);
		
		yield return new WaitForSeconds(0.1f);
		
		battle.state = Battle.State.UnitExecute;
		
		yield return null;
	}
}
}
