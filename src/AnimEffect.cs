/*
 * Stores voice parameters set by its creator and plays that voice or fixed sound effects on
 * request. Close plays a sound, invokes the optional close callback and then destroys this object.
 */
using UnityEngine;

public class AnimEffect : MonoBehaviour {

	public System.Action close;
	public int iSaviorId;
	public int iVoiceId;
	public int iResult;

	// Use this for initialization
	void Start () {
	}

	public void VoicePlay(){
		GameManager.playVoice (iSaviorId, iVoiceId, iResult, false, false);
	}

	public void SePlay(){
		GameManager.playSe ("se044","1");
	}

	public void SePlay2(){
		GameManager.playSe ("se046","1");
	}

	public void Close()
	{
			GameManager.playSe("se00", "1");
		if (close != null)
			close ();
		Destroy (gameObject);
	}
}
