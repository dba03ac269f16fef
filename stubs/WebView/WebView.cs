// Stand-in for the game's web page view (a native view laid over the screen, whose object is "WebViewObject").
// Nothing is drawn or fetched: it records the margins and the page it is asked to show, and makes the
// "WebViewObject" that the close paths find and destroy.
using UnityEngine;

public class WebView : MonoBehaviour
{
	public int left, top, right, bottom;	// 画面端からの余白
	public string url;						// 表示を頼まれたページ
	GameObject webViewObject;

	public void Init(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
		if (webViewObject == null) webViewObject = new GameObject("WebViewObject");
	}

	public void Load(string url)
	{
		this.url = url;
		Debug.Log("WebView Load " + url);
	}
}
