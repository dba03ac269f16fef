/*
 * Builds a dialog from the Prefabs/ErorrDialogPanel resource under the scene's Canvas, fills it
 * with text or a web page, lays out up to three buttons, and starts a coroutine that waits for a
 * click and hands the chosen ButtonNum value to a callback. The click handlers write into the
 * static buttonIndex, which Async polls every frame, so all instances share one pending answer.
 * Helpers also turn an error Hashtable into a message and load sprites and textures from disk or
 * Resources.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class OHBehaviour : MonoBehaviour
{
#region Definition
    /// <summary>
    /// NotPressed is -1 so that any negative buttonIndex means no answer yet; the other members
    /// count up from 0 and are what callbacks receive.
    /// </summary>
    public enum ButtonNum {
        NotPressed = -1
      , OKButton
      , CancelButton
      , OtherButton
    };
    public delegate void ClickedButtonAtIndex(int index);
#endregion

#region Field
    public static readonly string  LEFT_BUTTON = "DialogPanel/LeftBtn";
    public static readonly string CENTER_BUTTON = "DialogPanel/CenterBtn";
    public static readonly string RIGHT_BUTTON = "DialogPanel/RightBtn";

    /// <summary>
    /// Shared by every instance: ShowDialog resets it to NotPressed, a click handler sets it, and
    /// Async waits until it becomes zero or more.
    /// </summary>
    private static int buttonIndex = (int)ButtonNum.NotPressed;
    /// <summary>
    /// Which ButtonNum each on-screen position reports when clicked; NotPressed for a position
    /// ShowDialog left unused.
    /// </summary>
    public static int LeftButton = (int)ButtonNum.NotPressed;
    public static int CenterButton = (int)ButtonNum.NotPressed;
    public static int RightButton = (int)ButtonNum.NotPressed;

    private GameObject ErorrDialog_Panel;
    /// <summary>
    /// Kept so the next ShowDialog can stop a wait that is still running before starting its own.
    /// </summary>
    private Coroutine asyncCoroutine;
#endregion

#region Instance Field
    /// <summary>
    /// Time.time at which the auto-close countdown began; zero or less turns the countdown off.
    /// </summary>
    public static float dialogShowStart = 0;
#endregion

#region MonoBehaviour
    /// <summary>
    /// E.g. start 10.0 and Time.time 11.6 give 1.6 seconds, more than 1.5, so the dialog closes and
    /// dialogShowStart returns to 0.
    /// </summary>
    void Update() {
        if (0 < dialogShowStart) {
            if (1.5f < (Time.time - dialogShowStart)) {
                CloseDialog();
                return;
            }
        }
    }
#endregion

#region Public
    /// <summary>
    /// Empty labels drop out of the button count; a null callback falls back to
    /// DefaultClickedButtonAtIndex.
    /// </summary>
    public void ShowDialog(string message, string okButton, string cancelButton = "", string otherButton = "", OHBehaviour.ClickedButtonAtIndex callback = null) {
        Debug.Log("ShowDialog->" + message);

        // Cleared before anything else so a click left over from an earlier dialog cannot satisfy
        // the new wait at once.
        buttonIndex = (int)ButtonNum.NotPressed;

        GameObject canvas = GameObject.Find("Canvas");
        if (canvas == null) {
            Debug.Log("#02:Canvas is Null");
            return;
        }
        GameObject prefab = (GameObject)Resources.Load("Prefabs/ErorrDialogPanel");
        if (prefab == null) {
            Debug.Log("ErorrDialog_Panel is Null");
            return;
        }

        // Only one dialog is kept: an existing one is destroyed before the new clone is made.
        if (ErorrDialog_Panel != null) {
            CloseDialog();
        }
        ErorrDialog_Panel = (GameObject)Instantiate(prefab, new Vector2(0, 0), Quaternion.identity);
        if (ErorrDialog_Panel == null) {
            Debug.Log("obj is Null");
            return;
        }

        ErorrDialog_Panel.transform.SetParent(canvas.transform, /*worldPositionStays=*/false);
        ErorrDialog_Panel.SetActive(true);

        canvas.GetComponent<ClickDecision>().SetAddListener(ErorrDialog_Panel);

        /* dialog inner text area frame */
        GameObject Panel = GameObject.Find("DialogPanel/Panel");
        if (Panel == null) {
            Debug.Log("Panel is Null");
            return;
        }
        Rect panelRect = Panel.GetComponent<RectTransform>().rect;
        Debug.Log("ShowDialog:Panel:width=" + panelRect.width + " height=" + panelRect.height);


        GameObject ErrorText = GameObject.Find("DialogPanel/Panel/ErrorText");
        if (ErrorText == null) {
            Debug.Log("ErrorText is Null");
            return;
        }

        Rect errTxtRect = ErrorText.GetComponent<RectTransform>().rect;
        Debug.Log("ShowDialog:ErrorText:width=" + errTxtRect.width + " height=" + errTxtRect.height);
        Vector2 errTxtSizeDelta = ErrorText.GetComponent<RectTransform>().sizeDelta;

        // Scales the text area's size delta by how much larger the panel is than the text rect,
        // e.g. panel width 400, text width 200 and sizeDelta.x 100 give a new sizeDelta.x of 200.
        errTxtSizeDelta.x = errTxtSizeDelta.x * (panelRect.width / errTxtRect.width);
        errTxtSizeDelta.y = errTxtSizeDelta.y * (panelRect.height / errTxtRect.height);
        ErrorText.GetComponent<RectTransform>().sizeDelta = errTxtSizeDelta;
        /*-----*/


        Scrollbar scrollbar = GameObject.Find(ErorrDialog_Panel.name + "/DialogPanel/Scrollbar").GetComponent<Scrollbar>();

        // With no message the text is left as the prefab had it and the scrollbar is hidden.
        if (!String.IsNullOrEmpty(message)) {
            Text errorMessage = GameObject.Find("DialogPanel/Panel/ErrorText").GetComponent<Text>();
            if (errorMessage == null) {
                Debug.Log("ErrorMessage is Null");
                return;
            }

            GameObject webView = GameObject.Find("DialogPanel/WebView");
            // A message that starts with http is loaded as a page into the WebView when one
            // exists; any other message, or a missing WebView, shows it as plain text.
            if (webView != null && message.StartsWith("http")) {
                Debug.Log("ShowDialog:webView:" + message);
                Vector3 scale = canvas.GetComponent<RectTransform>().localScale;
                float scaleX = scale.x;
                float scaleY = scale.y;
                Debug.Log ("ShowDialog:webView:#02");

                /* dialog inner text area frame */
                Rect wvrect = Panel.GetComponent<RectTransform>().rect;
                Debug.Log("Panel.bounds=" + wvrect.x + ", " + wvrect.y + ", " + wvrect.width + ", " + wvrect.height);
                Debug.Log("World position:x=" + Panel.transform.position.x + ", y=" + Panel.transform.position.y);
                // Converts panel size to screen units by canvas scale, then finds the lower-left
                // corner from the centre, e.g. width 300 at scale 2 is 600, so centre x 500 gives
                // x 200.
                float width = wvrect.width * scaleX;
                float height = wvrect.height * scaleY;
                int x = (int)(( Panel.transform.position.x) - (width / 2.0));
                int y = (int)(( Panel.transform.position.y) - (height / 2.0));
                // The last two Init arguments are the space left after the area on each axis:
                // Screen.width minus x and width, and Screen.height minus y and height.
                int bottom = (int)(Screen.width - x - width);
                int right = (int)(Screen.height - y - height);


                webView.GetComponent<WebView>().Init (x, y, bottom, right);
                webView.GetComponent<WebView>().Load (message);
                Debug.Log("#01:webView position:x=" + webView.transform.position.x+", y=" + webView.transform.position.y + ", height=" + webView.GetComponent<RectTransform>().rect.height);
                Debug.Log ("<-ShowDialog:webView");
                /*-----*/
                webView.SetActive(true);
            }
            else {
                errorMessage.text = message;
                if (webView != null) {
                    webView.SetActive(false);
                }
            }

            Debug.Log("ErrorMessage.text=" + errorMessage.text);
            String[] rows = errorMessage.text.Split(new char[]{'\n'});
            Debug.Log("Scrollbar.size=" + scrollbar.size + ", Scrollbar.value=" + scrollbar.value+
                ", rows.Length=" + rows.Length + ", ErrorMessage.fontSize=" + errorMessage.fontSize);

            float panelHeight = Panel.GetComponent<RectTransform>().rect.height;
            // E.g. panel height 300 with 10 rows at font size 24 needs 240, so the scrollbar
            // hides; 15 rows need 360, so it stays, set to the top.
            if( panelHeight > (rows.Length * errorMessage.fontSize)){
                GameObject scrollbarObj = GameObject.Find("DialogPanel/Scrollbar");
                scrollbarObj.SetActive(false);
                Debug.Log("Scrollbar is Hide");
            }
            else {// 最上段からスクロールさせる。
                scrollbar.value = 1;
            }
        }
        else {
            GameObject scrollbarObj = GameObject.Find("DialogPanel/Scrollbar");
            scrollbarObj.SetActive(false);
        }

        String leftBtnPanelName = String.Empty;
        String rightBtnPanelName = String.Empty;
        String centerBtnPanelName = String.Empty;

        /* 表示ボタン数 0:OK */
        int maxDisplayButton = 0;
        if (!String.IsNullOrEmpty(okButton)) {
            maxDisplayButton++;
        }
        if (!String.IsNullOrEmpty(cancelButton)) {
            maxDisplayButton++;
        }
        if (!String.IsNullOrEmpty(otherButton)) {
            maxDisplayButton++;
        }

        int ignor = (int)ButtonNum.NotPressed;
        RightButton = ignor;
        CenterButton = ignor;
        LeftButton = ignor;
        // Zero labels hide every button, one keeps only the centre button reporting OKButton, two
        // put OK on the right and Cancel on the left, and three add Other in the centre.
        if (maxDisplayButton == 0) {
            GameObject.Find(CENTER_BUTTON).SetActive(false);
            GameObject.Find( LEFT_BUTTON).SetActive(false);
            GameObject.Find(RIGHT_BUTTON).SetActive(false);
        }
        else if (maxDisplayButton == 1) {
            CenterButton = (int)ButtonNum.OKButton;
            centerBtnPanelName = CENTER_BUTTON;
            GameObject.Find(LEFT_BUTTON).SetActive(false);
            GameObject.Find(RIGHT_BUTTON).SetActive(false);
            GameObject.Find(centerBtnPanelName).GetComponent<Button>().onClick.AddListener(ClickCenterButton);
        }
        else if (maxDisplayButton >= 2) {
            RightButton = (int)ButtonNum.OKButton;                /* OK */
            LeftButton = (int)ButtonNum.CancelButton;             /* CANCEL */
            rightBtnPanelName = RIGHT_BUTTON;
            leftBtnPanelName = LEFT_BUTTON;
            GameObject.Find(rightBtnPanelName).GetComponent<Button>().onClick.AddListener(ClickRightButton);
            GameObject.Find(leftBtnPanelName).GetComponent<Button>().onClick.AddListener(ClickLeftButton);

            if (maxDisplayButton == 3) {
                CenterButton = (int)ButtonNum.OtherButton;            /* OTHER */
                centerBtnPanelName = CENTER_BUTTON;
                GameObject.Find(centerBtnPanelName).GetComponent<Button>().onClick.AddListener(ClickCenterButton);
            }
            else {
                GameObject.Find(CENTER_BUTTON).SetActive(false);
            }
        }
        Debug .Log ("LeftButton=" + LeftButton);
        Debug .Log ("CenterButton=" + CenterButton);
        Debug .Log ("RightButton=" + RightButton);

        // Labels are written only to positions chosen above, which is why the panel names start
        // out empty.
        if (!String.IsNullOrEmpty(rightBtnPanelName)) {
            GameObject.Find(rightBtnPanelName + "/Text").GetComponent<Text>().text = okButton;
        }
        if (!String.IsNullOrEmpty(leftBtnPanelName)) {
            GameObject.Find(leftBtnPanelName + "/Text").GetComponent<Text>().text = cancelButton;
            GameObject.Find(leftBtnPanelName).GetComponent<Button>().onClick.AddListener(ClickLeftButton);
        }
        if (!String.IsNullOrEmpty(otherButton)) {
            GameObject.Find(centerBtnPanelName + "/Text").GetComponent<Text>().text = otherButton;
            GameObject.Find(centerBtnPanelName).GetComponent<Button>().onClick.AddListener(ClickCenterButton);
        }



        if (asyncCoroutine != null) {
            StopCoroutine(asyncCoroutine);
        }
        if (callback != null) {
            Debug.Log("StartCoroutine->");
            asyncCoroutine = StartCoroutine(Async(callback));
            Debug.Log("<-StartCoroutine");
        }
        else {
            asyncCoroutine = StartCoroutine(Async(DefaultClickedButtonAtIndex));
        }

        Debug .Log ("<-ShowDialog:" + dialogShowStart);
    }

    /// <summary>
    /// Without a reference it finds the dialog by its clone name; it disables auto-close but does
    /// not stop the wait coroutine.
    /// </summary>
    public void CloseDialog() {
        Debug.Log("CloseDialog");

        if (ErorrDialog_Panel == null) {
            ErorrDialog_Panel = GameObject.Find("ErorrDialogPanel(Clone)");
        }
        if (ErorrDialog_Panel != null) {
            ErorrDialog_Panel.SetActive(false);
            Destroy(ErorrDialog_Panel);
        }
        ErorrDialog_Panel = null;
        dialogShowStart = 0.0f;
    }

    /// <summary>
    /// Translates the clicked position into its ButtonNum through the static mapping; any value of
    /// zero or more releases Async.
    /// </summary>
    public void ClickLeftButton() {
        buttonIndex = LeftButton;
        Debug.Log("ClickLeftButton:" + buttonIndex);
    }

    public void ClickCenterButton() {
        buttonIndex = CenterButton;
        Debug.Log("ClickCenterButton:" + buttonIndex);
    }

    public void ClickRightButton() {
        buttonIndex = RightButton;
        Debug.Log("ClickRightButton:" + buttonIndex);
    }
