/*
 * Caches five story-screen panels by name in Start, then shows or hides them as its methods are
 * called. The error dialog starts hidden and is opened or closed on its own, while StoryPage
 * restores the layout Start set up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeStory : MonoBehaviour
{
    GameObject BG_Panel;
    GameObject Main_Panel;
    GameObject MainBody_Panel;
    GameObject Story_Panel;
    GameObject ErorrDialog_Panel;

    // Use this for initialization
    void Start()
    {
        // GameObject.Find returns only active objects, so all five panels, including the error
        // dialog, must be active when the scene loads. Otherwise a field stays null and the
        // SetActive calls below throw.
        BG_Panel = GameObject.Find("BGPanel");
        Main_Panel = GameObject.Find("MainPanel");
        MainBody_Panel = GameObject.Find("MainBodyPanel");
        Story_Panel = GameObject.Find("StoryPanel");
        ErorrDialog_Panel = GameObject.Find("ErorrDialogPanel");
        BG_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        Story_Panel.SetActive(true);
        // The error dialog is hidden only after it has been found, because Find would miss it once
        // it is inactive.
        ErorrDialog_Panel.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Restores the same layout Start sets up: every panel visible except the error dialog.
    /// </summary>
    public void StoryPage()
    {
        BG_Panel.SetActive(true);
        MainBody_Panel.SetActive(true);
        Main_Panel.SetActive(true);
        Story_Panel.SetActive(true);
        ErorrDialog_Panel.SetActive(false);
    }

    public void StoryPage1()
    {
        Story_Panel.SetActive(true);
    }

    /// <summary>
    /// Only the error dialog's state changes, so the story panels stay as they were underneath it.
    /// </summary>
    public void ErorrDialogPage()
    {
        ErorrDialog_Panel.SetActive(true);
    }

    public void ErorrDialogEndPage()
    {
        ErorrDialog_Panel.SetActive(false);
    }
}
