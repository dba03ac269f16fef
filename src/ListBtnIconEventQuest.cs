/*
 * Event quest list button that reports LongTapButton clicks to a SaviorListScroll. Its empty Awake
 * leaves every layer as set in the prefab. The base frame is never set, so the base tap, press and
 * drag handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconEventQuest : ListBtnIcon {
	private SaviorListScroll infiniteFrame;

	protected override void Awake() {

	}

	public void Init(SaviorListScroll frame, int id) {
		var longTapButton = GetComponent<LongTapButton>();			// 自身のコンポーネントを取得
		if(longTapButton != null) {									// コンポーネントが見つかった場合
			longTapButton.onClick.RemoveAllListeners();             // イベントを初期化
			longTapButton.onClick.AddListener(() => {				// イベントを登録
				infiniteFrame.OnBtnTap(this.sid);					// フレームの「OnBtnTap」を実行
			});
		}
		this.infiniteFrame = frame;
		this.sid = id;
	}
}
