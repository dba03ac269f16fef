/*
 * Savior status list button that can belong to either a SaviorListScroll or a PartyScrollPanel,
 * depending on which Init overload is called. Each overload replaces the LongTapButton click
 * listener so a tap reports the id to that owner. Awake hides this class's own layers instead of
 * the base ones, and Reset reruns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconSaviorStatus : ListBtnIcon {
	public GameObject LayerSaviorListBtn, LayerLvImg, LayerNameTxt;                    // 各レイヤーの非表示化用
	public GameObject LayerStatusImg, LayerSelectTxt;
	private Hashtable saviorData;
	private float timeCount;                                    // カウント用
	private SaviorListScroll infiniteFrame;

	protected override void Awake() {
		LayerSaviorListBtn.SetActive(false);
		LayerLvImg.SetActive(false);
		LayerNameTxt.SetActive(false);
		LayerStatusImg.SetActive(false);
		LayerSelectTxt.SetActive(false);
	}

	public void Reset() {
		Awake();
	}

	public void Init(SaviorListScroll frame, int id) {
		var longTapButton = GetComponent<LongTapButton>();          // 自身のコンポーネントを取得
		if(longTapButton != null) {                                 // コンポーネントが見つかった場合
			longTapButton.onClick.RemoveAllListeners();             // イベントを初期化
			longTapButton.onClick.AddListener(() => {               // イベントを登録
				infiniteFrame.OnBtnTap(this.sid);                   // フレームの「OnBtnTap」を実行
			});
		}
		this.infiniteFrame = frame;
		this.sid = id;
	}

	/// <summary>
	/// This overload leaves infiniteFrame unset, so OnButtonTap2 sends nothing for a party button,
	/// and taps reach the panel only through the click listener.
	/// </summary>
	public void Init(PartyScrollPanel frame, int id) {
		var longTapButton = GetComponent<LongTapButton>();			// 自身のコンポーネントを取得
		if(longTapButton != null) {									// コンポーネントが見つかった場合
			longTapButton.onClick.RemoveAllListeners();             // イベントを初期化
			longTapButton.onClick.AddListener(() => {				// イベントを登録
				frame.OnBtnTap(this.sid);							// フレームの「OnBtnTap」を実行
			});
		}
		this.sid = id;
	}

	public void OnButtonTap2() {
		StartCoroutine(OnButtonTap2Co());
	}

	/// <summary>
	/// Shows the connecting overlay and waits for the tap sound to finish before forwarding the tap
	/// to the scroll.
	/// </summary>
	private IEnumerator OnButtonTap2Co() {
		GameManager.ShowConnecting(true, true);
		yield return StartCoroutine(GameManager.WaitTapSe());				// Seを鳴らし終わるまで待つ
		if(infiniteFrame != null) {
			infiniteFrame.OnBtnTap(sid);
		}
	}
}
