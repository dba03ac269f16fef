using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// ショップBGM一覧 (BgmContent)
// 行はショップBGMに BGMマスタ(bgm_mst) と ボタン(GameObject) を持たせたもの (ListPanelDbShopBgm と同じ)
public class ShopListScrollBgm : SaviorListScroll
{
	public Button	nowPlaying;

	public Sprite	soundPlay;
	public Sprite	soundStop;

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
			GameManager.mpBgm = null;
			bgmPlayBtn.image.sprite = soundPlay;
		}
		else
		{
			//	すでにBGMを再生していたら停止させる
			if( nowPlaying != null )
			{
				nowPlaying.image.sprite = soundPlay;
			}

			//	ショップBGM一覧からBGMマスタを取得
			Hashtable bgm = (Hashtable)list[id]["bgm_mst"];

			GameManager.playBgm( bgm ["bgm_filename"].ToString(), true );

			bgmPlayBtn.image.sprite = soundStop;

			nowPlaying = bgmPlayBtn;
		}
	}
}
