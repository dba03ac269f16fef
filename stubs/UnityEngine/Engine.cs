// Stand-in for the Unity engine's player loop: the scene's objects, frames, coroutines, scene loads and clones.
// Time is virtual: each frame adds Time.deltaTime (1/30 s). The start program (start/) calls Frame() and
// hands in the scene table through SceneManager.sceneBuilder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal const string DontDestroyScene = "DontDestroyOnLoad";
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static string CurrentScene = "";
		/// <summary>Names that the code only probes for (Find, then a null check): the scene table lists them, and Find makes none of them.
		/// An entry ending in "#" stands for that name followed by a number ("SaviorListBtn#": SaviorListBtn1, SaviorListBtn2 ...).</summary>
		public static readonly HashSet<string> ProbedOnly = new HashSet<string>();
		static bool Probed(string name)
		{
			string stem = name.TrimEnd("0123456789".ToCharArray());
			return ProbedOnly.Contains(name) || stem != name && ProbedOnly.Contains(stem + "#");
		}
		static int quietFrames;
		internal static bool touched;

		/// <summary>A tap on the screen: Input has one touch, ended, in the next frame.</summary>
		public static void Touch() { touched = true; }

		/// <summary>Forgets every object and coroutine and sets time to zero (a new run).</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) g.destroyed = true;
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); toStart.Clear(); pendingLoads.Clear();
			SceneManager.loaded.Clear();
			CurrentScene = "";
			Time.Reset();
			Random.InitState(1);
		}

		internal static void Register(GameObject g) { objects.Add(g); }
		internal static void Unregister(GameObject g) { objects.Remove(g); }
		public static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToList(); }
		public static IEnumerable<GameObject> Roots() { return SceneObjects().Where(g => g.transform.parent == null); }

		internal static bool IsEngineComponent(Type t)
		{
			return !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")
				&& t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform);
		}

		// ---------- messages ----------
		static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			string key = type.FullName + ":" + name + ":" + (arg == null ? "" : arg.GetType().Name);
			if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => (arg == null) == (m.GetParameters().Length == 0) ? 0 : 1).ToArray();
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || arg == null || ps[0].ParameterType.IsInstanceOfType(arg) || ConvertArg(arg, ps[0].ParameterType, out _))
					{ found = m; break; }
				}
				if (found != null) break;
			}
			messageCache[key] = found;
			return found;
		}
		static bool ConvertArg(object arg, Type to, out object result)
		{
			result = arg;
			if (arg == null || to.IsInstanceOfType(arg)) return true;
			try { result = Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture); return true; }
			catch { return false; }
		}
		internal static bool CallByName(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if (ps.Length == 1) { ConvertArg(arg, ps[0].ParameterType, out args[0]); if (arg == null && ps[0].HasDefaultValue) args[0] = ps[0].DefaultValue; }
			object r = Invoke(mb, m, args);
			if (r is IEnumerator e) mb.StartCoroutine(e);
			return true;
		}
		internal static object CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, null);
			return m == null || m.GetParameters().Length != 0 ? null : Invoke(mb, m, new object[0]);
		}
		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			MonoBehaviour was = running;
			running = mb;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
			finally { running = was; }
		}
		// the script whose message or coroutine is running: an object that Find makes belongs to its scene
		static MonoBehaviour running;
		static string HomeScene()
		{
			string s = running?.gameObject?.transform.root.gameObject.scene;
			return s == null || s == DontDestroyScene ? CurrentScene : s;
		}

		// ---------- life cycle ----------
		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			mb.awoken = true;
			CallMessage(mb, "Awake");
			if (mb.destroyed) return;
			if (mb.enabled_) CallMessage(mb, "OnEnable");
			if (!toStart.Contains(mb)) toStart.Add(mb);
		}
		internal static void Activated(GameObject g)
		{
			foreach (GameObject d in g.SelfAndDescendants(false).ToList())
				foreach (Component c in d.components.ToArray())
				{
					if (!(c is MonoBehaviour mb)) continue;
					if (!mb.awoken) Awaken(mb);
					else if (mb.enabled_) CallMessage(mb, "OnEnable");
				}
		}
		internal static void Deactivated(GameObject g)
		{
			foreach (GameObject d in g.SelfAndDescendants(true).ToList())
				foreach (Component c in d.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken)
					{
						if (mb.enabled_) CallMessage(mb, "OnDisable");
						StopCoroutines(mb, x => true);
					}
		}
		internal static void ComponentGone(MonoBehaviour mb)
		{
			if (mb.awoken) CallMessage(mb, "OnDestroy");
			StopCoroutines(mb, x => true);
		}
		internal static void ScheduleDestroy(Object o, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(o, at)); }

		static IEnumerable<MonoBehaviour> Live()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.enabled_ && !m.destroyed).ToList();
		}

		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
		public static void Frame()
		{
			Time.Advance();
			RunStarts();
			foreach (MonoBehaviour mb in Live()) if (!mb.destroyed && mb.enabled_ && mb.gameObject.activeInHierarchy) CallMessage(mb, "Update");
			foreach (Animator a in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Animator>().Where(a => a.enabled_).ToList()) a.Tick();
			int before = coroutines.Count;
			bool timed = StepCoroutines(false);
			foreach (MonoBehaviour mb in Live()) if (!mb.destroyed && mb.enabled_ && mb.gameObject.activeInHierarchy) CallMessage(mb, "LateUpdate");
			StepCoroutines(true);
			foreach (var d in destroyQueue.ToList())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); d.Key.DestroyNow(); }
			bool loading = pendingLoads.Count > 0;
			foreach (AsyncOperation op in pendingLoads.ToList()) { pendingLoads.Remove(op); op.Complete(); }
			quietFrames = timed || loading || before != coroutines.Count ? 0 : quietFrames + 1;
			touched = false;
		}
		static void RunStarts()
		{
			while (toStart.Count > 0)
			{
				MonoBehaviour[] batch = toStart.ToArray();
				toStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.destroyed || mb.started) continue;
					if (!mb.enabled_ || !mb.gameObject.activeInHierarchy) { toStart.Add(mb); continue; }
					mb.started = true;
					if (CallMessage(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
				}
				if (batch.All(m => m.destroyed || !m.started)) break;
			}
		}

		/// <summary>True after a second of frames in which nothing waited on time, no coroutine began or ended and no scene loaded.</summary>
		public static bool Settled { get { return quietFrames >= 30; } }

		// ---------- coroutines ----------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(x => x.owner == (object)owner && which(x)).ToList())
			{ c.done = true; coroutines.Remove(c); }
		}
		internal static bool HasCoroutine(MonoBehaviour owner, string methodName) { return coroutines.Any(c => c.owner == (object)owner && c.methodName == methodName); }

		internal static IEnumerator Invoker(MonoBehaviour mb, string name, float time, float repeat)
		{
			yield return new WaitForSeconds(time);
			do { CallByName(mb, name, null); if (repeat >= 0) yield return new WaitForSeconds(repeat); } while (repeat >= 0);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return c.resumeFrame <= Time.frameCount;
			if (w is WaitForSeconds ws) return Time.time >= c.resumeTime - 1e-6f;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (w is AsyncOperation ao) return ao.isDone;
			if (w is Coroutine other) return other.done;
			if (w is WWW www) return www.isDone;
			return true;
		}
		static bool StepCoroutines(bool endOfFrame)
		{
			bool timed = false;
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || !coroutines.Contains(c)) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (Ready(c, endOfFrame)) Step(c);
				if (!c.done && (c.waitingOn is WaitForSeconds || c.waitingOn == null)) timed = true;
			}
			return timed;
		}
		static void Step(Coroutine c)
		{
			while (true)
			{
				if (c.stack.Count == 0) { Finish(c); return; }
				IEnumerator top = c.stack.Peek();
				bool moved;
				MonoBehaviour was = running;
				running = c.owner;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
				finally { running = was; }
				if (c.done) return;
				if (!moved) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitingOn = y is YieldInstruction || y is CustomYieldInstruction || y is WWW ? y : null;
				c.resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds ws) c.resumeTime = Time.time + ws.seconds;
				return;
			}
		}
		static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

		// ---------- find ----------
		static IEnumerable<GameObject> RootsOf(IEnumerable<GameObject> all) { return all.Where(g => g.transform.parent == null); }

		internal static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string[] parts = path.Trim('/').Split('/');
			List<GameObject> scene = SceneObjects().ToList();
			IEnumerable<GameObject> candidates = path.StartsWith("/") ? RootsOf(scene) : scene;
			List<GameObject> matches = new List<GameObject>();
			foreach (GameObject g in candidates.Where(g => g.name == parts[0]))
			{
				Transform t = g.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.children.FirstOrDefault(x => !x.destroyed && x.name == parts[i]);
				if (t != null) matches.Add(t.gameObject);
			}
			// the scene of the script that looks (an added scene holds its own objects): its own object first
			string home = HomeScene();
			Func<GameObject, bool> own = g => g.transform.root.gameObject.scene == home;
			GameObject active = matches.Where(g => g.activeInHierarchy).OrderBy(g => own(g) ? 0 : 1).FirstOrDefault();
			if (active != null || matches.Any(own)) return active;
			// nothing of that name in that scene: make it there (the parts that exist are kept)
			if (parts.Any(Probed)) return null;
			GameObject first = scene.FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy) ?? (scene.Any(g => g.name == parts[0] && own(g)) ? null : new GameObject(parts[0]) { scene = home });
			if (first == null) return null;
			if (parts.Length == 1) return first;
			Transform found = FindPath(first.transform, string.Join("/", parts.Skip(1)), true);
			return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
		}
		internal static Transform FindPath(Transform from, string path, bool make)
		{
			Transform t = from;
			foreach (string part in path.Split('/'))
			{
				if (part == "") continue;
				if (part == "..") { t = t.parent; if (t == null) return null; continue; }
				Transform next = t.children.FirstOrDefault(x => !x.destroyed && x.name == part);
				if (next == null)
				{
					// as GameObject.Find: a name that the code only probes for is not made
					if (!make || path.Split('/').Any(Probed)) return null;
					GameObject g = new GameObject(part);
					g.transform.SetParent(t, false);
					next = g.transform;
				}
				t = next;
			}
			return t;
		}

		// a script's serialized lists and arrays are never null, as the engine's serializer leaves them
		internal static void InitSerialized(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				Type t = f.FieldType;
				if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
				if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		// ---------- clones ----------
		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)CloneShallow(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneTree(go, map);
			clone.name = go.name + "(Clone)";
			clone.activeSelf_ = go.activeSelf_ || go.isAsset;
			foreach (var pair in map.ToList()) if (pair.Value is Component c) Remap(c, map);
			clone.transform.SetParent(parent, false);
			if (clone.activeInHierarchy) Activated(clone);
			return original is GameObject ? (Object)clone : (Object)map[original];
		}
		static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(go.name, true) { activeSelf_ = go.activeSelf_, layer = go.layer, tag = go.tag };
			map[go] = g;
			Transform src = go.transform, dst = g.transform;
			CopyFields(src, dst);
			map[src] = dst;
			foreach (Component c in go.components.Skip(1))
			{
				if (c.destroyed) continue;
				Component copy = (Component)CloneShallow(c);
				copy.gameObject_ = g;
				if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.children.ToArray())
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.parent_ = dst;
				dst.children.Add(cg.transform);
			}
			return g;
		}
		static object CloneShallow(object o)
		{
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
			if (copy is Object u) { u.id = Object.NextId(); u.destroyed = false; }
			return copy;
		}
		static void CopyFields(Transform from, Transform to)
		{
			to.localPosition = from.localPosition; to.localScale = from.localScale; to.localRotation = from.localRotation;
			if (from is RectTransform a && to is RectTransform b) { b.sizeDelta = a.sizeDelta; b.anchoredPosition = a.anchoredPosition; }
		}
		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}
		// links inside the cloned tree point at the clone's own objects, as the engine does; lists and arrays of objects are copied
		static void Remap(Component c, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.IsInitOnly && !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				object v = f.GetValue(c);
				if (v == null) continue;
				Func<object, object> remap = o => o != null && map.TryGetValue(o, out object r) ? r : o;
				if (v is Object && map.TryGetValue(v, out object m)) f.SetValue(c, m);
				// events and trigger lists are the copy's own; runtime listeners are not copied, as in the engine
				else if (v is Events.UnityEventBase ev) f.SetValue(c, ev.CloneFor(remap));
				else if (v is List<EventSystems.EventTrigger.Entry> entries)
					f.SetValue(c, entries.Select(e => new EventSystems.EventTrigger.Entry { eventID = e.eventID, callback = (EventSystems.EventTrigger.TriggerEvent)e.callback.CloneFor(remap) }).ToList());
				else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
				{
					Array copy = (Array)arr.Clone();
					for (int i = 0; i < copy.Length; i++) { object e = copy.GetValue(i); if (e != null && map.TryGetValue(e, out object me)) copy.SetValue(me, i); }
					f.SetValue(c, copy);
				}
				else if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
				{
					IList copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in list) copy.Add(e != null && map.TryGetValue(e, out object me) ? me : e);
					f.SetValue(c, copy);
				}
				// a script's own serializable classes (and arrays of them) are values: the copy has its own, linked into the copy
				else if (Serialized(v is Array a ? a.GetType().GetElementType() : v.GetType())) f.SetValue(c, CopyValue(v, remap, 7));
			}
		}
		static bool Serialized(Type t)
		{
			return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
		}
		static object CopyValue(object v, Func<object, object> remap, int depth)
		{
			if (v is Array arr)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), remap, depth), i);
				return copy;
			}
			if (v == null || depth == 0 || !Serialized(v.GetType())) return remap(v);
			object value = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly) f.SetValue(value, CopyValue(f.GetValue(value), remap, depth - 1));
			return value;
		}

		// ---------- scenes ----------
		internal static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject g in Roots().Where(g => g.scene != DontDestroyScene).ToList()) g.DestroyNow();
				SceneManager.loaded.Clear();
				destroyQueue.RemoveAll(d => d.Key.destroyed);
			}
			string before = CurrentScene;
			CurrentScene = name;
			if (!SceneManager.loaded.Contains(name)) SceneManager.loaded.Add(name);
			if (SceneManager.sceneBuilder == null || !SceneManager.sceneBuilder(name))
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			if (additive) CurrentScene = before;
			else SceneManager.activeScene = name;
		}
		internal static void UnloadScene(string name)
		{
			foreach (GameObject g in Roots().Where(g => g.scene == name).ToList()) g.DestroyNow();
			SceneManager.loaded.Remove(name);
		}
	}

}
