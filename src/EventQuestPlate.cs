/*
 * Stores one event cell's stage id and detail callback through Init; a tap plays a sound, then
 * calls the callback with that id.
 */
using UnityEngine;

public class EventQuestPlate : MonoBehaviour {
	private int id;
	System.Action<int> detail;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	
	public void Init(System.Action<int> detail, int id )
	{
		this.detail = detail;
		this.id = id;
	}
	
	public void OnTapDetail()
	{
		GameManager.playSe( "se00" , "1" );
		detail (id);
	}
}
