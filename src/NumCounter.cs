/*
 * Shows an integer on the Text component of this GameObject and keeps it in step with a running
 * total. Start must run before AddNum or CutNum, since it fetches the Text and seeds the total.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumCounter :MonoBehaviour{
	private Text numText;
	private int initNum;

	private int currentNum;

	//--------------------------------
	// 初期化処理
	//--------------------------------
	void Start()
	{
		numText = GetComponent<Text>();
		UpdateText( initNum );
		currentNum = initNum;
	}

	private void UpdateText(int n)
	{
		numText.text = n.ToString();
	}

	//--------------------------------
	// 数値増加処理.
	//--------------------------------
	public void AddNum(int n)
	{
		// The total is updated first, so the label always shows the value after the change.
		currentNum += n;
		UpdateText( currentNum );
	}

	//--------------------------------
	// 数値を減らす処理.
	//--------------------------------
	public void CutNum(int n)
	{
		currentNum -= n;
		UpdateText( currentNum );
	}
}
