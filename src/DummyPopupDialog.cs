/*
 * Popup whose Close logs and destroys its own GameObject at once, with no sound or wait.
 */
using System;
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class DummyPopupDialog : MonoBehaviour
{
    public DummyPopupDialog()
    {
    }
  
    public void Close()
    {
        Debug.Log("DummyPopupDialog.Close()");
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
