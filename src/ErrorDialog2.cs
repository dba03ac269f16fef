using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class ErrorDialog2 : MonoBehaviour
{
    private static readonly string LEFT_BUTTON = "DialogPanel/LeftBtn";
    private static readonly string CENTER_BUTTON = "DialogPanel/CenterBtn";
    private static readonly string RIGHT_BUTTON = "DialogPanel/RightBtn";

    private int LeftButton;
    private int CenterButton;
    private int RightButton;

    private int buttonIndex = -1;

    private float dialogShowStart;

    private GameObject noticeFrame;
    private GameObject noticeWebView;

    void Start() {
        buttonIndex = -1;
    }

    // Update is called once per frame
    void Update () {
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
		GameObject wob = GameObject.Find("WebViewObject");
		if (wob != null){
			UnityEngine.Object.Destroy(wob);
		}
    }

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
		Component[] buttons = base.transform.GetComponentsInChildren(typeof(Button), true);
		foreach(Button button in buttons){
			button.onClick.AddListener(() => {
				GameManager.playSe("se00","1");
			});
		}
        Debug.Log("ErrorDialogPanel2.show:" + message);
        Transform transform = base.transform.Find("DialogPanel/Panel");
        if (transform == null){
            Debug.Log("ErrorDialogPanel2.show:Panel is Null");
            yield break;
        }
        RectTransform transform2 = transform.GetComponent<RectTransform>();
        Rect rect = transform2.rect;
        Debug.Log(string.Concat(new object[]{"ErrorDialogPanel2.show:Panel:width=", rect.width, " height=", rect.height}));
        Transform transform3 = transform.Find("ErrorText");
        if (transform3 == null){
            Debug.Log("ErrorDialogPanel2.show:ErrorText is Null");
            yield break;
        }
        RectTransform transform4 = transform3.GetComponent<RectTransform>();
        Rect rect2 = transform4.rect;
        Debug.Log(string.Concat(new object[]{"ErrorDialogPanel2.show:ErrorText:width=", rect2.width, " height=", rect2.height}));
        Vector2 sd = transform3.GetComponent<RectTransform>().sizeDelta;
        sd.x *= rect.width / rect2.width;
        sd.y *= rect.height / rect2.height;
        transform3.GetComponent<RectTransform>().sizeDelta = sd;
        Scrollbar scrollbar = base.transform.Find("DialogPanel/Scrollbar").GetComponent<Scrollbar>();
        if (!string.IsNullOrEmpty(message)){
            Text component = transform3.GetComponent<Text>();
            if (component == null){
                Debug.Log("ErrorDialogPanel2.show:ErrorMessage is Null");
                yield break;
            }
            component.text = message;
            Debug.Log("ErrorMessage.text=" + component.text);
            RectTransform componentInChildren = component.transform.GetComponent<RectTransform>();
            float dif = component.preferredHeight - componentInChildren.rect.height;
            if (dif > 0f) {
                bool scroll = false;
                componentInChildren = base.transform.Find("DialogPanel").GetComponent<RectTransform>();
                Vector2 sizeDelta = componentInChildren.sizeDelta;
                if (sizeDelta.y + dif > 1800f) {
                    dif = 1800f - sizeDelta.y;
                    scroll = true;
                }
                componentInChildren.sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y + dif);
                componentInChildren = transform3.GetComponent<RectTransform>();
				Vector2 spd = componentInChildren.sizeDelta;
                componentInChildren.sizeDelta = new Vector2(spd.x, spd.y + dif);
                if (!scroll) {
                    base.transform.Find("DialogPanel/Scrollbar").gameObject.SetActive(false);
                }
            }
        }else {
            base.transform.Find("DialogPanel/Scrollbar").gameObject.SetActive(false);
        }
        string text = string.Empty;
        string text2 = string.Empty;
        string text3 = string.Empty;
        int num3 = 0;
        if (!string.IsNullOrEmpty(okButton)){
            num3++;
        }
        if (!string.IsNullOrEmpty(cancelButton)){
            num3++;
        }
        if (!string.IsNullOrEmpty(otherButton)){
            num3++;
        }
        this.LeftButton = (this.CenterButton = (this.RightButton = -1));
        if (num3 == 0){
            base.transform.Find(ErrorDialog2.CENTER_BUTTON).gameObject.SetActive(false);
            base.transform.Find(ErrorDialog2.LEFT_BUTTON).gameObject.SetActive(false);
            base.transform.Find(ErrorDialog2.RIGHT_BUTTON).gameObject.SetActive(false);
        }
        if (num3 == 1){
            this.CenterButton = 0;
            text = ErrorDialog2.CENTER_BUTTON;
            base.transform.Find(ErrorDialog2.LEFT_BUTTON).gameObject.SetActive(false);
            base.transform.Find(ErrorDialog2.RIGHT_BUTTON).gameObject.SetActive(false);
        }
        if (num3 >= 2){
            this.RightButton = 0;
            this.LeftButton = 1;
            text = ErrorDialog2.RIGHT_BUTTON;
            text2 = ErrorDialog2.LEFT_BUTTON;
            if (num3 == 3){
                this.CenterButton = 2;
                text3 = ErrorDialog2.CENTER_BUTTON;
            }else{
                base.transform.Find(ErrorDialog2.CENTER_BUTTON).gameObject.SetActive(false);
            }
        }
        Debug.Log("ErrorDialogPanel2.show:LeftButton=" + this.LeftButton);
        Debug.Log("ErrorDialogPanel2.show:CenterButton=" + this.CenterButton);
        Debug.Log("ErrorDialogPanel2.show:RightButton=" + this.RightButton);
        if (!string.IsNullOrEmpty(text)){
            base.transform.Find(text + "/Text").GetComponent<Text>().text = okButton;
        }
        if (!string.IsNullOrEmpty(text2)){
            base.transform.Find(text2 + "/Text").GetComponent<Text>().text = cancelButton;
        }
        if (!string.IsNullOrEmpty(text3)){
            base.transform.Find(text3 + "/Text").GetComponent<Text>().text = otherButton;
        }
        Debug.Log("ErrorDialogPanel2.show:StartCoroutine->");
        yield return StartCoroutine(Async(callback));
        Debug.Log("ErrorDialogPanel2.show:" + this.dialogShowStart);
        CloseDialog();
    }
    public void CloseDialog()
    {
        Debug.Log("ErrorDialogPanel2.CloseDialog");
        base.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(base.gameObject);
    }
    public void ClickLeftButton()
    {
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
        yield return buttonIndex;
        this.dialogShowStart = Time.time;
    }

}
