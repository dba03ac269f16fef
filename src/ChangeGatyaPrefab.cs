/*
 * Forwards button presses from prefab instances to the ChangeGatya component on the scene object
 * named "Canvas", so the prefabs need no stored reference to it. Each call looks the Canvas up
 * again, and only the savior page methods play a sound effect first.
 */
using UnityEngine;

public class  ChangeGatyaPrefab : OHBehaviour
{
	public ChangeGatyaPrefab()
	{
	}

	public void GatyaSaviorPage()
	 {
		GameManager.playSe();
		GameObject obj = GameObject.Find("Canvas");
		ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
		cGatya.GatyaSaviorPage();
	 }

	public void FreePanelPage()
	{
		GameObject obj = GameObject.Find("Canvas");
		ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
		cGatya.FreePanelPage();
	}

	public void FreePanelPage2()
	{
		GameObject obj = GameObject.Find("Canvas");
		ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
		cGatya.FreePanelPage2();
	}

	public void FreeDetailPage()
	{
		GameObject obj = GameObject.Find("Canvas");
		ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
		cGatya.FreeDetailPage();
	}

	/// <summary>
	/// The index is passed through unchanged, so its valid range is whatever
	/// ChangeGatya.SaviorDetailsPage accepts.
	/// </summary>
	public void SaviorDetailsPage(int index)
	 {
		GameManager.playSe();
		GameObject obj = GameObject.Find("Canvas");
		ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
		cGatya.SaviorDetailsPage(index);
	 }

	public void GatyaAccessoryPage()
	{
	  GameObject obj = GameObject.Find("Canvas");
	  ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
	  cGatya.GatyaAccessoryPage();
	}
	public void ItemDetailPage(int index)
	{
		GameObject obj = GameObject.Find("Canvas");
		ChangeGatya cGatya = obj.GetComponent<ChangeGatya>();
		cGatya.ItemDetailPage(index);
	}
}
