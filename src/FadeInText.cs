/*
 * Each frame sets the Text's alpha to elapsed seconds over fadetime.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInText : MonoBehaviour {
	
	Text text;
	float time = 0f;
	public float fadetime;

	// Use this for initialization
	void Start () {
		text = GetComponent<Text> ();
	}
	
	// Update is called once per frame
	void Update () {
		time = time + Time.deltaTime;
		float newAlpha = time / fadetime;

		Color color = text.color; //色情報を変数に格納
		color.a = newAlpha; //新規アルファ値を代入
		// Color is a struct, so this write-back makes the change visible.
		text.color = color; //色情報を更新
	}
}
