/*
 * Plays one or more story scripts in turn. loadScr looks up each queued scenario id, caches its
 * JSON script on disk (downloading it if absent) and decodes it, then PlayScr runs the commands of
 * the first "main" block. Each command is chosen by its leading type code. Fades, slides and typed
 * dialogue run as nested coroutines that share inputMode and skip, so a tap or the skip button
 * cuts whatever effect is running short. Slide reads its endpoints from the sldSx/sldEx fields,
 * which callers set before starting it. When the scripts end, the scene chosen by
 * GameManager.ret_story is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class BattleStory : MonoBehaviour
{
	public GameObject bgPanel;

	public GameObject chBody0;
	public GameObject chFace0;
	public GameObject chBody1;
	public GameObject chFace1;

	public GameObject fadePanel;
	public GameObject talkPanel;

	public GameObject talkFrame;
	public Text talkCh;
	public Text talkN0;
	public Text talkN1;
	public Text talkN2;
	public Text talkL0;
	public Text talkL1;

	public GameObject histFrame;
	public Text histCh;
	public Text histN0;
	public Text histN1;
	public Text histN2;
	public Text histL0;
	public Text histL1;

	public GameObject iconImg;
	public GameObject skipBtn;

	/// <summary>
	/// Gates some commands: several run only when mode is 0, and others are ignored when mode is 2;
	/// Start sets it to 0.
	/// </summary>
	protected int mode = 0;

	/// <summary>
	/// Set only by OnSkip and cleared by the end command (type 28); effects check it when they
	/// start and finish at once.
	/// </summary>
	private bool skip = false;
	/// <summary>
	/// Becomes true when the first background command finishes; until then Update ignores touches.
	/// </summary>
	private bool noready = false;
	private bool fadein = false;

	/// <summary>
	/// scrbuf holds the whole decoded script, curscr the active block of its "main" list, curpos
	/// the index within that block, and scr the current command, which TalkDisp also reads.
	/// </summary>
	private Hashtable scrbuf;
	private List<object> curscr;
	private int curpos;
	private List<object> scr;

	private string username;

	/// <summary>
	/// Wrapped dialogue lines, plus the line and character cursors used while typing them out.
	/// </summary>
	private List<string> talkLine;
	private int talklpos;
	private int talkcpos;

	/// <summary>
	/// INPUT_STOP is the value every effect, typing and wait-icon loop polls so that it can end
	/// early; Update sets it on a tap.
	/// </summary>
	private readonly int INPUT_STOP = 0;
	private readonly int INPUT_EFFECT = 1;
	private readonly int INPUT_TALKING = 2;
	private readonly int INPUT_ICON = 3;
	private int inputMode;
	private bool panelBackuped;

	/// <summary>
	/// talkFrDisp stays 0 until the talk frame has faded in once, then is 1; histFrDisp becomes
	/// true once the history frame is shown.
	/// </summary>
	private float talkFrDisp;
	private bool histFrDisp;

	/// <summary>
	/// Slot indexes into chstt, chBody and chFace. CHARA_SIDE gives the target x for position codes
	/// 0, 1 and 2, and ±1440 is the offscreen x used for slide-ins and slide-outs.
	/// </summary>
	private readonly int CH_HIND = 0;
	private readonly int CH_FORE = 1;
	private readonly int[] CHARA_SIDE = { 0, -290, 290 };
	private readonly int CHARA_SLD_R = 1440;
	private readonly int CHARA_SLD_L = -1440;

	private List<object> charaname_data;
	private List<object> bg_data;
	private List<object> chara_data;

	private ChBank[] chstt = new ChBank[2];
	private GameObject[] chBody = new GameObject[2];
	private GameObject[] chFace = new GameObject[2];

	private Texture2D bgImg;
	private Sprite bgSpr;
	private Color fadebg = Color.black;

	/// <summary>
	/// True while both slots are used as a front/back pair through the z-order argument of command
	/// 11.
	/// </summary>
	private bool chdual = false;

	/// <summary>
	/// sld is the slot being slid in, or -1; sldSx and sldEx are the start and end x that Slide
	/// reads.
	/// </summary>
	private int sld = 0;
	private int sldSx = 0;
	private int sldEx = 0;
	private int sldSy = 0;
	private int sldEy = 0;

	private List<object> bgm_data;
	private List<object> se_data;
	private List<object> voice_data;

	/// <summary>
	/// Hides portraits, frames, the wait icon and the skip button, and makes the fade panel opaque
	/// black so the scene stays covered until a background command fades it out.
	/// </summary>
	void Start()
	{
		mode = 0;
		inputMode = INPUT_STOP;

		print("savior BattleStory.Start");
		chBody0.SetActive(false);
		chFace0.SetActive(false);
		chBody1.SetActive(false);
		chFace1.SetActive(false);

		talkFrame.SetActive(false);
		histFrame.SetActive(false);
		iconImg.SetActive(false);

		talkFrame.SetActive(false);
		histFrame.SetActive(false);

		skipBtn.SetActive(false);

		fadePanel.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		// Placeholder texture; each background load replaces its size and content.
		bgImg = new Texture2D(100, 100);
		chstt[CH_HIND] = new ChBank();
		chstt[CH_FORE] = new ChBank();
		// Slot CH_HIND maps to chBody0/chFace0 and CH_FORE to chBody1/chFace1; every later slot
		// access goes through these arrays.
		chBody[CH_HIND] = chBody0;
		chBody[CH_FORE] = chBody1;
		chFace[CH_HIND] = chFace0;
		chFace[CH_FORE] = chFace1;

		// Captured once here for the ###myname### substitution in TalkDisp.
		username = GameManager.nickname;

		StartCoroutine(loadScr());
	}

	/// <summary>
	/// Acts only after the first background is shown. A finished touch forces INPUT_STOP, which
	/// ends the current slide, fade, typing or blinking wait icon, so PlayScr moves on.
	/// </summary>
	void Update ()
	{
		if (noready) {
			if (Input.touchCount>0)
			{
				Touch TouchInfo = Input.GetTouch(0);
				if (TouchInfo.phase == TouchPhase.Began)
				{
				}
				else if (TouchInfo.phase == TouchPhase.Moved)
				{
				}
				else if (TouchInfo.phase == TouchPhase.Ended)
				{
					if (inputMode != INPUT_STOP) {
						inputMode = INPUT_STOP;
					}
				}
				else if (TouchInfo.phase == TouchPhase.Canceled)
				{
				}
			}
		}
	}

	/// <summary>
	/// After this, effects end on their first step, TalkDisp never enters the typing or wait-icon
	/// modes, and character commands update slot state without loading images.
	/// </summary>
	public void OnSkip()
	{
		skipBtn.SetActive(false);
		skip = true;
		inputMode = INPUT_STOP;
	}

	private IEnumerator loadScr()
	{
		Connecting con = GameManager.GetConnecting();

		// && binds tighter than ||, so the check runs when exactly one scenario is queued with
		// tutorialid at least 9, or whenever ret_story is 7.
		if (
			GameManager.scenario.Count == 1 && GameManager.tutorialid >= 9 ||
			GameManager.ret_story == 7) {

			Hashtable ht = GameManager.GetSqlOne("get_scenario", "scenario_id = " + GameManager.scenario[0]);
			// A missing row sends status 1 and a row with status 1 sends status 2; the scenario
			// list is then re-fetched through DlApi.
			if (ht == null || ((ht.ContainsKey("status") && (int)ht["status"] == 1))) {
				Hashtable req = new Hashtable();
				Hashtable sst = new Hashtable();
				Hashtable ssta = new Hashtable();

				sst["scenario_id"] = GameManager.scenario[0];
				sst["status"] = ht != null ? 2 : 1;

				ssta["1"] = sst;
				req["scenario_data"] = ssta;

				Hashtable res = null;
				yield return StartCoroutine(con.Ajax("update_scenario",req,(Hashtable r) => {res = r;}));

				bool master = false;
				yield return StartCoroutine(con.DlApi("get_scenario",null,(bool r)=>{master=r;}));
			}
		}

		// Scenarios play in list order. An id missing from scenario_mst shows an error dialog and
		// ends the coroutine without changing scene.
		foreach (int sid in GameManager.scenario) {
			Hashtable ht = GameManager.GetSqlOne("scenario_mst", "scenario_id = " + sid);
			if (ht == null){
				GameManager.ShowConnecting(false,true);
				GameManager.ErrorDialog(this,transform,"ID:"+sid+" はシナリオマスタにないシナリオIDです。");
				yield break;
			}
			// ".json" is appended when the master entry lacks it; CreatePath then maps the name
			// under GameManager.datapath and creates its folders.
			string file = OHDefines.BTL_SCR+(string)ht["scenario_file"];
			if (!file.EndsWith(".json")) file+=".json";
			string filepath = CreatePath(file);

			// Downloads only when the script is not cached. A failed download or write hides the connecting
			// indicator and stops loading.
			if (!File.Exists(filepath)){
				print("savior url=https://static.example/resource/" + file);
				WWW www = new WWW("https://static.example/resource/" + file);
				yield return www;
				if (!string.IsNullOrEmpty(www.error)){
					GameManager.ShowConnecting(false,true);
					print("savior "+www.error);
					yield break;
				}
				print("savior filename="+filepath);
				try{
					File.WriteAllBytes(filepath,www.bytes);
				}catch(System.Exception e){
					GameManager.ShowConnecting(false,true);
					print("savior "+e);
					yield break;
				}
			}

			string json = File.ReadAllText(filepath);
			// The decoded script must hold the lists bg, chara, charaname, bgm, se, voice and
			// main; main is a list of command blocks, and play starts at block 0.
			scrbuf = Json.Decode(json);
			bg_data = (List<object>)scrbuf["bg"];
			chara_data = (List<object>)scrbuf["chara"];
			charaname_data = (List<object>)scrbuf["charaname"];
			bgm_data = (List<object>)scrbuf["bgm"];
			se_data = (List<object>)scrbuf["se"];
			voice_data = (List<object>)scrbuf["voice"];
			curscr = (List<object>)((List<object>)scrbuf["main"])[0];

			// Reset for each scenario so that the next one starts at its first command.
			inputMode = INPUT_STOP;
			curpos = 0;

			GameManager.ShowConnecting(false,true);
			skipBtn.SetActive(true);
			yield return StartCoroutine(PlayScr());
			// In this mode only the first queued scenario plays. It is removed, the return scene
			// is looked up with index 7 before ret_story becomes 6, and that scene is loaded at
			// once.
			if (GameManager.ret_story == 7){
				GameManager.scenario.RemoveAt(0);
				string retscene = OHDefines.ret_scene_name[GameManager.ret_story];
				GameManager.ret_story = 6;
				LoadingLevel.Execution(retscene,null);
				yield break;
			}
		}

		string scene = OHDefines.ret_scene_name[GameManager.ret_story];
		// Only the DataBase scene is loaded with the extra "get_savior_dictionary" argument.
		LoadingLevel.Execution(scene,!scene.Equals("DataBase")? null:"get_savior_dictionary");
	}

	/// <summary>
	/// Names that start with BG_HEAD or CH_HEAD get BG_DIR or CH_DIR in front. Each '/' after the
	/// first character marks a folder that is created under datapath if missing. For example,
	/// "a/b/c.png" creates datapath/a and datapath/a/b and returns datapath/a/b/c.png.
	/// </summary>
	private string CreatePath(string name)
	{
		if (name.IndexOf(OHDefines.BG_HEAD) == 0){
			name = OHDefines.BG_DIR + name;
		}else if (name.IndexOf(OHDefines.CH_HEAD) == 0){
			name = OHDefines.CH_DIR + name;
		}
		int id = -1;
		while ((id = name.IndexOf('/',id+1)) > 0){
			string path = Path.Combine(GameManager.datapath,name.Substring(0,id));
			if (!Directory.Exists(path)){
				print("savior CreatePath:"+path);
				Directory.CreateDirectory(path);
			}
		}
		return Path.Combine(GameManager.datapath,name);
	}

	private IEnumerator PlayScr()
	{
		// Each command is a list whose first element is the type code and whose later elements are
		// arguments. Every case ends with curpos++, except 27, which restarts at another block,
		// and 28, which ends playback; unlisted codes are passed over.
		while (curpos < curscr.Count) {
			scr = (List<object>)curscr[curpos];
			int type = (int)scr[0];
			switch (type) {
				case 2:
					if (mode != 2) break;
					int si = (int)scr[1];
					string img = (string)scr[2];
					break;

				case 3:
					if (mode == 2) break;
					int ef = (int)scr[1];
					// An argument of 0 passes 1 to setBgmFade, and any other value is multiplied
					// by 100; for example, 3 gives 300.
					if (ef == 0) {
						GameManager.setBgmFade(1);
					}else{
						GameManager.setBgmFade(ef*100);
					}
					GameManager.playBgm();
					break;

				case 5:
					int bgm = (int)scr[1];
					string bgmn = (string)bgm_data[bgm];
					// A name that starts with "M" has that letter replaced by "bgm", so "M05"
					// becomes "bgm05".
					if ("M".Equals(bgmn.Substring(0,1)))
						bgmn = "bgm"+bgmn.Substring(1);
					GameManager.playBgm(bgmn);
					break;

				case 6:
					int se = (int)scr[1];
					string sen = (string)se_data[se];
					GameManager.playSe(sen);
					break;
					
				case 7:
					int vce = (int)scr[1];
					break;

				case 8:
					if (mode != 0) break;
					// scr[1] is a "#RRGGBB" colour. When scr[2] is 0 the fade panel takes the
					// colour at once; otherwise it fades in over scr[3] ticks when scr[2] is 1,
					// and with 0 ticks for any other value, so FadeIn sets full alpha straight
					// away.
					Color bgcol = GetColor((string)scr[1]);
					int bgey = (int)scr[2];
					int bget = 0;
					if (bgey == 1) {
						bget = (int)scr[3];
					}
					if (bgey == 0) {
						Image img8 = fadePanel.GetComponent<Image>();
						img8.color = bgcol;
						fadePanel.SetActive(true);
					}else{
						yield return StartCoroutine(FadeIn(fadePanel,bget,bgcol));
					}
					break;

				case 9:
					if (mode == 2) break;

					int big = (int)scr[1];
					int bgf = (int)scr[2];

					float tt = 0;
					// Every background is loaded into the shared bgImg texture, and the sprite is
					// created at 1440/width pixels per unit.
					string fpath = CreatePath((string)bg_data[big]);
					byte[] buf = File.ReadAllBytes(fpath);
					if (!bgImg.LoadImage(buf)){
						print("savior ERROR:bgImg.LoadImage");
					}
					bgSpr = Sprite.Create(bgImg, new Rect(0,0,bgImg.width,bgImg.height), new Vector2(0,0),1440f/bgImg.width);
					bgPanel.GetComponent<Image>().sprite = bgSpr;
                    
					// With scr[2] equal to 1, the fade panel fades out over scr[3]+1 ticks in
					// fadebg colour; either way the panel is hidden afterwards.
					if (bgf == 1) {
						tt = (int)scr[3]+1;
						yield return StartCoroutine(FadeOut(fadePanel,tt,fadebg));
					}
					fadePanel.SetActive(false);
					// The first background to finish enables the skip button and tap handling.
					if (!noready) {
						skipBtn.SetActive(true);
						noready = true;
					}
					break;

				case 10:
					// chara
					if (mode != 0) break;
					long chid;
					// The JSON decoder may box the id as a long or as an int, so both casts are
					// tried.
					try{
						chid = (long)scr[1];
					}catch {
						chid = (int)scr[1];
					}
					// scr[2] picks the removal style. With 1, scr[3] is the time; above 1, scr[3]
					// is the direction and scr[4] the time. Only 5 slides the portrait out, toward
					// -1440 when the direction is 2 and toward +1440 otherwise.
					int hiType = (int)scr[2];
					int at = 0;
					if (hiType == 1) {
						at = (int)scr[3];
					}
					int sldDir = 0;
					if (hiType > 1) {
						sldDir = (int)scr[3];
						at = (int)scr[4];
					}
					// An id of -1 targets every shown character. With style 5 and both slots full,
					// both are cleared without a slide.
					if (chid == -1) {
						if (hiType != 5) {
							ClearCh(CH_HIND);
							ClearCh(CH_FORE);
						}else{
							if (chstt[CH_HIND].id != -1 && chstt[CH_FORE].id != -1) {
								ClearCh(CH_HIND);
								ClearCh(CH_FORE);
							}else if (chstt[CH_HIND].id != -1) {
								sldSx = chstt[CH_HIND].bodyX;
								if (sldDir == 2) {
									sldEx = CHARA_SLD_L;
								}else{
									sldEx = CHARA_SLD_R;
								}
								yield return StartCoroutine(Slide(chBody[CH_HIND],at));
								ClearCh(CH_HIND);
							}else{
								sldSx = chstt[CH_FORE].bodyX;
								if (sldDir == 2) {
									sldEx = CHARA_SLD_L;
								}else{
									sldEx = CHARA_SLD_R;
								}
								yield return StartCoroutine(Slide(chBody[CH_FORE],at));
								ClearCh(CH_FORE);
							}
						}
					}else if (chstt[CH_HIND].id == chid) {
						if (hiType != 5) {
							ClearCh(CH_HIND);
						}else{
							sldSx = chstt[CH_HIND].bodyX;
							if (sldDir == 2) {
								sldEx = CHARA_SLD_L;
							}else{
								sldEx = CHARA_SLD_R;
							}
							yield return StartCoroutine(Slide(chBody[CH_HIND],at));
							ClearCh(CH_HIND);
						}
					}else if (chstt[CH_FORE].id == chid){
						if (hiType != 5) {
							ClearCh(CH_FORE);
						}else{
							sldSx = chstt[CH_FORE].bodyX;
							if (sldDir == 2) {
								sldEx = CHARA_SLD_L;
							}else{
								sldEx = CHARA_SLD_R;
							}
							yield return StartCoroutine(Slide(chBody[CH_FORE],at));
							ClearCh(CH_FORE);
						}
					}
					break;

				case 11:
					// chara
					print("type:"+scr[1].GetType().Name);
					long ch;
					try{
						ch = (long)scr[1];
					}catch {
						ch = (int)scr[1];
					}
					// Arguments are face scr[2], index into chara_data scr[3], position scr[5] (0,
					// 1 or 2), z-order scr[6] and effect scr[7]. Effects above 1 slide in, with
					// the direction in scr[8] and the time in scr[9].
					int face = (int)scr[2];
					int chn = (int)scr[3];
					int chpos = (int)scr[5];
					int zpos = (int)scr[6];
					int effect = (int)scr[7];
					if (effect == 1) effect = 0;

					int at11 = 0;
					int chsldDir = 0;
					if (effect == 1) {
						at11 = (int)scr[8];
					}
					if (effect > 1) {
						chsldDir = (int)scr[8];
						at11 = (int)scr[9];
					}
					int trg = CH_HIND;
					// z-order 1 moves this character's state from the front slot to the back slot,
					// and z-order 2 does the reverse; the slot it leaves is cleared.
					if (zpos == 1) {
						if (chstt[CH_FORE].id == ch) {	// 後ろを前へに
							chstt[CH_HIND] = chstt[CH_FORE];
							chstt[CH_FORE] = new ChBank();
							ClearCh(CH_FORE);
						}
					}else if (zpos == 2) {
						if (chstt[CH_HIND].id == ch) {	// 前を後ろへ
							chstt[CH_FORE] = chstt[CH_HIND];
							chstt[CH_HIND] = new ChBank();
							ClearCh(CH_HIND);
						}
					}
					// At the centre (0), a character already shown keeps its slot and the other
					// slot is cleared; a new one clears both. At a side, the other slot is kept
					// only if it stands on the opposite side. For example, a new character at
					// position 1 while the back slot holds position 2 sets zpos to 2, so it goes
					// to the front slot.
					if (chpos == 0) {
						if (chstt[CH_HIND].id == ch) {
							if (chstt[CH_FORE].id != -1) {
								ClearCh(CH_FORE);
							}
						}else if (chstt[CH_FORE].id == ch) {
							if (chstt[CH_HIND].id != -1) {
								ClearCh(CH_HIND);
							}
						}else {
							ClearCh(CH_HIND);
							ClearCh(CH_FORE);
						}
					}else if (chpos == 1) {
						if (chstt[CH_HIND].id == ch) {
							if (chstt[CH_FORE].pos != 2) {
								ClearCh(CH_FORE);
							}
						}else if (chstt[CH_FORE].id == ch) {
							if (chstt[CH_HIND].pos != 2) {
								ClearCh(CH_HIND);
							}
						}else if (chstt[CH_HIND].pos == 2) {
							zpos = 2;
						}else if (chstt[CH_FORE].pos == 2) {
							zpos = 1;
						}else {
							ClearCh(CH_FORE);
							ClearCh(CH_HIND);
						}
					}else {
						if (chstt[CH_HIND].id == ch) {
							if (chstt[CH_FORE].pos != 1) {
								ClearCh(CH_FORE);
							}
						}else if (chstt[CH_FORE].id == ch) {
							if (chstt[CH_HIND].pos != 1) {
								ClearCh(CH_HIND);
							}
						}else if (chstt[CH_HIND].pos == 1) {
							zpos = 2;
						}else if (chstt[CH_FORE].pos == 1) {
							zpos = 1;
						}else {
							ClearCh(CH_FORE);
							ClearCh(CH_HIND);
						}
					}
					// Picks the target slot for paired display and may swap the two slot states,
					// with SetCh(...,true) redrawing the moved slot. With zpos 0 the character
					// stays in back unless it is already in front, and a character found in
					// neither slot ends paired mode.
					if (chdual || zpos != 0) {
						switch (zpos) {
							case 0:	// 後ろを維持
								if (chstt[CH_FORE].id == ch) {
									trg = CH_FORE;
								} else if (chstt[CH_HIND].id != ch) {
									chdual = false;
								}
								break;
							case 1:	// 前を維持
								if ((chdual && chstt[CH_FORE].id == ch) ||
									(!chdual && chstt[CH_HIND].id != ch)
								) {
									chdual = true;
									var tmp = chstt[CH_FORE];
									chstt[CH_FORE] = chstt[CH_HIND];
									chstt[CH_HIND] = tmp;
									SetCh(CH_FORE,true);
								}
								break;
							case 2:	// 前へ
								if (chdual) {
									if (chstt[CH_HIND].id == ch) {
										var tmp = chstt[CH_HIND];
										chstt[CH_HIND] = chstt[CH_FORE];
										chstt[CH_FORE] = tmp;
										SetCh(CH_HIND,true);
									}
								}else{
									if (chstt[CH_HIND].id == ch) {
										chstt[CH_FORE] = chstt[CH_HIND];
										ClearCh(CH_HIND);
										SetCh(CH_FORE,true);
										trg = CH_FORE;
										break;
									}
								}
								chdual = true;
								trg = CH_FORE;
								break;
						}
					}
					print("savior ch trg="+trg);
					// The target x follows the position code: 1 gives -290, 2 gives 290, and any
					// other code gives 0.
					chstt[trg].id = ch;
					chstt[trg].faceId = face;
					chstt[trg].pos = chpos;
					sldEx = chstt[trg].bodyX;
					switch (chpos) {
						case 1:
							sldEx = CHARA_SIDE[1];
							break;

						case 2:
							sldEx = CHARA_SIDE[2];
							break;

						default:
							sldEx = CHARA_SIDE[0];
							break;
					}
					// Slide effects record the slot in sld and move bodyX during the slide; all
					// others put bodyX at the target x immediately.
					if (effect > 1) {
						sld = trg;
					}else{
						sld = -1;
						chstt[trg].bodyX = sldEx;
					}

					chstt[trg].num = chn;
					// When skipping, only slot state changes; no image is loaded and no portrait
					// is shown or moved.
					if (skip) {
						if (sld != -1) {
							chstt[sld].bodyX = sldEx;
						}
						break;
					}
					panelBackuped = false;
					print("savior chfile="+chara_data[chstt[trg].num]);
					string path = (string)chara_data[chstt[trg].num];
					chstt[trg].file = path;
					// The last four characters (the extension) are replaced by the two-digit face
					// number plus ".png"; for example, "ch01.png" with face 3 becomes
					// "ch0103.png".
					path = path.Substring(0,path.Length-4) + string.Format("{0:D2}",face) + ".png";
					print("savior ch path="+path);
					path = CreatePath(path);
					byte[] chbuf = File.ReadAllBytes(path);
					if (!chstt[trg].img.LoadImage(chbuf)){
						print("savior ERROR:chImg["+trg+"].LoadImage");
					}
					// The slot's own texture is reused; the sprite uses a bottom-left pivot at one
					// pixel per unit, and SetCh applies it together with the slot's x and size.
					chstt[trg].body = Sprite.Create(chstt[trg].img, new Rect(0,0,chstt[trg].img.width,chstt[trg].img.height), new Vector2(0,0),1f);
					SetCh(trg);
					// A slide starts offscreen, at +1440 when the direction is 2 and at -1440
					// otherwise, and ends at the target x.
					if (effect > 1) {
						if (chsldDir == 2) {
							sldSx = CHARA_SLD_R;
						}else{
							sldSx = CHARA_SLD_L;
						}
						chstt[trg].bodyX = sldEx;
						yield return StartCoroutine(Slide(chBody[trg],at11));
					}else if (effect == 1) {
						yield return StartCoroutine(FadeIn(chBody[trg],at11,Color.white));
					}else{
						chBody[trg].GetComponent<Image>().color = Color.white;
					}
					chBody[trg].SetActive(true);
					// Reset so that a tap made during the entrance effect does not carry over.
					inputMode = INPUT_STOP;
					break;

				case 12:
					int fch = (int)scr[1];
					int ff = (int)scr[2];
					break;

				case 13:
					// Name indexes in the script start at 1. The previous speaker moves to the
					// history line, and a name equal to the literal below is shown blank.
					int nm = (int)scr[1]-1;
					histCh.text = talkCh.text;
					talkCh.text = (string)charaname_data[nm];
					if (talkCh.text.Equals("地の文")) talkCh.text = string.Empty;
					break;

				case 14:
					yield return StartCoroutine(TalkDisp());
					break;

				case 15:
					break;

				case 16:
					break;

				case 17:
					break;

				case 18:
					if (mode == 0) break;
					break;

				case 19:
					break;

				case 20:
					Color flaCol = GetColor((string)scr[1]);
					int flaNm = (int)scr[2];
					// Flash: the fade panel fades out from the colour to transparent flaNm times,
					// scr[3] ticks each. Passing noteff keeps INPUT_EFFECT set here, so one tap
					// ends every remaining repeat.
					float flaWait = (int)scr[3];
					inputMode = INPUT_EFFECT;
					for (int wi=0; wi<flaNm; wi++) {
						yield return StartCoroutine(FadeOut(fadePanel,flaWait,flaCol,true));
					}
					inputMode = INPUT_STOP;
					break;

				case 21:
					break;

				case 22:
					break;

				case 23:
					if (mode != 0) break;
					break;

				case 24:
					if (mode != 0) break;
					break;

				case 25:
					break;

				case 26:
					break;

				case 27:
					int id = (int)scr[1];
					// The next command comes from block scr[1], and continue skips the increment
					// so that the block starts at index 0.
					curscr = (List<object>)((List<object>)scrbuf["main"])[id];
					curpos = 0;
					continue;

				case 28:
					talkFrame.SetActive(false);
					histFrame.SetActive(false);
					skipBtn.SetActive(false);
					// Clearing skip and the frame flags lets a following scenario fade its talk
					// frame in again and start with the history frame hidden.
					skip = false;
					yield return StartCoroutine(FadeIn(fadePanel,20,Color.black));
					histFrDisp = false;
					talkFrDisp = 0;
					yield break;
			}
			curpos++;
		}
	}

	/// <summary>
	/// Applies the slot's sprite and bodyX, keeping y and z, and sizes the rect to the sprite's
	/// pixels; initvis makes the portrait opaque and active, which the slot swaps need.
	/// </summary>
	private void SetCh(int trg,bool initvis=false)
	{
		chBody[trg].GetComponent<Image>().sprite = chstt[trg].body;
		RectTransform pos = chBody[trg].GetComponent<RectTransform>();
		Vector3 v = pos.localPosition;
		pos.localPosition = new Vector3(chstt[trg].bodyX,v.y,v.z);
		pos.sizeDelta = new Vector2(chstt[trg].body.rect.width,chstt[trg].body.rect.height);
		if (initvis) {
			chBody[trg].GetComponent<Image>().color = Color.white;
			chBody[trg].SetActive(true);
		}
	}

	/// <summary>
	/// A value of -1 marks the slot empty for the id and position checks in PlayScr. The texture
	/// and bodyX are kept, so a later slide-out starts from the last x.
	/// </summary>
	private void ClearCh(int trg)
	{
		chstt[trg].id = -1;
		chstt[trg].num = -1;
		chstt[trg].pos = -1;
		chBody[trg].SetActive(false);
	}

	/// <summary>
	/// Per-slot character state: id -1 means the slot is empty, pos is the position code, and img
	/// is reused across loads.
	/// </summary>
	private class ChBank {
		public long id = -1;
		public int num = -1;
		public int pos = -1;
		public string file;
		public Texture2D img;
		public Hashtable info;
		public int faceId;
		public int bodyX = 0;
		public int faceX = 0;
		public Sprite body;
		public Sprite face;
		public ChBank() {
			img = new Texture2D(1,1);
		}
	}

	/// <summary>
	/// Moves in time+1 steps, one every 0.1 s, by linear interpolation. From -1440 to 0 with time
	/// 4, x goes -1152, -864, -576, -288, 0. A stop ends the loop and snaps x to sldEx. A nonzero
	/// count instead swings to sldEx and back count times over half the time each way, ending at
	/// sldSx.
	/// </summary>
	private IEnumerator Slide(GameObject obj,float time,int count=0,bool noteff=false)
	{
		if (!noteff) inputMode = INPUT_EFFECT;
		if (skip) inputMode = INPUT_STOP;
		RectTransform fpos = obj.GetComponent<RectTransform>();
		Vector3 vec = fpos.localPosition;
		fpos.localPosition = new Vector3(sldSx,vec.y,vec.z);
		obj.GetComponent<Image>().color = Color.white;
		obj.SetActive(true);
		if (count == 0) {
			time+=1;
			for (int i=1; i<=time; i++) {
				fpos.localPosition = new Vector3(
					(sldSx * (time-i) + sldEx * i) / time,
					vec.y,
					vec.z
				);
				yield return new WaitForSeconds(0.1f);
				if (inputMode == INPUT_STOP) break;
			}
			fpos.localPosition = new Vector3(sldEx,vec.y,vec.z);
		}else{
			time/=2;
			if (time < 1) time = 1;
			while (inputMode != INPUT_STOP && count > 0) {
				for (int i=1; inputMode != INPUT_STOP && i<=time; i++) {
					fpos.localPosition = new Vector3(
						(sldSx * (time-i) + sldEx * i) / time,
						vec.y,
						vec.z
					);
					yield return new WaitForSeconds(0.1f);
				}
				for (int i=1; inputMode != INPUT_STOP && i<=time; i++) {
					fpos.localPosition = new Vector3(
						(sldSx * i + sldEx * (time-i)) / time,
						vec.y,
						vec.z
					);
					yield return new WaitForSeconds(0.1f);
				}
				count--;
			}
			fpos.localPosition = new Vector3(sldSx,vec.y,vec.z);
		}
	}

	/// <summary>
	/// Alpha goes from 1 down in steps of (time-i)/time; for time 4 that is 1, 0.75, 0.5 and 0.25.
	/// The object is hidden afterwards, including when stopped early.
	/// </summary>
	private IEnumerator FadeOut(GameObject obj,float time,Color color,bool noteff=false)
	{
		if (!noteff) inputMode = INPUT_EFFECT;
		if (skip) inputMode = INPUT_STOP;
		obj.SetActive(true);
		Image img = obj.GetComponent<Image>();
		for (int i=0; inputMode != INPUT_STOP && i<time; i++) {
			color.a = (time - i) / time;
			img.color = color;
			yield return new WaitForSeconds(0.1f);
		}
		obj.SetActive(false);
		yield return null;
	}

	/// <summary>
	/// Alpha is i/time for i from 1 to time-1, then 1; for time 10 that is 0.1 to 0.9 and then
	/// opaque. The object stays active. A skip also hides the wait icon.
	/// </summary>
	private IEnumerator FadeIn(GameObject obj,float time,Color color,bool noteff=false)
	{
		if (!noteff) inputMode = INPUT_EFFECT;
		if (skip) {
			inputMode = INPUT_STOP;
			iconImg.SetActive(false);
		}
		obj.SetActive(true);
		Image img = obj.GetComponent<Image>();
		for (int i=1; inputMode != INPUT_STOP && i<time; i++) {
			color.a = i / time;
			img.color = color;
			yield return new WaitForSeconds(0.1f);
		}
		color.a = 1f;
		img.color = color;
	}

	/// <summary>
	/// Drops the first character and parses the rest as hex. For example, "#FF8000" gives r 1, g
	/// 32768/65280 (about 0.502) and b 0, with alpha always 1.
	/// </summary>
	private Color GetColor (string str)
	{
		int h = int.Parse(str.Substring(1), System.Globalization.NumberStyles.HexNumber);
		return new Color((h&0xff0000)/16711680.0f,(h&0xff00)/65280.0f,(h&0xff)/255.0f,1);
	}

	private IEnumerator TalkDisp()
	{
		// The nickname replaces the placeholder, and a line wrapped in corner brackets loses them.
		// A nonzero scr[3] selects large text: 11 characters per line into L0/L1, against 16 into
		// N0–N2.
		string str = ((string)scr[1]).Replace("###myname###",username);
		if (str.StartsWith("「") && str.EndsWith("」")) {
			str = str.Substring(1,str.Length-2);
		}
		bool fsize = ((int)scr[3])==0? false:true;
		talkLine = new List<string>(str.Replace("\\n","\n").Split('\n'));
		int maxlen = fsize? 11:16;
		// Lines longer than maxlen are split at maxlen. When the character there may not start a
		// line, the split moves right by up to two characters, and falls back to maxlen when all
		// three positions fail. For example, with 16 and "。" at index 16, the split is at 17. The
		// remainder is inserted after line i and checked in turn.
		for (int i=0; i<talkLine.Count; i++) {
			if (talkLine[i].Length > maxlen) {
				str = talkLine[i];
				int pos = maxlen;
				if (!CanTalkTop(str,maxlen)) {
					pos++;
					if (str.Length>(maxlen+1) && !CanTalkTop(str,maxlen+1)) {
						pos++;
						if (str.Length>(maxlen+2) && !CanTalkTop(str,maxlen+2)) {
							pos = maxlen;
						}
					}
				}
				if (str.Length > pos) {
					talkLine.Add(string.Empty);
					for (int k=talkLine.Count-2; k>i; k--) {
						talkLine[k+1] = talkLine[k];
					}
					talkLine[i+1] = str.Substring(pos);
					talkLine[i] = str.Substring(0,pos);
				}
			}
		}
		talklpos = 0;
		talkcpos = 0;

		// The history frame appears only once the talk frame is already up, so it shows from the
		// second dialogue on. The current text moves to history, then the talk fields are cleared.
		if (!histFrDisp && talkFrDisp == 1) {
			histFrDisp = true;
			histFrame.SetActive(true);
		}
		histN0.text = talkN0.text;
		histN1.text = talkN1.text;
		histN2.text = talkN2.text;
		histL0.text = talkL0.text;
		histL1.text = talkL1.text;
		talkN0.text = talkN1.text = talkN2.text =
			talkL0.text = talkL1.text = string.Empty;
		if (talkFrDisp < 1) {
			talkFrame.SetActive(true);
			yield return StartCoroutine(FadeIn(talkFrame,(float)10,Color.white));
			talkFrDisp = 1;
		}

		// Waits one frame before typing starts.
		yield return 0;
		if (!skip) inputMode = INPUT_TALKING;
		// Types one character per text_speed/10 s. Once inputMode leaves INPUT_TALKING, the rest
		// of the line appears at once and later lines follow without waits. Lines past the last
		// field overwrite it.
		while (talklpos < talkLine.Count) {
			if (talkcpos >= talkLine[talklpos].Length) {
				talkcpos = 0;
				talklpos++;
			}else{
				talkcpos++;
				if (inputMode != INPUT_TALKING) {
					talkcpos = talkLine[talklpos].Length;
				}
				str = talkLine[talklpos].Substring(0,talkcpos);
				if (fsize) {
					if (talklpos == 0) talkL0.text = str;
					else talkL1.text = str;
				}else{
					if (talklpos == 0) talkN0.text = str;
					else if (talklpos == 1) talkN1.text = str;
					else talkN2.text = str;
				}
				if (inputMode == INPUT_TALKING) yield return new WaitForSeconds(GameManager.text_speed / 10f);
			}
		}
		// The wait icon blinks, fading in and out over 10 ticks each, until a tap; when skipping,
		// the mode is never INPUT_ICON and the loop is passed over.
		if (!skip) inputMode = INPUT_ICON;

		bool icondir = true;
		float iconfd = 0f;
		iconImg.SetActive(true);
		while (inputMode == INPUT_ICON) {
			yield return StartCoroutine(FadeIn(iconImg,10,Color.white,true));
			yield return StartCoroutine(FadeOut(iconImg,10,Color.white,true));
		}
	}

	/// <summary>
	/// Built on first use and shared by all instances: the characters that must not begin a wrapped
	/// line.
	/// </summary>
	static Dictionary<string,int> lineStartForbidden;

	/// <summary>
	/// Returns false when the character at pos is in lineStartForbidden; callers only pass a pos below the string
	/// length.
	/// </summary>
	private bool CanTalkTop(string str,int pos)
	{
		string c = str.Substring(pos,1);
        if (c != null)
        {
            if (lineStartForbidden == null)
            {
				Dictionary<string,int> dictionary = new Dictionary<string,int>(14);
				dictionary.Add("、",0);
				dictionary.Add("。",1);
				dictionary.Add("…",2);
				dictionary.Add("！",3);
				dictionary.Add("!",4);
				dictionary.Add("？",5);
				dictionary.Add("?",6);
				dictionary.Add("）",7);
				dictionary.Add(")",8);
				dictionary.Add("』",9);
				dictionary.Add("」",10);
				dictionary.Add("｣",11);
				dictionary.Add("】",12);
				dictionary.Add("》",13);
				lineStartForbidden = dictionary;
            }
            int key;
            if (lineStartForbidden.TryGetValue(c, out key))
            {
                switch (key)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        return false;
                }
            }
        }
		return true;
	}
}
