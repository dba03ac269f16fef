using System.Security.Cryptography;				//ハッシュキー作成に必要
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; 	// シーン遷移処理で使用

public class DispUserid : MonoBehaviour
{
		public Text useridtext;

		// Use this for initialization
		void Start ()
		{
				print ("unity DispUserid:" + GameManager.userid);
				useridtext.text = ""+GameManager.userid;
		}
		
		// Update is called once per frame
		void Update (){
	  }
}
