// Stand-in for the game's in-app purchase component over the store (a billing service, not rebuilt).
// It answers unpaid: there is no store, so no purchase completes and RePayment finds nothing to restore.
using UnityEngine;

public class Billing : MonoBehaviour
{
	// 決済が終わっていないレシートを保存する PlayerPrefs のキー
	public const string RECEIPT_KEY = "billing_receipt";

	// 保存したレシートをストアで再検証する: ストアが無いので何も完了しない
	public void RePayment()
	{
		Debug.Log("Billing.RePayment: no store, nothing restored");
	}
}
