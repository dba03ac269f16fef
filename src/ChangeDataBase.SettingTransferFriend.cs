/*
 * Runs the user settings screen, the data transfer pages and the friend pages by switching which
 * UI panels are active. SettingPage copies GameManager's settings into working fields and wires
 * buttons and sliders that edit only those copies. It registers UpdateSetting as the back action,
 * and UpdateSetting writes any changes into GameManager and sends them to the server. The transfer
 * and friend pages swap panels, some of them inside a one-second black fade, and register where
 * the back action should lead. The shared CountOn field decides whether FriendListPage fades or
 * switches at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーン遷移先ページの処理
/// </summary>
public partial class ChangeDataBase : OHBehaviour {
    /// <summary>
    /// Marks the current auto-battle choice by giving the chosen button its On sprite and the other
    /// button its Off sprite. Index 0 is the On button and index 1 the Off button, so a value of 0
    /// lights up button 1. Each button uses its own sprite pair, because toggleBtnImageOn and
    /// toggleBtnImageOff are indexed by button.
    /// </summary>
    private void drawAutoBattleBtns() {
        if(auto_battle == 0) {
            autoBattleBtns[0].GetComponent<Image>().sprite = toggleBtnImageOff[0];
            autoBattleBtns[1].GetComponent<Image>().sprite = toggleBtnImageOn[1];
        } else {
            autoBattleBtns[0].GetComponent<Image>().sprite = toggleBtnImageOn[0];
            autoBattleBtns[1].GetComponent<Image>().sprite = toggleBtnImageOff[1];
        }
    }

    /// <summary>
    /// Back action registered by SettingPage. It compares each working copy edited on the settings
    /// screen with GameManager's value and copies over any that differ. It reaches the server only
    /// when at least one of the ten settings changed.
    /// </summary>
    public void UpdateSetting() {
        Debug.Log ("*** UpdateSetting ***");
        // Set when any of the ten comparisons below finds a difference. A single change is enough
        // to send the whole set.
        bool is_update = false;
        Hashtable param = new Hashtable();

        if (volume_bgm != GameManager.volume_bgm) {
            GameManager.volume_bgm = volume_bgm;
            is_update = true;
        }
        if (volume_se != GameManager.volume_se) {
            GameManager.volume_se = volume_se;
            is_update = true;
        }
        if (volume_voice != GameManager.volume_voice) {
            GameManager.volume_voice = volume_voice;
            is_update = true;
        }
        if (text_speed != GameManager.text_speed) {
            GameManager.text_speed = text_speed;
            is_update = true;
        }
        if (quality_3d != GameManager.quality_3d) {
            GameManager.quality_3d = quality_3d;
            is_update = true;
        }
        if (quality_animation != GameManager.quality_animation) {
            GameManager.quality_animation = quality_animation;
            is_update = true;
        }
        if (push_notification != GameManager.push_notification) {
            GameManager.push_notification = push_notification;
            is_update = true;
        }
        if (play_movie != GameManager.play_movie) {
            GameManager.play_movie = play_movie;
            is_update = true;
        }
        if (battle_effect != GameManager.battle_effect) {
            GameManager.battle_effect = battle_effect;
            is_update = true;
        }
        if(auto_battle != GameManager.auto_battle) {
            GameManager.auto_battle = auto_battle;
            is_update = true;
        }
        // Nothing changed, so no request is made. The footers are restored here because
        // SettingPage hid MenuFooter_Panel, and control returns straight to the user menu.
        if (!is_update) {
            MenuFooter_Panel.SetActive(true);
            MainFooter_Panel.SetActive (true);
            UserMenuPage ();
            return;
        }
        // 設定を保存する
        param["bgm"] = GameManager.volume_bgm;
        // Together with bgm above, all ten settings are sent from GameManager, not only the
        // changed ones. The server therefore always receives a full snapshot.
        param["se"] = GameManager.volume_se;
        param["voice"] = GameManager.volume_voice;
        param["text_speed"] = GameManager.text_speed;
        param["quality_3d"] = GameManager.quality_3d;
        param["quality_animation"] = GameManager.quality_animation;
        param["push_notification"] = GameManager.push_notification;
        param["play_movie"] = GameManager.play_movie;
        param["auto_battle"] = GameManager.auto_battle;
        param["battle_effect"] = GameManager.battle_effect;
        // The request is asynchronous, so the panels stay as they are until the callback runs.
        // GameManager already holds the new values before the request is sent.
        GameManager.Ajax ("update_setting", param, delegate(Hashtable req, Hashtable res) {
            print("update_setting=" + Json.Encode(res));
			Debug.Log("update_setting:#00:status="+res["status"]+", success="+res["success"]);
            // The casts expect status to be an int and success to be a bool in the response. Both
            // must hold for the screen to return to the user menu.
            if ((int)res["status"] == 200 && (bool)res["success"]) {
                MenuFooter_Panel.SetActive(true);
                MainFooter_Panel.SetActive (true);
                UserMenuPage ();
           } else {
                // On any other response the error dialog gets the raw response, and this branch
                // leaves GameManager's values as they are.
                ErorrDialogPage (res);
            }
		});
    }

    /// <summary>
    /// Opens the settings screen and prepares its controls. Panels are switched first, then working
    /// copies of the settings are taken, then sprites are loaded and buttons and sliders are wired.
    /// A missing sprite, object or component logs a message and returns, which skips all wiring
    /// after that point.
    /// </summary>
    public void SettingPage() {
        // Leaving the screen with back runs UpdateSetting, which saves any edits. The controls
        // below never save on their own.
        GameManager.SetBack (UpdateSetting);
        BG_Panel.SetActive (true);
        Main_Panel.SetActive (true);
        MainBody_Panel.SetActive (true);
        MainHeader_Panel.SetActive (true);
        MainFooter_Panel.SetActive (true);
        MenuFooter_Panel.SetActive (true);
        DBMenu_Panel.SetActive (false);
        Achievement_Panel.SetActive (false);
		Present_Panel.SetActive (false);
		Notification_Panel.SetActive (false);
		Savior_Panel.SetActive (false);
		Equipment_Panel.SetActive (false);
		Item_Panel.SetActive (false);
		Possession_Panel.SetActive (false);
		SupportMenu_Panel.SetActive (false);
        User_Panel.SetActive (true);
        UserMenu_Panel.SetActive (false);
        InfoView_Panel.SetActive (false);
        Setting_Panel.SetActive (true);
        Transfer_Panel.SetActive (false);
        Friend_Panel.SetActive (false);
        Credit_Panel.SetActive (false);
        Agreement_Panel.SetActive (false);
        Help_Panel.SetActive (false);
        Support_Panel.SetActive (false);
        if (TransferGuid_Panel != null) {
            TransferGuid_Panel.SetActive (false);
        }
        PrivacyPolicy_Panel.SetActive (false);
        SortDialog_Panel.SetActive (false);
        Dialog_Panel.SetActive (false);
        // MenuFooter_Panel was switched on earlier in this list and is hidden again here, so the
        // settings screen shows no menu footer. UpdateSetting turns it back on.
        MenuFooter_Panel.SetActive (false);
		
        // Resetting this flag makes the next FriendListPage call switch panels at once instead of
        // fading.
        CountOn = 0;
		
        // The controls below change only these copies. GameManager keeps the saved values until
        // UpdateSetting compares the two sets.
        volume_bgm = GameManager.volume_bgm;
        volume_se = GameManager.volume_se;
        volume_voice = GameManager.volume_voice;
        text_speed = GameManager.text_speed;
        quality_3d = GameManager.quality_3d;
        quality_animation = GameManager.quality_animation;
        push_notification = GameManager.push_notification;
        play_movie = GameManager.play_movie;
        battle_effect = GameManager.battle_effect;
        auto_battle = GameManager.auto_battle;

        // Loads the two button sprites. If either sprite cannot be found, the method returns
        // before any toggle sprite or control is set up.
        for (int i = 0; i < 2; ++i) {
            string name = i == 0 ? "bt000010" : "bt000020";
            Sprite sprite = getSpriteByName (name);
            if (sprite == null) {
                Debug.Log("sprite " + name + " is null");
                return;
            }
            sprite.name = name;
            if (i == 0) {
                buttonImageOn = sprite;
            } else {
                buttonImageOff = sprite;
            }
        }

        // These arrays are rebuilt on every visit, and both are filled by the nested loop below.
        toggleBtnImageOn = new Sprite[2];
        if (toggleBtnImageOn == null) {
            return;
        }
        toggleBtnImageOff = new Sprite[2];
        if (toggleBtnImageOff == null) {
            return;
        }
        for (int i = 0; i < 2; ++i) {
            for (int j = 0; j < 2; ++j) {
                // The outer index picks the button and the inner index picks the state. For
                // example, i=1 and j=0 gives "bt011020", which becomes toggleBtnImageOn[1].
                string name = "bt0110" + (i+1) + j;
                Sprite sprite = getSpriteByName (name);
                if (sprite == null) {
                    Debug.Log("sprite " + name + " is null");
                    return;
                }
                sprite.name = name;
                // Inner index 0 gives the On sprite and 1 gives the Off sprite for button i.
                if (j == 0) {
                    toggleBtnImageOn[i] = sprite;
                } else {
                    toggleBtnImageOff[i] = sprite;
                }
            }
        }

        // The order matters to the three toggle groups below. The button at index 0 always sets
        // its setting to 1, and the button at index 1 sets it to 0.
        string[] toggleBtnNames = new string[2]{"PushOnBtn","PushOffBtn"};

		// Speed キャラ・戦闘画面に表示されるテキストのスピード
        speedText = GameObject.Find("SampleTxt").GetComponent<UnityEngine.UI.Text>();
        // Keeps the full sample sentence so that it can be shown again when the speed index is 0.
        speedTextOriginal = speedText.text;
        
        // Buttons are looked up and given listeners only while the array is still null, so
        // revisiting the screen does not stack duplicate onClick handlers. If setup returned
        // early, the array stays partly filled and is never looked up again.
        if(textSpeedBtns == null) {
            string[] textSpeedBtnNames = new string[4]{"BulkBtn","FastBtn","UsuallyBtn","LateBtn"};

            textSpeedBtns = new GameObject[textSpeedBtnNames.Length];
            if(textSpeedBtns == null) {
                Debug.Log("GameObject[] textSpeedBtns is null");
                return;
            }
            for(int i = 0; i < textSpeedBtnNames.Length; ++i) {
                textSpeedBtns[i] = GameObject.Find(textSpeedBtnNames[i]);
                if(textSpeedBtns[i] == null) {
                    Debug.Log("GameObject " + textSpeedBtnNames[i] + " is null");
                    return;
                }
                UnityEngine.UI.Button Btn= textSpeedBtns[i].GetComponent<UnityEngine.UI.Button>();
                if(Btn == null) {
                    Debug.Log("Button " + textSpeedBtnNames[i] + " is null");
                    return;
                }
                // Btn is declared inside the loop, so each lambda captures its own button. Its
                // name identifies which one was clicked.
                Btn.onClick.AddListener(() => {
                    // The clicked button's position in the name list becomes the speed index. For
                    // example, clicking "UsuallyBtn" gives 2. A renamed button would give -1.
                    text_speed = Array.IndexOf(textSpeedBtnNames, Btn.name);
                    Debug.Log("Hit button #0"+text_speed);
                    drawTextSpeedBtns();
                	// Speed SampleTxtのテキスト表示
                    if(text_speed == 0) {
                        speedText.text = speedTextOriginal;
                    } else {
                        speedText.text = string.Empty;
                        speedTextTimer = Time.time;
                    }
                });
            }
        }
        // Runs on every visit, so the highlight matches the copy of text_speed taken above even
        // when the listeners were wired earlier.
        drawTextSpeedBtns();

        UnityEngine.UI.Slider bgmSlider = GameObject.Find("BGMSlider").GetComponent<UnityEngine.UI.Slider>();
        if(bgmSlider == null) {
            Debug.Log("BGMSlider is null");
            return;
        }
        // Setting value can fire onValueChanged on a listener left from an earlier visit. That
        // listener writes back the same number, so it does no harm. The sliders are re-wired on
        // every visit, so RemoveAllListeners keeps exactly one listener on each.
        bgmSlider.value = (float)volume_bgm;
        bgmSlider.onValueChanged.RemoveAllListeners();
        bgmSlider.onValueChanged.AddListener((float value) => {
            // The float is truncated toward zero, so 0.7 becomes 0 and 99.9 becomes 99. A
            // whole-number slider makes this exact.
            volume_bgm = (int)value;
            Debug.Log("BGMSlider.onValueChanged="+volume_bgm);
        });
        
        UnityEngine.UI.Slider seSlider = GameObject.Find("SESlider").GetComponent<UnityEngine.UI.Slider>();
        if(seSlider == null) {
            Debug.Log("SESlider is null");
            return;
        }
        seSlider.value = (float)volume_se;
        seSlider.onValueChanged.RemoveAllListeners();
        seSlider.onValueChanged.AddListener((float value) => {
            volume_se = (int)value;
            Debug.Log("SESlider.onValueChanged="+volume_se);
        });
        UnityEngine.UI.Slider voiceSlider = GameObject.Find("VoiceSlider").GetComponent<UnityEngine.UI.Slider>();
        if(voiceSlider == null) {
            Debug.Log ("VoiceSlider is null");
            return;
        }
        voiceSlider.value = (float)volume_voice;
        voiceSlider.onValueChanged.RemoveAllListeners();
        voiceSlider.onValueChanged.AddListener((float value) => {
            volume_voice = (int)value;
            Debug.Log("VoiceSlider.onValueChanged="+volume_voice);
        });
        // 背景音楽
        DrawBgm ();
        // Same wire-once guard as the text speed buttons. These objects are found under
        // "PushPanel/" so that their names do not clash with the same button names in the other
        // two groups.
        if(pushNotificationBtns == null) {
            pushNotificationBtns = new GameObject[toggleBtnNames.Length];
            if(pushNotificationBtns == null) {
                Debug.Log("GameObject[] pushNotificationBtns is null");
                return;
            }
            for(int i = 0; i < toggleBtnNames.Length; ++i) {
                pushNotificationBtns[i] = GameObject.Find("PushPanel/" + toggleBtnNames[i]);
                if(pushNotificationBtns[i] == null) {
                    Debug.Log("GameObject " + pushNotificationBtns[i] + " is null");
                    return;
                }
                UnityEngine.UI.Button Btn = pushNotificationBtns[i].GetComponent<UnityEngine.UI.Button>();
                if(Btn == null) {
                    Debug.Log("Button " + pushNotificationBtns[i] + " is null");
                    return;
                }
                Btn.onClick.AddListener(() => {
                    // PushOnBtn (index 0) stores 1 and PushOffBtn stores 0. The value is then
                    // redrawn straight away.
                    push_notification = (Array.IndexOf(toggleBtnNames, Btn.name) == 0 ? 1 : 0);
                    Debug.Log ("Hit " + Btn.name + " is " + push_notification);
                    drawPushNotificationBtns();
                });
            }
        }
        drawPushNotificationBtns();

        // Same pattern as the push buttons, but searched under "BattleEffectPanel/" and stored in
        // battle_effect.
        if(battleEffectBtns == null) {
            battleEffectBtns = new GameObject[toggleBtnNames.Length];
            if(battleEffectBtns == null) {
                Debug.Log("GameObject[] battleEffectBtns is null");
                return;
            }
            for(int i = 0; i < toggleBtnNames.Length; ++i) {
                battleEffectBtns[i] = GameObject.Find("BattleEffectPanel/" + toggleBtnNames[i]);
                if(battleEffectBtns[i] == null) {
                    Debug.Log("GameObject " + battleEffectBtns[i] + " is null");
                    return;
                }
                UnityEngine.UI.Button Btn= battleEffectBtns[i].GetComponent<UnityEngine.UI.Button>();
                if(Btn == null) {
                    Debug.Log("Button " + battleEffectBtns[i] + " is null");
                    return;
                }
                Btn.onClick.AddListener(() => {
                    battle_effect = (Array.IndexOf(toggleBtnNames, Btn.name) == 0 ? 1 : 0);
                    Debug.Log ("Hit " + Btn.name + " is " + battle_effect);
                    drawBattleEffectBtns();
                });
            }
        }
        drawBattleEffectBtns();
        
        // Same pattern again, under "AutoBattlePanel/". The 0/1 value it stores is the one
        // drawAutoBattleBtns reads.
        if(autoBattleBtns == null) {
            autoBattleBtns = new GameObject[toggleBtnNames.Length];
            if(autoBattleBtns == null) {
                Debug.Log("GameObject[] autoBattleBtns is null");
                return;
            }
            for(int i = 0; i < toggleBtnNames.Length; ++i) {
                autoBattleBtns[i] = GameObject.Find("AutoBattlePanel/" + toggleBtnNames[i]);
                if(autoBattleBtns[i] == null) {
                    Debug.Log("GameObject " + autoBattleBtns[i] + " is null");
                    return;
                }
                UnityEngine.UI.Button Btn= autoBattleBtns[i].GetComponent<UnityEngine.UI.Button>();
                if(Btn == null) {
                    Debug.Log("Button " + autoBattleBtns[i] + " is null");
                    return;
                }
                Btn.onClick.AddListener(() => {
                    auto_battle = (Array.IndexOf(toggleBtnNames, Btn.name) == 0 ? 1 : 0);
                    Debug.Log ("Hit " + Btn.name + " is " + auto_battle);
                    drawAutoBattleBtns();
                });
            }
        }
        drawAutoBattleBtns();
    }
	
    /// <summary>
    /// Fades to black over one second and does all panel switching inside the fade-out callback.
    /// The swap therefore happens while the screen is black, and the fade-in starts only after it.
    /// Back then leads to DBMenuPage.
    /// </summary>
    public void TransferPage() {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        fadeManager.FadeOut(1f, Color.black , () => {
            // blackout
            GameManager.SetBack (DBMenuPage);
            BG_Panel.SetActive (true);
            Main_Panel.SetActive (true);
            MainBody_Panel.SetActive (true);
            MainHeader_Panel.SetActive (true);
            MainFooter_Panel.SetActive (true);
            MenuFooter_Panel.SetActive (true);
            DBMenu_Panel.SetActive (false);
            Achievement_Panel.SetActive (false);
            Present_Panel.SetActive (false);
            Notification_Panel.SetActive (false);
            Savior_Panel.SetActive (false);
            Equipment_Panel.SetActive (false);
            Item_Panel.SetActive (false);
            Possession_Panel.SetActive (false);
            SupportMenu_Panel.SetActive (false);
            User_Panel.SetActive (true);
            UserMenu_Panel.SetActive (false);
            InfoView_Panel.SetActive (false);
            Setting_Panel.SetActive (false);
            Transfer_Panel.SetActive (true);
            MainImg_Panel.SetActive (true);
            Friend_Panel.SetActive (false);
            Credit_Panel.SetActive (false);
            Agreement_Panel.SetActive (false);
            Help_Panel.SetActive (false);
            Support_Panel.SetActive (false);
            if (TransferGuid_Panel != null) {
                TransferGuid_Panel.SetActive (false);
            }
            PrivacyPolicy_Panel.SetActive (false);
            SortDialog_Panel.SetActive (false);
            Dialog_Panel.SetActive (false);
            // Records which help topic applies here. The friend main page uses 2.
            GameManager.SelectHelp = 3;

            fadeManager.FadeIn(1f, Color.black , () => {});
        });
    }
	
    /// <summary>
    /// Opens the transfer confirmation as a dialog layered over the transfer page, with
    /// Confirmation_Panel shown inside TransferBase_Panel. Back goes to TransferPage, which runs
    /// its fade again.
    /// </summary>
    public void TransferConfirmationPage() {
        GameManager.SetBack (TransferPage);
        Dialog_Panel.SetActive (true);
		Savior_Panel2.SetActive (false);
		Memorial_Panel2.SetActive (false);
        Sell_Panel.SetActive (false);
        User_Panel2.SetActive (true);
        PlayerNameDialog_Panel.SetActive (false);
        CopyDialog_Panel.SetActive (false);
        SelectBGMDialog_Panel.SetActive (false);
        Friend_Panel2.SetActive (false);
        TransferBase_Panel.SetActive (true);
        Confirmation_Panel.SetActive (true);
        Issue_Panel.SetActive (false);
        SupportDialog_Panel.SetActive (false);
    }
	
    /// <summary>
    /// Switches the same dialog from the confirmation step to the issue step. It does not call
    /// SetBack, so back keeps pointing to whatever was last registered, such as TransferPage when
    /// reached from the confirmation dialog.
    /// </summary>
    public void TransferIssuePage() {
        Dialog_Panel.SetActive (true);
        Sell_Panel.SetActive (false);
        User_Panel2.SetActive (false);
        PlayerNameDialog_Panel.SetActive (false);
        CopyDialog_Panel.SetActive (false);
        SelectBGMDialog_Panel.SetActive (false);
        Friend_Panel2.SetActive (false);
        TransferBase_Panel.SetActive (true);
        Confirmation_Panel.SetActive (false);
        Issue_Panel.SetActive (true);
        SupportDialog_Panel.SetActive (false);
    }
		
    /// <summary>
    /// Writes the friend count and the friend limit into the count texts under the given panel. The
    /// count is the number of rows the "get_friend" query returns for the approved status. For
    /// example, three approved rows with a limit of 50 show "3" and "50". The children must exist
    /// at the paths "CountImg/CountTxt 2" and "CountImg/CountTxt 4".
    /// </summary>
    public void FriendMemberValue(GameObject obj) {
        //DB検索なので一度変数に入れてカウントを出す
        List<Hashtable> data = GameManager.GetSql ("get_friend", "status = " + (int)GameManager.FriendState.Approve);
        // The row list is kept in a variable first so that its Count can be shown.
        obj.transform.FindChild("CountImg/CountTxt 2").GetComponent<UnityEngine.UI.Text>().text = data.Count.ToString ();
        obj.transform.FindChild("CountImg/CountTxt 4").GetComponent<UnityEngine.UI.Text>().text = GameManager.friend_max_num.ToString();
    }
		
    /// <summary>
    /// Opens the friend top page. The count texts are filled before the fade starts, and the panels
    /// switch while the screen is black. The friend update coroutine is started right after FadeOut
    /// is called, without waiting for the fade to finish.
    /// </summary>
    public void FriendMainPage() {
        ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
        FriendMemberValue (FriendMain_Panel);
        fadeManager.FadeOut(1f, Color.black , () => {
            // blackout
            GameManager.SetBack (DBMenuPage);
            BG_Panel.SetActive (true);
            Main_Panel.SetActive (true);
            MainBody_Panel.SetActive (true);
            MainHeader_Panel.SetActive (true);
            MainFooter_Panel.SetActive (true);
            MenuFooter_Panel.SetActive (true);
            DBMenu_Panel.SetActive (false);
            Achievement_Panel.SetActive (false);
            Present_Panel.SetActive (false);
            Notification_Panel.SetActive (false);
            Savior_Panel.SetActive (false);
            Equipment_Panel.SetActive (false);
            Item_Panel.SetActive (false);
            Possession_Panel.SetActive (false);
            Memorial_Panel.SetActive (false);
            SupportMenu_Panel.SetActive (false);
            User_Panel.SetActive (false);
            Friend_Panel.SetActive (true);
            FriendMain_Panel.SetActive (true);
            FriendList_Panel.SetActive (false);
            Unapproved_Panel.SetActive (false);
            Applying_Panel.SetActive (false);
            Search_Panel.SetActive (false);
            Credit_Panel.SetActive (false);
            Agreement_Panel.SetActive (false);
            Help_Panel.SetActive (false);
            Support_Panel.SetActive (false);
            if (TransferGuid_Panel != null) {
                TransferGuid_Panel.SetActive (false);
            }
            PrivacyPolicy_Panel.SetActive (false);
            SortDialog_Panel.SetActive (false);
            Dialog_Panel.SetActive (false);
            SaviorFunction.FriendTextInit ();
            // Marks that the friend pages are now showing, so a later FriendListPage call fades
            // instead of switching at once.
            CountOn = 1;
            GameManager.SelectHelp = 2;

            fadeManager.FadeIn(1f, Color.black , () => {});
        });
        //受けて通知
        StartCoroutine (GetComponent<FriendUpdate> ().ExecFriend ());
    }

    /// <summary>
    /// Shows the friend list. The count is refreshed first. CountOn then decides the path: 0
    /// switches panels at once, and any other value switches them inside a black fade. Both paths
    /// show the same panels, point back to FriendMainPage and set CountOn to 1.
    /// </summary>
    public void FriendListPage() {
        FriendMemberValue (FriendList_Panel);

        // CountOn is 0 after SettingPage or after a friend is removed in FriendReleasePage2. In
        // that case the list appears without a fade.
        if (CountOn == 0) {
            GameManager.SetBack (FriendMainPage);
            BG_Panel.SetActive (true);
            Main_Panel.SetActive (true);
            MainBody_Panel.SetActive (true);
            MainHeader_Panel.SetActive (true);
            MainFooter_Panel.SetActive (true);
            MenuFooter_Panel.SetActive (true);
            DBMenu_Panel.SetActive (false);
            Achievement_Panel.SetActive (false);
            Present_Panel.SetActive (false);
            Notification_Panel.SetActive (false);
            Savior_Panel.SetActive (false);
            Equipment_Panel.SetActive (false);
            Item_Panel.SetActive (false);
            Possession_Panel.SetActive (false);
            Memorial_Panel.SetActive (false);
            SupportMenu_Panel.SetActive (false);
            User_Panel.SetActive (false);
            Friend_Panel.SetActive (true);
            FriendMain_Panel.SetActive (false);
            FriendList_Panel.SetActive (true);
            Unapproved_Panel.SetActive (false);
            Applying_Panel.SetActive (false);
            Search_Panel.SetActive (false);
            Credit_Panel.SetActive (false);
            Agreement_Panel.SetActive (false);
            Help_Panel.SetActive (false);
            Support_Panel.SetActive (false);
            if (TransferGuid_Panel != null) {
                TransferGuid_Panel.SetActive (false);
            }
            PrivacyPolicy_Panel.SetActive (false);
            SortDialog_Panel.SetActive (false);
            Dialog_Panel.SetActive (false);
            SaviorFunction.FriendTextInit ();
            CountOn = 1;
            
            // Fills the list, and tapping an entry opens FriendDetailPage with that entry's data.
            // This must run after FriendList_Panel is active, because GameObject.Find does not
            // find inactive objects.
            GameObject.Find("FriendListContent").GetComponent<FriendListDbScroll>().Init(friendData =>FriendDetailPage(friendData));
            
        }else{
            // Reached from the friend top page or the detail page, which leave CountOn at 1. The
            // list setup runs inside the callback so that it happens after the panels are active.
            ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
            fadeManager.FadeOut(1f, Color.black , () => {
                // blackout
                GameManager.SetBack (FriendMainPage);
                BG_Panel.SetActive (true);
                Main_Panel.SetActive (true);
                MainBody_Panel.SetActive (true);
                MainHeader_Panel.SetActive (true);
                MainFooter_Panel.SetActive (true);
                MenuFooter_Panel.SetActive (true);
                DBMenu_Panel.SetActive (false);
                Achievement_Panel.SetActive (false);
                Present_Panel.SetActive (false);
                Notification_Panel.SetActive (false);
                Savior_Panel.SetActive (false);
                Equipment_Panel.SetActive (false);
                Item_Panel.SetActive (false);
                Possession_Panel.SetActive (false);
                Memorial_Panel.SetActive (false);
                SupportMenu_Panel.SetActive (false);
                User_Panel.SetActive (false);
                Friend_Panel.SetActive (true);
                FriendMain_Panel.SetActive (false);
                FriendList_Panel.SetActive (true);
                Unapproved_Panel.SetActive (false);
                Applying_Panel.SetActive (false);
                Search_Panel.SetActive (false);
                Credit_Panel.SetActive (false);
                Agreement_Panel.SetActive (false);
                Help_Panel.SetActive (false);
                Support_Panel.SetActive (false);
                if (TransferGuid_Panel != null) {
                    TransferGuid_Panel.SetActive (false);
                }
                PrivacyPolicy_Panel.SetActive (false);
                SortDialog_Panel.SetActive (false);
                Dialog_Panel.SetActive (false);
                SaviorFunction.FriendTextInit ();
                CountOn = 1;
                
                GameObject.Find("FriendListContent").GetComponent<FriendListDbScroll>().Init(friendData =>FriendDetailPage(friendData));

                fadeManager.FadeIn(1f, Color.black , () => {});
            });
        }
    }

    /// <summary>
    /// Opens a friend's detail as a dialog over the still-visible friend list. The base panels
    /// match the list page, and Dialog_Panel with Friend_Panel2 and FriendDetail_Panel is layered
    /// on top. The page is then filled from the entry passed in by the list. It does not call
    /// SetBack.
    /// </summary>
    public void FriendDetailPage(Hashtable friendData) {
        FriendMemberValue (FriendList_Panel);
        BG_Panel.SetActive (true);
        Main_Panel.SetActive (true);
        MainBody_Panel.SetActive (true);
        MainHeader_Panel.SetActive (true);
        MainFooter_Panel.SetActive (true);
        MenuFooter_Panel.SetActive (true);
        DBMenu_Panel.SetActive (false);
        Achievement_Panel.SetActive (false);
        Present_Panel.SetActive (false);
        Notification_Panel.SetActive (false);
        Savior_Panel.SetActive (false);
        Equipment_Panel.SetActive (false);
        Item_Panel.SetActive (false);
        Possession_Panel.SetActive (false);
        Memorial_Panel.SetActive (false);
        SupportMenu_Panel.SetActive (false);
        User_Panel.SetActive (false);
        Friend_Panel.SetActive (true);
        FriendMain_Panel.SetActive (false);
        FriendList_Panel.SetActive (true);
        Unapproved_Panel.SetActive (false);
        Applying_Panel.SetActive (false);
        Search_Panel.SetActive (false);
        Credit_Panel.SetActive (false);
        Agreement_Panel.SetActive (false);
        Help_Panel.SetActive (false);
        Support_Panel.SetActive (false);
        if (TransferGuid_Panel != null) {
            TransferGuid_Panel.SetActive (false);
        }
        PrivacyPolicy_Panel.SetActive (false);
        SortDialog_Panel.SetActive (false);
        // Unlike the list page, the dialog layer is left on so that the detail panel can show.
        Dialog_Panel.SetActive (true);

		Savior_Panel2.SetActive (false);
		Memorial_Panel2.SetActive (false);
        Sell_Panel.SetActive (false);
        User_Panel2.SetActive (false);
        Friend_Panel2.SetActive (true);
        FriendDetail_Panel.SetActive (true);
        FriendRelease_Panel.SetActive (false);
        Release_Base1.SetActive (false);
        Release_Base2.SetActive (false);
        UnapprovedDetail_Panel.SetActive (false);
        UnapprovedError_Panel.SetActive (false);
        ApplyingDetail_Panel.SetActive (false);
        ApplicationDetail_Panel.SetActive (false);
        SearchError_Panel.SetActive (false);
        TransferBase_Panel.SetActive (false);
        SupportDialog_Panel.SetActive (false);
        CountOn = 1;
        
        
        // Hands the selected entry to the detail panel only after it has been made active.
        GetComponent<FriendMainPanel>().Init(friendData);
    }

    /// <summary>
    /// Shows the first step of removing a friend, Release_Base1, inside the friend dialog.
    /// Release_Base2 stays hidden until FriendReleasePage2 runs.
    /// </summary>
    public void FriendReleasePage1() {     
        //一度カウントを行い、表示したい数をカウントする
        FriendMemberValue (FriendList_Panel);
        BG_Panel.SetActive (true);
        Main_Panel.SetActive (true);
        MainBody_Panel.SetActive (true);
        MainHeader_Panel.SetActive (true);
        MainFooter_Panel.SetActive (true);
        MenuFooter_Panel.SetActive (true);
        DBMenu_Panel.SetActive (false);
        Achievement_Panel.SetActive (false);
        Present_Panel.SetActive (false);
        Notification_Panel.SetActive (false);
        Savior_Panel.SetActive (false);
        Equipment_Panel.SetActive (false);
        Item_Panel.SetActive (false);
        Possession_Panel.SetActive (false);
        Memorial_Panel.SetActive (false);
        SupportMenu_Panel.SetActive (false);
        User_Panel.SetActive (false);
        Friend_Panel.SetActive (true);
        FriendMain_Panel.SetActive (false);
        FriendList_Panel.SetActive (true);
        Release_Base1.SetActive (true);
        Release_Base2.SetActive (false);
        Unapproved_Panel.SetActive (false);
        Applying_Panel.SetActive (false);
        Search_Panel.SetActive (false);
        Credit_Panel.SetActive (false);
        Agreement_Panel.SetActive (false);
        Help_Panel.SetActive (false);
        Support_Panel.SetActive (false);
        if (TransferGuid_Panel != null) {
            TransferGuid_Panel.SetActive (false);
        }
        PrivacyPolicy_Panel.SetActive (false);
        SortDialog_Panel.SetActive (false);
        Dialog_Panel.SetActive (true);

        Savior_Panel2.SetActive (false);
        Memorial_Panel2.SetActive (false);
        Sell_Panel.SetActive (false);
        User_Panel2.SetActive (false);
        Friend_Panel2.SetActive (true);
        FriendDetail_Panel.SetActive (false);
        FriendRelease_Panel.SetActive (true);
        Release_Base1.SetActive (true);
        Release_Base2.SetActive (false);
        UnapprovedDetail_Panel.SetActive (false);
        UnapprovedError_Panel.SetActive (false);
        ApplyingDetail_Panel.SetActive (false);
        ApplicationDetail_Panel.SetActive (false);
        SearchError_Panel.SetActive (false);
        TransferBase_Panel.SetActive (false);
        SupportDialog_Panel.SetActive (false);
    }

    /// <summary>
    /// Shows the second step of removing a friend, the result message in Release_Base2. The base
    /// panels are not touched, so the list stays underneath.
    /// </summary>
    public void FriendReleasePage2(Hashtable friendData) {

        Dialog_Panel.SetActive (true);
        Savior_Panel2.SetActive (false);
        Memorial_Panel2.SetActive (false);
        Sell_Panel.SetActive (false);
        User_Panel2.SetActive (false);
        Friend_Panel2.SetActive (true);
        FriendDetail_Panel.SetActive (false);
        FriendRelease_Panel.SetActive (true);
        Release_Base1.SetActive (false);
        Release_Base2.SetActive (true);
        UnapprovedDetail_Panel.SetActive (false);
        UnapprovedError_Panel.SetActive (false);
        ApplyingDetail_Panel.SetActive (false);
        ApplicationDetail_Panel.SetActive (false);
        SearchError_Panel.SetActive (false);
        TransferBase_Panel.SetActive (false);
        SupportDialog_Panel.SetActive (false);
        // Makes the next FriendListPage call switch back to the list without a fade.
        CountOn = 0;
        // The removal runs as a coroutine on the list's scroll component. The message below is
        // filled straight away rather than after the coroutine ends.
        StartCoroutine(GameObject.Find("FriendListContent").GetComponent<FriendListDbScroll>().ExecFriendRerease(friendData));
        getFriendName(friendData);
    }

    /// <summary>
    /// Builds the removal message from the friend's nickname. The entry must hold a Hashtable under
    /// "other_user_structure" with a "nickname" key.
    /// </summary>
    private void getFriendName(Hashtable friendData) {
        Hashtable other = (Hashtable)friendData["other_user_structure"];
        // The nickname fills {0}, and the "\n" splits the message over two lines.
        string NameString = string.Format ("{0}さんと\nフレンドをやめました。",other["nickname"].ToString());
        Release_Base2.FindDeep ("ReleaseTxt").GetComponent<UnityEngine.UI.Text> ().text = NameString;
    }
}
