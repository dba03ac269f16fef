/*
 * Connects a savior-selection icon to either a savior list scroll or a party panel, forwarding
 * tap, long press and release with the icon's id.
 */
using UnityEngine;

public class InfiniteBtnIconSaviorSelect : ListBtnIconSaviorSelect
{
    private SaviorListScroll infiniteFrame;	// フレーム情報をもらう

    // Use this for initialization
    void Start()
    {
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Init(SaviorListScroll frame, int id)
    {
        // ハンドラ登録
        LongTapButton btn = GetComponent<LongTapButton>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            // These closures read infiniteFrame and sid when invoked, so the assignments below
            // still apply.
            btn.onClick.AddListener(() =>
            {
                infiniteFrame.OnBtnTap(sid);
            });

            btn.onLongPress.RemoveAllListeners();
            btn.onLongPress.AddListener(() =>
            {
                infiniteFrame.OnBtnLong(sid);
            });
        }

        infiniteFrame = frame;
        sid = id;
    }

	/// <summary>
	/// Leaves infiniteFrame untouched, so OnButtonTap2 and OnButtonRelease do nothing here unless
	/// the other Init ran earlier on this icon.
	/// </summary>
	public void Init(PartyScrollPanel frame, int id)
	{
		// ハンドラ登録
		LongTapButton btn = GetComponent<LongTapButton>();
		if (btn != null)
		{
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() =>
				{
					frame.OnBtnTap(sid);
				});

			btn.onLongPress.RemoveAllListeners();
			btn.onLongPress.AddListener(() =>
				{
					frame.OnBtnLong(sid);
				});
		}
		sid = id;
	}

	public void OnButtonTap2()
	{
		if(infiniteFrame != null)
		{
			infiniteFrame.OnBtnTap (sid);
		}
	}

	public override void OnButtonRelease()
	{
		if(infiniteFrame != null)
		{
			// Requires the stored frame to be a SaviorListScrollPartySelect; any other
			// SaviorListScroll makes this cast throw InvalidCastException.
			SaviorListScrollPartySelect sl = (SaviorListScrollPartySelect)infiniteFrame;
			sl.OnBtnRelease (sid);
		}
	}
}
