/*
 * Lists the gacha entries whose time window contains the current time in a recycled scroll grid.
 * Each item is set up by GatyaPlate with two page callbacks from ChangeGatya. OnPostSetupItems
 * sizes the content so that all rows, plus a caution panel below them, fit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
///  ガチャリストスクロール
/// </summary>
/// 
/// 
public class GatyaListScrollAccessory : SaviorListScroll
{
	[SerializeField]
	private RectTransform cautionPanel;

	public void Init(List<System.Collections.Hashtable> gatyaData)
	{
		list = new List<System.Collections.Hashtable> ();
		foreach (System.Collections.Hashtable gatyaItem in gatyaData) {
			int start_date = (int)gatyaItem["start_date"];
			int end_date = (int)gatyaItem ["end_date"];
			long now = ChangeDataBase.Now ();

			// The window is half-open: an entry is shown from start_date up to, but not at,
			// end_date.
			if(start_date <= now && now < end_date){
				list.Add (gatyaItem);
			}
		}

		max = list.Count;

		GetComponent<InfiniteScrollGrid> ().Init(null, this);
	}

	/// <summary>
	/// リストアイテム設定(オーバーライド用)
	/// </summary>
	public override void OnPostSetupItems() {
		scrollbar.value = 1;
		InfiniteScrollGrid isg = GetComponent<InfiniteScrollGrid>();
		isg.onUpdateItem.AddListener(OnUpdateItem);

		GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;

        RectTransform areaRect = GetComponent<RectTransform>();
		Vector2 size = areaRect.sizeDelta;
		// Rows are rounded up, e.g. 5 items at 2 per row need 3 rows. Zero items still reserve one
		// row.
		int lineNum = max / isg.gritNum;	// グリッドの数
		if (max % isg.gritNum != 0) {	// 余り考慮
			lineNum++;
		}

		if (lineNum == 0) {
			lineNum++;
		}

		size.y = isg.ItemScale * lineNum + lineNum * isg.spacing + nodeStartPos + cautionPanel.sizeDelta.y;

		// Places the caution panel at the foot of the content, one panel height up from the
		// bottom, with x set to ItemScale.
		cautionPanel.anchoredPosition = new Vector2 (GetComponent<InfiniteScrollGrid> ().ItemScale, -(size.y - (cautionPanel.sizeDelta.y)));

		areaRect.sizeDelta = size;
	}

	/// <summary>
	/// アイテムの更新時アイテム種類に合わせて操作されます
	/// </summary>
	public override void OnUpdateItem(int itemCount, GameObject obj)
	{
		if (itemCount < 0 || itemCount >= max){
			obj.SetActive(false);
		}else{
			obj.SetActive(true);
			//カード情報を反映する
			GatyaPlate gatyaBtn = obj.GetComponent<GatyaPlate> ();

			gatyaBtn.Init (
				list [itemCount], 
				GameObject.Find ("Canvas").GetComponent<ChangeGatya> ().SaviorDetailPage, 
				GameObject.Find("Canvas").GetComponent<ChangeGatya>().TollPanelPage);
			
			obj.name = "GatyaItemImg" + itemCount;

		}
	}

}
