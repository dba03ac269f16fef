/*
 * Shows the shop's BGM catalogue as a list of buttons and lets the player preview tracks.
 * OnCreateList reads the bgm_shop_mst rows and attaches each row's matching bgm_mst row under
 * "bgm_mst". OnCreateButton reads that entry back through list[i] to show the track name, price
 * and purchased state. PlayBgm toggles preview playback per row and uses the nowPlaying field to
 * reset the icon of the previously playing row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ListPanelDbShopBgm : ListPanelIcon
{
	/// <summary>
	/// The play button last switched to soundStop; PlayBgm resets its icon to soundPlay when a
	/// different track starts.
	/// </summary>
	public Button	nowPlaying;

	/// <summary>
	/// The play/stop state is held only in each button's sprite: PlayBgm treats a button showing
	/// soundStop as playing.
	/// </summary>
	public Sprite	soundPlay;
	public Sprite	soundStop;

	//----------------------------------------
	// 初期化処理
	//----------------------------------------
	void Start()
	{
	}
	
	//----------------------------------------
	// 更新処理
	//----------------------------------------
	void Update()
	{
	}

	//----------------------------------------
	// 初期化処理
	//----------------------------------------
	public override void Init( GameObject header, System.Action onret, System.Action<Hashtable> onclick = null, int mode = 0, MakeList onlist = null )
	{
		this.onclick = onclick;
		// The BgmNode prefab must be loaded into tbtn before SetButton runs.
		tbtn = (GameObject)Resources.Load ("Prefabs/BgmNode", typeof(GameObject));
		SetButton( null, null );
	}

	//----------------------------------------
	// 一覧表示データ作成
	//----------------------------------------
	protected override List<Hashtable> OnCreateList( string where = null, string order = null )
	{

		//	ショップBGM一覧取得
		List<Hashtable> li = GameManager.GetSql ("bgm_shop_mst", "ref = 0");

		//	BGMマスター取得
		List<Hashtable> bgm = GameManager.GetSql ("bgm_mst", "ref = 0");

		//	ショップBGMにBGM情報を持たせる
		foreach (Hashtable shopBgm in li) {
			// bgm_id is compared through Convert.ToInt32 on both sides, so rows whose ids are
			// stored as different numeric types still match.
			List<Hashtable> lq = bgm.Where (data => System.Convert.ToInt32(data ["bgm_id"]) == System.Convert.ToInt32(shopBgm ["bgm_id"])).ToList ();
			// Only the first match is attached, and lq[0] is read without a check, so every shop
			// row needs a bgm_mst row with the same bgm_id.
			shopBgm ["bgm_mst"] = lq [0];
		}

		return li;
	}

	//----------------------------------------
	// ボタン記述設定
	//----------------------------------------
	protected override void OnCreateButton( int i, GameObject btn )
	{
		GetComponent<ClickDecision> ().SetAddListener (btn);

		Text BgmTxt = btn.transform.FindChild("BgmTxt").gameObject.GetComponent<Text>();

		Image CostImg = btn.transform.FindChild("CostImg").gameObject.GetComponent<Image>();
		Text PriceText = btn.transform.FindChild("CostImg/PriceText").gameObject.GetComponent<Text>();

		GameObject okBtn = btn.transform.FindChild("OkBtn").gameObject;

		//	再生ボタンの取得
		Button bgmPlayBtn = btn.transform.FindChild("Play＿StopBtn").GetComponent<Button>();

		// Both price sprites are loaded for every button, although only one is used.
		Sprite goldImg = (Sprite)Resources.Load ("images/lb000100", typeof(Sprite));
		Sprite diamondImg = (Sprite)Resources.Load ("images/lb000130", typeof(Sprite));

		//	ショップBGM一覧からBGMマスタを取得
		Hashtable bgm = (Hashtable)list[i]["bgm_mst"];

		BgmTxt.text = bgm ["bgm_name"].ToString();

		//	ゴールドで購入か、ダイヤで購入かを判定
		if( System.Convert.ToInt32( list[i]["gold_price"] ) > 0 )
		{
			// A positive gold_price takes precedence even if diamond_price is also set; if both
			// are zero, CostImg and PriceText keep the prefab's values.
			CostImg.sprite = goldImg;
			PriceText.text = list[i]["gold_price"].ToString();
		}
		else if( System.Convert.ToInt32( list[i]["diamond_price"] ) > 0 )
		{
			CostImg.sprite = diamondImg;
			PriceText.text = list[i]["diamond_price"].ToString();
		}

		//	購入済みBGMかどうかの判定

		//	再生マーク
		bgmPlayBtn.image.sprite = soundPlay;

		//	購入済みBGM一覧
		List<Hashtable> buyBgmList = GameManager.GetSql ("get_bgm", "ref = 0");

		//	そのBGM情報
		List<Hashtable> buyBgm = buyBgmList.Where (data => System.Convert.ToInt32(data ["bgm_id"]) == System.Convert.ToInt32(list[i]["bgm_id"])).ToList ();

		// The purchased list is queried again for each button; when the player already owns this
		// bgm_id, the OK button is hidden.
		if( buyBgm.Any () )
		{
			okBtn.gameObject.SetActive( false );
		}

		// SetParent keeps world position by default, so the local scale is reset to one after
		// moving the button under layout.
		btn.transform.SetParent( layout );
		btn.transform.localScale = Vector3.one;

		ListBtnIconShopBgmSelect selectBtn = btn.GetComponent<ListBtnIconShopBgmSelect>();
		// The index i links the button back to its row in list; PlayBgm's id is the same index.
		selectBtn.Init(this, i);
		
		// Names are 1-based: i = 0 gives "SaviorListBtn1".
		btn.name = "SaviorListBtn" + (i + 1);
	}

	//----------------------------------------
	// 再生ボタン
	//----------------------------------------
	public void PlayBgm( int id )
	{
		//	再生ボタンの取得
		Button bgmPlayBtn = ((GameObject)list[id]["GameObject"]).transform.FindChild("Play＿StopBtn").GetComponent<Button>();

		//	マーク切り替え
		if( bgmPlayBtn.image.sprite == soundStop )
		{
			//	再生BGMを止める
			GameManager.mpBgm.stop();
			// mpBgm is cleared after stopping, so it is non-null only while a preview is active.
			GameManager.mpBgm = null;
			bgmPlayBtn.image.sprite = soundPlay;
		}
		else
		{
			//	すでにBGMを再生していたら停止させる
			if( nowPlaying != null )
			{
				// Only the previous button's icon is reset here; the new track is started through
				// GameManager.playBgm below.
				nowPlaying.image.sprite = soundPlay;
			}

			//	ショップBGM一覧からBGMマスタを取得
			Hashtable bgm = (Hashtable)list[id]["bgm_mst"];

			GameManager.playBgm( bgm ["bgm_filename"].ToString(), true );

			bgmPlayBtn.image.sprite = soundStop;

			// This button becomes the one reset by the next PlayBgm call that starts a different
			// row.
			nowPlaying = bgmPlayBtn;
		}
	}
}
