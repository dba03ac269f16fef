/*
 * Shows and hides an in-game help overlay whose page depends on the current scene and on
 * GameManager.SelectHelp. HelpPage records the back contents from ClickDecision, activates the
 * help panel, reorders it and the two footers, then picks a help URL and passes it to ShowWebView.
 * ShowWebView sizes the HelpMainTxt panel according to the display resolution, works out margins
 * that center it on screen, and initializes and loads the WebView component on that panel.
 * HelpPageEnd hides the panel, restores the footer order and destroys any object named
 * WebViewObject. Start must run before either public method, because it caches the three panels
 * they use.
 */
using UnityEngine;

public class ChangeMainFooter : MonoBehaviour {
	/// <summary>
	/// Overwritten on each HelpPage call with ClickDecision.getBackContents(), so it holds only the
	/// value from the latest call.
	/// </summary>
	private	string resultBackContents;

	/// <summary>
	/// Cached by name in Start; HelpPage and HelpPageEnd use these without null checks, so all
	/// three objects must exist when Start runs.
	/// </summary>
	GameObject Help_Panel;
	GameObject MenuFooter_Panel;
	GameObject MainFooter_Panel;

	/// <summary>
	/// Fallback page for any scene that HelpPage does not match by name.
	/// </summary>
	const string HELP_URL					= "https://manual.example/static/help/";
    /// <summary>
    /// The query ends with an open selector; HelpPage passes this string as it stands, with nothing
    /// appended.
    /// </summary>
    const string COMMUHELP_URL              = "https://manual.example/static/help/sublist.php?id=";

	/// <summary>
	/// Several constants below hold the same target, such as the equipment, equip and adornment
	/// pages, so one page can serve more than one topic.
	/// </summary>
	const string SAVIORHELP_URL				= "https://manual.example/static/help/sublist.php?id=2";
	const string ORGANIZATIONHELP_URL		= "https://manual.example/static/help/detail.php?id=201";
	const string STATUSHELP_URL				= "https://manual.example/static/help/detail.php?id=206";
	const string EQUIPMENTHELP_URL			= "https://manual.example/static/help/detail.php?id=208";
	const string DIATHESISHELP_URL			= "https://manual.example/static/help/detail.php?id=209";
	const string TRAININGHELP_URL			= "https://manual.example/static/help/sublist.php?id=2";
	const string EQUIPHELP_URL				= "https://manual.example/static/help/detail.php?id=208";
	const string STRENGHELP_URL				= "https://manual.example/static/help/detail.php?id=202";
	const string LIMITHELP_URL				= "https://manual.example/static/help/detail.php?id=203";
	const string DISMISSALHELP_URL			= "https://manual.example/static/help/detail.php?id=204";
	const string QUESTHELP_URL				= "https://manual.example/static/help/sublist.php?id=1";
	const string QUESTFLOWHELP_URL			= "https://manual.example/static/help/detail.php?id=101";
	const string POWHELP_URL				= "https://manual.example/static/help/detail.php?id=205";
	const string ESPERANZAHELP_URL			= "https://manual.example/static/help/detail.php?id=106";
	const string GATYAHELP_URL				= "https://manual.example/static/help/sublist.php?id=4";
	const string DIAHELP_URL				= "https://manual.example/static/help/detail.php?id=401";
	const string MATERIALHELP_URL			= "https://manual.example/static/help/detail.php?id=402";
	const string ACCESSORIESHELP_URL		= "https://manual.example/static/help/detail.php?id=403";
	const string DATABASEHELP_URL			= "https://manual.example/static/help/sublist.php?id=99";
	const string PICTUREBOOKHELP_URL		= "https://manual.example/static/help/detail.php?id=9902";
	const string MEMORIALHELP_URL			= "https://manual.example/static/help/detail.php?id=9903";
	const string FRIENDHELP_URL				= "https://manual.example/static/help/detail.php?id=9901";
	const string ITEMHELP_URL				= "https://manual.example/static/help/detail.php?id=308";
	const string ADORNMENTHELP_URL			= "https://manual.example/static/help/detail.php?id=208";
	const string TRANSFERGUIDHELP_URL		= "https://manual.example/static/help/detail.php?id=9904";
	const string SHOPHELP_URL				= "https://manual.example/static/help/";

