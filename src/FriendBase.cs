/*
 * Shared base for the friend list panels. Each row button it receives is parented into the layout
 * with its local layout kept, its scale is reset, it is bound to this panel with its index, and it
 * is named by a one-based number.
 */
using UnityEngine;

// フレンド一覧(フレンド・申請中・承認待ち・検索)の共通部分
// 各一覧が行の中身を作った後に呼ぶ OnCreateButton で、ボタンをリストに並べてタップを受け取れるようにする
public abstract class FriendBase : ListPanelIcon
{
    // SetButton に渡す一覧の種類 (承認待ちは 3)
    public enum FriendBaseType
    {
        FRIEND = 1,
        FRIEND_REQUEST = 2,
    }

    protected override void OnCreateButton(int i, GameObject btn)
    {
        btn.transform.SetParent(layout, false);
        btn.transform.localScale = Vector3.one;

        ListBtnIcon icon = btn.GetComponent<ListBtnIcon>();
        if (icon != null)
            icon.Init(this, i);
        // Index 0 is named SaviorListBtn1.
        btn.name = "SaviorListBtn" + (i + 1);
    }
}
