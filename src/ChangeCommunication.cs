/*
 * Switches one scene between a main screen, a communication screen, a three-tab album screen and a
 * delete overlay by turning cached UI objects on and off. Start looks every object up by name once
 * and then calls MainPage, which shows the main screen. Each page method then sets the full panel
 * state for its screen. Two private counters carry state between calls. ScreenCount records
 * whether the main (0) or communication (1) screen was shown last, and tells DeletePage and
 * DeleteEndPage which content panel to hide and restore. CountOn decides whether MainPage and
 * AlbumPage switch under a black fade or at once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Before Start runs, SelectPage, sprite1 and sprite2 must be assigned in the Inspector, and every
/// object named in Start must exist in the scene.
/// </summary>
public class ChangeCommunication : MonoBehaviour {
    
    // スクリーンを切り替えるためにUnityに配置されているゲームオブジェクトを参照（データではない）する必要がある
    public GameObject SelectPage;
    
    // バックデータ
    private string resultBackContents;

    // 画面の場所判別
    private int ScreenCount;
    
    // フェードアウトの2重起動防止
    private int CountOn;
    
    // タブボタン
    public Sprite sprite1;
    /// <summary>
    /// Each album page gives its own tab sprite1 and the other two tabs sprite2, so sprite1 marks
    /// the selected tab.
    /// </summary>
    public Sprite sprite2;

    // スクリーン
    private GameObject BG_Panel;
    private GameObject Main_Panel;
    private GameObject MainBody_Panel;
    private GameObject MainHeader_Panel;
    private GameObject MainFooter_Panel;
    private GameObject MenuFooter_Panel;


    private GameObject MainBase_Panel;
    private GameObject Communication_Panel;
    private GameObject Album_Panel;

    // アルバム：タブボタンのタグ
    private GameObject Tab_Btn1;
    private GameObject Tab_Btn2;
    private GameObject Tab_Btn3;

    // アルバム：タブボタンイラスト
    private GameObject Tab_Img1;
    private GameObject Tab_Img2;
    private GameObject Tab_Img3;

    // アルバム：タブボタン表示変更用
    private Image Tab_Btn01;
    private Image Tab_Btn02;
    private Image Tab_Btn03;

    // アルバムリスト
    private GameObject AlbumList_ScrollView1;
    private GameObject AlbumList_ScrollView2;
    private GameObject AlbumList_ScrollView3;

    // 削除用パネル
    private GameObject Delete_Panel;

    // 非表示ボタン
    private GameObject Hide_Btn;

    // データ入手エラー表示パネル
    private GameObject ErorrDialog_Panel;

    // 照明切り替え
    private GameObject Directional_light;

    /// <summary>
    /// GameObject.Find returns only active objects, so every named object must be active when Start
    /// runs; a missing one leaves its field null, and the first SetActive on it throws a
    /// NullReferenceException.
    /// </summary>
    void Start () {

        // スクリーン取得
        BG_Panel        = GameObject.Find("BGPanel");
        Main_Panel      = GameObject.Find("MainPanel");
        MainBody_Panel  = GameObject.Find("MainBodyPanel");
        MainHeader_Panel = GameObject.Find("MainHeaderPanel2");
        MainFooter_Panel = GameObject.Find("MainFooterPanel");
        MenuFooter_Panel = GameObject.Find("MenuFooterPanel2");

        MainBase_Panel  = GameObject.Find("MainBasePanel");
        Communication_Panel = GameObject.Find("CommunicationPanel");
        Album_Panel     = GameObject.Find("AlbumPanel");

        // アルバム：タブボタンのタグ取得
        Tab_Btn1        = GameObject.Find("TabBtn 1");
        Tab_Btn2        = GameObject.Find("TabBtn 2");
        Tab_Btn3        = GameObject.Find("TabBtn 3");

        // アルバム：タブボタンイラスト取得
        Tab_Img1        = GameObject.Find("TabImg 1");
        Tab_Img2        = GameObject.Find("TabImg 2");
        Tab_Img3        = GameObject.Find("TabImg 3");

        // アルバム：タブボタン表示変更用取得
        Tab_Btn01       = GameObject.Find("TabBtn 1").GetComponent<Image>();
        Tab_Btn02       = GameObject.Find("TabBtn 2").GetComponent<Image>();
        Tab_Btn03       = GameObject.Find("TabBtn 3").GetComponent<Image>();

        // アルバムリスト取得
        AlbumList_ScrollView1  = GameObject.Find("AlbumListScrollView 1");
        AlbumList_ScrollView2  = GameObject.Find("AlbumListScrollView 2");
        AlbumList_ScrollView3  = GameObject.Find("AlbumListScrollView 3");

        // 削除用のパネル
        Delete_Panel    = GameObject.Find("DeletePanel");

        // 非表示ボタン取得
        Hide_Btn         = GameObject.Find("HideBtn");

        // データ入手エラー表示パネル
        ErorrDialog_Panel  = GameObject.Find("ErorrDialogPanel");

        // 照明
        Directional_light = GameObject.Find("Directional light");

        // フェードアウトの2重起動防止
        CountOn = 0;
        
        // バックデータ取得
        resultBackContents = ClickDecision.getBackContents();

        // 起動
        ChangeCommunication changeScene = SelectPage.GetComponent<ChangeCommunication>();
        // CountOn was set to 0 just above, so this first call takes MainPage's immediate branch
        // and shows the main screen without a fade. SelectPage must carry a ChangeCommunication
        // component, or GetComponent returns null and this call throws.
        changeScene.MainPage();

    }

    // Update is called once per frame
    void Update () {

    }

    // Main画面
    public void MainPage() {

        // バック無し
        GameManager.SetBack(null, null, 0, false);
        
        // 2回目繰り返し表示は、フェードインで画面表示
        if (CountOn == 1) {

            // Only MainPage sets CountOn to 1, and only the album pages set it to 0, so the fade
            // depends on which of them ran last. Main → Communication → Main fades, because
            // CommunicationPage leaves CountOn at 1. Main → Album → Main switches at once, because
            // the album page left it at 0.
            var fadeManager = ScreenFadeManager.Instance;
            // The panel changes sit in the callback given to FadeOut, and FadeIn is started from
            // inside that callback, so the rearranging happens between the two fades.
            fadeManager.FadeOut(1f, Color.black, delegate {

                // スクリーン表示
                BG_Panel.SetActive(true);
                Main_Panel.SetActive(true);
                MainBody_Panel.SetActive(true);
                MainHeader_Panel.SetActive(true);
                MainFooter_Panel.SetActive(true);
                MenuFooter_Panel.SetActive(true);

                // MainBase, Communication and Album are the three content panels; each page method
                // sets all three, with exactly one of them on.
                MainBase_Panel.SetActive(true);
                Communication_Panel.SetActive(false);
                Album_Panel.SetActive(false);

                // 非表示ボタン以外を表示
                Hide_Btn.SetActive(true);

                // 削除用のパネル
                Delete_Panel.SetActive(false);

                // データ入手エラー表示パネル
                ErorrDialog_Panel.SetActive(false);
                
                // 照明
                Directional_light.SetActive(true);

                // スクリーンカウント
                ScreenCount = 0;
                
                // フェードアウトの2重起動防止
                CountOn = 1;

                // The FadeIn callback does nothing, because the switch is already complete by the
                // time it is started.
                fadeManager.FadeIn(1f, Color.black, delegate {
                    return;
                });

                return;
            });

        } else {
        
            // スクリーン表示
            BG_Panel.SetActive(true);
            // This branch applies the same state as the faded branch, immediately; the first call
            // from Start always lands here.
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);

            MainBase_Panel.SetActive(true);
            Communication_Panel.SetActive(false);
            Album_Panel.SetActive(false);

            // 非表示ボタン以外を表示
            Hide_Btn.SetActive(true);

            // 削除用のパネル
            Delete_Panel.SetActive(false);

            // データ入手エラー表示パネル
            ErorrDialog_Panel.SetActive(false);
            
            // 照明
            Directional_light.SetActive(true);

            // スクリーンカウント
            ScreenCount = 0;
            
            // フェードアウトの2重起動防止
            CountOn = 1;
        }
    
    }
    
    // 通信画面
    public void CommunicationPage() {
    
        // CommunicationPage fades on every call, whatever CountOn holds, and it leaves CountOn
        // unchanged.
        var fadeManager = ScreenFadeManager.Instance;
        fadeManager.FadeOut(1f, Color.black, delegate {
                
            // バック返り値
            GameManager.SetBack(MainPage, null, 0, false);

            // スクリーン表示
            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);

            // Switching MainBase off and Communication on goes with ScreenCount = 1 below, so that
            // DeletePage hides Communication rather than MainBase.
            MainBase_Panel.SetActive(false);
            Communication_Panel.SetActive(true);

            // 非表示ボタン以外を表示
            Hide_Btn.SetActive(true);

            // アルバム画面を非表示
            Album_Panel.SetActive(false);

            // 削除用のパネル
            Delete_Panel.SetActive(false);

            // データ入手エラー表示パネル
            ErorrDialog_Panel.SetActive(false);
            
            // 照明
            Directional_light.SetActive(true);

            // スクリーンカウント
            ScreenCount = 1;
            
            fadeManager.FadeIn(1f, Color.black, delegate {
                return;
            });

            return;
        });

    }
    
    // アルバム画面（初めの画面表示）
    public void AlbumPage() {

        // This branch fades only when MainPage ran more recently than any album page. Going from
        // AlbumPage2 or AlbumPage3 back to the first tab is immediate, because those pages set
        // CountOn to 0.
        if (CountOn == 1) {
        
            var fadeManager = ScreenFadeManager.Instance;
            fadeManager.FadeOut(1f, Color.black, delegate {
        
                // タブボタン切り替え
                Tab_Btn01.sprite = sprite1;
                Tab_Btn02.sprite = sprite2;
                Tab_Btn03.sprite = sprite2;
                // In a UI canvas, later siblings draw on top. Giving tab 1 the highest of these
                // three indices puts tab 1 in front of tab 2, and tab 2 in front of tab 3.
                Tab_Btn1.transform.SetSiblingIndex(9);
                Tab_Btn2.transform.SetSiblingIndex(8);
                Tab_Btn3.transform.SetSiblingIndex(7);

                // スクリーン表示
                BG_Panel.SetActive(true);
                Main_Panel.SetActive(true);
                MainBody_Panel.SetActive(true);
                MainHeader_Panel.SetActive(true);
                MainFooter_Panel.SetActive(true);
                MenuFooter_Panel.SetActive(true);
                
                // 画面非表示
                MainBase_Panel.SetActive(false);
                Communication_Panel.SetActive(false);
                Album_Panel.SetActive(true);

                // メインボタンのタグ非表示
                Tab_Img1.SetActive(true);
                Tab_Img2.SetActive(false);
                Tab_Img3.SetActive(false);

                // 表示するリスト切り替え
                AlbumList_ScrollView1.SetActive(true);
                AlbumList_ScrollView2.SetActive(false);
                AlbumList_ScrollView3.SetActive(false);

                // 非表示ボタン非表示
                Hide_Btn.SetActive(false);

                // 削除用のパネル
                Delete_Panel.SetActive(false);

                // データ入手エラー表示パネル
                ErorrDialog_Panel.SetActive(false);
                
                // 照明
                Directional_light.SetActive(false);

                // フェードアウトの2重起動防止
                CountOn = 0;
        
                // Switching the light off happens under the fade and stays off until MainPage or
                // CommunicationPage switches it on again.
                fadeManager.FadeIn(1f, Color.black, delegate {
                    return;
                });

                return;
            });

        } else {

            // タブボタン切り替え
            Tab_Btn01.sprite = sprite1;
            Tab_Btn02.sprite = sprite2;
            Tab_Btn03.sprite = sprite2;
            Tab_Btn1.transform.SetSiblingIndex(9);
            Tab_Btn2.transform.SetSiblingIndex(8);
            Tab_Btn3.transform.SetSiblingIndex(7);

            // スクリーン表示
            BG_Panel.SetActive(true);
            Main_Panel.SetActive(true);
            MainBody_Panel.SetActive(true);
            MainHeader_Panel.SetActive(true);
            MainFooter_Panel.SetActive(true);
            MenuFooter_Panel.SetActive(true);

            MainBase_Panel.SetActive(false);
            Communication_Panel.SetActive(false);
            Album_Panel.SetActive(true);

            // メインボタンのタグ非表示
            Tab_Img1.SetActive(true);
            Tab_Img2.SetActive(false);
            Tab_Img3.SetActive(false);
                
            // 表示するリスト切り替え
            AlbumList_ScrollView1.SetActive(true);
            AlbumList_ScrollView2.SetActive(false);
            AlbumList_ScrollView3.SetActive(false);

            // 非表示ボタン非表示
            Hide_Btn.SetActive(false);

            // 削除用のパネル
            Delete_Panel.SetActive(false);

            // データ入手エラー表示パネル
            ErorrDialog_Panel.SetActive(false);
            
            // 照明
            Directional_light.SetActive(false);

            // フェードアウトの2重起動防止
            CountOn = 0;

        }

    }
        
    // アルバム画面2（初めの画面表示）
    public void AlbumPage2() {
        
        // タブボタン切り替え
        Tab_Btn01.sprite = sprite2;
        Tab_Btn02.sprite = sprite1;
        Tab_Btn03.sprite = sprite2;
        // AlbumPage2 never fades. It moves only tab 2 to the front, so tabs 1 and 3 keep whatever
        // order the previous album page left; only AlbumPage restores the full 9/8/7 order.
        Tab_Btn2.transform.SetAsLastSibling();

        // スクリーン表示
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);

        MainBase_Panel.SetActive(false);
        Communication_Panel.SetActive(false);
        Album_Panel.SetActive(true);

        // メインボタンのタグ非表示
        Tab_Img1.SetActive(false);
        Tab_Img2.SetActive(true);
        Tab_Img3.SetActive(false);

        // 表示するリスト切り替え
        AlbumList_ScrollView1.SetActive(false);
        AlbumList_ScrollView2.SetActive(true);
        AlbumList_ScrollView3.SetActive(false);

        // 非表示ボタン非表示
        Hide_Btn.SetActive(false);

        // 削除用のパネル
        Delete_Panel.SetActive(false);

        // データ入手エラー表示パネル
        ErorrDialog_Panel.SetActive(false);
        
        // 照明
        Directional_light.SetActive(false);

        // フェードアウトの2重起動防止
        CountOn = 0;
    }

    // アルバム画面3（初めの画面表示）
    public void AlbumPage3() {
        
        // タブボタン切り替え
        Tab_Btn01.sprite = sprite2;
        Tab_Btn02.sprite = sprite2;
        Tab_Btn03.sprite = sprite1;
        // Likewise, AlbumPage3 moves only tab 3 to the front, and the order of tabs 1 and 2 behind
        // it depends on the album page shown before.
        Tab_Btn3.transform.SetAsLastSibling();

        // スクリーン表示
        BG_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        MainHeader_Panel.SetActive(true);
        MainFooter_Panel.SetActive(true);
        MenuFooter_Panel.SetActive(true);
        // The album pages never change ScreenCount, so a DeletePage call from here still acts on
        // whichever of MainBase or Communication was shown last.
        MainBase_Panel.SetActive(false);
        Communication_Panel.SetActive(false);
        Album_Panel.SetActive(true);

        // メインボタンのタグ非表示
        Tab_Img1.SetActive(false);
        Tab_Img2.SetActive(false);
        Tab_Img3.SetActive(true);

        // 表示するリスト切り替え
        AlbumList_ScrollView1.SetActive(false);
        AlbumList_ScrollView2.SetActive(false);
        AlbumList_ScrollView3.SetActive(true);

        // 非表示ボタン非表示
        Hide_Btn.SetActive(false);

        // 削除用のパネル
        Delete_Panel.SetActive(false);

        // データ入手エラー表示パネル
        ErorrDialog_Panel.SetActive(false);
        
        // 照明
        Directional_light.SetActive(false);

        // フェードアウトの2重起動防止
        CountOn = 0;
    }

    // 削除画面
    public void DeletePage() {
        
        // 通信画面とメイン画面は違う画面を参照する
        if (ScreenCount == 0) {
            // メインヘッダー
            MainHeader_Panel.SetActive(false);
            // With ScreenCount 0 (after MainPage), the header and MainBase are hidden. The body,
            // footers and background stay on around the delete panel. Any ScreenCount value other
            // than 0 or 1 leaves every panel as it is.
            MainBase_Panel.SetActive(false);
            
            // 非表示ボタン
            Hide_Btn.SetActive(false);

            // 削除用のパネル
            Delete_Panel.SetActive(true);
        
        } else if (ScreenCount == 1) {
            // メインヘッダー
            MainHeader_Panel.SetActive(false);
            // With ScreenCount 1 (after CommunicationPage), the Communication panel is hidden in
            // place of MainBase.
            Communication_Panel.SetActive(false);
            
            // 非表示ボタン
            Hide_Btn.SetActive(false);
            
            // 削除用のパネル
            Delete_Panel.SetActive(true);

        }
    }

    // 削除終了画面
    public void DeleteEndPage() {
        
        // 通信画面とメイン画面は違う画面を参照する
        if (ScreenCount == 0) {
            // メインヘッダー
            MainHeader_Panel.SetActive(true);
            // This reverses DeletePage for the same ScreenCount. If ScreenCount changed between
            // the two calls, the content panel for the new value is switched on, and the one
            // DeletePage hid stays off.
            MainBase_Panel.SetActive(true);

            // 非表示ボタン
            Hide_Btn.SetActive(true);

            // 削除用のパネル
            Delete_Panel.SetActive(false);
        
        } else if (ScreenCount == 1) {
            // メインヘッダー
            MainHeader_Panel.SetActive(true);
            // This restores the Communication panel, the header and the hide button, and hides the
            // delete panel again.
            Communication_Panel.SetActive(true);
        
            // 非表示ボタン
            Hide_Btn.SetActive(true);

            // 削除用のパネル
            Delete_Panel.SetActive(false);

        }
    }

}
