/*
 * Switches the visibility of a battle screen's panels, dialogs, command images and party images,
 * and keeps no game data beyond one string. Start looks up each object by name once, then has the
 * ChangeBattle on SelectScripts reset the screen through BattlePage. Apart from that one call, the
 * public methods are called from outside this class and none of them calls another. Each command
 * page writes all 26 command images, so the chosen ones end up on and the rest off. The last page
 * of each row stores a party key in DeleteContents, and ChangeParty later reads it to hide the
 * matching party image, so such a page has to run before ChangeParty can act.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every field except SelectScripts is private and stays null until Start fills it, so this
/// component must have started before any of its page methods is called.
/// </summary>
public class ChangeBattle : MonoBehaviour
{
	/// <summary>
	/// Assigned in the Inspector. Start takes the ChangeBattle on this object and calls BattlePage
	/// on it, so the object has to carry that component; otherwise GetComponent finds nothing and
	/// the call throws.
	/// </summary>
	public GameObject SelectScripts;

	string resultBackContents;
	GameObject BG_Panel;
	GameObject Main_Panel;
	GameObject MainBody_Panel;
	GameObject MainHeader_Panel;
	GameObject Battle_Panel;
	GameObject BattleTopBase_Panel;
	GameObject BattleMain_Panel;
	/// <summary>
	/// Command images are named by two digits, row then step. Row 1 has steps 1 to 6 and rows 2 to
	/// 5 have steps 1 to 5, which gives the 26 images that every command page sets.
	/// </summary>
	GameObject Command_Img11;
	GameObject Command_Img12;
	GameObject Command_Img13;
	GameObject Command_Img14;
	GameObject Command_Img15;
	GameObject Command_Img16;
	GameObject Command_Img21;
	GameObject Command_Img22;
	GameObject Command_Img23;
	GameObject Command_Img24;
	GameObject Command_Img25;
	GameObject Command_Img31;
	GameObject Command_Img32;
	GameObject Command_Img33;
	GameObject Command_Img34;
	GameObject Command_Img35;
	GameObject Command_Img41;
	GameObject Command_Img42;
	GameObject Command_Img43;
	GameObject Command_Img44;
	GameObject Command_Img45;
	GameObject Command_Img51;
	GameObject Command_Img52;
	GameObject Command_Img53;
	GameObject Command_Img54;
	GameObject Command_Img55;
	/// <summary>
	/// BattlePage hides these four. The withdrawal and major-damage panels each have a show method
	/// and a hide method here, while the victory and continue panels only have a show method.
	/// </summary>
	GameObject WithdrawalDialog_Panel;
	GameObject MajorDamage_Panel;
	GameObject Victory_Panel;
	GameObject Continue_Panel;
	/// <summary>
	/// The sort and error dialogs each have a show and hide pair, and BattlePage hides both.
	/// </summary>
	GameObject SortDialog_Panel;
	GameObject ErorrDialog_Panel;
	/// <summary>
	/// There is one party image per slot from 1 to 5. ChangeParty hides at most one of them per
	/// call, and no method here shows them again.
	/// </summary>
	GameObject BattleParty_Img1;
	GameObject BattleParty_Img2;
	GameObject BattleParty_Img3;
	GameObject BattleParty_Img4;
	GameObject BattleParty_Img5;
	/// <summary>
	/// These three are shown together by AnimationCamera and hidden together by BattlePage.
	/// </summary>
	GameObject Sub_Camera;
	GameObject Sub_Canvas;
	GameObject Eff_Heart_1;
	/// <summary>
	/// Holds the key of the party slot to hide. Only BattleCommandPage14, 24, 34, 44 and 54 write
	/// it, and only ChangeParty reads it. It stays null until one of those pages runs and then
	/// keeps its last value.
	/// </summary>
	String DeleteContents;

	/// <summary>
	/// Unity calls this once, before the first frame update. GameObject.Find only returns active
	/// objects, so each named object must be active in the scene when this runs. An object that is
	/// inactive or renamed leaves its field null, and the first SetActive call on that field
	/// throws.
	/// </summary>
	void Start()
	{
		// The search strings must match the hierarchy names exactly, spaces included.
		Main_Panel = GameObject.Find("MainPanel");
		MainBody_Panel = GameObject.Find("MainBodyPanel");
		MainHeader_Panel = GameObject.Find("MainHeaderPanel");
		Battle_Panel = GameObject.Find("BattlePanel");
		BattleTopBase_Panel = GameObject.Find("BattleTopBasePanel");
		BattleMain_Panel = GameObject.Find("BattleMainPanel");
		// Each command image is found as "CommandImg " followed by the same row and step digits as
		// its field name, for example "CommandImg 11" for Command_Img11.
		Command_Img11 = GameObject.Find("CommandImg 11");
		Command_Img12 = GameObject.Find("CommandImg 12");
		Command_Img13 = GameObject.Find("CommandImg 13");
		Command_Img14 = GameObject.Find("CommandImg 14");
		Command_Img15 = GameObject.Find("CommandImg 15");
		Command_Img16 = GameObject.Find("CommandImg 16");
		Command_Img21 = GameObject.Find("CommandImg 21");
		Command_Img22 = GameObject.Find("CommandImg 22");
		Command_Img23 = GameObject.Find("CommandImg 23");
		Command_Img24 = GameObject.Find("CommandImg 24");
		Command_Img25 = GameObject.Find("CommandImg 25");
		Command_Img31 = GameObject.Find("CommandImg 31");
		Command_Img32 = GameObject.Find("CommandImg 32");
		Command_Img33 = GameObject.Find("CommandImg 33");
		Command_Img34 = GameObject.Find("CommandImg 34");
		Command_Img35 = GameObject.Find("CommandImg 35");
		Command_Img41 = GameObject.Find("CommandImg 41");
		Command_Img42 = GameObject.Find("CommandImg 42");
		Command_Img43 = GameObject.Find("CommandImg 43");
		Command_Img44 = GameObject.Find("CommandImg 44");
		Command_Img45 = GameObject.Find("CommandImg 45");
		Command_Img51 = GameObject.Find("CommandImg 51");
		Command_Img52 = GameObject.Find("CommandImg 52");
		Command_Img53 = GameObject.Find("CommandImg 53");
		Command_Img54 = GameObject.Find("CommandImg 54");
		Command_Img55 = GameObject.Find("CommandImg 55");
		// This lookup name has no "Panel" suffix, unlike the other dialog lookups, so renaming the
		// object means changing this string to match.
		WithdrawalDialog_Panel = GameObject.Find("WithdrawalDialog");
		MajorDamage_Panel = GameObject.Find("MajorDamagePanel");
		Victory_Panel = GameObject.Find("VictoryPanel");
		Continue_Panel = GameObject.Find("ContinuePanel");
		SortDialog_Panel = GameObject.Find("SortDialogPanel");
		ErorrDialog_Panel = GameObject.Find("ErorrDialogPanel");
		// Party images use "BattlePartyImg " plus the slot number, the same number as the
		// "BattlePartyN" key that ChangeParty matches.
		BattleParty_Img1 = GameObject.Find("BattlePartyImg 1");
		BattleParty_Img2 = GameObject.Find("BattlePartyImg 2");
		BattleParty_Img3 = GameObject.Find("BattlePartyImg 3");
		BattleParty_Img4 = GameObject.Find("BattlePartyImg 4");
		BattleParty_Img5 = GameObject.Find("BattlePartyImg 5");
		Sub_Camera = GameObject.Find("Sub Camera");
		Sub_Canvas = GameObject.Find("Sub Canvas");
		Eff_Heart_1 = GameObject.Find("Eff Heart 1");

    	// BattlePage runs on the component attached to SelectScripts. That can be this instance or
    	// another ChangeBattle. If it is another one, its own Start must already have filled its
    	// fields.
    	ChangeBattle script = SelectScripts.GetComponent<ChangeBattle>();
		// After this call the starting look no longer depends on what was active in the scene: the
		// battle and main panels are on, and the command images, dialogs and animation objects are
		// off.
		script.BattlePage();
	}

	void Update()
	{
		
	}

	/// <summary>
	/// Puts the whole screen into its base state and hides any command page or dialog that was
	/// showing. Party images are not touched, so slots hidden by ChangeParty stay hidden after a
	/// reset.
	/// </summary>
	public void BattlePage()
	{
		// These three battle panels are switched on here and nowhere else in this class, and no
		// method turns them off.
		Battle_Panel.SetActive(true);
		BattleTopBase_Panel.SetActive(true);
		BattleMain_Panel.SetActive(true);
		// All 26 command images start hidden, and a command page then shows the ones for the
		// current step.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
		
		// Victory and continue have no hide method, so this reset is the only place in the class
		// that turns them off again.
		WithdrawalDialog_Panel.SetActive(false);
		MajorDamage_Panel.SetActive(false);
		Victory_Panel.SetActive(false);
		Continue_Panel.SetActive(false);

		// The main panels are switched on together with the battle panels, and nothing in this
		// class turns them off.
		MainBody_Panel.SetActive(true);
    	Main_Panel.SetActive(true); 
		MainHeader_Panel.SetActive(true);
		// Hiding the sort and error dialogs here means a reset also closes them, in addition to
		// their own end methods.
		SortDialog_Panel.SetActive(false);
		ErorrDialog_Panel.SetActive(false);

		// Only AnimationCamera shows these three objects, and this reset is the only way back.
		Sub_Camera.SetActive(false);
		Sub_Canvas.SetActive(false);
		Eff_Heart_1.SetActive(false);
	}

	//キャラ１が未行動
	public void BattleCommandPage11()
	{
		// Step 1 of row 1 shows image 11 alone. Because every command page writes all 26 images,
		// the result does not depend on the page shown before. For example, after
		// BattleCommandPage54 has shown 55, this call hides 55 and shows 11.
		Command_Img11.SetActive(true);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ１が未行動、１未行動
	public void BattleCommandPage12()
	{
		// Step 2 shows 11, 12 and 13 together, so 11 from step 1 stays visible.
		Command_Img11.SetActive(true);
		Command_Img12.SetActive(true); 
		Command_Img13.SetActive(true);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ１が未行動、２未行動
	public void BattleCommandPage13()
	{
		// Step 3 turns off 11 to 13 and shows 14 alone.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(true);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ１が未行動、２未行動,１行動ポップアップボタン表示
	public void BattleCommandPage14()
	{
		// Step 4 shows 15 alone and also records slot 1 for ChangeParty.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(true);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);

		// After this, a ChangeParty call hides BattleParty_Img1. The text must match ChangeParty's
		// first comparison character for character, or that call does nothing.
		DeleteContents = "BattleParty1";
	}
	//キャラ１が未行動、２未行動,１行動ポップアップボタン表示、１ポップアップボタン表示
	public void BattleCommandPage15()
	{
		// Step 5 shows 16 alone, and row 1 is the only row with this step. This method does not
		// change DeleteContents, so it keeps the last key written; after BattleCommandPage14 that
		// key is "BattleParty1".
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(true);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);


	}
	//キャラ２が未行動
	public void BattleCommandPage21()
	{
		// Row 2 follows row 1's pattern. Step 1 shows 21 alone and turns off anything a row 1 page
		// left on.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(true); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ２が未行動
	public void BattleCommandPage22()
	{
		// Shows 21, 22 and 23 at once, as step 2 of row 1 does with 11 to 13.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(true); 
		Command_Img22.SetActive(true); 
		Command_Img23.SetActive(true);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ２が未行動
	public void BattleCommandPage23()
	{
		// Shows 24 alone, and 21 to 23 go off.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(true);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ２が未行動、２ポップアップボタン表示
	public void BattleCommandPage24()
	{
		// Row 2 ends here with 25 and its slot key. It has no sixth step of its own.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(true);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);

		// Points ChangeParty at slot 2 and replaces any key that an earlier row left.
		DeleteContents = "BattleParty2";
	}
	//キャラ３が未行動
	public void BattleCommandPage31()
	{
		// Row 3 starts with 31 alone, which also hides any image another row had on.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(true); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ３が未行動
	public void BattleCommandPage32()
	{
		// Shows 31, 32 and 33 together.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(true); 
		Command_Img32.SetActive(true); 
		Command_Img33.SetActive(true);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ３が未行動
	public void BattleCommandPage33()
	{
		// Shows 34 alone; 31 to 33 go off.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(true);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ３が未行動,キャラ３ポップアップボタン表示
	public void BattleCommandPage34()
	{
		// The last step of row 3 shows 35 alone and then writes its slot key.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(true);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);

		// This key is spelled to match ChangeParty's third branch, the one that hides
		// BattleParty_Img3.
		DeleteContents = "BattleParty3";
	}
	//キャラ４が未行動
	public void BattleCommandPage41()
	{
		// Row 4 starts with 41 alone.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(true); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ４が未行動
	public void BattleCommandPage42()
	{
		// Shows 41, 42 and 43 together, as step 2 does in every row.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(true); 
		Command_Img42.SetActive(true); 
		Command_Img43.SetActive(true);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ４が未行動
	public void BattleCommandPage43()
	{
		// Shows 44 alone.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(true);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ４が未行動,キャラ４ポップアップボタン表示
	public void BattleCommandPage44()
	{
		// The last step of row 4 shows 45 and then sets slot 4 as the one ChangeParty hides.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(true);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);

		// This replaces any earlier key, so only the most recent popup page decides which slot
		// ChangeParty hides.
		DeleteContents = "BattleParty4";
	}
	//キャラ５が未行動
	public void BattleCommandPage51()
	{
		// Row 5 starts with 51 alone.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(true); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ５が未行動
	public void BattleCommandPage52()
	{
		// Shows 51, 52 and 53 together.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(true); 
		Command_Img52.SetActive(true); 
		Command_Img53.SetActive(true);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(false);
	}
	//キャラ５が未行動
	public void BattleCommandPage53()
	{
		// Shows 54 alone.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(true);
		Command_Img55.SetActive(false);
	}
	//キャラ５が未行動
	public void BattleCommandPage54()
	{
		// The last step of row 5 shows 55 alone and then writes the slot 5 key.
		Command_Img11.SetActive(false);
		Command_Img12.SetActive(false); 
		Command_Img13.SetActive(false);
		Command_Img14.SetActive(false);
		Command_Img15.SetActive(false);
		Command_Img16.SetActive(false);
		Command_Img21.SetActive(false); 
		Command_Img22.SetActive(false); 
		Command_Img23.SetActive(false);
		Command_Img24.SetActive(false);
		Command_Img25.SetActive(false);
		Command_Img31.SetActive(false); 
		Command_Img32.SetActive(false); 
		Command_Img33.SetActive(false);
		Command_Img34.SetActive(false);
		Command_Img35.SetActive(false);
		Command_Img41.SetActive(false); 
		Command_Img42.SetActive(false); 
		Command_Img43.SetActive(false);
		Command_Img44.SetActive(false);
		Command_Img45.SetActive(false);
		Command_Img51.SetActive(false); 
		Command_Img52.SetActive(false); 
		Command_Img53.SetActive(false);
		Command_Img54.SetActive(false);
		Command_Img55.SetActive(true);

		// After this, a ChangeParty call hides BattleParty_Img5, the last branch it checks.
		DeleteContents = "BattleParty5";
	}
	//撤退ダイアログ
	public void BattleWithdrawalDialogPage()
	{
		// Only switches this panel on. The command images and DeleteContents are left as they
		// were, so the current command page stays active while the dialog is open.
		WithdrawalDialog_Panel.SetActive(true);
	}
	//撤退ダイアログキャンセルボタン
	public void BattleWithdrawalDialogPage1()
	{
		// Turns the withdrawal dialog off again without touching anything else.
		WithdrawalDialog_Panel.SetActive(false);
	}
	//瀕死ダメージ
	public void BattleMajorDamagePage()
	{
		// BattleMajorDamagePage1 is the counterpart that hides this panel, and BattlePage hides it
		// as well.
		MajorDamage_Panel.SetActive(true);
	}
	//瀕死ダメージ
	public void BattleMajorDamagePage1()
	{
		// Turns only the major-damage panel off.
		MajorDamage_Panel.SetActive(false);
	}
	//ビクトリーダイアログ
	public void BattleVictoryPage()
	{
		// This class has no method that hides this panel except BattlePage.
		Victory_Panel.SetActive(true);
	}
	//コンティニューダイアログ
	public void BattleContinuePage()
	{
		// As with the victory panel, only BattlePage turns this one off again.
		Continue_Panel.SetActive(true);
	}
	/// <summary>
	/// SortDialogEndPage is the matching hide for this dialog.
	/// </summary>
	public void SortDialogPage()
	{
		SortDialog_Panel.SetActive(true);
	}
	public void SortDialogEndPage()
	{
		SortDialog_Panel.SetActive(false);
	}
	/// <summary>
	/// ErorrDialogEndPage is the matching hide for this dialog.
	/// </summary>
	public void ErorrDialogPage()
	{
		ErorrDialog_Panel.SetActive(true);
	}
	public void ErorrDialogEndPage()
	{
		ErorrDialog_Panel.SetActive(false);
	}
	/// <summary>
	/// Hides the party image whose slot key is in DeleteContents. A key that matches none of the
	/// five branches, including null before any popup page has run, leaves everything as it is. The
	/// key is not cleared afterwards, so a second call hides the same slot again, which changes
	/// nothing. For example, after BattleCommandPage34 has set "BattleParty3", this hides
	/// BattleParty_Img3.
	/// </summary>
	public void ChangeParty()
	{
		// C# string == compares text, so the key only has to have the same characters, not be the
		// same instance.
		if(DeleteContents == "BattleParty1")
		{
			BattleParty_Img1.SetActive(false);
		}
		else if(DeleteContents == "BattleParty2")
		{
			BattleParty_Img2.SetActive(false);
		}
		else if(DeleteContents == "BattleParty3")
		{
			BattleParty_Img3.SetActive(false);
		}
		else if(DeleteContents == "BattleParty4")
		{
			BattleParty_Img4.SetActive(false);
		}
		else if(DeleteContents == "BattleParty5")
		{
			BattleParty_Img5.SetActive(false);
		}

	}

	//アニメーション
	public void AnimationCamera()
	{
		// Shows the sub camera, sub canvas and heart effect together. No method hides them again
		// except BattlePage.
		Sub_Camera.SetActive(true);
		Sub_Canvas.SetActive(true);
		Eff_Heart_1.SetActive(true);
	}

	/// <summary>
	/// Because it is static, it can be called without a ChangeBattle instance. It returns
	/// GameManager.BackContents unchanged and uses no field of this class.
	/// </summary>
	public static string getBackContents()
	
	{
		return GameManager.BackContents;
	}
}
