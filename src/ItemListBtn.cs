using UnityEngine;


using UnityEngine.UI;

public class ItemListBtn : MonoBehaviour {

	private ItemListPanel frame;
	private int itid;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(ItemListPanel frame, int id)
	{
		this.frame = frame;
		itid = id;
	}

	public void OnButtonTap()
	{
		if(frame != null)
		{
			frame.OnBtnTap (itid);
		}
	}
}
