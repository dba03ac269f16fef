// The scene table's Title: ChangeTitle with the account takeover (DoModelChange) on the Canvas, the title's buttons
// (start, takeover, opening movie, re-download) and the takeover's inputs. Its other panels are found by name on first use.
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
		Transform takeoverPanel = Add("TakeoverPanel", canvas.transform).transform;
		Transform input = Add("TakeoverInputDialogPanel", takeoverPanel).transform;
		takeover.changeIdInput = Add("ChangeIdInput", input).AddComponent<InputField>();
		takeover.passInput = Add("PassInput", input).AddComponent<InputField>();
		takeover.changeIdInput.onEndEdit.AddListener(s => takeover.EndEdit());
		takeover.passInput.onEndEdit.AddListener(s => takeover.EndEdit());
		takeover.okButton = Tap("OkBtn", input, takeover.TapExecDoModelChange);
		takeover.userName = Add("UserName", input).AddComponent<Text>();
		takeover.userLevel = Add("UserLevel", input).AddComponent<Text>();
		// the takeover's success dialog goes on to the download of that user's data
		Tap("OkBtn", Add("SuccessDialog", takeoverPanel).transform, takeover.LoadMovie);
		Transform titlePanel = Add("TitlePanel", canvas.transform).transform;
		Tap("StartBtn", titlePanel, title.AgreementPage);
		Tap("TransferBtn", titlePanel, title.TakeoverPage);
		Tap("MovieBtn", titlePanel, title.PlayMovie);
		Tap("ReDownLoadBtn", titlePanel, title.ReDownLoad);
		Add("MainTxt", canvas.transform).AddComponent<WebView>();
		canvas.SetActive(true);
	}
}
