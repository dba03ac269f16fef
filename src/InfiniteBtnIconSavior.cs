/*
 * Forwards a tap on a savior list icon to its owning list scroll, together with the icon's stored
 * id.
 */
using UnityEngine;

public class InfiniteBtnIconSavior : ListBtnIcon
{
    private SaviorListScroll infiniteFrame;	// フレーム情報をもらう

    public void Init(SaviorListScroll frame, int id)
    {
        // ハンドラ登録
        LongTapButton btn = GetComponent<LongTapButton>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            // The closure reads infiniteFrame and sid when tapped, so it uses the values assigned
            // at the end of Init.
            btn.onClick.AddListener(() =>
            {
                infiniteFrame.OnBtnTap(sid);
            });
		}

        infiniteFrame = frame;
        sid = id;
    }
}
