/*
 * Live2D model for the current user's savior. Awake registers the model with LAppLive2DManager,
 * looks up the savior and its class from GameManager.user_savior_id, and loads the model files
 * from a directory built from them. The other methods forward pose, expression and idle queries to
 * that model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CommLive2d : LAppModelProxy
{
	private int savior;
	private int rarity;

	void Awake()
	{
		print("savior CommLive2d:Awake");
		model = new LAppModel(this);
		LAppLive2DManager.Instance.AddModel(this);

		// Only the first row is used, so the query must return at least one. Both ids are made
		// zero-based before filling COM_CH_DIR: savior_id 3 and class 2 give savior 2 and rarity
		// 1.
		List<Hashtable> result = GameManager.GetSql("get_savior","user_savior_id = " + GameManager.user_savior_id);
		savior = (int)result[0]["savior_id"]-1;
		rarity = (int)result[0]["class"]-1;
		print("savior CommLive2d:Awake:user_savior_id=" + GameManager.user_savior_id + ":savior=" + savior);
		string fn = OHDefines.COM_CH_FILE;
		string dr = GameManager.datapath + string.Format(OHDefines.COM_CH_DIR, savior, rarity);
		path = dr + fn;
		print("savior CommLive2d:dir=" + dr + ":fn=" + fn);
		Debug.Log("Load " + dr + "  filename:" + fn);
		model.LoadFromStreamingAssets(dr, fn);
    }

	public  int GetRarity(){
		return rarity;
	}

	public void   SetPose(int pose)
	{
		model.SetPose(pose);

	}
	public  void   SetExpression(string face)
	{
		model.SetExpression(face);
	}

	public bool  IsIdle()
	{
		return model.IsIdle();
	}

}
