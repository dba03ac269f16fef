// The scene table: what the engine would load from each scene file, which is not in the repository.
// Each scene is a method of this class named as the scene ("/" written "_"); it makes the scene's objects and
// components and sets the inspector links that the code reads and never sets. Prefabs whose components and links
// the code needs are methods named "Prefab_" and the Resources path in the same way.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The scene a build starts with.</summary>
	public const string First = "CheckOBB";

	/// <summary>Hands the engine the scene and prefab tables.</summary>
	public static void Install()
	{
		UnityEngine.SceneManagement.SceneManager.sceneBuilder = Build;
		Resources.prefabBuilder = (path, template) => Find("Prefab_" + path)?.Invoke(null, new object[] { template });
		// panels that only some scenes hold and that the code looks for and skips when absent (ErrorDialog2, ChangeDataBase.ShowWebView,
		// the connecting icon of Connecting and GameManager.ShowConnecting)
		Engine.ProbedOnly.UnionWith(new[] { "MainTxts", "WebViewObject", "ConnectingPanel" });
	}

	static MethodInfo Find(string name)
	{
		return typeof(Scenes).GetMethod(name.Replace("/", "_").Replace(" ", "_"), BindingFlags.NonPublic | BindingFlags.Static);
	}

	/// <summary>Builds the named scene's objects; false when the table has no such scene.</summary>
	public static bool Build(string name)
	{
		MethodInfo build = Find(name);
		if (build == null) return false;
		build.Invoke(null, null);
		return true;
	}

	/// <summary>A new object in the scene being loaded, under parent when one is given.</summary>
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
