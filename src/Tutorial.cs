/*
 * Tutorial screen that, three seconds after Start, sets gamestatus to 6 and fades to the Main
 * scene through the FadeScript on SelectObject.
 */
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class Tutorial : MonoBehaviour
{
    public GameObject SelectObject;

    private float start;

    public Tutorial()
    {
    }

    // Use this for initialization
    void Start()
    {
        this.start = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Setting start to 0 makes this run once. Without a FadeScript the status still changes,
        // but only a warning is logged.
        if (this.start != 0 && Time.time - this.start > 3)
        {
            this.start = 0;
            GameManager.gamestatus = 6;
            //フェードアウトInシーン遷移処理           
            FadeScript fScript = this.SelectObject.GetComponent<FadeScript>();
            if (fScript == null)
            {
                Debug.LogWarning("set Script!");
            }else{
                fScript.FadeOutIn("Main", 1f);
            }
        }
    }
}
