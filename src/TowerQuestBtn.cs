/*
 * Handles a tap on one quest node of the tower event list. It shows that quest's details through
 * the panel, restores the sprite of the previously selected node, highlights this node, and
 * enables the start button only when the node is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerQuestBtn : MonoBehaviour 
{
	private TowerEventPanel 	frame;
	private int 				btnId;

	[SerializeField] private Text 	questNumberTxt;
	[SerializeField] private Image 	itemBaseImg;
	[SerializeField] private Image 	lockImg;
	[SerializeField] private Sprite onNode;
	[SerializeField] private Sprite nomalNode;
	[SerializeField] private Sprite noNode;

	public void Init( TowerEventPanel frame, int id )
	{
		this.frame 				= frame;
		btnId 					= id;

		questNumberTxt.text 	= ( id + 1 ).ToString();
	}

	// ボタンタッチ処理
	public void OnButtonTap()
	{
		if ( frame != null )
		{
			frame.ChangeDetail( btnId );

			Text onTxt  = frame.startButton.transform.FindChild( "OnText" ).GetComponent<Text>();
			Text offTxt = frame.startButton.transform.FindChild( "OffText" ).GetComponent<Text>();

			// frame.selectNode must already be set. The old node goes back to the normal sprite,
			// or to noNode when it is locked.
			if( ! frame.selectNode.transform.FindChild( "LockImg" ).GetComponent<Image>().gameObject.activeSelf )
			{
				frame.selectNode.transform.FindChild( "ItemBaseImg" ).GetComponent<Image>().sprite 		= nomalNode;
			}
			else
			{
				frame.selectNode.transform.FindChild( "ItemBaseImg" ).GetComponent<Image>().sprite 		= noNode;
			}
			
			if( ! lockImg.gameObject.activeSelf )
			{
				itemBaseImg.sprite 			= onNode;
				
				frame.startButton.interactable = true;
				onTxt.GetComponent<Outline>().gameObject.SetActive( true );
				offTxt.GetComponent<Outline>().gameObject.SetActive( false );
			}
			else
			{
				itemBaseImg.sprite 			= onNode;

				frame.startButton.interactable = false;
				onTxt.GetComponent<Outline>().gameObject.SetActive( false );
				offTxt.GetComponent<Outline>().gameObject.SetActive( true );
			}

			// This component sits on the node's ClickImg child, so its parent is the node
			// RectTransform, the same object OnCreateButton stores.
			frame.selectNode 				= ( RectTransform )transform.parent ;
		}
	}
}
