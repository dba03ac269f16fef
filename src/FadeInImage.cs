/*
 * Each frame sets the Image's alpha to elapsed seconds over fadetime.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInImage : MonoBehaviour {

	Image image;
	float time = 0f;
	public float fadetime;

	// Use this for initialization
	void Start () {
		image = GetComponent<Image> ();
	}
	
	// Update is called once per frame
	void Update () {
		time = time + Time.deltaTime;
		// With fadetime 2, alpha reaches 0.5 after one second, 1 after two.
		float newAlpha = time / fadetime;

		Color color = image.color; //色情報を変数に格納
		color.a = newAlpha; //新規アルファ値を代入
		image.color = color; //色情報を更新

	}
}
