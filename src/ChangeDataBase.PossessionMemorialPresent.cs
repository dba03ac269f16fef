/*
 * Switches the database screens for possessions, the memorial viewer, notices, the present box and
 * the support and user menus by turning a fixed set of panels on or off. Most pages do the switch
 * inside a screen fade: the fade-out callback swaps the panels and then starts the fade-in. Each
 * page registers where the back button leads through GameManager.SetBack, such as the DB menu or
 * the level above in the memorial viewer. The shared CountOn field decides whether some pages fade
 * or switch at once, and those pages set it again afterwards. Present data is read by
 * GetPresentBox into presentBox, paged by initPresentDataToPage and setPresentDataToPage, and
 * claimed through receivePresentbox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ChangeDataBase : OHBehaviour
{
	/// <summary>
	/// Static no-op fade callback that MemorialEpicPage2 creates on first use and then reuses on
	/// every later call, shared by all instances of the class.
	/// </summary>
	private static ScreenFadeManager.OnComplete emptyFadeComplete;

	public void PossessionPage()
	{
		ScreenFadeManager instance = ScreenFadeManager.Instance;
		// Panels are swapped only inside the fade-out callback, so the switch happens while the
		// screen is black. The fade-in is started from the same callback once every panel and the
		// count header are set.
		instance.FadeOut(1f, Color.black, delegate
		{
			GameManager.SetBack(DBMenuPage);
			BG_Panel.SetActive(value: true);
			Main_Panel.SetActive(value: true);
			MainBody_Panel.SetActive(value: true);
			MainHeader_Panel.SetActive(value: true);
			MainFooter_Panel.SetActive(value: true);
			MenuFooter_Panel.SetActive(value: true);
			DBMenu_Panel.SetActive(value: false);
			Achievement_Panel.SetActive(value: false);
			Present_Panel.SetActive(value: false);
			Notification_Panel.SetActive(value: false);
			Savior_Panel.SetActive(value: false);
			Equipment_Panel.SetActive(value: false);
			Item_Panel.SetActive(value: false);
			Possession_Panel.SetActive(value: true);
			Memorial_Panel.SetActive(value: false);
			SupportMenu_Panel.SetActive(value: false);
			User_Panel.SetActive(value: false);
			Friend_Panel.SetActive(value: false);
			Credit_Panel.SetActive(value: false);
			Agreement_Panel.SetActive(value: false);
			Help_Panel.SetActive(value: false);
			Support_Panel.SetActive(value: false);
			if (TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(value: false);
			}
			PrivacyPolicy_Panel.SetActive(value: false);
			SortDialog_Panel.SetActive(value: false);
			Dialog_Panel.SetActive(value: false);
			// SelectHelp must be set before InventoryListPage, which picks the header to fill from
			// it. The value 6 falls to that method's default branch, so the total is written into
			// Possession_Panel.
			GameManager.SelectHelp = 6;
			InventoryListPage();
			instance.FadeIn(1f, Color.black, delegate
			{
			});
		});
	}

	public void ItemPage()
	{
		// Switches at once with no fade; back leads to PossessionPage, which does fade.
		GameManager.SetBack(PossessionPage);
		Possession_Panel.SetActive(value: false);
		Item_Panel.SetActive(value: true);
		ItemList_Panel.SetActive(value: true);
		ItemMain_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		// The value 4 makes InventoryListPage write the possession total into ItemList_Panel's
		// header rather than Possession_Panel's.
		GameManager.SelectHelp = 4;
		InventoryListPage();
		// ItemList_Panel is activated above first because GetComponentInChildren skips inactive
		// objects by default. The callback runs when an entry is chosen: it reveals the detail
		// panel and passes that entry's row to ItemMainPanel.
		ItemList_Panel.GetComponentInChildren<ItemListDbScroll>().Init(delegate(Hashtable item)
		{
			ItemMain_Panel.SetActive(value: true);
			GetComponent<ItemMainPanel>().Init(item);
		});
	}

	public void EquipmentPage()
	{
		GameManager.SetBack(PossessionPage);
		Possession_Panel.SetActive(value: false);
		Equipment_Panel.SetActive(value: true);
		EquipmentList_Panel.SetActive(value: true);
		EquipmentMain_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		GameManager.SelectHelp = 5;
		InventoryListPage();
		// Same pattern as ItemPage: the list panel is active before the lookup, and a chosen
		// equipment row is passed to EquipmentMainPanel after its panel is shown.
		EquipmentList_Panel.GetComponentInChildren<EquipmentListDbScroll>().Init(delegate(Hashtable equipment)
		{
			EquipmentMain_Panel.SetActive(value: true);
			GetComponent<EquipmentMainPanel>().Init(equipment);
		});
	}

	public void MemorialPage()
	{
		ScreenFadeManager instance = ScreenFadeManager.Instance;
		instance.FadeOut(1f, Color.black, delegate
		{
			GameManager.SetBack(DBMenuPage);
			// MemorialEpicPage does all the panel work and sets its own back target; SelectHelp is
			// changed only after it returns.
			MemorialEpicPage();
			GameManager.SelectHelp = 1;
			instance.FadeIn(1f, Color.black, delegate
			{
			});
		});
	}

	/// <summary>
	/// Area level of the memorial viewer: AreaMain_Img is the only one of the three header images
	/// shown. It switches at once, so MemorialPage supplies the fade around it.
	/// </summary>
	public void MemorialEpicPage()
	{
		GameManager.SetBack(DBMenuPage);
		BG_Panel.SetActive(value: true);
		Main_Panel.SetActive(value: true);
		MainBody_Panel.SetActive(value: true);
		MainHeader_Panel.SetActive(value: true);
		MainFooter_Panel.SetActive(value: true);
		MenuFooter_Panel.SetActive(value: true);
		DBMenu_Panel.SetActive(value: false);
		Achievement_Panel.SetActive(value: false);
		Present_Panel.SetActive(value: false);
		Notification_Panel.SetActive(value: false);
		Savior_Panel.SetActive(value: false);
		Equipment_Panel.SetActive(value: false);
		Item_Panel.SetActive(value: false);
		Possession_Panel.SetActive(value: false);
		Memorial_Panel.SetActive(value: true);
		MemorialList_Panel.SetActive(value: false);
		MemorialEpic_Panel.SetActive(value: true);
		AreaMain_Img.SetActive(value: true);
		StageMain_Img.SetActive(value: false);
		QuestMain_Img.SetActive(value: false);
		MemorialMovie_Panel.SetActive(value: false);
		SupportMenu_Panel.SetActive(value: false);
		User_Panel.SetActive(value: false);
		Friend_Panel.SetActive(value: false);
		Credit_Panel.SetActive(value: false);
		Agreement_Panel.SetActive(value: false);
		Help_Panel.SetActive(value: false);
		Support_Panel.SetActive(value: false);
		if (TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(value: false);
		}
		PrivacyPolicy_Panel.SetActive(value: false);
		SortDialog_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		GetComponent<MemorialMainPanel>().Init();
		// GameObject.Find only sees active objects, so this lookup must come after Memorial_Panel
		// and MemorialEpic_Panel are activated. Passing MemorialEpicPage2 as the callback makes a
		// chosen area open the stage level with that area's row.
		GameObject.Find("AreaListContent").GetComponent<MemorialListDbScrollArea>().Init(MemorialEpicPage2);
	}

	/// <summary>
	/// Stage level, reached from an area choice; back returns to the area level. It starts a
	/// one-second fade-in without a fade-out of its own.
	/// </summary>
	public void MemorialEpicPage2(Hashtable areaData = null)
	{
		ScreenFadeManager instance = ScreenFadeManager.Instance;
		GameManager.SetBack(MemorialEpicPage);
		BG_Panel.SetActive(value: true);
		Main_Panel.SetActive(value: true);
		MainBody_Panel.SetActive(value: true);
		MainHeader_Panel.SetActive(value: true);
		MainFooter_Panel.SetActive(value: true);
		MenuFooter_Panel.SetActive(value: true);
		DBMenu_Panel.SetActive(value: false);
		Achievement_Panel.SetActive(value: false);
		Present_Panel.SetActive(value: false);
		Notification_Panel.SetActive(value: false);
		Savior_Panel.SetActive(value: false);
		Equipment_Panel.SetActive(value: false);
		Item_Panel.SetActive(value: false);
		Possession_Panel.SetActive(value: false);
		Memorial_Panel.SetActive(value: true);
		MemorialList_Panel.SetActive(value: false);
		MemorialEpic_Panel.SetActive(value: true);
		AreaMain_Img.SetActive(value: false);
		StageMain_Img.SetActive(value: true);
		QuestMain_Img.SetActive(value: false);
		MemorialMovie_Panel.SetActive(value: false);
		SupportMenu_Panel.SetActive(value: false);
		User_Panel.SetActive(value: false);
		Friend_Panel.SetActive(value: false);
		Credit_Panel.SetActive(value: false);
		Agreement_Panel.SetActive(value: false);
		Help_Panel.SetActive(value: false);
		Support_Panel.SetActive(value: false);
		if (TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(value: false);
		}
		PrivacyPolicy_Panel.SetActive(value: false);
		SortDialog_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		// The area row is stored on GameManager even when null. With null the stage list is not
		// initialised, so it keeps whatever it showed last.
		GameManager.memorialAreaData = areaData;
		if (areaData != null)
		{
			GameObject.Find("StageListContent").GetComponent<MemorialListDbScrollStage>().Init(areaData);
		}
		// The no-op callback is built once and cached, so later calls pass the same delegate
		// instead of allocating a new closure.
		if (emptyFadeComplete == null)
		{
			emptyFadeComplete = delegate
			{
			};
		}
		instance.FadeIn(1f, Color.black, emptyFadeComplete);
	}

	/// <summary>
	/// Quest level: only QuestMain_Img is shown among the header images. Back goes to the area
	/// level, passing over the stage level, and no list is initialised here.
	/// </summary>
	public void MemorialEpicPage3()
	{
		ScreenFadeManager instance = ScreenFadeManager.Instance;
		instance.FadeOut(1f, Color.black, delegate
		{
			GameManager.SetBack(MemorialEpicPage);
			BG_Panel.SetActive(value: true);
			Main_Panel.SetActive(value: true);
			MainBody_Panel.SetActive(value: true);
			MainHeader_Panel.SetActive(value: true);
			MainFooter_Panel.SetActive(value: true);
			MenuFooter_Panel.SetActive(value: true);
			DBMenu_Panel.SetActive(value: false);
			Achievement_Panel.SetActive(value: false);
			Present_Panel.SetActive(value: false);
			Notification_Panel.SetActive(value: false);
			Savior_Panel.SetActive(value: false);
			Equipment_Panel.SetActive(value: false);
			Item_Panel.SetActive(value: false);
			Possession_Panel.SetActive(value: false);
			Memorial_Panel.SetActive(value: true);
			MemorialList_Panel.SetActive(value: false);
			MemorialEpic_Panel.SetActive(value: true);
			AreaMain_Img.SetActive(value: false);
			StageMain_Img.SetActive(value: false);
			QuestMain_Img.SetActive(value: true);
			MemorialMovie_Panel.SetActive(value: false);
			SupportMenu_Panel.SetActive(value: false);
			User_Panel.SetActive(value: false);
			Friend_Panel.SetActive(value: false);
			Credit_Panel.SetActive(value: false);
			Agreement_Panel.SetActive(value: false);
			Help_Panel.SetActive(value: false);
			Support_Panel.SetActive(value: false);
			if (TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(value: false);
			}
			PrivacyPolicy_Panel.SetActive(value: false);
			SortDialog_Panel.SetActive(value: false);
			Dialog_Panel.SetActive(value: false);
			instance.FadeIn(1f, Color.black, delegate
			{
			});
		});
	}

	public void MemorialMoviePage()
	{
		ScreenFadeManager instance = ScreenFadeManager.Instance;
		instance.FadeOut(1f, Color.black, delegate
		{
			// Back from the movie view runs the whole MemorialPage fade and lands on the area
			// level.
			GameManager.SetBack(MemorialPage);
			BG_Panel.SetActive(value: true);
			Main_Panel.SetActive(value: true);
			MainBody_Panel.SetActive(value: true);
			MainHeader_Panel.SetActive(value: true);
			MainFooter_Panel.SetActive(value: true);
			MenuFooter_Panel.SetActive(value: true);
			DBMenu_Panel.SetActive(value: false);
			Achievement_Panel.SetActive(value: false);
			Present_Panel.SetActive(value: false);
			Notification_Panel.SetActive(value: false);
			Savior_Panel.SetActive(value: false);
			Equipment_Panel.SetActive(value: false);
			Item_Panel.SetActive(value: false);
			Possession_Panel.SetActive(value: false);
			Memorial_Panel.SetActive(value: true);
			MemorialList_Panel.SetActive(value: false);
			MemorialEpic_Panel.SetActive(value: false);
			MemorialMovie_Panel.SetActive(value: true);
			SupportMenu_Panel.SetActive(value: false);
			User_Panel.SetActive(value: false);
			Friend_Panel.SetActive(value: false);
			Credit_Panel.SetActive(value: false);
			Agreement_Panel.SetActive(value: false);
			Help_Panel.SetActive(value: false);
			Support_Panel.SetActive(value: false);
			if (TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(value: false);
			}
			PrivacyPolicy_Panel.SetActive(value: false);
			SortDialog_Panel.SetActive(value: false);
			Dialog_Panel.SetActive(value: false);
			instance.FadeIn(1f, Color.black, delegate
			{
			});
		});
	}

	/// <summary>
	/// Shows the notice panel over the DB menu with no fade, resets CountOn and opens
	/// NOTIFICATION_URL in a web view.
	/// </summary>
	public void NotificationPage()
	{
		BG_Panel.SetActive(value: true);
		Main_Panel.SetActive(value: true);
		MainBody_Panel.SetActive(value: true);
		MainHeader_Panel.SetActive(value: true);
		MainFooter_Panel.SetActive(value: true);
		MenuFooter_Panel.SetActive(value: true);
		DBMenu_Panel.SetActive(value: true);
		DBList_Panel.SetActive(value: true);
		Achievement_Panel.SetActive(value: false);
		Present_Panel.SetActive(value: false);
		Notification_Panel.SetActive(value: true);
		Savior_Panel.SetActive(value: false);
		Equipment_Panel.SetActive(value: false);
		Item_Panel.SetActive(value: false);
		Possession_Panel.SetActive(value: false);
		Memorial_Panel.SetActive(value: false);
		SupportMenu_Panel.SetActive(value: false);
		User_Panel.SetActive(value: false);
		Friend_Panel.SetActive(value: false);
		Credit_Panel.SetActive(value: false);
		Agreement_Panel.SetActive(value: false);
		Help_Panel.SetActive(value: false);
		Support_Panel.SetActive(value: false);
		if (TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(value: false);
		}
		PrivacyPolicy_Panel.SetActive(value: false);
		SortDialog_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		CountOn = 0;
		ShowWebView(NOTIFICATION_URL);
		// Sets the flag on GameManager that marks this page as shown.
		GameManager.infoFirstOpenFlag = true;
	}

	public void NotificationEndPage()
	{
		// When resultBackContents is "Mail_Btn" the Main scene is loaded instead of closing the
		// panel. Otherwise the panel is hidden and the object named WebViewObject is destroyed if
		// one exists.
		if (resultBackContents.Equals("Mail_Btn"))
		{
			LoadingLevel.Execution("Main");
			return;
		}
		Notification_Panel.SetActive(value: false);
		GameObject webViewObject = GameObject.Find("WebViewObject");
		if (webViewObject != null)
		{
			UnityEngine.Object.Destroy(webViewObject);
		}
	}

	public void PresentPage()
	{
		// Runs as a coroutine because the present list has to be downloaded before it can be
		// drawn.
		StartCoroutine(InitPresentPage());
	}

	/// <summary>
	/// prm must hold "present_data" as a List&lt;Hashtable&gt;, as ReceiveDialogPage3 builds it;
	/// its length is saved in beforePresentNum before the request. The connecting overlay stays up
	/// until the server callback, which hides it and hands the response to ReceiveDialogPage2.
	/// </summary>
	public IEnumerator receivePresentbox(Hashtable prm)
	{
		GameObject obj = GameManager.ShowConnecting(is_show: true, isForceClose: true);
		Connecting con = obj.GetComponent<Connecting>();
		beforePresentNum = ((List<Hashtable>)prm["present_data"]).Count;
		Debug.Log(beforePresentNum);
		yield return StartCoroutine(con.Ajax("receive_presentbox", prm, delegate(Hashtable res)
		{
			print("savoir presentbox:" + Json.Encode(res));
			GameManager.ShowConnecting(is_show: false, isForceClose: true);
			ReceiveDialogPage2(res);
		}));
	}

	/// <summary>
	/// Draws one page of presentBox into the list, resizes the scroll view to fit and resets the
	/// scrollbar.
	/// </summary>
	private void setPresentDataToPage()
	{
		GameObject pageTxt = GameObject.Find("PageTxt");
		if (pageTxt != null)
		{
			pageTxt.GetComponent<Text>().text = presentBoxCurrentPage.ToString();
		}
		// Pages are 1-based. A current page of 0, which initPresentDataToPage leaves when the box
		// is empty, is lifted to 1 before the slice is taken.
		if (presentBoxCurrentPage < 1)
		{
			presentBoxCurrentPage = 1;
		}
		// Slice bounds: with a page size of 10 and 23 presents, page 3 gives first 20 and last 30,
		// trimmed to 23 below, so three rows are shown.
		int first = (presentBoxCurrentPage - 1) * MAX_PRESENTBOX_EACH_PAGE;
		int last = first + MAX_PRESENTBOX_EACH_PAGE;
		if (last > presentBox.Count)
		{
			last = presentBox.Count;
		}
		// OkBtn is enabled only while the box holds at least one present.
		Present_Panel.FindDeep("OkBtn").GetComponent<Button>().interactable = presentBox.Count > 0;
		RectTransform scrollView = GameObject.Find("PresentListScrollView").GetComponent<RectTransform>();
		if (scrollView != null)
		{
			// Height is the rows on this page times the row height, capped at
			// presentListScrollViewHeight. A shorter view is moved up from
			// presentListScrollViewPositionY by half the unused height, and the scrollbar is shown
			// only when the cap is reached.
			float height = MAX_PRESENTBOX_ITEM_HEIGHT * (last - first);
			height = ((!(height > presentListScrollViewHeight)) ? height : presentListScrollViewHeight);
			scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, height);
			scrollView.transform.localPosition = new Vector3(scrollView.transform.localPosition.x, (presentListScrollViewHeight - height) / 2f + presentListScrollViewPositionY, scrollView.transform.localPosition.z);
			Present_ScrollbarVertical.SetActive(height == presentListScrollViewHeight);
		}
		GameObject scrollbar = GameObject.Find("Scrollbar Vertical");
		if (scrollbar != null)
		{
			// Sets the scrollbar value back to 1 on every draw, so each page opens at the same
			// scroll position.
			scrollbar.GetComponent<Scrollbar>().value = 1f;
		}
		List<Hashtable> list = new List<Hashtable>();
		for (int i = first; i < last; i++)
		{
			list.Add(presentBox[i]);
		}
		// The scroll list gets only this page's rows, not the whole box.
		GameObject.Find("PresentListContent").GetComponent<PresentListDbScroll>().Init(list);
	}

	private void initPresentDataToPage()
	{
		GameObject maxPageTxt = GameObject.Find("MaxPageTxt");
		if (maxPageTxt != null)
		{
			// Page count is the ceiling of count over page size: 23 presents at 10 per page give 2
			// full pages and a remainder, so 3. All of this runs only when MaxPageTxt is found;
			// otherwise presentBoxMaxPage keeps its previous value.
			presentBoxMaxPage = presentBox.Count / MAX_PRESENTBOX_EACH_PAGE;
			if (presentBox.Count % MAX_PRESENTBOX_EACH_PAGE > 0)
			{
				presentBoxMaxPage++;
			}
			// Pulls the current page back when the list has shrunk, for example after claiming. An
			// empty box makes both values 0.
			if (presentBoxCurrentPage > presentBoxMaxPage)
			{
				presentBoxCurrentPage = presentBoxMaxPage;
			}
			maxPageTxt.GetComponent<Text>().text = presentBoxMaxPage.ToString();
		}
		setPresentDataToPage();
	}

	/// <summary>
	/// Finds its labels and buttons with GameObject.Find, which only sees active objects, so it
	/// must run after Present_Panel is active.
	/// </summary>
	private void ShowPresentPage()
	{
		GameObject.Find("PresentListScrollView").GetComponent<RectTransform>();
		initPresentDataToPage();
		GameObject beforeBtn = GameObject.Find("BeforeBtn");
		if (beforeBtn != null)
		{
			// Listeners are removed before adding because ShowPresentPage runs again after every
			// fetch, and each extra handler would change the page again on a single click.
			beforeBtn.GetComponent<Button>().onClick.RemoveAllListeners();
			beforeBtn.GetComponent<Button>().onClick.AddListener(delegate
			{
				GameManager.playSe("se00", "1");
				// The sound plays even on the first or last page, where the page number does not
				// change.
				if (presentBoxCurrentPage > 1)
				{
					presentBoxCurrentPage--;
					setPresentDataToPage();
				}
			});
		}
		GameObject nextBtn = GameObject.Find("NextBtn");
		if (nextBtn != null)
		{
			nextBtn.GetComponent<Button>().onClick.RemoveAllListeners();
			nextBtn.GetComponent<Button>().onClick.AddListener(delegate
			{
				GameManager.playSe("se00", "1");
				if (presentBoxCurrentPage < presentBoxMaxPage)
				{
					presentBoxCurrentPage++;
					setPresentDataToPage();
				}
			});
		}
	}

	private IEnumerator InitPresentPage()
	{
		// CountOn picks one of three entry modes. With 1, panels switch at once, then the box is
		// fetched and shown. With -1, the screen goes black instantly, panels switch, the box is
		// fetched and shown, and it fades in over a second. Any other value fetches first, then
		// does an instant black-out, switch and instant fade-in; the last two modes clear
		// resultBackContents when the fade-in completes.
		if (CountOn == 1)
		{
			BG_Panel.SetActive(value: true);
			Main_Panel.SetActive(value: true);
			MainBody_Panel.SetActive(value: true);
			MainHeader_Panel.SetActive(value: true);
			MainFooter_Panel.SetActive(value: true);
			MenuFooter_Panel.SetActive(value: true);
			DBMenu_Panel.SetActive(value: true);
			DBList_Panel.SetActive(value: true);
			Achievement_Panel.SetActive(value: false);
			Present_Panel.SetActive(value: true);
			PresentBace_Panel.SetActive(value: true);
			Present_Dialog.SetActive(value: false);
			Notification_Panel.SetActive(value: false);
			Savior_Panel.SetActive(value: false);
			Equipment_Panel.SetActive(value: false);
			Item_Panel.SetActive(value: false);
			Possession_Panel.SetActive(value: false);
			Memorial_Panel.SetActive(value: false);
			SupportMenu_Panel.SetActive(value: false);
			User_Panel.SetActive(value: false);
			Friend_Panel.SetActive(value: false);
			Credit_Panel.SetActive(value: false);
			Agreement_Panel.SetActive(value: false);
			Help_Panel.SetActive(value: false);
			Support_Panel.SetActive(value: false);
			if (TransferGuid_Panel != null)
			{
				TransferGuid_Panel.SetActive(value: false);
			}
			PrivacyPolicy_Panel.SetActive(value: false);
			SortDialog_Panel.SetActive(value: false);
			Dialog_Panel.SetActive(value: false);
			// CountOn is reset here and in the -1 branch; the final branch leaves it as it was.
			CountOn = 0;
			yield return StartCoroutine(GetPresentBox());
			ShowPresentPage();
		}
		else if (CountOn == -1)
		{
			ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
			fadeManager.FadeOut(0f, Color.black, delegate
			{
				BG_Panel.SetActive(value: true);
				Main_Panel.SetActive(value: true);
				MainBody_Panel.SetActive(value: true);
				MainHeader_Panel.SetActive(value: true);
				MainFooter_Panel.SetActive(value: true);
				MenuFooter_Panel.SetActive(value: true);
				DBMenu_Panel.SetActive(value: true);
				DBList_Panel.SetActive(value: true);
				Achievement_Panel.SetActive(value: false);
				Present_Panel.SetActive(value: true);
				PresentBace_Panel.SetActive(value: true);
				Present_Dialog.SetActive(value: false);
				Notification_Panel.SetActive(value: false);
				Savior_Panel.SetActive(value: false);
				Equipment_Panel.SetActive(value: false);
				Item_Panel.SetActive(value: false);
				Possession_Panel.SetActive(value: false);
				Memorial_Panel.SetActive(value: false);
				SupportMenu_Panel.SetActive(value: false);
				User_Panel.SetActive(value: false);
				Friend_Panel.SetActive(value: false);
				Credit_Panel.SetActive(value: false);
				Agreement_Panel.SetActive(value: false);
				Help_Panel.SetActive(value: false);
				Support_Panel.SetActive(value: false);
				if (TransferGuid_Panel != null)
				{
					TransferGuid_Panel.SetActive(value: false);
				}
				PrivacyPolicy_Panel.SetActive(value: false);
				SortDialog_Panel.SetActive(value: false);
				Dialog_Panel.SetActive(value: false);
				CountOn = 0;
			});
			yield return StartCoroutine(GetPresentBox());
			ShowPresentPage();
			fadeManager.FadeIn(1f, Color.black, delegate
			{
				resultBackContents = string.Empty;
			});
		}
		else
		{
			ScreenFadeManager fadeManager = ScreenFadeManager.Instance;
			// In this branch the fetch comes before any panel change, and ShowPresentPage runs
			// inside the fade callback after the panels are active.
			yield return StartCoroutine(GetPresentBox());
			fadeManager.FadeOut(0f, Color.black, delegate
			{
				BG_Panel.SetActive(value: true);
				Main_Panel.SetActive(value: true);
				MainBody_Panel.SetActive(value: true);
				MainHeader_Panel.SetActive(value: true);
				MainFooter_Panel.SetActive(value: true);
				MenuFooter_Panel.SetActive(value: true);
				DBMenu_Panel.SetActive(value: true);
				DBList_Panel.SetActive(value: true);
				Achievement_Panel.SetActive(value: false);
				Present_Panel.SetActive(value: true);
				PresentBace_Panel.SetActive(value: true);
				Present_Dialog.SetActive(value: false);
				Notification_Panel.SetActive(value: false);
				Savior_Panel.SetActive(value: false);
				Equipment_Panel.SetActive(value: false);
				Item_Panel.SetActive(value: false);
				Possession_Panel.SetActive(value: false);
				Memorial_Panel.SetActive(value: false);
				SupportMenu_Panel.SetActive(value: false);
				User_Panel.SetActive(value: false);
				Friend_Panel.SetActive(value: false);
				Credit_Panel.SetActive(value: false);
				Agreement_Panel.SetActive(value: false);
				Help_Panel.SetActive(value: false);
				Support_Panel.SetActive(value: false);
				if (TransferGuid_Panel != null)
				{
					TransferGuid_Panel.SetActive(value: false);
				}
				PrivacyPolicy_Panel.SetActive(value: false);
				SortDialog_Panel.SetActive(value: false);
				Dialog_Panel.SetActive(value: false);
				ShowPresentPage();
				fadeManager.FadeIn(0f, Color.black, delegate
				{
					resultBackContents = string.Empty;
				});
			});
		}
		yield return null;
	}

	/// <summary>
	/// Downloads the box, then reads the local rows with expire != 0 in descending id order.
	/// </summary>
	public IEnumerator GetPresentBox()
	{
		GameObject obj = GameManager.ShowConnecting(is_show: true, isForceClose: true);
		Connecting con = obj.GetComponent<Connecting>();
		bool updateMaster = false;
		yield return StartCoroutine(con.DlApi("get_presentbox", null, delegate(bool r)
		{
			updateMaster = r;
		}));
		GameManager.ShowConnecting(is_show: false, isForceClose: true);
		presentBox = GameManager.GetSql("get_presentbox", "expire != 0", "order by id desc", 0, 0);
		if (presentBox == null || (presentBox != null && presentBox.Count == 0))
		{
			ErrorDialog2 dlg = GameManager.ErrorDialog(base.transform);
			yield return StartCoroutine(dlg.Show("受け取れるプレゼントはありません", "閉じる", null, null, null));
			ReceiveDialogEndPage();
		}
		else
		{
			// Trims from the end down to present_max_num, so with descending ids the lowest ids
			// are dropped: 120 rows and a limit of 100 keep the 100 highest ids.
			while (presentBox.Count > GameManager.present_max_num)
			{
				presentBox.RemoveAt(presentBox.Count - 1);
			}
			// Resets paging; presentBoxMaxPage is worked out again by initPresentDataToPage.
			presentBoxCurrentPage = 1;
			presentBoxMaxPage = 0;
		}
	}

	/// <summary>
	/// CountOn 1 makes the switch happen behind a one-second fade, and any other value switches at
	/// once. Both paths leave CountOn at 3, so calling again from here does not fade.
	/// </summary>
	public void SupportMenuPage()
	{
		GameManager.SetBack(DBMenuPage);
		if (CountOn == 1)
		{
			ScreenFadeManager instance = ScreenFadeManager.Instance;
			instance.FadeOut(1f, Color.black, delegate
			{
				BG_Panel.SetActive(value: true);
				Main_Panel.SetActive(value: true);
				MainBody_Panel.SetActive(value: true);
				MainHeader_Panel.SetActive(value: true);
				MainFooter_Panel.SetActive(value: true);
				MenuFooter_Panel.SetActive(value: true);
				DBMenu_Panel.SetActive(value: false);
				Achievement_Panel.SetActive(value: false);
				Present_Panel.SetActive(value: false);
				Notification_Panel.SetActive(value: false);
				Savior_Panel.SetActive(value: false);
				Equipment_Panel.SetActive(value: false);
				Item_Panel.SetActive(value: false);
				Possession_Panel.SetActive(value: false);
				SupportMenu_Panel.SetActive(value: true);
				User_Panel.SetActive(value: false);
				Friend_Panel.SetActive(value: false);
				Credit_Panel.SetActive(value: false);
				Agreement_Panel.SetActive(value: false);
				Help_Panel.SetActive(value: false);
				Support_Panel.SetActive(value: false);
				if (TransferGuid_Panel != null)
				{
					TransferGuid_Panel.SetActive(value: false);
				}
				PrivacyPolicy_Panel.SetActive(value: false);
				SortDialog_Panel.SetActive(value: false);
				Dialog_Panel.SetActive(value: false);
				CountOn = 3;
				instance.FadeIn(1f, Color.black, delegate
				{
				});
			});
			return;
		}
		BG_Panel.SetActive(value: true);
		Main_Panel.SetActive(value: true);
		MainBody_Panel.SetActive(value: true);
		MainHeader_Panel.SetActive(value: true);
		MainFooter_Panel.SetActive(value: true);
		MenuFooter_Panel.SetActive(value: true);
		DBMenu_Panel.SetActive(value: false);
		Achievement_Panel.SetActive(value: false);
		Present_Panel.SetActive(value: false);
		Notification_Panel.SetActive(value: false);
		Savior_Panel.SetActive(value: false);
		Equipment_Panel.SetActive(value: false);
		Item_Panel.SetActive(value: false);
		Possession_Panel.SetActive(value: false);
		SupportMenu_Panel.SetActive(value: true);
		User_Panel.SetActive(value: false);
		Friend_Panel.SetActive(value: false);
		Credit_Panel.SetActive(value: false);
		Agreement_Panel.SetActive(value: false);
		Help_Panel.SetActive(value: false);
		Support_Panel.SetActive(value: false);
		if (TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(value: false);
		}
		PrivacyPolicy_Panel.SetActive(value: false);
		SortDialog_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		CountOn = 3;
	}

	/// <summary>
	/// Same CountOn rule as SupportMenuPage. Inside User_Panel only UserMenu_Panel is shown; the
	/// info, setting, transfer and confirmation views are hidden.
	/// </summary>
	public void UserMenuPage()
	{
		GameManager.SetBack(DBMenuPage);
		if (CountOn == 1)
		{
			ScreenFadeManager instance = ScreenFadeManager.Instance;
			instance.FadeOut(1f, Color.black, delegate
			{
				BG_Panel.SetActive(value: true);
				Main_Panel.SetActive(value: true);
				MainBody_Panel.SetActive(value: true);
				MainHeader_Panel.SetActive(value: true);
				MainFooter_Panel.SetActive(value: true);
				MenuFooter_Panel.SetActive(value: true);
				DBMenu_Panel.SetActive(value: false);
				Achievement_Panel.SetActive(value: false);
				Present_Panel.SetActive(value: false);
				Notification_Panel.SetActive(value: false);
				Savior_Panel.SetActive(value: false);
				Equipment_Panel.SetActive(value: false);
				Item_Panel.SetActive(value: false);
				Possession_Panel.SetActive(value: false);
				SupportMenu_Panel.SetActive(value: false);
				User_Panel.SetActive(value: true);
				UserMenu_Panel.SetActive(value: true);
				InfoView_Panel.SetActive(value: false);
				Setting_Panel.SetActive(value: false);
				Transfer_Panel.SetActive(value: false);
				Confirmation_Panel.SetActive(value: false);
				Friend_Panel.SetActive(value: false);
				Credit_Panel.SetActive(value: false);
				Agreement_Panel.SetActive(value: false);
				Help_Panel.SetActive(value: false);
				Support_Panel.SetActive(value: false);
				if (TransferGuid_Panel != null)
				{
					TransferGuid_Panel.SetActive(value: false);
				}
				PrivacyPolicy_Panel.SetActive(value: false);
				SortDialog_Panel.SetActive(value: false);
				Dialog_Panel.SetActive(value: false);
				CountOn = 3;
				instance.FadeIn(1f, Color.black, delegate
				{
				});
			});
			return;
		}
		BG_Panel.SetActive(value: true);
		Main_Panel.SetActive(value: true);
		MainBody_Panel.SetActive(value: true);
		MainHeader_Panel.SetActive(value: true);
		MainFooter_Panel.SetActive(value: true);
		MenuFooter_Panel.SetActive(value: true);
		DBMenu_Panel.SetActive(value: false);
		Achievement_Panel.SetActive(value: false);
		Present_Panel.SetActive(value: false);
		Notification_Panel.SetActive(value: false);
		Savior_Panel.SetActive(value: false);
		Equipment_Panel.SetActive(value: false);
		Item_Panel.SetActive(value: false);
		Possession_Panel.SetActive(value: false);
		SupportMenu_Panel.SetActive(value: false);
		User_Panel.SetActive(value: true);
		UserMenu_Panel.SetActive(value: true);
		InfoView_Panel.SetActive(value: false);
		Setting_Panel.SetActive(value: false);
		Transfer_Panel.SetActive(value: false);
		Confirmation_Panel.SetActive(value: false);
		Friend_Panel.SetActive(value: false);
		Credit_Panel.SetActive(value: false);
		Agreement_Panel.SetActive(value: false);
		Help_Panel.SetActive(value: false);
		Support_Panel.SetActive(value: false);
		if (TransferGuid_Panel != null)
		{
			TransferGuid_Panel.SetActive(value: false);
		}
		PrivacyPolicy_Panel.SetActive(value: false);
		SortDialog_Panel.SetActive(value: false);
		Dialog_Panel.SetActive(value: false);
		CountOn = 3;
	}
}
