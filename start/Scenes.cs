// The scene table: what the engine would load from each scene file, which is not in the repository.
// Each entry makes the scene's objects and components and sets the inspector links that the code reads and never sets.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>The scene a build starts with.</summary>
	public const string First = "CheckOBB";

	static readonly Dictionary<string, Action> table = new Dictionary<string, Action>
	{
		{ "GameScene", GameScene },
	};

	/// <summary>Builds the named scene's objects; false when the table has no such scene.</summary>
	public static bool Build(string name)
	{
		// panels that only some scenes hold and that the code looks for and skips when absent (ErrorDialog2, ChangeDataBase.8)
		Engine.ProbedOnly.UnionWith(new[] { "MainTxts", "WebViewObject" });
		if (!table.TryGetValue(name, out Action build)) return false;
		build();
		return true;
	}

	static GameObject Add(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	static void GameScene()
	{
		Add("Main Camera").AddComponent<Camera>();
		GameScene scene = Add("GameScene").AddComponent<GameScene>();
		// the icon prefab the scene links
		scene.IconImag = Resources.Load<GameObject>("IconImag");
	}
}
