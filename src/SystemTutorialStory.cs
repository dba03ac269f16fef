/*
 * Shows a scenario one line per tap. Lines are split on both newline characters with empties
 * dropped, so blank lines never show; StartScenario ends once Next moves past the last line, and a
 * missing asset ends it at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// システムチュートリアルのADV (Prefabs/SystemTutorialAdvCanvas2)
/// シナリオ(Resources の SystemTutorial/シナリオID、1行に1メッセージ)を1行ずつ表示し、
/// タップ(Next)で次の行へ進む。最後の行の次のタップでシナリオが終わる
/// </summary>
public class SystemTutorialStory : MonoBehaviour
{
	public Text messageText;

	private string[] lines = new string[0];
	private int pos;

	public IEnumerator StartScenario(string scenarioId)
	{
		TextAsset asset = Resources.Load<TextAsset>("SystemTutorial/" + scenarioId);
		lines = (asset != null) ? asset.text.Split(new[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries) : new string[0];
		pos = 0;
		Show();
		while (pos < lines.Length)
		{
			yield return null;
		}
	}

	public void Next()
	{
		pos++;
		Show();
	}

	private void Show()
	{
		if (pos < lines.Length)
		{
			messageText.text = lines[pos];
		}
	}
}
