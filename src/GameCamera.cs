/*
 * At start, fits the camera's viewport to the screen: a fixed vertical band, with the width
 * narrowed to keep the 1080 by 1920 design ratio.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {
    public float gameWidth = 1080.0f;
    public float gameHeight = 1920.0f;

    public float ViewRect_Y = 0.397f;
    public float ViewRect_H = 0.560f;
    // Use this for initialization
    void Start () {
        float ratio = gameHeight / gameWidth;
        float ratio2 = (float)Screen.height / (float)Screen.width;

        Camera camera = this.GetComponent<Camera>();

        // E.g. on a 1536×2048 screen, ratio2 is 1.333, which is below 1.778, so ratioB is 0.75 and
        // the viewport is centred at x 0.125.
        if (ratio > ratio2)
        {
            float ratioB = ratio2 / ratio;
            camera.rect = new Rect(0.5f - ratioB / 2.0f, ViewRect_Y, ratioB, ViewRect_H);
        }
        else
        {
            camera.rect = new Rect(0.0f, ViewRect_Y, 1.0f, ViewRect_H);
        }
    }

	}
