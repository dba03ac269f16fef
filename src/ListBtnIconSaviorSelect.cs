/*
 * List button for a savior that can also show prisoner state: a release countdown and a mask.
 * Awake hides every layer and records the level layers' starting x, and Reset reruns it so a
 * reused button starts clean. While the second prisoner text is visible and data has been set
 * through SetSaviorData, Update redraws the countdown about once a second. When the time runs out
 * or the savior is no longer a prisoner, it starts the server update and hides the prisoner
 * layers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconSaviorSelect : ListBtnIcon {
	public GameObject LayerLv, LayerLv2, LayerListBtnMask, LayerListBtnTxt;                    // 各レイヤーの非表示化用
	public GameObject LayerNotChoiceTxt, LayerPOWTxt1, LayerPOWTxt2;
	public GameObject LayerSaviorListBtnCheckBox, LayerSaviorListBtnReleaseBtn;
	public GameObject LayerLeaderMark, LayerAssistMark, LayerLockMark;
	public Hashtable saviorData;
	public float LayerLvInitPosX, LayerLv2InitPosX;
	public bool isSort;

	/// <summary>
	/// Starts at one so the first Update with a visible countdown draws it at once instead of a
	/// second later.
	/// </summary>
	private float timeCount = 1f;								// カウント用

	protected override void Awake() {
		base.Awake();
		LayerLv.SetActive(false);
		LayerLv2.SetActive(false);
		LayerListBtnMask.SetActive(false);
		LayerListBtnTxt.SetActive(false);
		LayerNotChoiceTxt.SetActive(false);
		LayerPOWTxt1.SetActive(false);
		LayerPOWTxt2.SetActive(false);
		LayerSaviorListBtnCheckBox.SetActive(false);
		LayerSaviorListBtnReleaseBtn.SetActive(false);
		LayerLeaderMark.SetActive(false);
		LayerAssistMark.SetActive(false);
		if(LayerLockMark != null) {
			LayerLockMark.SetActive(false);
		}
		// The position is recorded only while the field is still zero, so a later Reset keeps the
		// first value it read.
		if(LayerLvInitPosX == 0) {
			LayerLvInitPosX = LayerLv.transform.localPosition.x;
		}
		if(LayerLv2InitPosX == 0) {
			LayerLv2InitPosX = LayerLv2.transform.localPosition.x;
		}
	}

	public void Reset() {
		Awake();
	}

	// Update is called once per frame
	protected override void Update() {
		base.Update();

		if(LayerPOWTxt2.activeSelf && this.saviorData != null) {		// アイコンが表示されていて、救助者データがNullでない場合
			timeCount += 1f * Time.deltaTime;							// 時間加算
			if(timeCount > 1f) {										// １秒経過した場合
				timeCount = 0f;											// 時間を初期化
				int utime = (int)GameManager.UnixTime.Now();			// 現在時刻を取得
				// Seconds left until prison_release_time, measured from the current Unix time.
				double timeCalc = (int)this.saviorData["prison_release_time"] - utime;		// 誰でも釈放して経験値を貰えるようになるまでの時間を計算（計算用の値を格納）
				if(timeCalc >= 0 && (int)this.saviorData["prisoner"] == 1) {				// (誰でも釈放して経験値を貰えるようになるまでの時間 >= 0） かつ （捕虜）
					// Hours are floored and minutes rounded up, so a partial minute shows as a
					// full one. For example, 3599 s gives 0 h and ceil(59.98) = 60 min, which the
					// carry turns into 01:00, and 61 s gives 00:02.
					double hour = System.Math.Floor(timeCalc / 60 / 60);															// タイム値から時間に変換（時間算出）
					double min = System.Math.Ceiling(timeCalc / 60 % 60);														// タイム値から分に変換（分換算）
					if(min >= 60) {
						hour += 1;
						min = 0;
					}
					string setTime = string.Format("{0:D2}:{1:D2}", (int)hour, (int)min);									// 時間の文字列にする処理（算出した時間と分を変換）
					LayerPOWTxt2.GetComponent<Text>().text = setTime;														// 残り時間を表記する部分に文字として残り時間を伝える処理
				} else {																									// (誰でも釈放して経験値を貰えるようになるまでの時間 < 0） または （捕虜ではない）
					// Hiding LayerPOWTxt2 stops this branch from running on later ticks, so the
					// server update starts once.
					StartCoroutine(PrisonerDbUpdate());																		// サーバーに釈放処理
					LayerPOWTxt1.SetActive(false);																			// 釈放案内のテキストを非表示
					LayerPOWTxt2.SetActive(false);																			// 残り時間を隠す
					LayerListBtnMask.SetActive(false);																		// ボタンのマスクを非表示
				}
			}
		}
	}
	public void SetSaviorData(Hashtable saviorData) {
		this.saviorData = saviorData;
	}

	/// <summary>
	/// Works only when the frame given to Init is a ListPanelDbSaviorSelect. The local variable
	/// hides the field after the cast.
	/// </summary>
	public virtual void OnButtonRelease() {
		if(frame != null) {
			ListPanelDbSaviorSelect frame = (ListPanelDbSaviorSelect)this.frame;			// ListPanelDbSaviorSelectを取得
			frame.OnBtnRelease(sid);														// 関数を実行
		}
	}

	/// <summary>
	/// Waits for SaviorFunction.ExecCheckPrisoner, run with this button, its data and isSort, to
	/// finish before marking the local data as released.
	/// </summary>
	IEnumerator PrisonerDbUpdate() {		// 他キャラの残り時間が０以下
		yield return StartCoroutine(SaviorFunction.ExecCheckPrisoner(this, this.saviorData, false, isSort));	// ボタンが表示されたときに、残り時間が０秒以下の救助者が一人でもいないかどうか
		this.saviorData["prisoner"] = 0;		// 釈放処理が終わってから（PrisonerSelect のボタンはこれを見て消える）
	}

}
