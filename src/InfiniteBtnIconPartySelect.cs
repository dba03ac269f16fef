/*
 * Routes a party-selection icon's tap and long press to its owning panel, passing the deck and
 * savior ids of this slot.
 */
using UnityEngine;

public class InfiniteBtnIconPartySelect : ListBtnIconSaviorSelect
{
    private SaviorPartyScrollPanel infiniteFrame;	// フレーム情報をもらう

    // Use this for initialization
    void Start()
    {
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Init(SaviorPartyScrollPanel frame, int deckId, int saviorId)
    {
        // ハンドラ登録
        LongTapButton btn = GetComponent<LongTapButton>();
        if (btn != null)
        {
            // Clearing first stops a reused icon from also firing handlers left by an earlier
            // Init.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                frame.OnBtnTap(deckId, saviorId);
            });

            btn.onLongPress.RemoveAllListeners();
            btn.onLongPress.AddListener(() =>
            {
                frame.OnBtnLong(deckId, saviorId);
            });
        }

        infiniteFrame = frame;
    }

}
