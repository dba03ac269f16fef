/*
 * Scrolls views in a single row or column with a fixed pool, moving one view from edge to edge
 * each time the content passes an ItemScale step, and tracks which of three parties is centred.
 * Init builds the pool and fills it through the setup's OnUpdateItem. Update recomputes partyNum
 * and reports recycled views through onUpdateItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class InfiniteScrollParty : InfiniteScroll
{
	public int	partyNum = 1;	//表示中のパーティ選択番号

	public System.Action<Hashtable> onclick;

	public int spacing = 15;	//ボタンの幅
	public void Init(System.Action<Hashtable> onclick, IInfiniteScrollSetup set)
	{
		onUpdateItem = new OnItemPositionChange ();

		m_currentItemNo = 0;
		m_diffPreFramePosition = 0;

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
		for (int i = 0; i < m_instantateItemCount; i++)
		{
			var item = Instantiate(m_ItemBase);
			item.SetParent(transform, false);
			item.name = i.ToString();
			item.anchoredPosition = direction == Direction.Horizontal
				? new Vector2(ItemScale * i, 0)
				: new Vector2(0, -ItemScale * i);							
			m_itemList.Add(item);
			item.gameObject.SetActive(true);
			scrollSetup.OnUpdateItem(i, item.gameObject);
		}
		scrollSetup.OnPostSetupItems();

		GameManager.ShowConnecting(false, true);
	}

	protected override void Start(){
	}
	protected override void Update()
	{

		// Cycles 1 to 3 per ItemScale step and wraps both ways: with ItemScale 100, positions
		// -100, -200 and -300 give 2, 3 and 1.
		partyNum = (int)System.Math.Abs(Mathf.Round (AnchoredPosition / ItemScale) % 3) + 1;	//何番目のパーティか、3までの値で表示
		// At positive positions the cycle runs backwards, so 100 gives 3 and 200 gives 2, matching
		// -200 and -100; multiples of three keep 1.
		if((ItemScale/2) <= AnchoredPosition && Mathf.Round (AnchoredPosition / ItemScale) % 3 !=0)
			partyNum = (int)System.Math.Abs(Mathf.Round (AnchoredPosition / ItemScale) % 3 - 3) + 1;

		if (m_itemList.Count > 0)
		{
			while (AnchoredPosition - m_diffPreFramePosition < -ItemScale * 2)
			{
				m_diffPreFramePosition -= ItemScale;
				var item = m_itemList[0];
				m_itemList.RemoveAt(0);
				m_itemList.Add(item);

				// The view lands after the pool's last one: with 5 views and m_currentItemNo 0 it
				// goes to 5*ItemScale and shows data index 5.
				var itemPosition = ItemScale * m_instantateItemCount + ItemScale * m_currentItemNo;
				item.anchoredPosition = direction == Direction.Horizontal
					? new Vector2(itemPosition, 0)
					: new Vector2(0, -itemPosition);							

				onUpdateItem.Invoke(m_currentItemNo + m_instantateItemCount, item.gameObject);
				m_currentItemNo++;
			}

			while (AnchoredPosition - m_diffPreFramePosition > 0)
			{
				m_diffPreFramePosition += ItemScale;
				var itemNo = m_instantateItemCount - 1;
				var item = m_itemList[itemNo];
				m_itemList.RemoveAt(itemNo);
				m_itemList.Insert(0, item);
				// m_currentItemNo can drop below zero when scrolling before the start, and the
				// index passed on is then negative.
				m_currentItemNo--;
				var itemPosition = ItemScale * m_currentItemNo;
				item.anchoredPosition = direction == Direction.Horizontal
					? new Vector2(itemPosition, 0)
					: new Vector2(0, -itemPosition);

				onUpdateItem.Invoke(m_currentItemNo, item.gameObject);
			}
		}
	}
}
