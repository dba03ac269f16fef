/*
 * Hides itself at start; when tapped, shows a test error dialog and logs once it closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorDialogTestButtn : MonoBehaviour
{

    void Start()
    {
        // Stays inactive until other code activates it.
        this.gameObject.SetActive(false);
    }
    void Update()
    {

    }
    public void Tap()
    {
        var dialog = GameManager.ErrorDialog(this.transform);
        // Show runs as a coroutine; the final callback ignores its argument.
        StartCoroutine(dialog.Show("テストエラーダイアログ","確認", null, null, (num) =>
        {
            Debug.Log("エラーログを閉じました");
        }));
        
    }
}
