/*
 * Sells one owned item, awakening material or accessory. Init stores the row, the owned count and
 * the end callback, and Confirmation reads the count typed into SaleInputField. ExecSell then
 * posts the sale; on success it stores the new gold, reloads the sold table, lowers possession and
 * calls the end callback. On failure it shows an error dialog and leaves possession and isSuccess
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 所持品(アイテム・覚醒素材・装備)の売却
/// Init で売る物を受け取り、Confirmation で入力された個数を決め、ExecSell でサーバーに売却を送る。
/// 成功したら所持金と所持品を取り直し、終了時の処理(一覧の表示し直し)を呼ぶ
/// </summary>
public class SellPanel : MonoBehaviour
{
	public OHDefines.DataType type;		// 売る物の種類 (Item か Accessory)
	public int possession;				// 所持数 (売却後は残りの数)
	public bool isSuccess;				// 売却できたか

	private Hashtable sellData;
	private Action onEnd;
	private int sellNum;				// 売却個数

	public void Init(Hashtable data, OHDefines.DataType type, Action onEnd)
	{
		this.sellData = data;
		this.type = type;
		this.onEnd = onEnd;
		this.possession = Convert.ToInt32(data["num"]);
		this.sellNum = 0;
		this.isSuccess = false;
	}

	/// <summary>
	/// 売却確認: 入力欄の個数を売却個数にする
	/// </summary>
	public void Confirmation()
	{
		// 入力欄のある SellMainPanel は確認画面に移ったところで閉じているので、非アクティブも探す
		InputField inputField = GameObject.Find("SellPanel").FindDeep("SaleInputField", true).GetComponent<InputField>();
		// int.Parse throws if the field is empty or not a whole number.
		sellNum = int.Parse(inputField.text);
	}

	/// <summary>
	/// 売却を実行する (API はテーブルごと: sell_item, sell_awake_material, sell_accessory)
	/// </summary>
	public IEnumerator ExecSell()
	{
		isSuccess = false;

		string table;
		string idKey;
		// Accessory type wins; other rows go to awake_material only when is_awake is true, else to
		// item.
		if (type == OHDefines.DataType.Accessory) {
			table = "accessory";
			idKey = "accessory_id";
		} else if (sellData["is_awake"] != null && (bool)sellData["is_awake"]) {
			table = "awake_material";
			idKey = "awake_material_id";
		} else {
			table = "item";
			idKey = "item_id";
		}

		GameObject connection = GameManager.ShowConnecting(true, true);

		Hashtable row = new Hashtable();
		row[idKey] = sellData[idKey];
		row["num"] = sellNum;
		List<Hashtable> sellList = new List<Hashtable>();
		sellList.Add(row);

		Hashtable req = new Hashtable();
		Hashtable res = new Hashtable();
		req["user_id"] = GameManager.userid;
		// Price for the whole sale; e.g. price 50 with 3 sold sends 150.
		req["sell_price"] = Convert.ToInt32(sellData["price"]) * sellNum;
		req["sell_" + table + "_data"] = sellList;

		yield return StartCoroutine(connection.GetComponent<Connecting>().Ajax("sell_" + table, req, r => { res = r; }));

		// If the callback never sets res, it stays empty and this failure branch runs.
		if (!res.ContainsKey("success") || !(bool)res["success"])
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(transform);
			yield return StartCoroutine(dlg.Show(res.ContainsKey("error_data") ? Convert.ToString(((Hashtable)res["error_data"])["userMessage"]) : "通信が失敗しました", "一覧に戻る", null, null,
				(int num) => { GameManager.ShowConnecting(false, true); }));
			yield break;
		}

		GameManager.gold = (int)res["gold"];
		yield return StartCoroutine(connection.GetComponent<Connecting>().DlApi("get_" + table, null));

		possession -= sellNum;
		isSuccess = true;
		GameManager.ShowConnecting(false, true);

		if (onEnd != null)
		{
			onEnd();
		}
	}
}
