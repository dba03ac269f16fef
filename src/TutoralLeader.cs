/*
 * Switches between three leader tutorial pages and a confirmation dialog by toggling scene objects
 * found by name. Each page method plays the same sound, shows one page and hides the dialog panel.
 * The dialog methods add or remove the dialog without changing the page.
 */
using UnityEngine;

public class TutoralLeader : MonoBehaviour 
{
    private GameObject Leader_Panel1;
    private GameObject Leader_Panel2;
    private GameObject Leader_Panel3;
    private GameObject Dialog_Panel;
    private GameObject Confirmation_Dialog;

    void Start () 
    {
        // GameObject.Find returns only active objects, so all five objects must be active when the
        // scene starts; Start then hides every page but the first.
        Leader_Panel1 = GameObject.Find( "LeaderPanel 1" );
        Leader_Panel2 = GameObject.Find( "LeaderPanel 2" );
        Leader_Panel3 = GameObject.Find( "LeaderPanel 3" );
        Dialog_Panel  = GameObject.Find( "DialogPanel" );
        Confirmation_Dialog = GameObject.Find( "ConfirmationDialog" );

        Leader_Panel1.SetActive( true );
        Leader_Panel2.SetActive( false );
        Leader_Panel3.SetActive( false );
        Dialog_Panel.SetActive( false );
    }

    void Update()
    {

    }

    public void Leader1Page()
    {
        GameManager.playSe( "se00", "1" );
        Leader_Panel1.SetActive( true );
        Leader_Panel2.SetActive( false );
        Leader_Panel3.SetActive( false );
        Dialog_Panel.SetActive( false );
    }

    public void Leader2Page()
    {
        GameManager.playSe( "se00", "1" );
        Leader_Panel1.SetActive( false );
        Leader_Panel2.SetActive( true );
        Leader_Panel3.SetActive( false );
        Dialog_Panel.SetActive( false );
    }

    public void Leader3Page()
    {
        GameManager.playSe( "se00", "1" );
        Leader_Panel1.SetActive( false );
        Leader_Panel2.SetActive( false );
        Leader_Panel3.SetActive( true );
        Dialog_Panel.SetActive( false );
    }

    public void ConfirmationDialogPage()
    {
        GameManager.playSe( "se00", "1" );
        Dialog_Panel.SetActive( true );
        // The current page stays active underneath the dialog.
        Confirmation_Dialog.SetActive( true );
    }

    public void ConfirmationDialogEndPage()
    {
        GameManager.playSe( "se00", "1" );
        Dialog_Panel.SetActive( false );
        Confirmation_Dialog.SetActive( false );
    }
}
