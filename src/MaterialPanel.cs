using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 召喚素材の使用数の入力欄 (InputField と同じオブジェクト)
/// 入力が終わると使用数を useMin～useMax に収め、召喚の金額を計算し直す
/// </summary>
public class MaterialPanel : MonoBehaviour
{
	public int id;			// 素材の番号 (素材ID - 1)
	public int useMax;		// 使用数の上限
	public int useMin;		// 使用数の下限

	void Start()
	{
		GetComponent<InputField>().onEndEdit.AddListener(OnEndEdit);
	}

	public void OnEndEdit(string text)
	{
		int num;
		if (!int.TryParse(text, out num))
		{
			num = useMin;
		}
		GetComponent<InputField>().text = Mathf.Clamp(num, useMin, useMax).ToString();
		GameObject.Find("Canvas").GetComponent<ScoutMainPanel>().GoldUpdate();
	}
}
