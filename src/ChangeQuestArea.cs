/*
 * Forwards area-selection and training-button events to the ChangeQuest component under the
 * scene's "Canvas" object.
 */
using UnityEngine;

public class ChangeQuestArea : MonoBehaviour {

	public void OnSelArea( int num )
	{
		GameObject root = GameObject.Find("Canvas");
		if( root == null )
			return;
		ChangeQuest changeQuest = root.GetComponentInChildren<ChangeQuest>();
		if( changeQuest == null )
			return;
		changeQuest.OnSelArea(num);
	}

	public void TrainingBtnTap()
	{
		// Unlike OnSelArea, looks only on Canvas itself, not its children.
		var changeQuest = GameObject.Find("Canvas").GetComponent<ChangeQuest>();
		changeQuest.TowerEventPage();
	}

}
