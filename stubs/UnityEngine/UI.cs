// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events).
// Controls hold their values and fire their events when the start program's typed taps reach them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		// listeners set in a scene or prefab (the inspector's): a copy of the object keeps them, pointed at the copy's own objects
		internal readonly List<Delegate> persistent = new List<Delegate>();
		public int GetPersistentEventCount() { return persistent.Count; }
		internal UnityEventBase CloneFor(Func<object, object> remap)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (Delegate d in persistent)
				copy.persistent.Add(d.Target is Object ? Delegate.CreateDelegate(d.GetType(), remap(d.Target), d.Method) : d);
			return copy;
		}
	}
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction c in persistent.Cast<UnityAction>().Concat(calls).ToArray()) c(); }
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (Delegate c in persistent.Concat(calls).ToArray()) if (c is UnityAction v) v(); else ((UnityAction<T0>)c)(arg0); }
	}
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in persistent.Cast<UnityAction<T0, T1>>().Concat(calls).ToArray()) c(arg0, arg1); }
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	/// <summary>Wires an event as the inspector does (the scene and prefab tables use it): such a listener stays on copies.</summary>
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.persistent.Add(call); }
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.persistent.Add(call); }
		// a listener that takes none of the event's arguments
		public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { unityEvent.persistent.Add(call); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get { return (EventSystem)FindObjectOfType(typeof(EventSystem)); } }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	}
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public GameObject selectedObject;
	}
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerDrag, pointerPress, pointerEnter;
		public Vector2 position, delta, pressPosition;
		public int pointerId;
		public int clickCount = 1;
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
	}
	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}
	public abstract class MaskableGraphic : Graphic { }
	public class Text : MaskableGraphic
	{
		string _text = "";
		public string text { get { return _text; } set { _text = value ?? ""; } }
		public int fontSize = 14;
		public TextAnchor alignment;
		public bool supportRichText = true;
		/// <summary>
		/// Sizes are estimates with no font: height is lines x (fontSize + 2) and width is
		/// characters x fontSize, so "ab\ncd" at size 14 gives a height of 32 and a width of 70;
		/// Unity measures the glyphs.
		/// </summary>
		public float preferredHeight { get { return (text.Split('\n').Length) * (fontSize + 2); } }
		public float preferredWidth { get { return text.Length * fontSize; } }
	}
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite, overrideSprite;
		public float fillAmount = 1f;
		public Type type;
		public bool preserveAspect;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		/// <summary>
		/// Falls back to GetComponent&lt;Image&gt; when targetGraphic is not an Image; Unity's
		/// getter gives null then.
		/// </summary>
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
	}
	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}
	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool _isOn;
		public bool isOn { get { return _isOn; } set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
		/// <summary>
		/// Only interactable is checked, so an inactive or disabled toggle still flips; Unity also
		/// requires it to be active and enabled.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (interactable) isOn = !isOn; }
	}
	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public int characterLimit;
		public Text textComponent;
		string _text = "";
		public string text
		{
			get { return _text; }
			// Unlike Unity, setting the same text again still fires onValueChanged, and
			// characterLimit never cuts the text.
			set { _text = value ?? ""; if (textComponent != null) textComponent.text = _text; onValueChanged.Invoke(_text); }
		}
	}
	/// <summary>
	/// No options, value or change event, all of which Unity's Dropdown has.
	/// </summary>
	public class Dropdown : Selectable { public Text itemText; }
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1f;
		float _value;
		public float value
		{
			get { return _value; }
			set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == _value) return; _value = v; onValueChanged.Invoke(v); }
		}
	}
	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		public float size = 0.2f;
		float _value;
		public float value { get { return _value; } set { float v = Mathf.Clamp01(value); if (v == _value) return; _value = v; onValueChanged.Invoke(v); } }
	}
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public MovementType movementType = MovementType.Elastic;
		public ScrollbarVisibility horizontalScrollbarVisibility, verticalScrollbarVisibility;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity;
		public float verticalNormalizedPosition, horizontalNormalizedPosition;
		public float horizontalScrollbarSpacing, verticalScrollbarSpacing;
		public float decelerationRate = 0.135f;
		public void StopMovement() { velocity = Vector2.zero; }
		// after a flick: the content moves by velocity, slowing by decelerationRate per second (no drag, no bounds)
		protected virtual void LateUpdate()
		{
			if (content == null || velocity == Vector2.zero) return;
			float dt = Time.unscaledDeltaTime;
			if (!horizontal) velocity.x = 0;
			if (!vertical) velocity.y = 0;
			if (!inertia) { velocity = Vector2.zero; return; }
			velocity *= (float)Math.Pow(decelerationRate, dt);
			if (Mathf.Abs(velocity.x) < 1) velocity.x = 0;
			if (Mathf.Abs(velocity.y) < 1) velocity.y = 0;
			content.anchoredPosition += velocity * dt;
			onValueChanged.Invoke(content.anchoredPosition);
		}
	}
	/// <summary>
	/// These components only hold their settings: nothing here masks, outlines, resizes or lays out
	/// children as Unity does.
	/// </summary>
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class Outline : UIBehaviour { public Color effectColor = Color.black; public Vector2 effectDistance = Vector2.one; }
	public class LayoutElement : UIBehaviour { public float minHeight, minWidth, preferredHeight, preferredWidth; }
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit, verticalFit;
	}
	public abstract class LayoutGroup : UIBehaviour { public TextAnchor childAlignment; }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; }
}
