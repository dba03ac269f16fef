/*
 * Spawns three IconImag copies at start, at x -50, 0 and 50.
 */
using UnityEngine;

public class GameScene : MonoBehaviour {
	// アイコン画像オブジェクト
	public GameObject IconImag = null;

	// Use this for initialization
	void Start () {
		// for文を使ってアイコンを3つ生成
		for (int i = 0; i < 3; i++) {
			Instantiate (IconImag, new Vector3 (-50+i*50, 0, 0), Quaternion.identity);
		}
	}

	// Update is called once per frame
	void Update() {
	}
}
