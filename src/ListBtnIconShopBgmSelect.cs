/*
 * BGM shop list button that plays a track through the ShopListScrollBgm on the object named
 * BgmContent. Update only advances coolTime, replacing the base long-press check. OnBgmBtnTap
 * plays only if more than 0.5 s have passed since the last play or since the button started
 * updating, so two taps 0.3 s apart play once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconShopBgmSelect : ListBtnIcon {
	private float coolTime;
	private ListPanelDbShopBgm listPanelDbShopBgmScript;
	private ShopListScrollBgm shopListScrollBgm;
	private SaviorListScroll infiniteFrame;

	protected override void Awake() {
		listPanelDbShopBgmScript = GameObject.Find("Canvas").GetComponent<ListPanelDbShopBgm>();			// ListPanelDbShopBgmを取得
		shopListScrollBgm = GameObject.Find("BgmContent").GetComponent<ShopListScrollBgm>();
	}

	protected override void Update() {
		coolTime += 1f * Time.deltaTime;
	}

	public void OnBgmBtnTap() {
		if(coolTime > 0.5f) {
			shopListScrollBgm.PlayBgm(sid);
			coolTime = 0;
		}
	}

	/// <summary>
	/// The click listener reads infiniteFrame when it runs, so it uses the scroll assigned just
	/// below.
	/// </summary>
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

	public void OnButtonTap2() {
		if(infiniteFrame != null) {
			infiniteFrame.OnBtnTap(sid);
		}
	}
}
