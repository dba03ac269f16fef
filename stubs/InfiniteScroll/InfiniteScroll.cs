// Stand-in for the uGUI InfiniteScroll plug-in (a recycled list), written from the game's subclasses
// (InfiniteScrollGrid, InfiniteScrollParty, TowerEventPanel) and the IInfiniteScrollSetup users.
// Start lays out m_instantateItemCount copies of the item prototype one ItemScale apart and hands each to the
// IInfiniteScrollSetup components beside it. Update keeps that window of copies over the content as it moves: when the
// content has moved two items past the first copy, the first copy goes to the end and shows the next index; when it
// moves back over the first copy, the last copy comes to the front and shows the previous index (onUpdateItem).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IInfiniteScrollSetup
{
	void OnPostSetupItems();
	void OnUpdateItem(int itemCount, GameObject obj);
}

public class InfiniteScroll : UIBehaviour
{
	public enum Direction { Vertical, Horizontal }
	public class OnItemPositionChange : UnityEvent<int, GameObject> { }

	public RectTransform m_ItemBase;				// 並べる項目の雛形
	public int m_instantateItemCount = 9;			// 作る項目の数
	public Direction direction;
	public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

	protected List<RectTransform> m_itemList = new List<RectTransform>();
	protected float m_diffPreFramePosition = 0;	// 先頭の項目が動いた距離
	protected int m_currentItemNo = 0;				// 先頭の項目が表す番号

	RectTransform rectTransform_;
	protected RectTransform _RectTransform { get { return rectTransform_ ?? (rectTransform_ = GetComponent<RectTransform>()); } }

	// 項目一つ分の長さ (スクロール方向)
	public float ItemScale { get { return direction == Direction.Vertical ? m_ItemBase.sizeDelta.y : m_ItemBase.sizeDelta.x; } }

	// 中身がスクロールした位置 (先へ進むほど小さくなる)
	public float AnchoredPosition { get { return direction == Direction.Vertical ? -_RectTransform.anchoredPosition.y : _RectTransform.anchoredPosition.x; } }

	protected override void Start()
	{
		var setups = GetComponents<MonoBehaviour>().OfType<IInfiniteScrollSetup>().ToList();
		var scrollRect = GetComponentInParent<ScrollRect>();
		scrollRect.horizontal = direction == Direction.Horizontal;
		scrollRect.vertical = direction == Direction.Vertical;
		scrollRect.content = _RectTransform;

		m_ItemBase.gameObject.SetActive(false);
		for (int i = 0; i < m_instantateItemCount; i++)
		{
			var item = Instantiate(m_ItemBase);
			item.SetParent(transform, false);
			item.name = i.ToString();
			item.anchoredPosition = Position(i);
			m_itemList.Add(item);
			item.gameObject.SetActive(true);
			foreach (var setup in setups) setup.OnUpdateItem(i, item.gameObject);
		}
		foreach (var setup in setups) setup.OnPostSetupItems();
	}

	protected virtual void Update()
	{
		if (m_itemList.Count == 0) return;

		// 先へ進んだ: 先頭の項目を末尾へ回す
		while (AnchoredPosition - m_diffPreFramePosition < -ItemScale * 2)
		{
			m_diffPreFramePosition -= ItemScale;
			var item = m_itemList[0];
			m_itemList.RemoveAt(0);
			m_itemList.Add(item);
			item.anchoredPosition = Position(m_currentItemNo + m_instantateItemCount);
			onUpdateItem.Invoke(m_currentItemNo + m_instantateItemCount, item.gameObject);
			m_currentItemNo++;
		}

		// 戻った: 末尾の項目を先頭へ回す
		while (AnchoredPosition - m_diffPreFramePosition > 0)
		{
			m_diffPreFramePosition += ItemScale;
			var itemNo = m_instantateItemCount - 1;
			var item = m_itemList[itemNo];
			m_itemList.RemoveAt(itemNo);
			m_itemList.Insert(0, item);
			m_currentItemNo--;
			item.anchoredPosition = Position(m_currentItemNo);
			onUpdateItem.Invoke(m_currentItemNo, item.gameObject);
		}
	}

	Vector2 Position(int index)
	{
		return direction == Direction.Horizontal ? new Vector2(ItemScale * index, 0) : new Vector2(0, -ItemScale * index);
	}
}