#endregion


#region Callback
    /// <summary>
    /// Callback used when ShowDialog gets none; it only closes the dialog, and subclasses may
    /// override it.
    /// </summary>
    public virtual void DefaultClickedButtonAtIndex(int index) {
        Debug.Log("***OHBehaviour:DefaultClickedButtonAtIndex:index=" + index);
        CloseDialog();
        return;
    }
#endregion


#region Iterator
    /// <summary>
    /// Checks once per frame until buttonIndex is zero or more, calls the callback once, then
    /// yields that index; buttonIndex is not cleared afterwards.
    /// </summary>
    IEnumerator Async(OHBehaviour.ClickedButtonAtIndex callback) {
        Debug.Log("Async->" + buttonIndex);
        while (buttonIndex < 0) {
            yield return null;
        }
        Debug.Log("callback(" + buttonIndex + ");");
        callback(buttonIndex);

        Debug .Log ("<-Async:" + buttonIndex);
        yield return buttonIndex;
    }
#endregion


#region Utility
    /// <summary>
    /// Unwraps a nested error_data table, then joins a code line, the user message and the
    /// developer message in parentheses, e.g. code 500 and userMessage Failed give error code:500,
    /// a newline, then Failed.
    /// </summary>
    public void ErorrDialogPage(Hashtable res) {

    	Debug.Log("ShopShowErrorDialog->");
        if (res["error_data"] != null) {
            res = (Hashtable)res["error_data"];
        }

        String message = String.Empty;
        if (res["code"] != null) {
            message = "error code:" + res["code"] + "\n";
        }
        if (!String.IsNullOrEmpty((string)res["userMessage"])) {
            message += res["userMessage"];
        }
        if (!String.IsNullOrEmpty((string)res["developerMessage"])) {
            Debug.Log("developerMessage:" + res["developerMessage"]);
            message += "\n(" + res["developerMessage"] + ")";
        }

        Debug.Log("message:" + message);
        ShowDialog(message, "はい", String.Empty, String.Empty, null);
        Debug.Log("<-ShopShowErrorDialog");
    }

	public Image FindImage( string name ){
		MonoBehaviour.print("savior FindImage("+name+")");
		return GameObject.Find( name ).GetComponent< Image >() ;
	}

	public Text FindText( string name ){
		MonoBehaviour.print("savior FindText("+name+")");
		return GameObject.Find( name ).GetComponent< Text >() ;
	}

	/// <summary>
	/// A dot after the last slash means a file under GameManager.datapath; anything else, such as
	/// images/ic01000099999, is loaded with Resources.LoadAll.
	/// </summary>
	public static Sprite GetSprite( string name ){

		var e = name.LastIndexOf('/');
		if(name.IndexOf('.', e > 0 ? e : 0) >= 0){

			Texture2D spriteTexture = new Texture2D(0,0);


			  try{
				//一旦バイト列として取得して、
				Byte[] binaryData = System.IO.File.ReadAllBytes(GameManager.datapath + name);

				//Texture2Dとして読み込みます。
				if( !spriteTexture.LoadImage( binaryData ) ) {
				}

				// Pivot at the lower-left corner with one pixel per unit; any failure in reading
				// or creating the sprite returns null.
				Sprite spriteData = Sprite.Create(
					spriteTexture,
					new Rect( 0, 0, spriteTexture.width, spriteTexture.height ),
					new Vector2( 0, 0 ), 1.0f
				);
				return( spriteData );
			  }catch{
			  	return (null);
			  }

		}else{

			MonoBehaviour.print("savior GetSprite("+name+")");
			// スプライトシートから対象画像だけを表示する際には「画像の名前を取得」
			var data = Resources.LoadAll<Sprite>( name );
			if (data.Length == 0)MonoBehaviour.print("savior GetSprite:Not found spirite:" + name);
			return( data.Length > 0 ? data[0] : null );

		}
	}
	/// <summary>
	/// Yields each frame while the file loads; on error it only prints it and never invokes the
	/// callback, and the sprite is pivoted at its centre.
	/// </summary>
	public IEnumerator GetSpriteAsync( string name ,Action< Sprite > callback ){
		using( var www = new WWW( "file://" + GameManager.datapath + name ) ) {
			while( !www.isDone ) {
				Debug.Log("<color=blue>"+ Mathf.CeilToInt( www.progress * 100 )+"</color>");
				yield return null;
			}
			if( !String.IsNullOrEmpty( www.error ) ) {
				MonoBehaviour.print( www.error );
			}else {			
				Texture2D img = new Texture2D(0,0);
				if( !img.LoadImage( www.bytes ) ) {
				}
				Sprite spriteData  = Sprite.Create(
					img,
					new Rect( 0, 0, img.width, img.height ),
					new Vector2( 0.5f, 0.5f ), 1.0f
				);
				img = null;
				callback.Invoke( spriteData );
			}
		}
	}
	public IEnumerator GetTextureAsync( string name ,Action< Texture2D > callback ){
		using( var www = new WWW( "file://" + GameManager.datapath + name ) ) {
			while( !www.isDone ) {
				Debug.Log("<color=blue>GetTextureAsync進捗率= "+ Mathf.CeilToInt( www.progress * 100 )+"%</color>");
				yield return null;
			}
			Debug.Log("<color=blue>GetTextureAsync進捗率= 100%</color>");
			if( !String.IsNullOrEmpty( www.error ) ) {
				MonoBehaviour.print( www.error );
			}else {		
				callback.Invoke( www.textureNonReadable ) ;
			}
		}
	}
	public static void DebugLog(string message)
	{
	}
#endregion
}
