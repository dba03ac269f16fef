// The scene table's older pages, reached only through FadeManager or not at all: MyRoom (ChangeMyRoom with the return
// routes of SelectReturn), the battle page mock ChangeBattle (the code names no scene for it: SelectReturn's "Battle" is
// the battle scene, so its entry is named after the class; Player takes the flicks) and Experiment's test routines.
// Their panels are found by name on first use; their buttons call the page methods (typed as `send Canvas METHOD`).
using UnityEngine;

public static partial class Scenes
{
	static void MyRoom()
	{
		GameObject canvas = Canvas("MainHeaderPanel");
		Link(canvas.AddComponent<ChangeMyRoom>(), "SaviorPictureBookPage1Name").SelectScripts = canvas;
		canvas.AddComponent<SelectReturn>().SelectScript = canvas;
		canvas.SetActive(true);
	}

	static void ChangeBattle()
	{
		GameObject canvas = Canvas(null, false);
		canvas.AddComponent<ChangeBattle>().SelectScripts = canvas;
		Add("Player").AddComponent<Player>().CScript = canvas;
		canvas.SetActive(true);
	}

	static void Experiment()
	{
		GameObject canvas = Canvas(null, false);
		Tap("ExperimentBtn", canvas.transform, canvas.AddComponent<Experiment>().ExperimentBtn);
		canvas.SetActive(true);
	}
}
