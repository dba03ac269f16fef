/*
 * setname plays a tap sound; non-empty input is stored in GameManager.nickname and sets gamestatus
 * to 3, while empty input changes nothing.
 */
using System;
using System.Security.Cryptography;				//ハッシュキー作成に必要
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class NicknameDialog : MonoBehaviour
{
		public InputField input;

		public NicknameDialog ()
		{
		}

		public void setname ()
		{
          GameManager.playSe("se00","1");

			string name = input.text;
			
			if (name.Equals (string.Empty)) {
			} else {
				GameManager.nickname = name;
				GameManager.gamestatus = 3;
		}
		}

    private void LoadUserDatasEnd()
    {
      GameManager.GotoManager(5);
    }
}