	// Use this for initialization
	void Start (){
		// GameObject.Find skips inactive objects, so HelpPanel must start active in the scene; it
		// is hidden right after being cached.
		Help_Panel			= GameObject.Find("HelpPanel");
		MenuFooter_Panel	= GameObject.Find("MenuFooterPanel");
		MainFooter_Panel	= GameObject.Find("MainFooterPanel");
		Help_Panel.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	}

	/****************************************************************
	* Helpページ制御
	****************************************************************/
	public	void	HelpPage(){
		//中身のタグを記憶
		resultBackContents = ClickDecision.getBackContents();

		//Helpを表示
		Help_Panel.SetActive(true);
		// Later siblings render over earlier ones in Unity UI, so moving the panel last draws the
		// help over the scene content.
		Help_Panel.transform.SetAsLastSibling();

		// Puts the main footer above the menu footer while help is open; HelpPageEnd swaps these
		// two indices back.
		MenuFooter_Panel.transform.SetSiblingIndex(3);
		MainFooter_Panel.transform.SetSiblingIndex(4);

        //コミュニケーションからきた時
        if (Application.loadedLevelName == "Communication")
        {   
            //コミュニケーションヘルプページ
            ShowWebView(COMMUHELP_URL);
        }
		//データベースからきた時
		else	if (Application.loadedLevelName == "DataBase")
		{
			// In the DataBase scene SelectHelp picks a topic; any value not listed, including 6,
			// shows the database overview page. Case 8 reuses MATERIALHELP_URL, which the Gatya
			// branch also uses.
			switch(GameManager.SelectHelp){
				case 0://No.0	画帳記の画面
				{
					ShowWebView(PICTUREBOOKHELP_URL);
					break;
				}
				case 1://No.1	カード記念画面
				{
					ShowWebView(MEMORIALHELP_URL);
					break;
				}
				case 2://No.2	フレンド賛辞の画面
				{
					ShowWebView(FRIENDHELP_URL);
					break;
				}
				case 3://No.3	転成案内
				{
					ShowWebView(TRANSFERGUIDHELP_URL);
					break;
				}
				case 4://No.4	宝物とアイテム一覧
				{
					ShowWebView(ITEMHELP_URL);
					break;
				}
				case 5://No.5	装飾一覧
				{
					ShowWebView(EQUIPHELP_URL);
					break;
				}
				case 7://No.7	リミテッドガチャのカード一覧
				{
						ShowWebView(LIMITHELP_URL);
					break;
				}
				case 8://No.8	助っ人にレンタルする人のヘルプ
				{
					ShowWebView(MATERIALHELP_URL);
					break;
				}
				default	:
				{
						ShowWebView(DATABASEHELP_URL);
					break;
				}
			}
		}
		//ガチャからきた時
		else	if (Application.loadedLevelName == "Gatya")
		{ 
			// Any SelectHelp other than 0, 1 or 2 shows the general gacha page.
			switch(GameManager.SelectHelp){
				case 0://No.0	ガチャでコインを使う
				{
					ShowWebView(DIAHELP_URL);
					break;
				}
				case 1://No.1	ガチャでポイントを使う
				{
					ShowWebView(MATERIALHELP_URL);
					break;
				}
				case 2://No.2	ガチャでアイテムを使う
				{
					ShowWebView(ACCESSORIESHELP_URL);
					break;
				}
				default	:
				{
						ShowWebView(GATYAHELP_URL);
					break;
				}
			}
		}
		else	if (Application.loadedLevelName == "Quest")
		{ 
			// Cases 30 to 32 load the same status, equipment and trait pages as the Savior branch,
			// so those screens give the same help from either scene; cases 3, 33 and default all
			// load QUESTHELP_URL.
			switch(GameManager.SelectHelp){
				case 0://No.0	クエストの流れ
				{
					ShowWebView(QUESTFLOWHELP_URL);
					Debug.Log("QuestFlowHELP");
					break;
				}
				case 1://No.1	力とは？
				{
					ShowWebView(POWHELP_URL);
					Debug.Log("PowHELP");
					break;
				}
				case 2://No.2	アイテムとは？
				{
					ShowWebView(ITEMHELP_URL);
					Debug.Log("ItemHELP");
					break;
				}
				case 3://No.3	クエストHELP
				{
					ShowWebView(QUESTHELP_URL);
					break;
				}
				case 4://No.4	エスペランサHELP
				{
					ShowWebView(ESPERANZAHELP_URL);
					Debug.Log("EsperanzaHelp");
					break;
				}
				case 30://No.30	ステータスヘルプ
				{
					ShowWebView(STATUSHELP_URL);
					Debug.Log("StatusHELP");
					break;
				}
				case 31://No.31	装備ページヘルプ
				{
					ShowWebView(EQUIPMENTHELP_URL);
					Debug.Log("EquipmentHELP");
					break;
				}
				case 32://No.32	特性ページヘルプ
				{
					ShowWebView(DIATHESISHELP_URL);
					Debug.Log("DiathesisHELP");
					break;
				}
                case 33://No.33	救世主の編成に行く前にクエストチュートリアルの後にヘルプ
                {
                    ShowWebView(QUESTHELP_URL);
                    Debug.Log("QuestHelp");
                    break;
                }
				default	:
				{
						ShowWebView(QUESTHELP_URL);
					Debug.Log("QuestHelp");
					break;
				}
			}
		}
		//救世主からきた時
		else	if (Application.loadedLevelName == "Savior")
		{
			// Case 33 and default both show SAVIORHELP_URL, which has the same value as
			// TRAININGHELP_URL used by case 1.
			switch(GameManager.SelectHelp){
				case 0://No.0	救世主の編成
				{

					ShowWebView(ORGANIZATIONHELP_URL);
					Debug.Log("OrganizationHELP");
					break;
				}
				case 1://No.1	修養場のヘルプ
				{
					ShowWebView(TRAININGHELP_URL);
					Debug.Log("TrainingHELP");
					break;
				}
				case 2://No.2	装備ページヘルプ
				{
					ShowWebView(EQUIPHELP_URL);
					Debug.Log("EquipHELP");
					break;
				}
				case 3://No.3	強化ページヘルプ
				{			
					ShowWebView(STRENGHELP_URL);
					Debug.Log("StrengHELP");
					break;
				}
				case 4://No.4	転送ページヘルプ
				{
					ShowWebView(DISMISSALHELP_URL);
					Debug.Log("DismissaELP");
					break;
				}
				case 5://No.5	限界を超えるページヘルプ
				{
					ShowWebView(LIMITHELP_URL);
					Debug.Log("LimitHELP");
					break;
				}
				case 30://No.30	ステータスヘルプ
				{
					ShowWebView(STATUSHELP_URL);
					Debug.Log("StatusHELP");
					break;
				}
				case 31://No.31	装備ページヘルプ
				{
					ShowWebView(EQUIPMENTHELP_URL);
					Debug.Log("EquipmentHELP");
					break;
				}
				case 32://No.32	特性ページヘルプ
				{
					ShowWebView(DIATHESISHELP_URL);
					Debug.Log("DiathesisHELP");
					break;
				}
                case 33://No.33	チュトリアルクリアの動線
                {
                    ShowWebView(SAVIORHELP_URL);
                    Debug.Log("SaviorHelp");
                    break;
                }
				default	:
				{
						ShowWebView(SAVIORHELP_URL);
					Debug.Log("SaviorHelp");
					break;
				}
			}
		}
		else	if (Application.loadedLevelName == "Shop")
		{
			// The Shop scene ignores SelectHelp and always shows one page.
			ShowWebView(SHOPHELP_URL);
		}
		else
		{
			ShowWebView(HELP_URL);
		}
	}

