/*
 * Starts a one-second fade to black and, when it completes, asks a page-switching component on
 * SelectPage to show a page. Each public method chooses the component type (ChangeMain,
 * ChangeMyRoom, ChangeQuest or ChangeRizarudo) and the page method to call. SelectPage must be set
 * and must carry that component; otherwise the callback only logs a warning and the page stays as
 * it was. Nothing in this file fades the screen back in.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour {

	/// <summary>
	/// Read inside each fade callback, not when the button is pressed, so it can still change while
	/// the fade runs.
	/// </summary>
	public GameObject SelectPage;
	public static string FadeMode;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void FadeOut_MyPage()
	{

		// GetComponent runs in the callback, so a missing component is only noticed once the
		// screen is already black.
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
			{
				// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMain c = SelectPage.GetComponent<ChangeMain>();
				if (c != null) {
					c.MyPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	/// <summary>
	/// Only checks for ChangeRizarudo and logs a warning when it is missing; no page method is
	/// called.
	/// </summary>
	public void FadeOut_RizarudoPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeRizarudo c = SelectPage.GetComponent<ChangeRizarudo>();
				if (c != null) {
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	/// <summary>
	/// ChangeMyRoom serves the party, evolution, level-up, community, my-room and savior pages, so
	/// SelectPage must hold that component for all of them.
	/// </summary>
	public void FadeOut_PartyMemberPage()
	{

		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
			{
				// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMyRoom c = SelectPage.GetComponent<ChangeMyRoom>();
				if (c != null) {
					c.PartyMemberPage1();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_EvolutionUpPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMyRoom c = SelectPage.GetComponent<ChangeMyRoom>();
				if (c != null) {
					c.SaviorEvolutionUpPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_LevelUpPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMyRoom c = SelectPage.GetComponent<ChangeMyRoom>();
				if (c != null) {
					c.SaviorLevelUpPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_CommunityPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMyRoom c = SelectPage.GetComponent<ChangeMyRoom>();
				if (c != null) {
					c.SaviorCommunityPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_MyRoomPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMyRoom c = SelectPage.GetComponent<ChangeMyRoom>();
				if (c != null) {
					c.MyRoomPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_QuestPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeQuest c = SelectPage.GetComponent<ChangeQuest>();
				if (c != null) {
					c.QuestPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	/// <summary>
	/// Calls the same QuestPage as FadeOut_QuestPage, so both buttons end on the same page.
	/// </summary>
	public void FadeOut_QuestSortiePage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeQuest c = SelectPage.GetComponent<ChangeQuest>();
				if (c != null) {
					c.QuestPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_QuestArenaPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeQuest c = SelectPage.GetComponent<ChangeQuest>();
				if (c != null) {
					c.QuestArenaPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	public void FadeOut_QuestGuildPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeQuest c = SelectPage.GetComponent<ChangeQuest>();
				if (c != null) {
					c.QuestGuildPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}
	
	public void FadeOut_MyRoomSaviorPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMyRoom c = SelectPage.GetComponent<ChangeMyRoom>();
				if (c != null) {
					c.SaviorPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	/// <summary>
	/// Like MyPage, this goes through ChangeMain, so SelectPage needs ChangeMain for both.
	/// </summary>
	public void FadeOut_MinePage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeMain c = SelectPage.GetComponent<ChangeMain>();
				if (c != null) {
					c.MinePage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

	/// <summary>
	/// Opens ChangeQuest's battle party selection page.
	/// </summary>
	public void FadeOut_QuestConfirmationPage()
	{
		
		ScreenFadeManager.Instance.FadeOut(1, Color.black, () =>
		                                   {
			// フェードアウトに指定した秒数かかり、フェードアウトを完了すると、引数で指定したコールバックが呼ばれます。
				ChangeQuest c = SelectPage.GetComponent<ChangeQuest>();
				if (c != null) {
					c.BattlePartySelectPage();
				} else {
					Debug.LogWarning("set Script!");
				}
			}
		);
	}

}
