/*
 * Handles the back action. OnBack shows the connecting overlay, waits for the tap sound and
 * unloads unused assets. Only when GameManager.isBack is set does it go back, choosing a
 * registered callback first, then a configured scene with an optional API argument, and otherwise
 * OnBackExec, which navigates using GameManager.backstack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackStack : MonoBehaviour {
	[System.NonSerialized]
	public System.Action<GameObject> callback;
	[System.NonSerialized]
	public string scenename;
	[System.NonSerialized]
	public string sceneapi;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setCallback(System.Action<GameObject> callback) {
		this.callback = callback;
	}

	public void OnBack() {
		this.StartCoroutine(OnBackCo());
	}

	IEnumerator OnBackCo() {
		GameManager.ShowConnecting(true);
		yield return StartCoroutine(GameManager.WaitTapSe());
        print("savior BackStack.OnBack");

        yield return Resources.UnloadUnusedAssets();

		GameManager.ShowConnecting(false);
		if(GameManager.isBack) {
			if(callback != null)
				callback(gameObject);
			else if(scenename != null) {
                if (sceneapi == null)
					LoadingLevel.Execution(scenename);
				else
					LoadingLevel.Execution(scenename, new string[]{sceneapi});
			} else
				OnBackExec();
		}
	}

	public void OnBackExec() {
        print("savior BackStack.OnBackExec");
		int count = GameManager.backstack.Count;
		// An empty back stack always returns to Main.
		if(count == 0)
		{
			LoadingLevel.Execution("Main");
		}else
		{
			string scene = (string)GameManager.backstack[count-1]["scene"];
			// Mode 0 entries stay on the stack when they name a scene: the entry is flagged notop
			// and its scene is reloaded. An entry with no scene is popped and its method invoked.
			if((int)GameManager.backstack[count-1]["mode"] == 0)
			{
				if(scene == null)
				{
					System.Action method=(System.Action)GameManager.backstack[count-1]["method"];
					GameManager.backstack.RemoveAt(count-1);
					method();
				}else
				{
					GameManager.backstack[count-1]["notop"] = 1;
					// Only the DataBase scene gets the extra "get_savior_dictionary" argument.
					LoadingLevel.Execution(scene,scene.Equals("DataBase") ? "get_savior_dictionary" : null);
				}
			}else
			{
				// Other modes pop the top entry first; if it was the only one, Main is loaded.
				GameManager.backstack.RemoveAt(count-1);
				if(count == 1)
				{
					LoadingLevel.Execution("Main");
				}else
				{
					if(scene == null)
					{
						System.Action method=(System.Action)GameManager.backstack[count-2]["method"];
						GameManager.backstack.RemoveAt(count-2);
						method();
					}else
					{
						// Walks down from the entry under the old top and loads the first scene
						// that differs from the popped one. Example: popped "S", entry count-2 has
						// no scene, entry count-3 has "T", so count-2 is flagged notop and T
						// loads. If count-2 itself holds the different scene, it is removed
						// instead.
						for (int i = count - 2; i >= 0; i--)
						{
							if (GameManager.backstack[i]["scene"] != null)
							{
								if (scene.Equals((string)GameManager.backstack[i]["scene"]))
								{
									break;
								}
								else
								{
									scene = (string)GameManager.backstack[i]["scene"];
									if (i != count - 2)
									{
										GameManager.backstack[count - 2]["notop"] = 1;
									}
									else {
										GameManager.backstack.RemoveAt(count - 2);
									}
									LoadingLevel.Execution(scene, scene.Equals("DataBase") ? "get_savior_dictionary" : null);
									return;
								}
							}
						}
						// Reached when a matching scene is found first or no lower entry names a
						// scene; the entry under the old top is popped and its method invoked.
						System.Action method = (System.Action)GameManager.backstack[count - 2]["method"];
						GameManager.backstack.RemoveAt(count - 2);
						method();
					}
				}
			}
		}
	}
}
