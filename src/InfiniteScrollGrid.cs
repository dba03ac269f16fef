/*
 * Shows a long list with a fixed pool of views laid out in a grid of gritNum columns, and moves a
 * whole row from one edge to the other as the content scrolls. Init builds the pool and fills each
 * view through the setup's OnUpdateItem. Update moves rows and reports each view's new data index
 * through onUpdateItem, keeping m_itemList, sibling order and m_currentItemNo in step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;


public class InfiniteScrollGrid : InfiniteScroll{


	protected int			m_instantateItemGridCount;		//グリッド数に制限がある数
	protected float 		m_diffPreFrameGridPosition;		//グリッド罫線を超えたかどうか格納

	public System.Action<Hashtable> onclick;
	protected int m_instantateGridItemCount = 8;

	public int		gritNum = 4;	//一画面事態のマトリックスの数
	public int		spacing = 15;	//ボタンの幅

	public void Init(System.Action<Hashtable> onclick, IInfiniteScrollSetup set)
	{
		onUpdateItem = new OnItemPositionChange ();

		m_currentItemNo = 0;
		m_diffPreFramePosition = 0;
		m_diffPreFrameGridPosition = 0;
		m_instantateItemGridCount = 0;
		// Rows needed for the pool, rounded up: 10 views with gritNum 4 give 2 full rows plus one
		// partial row, so 3.
		m_instantateGridItemCount = m_instantateItemCount / gritNum;
		if (m_instantateItemCount % gritNum != 0) {
			m_instantateGridItemCount += 1;
		}

		// リストクリア
		foreach (var item in m_itemList)
		{
			if (item != null)
			{
				Destroy (item.gameObject);
			}
		}
		m_itemList = new List<RectTransform> ();

		this.onclick = onclick;

		IInfiniteScrollSetup scrollSetup = (IInfiniteScrollSetup)set;
		var scrollRect = GetComponentInParent<ScrollRect>();
		scrollRect.horizontal = direction == Direction.Horizontal;
		scrollRect.vertical = direction == Direction.Vertical;
		scrollRect.content = _RectTransform;

		m_ItemBase.gameObject.SetActive (false);

		//縦スクロール
		float gridVerticalCnt = 0;	//縦のグリッドが格納される可能性あり

		int _gritCurrentX = 0;
		for (int i = 0; i < m_instantateItemCount; i++)
		{ 

			//横幅
			_gritCurrentX += 1;

			// Each clone is placed by the expression below, with column c (1 to gritNum) at x =
			// ItemScale*c + (c-1)*spacing and row r at y = -(ItemScale+spacing)*r; with ItemScale
			// 100 and spacing 15, view 5 (row 1, column 2) sits at (215, -115).
			var item = Instantiate(m_ItemBase);
			item.SetParent(transform, false);
			item.name = i.ToString();
			//縦方向に移動
			item.anchoredPosition = direction == Direction.Horizontal
				? new Vector2(ItemScale * i, 0)
				: new Vector2 (ItemScale * _gritCurrentX + ((_gritCurrentX - 1) * spacing), -ItemScale * gridVerticalCnt - gridVerticalCnt * spacing);							
			m_itemList.Add(item);
			item.gameObject.SetActive(true);
			scrollSetup.OnUpdateItem(i, item.gameObject);

			//配置したマトリックスが最大数を超えたら次の行に行く
			if ( (i+1) % gritNum == 0){
				gridVerticalCnt += 1;
				_gritCurrentX = 0;
			}
		}
		scrollSetup.OnPostSetupItems();

		GameManager.ShowConnecting(false, true);
	}

	protected override void Start(){
	}
	protected override void Update()
	{
		if (m_itemList.Count > 0)
		{
			// Runs once for each row scrolled past the two-item margin; the threshold shifts by
			// one row pitch each pass, so a large jump moves several rows in one frame.
			while (AnchoredPosition - m_diffPreFrameGridPosition < -ItemScale * (2))
			{
				//グリッドをずらす
				m_diffPreFrameGridPosition -= ItemScale + spacing;

				//グリッド5体分の移動は配列を入れ替える.
				for (int i = 1; i <= gritNum; i++) {
					// Each pass takes the current first entry, so gritNum passes move the top row
					// to the end of both the list and the hierarchy, in column order.
					var item = m_itemList[0];
					m_itemList.RemoveAt (0);
					m_itemList.Add (item);

					item.SetSiblingIndex (m_instantateItemCount);
					//グリッドの距離をセット

					var gridNoZero = (ItemScale + spacing) * (m_instantateGridItemCount) + (ItemScale + spacing) * (m_instantateItemGridCount);
					item.anchoredPosition = direction == Direction.Horizontal
						? new Vector2(gridNoZero, 0)
						: new Vector2(ItemScale * i + ((i - 1)*spacing), -gridNoZero );							

					// With a 12-view pool and m_currentItemNo 0, the four moved views show data
					// indices 12 to 15.
					onUpdateItem.Invoke(m_currentItemNo + m_instantateItemCount, item.gameObject);
					m_currentItemNo++;
				}
				m_instantateItemGridCount++;
			}

			while (AnchoredPosition - m_diffPreFrameGridPosition > 0)
			{
				int loopCnt = gritNum;
				//グリッドをずらす
				m_diffPreFrameGridPosition += ItemScale + spacing;
				//ここは特殊.動く距離に応じて位置を抑える.
				m_instantateItemGridCount--;

				for (int i = 1; i <= gritNum; i++) {
					// Views taken from the end arrive in reverse column order, so loopCnt counts
					// columns down from gritNum.
					var itemNo = m_instantateItemCount - 1;
					var item = m_itemList[itemNo];
					m_itemList.RemoveAt(itemNo);

					m_itemList.Insert (0, item);
					m_currentItemNo--;
					item.SetSiblingIndex (0);
					var gridNoZero =  ItemScale * m_instantateItemGridCount;
					//グリッドの距離をセット
					item.anchoredPosition = direction == Direction.Horizontal
						? new Vector2(gridNoZero, 0)
						: new Vector2(ItemScale * loopCnt + ((loopCnt - 1)*spacing), -gridNoZero - (m_instantateItemGridCount * spacing));	


					onUpdateItem.Invoke(m_currentItemNo, item.gameObject);
					loopCnt -= 1;
				}
			}
		}
	}
}
