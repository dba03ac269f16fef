/*
 * Device-change takeover screen. EndEdit enables OK once both the code and password are filled.
 * ExecDoModelChange sends them to do_model_change with the password AES-encrypted. On success it
 * stores the returned user id and token and clears the form. It then fetches the user with
 * get_user to save the friend id and finally calls ChangeTitle.TakeoverPage1. A failed response
 * shows an ErrorDialog2 and stops the sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DoModelChange : MonoBehaviour
{
		public InputField passInput;	//パスワード
		public InputField changeIdInput;	//機種変コード

		public Button okButton;

		public Text userName;
		public Text userLevel;

		void Start ()
		{
				// Stays disabled until EndEdit sees both fields non-empty.
				okButton.interactable = false;
		}

		void Update ()
		{
				
		}

		public void TapExecDoModelChange ()
		{
				StartCoroutine (ExecDoModelChange ());
		}

		//機種変実行
		public IEnumerator ExecDoModelChange ()
		{
				//通信開始
				GameObject connection = GameManager.ShowConnecting ();
				
				//送信
				System.Collections.Hashtable req = new System.Collections.Hashtable ();
		
				System.Collections.Hashtable res = new System.Collections.Hashtable ();

				req ["model_change_id"] = changeIdInput.text;
				req ["password"] = CreatePassword.Aes (passInput.text, "SECRET_KEY_PLACEHOLDER00");

				yield return StartCoroutine (connection.GetComponent<Connecting> ().Ajax ("do_model_change", req, (System.Collections.Hashtable r) => {
						res = r;
				}));
				
				Debug.Log (res ["success"]);

				if (!(bool)res ["success"]) {
						ErrorDialog2 dlg = GameManager.ErrorDialog (this.transform);
						yield return StartCoroutine (dlg.Show ("機種変更コード、またはパスワードが\n正しくないか、入力されていません。", "確認", null, null, (int num) => {
								GameManager.ShowConnecting (false);
						}));
						yield break;
				}
				Debug.Log ("通信成功");

				// These must be stored before ExecGetUserData runs, because it sends
				// GameManager.userid as user_id.
				GameManager.userid = res ["user_id"].ToString ();
				GameManager.usertoken = res ["user_token"].ToString ();
		
				UserInfo.SetUserID (GameManager.userid, GameManager.usertoken);

				yield return new WaitForSeconds (1);

				GameManager.ShowConnecting (false);

				passInput.text = "";
				changeIdInput.text = "";
				okButton.interactable = false;
				// The response's user_id is read here as an int, although it is stored above as
				// its string form.
				yield return StartCoroutine(ExecGetUserData((int)res["user_id"]));
				
				GetComponent<ChangeTitle> ().TakeoverPage1();
		}
		public IEnumerator ExecGetUserData(int userId)
		{
				//通信開始
				GameObject connection = GameManager.ShowConnecting ();
				
				//送信
				System.Collections.Hashtable req = new System.Collections.Hashtable ();
		
				System.Collections.Hashtable res = new System.Collections.Hashtable ();
				
				req ["user_id"] = GameManager.userid;
				// user_id is the stored string id; target_user_id is the int passed in, the same
				// account after a takeover.
				req ["target_user_id"] = userId;
				
				yield return StartCoroutine (connection.GetComponent<Connecting> ().Ajax ("get_user", req, (System.Collections.Hashtable r) => {
						res = r;
				}));
				
				Debug.Log (res ["success"]);
				
				if (!(bool)res ["success"]) {
						ErrorDialog2 dlg = GameManager.ErrorDialog (this.transform);
						
						// The dialog shows the server's error_data.userMessage text.
						yield return StartCoroutine (dlg.Show (((System.Collections.Hashtable)res["error_data"])["userMessage"].ToString(), "一覧に戻る", null, null, (int num) => {
								GameManager.ShowConnecting (false);
						}));
						yield break;
				}
				Debug.Log ("通信成功");
	
				yield return new WaitForSeconds (1f);

				GameManager.ShowConnecting (false);

	
				// Stores the friend id under OHDefines.FRIEND_ID in PlayerPrefs, which persists
				// across launches.
				PlayerPrefs.SetString (OHDefines.FRIEND_ID, res ["friend_id"].ToString ());

		}
		
		public void LoadMovie ()
		{
				// Only hands the InitDL scene name to LoadingLevel.Execution.
				LoadingLevel.Execution ("InitDL");
				
		}
		
		public void EndEdit ()
		{
				// Called after editing either field; a field cleared later disables OK again.
				if (passInput.text != string.Empty && changeIdInput.text != string.Empty) {
						okButton.interactable = true;
				} else {
						okButton.interactable = false;
				}
		}
}
