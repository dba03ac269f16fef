/*
 * Hides the dialog's BaseImg child, plays the se00 sound, waits for GameManager.WaitTapSe, then
 * destroys the whole dialog object. Close is the public entry that starts this sequence as a
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class CloseDialog : MonoBehaviour
{
    public CloseDialog()
    {
    }

    private System.Collections.IEnumerator PlaySE()
    {
        Transform tf = this.transform.Find("BaseImg");
        if (tf != null)
        {
            tf.gameObject.SetActive(false);
        }
        GameManager.playSe("se00", "1");
        yield return this.StartCoroutine(GameManager.WaitTapSe());
        // The object is destroyed only after the wait, so the sound can finish.
        UnityEngine.Object.Destroy(base.gameObject);
    }
  
    public void Close()
    {
        Debug.Log("CloseDialog.Close()");
        this.StartCoroutine(this.PlaySE());
    }
}
