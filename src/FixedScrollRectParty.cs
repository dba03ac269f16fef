// パーティ選択のページスクロール
public class FixedScrollRectParty : FixedScrollRect
{
	/// <summary>
	/// Adds only this flag; page snapping is inherited unchanged from FixedScrollRect.
	/// </summary>
	public bool firstTap;										// ページ送りのボタンが一度でも押されたか
}
