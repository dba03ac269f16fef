using UnityEngine;
using System.Collections;

// ショップBGM一覧 (BgmContent)
// 行を作るのは Canvas の ListPanelDbShopBgm (ショップBGMに BGMマスタ(bgm_mst) と ボタン(GameObject) を持たせた一覧)。
// 再生ボタン (ListBtnIconShopBgmSelect) はその一覧の BGM を鳴らす
public class ShopListScrollBgm : SaviorListScroll
{
	//----------------------------------------
	// 再生ボタン
	//----------------------------------------
	public void PlayBgm( int id )
	{
		GameObject.Find("Canvas").GetComponent<ListPanelDbShopBgm>().PlayBgm( id );
	}
}
