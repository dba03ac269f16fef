/*
 * Binds a list icon's LongTapButton tap so that it reports this icon's id to its SaviorListScroll.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnIconShopItemSelect : ListBtnIcon
{
    private SaviorListScroll infiniteFrame;

    protected override void Awake()
    {
    }

    public void Init(SaviorListScroll frame, int id)
    {
        var button = this.GetComponent<LongTapButton>();
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            // The lambda reads infiniteFrame and sid only when tapped, so assigning them below
            // still takes effect.
            button.onClick.AddListener(() => infiniteFrame.OnBtnTap(sid));
        }

        infiniteFrame = frame;
        sid = id;
    }
}
