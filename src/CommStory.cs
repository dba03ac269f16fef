/*
 * Drives a scripted character-communication screen in Unity. Start adds a CommLive2d model, hides
 * the overlay panels, works out the screen scale, loads a background picked by the model's rarity,
 * and fades in from black. StartComm asks the server for a scenario id, and the callback loads
 * that JSON scenario file with loadScr. PlayScr then runs the "main" command lists one instruction
 * at a time, handing off to TalkDisp, FadeIn and FadeOut as needed. Update is the only place that
 * handles touch. A touch ending sets the shared inputMode to INPUT_STOP, and that ends whatever
 * wait, fade or text typing is running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class CommStory : MonoBehaviour
	{
		/// <summary>
		/// Values for inputMode; coroutines set one and then loop until Update resets it to
		/// INPUT_STOP.
		/// </summary>
		readonly int INPUT_STOP = 0;
		readonly int INPUT_EFFECT = 1;
		readonly int INPUT_TALKING = 2;
		readonly int INPUT_ICON = 3;
		readonly int INPUT_TAP = 4;

		// Inspector設定項目
		public GameObject bgPanel;
		public GameObject fadePanel;
		public GameObject talkPanel;
		public GameObject talkFrame;
		public Text talkN0;
		public Text talkN1;
		public Text talkN2;
		public Text talkL0;
		public Text talkL1;
		public GameObject naviFrame;
		public Text navi;
		public GameObject iconImg;
		public GameObject live2d;
		public Image prmImgTop;
		public GameObject prmFrame;
		public Image prmImg;
		public GameObject prmIcon;
		public GameObject tapPanel;
		Text tapText;
		/// <summary>
		/// Upper bound for prmVal; gauge fill is prmVal / PRM_MAX, so the initial 6000 shows as
		/// 0.6.
		/// </summary>
		readonly int PRM_MAX = 10000;

		// その他のメンバ変数
		int mode = 1; // 1:TOP 2:MINI 3:GET
		Color fadecolor;
		bool fadein = true;
		int prmVal = 6000;
		float screenScale = 1;

        // comm.sctパラメータ
		int bgId = 0;
        Hashtable scrbuf = null;    // comm.sctデータ
        List<object> curscr = null; // カレントシナリオ
        int curpos = 0;             // シナリオ実行位置
        List<object> scr = null;    // カレント命令
        List<string> talkLine = null;      // トークテキスト
        int talklpos = 0;           // 表示テキスト行
        int talkcpos = 0;           // 表示テキスト文字位置
        int inputMode = 0;          // 入力モード
        float talkFrDisp = 0f;      // 台詞フレーム表示
        bool histFrDisp = false;
        List<object> charaname_data = null;
        string naviLine = null;
        List<object> bg_data = null;
        List<object> chara_data = null;
        Texture2D bgImg = null;
        Sprite bgSpr = null;
        int chPose = 0;
        int chFace = 0;
		CommLive2d model = null;
        List<object> bgm_data = null;
        List<object> se_data = null;
        List<object> voice_data = null;
		bool flic = false;
		/// <summary>
		/// Tap rectangle in screen pixels with y growing upward, as Unity touch positions use;
		/// filled by scenario code 19.
		/// </summary>
		float tapL, tapR, tapT, tapB;
		int tapStroke = 0;
		int screenLeft = 0;
		float tapXs = 0;
		float tapYs = 0;
		float tapLastX = 0;
		float tapLastY = 0;
		bool fliced = false;
		float prmImgYSize = 0;
		float prmImgHeight = 0;
		Sprite prmSrcSprite;

        /// <summary>
        /// シナリオ関連関数
        /// </summary>
		void Start()
		{
            print("savior mode=" + mode);
			model = gameObject.AddComponent(typeof(CommLive2d)) as CommLive2d;
            print("savior model<CommLive2d>=" + model);

			talkPanel.SetActive(false);
			naviFrame.SetActive(false);
			iconImg.SetActive(false);
			tapPanel.SetActive(false);
			prmIcon.SetActive(false);

			bgImg = new Texture2D(1,1);
			// Layout assumes a 1440x1920 design canvas scaled to the screen height. On a 1080x1920
			// screen, screenScale is 1 and screenLeft is (1440 - 1080) / 2 = 180, the design x
			// shown at the screen's left edge.
			screenScale = Screen.height / 1920f;
			screenLeft = ((int)((1440f - Screen.width / screenScale))) / 2;

			prmSrcSprite = prmImgTop.sprite;
			prmImgYSize = prmImgTop.sprite.textureRect.yMax - prmImgTop.sprite.textureRect.yMin;
			RectTransform prmImgPos = prmImgTop.GetComponent<RectTransform>();
			prmImgHeight = prmImgPos.sizeDelta.y;

			fadecolor = new Color(0f, 0f, 0f, 1f);
			fadePanel.GetComponent<Image>().color = fadecolor;
			// Background id is 100 plus the model's rarity; LoadBg ignores a request for the id
			// already shown.
			LoadBg(100 + model.GetRarity()); // 背景画像
			StartCoroutine(StartTop());
		}

        IEnumerator StartTop()
		{
            // Adding 0 only redraws the gauge fill from the current prmVal.
            SetPrmup(0);
            model.SetPose(-1);
			// Fades the black panel from alpha 0.9 down over 10 steps, then deactivates it to
			// reveal the scene.
			yield return StartCoroutine(FadeOut(fadePanel, 10, fadecolor));
		}

		void Update ()
		{
			if (Input.touchCount > 0) {
				Touch touch = Input.GetTouch (0);
				switch (touch.phase) {
				case TouchPhase.Began:
					break;
				case TouchPhase.Moved:
					break;
				case TouchPhase.Ended:
					// While waiting for a tap, touches ending outside the tap rectangle are
					// dropped by the break, so inputMode stays INPUT_TAP.
					if (inputMode == INPUT_TAP) {
						if (touch.position.x < tapL || touch.position.x > tapR || touch.position.y > tapT || touch.position.y < tapB)
							break;
						// Kept so scenario code 26 can place the gauge icon where the player
						// tapped.
						tapLastX = touch.position.x;
						tapLastY = touch.position.y;
					}
					// Any ended touch in a waiting mode stops it: this skips text typing, cuts
					// fades short and ends the icon blink.
					if (inputMode != INPUT_STOP) {
						inputMode = INPUT_STOP;
					}
					break;
				case TouchPhase.Canceled:
					break;
				}
			}
		}

        void StartComm()
        {
			print("savior StartComm");
			Hashtable req = new Hashtable();	//リクエスト
			req["user_savior_id"] = GameManager.user_savior_id;
			GameManager.Ajax("start_friendship", req, StartCommCallback);	//次へ
        }

        /// <summary>
        /// res["scenario_id"] is formatted into the scenario file name under the data path.
        /// </summary>
        void StartCommCallback(Hashtable req, Hashtable res)
        {
            string path = Path.Combine(GameManager.datapath, String.Format(OHDefines.COM_COM_SCR, res["scenario_id"]));
            print("savior StartCommCallback:" + path);
			SetPrmup();
            StartCoroutine(loadScr(path));
        }

		/// <summary>
		/// Only the top end is clamped: 9500 plus 1000 gives 10500, stored as 10000 with fill 1.0.
		/// mode 1 draws to prmImgTop and any other mode to prmImg.
		/// </summary>
		void SetPrmup(int val=0)
        {
            prmVal += val;
            if(prmVal > PRM_MAX)
                prmVal = PRM_MAX;
			if(mode == 1)
            	prmImgTop.fillAmount = (float)prmVal / (float)PRM_MAX;
			else
            	prmImg.fillAmount = (float)prmVal / (float)PRM_MAX;
		}

        IEnumerator StartMini(int id)
        {
            yield return null;
        }

        /// <summary>
        /// 背景画像を読み込んで切り替え
        /// </summary> 
        void LoadBg(int bg)
        {
			// Skipping the same id avoids rereading the file; bgId is only updated after a load
			// completes.
			if (bg == bgId) {
				return;
			}
            print("savior LoadBg:bg=" + bg);
            print("savior LoadBg:bg=" + String.Format(OHDefines.COM_BG, bg));
            print("savior LoadBg:bg=" + GameManager.datapath);
            string path = Path.Combine(GameManager.datapath, String.Format(OHDefines.COM_BG, bg));
            print("savior LoadBg:path=" + path);
            var dat = System.IO.File.ReadAllBytes(path);
			// LoadImage resizes bgImg to the file's image; on failure only a log line is written
			// and the sprite is still built.
			if(!bgImg.LoadImage(dat)) {
                print("savior ERROR:bgImg.LoadImage");
			}
			// Sprite covers the whole texture, with a bottom-left pivot and one pixel per unit.
			bgSpr = Sprite.Create(bgImg, new Rect(0,0,bgImg.width,bgImg.height), new Vector2(0,0), 1);
            bgPanel.GetComponent<Image>().sprite = bgSpr;
			bgId = bg;
        }

        /// <summary>
        /// ゲームコミュニケーションOSの各シナリオファイルを読み込んでコルーチンを開始する
        /// </summary> 
        IEnumerator loadScr (string filepath)
        {
            print("savior LoadScr:" + filepath);
            // Waits one frame before touching the file.
            yield return 0;
            if (!File.Exists(filepath)) {
                print("savior Load error");
                yield break;
            }
            string json = File.ReadAllText (filepath);		//JSONからテキストを取得
            // The decoded root must hold list entries "bg", "chara", "charaname", "bgm", "se",
            // "voice" and "main"; the casts below throw otherwise.
            scrbuf = Json.Decode (json);				// JSON形式からデータを取得
			bg_data = (List<object>)scrbuf["bg"];
			chara_data = (List<object>)scrbuf["chara"];
			charaname_data = (List<object>)scrbuf["charaname"];
			bgm_data = (List<object>)scrbuf["bgm"];
			se_data = (List<object>)scrbuf["se"];
			voice_data = (List<object>)scrbuf["voice"];
			// Execution starts in the first list of "main"; code 27 switches to other entries.
			curscr = (List<object>)((List<object>)scrbuf["main"])[0];
			StartCoroutine(PlayScr());
        }
        IEnumerator PlayScr()
        {
            // Each entry is a list whose element 0 is the opcode and whose later elements are
            // operands. The (int) casts require the decoder to give boxed ints.
            while (curpos < curscr.Count) {
                scr = (List<object>)curscr[curpos];	//シナリオの各ラインを取得
                int code = (int)scr[0];	//シナリオの番号を取得
                switch (code) {
                case 2:   // トーク画像表示
                    if(mode != 2)
                        break;
                    int ton = (int)scr[1]; 
                    string ticon = (string)scr[2];
                    break;
                case 3:   // エフェクト
                    if(mode == 2)
                        break;
                    int ef = (int)scr[1];
                    break;
                case 5:   // BGM
                    int bgm = (int)scr[1];
                    break;
                case 6:   // SE
                    int se = (int)scr[1];
                    break;
                case 7:   // VOICE
                    int vce = (int)scr[1]; 
                    break;
                case 8:   // bgフェード
                    if(mode != 0)
                        break;
                    int color = (int)scr[1]; 
                    int ef8 = (int)scr[2]; 
                    int time8 = 0;
                    if (ef8 == 1){
                        time8 = (int)scr[3]; 
                    }
                    break;
                case 9:   // bg表示
                    if(mode == 2 || mode == 1)
                        break;
                    break;
                case 10:  // キャラ表示
                    if(mode != 0)
                        break;
					int ch = (int)scr[1]; 
                    int ef10 = (int)scr[2]; 
                    int time10 = 0;
                    int dir = 0;
                    if(ef10 == 1){
                        time10 = (int)scr[3]; 
                    }
                    else if(ef10 > 1){
                        dir = (int)scr[3]; 
                        time10 = (int)scr[4];
                    }
                    break;
                case 11:  // キャラ設定
                    if(mode != 0){
                        print("savior ch=" + (int)scr[3] + ":" + chara_data[(int)scr[3]]);
                        int face = (int)scr[2];
                        // Pose is the two characters at index 7 and 8 of the referenced chara
                        // entry, parsed as an integer, so the entry must be at least nine
                        // characters long.
                        int pose = Int32.Parse(((string)chara_data[(int)scr[3]]).Substring(7, 2));
                        // Pose and expression are cached in chPose and chFace, so repeating the
                        // current pair does nothing, not even the fade.
                        if (face == chFace && pose == chPose) {
                            break;
                        }
                        if (pose != chPose) {
                            model.SetPose(pose);
                            chPose = pose;
                        }
                        if (face != chFace) {
                            model.SetExpression(String.Format(OHDefines.COM_CH_FACE, face));
                            chFace = face;
                        }
						if (fadein) {
                            print("savior ch fadein");
							inputMode = INPUT_EFFECT;
							yield return StartCoroutine(FadeOut(fadePanel, 10, fadecolor));
						}
						inputMode = INPUT_STOP;
                        // Following instructions wait until the model reports idle after the pose
                        // or expression change.
                        while (!model.IsIdle()){
                            yield return null;
                        }
                    }
                    else {
						inputMode = INPUT_STOP;
                    }
                    break;
                case 12:   // キャラ表情変更
                    if(mode != 0){
                        int face = (int)scr[2];
                        if(face == chFace)
                            break;
                        model.SetExpression(String.Format(OHDefines.COM_CH_FACE, face));
                        chFace = face;
                    }
                    else {
                        int cr = (int)scr[1];
                    }
                    break;
                case 13:  // セリフ名前
                    int nm = (int)scr[1];
                    break;
                case 14:  // セリフ
					yield return StartCoroutine(TalkDisp());
                    break;
                case 15:  // セリフ一時非表示
                    break;
                case 16:  // セリフ再表示
                    break;
                case 17:  // ナビ
                    if(mode != 2)
                        break;
                    naviLine = (string)scr[1]; 
                    int nx = (int)scr[2]; 
                    int ny = (int)scr[3]; 
					RectTransform npos = naviFrame.GetComponent<RectTransform>();
					Vector3 vec = npos.localPosition;
                    navi.text = naviLine;
					// Script y counts down from the top; 910 - ny turns it into local y, so ny =
					// 300 gives 610.
					npos.localPosition = new Vector3(vec.x, (910-ny), vec.z);
					naviFrame.SetActive(true);
                    break;
                case 18:  // 台詞白枠
					if (mode == 0) {
						break;
					}
                    break;
                case 19:  // タッチ操作
                    if(mode != 2)
                        break;
                    flic = ((int)scr[1] == 1);
					int tx = (int)scr[2];
					int ty = (int)scr[3];
					int tw = (int)scr[4];
					int th = (int)scr[5];
					if(flic)
						tapStroke = (int)scr[6];
					// Converts the design rectangle (top-left origin, 1920 tall) to screen pixels.
					// On 1080x1920 with screenLeft 180, tx=480, ty=1200, tw=480, th=240 give
					// L=300, R=780, T=720, B=480.
					tapL = (tx - screenLeft) * screenScale;
					tapT = (1920 - ty) * screenScale;
					tapR = (tx + tw - screenLeft) * screenScale;
					tapB = (1920 - ty - th) * screenScale;
                    inputMode = INPUT_TAP;
                    // Update leaves INPUT_TAP only for a touch ending inside this rectangle.
                    while (inputMode == INPUT_TAP) {
                        yield return null;
                    }
					naviFrame.SetActive(false);
					tapPanel.SetActive(false);
                    break;
                case 20:  // フリック設定
                    break;
                case 21:  // デフォルトフリック方向設定
                    break;
                case 22:  // サブ受付
                    break;
                case 23:  // スワン表情ループ
                    if(mode != 0)
                        break;
                    break;
                case 24:  // スワン表情ループ停止
                    if(mode != 0)
                        break;
                    break;
				case 25:  // version表示
					break;
				case 26:  // 親密度増加
					{
                        npos = prmIcon.GetComponent<RectTransform>();
                        vec = npos.localPosition;
                        // Maps the last tap back to design units centred on the canvas. A tap at
                        // (540, 600) on 1080x1920 gives x = 540 + 180 - 720 = 0 and y = 600 - 960
                        // = -360.
                        npos.localPosition = new Vector3((tapLastX/screenScale)+screenLeft-720, tapLastY/screenScale-960, vec.z);
                    }
					// Set before fades that pass noteff, so a touch cuts the pulse short; the
					// gauge still increases by scr[1] afterward.
					inputMode = INPUT_EFFECT;
                    yield return StartCoroutine(FadeIn(prmIcon, 5f, Color.white, true));
                    yield return StartCoroutine(FadeOut(prmIcon, 10f, Color.white, true));
                    SetPrmup((int)scr[1]);
                    break;
                case 27: // メインへ戻る
                    int i = (int)scr[1];
					// continue skips the curpos increment, so the new list starts at entry 0.
					curscr = (List<object>)((List<object>)scrbuf["main"])[i];
					curpos = 0;
					continue;
                case 28: // 終了
					switch(mode) {
					case 1:
						break;
					case 2:
						talkPanel.SetActive(false);
						// In mode 2 the screen fades to white over 20 steps, mode returns to 1 and
						// the scenario run ends.
						yield return StartCoroutine(FadeIn(fadePanel, 20f, Color.white));
						mode = 1;
						yield break;
					case 3:
						break;
					}
                    break;
                }
                curpos++;
            }
        }

		/// <summary>
		/// Alpha goes (time - step) / time, so time 10 gives 0.9 down to 0.1 at 0.1 s per step.
		/// With noteff the caller's inputMode is kept. If it is already INPUT_STOP, the loop is
		/// skipped and the object is deactivated at once.
		/// </summary>
		IEnumerator FadeOut(GameObject obj, float time, Color color, bool noteff = false)
		{
			if(! noteff)
				inputMode = INPUT_EFFECT;
			Image img = obj.GetComponent<Image>();
			int step = 1;
			while(inputMode != INPUT_STOP && (float)step < time) {
				color.a = (time - (float)step) / time;
				img.color = color;
				yield return new WaitForSeconds(0.1f);
				step++;
			}
			obj.SetActive(false);
		}

		IEnumerator FadeIn(GameObject obj, float time, Color color, bool noteff = false)
		{
			if(! noteff)
				inputMode = INPUT_EFFECT;
			// Activated first so the object is visible while alpha rises from 1/time; alpha is
			// forced to 1 at the end even when a touch stops the loop early.
			obj.SetActive(true);
			Image img = obj.GetComponent<Image>();
			int step = 1;
			while(inputMode != INPUT_STOP && (float)step < time) {
				color.a = (float)step / time;
				img.color = color;
				yield return new WaitForSeconds(0.1f);
				step++;
			}
			color.a = 1f;
			img.color = color;
		}

		IEnumerator TalkDisp()
		{
			if(fadein)
				yield return StartCoroutine(FadeOut(fadePanel, 10, fadecolor));
			string line = (string)scr[1];
            // A nonzero scr[3] selects the large layout with at most 10 characters per line, two
            // text rows and talkL0/talkL1; otherwise 15 characters and three rows.
            bool fsize = ((int)scr[3] != 0);
			talkLine = new List<string>(line.Split('\n'));
			int maxlen = fsize ? 10 : 15;
			for(int i=0; i<talkLine.Count; i++) {
				if(talkLine[i].Length > maxlen) {
					line = talkLine[i];
					int wpos = maxlen;
					// Line-start rule: if the character at the break would start the next line and
					// CanTalkTop rejects it, the break moves one or two characters later. With
					// maxlen 15, "。" at index 15 and an ordinary character at 16 give wpos 16. If
					// all three positions are rejected, the break returns to maxlen.
					if(! CanTalkTop(line, maxlen) && line.Length > maxlen+1) {
						wpos++;
						if(! CanTalkTop(line, maxlen+1) && line.Length > maxlen+2) {
							wpos++;
							if(! CanTalkTop(line, maxlen+2)) {
								wpos = maxlen;
							}
						}
					}
					if(line.Length > wpos) {
						// Inserts the remainder after line i by appending and shifting down. The
						// loop then reaches i+1, so a remainder that is still too long is split
						// again.
						talkLine.Add(String.Empty);
						for (int j = talkLine.Count - 2; j > i; j--) {
							talkLine[j+1] = talkLine[j];
						}
						talkLine[i+1] = line.Substring(wpos);
						talkLine[i] = line.Substring(0, wpos);
					}
				}
			}
			talklpos = 0;
			talkcpos = 0;
			talkL1.text = talkL0.text = talkN2.text = talkN1.text = talkN0.text = String.Empty;
			// The frame fades in only while talkFrDisp is below 1.
			if(talkFrDisp < 1) {
				talkPanel.SetActive(true);
				yield return StartCoroutine(FadeIn(talkFrame, 10f, Color.white));
			}
			yield return 0;
            inputMode = INPUT_TALKING;
			while(talklpos < talkLine.Count) {
				if(talkcpos >= talkLine[talklpos].Length) {
					talkcpos = 0;
					talklpos++;
				}
				else {
					talkcpos++;
					// Once a touch leaves INPUT_TALKING, each line is shown whole with no delay,
					// so all remaining lines appear at once.
					if(inputMode != INPUT_TALKING)
						talkcpos = talkLine[talklpos].Length;
					line = talkLine[talklpos].Substring(0, talkcpos);
                    if(fsize)
                    {
    					if(talklpos==0) {
	    					talkL0.text = line;
		    			}
			    		else {
			    			talkL1.text = line;
    					}
                    }
                    else
					if(talklpos==0) {
						talkN0.text = line;
					}
					else if(talklpos==1) {
						talkN1.text = line;
					}
					else {
						talkN2.text = line;
					}
					if(inputMode == INPUT_TALKING)
						yield return new WaitForSeconds(0.1f);
				}
			}
			inputMode = INPUT_ICON;
			bool icondir = true;
			float iconfd = 0;
			iconImg.SetActive(true);
			// Blinks the prompt icon until a touch. A touch during FadeIn leaves alpha at 1, and
			// the following FadeOut sees INPUT_STOP and hides the icon at once.
			while(inputMode == INPUT_ICON) {
				yield return StartCoroutine(FadeIn(iconImg, 10f, Color.white, true));
				yield return StartCoroutine(FadeOut(iconImg, 10f, Color.white, true));
			}
		}

		/// <summary>
		/// Returns false when the character at pos is closing punctuation or a sentence mark that
		/// must not begin a line. Callers keep pos below str.Length.
		/// </summary>
		bool CanTalkTop(string str, int pos)
		{
			switch(str.Substring(pos, 1)) {
			case "、":
				return false;
			case "。":
				return false;
			case "…":
				return false;
			case "！":
				return false;
			case "!":
				return false;
			case "？":
				return false;
			case "?":
				return false;
			case "）":
				return false;
			case ")":
				return false;
			case "』":
				return false;
			case "」":
				return false;
			case "｣":
				return false;
			case "】":
				return false;
			case "》":
				return false;
			}
			return true;
		}
	}
