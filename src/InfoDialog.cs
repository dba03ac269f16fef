/*
 * Closes an info detail popup by destroying the object assigned to SelectObject, which need not be
 * this component's own object.
 */
using System;
using System.Security.Cryptography;				//ハッシュキー作成に必要

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class InfoDialog : MonoBehaviour
{
    public GameObject SelectObject;

    public InfoDialog()
    {
    }

    void Start ()
    {
		
	}
	
	void Update ()
    {
	}

    public void CloseInfoDetail()
    {
        UnityEngine.Object.Destroy(this.SelectObject);
    }
}
