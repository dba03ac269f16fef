// Stand-in for the Live2D sample layer (LAppModelProxy, LAppModel, LAppLive2DManager) that draws the story scenes'
// characters. No model file is read and nothing is drawn: a model keeps its pose and expression, and a motion started
// by SetPose ends after a few frames of game time, after which IsIdle() is true.
using System.Collections.Generic;
using UnityEngine;

public class LAppModelProxy : MonoBehaviour
{
	public LAppModel model;
	public string path;
}

public class LAppModel
{
	const int MotionFrames = 5;	// 一つのモーションが続くフレーム数

	readonly LAppModelProxy proxy;
	string dir, file, expression;
	int pose = -1;
	int motionEndFrame;

	public LAppModel(LAppModelProxy proxy)
	{
		this.proxy = proxy;
	}

	// モデル (dir + file) を読み込む: 描画しないので場所を覚えるだけ
	public void LoadFromStreamingAssets(string dir, string file)
	{
		this.dir = dir;
		this.file = file;
		motionEndFrame = Time.frameCount;
	}

	// ポーズのモーションを始める (負の値は待機に戻す)
	public void SetPose(int pose)
	{
		this.pose = pose;
		motionEndFrame = pose < 0 ? Time.frameCount : Time.frameCount + MotionFrames;
	}

	public void SetExpression(string expression)
	{
		this.expression = expression;
	}

	// モーションが終わっていれば true
	public bool IsIdle()
	{
		return Time.frameCount >= motionEndFrame;
	}
}

public class LAppLive2DManager
{
	static LAppLive2DManager instance;
	public static LAppLive2DManager Instance { get { return instance ?? (instance = new LAppLive2DManager()); } }

	readonly List<LAppModelProxy> models = new List<LAppModelProxy>();

	public void AddModel(LAppModelProxy model)
	{
		models.RemoveAll(m => m == null);
		models.Add(model);
	}
}