	/****************************************************************
	* Help終了
	****************************************************************/
	public	void	HelpPageEnd(){
		//webviewを削除
		Help_Panel.SetActive(false);
		// Reverses the footer order set in HelpPage, putting the menu footer back above the main
		// footer.
		MainFooter_Panel.transform.SetSiblingIndex(3);
		MenuFooter_Panel.transform.SetSiblingIndex(4);

		// Looked up by name; if no such object exists nothing is destroyed and the method still
		// finishes normally.
		GameObject go = GameObject.Find("WebViewObject");
		if (go != null) 
		{
			Destroy( go );
		}
	}

	/****************************************************************
	* WebView制御
	****************************************************************/
	private	void	ShowWebView(string url){
		//指定したヘルプページを出す
		{	
            //解像度を作成
            Resolution	currentResolution = Screen.currentResolution;

			//横幅が640の場合
			if (currentResolution.width == 640){
				//webview用
				GameObject	Panel = GameObject.Find("HelpMainTxt");

				// The branch is picked by Screen.currentResolution.width: exactly 640 uses this
				// branch, 642 through 1078 the next, and every other width, including 641 and
				// 1079, the last one, which keeps the panel's existing size. A missing HelpMainTxt
				// makes each branch return without loading anything.
				if (Panel == null) {
					return;
				}

				//サイズ変更
				RectTransform myRectTransform = Panel.GetComponent<RectTransform>();
				// Fixed size for 640-wide displays; when the anchors coincide, the rect read below
				// reports this same 588 by 722.
				myRectTransform.sizeDelta = new Vector2(588,722);

				//バウンディングボックスを生成
				GameObject	canvasObject = GameObject.Find("Canvas");
				Vector3 canvasScale = canvasObject.GetComponent<RectTransform>().localScale;
				// scaleX is fixed at 1, so width and height below are the panel's rect size in
				// canvas units, used directly as screen pixels.
				float	scaleX = 1f;
				
				Debug.Log("<color=red>scaleX:" + scaleX + "</color>");
				Debug.Log("<color=red>ShowDialog:webView:#02</color>");
				
				//動的にWebViewの描画位置を変更する
				var Bounds = Panel.GetComponent<RectTransform>().rect;
				Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
				Debug.Log("<color=red>Panel.bounds="
				          + Bounds.x 
				          + ", "
				          + Bounds.y
				          + ", "
				          + Bounds.width 
				          + ", "
				          + Bounds.height
				          + "</color>");
				
				Debug.Log("<color=red>World position:x="
				          + Panel.transform.position.x
				          + ", y="
				          + Panel.transform.position.y
				          + "</color>");
				float width  = Bounds.width  * scaleX;
				float height = Bounds.height * scaleX;
				// Screen.width / 2 is integer division done before conversion to float, so an odd
				// width such as 641 gives 320, not 320.5.
				float	positionX = Screen.width / 2;
				float	positionY = Screen.height / 2;
				
				Debug.Log("<color=red>width:"+ width +", height:" + height +"</color>"); 
				Debug.Log("<color=red>positionX:"+ positionX +"positionY:" + positionY +"</color>"); 
				
				// The margins center the rect on screen. Example: a 640x1136 screen with a 588x722
				// rect gives positionX 320 and positionY 568, so left 26, top 207, right
				// 640-26-588=26 and bottom 1136-207-722=207. The margins come from Screen.width
				// and Screen.height, not from the currentResolution used to choose the branch.
				int marginLeft		= (int)(positionX - width  / 2);
				int marginTop		= (int)(positionY  - height / 2);
				int marginRight		= (int)(Screen.width  - marginLeft - width);
				int marginBottom	= (int)(Screen.height - marginTop  - height);
				
				Debug.Log("<color=red>左:" + marginLeft + ", 上:" + marginTop + ", 右:" + marginRight + ", 下:" + marginBottom + "</color>");
				
				// Init takes the margins in left, top, right, bottom order before Load opens the
				// chosen URL; a rect wider or taller than the screen yields negative margins.
				Panel.GetComponent<WebView>().Init(marginLeft, marginTop, marginRight,marginBottom);
				Panel.GetComponent<WebView>().Load(url);
			}
			else if (( 641 < Screen.currentResolution.width )&&( Screen.currentResolution.width < 1079 )){
				//webview用
				GameObject	Panel = GameObject.Find("HelpMainTxt");

				if (Panel == null) {
					return;
				}

				//サイズ変更
				RectTransform myRectTransform = Panel.GetComponent<RectTransform>();
				// Larger fixed size for mid-range widths, centered the same way: a 750x1334 screen
				// with a 660x816 rect gives left 45, top 259, right 45 and bottom 259.
				myRectTransform.sizeDelta = new Vector2(660,816);
				
				//バウンディングボックスを生成
				GameObject	canvasObject = GameObject.Find("Canvas");
				Vector3 canvasScale = canvasObject.GetComponent<RectTransform>().localScale;
				float	scaleX = 1f;
				
				Debug.Log("<color=red>scaleX:" + scaleX + "</color>");
				Debug.Log("<color=red>ShowDialog:webView:#02</color>");
				
				//動的にWebViewの描画位置を変更する
				var Bounds = Panel.GetComponent<RectTransform>().rect;
				Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
				Debug.Log("<color=red>Panel.bounds="
				          + Bounds.x 
				          + ", "
				          + Bounds.y
				          + ", "
				          + Bounds.width 
				          + ", "
				          + Bounds.height
				          + "</color>");
				
				Debug.Log("<color=red>World position:x="
				          + Panel.transform.position.x
				          + ", y="
				          + Panel.transform.position.y
				          + "</color>");
				float width  = Bounds.width * scaleX;
				float height = Bounds.height  * scaleX;
				float	positionX = Screen.width / 2;
				float	positionY = Screen.height / 2;
				
				Debug.Log("<color=red>width:"+ width +", height:" + height +"</color>"); 
				Debug.Log("<color=red>positionX:"+ positionX +"positionY:" + positionY +"</color>"); 
				
				int marginLeft		= (int)(positionX - width  / 2);
				int marginTop		= (int)(positionY  - height / 2);
				int marginRight		= (int)(Screen.width  - marginLeft - width);
				int marginBottom	= (int)(Screen.height - marginTop  - height);
				
				Debug.Log("<color=red>左:" + marginLeft + ", 上:" + marginTop + ", 右:" + marginRight + ", 下:" + marginBottom + "</color>");
				
				Panel.GetComponent<WebView>().Init(marginLeft, marginTop, marginRight,marginBottom);
				Panel.GetComponent<WebView>().Load(url);
			}
			else{
				//webview用
				GameObject	Panel = GameObject.Find("HelpMainTxt");
				
				// No resize happens in this branch, so the WebView covers whatever size the
				// HelpMainTxt rect already has in the scene, centered by the same margin formula.
				if (Panel == null) {
					return;
				}
				
				//バウンディングボックスを生成
				GameObject	canvasObject = GameObject.Find("Canvas");
				Vector3 canvasScale = canvasObject.GetComponent<RectTransform>().localScale;
				float	scaleX = 1f;
				
				Debug.Log("<color=red>scaleX:" + scaleX + "</color>");
				Debug.Log("<color=red>ShowDialog:webView:#02</color>");
				
				//動的にWebViewの描画位置を変更する
				var Bounds = Panel.GetComponent<RectTransform>().rect;
				Debug.Log("<color=red>Bounds:" + Bounds + "</color>");
				Debug.Log("<color=red>Panel.bounds="
				          + Bounds.x 
				          + ", "
				          + Bounds.y
				          + ", "
				          + Bounds.width 
				          + ", "
				          + Bounds.height
				          + "</color>");
				
				Debug.Log("<color=red>World position:x="
				          + Panel.transform.position.x
				          + ", y="
				          + Panel.transform.position.y
				          + "</color>");
				float width  = Bounds.width * scaleX;
				float height = Bounds.height * scaleX;
				float	positionX = Screen.width / 2;
				float	positionY = Screen.height / 2;
				
				Debug.Log("<color=red>width:"+ width +", height:" + height +"</color>"); 
				Debug.Log("<color=red>positionX:"+ positionX +"positionY:" + positionY +"</color>"); 
				
				// With Screen.width 1080 and a rect 1000 wide, left is 540-500=40 and right is
				// 1080-40-1000=40; uneven leftovers go to the right or bottom, since only left and
				// top are truncated.
				int marginLeft		= (int)(positionX - width  / 2);
				int marginTop		= (int)(positionY  - height / 2);
				int marginRight		= (int)(Screen.width  - marginLeft - width);
				int marginBottom	= (int)(Screen.height - marginTop  - height);
				
				Debug.Log("<color=red>左:" + marginLeft + ", 上:" + marginTop + ", 右:" + marginRight + ", 下:" + marginBottom + "</color>");
				
				Panel.GetComponent<WebView>().Init(marginLeft, marginTop, marginRight,marginBottom);
				Panel.GetComponent<WebView>().Load(url);
			}
		}
	}
}
