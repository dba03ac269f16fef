// The start program: loads the first scene, runs frames and coroutines, and takes the player's taps as typed commands
// from standard input (see README for the commands).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ServerStandIn;

public static class Program
{
	/// <summary>The server stand-in that StartServer started, if any (the "server" command's hooks).</summary>
	static GameServer server;

	public static int Main(string[] args)
	{
		Console.OutputEncoding = new UTF8Encoding(false);
		// the game's server stand-in on this machine, unless GAME_SERVER_URL names one
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))) StartServer();
		Boot(args.Length > 0 ? args[0] : Scenes.First);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			try { Console.Write(Run(line)); }
			catch (Exception ex) { Console.WriteLine("Exception: " + ex); }
		}
		return 0;
	}

	/// <summary>
	/// Starts the server stand-in with the client's own key tables and points GAME_SERVER_URL at it; the server keeps
	/// its users in the data folder, so a second start finds the user that the first one made.
	/// </summary>
	public static GameServer StartServer()
	{
		server = new GameServer(GameManager.phpkey, GameManager.mstkey, System.IO.Path.Combine(Application.persistentDataPath, "server-state.json"));
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		return server;
	}

	/// <summary>Hands the engine the scene table and loads the first scene.</summary>
	public static void Boot(string firstScene)
	{
		Engine.Reset();
		Scenes.Install();
		SceneManager.LoadScene(firstScene);
		Engine.Frame();
	}

	/// <summary>Runs one typed command and returns what it prints.</summary>
	public static string Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "scene":
				SceneManager.LoadScene(rest);
				Engine.Frame();
				return "";
			case "frames":
				int n = int.Parse(rest);
				for (int i = 0; i < n; i++) Engine.Frame();
				return "";
			case "run":
				int frames = 0;
				do { Engine.Frame(); frames++; } while (!Engine.Settled && frames < 3000);
				return "ran " + frames + " frames\n";
			case "click":
				return Click(Lookup(rest));
			case "touch":
				// a tap on the screen where no button is (what BattleStory reads through Input)
				Engine.Touch();
				return "";
			case "send":
				string[] p = rest.Split(new[] { ' ' }, 3);
				Lookup(p[0]).SendMessage(p[1], p.Length > 2 ? p[2] : null);
				return "";
			case "scroll":
				// a drag: moves the scrolled content at PATH by X Y
				string[] d = rest.Split(' ');
				RectTransform content = (RectTransform)Lookup(d[0]).transform;
				content.anchoredPosition = content.anchoredPosition + new Vector2(float.Parse(d[1]), float.Parse(d[2]));
				return "";
			case "type":
				string[] t = rest.Split(new[] { ' ' }, 2);
				InputField field = Lookup(t[0]).GetComponent<InputField>();
				field.text = t.Length > 1 ? t[1] : "";
				field.onEndEdit.Invoke(field.text);
				return "";
			case "show":
				StringBuilder b = new StringBuilder();
				foreach (GameObject g in rest == "" ? Engine.Roots() : new[] { Lookup(rest) }) Show(g.transform, 0, b);
				return b.ToString();
			case "server":
				if (server == null) return "no server stand-in was started here\n";
				string[] a = rest.Split(' ');
				int count = a.Length > 2 ? int.Parse(a[2]) : 1;
				if (a[0] == "fail") server.FailNext(a[1], count);
				else if (a[0] == "status") server.FailNextStatus(int.Parse(a[1]), count);
				else if (a[0] == "raise") server.RaiseMasterVersion(a[1]);
				else return "server fail TYPE [COUNT] | server status CODE [COUNT] | server raise MASTER\n";
				return "";
			default:
				return "commands: scene NAME | frames N | run | click PATH | touch | send PATH METHOD [ARG] | scroll PATH X Y | type PATH TEXT | show [PATH] | server ... | quit\n";
		}
	}

	/// <summary>The active object at PATH ("Canvas/Panel/Button"); unlike GameObject.Find it never makes one.</summary>
	public static GameObject Lookup(string path)
	{
		string[] parts = path.Trim('/').Split('/');
		foreach (GameObject g in Engine.SceneObjects().Where(g => g.activeInHierarchy && g.name == parts[parts.Length - 1]))
		{
			Transform t = g.transform;
			int i = parts.Length - 2;
			for (; i >= 0 && t.parent != null && t.parent.name == parts[i]; i--) t = t.parent;
			if (i < 0) return g;
		}
		throw new ArgumentException("no active object at " + path);
	}

	/// <summary>A tap: the Button's onClick, else the pointer handlers, EventTriggers and onClick events on the object.</summary>
	public static string Click(GameObject go)
	{
		// a tap is also a touch of the screen
		Engine.Touch();
		// as the engine's raycaster: a graphic that is no raycast target, or one under a CanvasGroup that blocks no raycasts, takes no tap
		for (Transform t = go.transform; t != null; t = t.parent)
			if (t.gameObject.GetComponents<CanvasGroup>().Any(g => !g.blocksRaycasts)) return "no tap reaches " + go.name + " now\n";
		if (go.GetComponents<Graphic>().Any(g => !g.raycastTarget)) return "no tap reaches " + go.name + " now\n";
		PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = go };
		bool any = false;
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Behaviour b && !b.enabled) continue;
			if (c is IPointerDownHandler down) { down.OnPointerDown(data); any = true; }
			if (c is IPointerUpHandler up) { up.OnPointerUp(data); any = true; }
			if (c is IPointerClickHandler click) { click.OnPointerClick(data); any = true; continue; }
			if (c is EventTrigger trigger)
				foreach (EventTrigger.Entry e in trigger.triggers.ToList())
					if (e.eventID == EventTriggerType.PointerClick || e.eventID == EventTriggerType.PointerDown || e.eventID == EventTriggerType.PointerUp)
					{ e.callback.Invoke(data); any = true; }
			// the project's own buttons (LongTapButton ...) keep their taps in a UnityEvent named onClick
			if (c.GetType().GetField("onClick")?.GetValue(c) is UnityEvent onClick) { onClick.Invoke(); any = true; }
		}
		return any ? "" : "nothing to tap on " + go.name + "\n";
	}

	static void Show(Transform t, int depth, StringBuilder b)
	{
		if (!t.gameObject.activeInHierarchy) return;
		b.Append(' ', depth * 2).Append(t.name);
		Text text = t.gameObject.GetComponents<Text>().FirstOrDefault();
		if (text != null && text.text != "") b.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		InputField input = t.gameObject.GetComponents<InputField>().FirstOrDefault();
		if (input != null) b.Append(" [").Append(input.text).Append(']');
		Slider slider = t.gameObject.GetComponents<Slider>().FirstOrDefault();
		if (slider != null) b.Append(" =").Append(slider.value);
		if (t.localPosition != Vector3.zero) b.Append(" @").Append(t.localPosition);
		b.Append('\n');
		for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, b);
	}
}
