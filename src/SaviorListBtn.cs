/*
 * Relays the press, tap and drag events of one list button to its ListPanelIcon with the id given
 * in Init, and Update turns a press held for half a second, without release or drag, into one
 * long-tap call.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaviorListBtn : MonoBehaviour
{
    private float btndown = 0;
    private ListPanelIcon frame = null;
    private int sid = 0;
    private readonly float longtap = 0.5f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // btndown of 0 means no pending press, and clearing it here makes the long tap fire once
        // per press.
        if (btndown > 0 && Time.time - btndown >= longtap) {
            btndown = 0;
            frame.OnBtnLong(sid);
        }
    }

    public void Init(ListPanelIcon frame, int id)
    {
        this.frame = frame;
        this.sid = id;
    }

    public void OnButtonTap()
    {
        if (frame != null) frame.OnBtnTap(sid);
    }

    public void OnButtonDown()
    {
        if (frame != null) {
            btndown = Time.time;
            frame.OnBtnDown(sid);
        }
    }

    public void OnButtonUp()
    {
        btndown = 0;
    }

    public void OnButtonDrag()
    {
        if (frame != null) {
            btndown = 0;
            frame.OnBtnDrag(sid);
        }
    }
}
