/*
 * Drives the Gatya scene through typed lines for seeded users and checks each outcome in three
 * places: the captured console log for API calls and their JSON parameters, the local user
 * database through GameManager.GetSql and GetSqlOne, and the text of named UI objects through
 * Run.Text. Each test starts with Gatya, which logs in, boots past the title and loads the scene
 * before its own lines run. Later Run.Lines calls continue the same session, so their checks
 * depend on the state the earlier lines left. ServerRun stops the server after each test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Gatya scene's summons and material scout as a returning player does them with typed lines, against the server stand-in.</summary>
	public class GatyaTests : ServerRun
	{
		/// <summary>Logs in as a seeded user, opens the Gatya scene and runs the lines; returns what the game printed.</summary>
		static string Gatya(string user, params string[] lines)
		{
			// The token is built from the user id: for "100001", Substring(3) is "001", which
			// gives the same token Run.Login uses by default.
			Run.Login(user, "existingUserToken000000000000" + user.Substring(3));
			// The prefix boots the title, taps start, waits for Main and switches straight to
			// Gatya. The 300 and 60 frames give each step time to load before the caller's lines
			// run.
			return Run.Lines(new[] { "run", "click StartBtn", "frames 300", "scene Gatya", "frames 60" }.Concat(lines).ToArray());
		}

		/// <summary>
		/// The scout enters 1 in angelInputField between the two material pages;
		/// ScoutWithTooFewMaterialsDoesNotGo rewrites only that line.
		/// </summary>
		static readonly string[] Scout = { "send Canvas FreePanelPage", "frames 30", "type angelInputField 1", "send Canvas FreePanelPage2", "frames 10",
			"send Canvas TapExecScout", "frames 300" };

		/// <summary>The name of the saviour or accessory that the user database got last.</summary>
		static string Last(string kind)
		{
			// Saviour master rows are keyed by unit_id and other kinds by kind + "_id". For
			// "accessory" the id is read as accessory_id from the get_accessory row with the
			// highest user_accessory_id, then matched in accessory_mst to return accessory_name.
			string key = kind == "savior" ? "unit_id" : kind + "_id";
			object id = GameManager.GetSqlOne("get_" + kind, null, "order by user_" + kind + "_id desc")[key];
			return (string)GameManager.GetSqlOne(kind + "_mst", key + " = " + id)[kind + "_name"];
		}

		[Fact]
		public void DiamondSummonsOfOneAndElevenShowEachSaviorStoreThemAndTakeDiamonds()
		{
			string log = Gatya("100001", "send Canvas GatyaSaviorPage", "frames 30", "click GatyaSaviorImg1/TollBtn1", "click TollPanel/YesBtn",
				"frames 500", "click charaImg", "frames 30");
			// The single summon sends count 1 for summon 3, and the user then holds five saviours.
			Assert.Contains("\"count\":1,\"summon_id\":3", log);
			Assert.Equal(5, GameManager.GetSql("get_savior").Count);
			Assert.Equal(Last("savior"), Run.Text("StatusImg 01/NameTxt"));
			Run.Lines("click MainFooterPanel/BackBtn", "frames 100", "click etcList 1", "frames 60");
			// The header goes from the 120 diamonds Main shows for 100001 to 110, so one summon
			// costs 10.
			Assert.Equal("110", Run.Text("MainHeaderPanel3/DiaText"));

			log = Run.Lines("click GatyaSaviorImg1/TollBtn2", "click TollPanel/YesBtn", "frames 500", "click SaviorImg 11", "frames 30");
			// The 10+1 button sends count 11, so 5 + 11 = 16 saviours are stored.
			Assert.Contains("\"count\":11,\"summon_id\":3", log);
			Assert.Equal(16, GameManager.GetSql("get_savior").Count);
			Assert.Equal(Last("savior"), Run.Text("StatusImg 01/NameTxt"));
			Run.Lines("click MainFooterPanel/BackBtn", "frames 100");
			// Back from the results, BasePanel holds 11 children, matching the count of this
			// summon.
			Assert.Equal(11, Program.Lookup("BasePanel").transform.childCount);
			Run.Lines("click etcList 1", "frames 60");
			// The 10+1 summon costs 100 diamonds: 110 - 100 = 10.
			Assert.Equal("10", Run.Text("MainHeaderPanel3/DiaText"));
		}

		[Fact]
		public void TooFewDiamondsAskToBuyAndGoToTheShop()
		{
			Gatya("100003", "send Canvas GatyaSaviorPage", "frames 30", "click GatyaSaviorImg1/TollBtn1");
			// With too few diamonds, the confirm button already reads as a purchase button before
			// it is clicked.
			Assert.Equal("購入", Run.Text("TollPanel/YesBtn/Text"));
			string log = Run.Lines("click TollPanel/YesBtn", "frames 30");
			Assert.Equal("ダイヤが不足しています。\n購入しますか？", Run.Text("ErorrDialogPanel(Clone)/DialogPanel/Panel/ErrorText"));
			log += Run.Lines("click ErorrDialogPanel(Clone)/DialogPanel/RightBtn", "frames 100");
			// Choosing to buy leaves for the Shop without any do_summon call in the log.
			Assert.DoesNotContain("do_summon", log);
			Assert.Equal("Shop", Scene);
		}

		[Fact]
		public void AccessorySummonShowsAndStoresTheAccessories()
		{
			string log = Gatya("100001", "send Canvas GatyaAccessoryPage", "frames 30", "click GatyaItemImg0/TollBtn2", "click TollPanel/YesBtn",
				"frames 300", "click ItemIcon11", "frames 30");
			Assert.Contains("API = get_accessory", log);
			// The accessory summon's result is fetched through get_accessory and leaves the user
			// with 13 accessories.
			Assert.Equal(13, GameManager.GetSql("get_accessory").Count);
			Assert.Equal(Last("accessory"), Run.Text("ItemDetailPanel/ItemName"));
			// The header's 120 diamonds drop to 70 for this accessory summon.
			Assert.Equal(70, GameManager.diamond);
		}

		[Fact]
		public void MaterialScoutTakesTheMaterialsAndGivesASavior()
		{
			string log = Gatya("100001", Scout.Concat(new[] { "click Chara2DImg", "frames 30" }).ToArray());
			Assert.Contains("API = do_scout", log);
			// Entering 1 uses up all of material 1, and gold falls from 5000 to 4900.
			Assert.Equal(0, (int)GameManager.GetSqlOne("get_summon_material", "summon_material_id = 1")["num"]);
			Assert.Equal(4900, GameManager.gold);
			Assert.Equal(5, GameManager.GetSql("get_savior").Count);
			Assert.Equal(Last("savior"), Run.Text("StatusImg 01/NameTxt"));
		}

		[Fact]
		public void ScoutWithTooFewMaterialsDoesNotGo()
		{
			// Only the input line contains "Field 1", so this scout asks for 2 of the material,
			// which is more than the user holds.
			string log = Gatya("100001", Scout.Select(l => l.Replace("Field 1", "Field 2")).ToArray());
			Assert.Equal("登録素材が足りません", Run.Text("ErorrDialogPanel(Clone)/DialogPanel/Panel/ErrorText"));
			Assert.DoesNotContain("do_scout", log);
			// The user still has four saviours, the count before any summon or scout.
			Assert.Equal(4, GameManager.GetSql("get_savior").Count);
		}

		[Fact]
		public void TheSummonsPlatesDialogAndDetailsShowTheMastersRows()
		{
			Gatya("100001", "send Canvas GatyaSaviorPage", "frames 30", "click GatyaSaviorImg1/TollBtn2");
			Assert.Equal("100個", Run.Text("GatyaSaviorImg1/TollBtn2/Text"));
			Assert.Equal("通常召喚", Run.Text("TollPanel/TollTitleTxt 1"));
			Assert.Equal("セイバーを10+1体召喚します。", Run.Text("TollPanel/TollTxt 1"));
			// The dialog's texts come from the summon's master row, matching the 100 shown on the
			// plate.
			Assert.Equal("100", Run.Text("TollPanel/TollTxt 6"));
			Assert.Equal("1", Run.Text("TollPanel/TollTxt 12"));
			Run.Lines("click TollPanel/NoBtn", "click GatyaSaviorImg1/DetailBtn");
			// The details button loads summon 3's detail page, which is the id the summon requests
			// send.
			Assert.EndsWith("/static/summon/detail/?summon_id=3", Program.Lookup("DetailMainTxt").GetComponent<WebView>().url);
		}
	}
}
