/*
 * Builds a button grid under layout from the get_accessory table, pads it with placeholder buttons
 * up to btnmin, and routes taps back as the chosen row. Buttons are clones of the hidden
 * ItemListBtn template named ItemListBtn1, ItemListBtn2 and so on, and SetButton and OnRet find
 * them by those names to destroy them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine.UI;

public class ItemListPanel : OHBehaviour
{
	public int btnmin;

	public Transform layout;
	public Action<Hashtable> onclick;


	private GameObject tbtn;
	private List<Hashtable> list;
	private Action onret;

	private const int MODE_NULL = 0;
	public	const int MODE_EQUIP = 1;
	private int mode = MODE_NULL;

	void Start ()
	{

	}

	void Update ()
	{

	}

	public void Init(Action onret, Action<Hashtable> onclick = null, int mode = MODE_NULL)
	{
		this.onret = onret;
		this.onclick = onclick;
		this.mode = mode;

		tbtn = layout.Find ("ItemListBtn").gameObject;
		tbtn.SetActive (false);

		SetButton (null, "order by accessory_id");
	}

	void SetButton(string where, string order)
	{
		if (list != null)
		{
			// Covers the larger of list.Count and btnmin because placeholders exist too: 3 rows
			// with btnmin 8 remove ItemListBtn1 to ItemListBtn8.
			for (int i = 0 ; i < list.Count || i < btnmin ; ++i )
			{
				GameObject obj = layout.Find("ItemListBtn" + (i + 1)).gameObject;
				if (obj != null)
				{
					Destroy (obj);
				}
			}
		}

		switch (mode)
		{
		// Only MODE_EQUIP reads data; any other mode gives an empty list and leaves only
		// placeholders.
		case MODE_EQUIP:
			list = GameManager.GetSql ("get_accessory", where, order);
			break;
		default:
			list = new List<Hashtable> ();
			break;

		}
		print("savior ItemListPanel:list.Count=" + list.Count);

		Sprite spug = GetSprite ("images/ic00000000012");

		int n;
		for (n = 0; n < list.Count; ++n)
		{
			GameObject obj = Instantiate(tbtn) as GameObject;
			obj.SetActive(true);
			list[n]["GameObject"] = obj;

			var iconIL = obj.GetComponent<Image>();

			switch(mode)
			{
			case MODE_EQUIP:
				iconIL.sprite = GetSprite ("images/Fighter000110");
				Transform trans = obj.transform.Find ("ItemListBtnFrame");
				list [n] ["GameObjectFrame"] = trans.gameObject;
				trans.gameObject.SetActive (false);

				trans = obj.transform.Find ("ItemListBtnEx");
				list [n] ["GameObjectEx"] = trans.gameObject;
				trans.GetComponent<Image>().sprite = spug;
				trans.gameObject.SetActive (false);


				break;
			}

			obj.transform.SetParent(layout);
			// SetParent keeps the world transform, so the local scale is reset to one.
			obj.transform.localScale = Vector3.one;

			var lbIL = obj.GetComponent<ItemListBtn>();
			if(lbIL == null)
			{
				lbIL = obj.AddComponent<ItemListBtn>();
			}
			// The index n is what OnBtnTap receives and what GetItem uses to look up the row.
			lbIL.Init(this, n);


			obj.name = "ItemListBtn" + (n + 1);
		}

		// Placeholders get a fixed sprite and no Init call here.
		for (; n < btnmin; ++n)
		{
			GameObject obj = Instantiate(tbtn) as GameObject;
			obj.SetActive(true);
			var iconIL = obj.GetComponent<Image>();
			iconIL.sprite = GetSprite ("images/ic010000000");

			obj.transform.SetParent(layout);
			obj.transform.localScale = Vector3.one;

			obj.name = "ItemListBtn" + (n + 1);
		}
	}

	public void OnRet()
	{
		if (list != null)
		{
			for (int i = 0 ; i < list.Count || i < btnmin ; ++i )
			{
				GameObject obj = layout.Find("ItemListBtn" + (i + 1)).gameObject;
				if (obj != null)
				{
					Destroy (obj);
				}
			}
			// Clearing list makes a later SetButton skip cleanup, and GetItem fails until the list
			// is rebuilt.
			list = null;
		}
		onret();
	}

	public void OnBtnTap(int id)
	{
		if (onclick != null)
		{
			onclick(GetItem (id));
		}
	}

	public Hashtable GetItem(int id)
	{
		return list [id];
	}
}
