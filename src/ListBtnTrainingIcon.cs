/*
 * Passes text edits from this icon's InputField to its ListPanelTrainingItem, along with the
 * icon's id and GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBtnTrainingIcon : ListBtnIcon
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// This override is empty and does not call the base, so the inherited Awake body never runs.
    /// </summary>
    protected override void Awake()
    {
    }

    public void Init(ListPanelTrainingItem frame, int id)
    {
        this.frame = frame;
        sid = id;
    }

    public void OnTextChange()
    {
        // Init must run first; until it does, frame is null and edits are only logged.
        if (this.frame != null)
        {
            ListPanelTrainingItem tempFrame = (ListPanelTrainingItem)this.frame;
            tempFrame.OnTxtChange(sid, this.gameObject.GetComponent<InputField>().text, this.gameObject);
        }
        else
        {
            Debug.Log("frame = null");
        }
    }
}
