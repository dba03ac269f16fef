// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
// A plain headless object tree; Engine.cs runs its frames and coroutines. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Each object gets an id from a counter, and a destroyed object compares equal to null, as in
	/// the engine. A GameObject holds a list of components whose first entry is its transform, and
	/// Transform keeps the parent and child links that activation, search and destruction walk
	/// down. Activation, parenting, adding components and destroying are handed to Engine, which
	/// sends the scripts their messages. MonoBehaviour's coroutines and Invoke calls all run as
	/// Engine coroutines, keyed by method name.
	/// </summary>
	public class Object
	{
		static int lastId;
		internal int id = NextId();
		internal static int NextId() { return ++lastId; }
		internal bool destroyed;
		string _name;
		public string name { get { return _name ?? ""; } set { _name = value; } }

		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroy waits for the end of the frame, as in the engine.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.scene = Engine.DontDestroyScene;
		}

		internal virtual void DestroyNow() { destroyed = true; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		/// <summary>
		/// worldPositionStays is ignored, so this gives the same clone as the overload without it;
		/// Unity uses the flag to keep either the world or the local placement.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Engine.Clone(original, null);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) { t.position = position; t.localRotation = rotation; }
			return copy;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T copy = Instantiate(original, position, rotation);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) t.SetParent(parent, true);
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>
		/// GetComponent adds engine component types on first use, so for such a type this returns a
		/// new component on the first active scene object, where Unity returns null if none exists.
		/// </summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) return go;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
	}

	// an asset made of the project's own data (no engine data here)
	public class ScriptableObject : Object { }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal string scene;
		internal bool isAsset;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			// Every object gets a RectTransform as its transform, whereas Unity gives plain
			// objects a Transform and only UI objects a RectTransform.
			components.Add(new RectTransform { gameObject = this });
			if (inScene) { scene = Engine.CurrentScene; Engine.Register(this); }
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !activeSelf_) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activated(this);
			else if (was && !now) Engine.Deactivated(this);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			if (c is Transform) return transform;
			Engine.InitSerialized(c);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			// an engine component (Text, Image, Button ...) is there on first use
			if (Engine.IsEngineComponent(type)) return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
		}
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (GameObject g in Searched(includeInactive))
				foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		// the object itself is always searched, its children when active or includeInactive, as in the engine
		IEnumerable<GameObject> Searched(bool includeInactive)
		{
			return new[] { this }.Concat(transform.children.ToArray().SelectMany(c => c.gameObject.SelfAndDescendants(includeInactive)));
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Searched(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed) found |= Engine.CallByName(mb, methodName, value);
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
		// GameObject.Find: the active object of that name or path; one that does not exist at all is made
		// under the loaded scene, so that the scene's panels and labels appear on first use.
		public static GameObject Find(string name) { return Engine.Find(name); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			if (activeInHierarchy) Engine.Deactivated(this);
			foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
			transform.parent?.children.Remove(transform);
			destroyed = transform.destroyed = true;
			Engine.Unregister(this);
		}
	}

	public class Component : Object
	{
		internal GameObject gameObject_;
		public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
		public Transform transform { get { return gameObject_.transform; } }
		public new string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
		public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

		public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }
		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject_.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject_.GetComponents(type); }
		public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject_.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return gameObject_.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject_.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject_.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return gameObject_.GetComponentInParent(type); }
		public void SendMessage(string methodName, object value = null) { gameObject_.SendMessage(methodName, value); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform && !gameObject_.destroyed) { gameObject_.DestroyNow(); return; }
			if (this is MonoBehaviour mb) Engine.ComponentGone(mb);
			gameObject_.components.Remove(this);
			destroyed = true;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parent_;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return parent_; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parent_ != null) t = t.parent_; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public int GetSiblingIndex() { return parent_ != null ? parent_.children.IndexOf(this) : 0; }
		public void SetSiblingIndex(int index)
		{
			if (parent_ == null) return;
			parent_.children.Remove(this);
			parent_.children.Insert(Math.Max(0, Math.Min(index, parent_.children.Count)), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position
		{
			// The world position adds the parent's position and its scaled local offset but
			// ignores rotation, unlike Unity, where a parent's rotation also turns its children's
			// positions.
			get { return parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.lossyScale, localPosition); }
			set { localPosition = parent_ == null ? value : Vector3.Scale(value - parent_.position, Inverse(parent_.lossyScale)); }
		}
		public Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }
		static Vector3 Inverse(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
		/// <summary>
		/// rotation is just the local rotation, with no parent rotations combined in, unlike
		/// Unity's world rotation; eulerAngles above works the same way.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public void Rotate(Vector3 eulers) { localEulerAngles = localEulerAngles + eulers; }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			bool was = gameObject_.activeInHierarchy;
			Vector3 world = position;
			parent_?.children.Remove(this);
			parent_ = p;
			if (p != null)
			{
				p.children.Add(this);
				gameObject_.scene = p.gameObject_.scene;
				gameObject_.isAsset = false;
			}
			if (worldPositionStays) position = world;
			bool now = gameObject_.activeInHierarchy;
			if (!was && now) Engine.Activated(gameObject_);
			else if (was && !now) Engine.Deactivated(gameObject_);
		}

		// Find finds inactive children too, as in the engine; a child that does not exist at all is made (see GameObject.Find).
		public Transform Find(string name) { return Engine.FindPath(this, name, true); }
		public Transform FindChild(string name) { return Find(name); }
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;
		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value) return;
				enabled_ = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
					Engine.CallMessage(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return enabled_ && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		/// <summary>
		/// Invoke and InvokeRepeating run as coroutines here, so this cancels them too, unlike
		/// Unity, where StopAllCoroutines leaves Invoke calls running.
		/// </summary>
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.StartCoroutine(this, Engine.Invoker(this, methodName, time, repeatRate), "Invoke:" + methodName);
		}
		public void CancelInvoke() { Engine.StopCoroutines(this, c => (c.methodName ?? "").StartsWith("Invoke:")); }
		public void CancelInvoke(string methodName) { Engine.StopCoroutines(this, c => c.methodName == "Invoke:" + methodName); }
		public bool IsInvoking(string methodName) { return Engine.HasCoroutine(this, "Invoke:" + methodName); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
