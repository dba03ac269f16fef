/*
 * Closes a dialog by destroying the GameObject assigned to Dialog, together with all its children.
 */
using UnityEngine;

public class EndDialogBtn : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update ()
    {
    }

    [SerializeField]
    private GameObject Dialog;

    public void EndDialog()
    {
        Destroy(Dialog);
    }
}
