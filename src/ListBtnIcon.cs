/*
 * Base list button that forwards taps, presses, drags and long presses to its owning
 * ListPanelIcon, together with the id given in Init. Awake hides every overlay layer, and
 * subclasses override Awake and Update to change this. Long press is detected two ways: by the
 * LongTapButton events wired in Init, and by the timer started in OnButtonDown that Update checks
 * against 0.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

// Btnボタンでリストのボタンを作ること
[RequireComponent(typeof(LongTapButton))]
public class ListBtnIcon : MonoBehaviour {
	/// <summary>
	/// Time.time of the current press, where zero means no press is pending.
	/// </summary>
	private float btndown;											// ロングタップ用変数
	private readonly float longtap = 0.5f;							// ロングタップ時間
	protected ListPanelIcon frame;                                       // SetItem
	protected int sid;
	public GameObject LayerFrame, LayerClass, LayerSort, LayerExtra, LayerText, LayerNew;                 // 各レイヤーの非表示化用

	protected virtual void Awake() {
		LayerFrame.SetActive(false);
		LayerClass.SetActive(false);
		LayerSort.SetActive(false);
		LayerExtra.SetActive(false);
		LayerText.SetActive(false);
		LayerNew.SetActive(false);
	}

	private void Start() {

	}

	// 毎フレーム
	protected virtual void Update() {
		// ロングタップを判定
		if(btndown > 0f) {										// タップされた場合
			// Clearing btndown before the callback fires the long press once per press. OnButtonUp
			// and OnButtonDrag also clear it, so releasing or dragging within 0.5 s cancels it.
			if(Time.time - btndown >= longtap) {				// 規定時間を越えたか
				btndown = 0f;									// 再タップできるようにする
				frame.OnBtnLong(sid);
				return;
			}
		}

	}

	/// <summary>
	/// Replacing the listeners keeps a reused button from firing callbacks for an earlier frame.
	/// The lambdas read this.sid when they run, so they use the id set below.
	/// </summary>
	public void Init(ListPanelIcon frame, int id) {
		var longTapButton = GetComponent<LongTapButton>();				// 自身のコンポーネントを取得
		if(longTapButton != null) {										// コンポーネントが見つかった場合
			longTapButton.onClick.RemoveAllListeners();					// イベントを初期化
			longTapButton.onClick.AddListener(() => {					// イベントを登録
				frame.OnBtnTap(this.sid);								// フレームの「OnBtnTap」を実行
			});
			longTapButton.onLongPress.RemoveAllListeners();				// イベントを初期化
			longTapButton.onLongPress.AddListener(() => {				// イベントを登録
				frame.OnBtnLong(this.sid);								// フレームの「OnBtnLong」を登録
			});
		}
		this.frame = frame;
		this.sid = id;
	}

	public void OnButtonTap() {
		if(frame != null) {
			frame.OnBtnTap(sid);
		}

	}

	/// <summary>
	/// frame is null until Init runs, so presses before then start no timer and reach no panel.
	/// </summary>
	public void OnButtonDown() {
		if(frame != null) {
			btndown = Time.time;
			frame.OnBtnDown(sid);
		}

	}

	public void OnButtonUp() {
		btndown = 0f;
	}

	public void OnButtonDrag() {
		if(frame != null) {
			btndown = 0f;
			frame.OnBtnDrag(sid);
		}
	}
}
