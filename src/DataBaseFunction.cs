/*
 * Checks how many presents wait for the player. CheckPresentBox does nothing when gamestatus is
 * below 6. Otherwise it asks count_presentbox and sends the game to the CheckOBB scene if
 * con.CheckMaster reports a master change. Else it records a result in checkPresentResult, which
 * GetCheckPresentResult returns. When the count exceeds present_max_num, a dialog leading to the
 * present box is shown instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DeepCopyCSharp;

public class DataBaseFunction:OHBehaviour
{
	//0:あり、1:なし、-1:マスターエラー
	public static int checkPresentResult = 0;
	
	public static IEnumerator CheckPresentBox(MonoBehaviour mono, bool ishome = false){
		//二周目はなし
		if (GameManager.gamestatus < 6){
			yield break;
		}

		yield return null;

		//---- check present box
		Connecting con = GameManager.GetConnecting ();
		Hashtable ht = null;
		yield return mono.StartCoroutine(
			con.Ajax (
				"count_presentbox",
				null,
				(Hashtable r) => {
					ht = r;
				}
			)
		);
	    //------- マスターバージョン変更
	    if (ht != null && ht.ContainsKey("success") && (bool)ht["success"]){
	    	if (con.CheckMaster(ht)){
				GameManager.ShowConnecting (false, true);
				yield return mono.StartCoroutine(GameManager.ErrorDialogCo (mono, null, "ゲーム情報が更新されました。\nアプリを再起動して下さい。", "起動画面へ"));
				
		        GameManager.needreboot = true;
				GameManager.downloaded = false;
				SceneManager.LoadScene("CheckOBB");
				yield break;
			}
		}
        //-------
		int presents = 0;
		// A failed or incomplete response leaves presents at 0, so it is recorded like an empty
		// box.
		if (ht != null && ht.ContainsKey ("success") && ht.ContainsKey ("present_num") && (bool)ht ["success"]) {
			presents = (int)ht ["present_num"];
		}
		//ここまで

		//この段階でプレゼント数が処理できる数以上ならアラートを出す
		if (presents > GameManager.present_max_num) {
			GameManager.ShowConnecting (false, true);
// From home, the overflow dialog is shown only while present_overflowdisped is 0. Later home calls
// set the result to 1 and return with no dialog.
if (ishome){
	if (GameManager.present_overflowdisped > 0){
		//ダイアログ出さず、プレゼントボックスもいかない
		checkPresentResult = 1;
		yield break;
	}else{
		GameManager.present_overflowdisped = 1;
	}
}
			ErrorDialog2 dlg = GameManager.ErrorDialog (mono.transform);
			yield return mono.StartCoroutine(dlg.Show (
				"プレゼントが"+GameManager.present_max_num+"件たまっています。\nプレゼントを受け取って下さい",
				"プレゼントBOXへ",null, null, (int num) => {
					GameManager.BackContents = "Present_Btn";
					LoadingLevel.Execution("DataBase");
					checkPresentResult = -1;
					return;
				}
				)
			);
			// checkPresentResult becomes -1 only if the dialog button callback ran. That callback
			// also sets BackContents and loads the DataBase scene.
			yield break;
		} else if (presents == 0) {
			checkPresentResult = 0;
		}else{
			checkPresentResult = 1;
		}
		GameManager.ShowConnecting (false, true);
	}
	
	//0:あり、1:なし、-1:マスターエラー
	public static int GetCheckPresentResult(){
		return checkPresentResult;
	}
}
