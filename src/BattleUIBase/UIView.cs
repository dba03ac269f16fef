/*
 * Base class of the UI kit; each instance owns one RectTransform. Components are looked up on
 * first use and cached, and geometry and anchors are edited through the RectTransform. Child views
 * come from AddView, which runs the subclass's OnBuild, and UITween components on the same object
 * are found and driven by identity. Pointer handling sits on an EventTrigger that is set up once,
 * either by a delegate setter or by the serialized flag at Start. OnPointerUpBasic counts clicks
 * and OnUpdate hands the count on after the interval.
 */
namespace BattleUIBase
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    // The base of the UI kit: one RectTransform, its named tweens, its pointer events and its cached components.
    [RequireComponent(typeof(RectTransform))]
    public class UIView : MonoBehaviour
    {
        public enum MaterialType
        {
            Default,
            Grayscale,
            Interpolation
        }

        public enum PointerState
        {
            Start,
            Moving
        }

        /// <summary>
        /// The name passed to callbacks; when it is null or empty, the GameObject's name is
        /// reported instead.
        /// </summary>
        public string identity = null;

        // Pointer events (EventTrigger)
        [SerializeField]
        private bool mEventTrigger = false;
        /// <summary>
        /// Guards SetupEventTrigger so the four base entries are added once, however many delegates
        /// are set.
        /// </summary>
        private bool mEventTriggerReady = false;
        /// <summary>
        /// True between pointer down and up; OnUpdate holds back a smart-click count while it is
        /// set.
        /// </summary>
        protected bool mPress = false;
        private bool mPointerInside = false;
        /// <summary>
        /// Id of the last pressing pointer; stays 0 until a press arrives with pointer data.
        /// </summary>
        private int mPointerId = 0;
        private Vector2 mPressPosition = Vector2.zero;
        private Vector2 mReleasePosition = Vector2.zero;
        /// <summary>
        /// Real time of the last press, compared at release to tell a click from a hold.
        /// </summary>
        private float mPressTime = 0;

        private Action<string, UIView, bool> mOnPressDelegate = null;

        // Smart click: clicks counted until no new click follows within the interval
        private Action<string, UIView, int, Vector2, Vector2> mOnSmartClickDelegate = null;
        /// <summary>
        /// Longest press, in seconds, that still counts as a click.
        /// </summary>
        private float mSmartClickPressTime = 0;
        /// <summary>
        /// Quiet time after the last click before the count is delivered.
        /// </summary>
        private float mSmartClickInterval = 0;
        /// <summary>
        /// Farthest the pointer may move between press and release, in screen pixels, for the press
        /// to count.
        /// </summary>
        private float mSmartClickDistance = 0;
        /// <summary>
        /// Clicks in the current run; zero means no run is in progress.
        /// </summary>
        private int mSmartClickCount = 0;
        /// <summary>
        /// Real time of the last counted click, which starts the waiting interval.
        /// </summary>
        private float mSmartClickTime = 0;

        // Cached components
        private RectTransform mRectTransform = null;
        private CanvasGroup mCanvasGroup = null;
        private ContentSizeFitter mContentSizeFitter = null;
        private HorizontalLayoutGroup mHorizontalLayoutGroup = null;
        private VerticalLayoutGroup mVerticalLayoutGroup = null;
        private LayoutElement mLayoutElement = null;
        private Image mImage = null;
        private Button mButton = null;
        private EventTrigger mEventTriggerComponent = null;
        private ScrollRect mScrollRect = null;
        private Scrollbar mScrollbar = null;
        private Dropdown mDropdown = null;
        private Text mText = null;
        private UITransition mTransition = null;

        /// <summary>
        /// Fills the cache on the first call. Unity's null check treats a destroyed component as
        /// null, so a removed component is looked up again, and a missing one is looked up afresh
        /// on every call.
        /// </summary>
        private T GetCachedComponent<T>(ref T tCache) where T : Component
        {
            if (tCache == null)
            {
                tCache = GetComponent<T>();
            }
            return tCache;
        }

        public RectTransform _rectTransform { get { return GetCachedComponent(ref mRectTransform); } }
        public CanvasGroup _canvasGroup { get { return GetCachedComponent(ref mCanvasGroup); } }
        public ContentSizeFitter _contentSizeFitter { get { return GetCachedComponent(ref mContentSizeFitter); } }
        public HorizontalLayoutGroup _horizontalLayoutGroup { get { return GetCachedComponent(ref mHorizontalLayoutGroup); } }
        public VerticalLayoutGroup _verticalLayoutGroup { get { return GetCachedComponent(ref mVerticalLayoutGroup); } }
        public LayoutElement _layoutElement { get { return GetCachedComponent(ref mLayoutElement); } }
        public Image _image { get { return GetCachedComponent(ref mImage); } }
        public Button _button { get { return GetCachedComponent(ref mButton); } }
        public EventTrigger _eventTrigger { get { return GetCachedComponent(ref mEventTriggerComponent); } }
        public ScrollRect _scrollRect { get { return GetCachedComponent(ref mScrollRect); } }
        public Scrollbar _scrollbar { get { return GetCachedComponent(ref mScrollbar); } }
        public Dropdown _dropdown { get { return GetCachedComponent(ref mDropdown); } }
        public Text _text { get { return GetCachedComponent(ref mText); } }
        // The view's image swap; every view can have one, so it is added on first use
        public UITransition _transition
        {
            get
            {
                // Unlike the other getters, this adds the component when it is missing instead of
                // returning null.
                if (GetCachedComponent(ref mTransition) == null)
                {
                    mTransition = gameObject.AddComponent<UITransition>();
                }
                return mTransition;
            }
        }

        void Start()
        {
            OnStart();
        }

        void Update()
        {
            OnUpdate();
        }

        protected virtual void OnBuild(string tOption = "")
        {
        }

        protected virtual void OnStart()
        {
            // The serialized flag lets a view set up in the editor receive pointer entries without
            // any delegate being set in code.
            if (mEventTrigger == true)
            {
                SetupEventTrigger();
            }
        }

        protected virtual void OnUpdate()
        {
            // Fires once the pointer is up and more than mSmartClickInterval real seconds have
            // passed since the last counted click. Example: interval 0.3 and two clicks ending at
            // 10.0 s; frames up to 10.3 s wait, and the first frame after that delivers count 2.
            if ((mSmartClickCount > 0) && (mPress == false) &&
                (Time.realtimeSinceStartup - mSmartClickTime > mSmartClickInterval))
            {
                int tCount = mSmartClickCount;
                // Cleared before the call, so a delegate that starts a new run does not see the
                // old count.
                mSmartClickCount = 0;
                if (mOnSmartClickDelegate != null)
                {
                    mOnSmartClickDelegate(callbackIdentity, this, tCount, mPressPosition, mReleasePosition);
                }
            }
        }

        // Geometry
        public float _x
        {
            // The anchored position, relative to the anchors and pivot; _X and _Y use the
            // transform's local position instead.
            get { return _rectTransform.anchoredPosition.x; }
            set { _rectTransform.anchoredPosition = new Vector2(value, _rectTransform.anchoredPosition.y); }
        }
        public float _y
        {
            get { return _rectTransform.anchoredPosition.y; }
            set { _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, value); }
        }
        public float _w
        {
            // This is sizeDelta, which equals the width only when both x anchors are equal; with
            // stretched anchors it is the size minus the anchor span.
            get { return _rectTransform.sizeDelta.x; }
            set { _rectTransform.sizeDelta = new Vector2(value, _rectTransform.sizeDelta.y); }
        }
        public float _h
        {
            get { return _rectTransform.sizeDelta.y; }
            set { _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, value); }
        }
        public float _X
        {
            get { return transform.localPosition.x; }
            set { transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z); }
        }
        public float _Y
        {
            get { return transform.localPosition.y; }
            set { transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z); }
        }
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }
        public Vector2 size
        {
            // The rect's actual size after the anchors are applied, unlike _w and _h.
            get { return _rectTransform.rect.size; }
        }
        // The view's rectangle in the canvas, from its lower left corner
        public Rect rectInCanvas
        {
            get
            {
                RectTransform tRect = _rectTransform;
                // rect.position is the lower left corner relative to the pivot in local units, so
                // it is scaled by lossyScale and added to the pivot's world position.
                Vector2 tMin = tRect.position + Vector3.Scale(tRect.lossyScale, tRect.rect.position);
                Vector2 tSize = Vector3.Scale(tRect.lossyScale, tRect.rect.size);
                Canvas tCanvas = GetComponentInParent<Canvas>();
                // Without a parent Canvas, the rectangle stays in world units.
                if (tCanvas != null)
                {
                    RectTransform tCanvasRect = (RectTransform)tCanvas.transform;
                    Vector3 tScale = tCanvasRect.lossyScale;
                    Vector2 tCanvasMin = tCanvasRect.position + Vector3.Scale(tScale, tCanvasRect.rect.position);
                    // Converts into canvas units measured from the canvas's lower left corner.
                    // Example: canvas scale 0.5, canvas corner at world x 0 and view corner at
                    // world x 100 give x 200.
                    tMin = new Vector2((tMin.x - tCanvasMin.x) / tScale.x, (tMin.y - tCanvasMin.y) / tScale.y);
                    tSize = new Vector2(tSize.x / tScale.x, tSize.y / tScale.y);
                }
                return new Rect(tMin.x, tMin.y, tSize.x, tSize.y);
            }
        }

        public bool isActive
        {
            // Reads activeSelf only, so it is true even while a parent is inactive.
            get { return gameObject.activeSelf; }
        }

        public void SetActive(bool tState)
        {
            gameObject.SetActive(tState);
        }

        public bool isPointerInside
        {
            get { return mPointerInside; }
        }

        public int pointerId
        {
            get { return mPointerId; }
        }

        protected bool isEventTrigger
        {
            get { return mEventTrigger; }
        }

        // Layout
        private void SetAnchor(float tMinX, float tMinY, float tMaxX, float tMaxY)
        {
            _rectTransform.anchorMin = new Vector2(tMinX, tMinY);
            _rectTransform.anchorMax = new Vector2(tMaxX, tMaxY);
        }

        public void SetAnchorToCenter() { SetAnchor(0.5f, 0.5f, 0.5f, 0.5f); }
        public void SetAnchorToStretch() { SetAnchor(0, 0, 1, 1); }
        public void SetAnchorToStretchTop() { SetAnchor(0, 1, 1, 1); }
        public void SetAnchorToStretchMiddle() { SetAnchor(0, 0.5f, 1, 0.5f); }
        public void SetAnchorToStretchBottom() { SetAnchor(0, 0, 1, 0); }
        public void SetAnchorToLeftStretch() { SetAnchor(0, 0, 0, 1); }
        public void SetAnchorToRightStretch() { SetAnchor(1, 0, 1, 1); }
        public void SetAnchorToLeftTop() { SetAnchor(0, 1, 0, 1); }
        public void SetAnchorToLeftMiddle() { SetAnchor(0, 0.5f, 0, 0.5f); }

        public void SetAnchorX(float tMin, float tMax)
        {
            // Keeps the y anchors and changes only x; UIProgressbar stretches its bar this way.
            SetAnchor(tMin, _rectTransform.anchorMin.y, tMax, _rectTransform.anchorMax.y);
        }

        // Distances from the anchors' edges, as offsetMin (left, bottom) and offsetMax (-right, -top)
        public void SetMargin(float tLeft, float tRight, float tTop, float tBottom)
        {
            RectTransform tRect = _rectTransform;
            // sizeDelta is minus the summed margins, so with stretched anchors the rect is the
            // anchor span shrunk by them.
            Vector2 tSize = new Vector2(-tLeft - tRight, -tTop - tBottom);
            tRect.sizeDelta = tSize;
            // Places the pivot so the left and bottom edges sit tLeft and tBottom inside the
            // anchors. Example: left 10, right 30, pivot x 0.5 give sizeDelta.x -40 and x 10 - 20
            // = -10, so offsetMin.x is 10 and offsetMax.x is -30.
            tRect.anchoredPosition = new Vector2(tLeft + tSize.x * tRect.pivot.x, tBottom + tSize.y * tRect.pivot.y);
        }

        public void SetPivot(float tX, float tY)
        {
            _rectTransform.pivot = new Vector2(tX, tY);
        }

        public void SetPosition(float tX, float tY)
        {
            _rectTransform.anchoredPosition = new Vector2(tX, tY);
        }

        public void SetSize(float tWidth, float tHeight)
        {
            _rectTransform.sizeDelta = new Vector2(tWidth, tHeight);
        }

        public void SetScale(float tX, float tY)
        {
            transform.localScale = new Vector3(tX, tY, transform.localScale.z);
        }

        /// <summary>
        /// Leaves sizeDelta as it is; only anchors, pivot, position, scale and rotation are reset.
        /// </summary>
        public void ResetRectTransform()
        {
            RectTransform tRect = _rectTransform;
            SetAnchorToCenter();
            tRect.pivot = new Vector2(0.5f, 0.5f);
            tRect.anchoredPosition = Vector2.zero;
            tRect.localScale = Vector3.one;
            tRect.localRotation = Quaternion.identity;
        }

        public void SetParent(UIView tParent, bool tWorldPositionStays)
        {
            // A true tWorldPositionStays keeps the world placement and false keeps the local
            // values. A null parent moves the view to the scene root.
            transform.SetParent((tParent != null) ? tParent.transform : null, tWorldPositionStays);
        }

        public Vector2 GetCanvasSize()
        {
            Canvas tCanvas = GetComponentInParent<Canvas>();
            if (tCanvas == null)
            {
                return Vector2.zero;
            }
            // Size of the nearest Canvas on this object or a parent, or zero when there is none.
            return ((RectTransform)tCanvas.transform).rect.size;
        }

        public Camera GetCanvasCamera()
        {
            Canvas tCanvas = GetComponentInParent<Canvas>();
            if (tCanvas == null)
            {
                return null;
            }
            // Null when no Canvas is found or the Canvas has no camera set.
            return tCanvas.worldCamera;
        }

        // Children
        public T AddComponent<T>() where T : Component
        {
            return gameObject.AddComponent<T>();
        }

        // Puts a copy of the prefab under this view (or under tParent) and returns its T
        public T AddPrefab<T>(GameObject tPrefab, Transform tParent = null) where T : Component
        {
            // worldPositionStays is false, so the copy keeps the prefab's local layout under its
            // new parent.
            GameObject tObject = Instantiate(tPrefab, (tParent != null) ? tParent : transform, false);
            // Takes the prefab's name without Unity's "(Clone)" suffix.
            tObject.name = tPrefab.name;
            return tObject.GetComponent<T>();
        }

        // Makes a child view of type T and builds it with tOption
        public T AddView<T>(string tName = null, string tOption = "") where T : UIView
        {
            // Defaults to the type's name, so AddView<UIText>() makes an object called UIText.
            GameObject tObject = new GameObject(string.IsNullOrEmpty(tName) ? typeof(T).Name : tName);
            // Inherits this view's layer, so the same cameras and raycasters see the child.
            tObject.layer = gameObject.layer;
            tObject.transform.SetParent(transform, false);
            // RequireComponent on UIView brings the RectTransform along with the view.
            T tView = tObject.AddComponent<T>();
            // Runs at once, before Start, so subclasses such as UIToggle make their child parts
            // here.
            tView.OnBuild(tOption);
            return tView;
        }

        // Tweens: the UITween components of this view, called by their identity
        private List<UITween> GetTweenList(string tIdentity)
        {
            List<UITween> tList = new List<UITween>();
            foreach (UITween tTween in GetComponents<UITween>())
            {
                // A null identity selects every UITween on this object. An empty string matches
                // only tweens whose identity is empty.
                if ((tIdentity == null) || (tTween.identity == tIdentity))
                {
                    tList.Add(tTween);
                }
            }
            return tList;
        }

        public UITween GetTween(string tIdentity)
        {
            List<UITween> tList = GetTweenList(tIdentity);
            // When several tweens share an identity, the first in GetComponents order is returned.
            return (tList.Count > 0) ? tList[0] : null;
        }

        // A negative delay or duration keeps the tween's own
        public bool PlayTween(string tIdentity, float tDelay = -1, float tDuration = -1)
        {
            List<UITween> tList = GetTweenList(tIdentity);
            foreach (UITween tTween in tList)
            {
                tTween.Play(tDelay, tDuration);
            }
            // False when no tween has that identity, in which case nothing moves.
            return tList.Count > 0;
        }

        public IEnumerator PlayTween_Coroutine(string tIdentity, float tDelay = -1, float tDuration = -1)
        {
            PlayTween(tIdentity, tDelay, tDuration);
            // Waits for each tween in turn, so the wait ends when the longest has finished. A
            // tween destroyed meanwhile ends its wait.
            foreach (UITween tTween in GetTweenList(tIdentity))
            {
                while ((tTween != null) && tTween.isPlaying)
                {
                    yield return null;
                }
            }
        }

        public void SetTweenTime(string tIdentity, float tDelay, float tDuration)
        {
            foreach (UITween tTween in GetTweenList(tIdentity))
            {
                // The values are only stored: a running tween reads them on its next Update, and a
                // later Play keeps them unless it is given non-negative values.
                tTween.delay = tDelay;
                tTween.duration = tDuration;
            }
        }

        public void SetTweenProcessTime(string tIdentity, float tTime)
        {
            foreach (UITween tTween in GetTweenList(tIdentity))
            {
                // Moves the tween's clock, delay included. With delay 0.2, a time of 0.3 puts a
                // running tween 0.1 s into its movement from its next Update.
                tTween.processTime = tTime;
            }
        }

        public float GetTweenProcessTime(string tIdentity)
        {
            UITween tTween = GetTween(tIdentity);
            return (tTween != null) ? tTween.processTime : 0;
        }

        public void StopTweenAll()
        {
            foreach (UITween tTween in GetTweenList(null))
            {
                // Leaves each view where it stopped, unlike StopAndResetTweenAll, which puts each
                // back at positionFrom.
                tTween.Stop();
            }
        }

        public void StopAndResetTweenAll()
        {
            foreach (UITween tTween in GetTweenList(null))
            {
                tTween.StopAndReset();
            }
        }

        public bool isAnyTweenPlaying
        {
            get
            {
                foreach (UITween tTween in GetTweenList(null))
                {
                    if (tTween.isPlaying)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public UIFlipper GetFlipper(string tIdentity)
        {
            // Searches this view and its children, inactive ones included, and returns the first
            // match.
            foreach (UIFlipper tFlipper in GetComponentsInChildren<UIFlipper>(true))
            {
                if (tFlipper.identity == tIdentity)
                {
                    return tFlipper;
                }
            }
            return null;
        }

        // Events
        private string callbackIdentity
        {
            get
            {
                string tIdentity = identity;
                if (string.IsNullOrEmpty(tIdentity) == true)
                {
                    tIdentity = this.name;
                }
                return tIdentity;
            }
        }

        private void AddEventTriggerEntry(EventTriggerType tType, UnityAction<BaseEventData> tCallback)
        {
            // Reuses an EventTrigger already on the object and adds one only when none exists; a
            // new one is cached at once.
            EventTrigger tEventTrigger = _eventTrigger;
            if (tEventTrigger == null)
            {
                tEventTrigger = gameObject.AddComponent<EventTrigger>();
                mEventTriggerComponent = tEventTrigger;
            }
            EventTrigger.Entry tEntry = new EventTrigger.Entry();
            tEntry.eventID = tType;
            tEntry.callback.AddListener(tCallback);
            // Entries are appended, so each call adds another listener even for a type already
            // present.
            tEventTrigger.triggers.Add(tEntry);
        }

        private void SetupEventTrigger()
        {
            // Also sets the serialized flag, so a later OnStart comes back here and stops at the
            // guard.
            mEventTrigger = true;
            if (mEventTriggerReady == true)
            {
                return;
            }
            mEventTriggerReady = true;

            AddEventTriggerEntry(EventTriggerType.PointerDown, OnPointerDownBasic);
            AddEventTriggerEntry(EventTriggerType.PointerUp, OnPointerUpBasic);
            // Enter and exit keep mPointerInside current for isPointerInside.
            AddEventTriggerEntry(EventTriggerType.PointerEnter, tData => mPointerInside = true);
            AddEventTriggerEntry(EventTriggerType.PointerExit, tData => mPointerInside = false);
        }

        protected virtual void OnPointerDownBasic(BaseEventData tData)
        {
            mPress = true;
            // a press only reaches the view that the pointer is over
            mPointerInside = true;
            PointerEventData tPointer = tData as PointerEventData;
            if (tPointer != null)
            {
                // Only pointer event data carries an id and a position; other data leaves the
                // previous values.
                mPointerId = tPointer.pointerId;
                mPressPosition = tPointer.position;
                mReleasePosition = tPointer.position;
            }
            // Uses real time, so a changed timeScale does not stretch the press.
            mPressTime = Time.realtimeSinceStartup;

            if (mOnPressDelegate != null)
            {
                mOnPressDelegate(callbackIdentity, this, true);
            }
        }

        protected virtual void OnPointerUpBasic(BaseEventData tData)
        {
            // The press is cleared here, which lets OnUpdate deliver a finished run.
            mPress = false;
            PointerEventData tPointer = tData as PointerEventData;
            if (tPointer != null)
            {
                mReleasePosition = tPointer.position;
            }

            if (mOnSmartClickDelegate != null)
            {
                float tNow = Time.realtimeSinceStartup;
                // A click has to meet both limits. With press time 0.25 s and distance 10, a 0.2 s
                // tap moving 4 px counts, while a 0.4 s hold or a 15 px drag resets the run.
                if ((tNow - mPressTime <= mSmartClickPressTime) &&
                    ((mReleasePosition - mPressPosition).magnitude <= mSmartClickDistance))
                {
                    mSmartClickCount++;
                    mSmartClickTime = tNow;
                }
                else
                {
                    // A long press or a drag ends the run, and the clicks counted so far are
                    // dropped without being delivered.
                    mSmartClickCount = 0;
                }
            }

            if (mOnPressDelegate != null)
            {
                mOnPressDelegate(callbackIdentity, this, false);
            }
        }

        // tCallback(identity, view, true) on press and (.., false) on release
        public void SetOnPressDelegate(Action<string, UIView, bool> tOnPressDelegate)
        {
            mOnPressDelegate = tOnPressDelegate;
            SetupEventTrigger();
        }

        // A click is a press shorter than tPressTime that moves less than tDistance; clicks that follow each other
        // within tInterval are counted, and the count is handed on when no further click comes
        public void SetOnSmartClickDelegate(Action<string, UIView, int, Vector2, Vector2> tOnSmartClickDelegate, float tPressTime, float tInterval, float tDistance)
        {
            mOnSmartClickDelegate = tOnSmartClickDelegate;
            mSmartClickPressTime = tPressTime;
            mSmartClickInterval = tInterval;
            mSmartClickDistance = tDistance;
            // Drops any run in progress under the old settings.
            mSmartClickCount = 0;
            SetupEventTrigger();
        }

        public void AddEventTriggerCallback(Action<string, UIView, EventTriggerType> tCallback, params EventTriggerType[] tTypes)
        {
            SetupEventTrigger();
            foreach (EventTriggerType tType in tTypes)
            {
                // Each entry's lambda captures its own copy of the type.
                EventTriggerType tEventType = tType;
                // The identity is read when the event fires, so a later change of identity or name
                // shows in the callback.
                AddEventTriggerEntry(tEventType, tData => tCallback(callbackIdentity, this, tEventType));
            }
        }
    }
}
