/*
 * Shows three item slots for a battle party and keeps the item chosen for each slot across visits
 * in the static SaveItemDataList. Init builds one ItemObj per slot and checks each remembered item
 * against the current stock from the "get_item" query. It then draws each slot with SetItemObj. A
 * tap records the slot in TapId and opens either that item's main page or the item list.
 * SetItemData then fills, clears or replaces the slot at TapId, so it must follow a tap that set
 * TapId.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemPartyPanel : OHBehaviour {
	public GameObject Icon0;																						// アイテムアイコン１
	public GameObject Icon1;																						// アイテムアイコン２
	public GameObject Icon2;																						// アイテムアイコン３
	public GameObject Txt0;																							// アイテムテキスト１
	public GameObject Txt1;																							// アイテムテキスト２
	public GameObject Txt2;																							// アイテムテキスト３
	public List<ItemObj> ItemObjList;																				// アイテムオブジェクトリスト

	/// <summary>
	/// Static, so slot choices outlive this component. Index i matches slot i, and null means an
	/// empty slot.
	/// </summary>
	public static List<Hashtable> SaveItemDataList = new List<Hashtable>();

	public Sprite BrankImg;																							// ブランク時のアイテム画像

	/// <summary>
	/// Per-instance view of the three slots: the remembered entry only while stock still has it,
	/// otherwise null.
	/// </summary>
	public List<Hashtable> ItemDataList;																			// アイテムデータリスト

	/// <summary>
	/// Slot index of the last tap. Init resets it to -1, so SetItemData only works after OnBtnTap
	/// has set it.
	/// </summary>
	public int TapId;

	public void Init() {
		ItemDataList = new List<Hashtable>();
		ItemObjList = new List<ItemObj>();
		List<GameObject> IconList = new List<GameObject> { Icon0, Icon1, Icon2 };
		List<GameObject> TxtList = new List<GameObject> { Txt0, Txt1, Txt2 };

		// Only the first Init seeds three empty slots, and later calls keep the earlier choices.
		if(SaveItemDataList.Count == 0) {
			for(int i = 0; i < 3; i++) {
				SaveItemDataList.Add(null);
			}
		}

		List<Hashtable> data = GameManager.GetSql("get_item", null, null, 0, 0);
		for(int i = 0; i < 3; i++) {
			ItemObj item = new ItemObj(i, IconList[i], TxtList[i]);				// 表示アイテムの作成
			item.Txt.text = string.Empty;
			ItemObjList.Add(item);												// アイテムを描画リストに追加

			// A remembered item is kept only if stock still lists it with num above zero, and its
			// num is refreshed from stock. For example, saved num 5 with stock num 2 shows 2.
			// Stock num 0, or no matching row, shows the slot empty, while SaveItemDataList keeps
			// its entry.
			if(SaveItemDataList[i] != null) {
				List<Hashtable> ret = data.Where((Hashtable _data) => {			// 条件にあてはまる要素を抽出
					return (int)_data["item_id"] == (int)SaveItemDataList[i]["item_id"];
				}).ToList();													// リストに変換

				bool flg = false;
				if(ret.Any() && (int)ret[0]["num"] > 0) {
					flg = true;
					SaveItemDataList[i]["num"] = (int)ret[0]["num"];
				}

				if(flg) {
					ItemDataList.Add(SaveItemDataList[i]);						// アイテムデータを代入
				} else {
					ItemDataList.Add(null);
				}
			} else {
				ItemDataList.Add(null);
			}

			SetItemObj(i);														// アイテムの代入

		}

		TapId = -1;
	}

	public void OnBtnTap(int id) {
		StartCoroutine(OnBtnTapCo(id));
	}

	/// <summary>
	/// Keeps the connecting overlay up until the tap sound ends and the page switch is done.
	/// ChangeQuest and ItemMainPanel must be on the same GameObject as this panel.
	/// </summary>
	private IEnumerator OnBtnTapCo(int id) {
		GameManager.ShowConnecting(true, true);
		yield return StartCoroutine(GameManager.WaitTapSe());					// Seを鳴らし終わるまで待つ

		ChangeQuest changeQuestScript = GetComponent<ChangeQuest>();			// ChangeQuestを取得
		ItemMainPanel mainPanel = GetComponent<ItemMainPanel>();				// ItemMainPanelを取得

		TapId = id;																// idを代入
		if(ItemDataList[id] != null) {											// アイテムが何かしら代入されている場合
			changeQuestScript.ItemMainPage(ItemDataList[id]);					// アイテムメインページに移行
			GameManager.SetBack(changeQuestScript.BattlePartySelectPageOnBack, null, 0, false);		// 戻る処理を設定
			mainPanel.SetExecBtnTxt("外す");											// テキストを「外す」に設定
		} else {																// アイテムが代入されていない場合
			changeQuestScript.ItemPage();										// アイテムページへ移行
			mainPanel.SetExecBtnTxt("決定");											// テキストを「決定」に設定
		}
		GameManager.ShowConnecting(false, true);
	}

	/// <summary>
	/// Tapping the item already in the slot empties it, and any other item fills or replaces the
	/// slot. Both the live list and the static save list change, so the choice persists to the next
	/// Init.
	/// </summary>
	public void SetItemData(Hashtable itemData) {
		if(ItemDataList[TapId] == null) {										// もしアイテムが代入されていなかった場合
			ItemDataList[TapId] = itemData;
			SaveItemDataList[TapId] = itemData;
		} else if((int)ItemDataList[TapId]["item_id"] == (int)itemData["item_id"]) {	// アイテムが代入済みの場合メインページでの外す処理と同じ処理。whileしてないのは再データ取得を待って描画するよりも先にアイテムを外してしまうため
			ItemDataList[TapId] = null;
			SaveItemDataList[TapId] = null;
		} else {	// もしアイテムが代入済みだった場合
			ItemDataList[TapId] = itemData;
			SaveItemDataList[TapId] = itemData;
		}


		SetItemObj(TapId);								// Idを元にアイテムをセット
	}

	/// <summary>
	/// 指定IDにアイテムを代入
	/// </summary>
	/// <param name="id"></param>
	public void SetItemObj(int id) {
		if(ItemDataList[id] != null) {				// 代入アイテムがnullでない場合
			int item_id = (int)ItemDataList[id]["item_id"];							// アイテムIDを取得
			int Img_id = default(int);
			// Maps the item id to an image index. Ids below 10000 count from 0, ids up to 10018
			// count from 0 again, and higher ids continue from 18. For example, 20003 gives 20003
			// - 20001 + 18 = 20, so the file name ends in 020.
			if(item_id < 10000) {												// 配置アイテムＩＤが通常アイテムＩＤだった場合
				Img_id = item_id - 1;											// 画像IDを取得
			} else if(item_id <= 10018) {										// 配置アイテムＩＤが素材アイテムＩＤだった場合
				Img_id = item_id - 10001;										// 画像IDを取得
			} else {
				Img_id = item_id - 20001 + 18;
			}
			ItemObjList[id].Icon.sprite = GetSprite(string.Format("/image/icon/item/ic04000099{0:D3}.png", Img_id));																		// スプライトを在庫アイテムアイコンに変更
			// The shown count is capped at max_bring. With max_bring 3, num 7 shows 3/3 and num 2
			// shows 2/3.
			object num = (int)ItemDataList[id]["num"] >= (int)ItemDataList[id]["max_bring"] ? ItemDataList[id]["max_bring"] : ItemDataList[id]["num"];
			ItemObjList[id].Txt.text = string.Format("{0:D}/{1:D}", num, ItemDataList[id]["max_bring"]);			// テキストを代入
		} else {																// 代入アイテムがnullだった場合
			ItemObjList[id].Icon.sprite = BrankImg;															// スプライトをブランクに変更
			ItemObjList[id].Txt.text = string.Empty;															// テキストをブランクに変更
		}
	}

	/// <summary>
	/// Pairs a slot's Image and Text components, looked up once in the constructor. Init passes the
	/// slot index 0 to 2 as id.
	/// </summary>
	public class ItemObj {									// アイテム画像とテキスト描画用クラス
		public int id;										// アイテムID
		public Image Icon;									// アイコン画像
		public Text Txt;									// テキスト

		public ItemObj(int id, GameObject Icon, GameObject Txt) {					// 登録処理
			this.id = id;															// アイテムIDの登録
			this.Icon = Icon.GetComponent<Image>();									// アイコン画像の紐づけ
			this.Txt = Txt.GetComponent<Text>();									// テキストの紐づけ
		}
	}
}
