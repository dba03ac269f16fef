/*
 * Drives the Savior scene as user 100014 through party editing, equipment, fusion, limit break,
 * dismissal, locking, details and communication, the item list, and sorting and filtering. Play
 * logs in, boots past the title and loads Savior, and Training adds the training page and one of
 * its sub-pages. Checks read the captured log for endpoints and JSON request bodies, GameManager's
 * gold and deck, the local database, and the text or state of named UI objects. The gold figures
 * share one start: a 200-gold sale reaches 20200, so the user begins with 20000.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Savior scene's jobs as the seeded trainer (user 100014) does them with typed lines, against the server stand-in.</summary>
	public class SaviorTests : ServerRun
	{
		/// <summary>Logs in as the seeded trainer, opens the Savior scene and runs the lines; returns what the game printed.</summary>
		static string Play(params string[] lines)
		{
			Run.Login("100014", "existingUserToken000000000000014");
			// Goes straight from the title to Savior, so Main's news is never opened.
			return Run.Lines(new[] { "run", "click StartBtn", "frames 300", "scene Savior", "run" }.Concat(lines).ToArray());
		}

		/// <summary>
		/// The sub-page name is sent to Canvas after the training page opens, for example
		/// SelectListPageEquip.
		/// </summary>
		static string[] Training(string page) { return new[] { "send Canvas TrainingPage", "run", "send Canvas " + page, "run" }; }

		[Fact]
		public void PartyEditSavesMembersAndLeaderAndRefusesAPartyWithoutLeader()
		{
			// Slot 3 of the first party takes list entry 1, and slot 1 takes entry 4. Leaving
			// saves the party, and reloading Savior shows the stored names.
			string log = Play("send Canvas PartyMemberPage", "run",
				"click PartyMemberPanel0/MainImg/SaviorListBtn3", "frames 90", "click SaviorListContent/SaviorListBtn1", "frames 90",
				"click PartyMemberPanel0/MainImg/SaviorListBtn1", "frames 90", "click SaviorListContent/SaviorListBtn4", "frames 90",
				"click MainFooterPanel/BackBtn", "frames 150", "scene Savior", "run");
			Assert.Contains("/1.0/update_deck.php", log);
			Assert.Equal("ルナ", Run.Text("MainPartyStatus1/NameTxt"));
			Assert.Equal("シオン", Run.Text("MainPartyStatus3/NameTxt"));

			// PartySelectBtnTap 2 switches to the second party. Only slot 6 is filled there, so
			// leaving is refused.
			log = Run.Lines("send Canvas PartyMemberPage", "run", "send PartyMemberContent PartySelectBtnTap 2", "frames 60",
				"click PartyMemberPanel1/MainImg/SaviorListBtn6", "frames 90", "click SaviorListContent/SaviorListBtn6", "frames 90",
				"click MainFooterPanel/BackBtn", "frames 60");
			Assert.Equal("パーティ02のリーダーがセットされていません", Run.Text("ErorrDialogPanel(Clone)/DialogPanel/Panel/ErrorText"));
			// update_deck is never sent for the refused party.
			Assert.DoesNotContain("/1.0/update_deck.php", log);
		}

		[Fact]
		public void TheSecondPartyChosenOnTheQuestPageIsSentAndEditedThere()
		{
			Run.Login("100014", "existingUserToken000000000000014");
			// From the quest list, the lines open stage 1's first quest and scroll to the second
			// party, whose first member opens the edit.
			string log = Run.Lines(Run.ToQuestList.Concat(new[] { "send Canvas OnSelStage 1", "run", "click QuestListContent/SaviorListBtn1", "run",
				"scroll PartyMemberContent -1000 0", "frames 60", "click PartyMemberNode2/SaviorListBtn1", "frames 200",
				"click PartyMemberPanel1/MainImg/SaviorListBtn5", "frames 90", "click SaviorListContent/SaviorListBtn1", "frames 90",
				"click MainFooterPanel/BackBtn", "frames 400" }).ToArray());
			Assert.Contains("\"select_deck_id\":2", log);
			// The edited member, saviour 45, is sent as party 2's first member.
			Assert.Contains("{\"member_type\":1,\"user_savior_id\":45,\"deck_id\":2,\"disp_order\":1}", log);
			Assert.Equal("Quest", Scene);
			// deck_id becomes 2, the party chosen on the quest page.
			Assert.Equal(2, GameManager.deck_id);
			// The quest page shows the edited party's updated member.
			Assert.Equal("50", Run.Text("PartyMemberNode2/SaviorListBtn1/LayerLv2"));
		}

		[Fact]
		public void AnAccessoryEquippedShowsInTheStatsAndComesOff()
		{
			string log = Play(Training("SelectListPageEquip").Concat(new[] { "click SaviorListContent/SaviorListBtn1", "run",
				"click EquipmentDetail 2", "run", "click EquipmentListContent/EquipmentListBtn1", "run", "click EquipBtn", "run" }).ToArray());
			// With the accessory equipped, DEF reads 125 with (+15) shown beside it.
			Assert.Equal("125", Run.Text("TrainingStatus/StatusImg/DefTxt 2"));
			Assert.Equal("(+15)", Run.Text("TrainingStatus/StatusImg/DefTxt Up"));
			log += Run.Lines("click MainFooterPanel/BackBtn", "frames 120");
			// Leaving sends equip 1 to link accessory 2 to saviour 45, and the database stores the
			// link.
			Assert.Contains("\"accessory_data\":[{\"equip\":1,\"user_savior_id\":45,\"user_accessory_id\":2}]", log);
			Assert.Equal(45, (int)GameManager.GetSqlOne("get_accessory", "user_accessory_id = 2")["user_savior_id"]);

			// reopened, the worn accessory counts once
			Run.Lines("click SaviorListContent/SaviorListBtn1", "run");
			// DEF still reads 125; counting the bonus a second time would make it 140.
			Assert.Equal("125", Run.Text("TrainingStatus/StatusImg/DefTxt 2"));
			// LayerRelease takes the worn accessory off, and the two back clicks send the change.
			log = Run.Lines("click EquipmentDetail 1", "run",
				"click EquipmentListContent/EquipmentListBtn1/LayerRelease", "run", "click MainFooterPanel/BackBtn", "frames 60",
				"click MainFooterPanel/BackBtn", "frames 120");
			Assert.Contains("\"accessory_data\":[{\"equip\":0,\"user_savior_id\":45,\"user_accessory_id\":2}]", log);
			// A user_savior_id of 0 means the accessory is no longer worn.
			Assert.Equal(0, (int)GameManager.GetSqlOne("get_accessory", "user_accessory_id = 2")["user_savior_id"]);
		}

		[Fact]
		public void FusionShowsPriceAndExpThenLevelsTheBaseForGoldAndMaterials()
		{
			// ベル (Lv 2) fed ルナ (Lv 5) and a mix material
			Play(Training("SelectListPageSynthesis").Concat(new[] { "click SaviorListContent/SaviorListBtn6", "run",
				"click MaterialImg/SaviorListBtn1", "frames 90", "click SaviorListContent/SaviorListBtn4", "click SaviorListContent/SaviorListBtn7",
				"click SelectListPanel/OkBtn", "frames 90" }).ToArray());
			// The preview prices the fusion at 400 gold and shows the base at level 7, with 1250
			// exp and 397 ATK.
			Assert.Equal("400", Run.Text("SynthesisMainPanel/PriceImg/PriceTxt 2"));
			Assert.Equal("7", Run.Text("SynthesisStatus2/LvImg/LvTxt 1"));
			Assert.Equal("1250", Run.Text("SynthesisStatus2/StatusImg/ExpTxt 2"));
			Assert.Equal("397", Run.Text("SynthesisStatus2/StatusImg/AtkTxt 2"));
			string log = Run.Lines("click SynthesisMainPanel/ExecButton", "frames 10", "click SynthesisDialog 1/OkBtn", "frames 120",
				"click SynthesisEffectPanel(Clone)", "frames 60");
			// The fusion is sent as mix_savior, and the effect panel is clicked away before the
			// checks.
			Assert.Contains("/1.0/mix_savior.php", log);
			// what the preview promised comes back
			Assert.Equal("7", Run.Text("SynthesisStatus1/LvImg/LvTxt 1"));
			// The base's status after the fusion matches the preview's level and ATK.
			Assert.Equal("397", Run.Text("SynthesisStatus1/StatusImg/AtkTxt 2"));
			// Gold goes from 20000 to 19600 after the 400-gold fusion.
			Assert.Equal(19600, GameManager.gold);
			// get_mix_material holds 2 rows after the fusion.
			Assert.Equal(2, GameManager.GetSql("get_mix_material").Count);
		}

		[Fact]
		public void LimitBreakSpendsTheAwakeMaterialAndRaisesTheLevelCap()
		{
			string log = Play(Training("SelectListPageArousal").Concat(new[] { "click SaviorListContent/SaviorListBtn2", "run",
				"click ArousalMainPanel/OkBtn", "frames 10", "click ArousalDialog/OkBtn", "frames 120", "click ArousalEffectPanel(Clone)", "frames 60" }).ToArray());
			Assert.Contains("/1.0/awake_savior.php", log);
			// The level cap shown after the limit break is 45.
			Assert.Equal("45", Run.Text("ArousalStatus1/LvImg/LvTxt 3"));
			// Gold goes from 20000 to 19500, so the limit break costs 500.
			Assert.Equal(19500, GameManager.gold);
			// The user's awake material 1 is used up.
			Assert.Equal(0, (int)GameManager.GetSqlOne("get_awake_material", "awake_material_id = 1")["num"]);
		}

		[Fact]
		public void WithoutEnoughAwakeMaterialsTheLimitBreakDoesNotGo()
		{
			string log = Play(Training("SelectListPageArousal").Concat(new[] { "click SaviorListContent/SaviorListBtn1", "run",
				"click ArousalMainPanel/OkBtn", "frames 30" }).ToArray());
			// The material counter reads 1/2, and the OK button is disabled.
			Assert.Equal("1/2", Run.Text("ArousalMainPanel/useItemText 1"));
			Assert.False(Program.Lookup("ArousalMainPanel/OkBtn").GetComponent<Button>().interactable);
			// No active ArousalDialog exists anywhere in the scene, so clicking the disabled OK
			// opens nothing.
			Assert.DoesNotContain(Engine.SceneObjects(), g => g.activeInHierarchy && g.name == "ArousalDialog");
			Assert.DoesNotContain("/1.0/awake_savior.php", log);
		}

		[Fact]
		public void DismissalPaysThePricesOfSaviorsAndMaterialsButNotOfPartyOrLockedOnes()
		{
			string log = Play("send Canvas FarewellPage", "frames 90", "click SaviorListContent/SaviorListBtn2", "click SaviorListContent/SaviorListBtn5",
				"click SaviorListContent/SaviorListBtn6", "click SaviorListContent/SaviorListBtn8", "frames 5");
			// Four entries are picked, but the total is 200. The request sells only saviour 44 and
			// mix material 3.
			Assert.Equal("200", Run.Text("SaviorListContent/sellPriceSumText"));
			log += Run.Lines("click SaviorListContent/sellBtn", "frames 10", "click FarewellDialog 1/OkBtn", "frames 150");
			Assert.Contains("\"sell_savior_data\":[{\"user_savior_id\":44}]", log);
			Assert.Contains("\"sell_mix_material_data\":[{\"user_mix_material_id\":3}]", log);
			// Gold goes from 20000 to 20200 after the 200-gold sale.
			Assert.Equal(20200, GameManager.gold);
			// The user holds 8 saviours out of 50 slots after the sale.
			Assert.Equal("8/50", Run.Text("SaviorListContent/saviorPossessionText"));
		}

		[Fact]
		public void ASaviorLockedFromTheSellListLeavesTheSale()
		{
			Play("send Canvas FarewellPage", "frames 90", "click SaviorListContent/SaviorListBtn6", "frames 5");
			// Entry 6 alone adds 100 to the sale total.
			Assert.Equal("100", Run.Text("SaviorListContent/sellPriceSumText"));
			// a long press opens its details, whose lock goes to the server; back in the list it can no longer be sold
			Program.Lookup("SaviorListContent/SaviorListBtn6").GetComponent<LongTapButton>().onLongPress.Invoke();
			// The long press above is invoked directly on LongTapButton, without a typed line,
			// before these lines open the details and lock.
			string log = Run.Lines("frames 30", "click SaviorDetailPanel/LockButton", "frames 30", "click MainFooterPanel/BackBtn", "frames 90");
			// Entry 6 is saviour 44, and the lock sends favorite 1 for it.
			Assert.Contains("\"savior_data\":[{\"user_savior_id\":44,\"favorite\":1}]", log);
			// Once locked, it drops out of the sale total, cannot be selected and shows the lock
			// mark.
			Assert.Equal("0", Run.Text("SaviorListContent/sellPriceSumText"));
			Assert.False(Program.Lookup("SaviorListContent/SaviorListBtn6").GetComponent<Button>().interactable);
			Assert.True(Program.Lookup("SaviorListContent/SaviorListBtn6/LayerLockMark").activeSelf);
		}

		[Fact]
		public void DetailsShowStatsAndSkillsLockTheSaviorAndTalkOpensCommunication()
		{
			string log = Play("send Canvas SelectListPageSaviorList", "run", "click SaviorListContent/SaviorListBtn3", "run");
			// Entry 3's details show 480 LP and its skill.
			Assert.Equal("480", Run.Text("LPTxt 2"));
			Assert.Equal("ブレイブ", Run.Text("SkillTxt"));
			log += Run.Lines("click SaviorDetailPanel/LockButton", "frames 30");
			Assert.Contains("/1.0/favorite_savior.php", log);
			// The lock is stored in the database as favorite 1 for saviour 40.
			Assert.Equal(1, (int)GameManager.GetSqlOne("get_savior", "user_savior_id = 40")["favorite"]);
			log += Run.Lines("click SaviorDetailPanel/CharaBtn", "run", "send Canvas CommunicationPage", "run", "send CommunicationPanel StartComm", "run",
				"send Canvas AlbumPage", "run");
			Assert.Equal("Communication", Scene);
			// Substring starts the search at start_friendship.php, so the id must appear in that
			// request or after it. Substring throws if the request never appears.
			Assert.Contains("\"user_savior_id\":40", log.Substring(log.IndexOf("start_friendship.php")));
			// The album of the saviour in Communication lists its first entry's unlock label.
			Assert.Equal("解放条件0", Run.Text("AlbumListContent/AlbumNode(Clone)/LabelTxt"));
		}

		[Fact]
		public void TheItemListShowsTheTrainingItemsAndRefusesMoreThanAreHeld()
		{
			Play(Training("SelectListPageItemUse").Concat(new[] { "click SaviorListContent/SaviorListBtn1", "run" }).ToArray());
			Assert.Equal("経験値の書", Run.Text("ItemListContent/SaviorListBtn1/ItemName"));
			// The user holds 3 of the first item.
			Assert.Equal("3", Run.Text("ItemListContent/SaviorListBtn1/PossessionNumber/NumberTxt"));
			// The second item's count field is disabled.
			Assert.False(Program.Lookup("ItemListContent/SaviorListBtn2/CountInputField").GetComponent<InputField>().interactable);
			// Typing 2 is accepted; typing 9, more than the 3 held, opens the error dialog, and
			// the field keeps 2.
			Run.Lines("type SaviorListBtn1/CountInputField 2", "type SaviorListBtn1/CountInputField 9", "frames 30");
			Assert.Equal("所持数を超えた値を入力しています", Run.Text("ErorrDialogPanel(Clone)/DialogPanel/Panel/ErrorText"));
			Assert.Equal("2", Program.Lookup("SaviorListBtn1/CountInputField").GetComponent<InputField>().text);
		}

		[Fact]
		public void SortAndFilterChangeTheOrderOfTheList()
		{
			Play("send Canvas SelectListPageSaviorList", "run", "click SelectListPanel/DropList/ListImag", "frames 5",
				"click sortToggles 1", "click sortToggles 4", "click DecideBtn", "frames 5");
			// sortToggles 1 and 4 choose ATK order, which SortTxt then shows.
			Assert.Equal("ATK順", Run.Text("SelectListPanel/DropList/ListImag/SortTxt"));
			// The first seven entries' LayerLv2 values come out in descending order.
			Assert.Equal(new[] { "160", "140", "140", "120", "120", "100", "100" }, Levels(7));
			// SelectBtn reverses the order to ascending.
			Run.Lines("click SelectListPanel/DropList/SelectBtn", "frames 5");
			Assert.Equal(new[] { "100", "100", "120", "120", "140", "140", "160" }, Levels(7));
			// types 1, 3 and 4 off: the type 2 saviours and the locked one stay
			Run.Lines("click SelectListPanel/DropList/ListImag", "frames 5", "click filterToggles 2", "click filterToggles 4", "click filterToggles 5",
				"click DecideBtn", "frames 5");
			// Three entries remain, and a fourth does not exist, so Lookup throws.
			Assert.Equal(new[] { "100", "100", "120" }, Levels(3));
			Assert.Throws<ArgumentException>(() => Program.Lookup("SelectListPanel/ListBasePanel/SaviorListView/SaviorListContent/SaviorListBtn4"));
		}

		static string[] Levels(int n)
		{
			// List entries are numbered from 1, so Range(1, n) reads the LayerLv2 text of
			// SaviorListBtn1 through SaviorListBtn{n}.
			return Enumerable.Range(1, n).Select(i => Run.Text("SelectListPanel/ListBasePanel/SaviorListView/SaviorListContent/SaviorListBtn" + i + "/LayerLv2")).ToArray();
		}

		[Fact]
		public void SaviorsAboveTheSixthLevelFindTheirNextExp()
		{
			Run.Login("100004", "existingUserToken000000000000004");
			string log = Run.Lines("run", "click StartBtn", "frames 300", "scene Savior", "run");
			// User 100004 has saviours above level 6; loading Savior for them logs no outOfRange,
			// and the third party member shows level 28.
			Assert.DoesNotContain("outOfRange", log);
			Assert.Equal("28", Run.Text("MainPartyStatus3/LvImg/LvTxt 1"));
		}
	}
}
