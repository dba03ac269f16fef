// Stand-in for the Unity engine: yield instructions, Time, scenes, Application, PlayerPrefs, WWW, Debug and the other statics.
// Time is virtual; data paths come from GAME_DATA_DIR; every request's scheme, host and port come from GAME_SERVER_URL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal int resumeFrame;
		internal float resumeTime;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal Action onComplete;
		public bool isDone { get; internal set; }
		/// <summary>
		/// In this stub progress is only 0 or 1; Unity reports the load's advance between them.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// Never read here, so false does not hold a scene back from activating as it does in
		/// Unity.
		/// </summary>
		public bool allowSceneActivation = true;
		internal void Complete() { if (isDone) return; onComplete?.Invoke(); isDone = true; }
	}
	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Time
	{
		/// <summary>
		/// Each frame adds a fixed Step of 1/30 s, so deltaTime is 0.0333 at timeScale 1 and 0.0167
		/// at 0.5, and realtimeSinceStartup ignores the wall clock, unlike Unity's measured times.
		/// </summary>
		public const float Step = 1f / 30f;
		public static float deltaTime { get { return Step * timeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance() { frameCount++; time += deltaTime; realtimeSinceStartup += Step; }
		internal static void Reset() { time = 0; realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
	}

	public static class Debug
	{
		public static ILogger logger = new ILogger();
		public static void Log(object message) { if (logger.logEnabled) Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}
	public class ILogger { public bool logEnabled = true; }

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static string version = "1.0";
		/// <summary>
		/// Fixed at Japanese here, where Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
		public static readonly List<string> openedURLs = new List<string>();
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				// Unity gives a per-platform folder; here it is GAME_DATA_DIR or ./gamedata,
				// created on every read.
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "gamedata" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		/// <summary>
		/// Unity keeps the cache and data folders apart from the persistent one; here all three are
		/// one directory.
		/// </summary>
		public static string temporaryCachePath { get { return persistentDataPath; } }
		public static string dataPath { get { return persistentDataPath; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets"); } }
		public static string loadedLevelName { get { return SceneManagement.SceneManager.activeScene; } }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
		/// <summary>
		/// Only records and logs the address, where Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL " + url); }
	}
	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "headless"; } }
		public static string deviceName { get { return Environment.MachineName; } }
	}

	public static class PlayerPrefs
	{
		static string loadedFrom;
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (loadedFrom == path) return values;
				loadedFrom = path;
				values = new Dictionary<string, string>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char n = s[++i];
				b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return b.ToString();
		}
		/// <summary>
		/// Every change rewrites the whole file at once; Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value))); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
	}

	// A request made for real over HTTP; it is complete when the constructor returns.
	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }
		/// <summary>
		/// The request ends inside the constructor, so these are fixed; Unity's WWW is asynchronous
		/// and starts out not done.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public float uploadProgress { get { return 1f; } }
		public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			// Unlike Unity, each http(s) address is rewritten to GAME_SERVER_URL's scheme, host
			// and port before it is sent.
			try { Send(Redirect(url), postData, headers); }
			catch (Exception ex) { error = ex.Message; bytes = bytes ?? new byte[0]; }
		}

		/// <summary>Replaces the scheme, host and port of an http(s) URL with GAME_SERVER_URL's; without it there is no server.</summary>
		public static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https")) return url;
			// no run calls an address that the code names
			if (string.IsNullOrEmpty(server)) throw new WebException("GAME_SERVER_URL is not set: no server for " + url);
			Uri s = new Uri(server);
			return new UriBuilder(u) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri.AbsoluteUri;
		}

		void Send(string target, byte[] postData, Dictionary<string, string> headers)
		{
			if (target.StartsWith("file://"))
			{
				string path = new Uri(target).LocalPath;
				if (File.Exists(path)) bytes = File.ReadAllBytes(path);
				else { error = "Couldn't open file " + path; bytes = new byte[0]; }
				return;
			}
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(target);
			req.Method = postData == null ? "GET" : "POST";
			req.Timeout = 30000;
			if (headers != null)
				foreach (var h in headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
					else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = h.Value;
					else if (string.Equals(h.Key, "Range", StringComparison.OrdinalIgnoreCase))
					{
						string[] r = h.Value.Substring(h.Value.IndexOf('=') + 1).Split('-');
						req.AddRange(long.Parse(r[0]), long.Parse(r[1]));
					}
					else if (string.Equals(h.Key, "Host", StringComparison.OrdinalIgnoreCase)) continue; // the host comes from the (redirected) URL
					else req.Headers[h.Key] = h.Value;
				}
			if (postData != null)
			{
				if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
				using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
			}
			HttpWebResponse resp;
			try { resp = (HttpWebResponse)req.GetResponse(); }
			catch (WebException ex) when (ex.Response is HttpWebResponse r) { resp = r; }
			using (resp)
			{
				foreach (string key in resp.Headers.AllKeys) responseHeaders[key.ToUpperInvariant()] = resp.Headers[key];
				if (!responseHeaders.ContainsKey("STATUS"))
					responseHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription;
				using (MemoryStream ms = new MemoryStream())
				{
					resp.GetResponseStream().CopyTo(ms);
					bytes = ms.ToArray();
				}
				int code = (int)resp.StatusCode;
				if (code < 200 || code >= 300) error = code + " " + resp.StatusDescription;
			}
		}

		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		/// <summary>
		/// Only the name is set; no audio is decoded from the bytes, unlike Unity.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return new AudioClip { name = url }; }
		/// <summary>
		/// Unity's EscapeURL writes a space as '+', where Uri.EscapeDataString gives %20.
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public void Dispose() { }
	}
	public enum AudioType { UNKNOWN = 0, ACC = 1, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null && SceneManager.loaded.Contains(name); } }
	}
	public static class SceneManager
	{
		/// <summary>The scene table: builds a scene's objects and components; false when it has no such scene.</summary>
		public static Func<string, bool> sceneBuilder;
		internal static readonly List<string> loaded = new List<string>();
		internal static string activeScene = "";

		// LoadScene takes effect at the end of the frame, as in the engine.
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Debug.Log("LoadScene " + sceneName + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
			AsyncOperation op = new AsyncOperation { onComplete = () => Engine.LoadScene(sceneName, mode == LoadSceneMode.Additive) };
			Engine.pendingLoads.Add(op);
			return op;
		}
		public static bool UnloadScene(string sceneName) { Engine.UnloadScene(sceneName); return true; }
		public static Scene GetSceneByName(string name) { return new Scene { name = name }; }
		public static Scene GetActiveScene() { return new Scene { name = activeScene }; }
	}
}
