/*
 * Shows a modal message dialog with up to three buttons and reports which one was pressed. Show
 * sets the message, grows the panel to fit the text and places buttons by how many labels are
 * given. It then waits in Async until a Click handler stores an index of 0 or more. Async passes
 * that index to the callback, and the dialog is destroyed. While the dialog exists, it keeps
 * hiding the frame above MainTxts and destroying any WebViewObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class ErrorDialog2 : MonoBehaviour
{
    /// <summary>
    /// Child paths relative to the dialog root, used with transform.Find.
    /// </summary>
    private static readonly string LEFT_BUTTON = "DialogPanel/LeftBtn";
    private static readonly string CENTER_BUTTON = "DialogPanel/CenterBtn";
    private static readonly string RIGHT_BUTTON = "DialogPanel/RightBtn";

    /// <summary>
    /// Index each screen position reports to the callback; -1 means that position is unused. Show
    /// sets them.
    /// </summary>
    private int LeftButton;
    private int CenterButton;
    private int RightButton;

    /// <summary>
    /// Stays -1 until a click; Async keeps waiting while it is negative.
    /// </summary>
    private int buttonIndex = -1;

    /// <summary>
    /// Zero until Async ends, then Time.time, which arms the half-second close in Update.
    /// </summary>
    private float dialogShowStart;

    /// <summary>
    /// Cached grandparent of MainTxts, so the lookup stops once it is found.
    /// </summary>
    private GameObject noticeFrame;
    private GameObject noticeWebView;

    void Start() {
        buttonIndex = -1;
    }

    // Update is called once per frame
    void Update () {
        // Fallback close: if the object still exists 0.5 s after Async ended, it is destroyed.
        if (dialogShowStart > 0 && Time.time - dialogShowStart > 0.5f){
            CloseDialog();
        }
		if (noticeFrame == null){
			GameObject go = GameObject.Find("MainTxts");
			if (go != null && go.transform.parent != null && go.transform.parent.transform.parent != null){
				noticeFrame = go.transform.parent.transform.parent.gameObject;
			}
		}
		if (noticeFrame != null){
			noticeFrame.SetActive(false);
		}
		// Searched every frame, so a WebViewObject created while the dialog is open is removed
		// too.
		GameObject wob = GameObject.Find("WebViewObject");
		if (wob != null){
			UnityEngine.Object.Destroy(wob);
		}
    }

    /// <summary>
    /// Values match the indices passed to the callback: OK 0, Cancel 1, Other 2.
    /// </summary>
    public enum ButtonNum
    {
        NotPressed = -1,
        OKButton = 0,
        CancelButton = 1,
        OtherButton = 2
    }

    public IEnumerator Show(string message, string okButton, string cancelButton = null, string otherButton = null, Action<int> callback = null){
		GameObject webView = GameObject.Find("MainTxts");
		if (webView != null && webView.transform.parent != null && webView.transform.parent.transform.parent != null){
			noticeFrame = webView.transform.parent.transform.parent.gameObject;
			noticeFrame.SetActive(false);
		}
		noticeWebView = GameObject.Find("WebViewObject");
		if (noticeWebView != null){
			UnityEngine.Object.Destroy(noticeWebView);
		}
		// Includes inactive buttons. Each call adds one more sound listener per button.
		Component[] buttons = base.transform.GetComponentsInChildren(typeof(Button), true);
		foreach(Button button in buttons){
			button.onClick.AddListener(() => {
				GameManager.playSe("se00","1");
			});
		}
        Debug.Log("ErrorDialogPanel2.show:" + message);
        Transform panel = base.transform.Find("DialogPanel/Panel");
        if (panel == null){
            Debug.Log("ErrorDialogPanel2.show:Panel is Null");
            yield break;
        }
        RectTransform panelRect = panel.GetComponent<RectTransform>();
        Rect rect = panelRect.rect;
        Debug.Log(string.Concat(new object[]{"ErrorDialogPanel2.show:Panel:width=", rect.width, " height=", rect.height}));
        Transform errorText = panel.Find("ErrorText");
        if (errorText == null){
            Debug.Log("ErrorDialogPanel2.show:ErrorText is Null");
            yield break;
        }
        RectTransform errorTextRect = errorText.GetComponent<RectTransform>();
        Rect rect2 = errorTextRect.rect;
        Debug.Log(string.Concat(new object[]{"ErrorDialogPanel2.show:ErrorText:width=", rect2.width, " height=", rect2.height}));
        // Scales ErrorText by the panel-to-text size ratio; with panel width 800 and text width
        // 400, sizeDelta.x doubles.
        Vector2 sd = errorText.GetComponent<RectTransform>().sizeDelta;
        sd.x *= rect.width / rect2.width;
        sd.y *= rect.height / rect2.height;
        errorText.GetComponent<RectTransform>().sizeDelta = sd;
        Scrollbar scrollbar = base.transform.Find("DialogPanel/Scrollbar").GetComponent<Scrollbar>();
        if (!string.IsNullOrEmpty(message)){
            Text errorTextLabel = errorText.GetComponent<Text>();
            if (errorTextLabel == null){
                Debug.Log("ErrorDialogPanel2.show:ErrorMessage is Null");
                yield break;
            }
            errorTextLabel.text = message;
            Debug.Log("ErrorMessage.text=" + errorTextLabel.text);
            RectTransform rectTransform = errorTextLabel.transform.GetComponent<RectTransform>();
            // How far the message's preferred height exceeds the text area; 0 or less needs no
            // resizing.
            float dif = errorTextLabel.preferredHeight - rectTransform.rect.height;
            if (dif > 0f) {
                bool scroll = false;
                rectTransform = base.transform.Find("DialogPanel").GetComponent<RectTransform>();
                Vector2 sizeDelta = rectTransform.sizeDelta;
                // The panel height is capped at 1800. For a panel at 1500 with dif 500, dif
                // becomes 300 and the panel ends at 1800. The text also grows by only 300, and the
                // scrollbar stays for the rest. Growth that fits hides the scrollbar.
                if (sizeDelta.y + dif > 1800f) {
                    dif = 1800f - sizeDelta.y;
                    scroll = true;
                }
                rectTransform.sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y + dif);
                rectTransform = errorText.GetComponent<RectTransform>();
				Vector2 errorTextSize = rectTransform.sizeDelta;
                rectTransform.sizeDelta = new Vector2(errorTextSize.x, errorTextSize.y + dif);
                if (!scroll) {
                    base.transform.Find("DialogPanel/Scrollbar").gameObject.SetActive(false);
                }
            }
        }else {
            // An empty or null message leaves the default text and hides the scrollbar.
            base.transform.Find("DialogPanel/Scrollbar").gameObject.SetActive(false);
        }
        string okButtonPath = string.Empty;
        string cancelButtonPath = string.Empty;
        string otherButtonPath = string.Empty;
        // Only the number of non-empty labels decides the layout, not which arguments they are.
        int buttonCount = 0;
        if (!string.IsNullOrEmpty(okButton)){
            buttonCount++;
        }
        if (!string.IsNullOrEmpty(cancelButton)){
            buttonCount++;
        }
        if (!string.IsNullOrEmpty(otherButton)){
            buttonCount++;
        }
        // Resets all positions to unused before the layout assigns indices.
        this.LeftButton = (this.CenterButton = (this.RightButton = -1));
        if (buttonCount == 0){
            base.transform.Find(ErrorDialog2.CENTER_BUTTON).gameObject.SetActive(false);
            base.transform.Find(ErrorDialog2.LEFT_BUTTON).gameObject.SetActive(false);
            base.transform.Find(ErrorDialog2.RIGHT_BUTTON).gameObject.SetActive(false);
        }
        // With one button, the center button reports 0.
        if (buttonCount == 1){
            this.CenterButton = 0;
            okButtonPath = ErrorDialog2.CENTER_BUTTON;
            base.transform.Find(ErrorDialog2.LEFT_BUTTON).gameObject.SetActive(false);
            base.transform.Find(ErrorDialog2.RIGHT_BUTTON).gameObject.SetActive(false);
        }
        // With two or more, right is OK (0) and left is Cancel (1). With three, center is Other
        // (2); otherwise center is hidden.
        if (buttonCount >= 2){
            this.RightButton = 0;
            this.LeftButton = 1;
            okButtonPath = ErrorDialog2.RIGHT_BUTTON;
            cancelButtonPath = ErrorDialog2.LEFT_BUTTON;
            if (buttonCount == 3){
                this.CenterButton = 2;
                otherButtonPath = ErrorDialog2.CENTER_BUTTON;
            }else{
                base.transform.Find(ErrorDialog2.CENTER_BUTTON).gameObject.SetActive(false);
            }
        }
        Debug.Log("ErrorDialogPanel2.show:LeftButton=" + this.LeftButton);
        Debug.Log("ErrorDialogPanel2.show:CenterButton=" + this.CenterButton);
        Debug.Log("ErrorDialogPanel2.show:RightButton=" + this.RightButton);
        // Labels are written only to positions the layout used.
        if (!string.IsNullOrEmpty(okButtonPath)){
            base.transform.Find(okButtonPath + "/Text").GetComponent<Text>().text = okButton;
        }
        if (!string.IsNullOrEmpty(cancelButtonPath)){
            base.transform.Find(cancelButtonPath + "/Text").GetComponent<Text>().text = cancelButton;
        }
        if (!string.IsNullOrEmpty(otherButtonPath)){
            base.transform.Find(otherButtonPath + "/Text").GetComponent<Text>().text = otherButton;
        }
        Debug.Log("ErrorDialogPanel2.show:StartCoroutine->");
        // Returns only after a press and the callback; the dialog is then destroyed here.
        yield return StartCoroutine(Async(callback));
        Debug.Log("ErrorDialogPanel2.show:" + this.dialogShowStart);
        CloseDialog();
    }
    public void CloseDialog()
    {
        Debug.Log("ErrorDialogPanel2.CloseDialog");
        // Deactivating hides the dialog at once, because Destroy takes effect only at the end of
        // the frame.
        base.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(base.gameObject);
    }
    public void ClickLeftButton()
    {
        // Stores this position's index; a position set to -1 leaves Async waiting.
        this.buttonIndex = this.LeftButton;
        Debug.Log("ErrorDialogPanel2.ClickLeftButton:" + this.buttonIndex);
    }
    public void ClickCenterButton()
    {
        this.buttonIndex = this.CenterButton;
        Debug.Log("ErrorDialogPanel2.ClickCenterButton:" + this.buttonIndex);
    }
    public void ClickRightButton()
    {
        this.buttonIndex = this.RightButton;
        Debug.Log("ErrorDialogPanel2.ClickRightButton:" + this.buttonIndex);
    }

    /// <summary>
    /// Polls each frame until a button index is stored, hiding the notice frame and web view
    /// meanwhile. With no callback the index is only logged.
    /// </summary>
    private System.Collections.IEnumerator Async(Action<int> callback)
    {
        Debug.Log("ErrorDialogPanel2.Async->"+this.buttonIndex);
        while (this.buttonIndex < 0)
        {
	        GameObject webView = GameObject.Find("MainTxts");
			if (webView != null){
				webView.transform.parent.transform.parent.gameObject.SetActive(false);
			}
			GameObject webViewObject = GameObject.Find("WebViewObject");
			if (webViewObject != null){
				UnityEngine.Object.Destroy(webViewObject);
			}
            yield return null;
        }
        if (callback == null)
        {
            Debug.Log("ErrorDialogPanel2.DefaultClickedButtonAtIndex:index="+this.buttonIndex);
        }else{
	        Debug.Log("callback(" +this.buttonIndex+ ");");
	        callback(this.buttonIndex);
            Debug.Log("<-Async:" + this.buttonIndex);
        }
        // Yielding a plain value pauses one frame before dialogShowStart is recorded.
        yield return buttonIndex;
        this.dialogShowStart = Time.time;
    }

}
