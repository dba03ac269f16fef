/*
 * Forwards stage-selection and training-button events to the ChangeQuest component under the
 * scene's "Canvas" object.
 */
using UnityEngine;

public class ChangeQuestStage : MonoBehaviour {

	public void OnSelStage( int num )
	{
		GameObject root = GameObject.Find("Canvas");
		if( root == null )
			return;
		ChangeQuest changeQuest = root.GetComponentInChildren<ChangeQuest>();
		if( changeQuest == null )
			return;
		changeQuest.OnSelStage(num);
	}

	public void TrainingBtnTap()
	{
		// Unlike OnSelStage, looks only on Canvas itself, not its children.
		var changeQuest = GameObject.Find("Canvas").GetComponent<ChangeQuest>();
		changeQuest.TowerEventPage();
	}

}
