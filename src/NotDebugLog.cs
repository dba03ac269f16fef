/*
 * Turns off Debug.logger output in Awake, so later Debug and print output is suppressed.
 */
using UnityEngine;

public class NotDebugLog : MonoBehaviour
{
	void Awake () {
		Debug.logger.logEnabled = false;
	}

	void Start ()
	{
	}

	void Update ()
	{	
	}
}
