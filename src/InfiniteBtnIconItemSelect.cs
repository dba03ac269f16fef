/*
 * Icon button for an infinite item list; once Init has set its owner and index, a tap plays a
 * sound and forwards to OnBtnTap.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfiniteBtnIconItemSelect : ListBtnIconItem
{
    private SaviorListScroll infiniteFrame;

    public void Init(SaviorListScroll frame, int id)
    {
        infiniteFrame = frame;
        sid = id;
    }

    //Button
    public void OnButtonTap2()
    {
        if (infiniteFrame != null)
        {
            GameManager.playSe("se00", "1");
            infiniteFrame.OnBtnTap(sid);
        }
            
    }

}
