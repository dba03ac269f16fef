// The scene table's Title: ChangeTitle with the account takeover (DoModelChange) on the Canvas. Its panels are found by
// name on first use.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Title()
	{
		GameObject canvas = BootCanvas();
		canvas.AddComponent<ClickDecision>();
		ChangeTitle title = canvas.AddComponent<ChangeTitle>();
		DoModelChange takeover = canvas.AddComponent<DoModelChange>();
		Transform input = Add("TakeoverInputDialogPanel", Add("TakeoverPanel", canvas.transform).transform).transform;
		takeover.changeIdInput = Add("ChangeIdInput", input).AddComponent<InputField>();
		takeover.passInput = Add("PassInput", input).AddComponent<InputField>();
		takeover.changeIdInput.onEndEdit.AddListener(s => takeover.EndEdit());
		takeover.passInput.onEndEdit.AddListener(s => takeover.EndEdit());
		takeover.okButton = Tap("OkBtn", input, takeover.TapExecDoModelChange);
		takeover.userName = Add("UserName", input).AddComponent<Text>();
		takeover.userLevel = Add("UserLevel", input).AddComponent<Text>();
		Tap("StartBtn", Add("TitlePanel", canvas.transform).transform, title.AgreementPage);
		Add("MainTxt", canvas.transform).AddComponent<WebView>();
		canvas.SetActive(true);
	}
}
