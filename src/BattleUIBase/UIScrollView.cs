/*
 * A scroll view built on Unity's ScrollRect. OnBuild creates the child hierarchy from an option
 * string: a masked viewport, a content panel and a template item, laid out for Simple, Complex or
 * Dropdown use. At play start, OnStart binds the scrollbars and hides the template. For Complex
 * builds it also creates a fixed pool of template clones. Each frame, LateUpdate snaps the content
 * to whole items and then recycles pooled clones as the content moves, raising onUpdateItem with
 * each clone's logical index so listeners can fill it. OnUpdate runs the pointer-driven scrollbar
 * fade state machine and applies deferred scrollbar and item removals.
 */
namespace BattleUIBase
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events; 
    using UnityEngine.EventSystems;

    /// <summary>
    /// Requires a ScrollRect on the same object. Because the class extends UIImage, its own Image
    /// is turned into the translucent outline at the end of OnBuild.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class UIScrollView : UIImage
    {
        /// <summary>
        /// Event raised with a logical item index and the pooled GameObject now showing it. It
        /// fires whenever a clone is placed or recycled in Complex mode.
        /// </summary>
        [Serializable]
        public class OnUpdateItem : UnityEvent<int, GameObject> { }

        /// <summary>
        /// Stored by OnBuild from its option string. Only Complex enables pooling: StartComplex
        /// runs only for Complex, and UpdateComplex, topItemIndex and MovePositionWithItem return
        /// early for every other type.
        /// </summary>
        public enum BuildType
        {
            Unknown,
            Simple,
            Complex,
            Dropdown
        }

        /// <summary>
        /// Read back from the ScrollRect axis flags by the direction property. Unknown covers both
        /// axes on or both off, and in that case the Complex helpers read 0 and write nothing.
        /// </summary>
        public enum Direction
        {
            Unknown,
            Horizontal,
            Vertical
        }

        public enum HorizontalScrollbarPosition
        {
            Top,
            Bottom
        }

        public enum VerticalScrollbarPosition
        {
            Left,
            Right,
        }

        /// <summary>
        /// Panel the ScrollRect moves, assigned by OnBuild. Complex mode parents the pooled clones
        /// here and sets its length along the scroll axis.
        /// </summary>
        public UIView content = null;
        /// <summary>
        /// Template that StartComplex and AddItem(string) clone. In play mode OnStart deactivates
        /// it, so only clones are shown.
        /// </summary>
        public UIView item = null;
        // Enable
        public bool horizontal
        {
            // Both axis flags forward to the ScrollRect and read false, or ignore writes, when no
            // ScrollRect is found.
            get
            {
                ScrollRect tScrollRect = _scrollRect;
                if (tScrollRect == null)
                {
                    return false;
                }
                return tScrollRect.horizontal;
            }

            set
            {
                ScrollRect tScrollRect = _scrollRect;
                if (tScrollRect == null)
                {
                    return;
                }
                tScrollRect.horizontal = value;
            }
        }
        public bool vertical
        {
            get
            {
                ScrollRect tScrollRect = _scrollRect;
                if (tScrollRect == null)
                {
                    return false;
                }
                return tScrollRect.vertical;
            }

            set
            {
                ScrollRect tScrollRect = _scrollRect;
                if (tScrollRect == null)
                {
                    return;
                }
                tScrollRect.vertical = value;
            }
        }
        // Scroll Bar
        public UIScrollbar horizontalScrollbar = null;
        public UIScrollbar verticalScrollbar = null;
        /// <summary>
        /// Scrollbar placement is serialized but hidden from the inspector. Changes made through
        /// the properties below re-run the layout.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private HorizontalScrollbarPosition mHorizontalScrollbarPosition = HorizontalScrollbarPosition.Bottom;
        [HideInInspector]
        [SerializeField]
        private VerticalScrollbarPosition mVerticalScrollbarPosition = VerticalScrollbarPosition.Right;
        public HorizontalScrollbarPosition horizontalScrollbarPosition
        {
            get
            {
                return mHorizontalScrollbarPosition;
            }

            set
            {
                // The layout is re-run only on a real change. If no scrollbar exists yet, the
                // value is just stored, and AddHorizontalScrollbar applies it later through
                // ResetHorizontalScrollbar.
                if (mHorizontalScrollbarPosition != value)
                {
                    mHorizontalScrollbarPosition = value;
                    ResetHorizontalScrollbar();
                }
            }
        }
        public VerticalScrollbarPosition verticalScrollbarPosition
        {
            get
            {
                return mVerticalScrollbarPosition;
            }

            set
            {
                if (mVerticalScrollbarPosition != value)
                {
                    mVerticalScrollbarPosition = value;
                    ResetVerticalScrollbar();
                }
            }
        }
        // Fade
        private int mScrollbarFadeState = 0;    // 0: Disable, 1: FadeIn, 2: Show, 3: Hold, 4: FadeOut
        /// <summary>
        /// Time offset added to the elapsed time, so a fade that starts partway continues from the
        /// current alpha instead of jumping. mScrollbarFadeAlpha holds the last alpha written.
        /// mScrollbarBaseTime is the realtimeSinceStartup value when the current state began, so
        /// fades ignore Time.timeScale.
        /// </summary>
        private float mScrollbarFadeTime = 0;
        private float mScrollbarFadeAlpha = 0;
        private float mScrollbarBaseTime = 0;
        [HideInInspector]
        [SerializeField]
        private bool mScrollbarFadeEnabled = true;
        /// <summary>
        /// Durations are in seconds. A fade-in or fade-out duration of zero or less makes
        /// ProcessScrollbarFade jump straight to the end alpha. A hold of zero sends the bar to
        /// fade-out as soon as the pointer is released.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private float mScrollbarFadeInDuration = 0.2f;
        [HideInInspector]
        [SerializeField]
        private float mScrollbarFadeHoldDuration = 1.0f;
        [HideInInspector]
        [SerializeField]
        private float mScrollbarFadeOutDuration = 0.2f;
        public bool scrollbarFadeEnabled
        {
            get
            {
                return mScrollbarFadeEnabled;
            }

            set
            {
                mScrollbarFadeEnabled = value;
            }
        }
        public float scrollbarFadeInDuration
        {
            get
            {
                return mScrollbarFadeInDuration;
            }

            set
            {
                mScrollbarFadeInDuration = value;
            }
        }
        public float scrollbarFadeHoldDuration
        {
            get
            {
                return mScrollbarFadeHoldDuration;
            }

            set
            {
                mScrollbarFadeHoldDuration = value;
            }
        }
        public float scrollbarFadeOutDuration
        {
            get
            {
                return mScrollbarFadeOutDuration;
            }

            set
            {
                mScrollbarFadeOutDuration = value;
            }
        }
        /// <summary>
        /// displayItemCount is the size of the Complex pool, and it is only read when the pool is
        /// built and when recycling. maxItemCount bounds the logical indexes when infinity is
        /// false. With infinity true, movement is unrestricted and no clone is hidden for being out
        /// of range.
        /// </summary>
        public int displayItemCount = 10;
        public int maxItemCount = 100;
        public BuildType buildType = BuildType.Unknown;
        public bool infinity = false;
        /// <summary>
        /// When snap is on, ExecuteSnap eases the content onto the nearest whole-item offset over
        /// snapTime seconds. A snapTime of zero or less jumps there at once.
        /// </summary>
        public bool snap = false;
        public float snapTime = 0.25f;
        public bool isMoving
        {
            get
            {
                // True for any nonzero velocity, including slow leftover inertia.
                if (_scrollRect.velocity.magnitude > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// mStartup makes StartComplex build the pool only once. mBasePosition is the scroll
        /// offset, in whole item steps, that UpdateComplex compares against. mItemList holds the
        /// pooled clones in on-screen order. mCurrentItemIndex is the logical index of
        /// mItemList[0].
        /// </summary>
        private bool mStartup = false;
        private float mBasePosition = 0;
        private List<UIView> mItemList = new List<UIView>();
        private int mCurrentItemIndex = 0;
        public OnUpdateItem onUpdateItem = new OnUpdateItem();
        /// <summary>
        /// ExecuteSnap also sets this to -1 once a snap finishes. It stays -1 until a press or a
        /// fast fling resets it to 0, which prevents re-snapping every frame.
        /// </summary>
        private int mSnapping = 0;  // 0 none, 1 processing
        private float mSnapFromPosition = 0;
        private float mSnapToPosition = 0;
        private float mSnapBaseTime = 0;

        /// <summary>
        /// Removals are queued here and carried out in the next OnUpdate. The item removal runs
        /// only once both an identity and a nonzero instance id have been set.
        /// </summary>
        private bool mRemoveHorizontalScrollbar = false;
        private bool mRemoveVerticalScrollbar = false;
        private string mRemoveItemIdentity = null;
        private int mRemoveItemInstance = 0;

        /// <summary>
        /// Single optional callbacks that receive this view's identity, falling back to the object
        /// name, alongside the event data.
        /// </summary>
        private Action<string, UIView, Vector2> mOnValueChangedDelegate = null;
        private Action<string, UIScrollView, int, GameObject> mOnUpdateItemDelegate = null;
        /// <summary>
        /// CanvasGroups on the scrollbars, looked up lazily by ProcessScrollbarFade and used to set
        /// their alpha.
        /// </summary>
        private CanvasGroup mHorizontalScrollbarCanvasGroup = null;
        private CanvasGroup mVerticalScrollbarCanvasGroup = null;

        /// <summary>
        /// Builds the whole child hierarchy. The option is matched case-insensitively against sh,
        /// sv, ch, cv and dropdown. Any other value, including the empty default, gives
        /// BuildType.Unknown with both axes scrolling and no content or template.
        /// </summary>
        protected override void OnBuild(string tOption = "")
        {
            ScrollRect tScrollRect = _scrollRect;
            if (tScrollRect == null)
            {
                tScrollRect = gameObject.AddComponent<ScrollRect>();
            }

            // If the ScrollRect still cannot be obtained after AddComponent, nothing is built.
            if (tScrollRect == null)
            {
                return;
            }

            Image tImage = _image;

            // V: Vetical
            // H: Horizontal
            // S: Simple
            // C: Complex
            // dropdown: Dropdown

            BuildType tBuildType = BuildType.Unknown;
            Direction tDirection = Direction.Unknown;
            if (tOption.ToLower() == "sh")
            {
                tBuildType = BuildType.Simple;
                tDirection = Direction.Horizontal;
            }
            else if (tOption.ToLower() == "sv")
            {
                tBuildType = BuildType.Simple;
                tDirection = Direction.Vertical;
            }
            else if (tOption.ToLower() == "ch")
            {
                tBuildType = BuildType.Complex;
                tDirection = Direction.Horizontal;
            }
            else if (tOption.ToLower() == "cv")
            {
                tBuildType = BuildType.Complex;
                tDirection = Direction.Vertical;
            }
            else if (tOption.ToLower() == "dropdown")
            {
                tBuildType = BuildType.Dropdown;
                tDirection = Direction.Vertical;
            }
            buildType = tBuildType;

            // The default length is half the shorter canvas side, or 100 when the canvas size is
            // not positive. For example, a 1920x1080 canvas gives 540, so a horizontal view is
            // sized 540x405 and a vertical one 405x540.
            float tDefWidthHeight = 100;
            Vector2 tCanvasSize = GetCanvasSize();
            if ((tCanvasSize.x > 0) && (tCanvasSize.y > 0))
            {
                if (tCanvasSize.x <= tCanvasSize.y)
                {
                    tDefWidthHeight = tCanvasSize.x;
                }
                else
                {
                    tDefWidthHeight = tCanvasSize.y;
                }
                tDefWidthHeight = tDefWidthHeight * 0.5f;
            }

            ResetRectTransform();

            if (tDirection == Direction.Horizontal)
            {
                tScrollRect.horizontal = true;
                tScrollRect.vertical = false;
                SetSize(tDefWidthHeight, tDefWidthHeight * 0.75f);
            }
            else if (tDirection == Direction.Vertical)
            {
                tScrollRect.horizontal = false;
                tScrollRect.vertical = true;
                SetSize(tDefWidthHeight * 0.75f, tDefWidthHeight);
            }
            else
            {
                tScrollRect.horizontal = true;
                tScrollRect.vertical = true;
                SetSize(tDefWidthHeight, tDefWidthHeight);
            }

            // Dropdown lists are clamped so the options cannot be dragged past either end.
            if (tBuildType == BuildType.Dropdown)
            {
                tScrollRect.movementType = ScrollRect.MovementType.Clamped;
            }

            // Viewport
            UIImage tViewport = AddView<UIImage>("Viewport");
            // The viewport covers the whole view with a top-left pivot. Its Mask clips the
            // content, and showMaskGraphic false keeps the viewport image from drawing while it
            // still acts as the stencil.
            tViewport.SetAnchorToStretch();
            tViewport.SetMargin(0, 0, 0, 0);
            tViewport.SetPivot(0, 1);
            
            tScrollRect.viewport = tViewport._rectTransform;
            
            Mask tViewportMask = tViewport.gameObject.AddComponent<Mask>();
            tViewportMask.showMaskGraphic = false;

            // Content
            UIView tContent = CreateContent(tViewport, tBuildType, tDirection);
            // Content is null for a Dropdown build without a UIDropdown parent. Then the
            // ScrollRect gets no content and no template is made.
            if (tContent != null)
            {
                tScrollRect.content = tContent._rectTransform;
                content = tContent;

                // Item
                UIView tItem = CreateTemplateItem(tContent, tBuildType, tDirection);
                if (tItem != null)
                {
                    item = tItem;
                }
            }

            // Outline
            tImage.sprite = Resources.Load<Sprite>("Textures/UIBlank");
            // A white outline at alpha 63 of 255, about 25% opacity.
            tImage.color = new Color32(255, 255, 255, 63);
            tImage.type = Image.Type.Sliced;
        }

        /// <summary>
        /// Creates the content panel. Simple content uses a layout group plus ContentSizeFitter, so
        /// it grows with its children along the scroll axis and stretches across the other. Complex
        /// content is only anchored here; StartComplex later sets its length. Dropdown content
        /// takes the height of the parent UIDropdown.
        /// </summary>
        private UIView CreateContent(UIView tParent, BuildType tBuildType, Direction tDirection)
        {
            UIView tContentItem = null;

            if ((tBuildType == BuildType.Simple) || (tBuildType == BuildType.Complex))
            {
                tContentItem = tParent.AddView<UIView>("Content");
                if (tBuildType == BuildType.Simple)
                {
                    tContentItem.AddComponent<ContentSizeFitter>();

                    // The view size is used only in the no-direction branch, where the content is
                    // a fixed box the size of the view.
                    Vector2 tSize = size;

                    if (tDirection == Direction.Horizontal)
                    {
                        tContentItem.SetAnchorToLeftStretch();
                        tContentItem.SetMargin(0, 0, 0, 0);
                        tContentItem._h = 0;
                        tContentItem._x = 0;
                        tContentItem._y = 0;
                        tContentItem.SetPivot(0, 1);
                        tContentItem._contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                        tContentItem._contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
                        tContentItem.AddComponent<HorizontalLayoutGroup>();
                        tContentItem._horizontalLayoutGroup.childAlignment = TextAnchor.UpperLeft;
                    }
                    else if (tDirection == Direction.Vertical)
                    {
                        tContentItem.SetAnchorToStretchTop();
                        tContentItem.SetMargin(0, 0, 0, 0);
                        tContentItem._w = 0;
                        tContentItem._y = 0;
                        tContentItem._x = 0;
                        tContentItem.SetPivot(0, 1);
                        tContentItem._contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                        tContentItem._contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                        tContentItem.AddComponent<VerticalLayoutGroup>();
                        tContentItem._verticalLayoutGroup.childAlignment = TextAnchor.UpperLeft;
                    }
                    else
                    {
                        tContentItem.SetAnchorToLeftTop();
                        tContentItem._w = tSize.x;
                        tContentItem._h = tSize.y;
                        tContentItem._x = 0;
                        tContentItem._y = 0;
                        tContentItem.SetPivot(0, 1);
                    }
                }
                else if (tBuildType == BuildType.Complex)
                {
                    // Complex content is left unsized on purpose. StartComplex and RefreshItem set
                    // its length through contentSize.
                    if (tDirection == Direction.Horizontal)
                    {
                        tContentItem.SetAnchorToLeftStretch();
                        tContentItem.SetPivot(0, 0.5f);
                    }
                    if (tDirection == Direction.Vertical)
                    {
                        tContentItem.SetAnchorToStretchTop();
                        tContentItem.SetPivot(0.5f, 1);
                    }
                }

            }
            else if (tBuildType == BuildType.Dropdown)
            {
                UIDropdown tDropdown = null;
                // Dropdown content needs a UIDropdown on the parent object; without one this
                // returns null and the build stops at the viewport.
                if (transform.parent != null)
                {
                    tDropdown = transform.parent.gameObject.GetComponent<UIDropdown>();
                }
                if (tDropdown == null)
                {
                    return null;
                }

                tContentItem = tParent.AddView<UIView>("Content");
                tContentItem.SetAnchorToStretchTop();
                tContentItem.SetMargin(0, 0, 0, 0);
                tContentItem._w = 0;
                tContentItem._h = tDropdown._h;
                tContentItem._y = 0;
                tContentItem._x = 0;
                tContentItem.SetPivot(0.5f, 1);
            }

            return tContentItem;
        }

        /// <summary>
        /// Creates the template item. For a Simple build the template gets a LayoutElement whose
        /// minimum length along the scroll axis is one eighth of the view, for example minHeight
        /// 67.5 for a 540-high view.
        /// </summary>
        private UIView CreateTemplateItem(UIView tParent, BuildType tBuildType, Direction tDirection)
        {
            UIView tTemplateItem = null;

            if ((tBuildType == BuildType.Simple) || (tBuildType == BuildType.Complex))
            {
                if (tBuildType == BuildType.Simple)
                {
                    UIImage tSimpleItem = tParent.AddView<UIImage>("Item(Template)");
                    tSimpleItem.sprite = Resources.Load<Sprite>("UIBlank");
                    tSimpleItem.color = Color.white;
                    tSimpleItem.type = Image.Type.Sliced;
                    tSimpleItem.AddComponent<LayoutElement>();
                    if (tDirection == Direction.Horizontal)
                    {
                        tSimpleItem._layoutElement.minWidth = _w * 0.125f;
                    }
                    if (tDirection == Direction.Vertical)
                    {
                        tSimpleItem._layoutElement.minHeight = _h * 0.125f;
                    }
                    tTemplateItem = tSimpleItem;
                }
                else if (tBuildType == BuildType.Complex)
                {
                    // The Complex template stretches across the view and is one fifth of its
                    // length along the scroll axis; a 540-high view gives 108. itemSize reads this
                    // value, so it sets the step for pooling, snapping and index maths.
                    UIImage tComplexItem = tParent.AddView<UIImage>("Item(Template)");
                    tComplexItem.sprite = Resources.Load<Sprite>("UIBlank");
                    tComplexItem.color = Color.white;
                    tComplexItem.type = Image.Type.Sliced;
                    if (tDirection == Direction.Horizontal)
                    {
                        tComplexItem.SetAnchorToLeftStretch();
                        tComplexItem.SetPivot(0, 0.5f);
                        tComplexItem._w = _w * 0.2f;
                    }
                    if (tDirection == Direction.Vertical)
                    {
                        tComplexItem.SetAnchorToStretchTop();
                        tComplexItem.SetPivot(0.5f, 1);
                        tComplexItem._h = _h * 0.2f;
                    }
                    tTemplateItem = tComplexItem;
                }
            }
            else if (tBuildType == BuildType.Dropdown)
            {
                UIDropdown tDropdown = null;
                if (transform.parent != null)
                {
                    tDropdown = transform.parent.gameObject.GetComponent<UIDropdown>();
                }
                if (tDropdown == null)
                {
                    return null;
                }

                // The Dropdown template is a toggle row as tall as the dropdown. The checkmark
                // sits at the left at 66% of the row height, and the label is stretched with
                // margins.
                UIToggle tToggle = tParent.AddView<UIToggle>("Item(Template)");
                tToggle.SetAnchorToStretchMiddle();
                tToggle._h = tDropdown._h;
                tToggle.background.SetAnchorToStretch();
                tToggle.background.sprite = Resources.Load<Sprite>("UIBlank");
                tToggle.background.name = "Item Background";
                tToggle.checkmark.SetAnchorToLeftMiddle();
                tToggle.checkmark.SetPosition(10, 0);
                tToggle.checkmark.SetSize(tToggle._h * 0.66f, tToggle._h * 0.66f);
                tToggle.checkmark.name = "Item Chackmark";
                tToggle.label.SetAnchorToStretch();
                tToggle.label.SetMargin(20, 10, 2, 1);
                tToggle.label.alignment = TextAnchor.MiddleLeft;
                tToggle.label.color = new Color32(50, 50, 50, 255);
                tToggle.label.fontSize = 0;
                tToggle.label.text = "Option A";
                tToggle.label.name = "Item Label";

                // Points the dropdown's itemText at this label, so the dropdown writes each
                // option's text into the cloned rows.
                tDropdown._dropdown.itemText = tToggle.label._text;

                tTemplateItem = tToggle;
            }

            return tTemplateItem;
        }

        /// <summary>
        /// Runs only in play mode. It hides the template, binds the scrollbar references into the
        /// ScrollRect and subscribes OnValueChangedInner. It resets the fade to Disable and, for
        /// Complex builds, creates the pool. Scrollbars are bound to the ScrollRect only here, not
        /// in AddHorizontalScrollbar or AddVerticalScrollbar.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            if (Application.isPlaying == true)
            {
                if (item != null)
                {
                    item.SetActive(false);
                }

                if (_scrollRect != null)
                {
                    if (horizontalScrollbar != null)
                    {
                        _scrollRect.horizontalScrollbar = horizontalScrollbar._scrollbar;
                    }
                    if (verticalScrollbar != null)
                    {
                        _scrollRect.verticalScrollbar = verticalScrollbar._scrollbar;
                    }

                    _scrollRect.onValueChanged.AddListener(OnValueChangedInner);
                }

                // Uses the same condition as OnUpdate, so the fade starts fully transparent only
                // when it will actually be driven.
                if (mScrollbarFadeEnabled && isEventTrigger)
                {
                    mScrollbarFadeState = 0;
                    mScrollbarFadeTime = 0;
                    mScrollbarFadeAlpha = 0;
                }

                if (buildType == BuildType.Complex)
                {
                    StartComplex();
                }
            }
        }
        
        /// <summary>
        /// Builds the Complex pool once. It returns true only on the run that creates the pool,
        /// which lets RefreshItem tell whether it must re-lay existing clones. It returns false
        /// when content or the template is missing, or when the pool already exists.
        /// </summary>
        private bool StartComplex()
        {
            if ((content == null) || (item == null))
            {
                return false;
            }

            if (mStartup == true)
            {
                return false;
            }

            mCurrentItemIndex = 0;
            mBasePosition = 0;
            movePosition = 0;

            float tItemSize = itemSize;

            if (infinity == true)
            {
                // The content is only as long as the pool in infinite mode and as long as every
                // item in finite mode. For example, itemSize 108 and maxItemCount 100 give 10800.
                contentSize = tItemSize * displayItemCount;
            }
            else
            {
                contentSize = tItemSize * maxItemCount;
            }

            // Subscribed before the loop so the delegate also sees the first fills. The mStartup
            // guard keeps it from being added twice.
            onUpdateItem.AddListener(OnUpdateItemInner);

            for (int i = 0; i < displayItemCount; i++)
            {
                // Clone i is named by its index, placed i item lengths from the top, activated and
                // then announced with index i.
                UIView tItem = GameObject.Instantiate(item);
                tItem.SetParent(content, false);
                tItem.name = i.ToString();

                SetItemPosition(tItem, tItemSize * i);

                mItemList.Add(tItem);

                tItem.SetActive(true);

                onUpdateItem.Invoke(i, tItem.gameObject);
            }

            // Finite lists bounce at the ends. Infinite lists may move beyond the content, and
            // recycling supplies the indexes there.
            if (infinity == false)
            {
                _scrollRect.movementType = ScrollRect.MovementType.Elastic;
            }
            else
            {
                _scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
            }

            mStartup = true;

            return true;
        }

        /// <summary>
        /// Scrolls back to the start and re-raises onUpdateItem for pooled clones 0 to Count-1, for
        /// example after the data changed. If the pool did not exist yet, the StartComplex call
        /// builds it and the rest is skipped.
        /// </summary>
        public void RefreshItem()
        {
            if (StartComplex() == true)
            {
                return;
            }

            mCurrentItemIndex = 0;
            mBasePosition = 0;
            movePosition = 0;

            float tItemSize = itemSize;

            if (infinity == true)
            {
                contentSize = tItemSize * displayItemCount;
            }
            else
            {
                contentSize = tItemSize * maxItemCount;
            }

            int tCount = 0;
            tCount = mItemList.Count;
            for (int i = 0; i < tCount; i++)
            {
                UIView tItem = mItemList[i];

                SetItemPosition(tItem, tItemSize * i);

                tItem.SetActive(true);

                onUpdateItem.Invoke(i, tItem.gameObject);
            }
        }

        /// <summary>
        /// Worked out from the ScrollRect flags on every read, so toggling horizontal or vertical
        /// at runtime changes how every Complex helper measures and places items.
        /// </summary>
        public Direction direction
        {
            get
            {
                ScrollRect tScrollRect = _scrollRect;
                if ((tScrollRect.horizontal == true) && (tScrollRect.vertical == false))
                {
                    return Direction.Horizontal;
                }
                else if ((tScrollRect.horizontal == false) && (tScrollRect.vertical == true))
                {
                    return Direction.Vertical;
                }
                return Direction.Unknown;
            }
        }

        /// <summary>
        /// Scroll offset along the active axis. Vertical negates _Y so both axes match the sign
        /// used by SetItemPosition. Values falling below mBasePosition mean the content has moved
        /// toward later items, as UpdateComplex assumes.
        /// </summary>
        private float movePosition
        {
            get
            {
                if (direction == Direction.Horizontal)
                {
                    return content._X;
                }
                else if (direction == Direction.Vertical)
                {
                    return -content._Y;
                }
                return 0;
            }

            set
            {
                if (direction == Direction.Horizontal)
                {
                    content._X = value;
                }

                if (direction == Direction.Vertical)
                {
                    content._Y = -value;
                }
            }
        }

        /// <summary>
        /// Content length along the scroll axis; it reads 0 and ignores writes when direction is
        /// Unknown.
        /// </summary>
        private float contentSize
        {
            get
            {
                if (direction == Direction.Horizontal)
                {
                    return content._w;
                }
                else if (direction == Direction.Vertical)
                {
                    return content._h;
                }
                return 0;
            }

            set
            {
                if (direction == Direction.Horizontal)
                {
                    content._w = value;
                }

                if (direction == Direction.Vertical)
                {
                    content._h = value;
                }
            }
        }

        /// <summary>
        /// Template length along the scroll axis, or 0 without a template or an active axis.
        /// </summary>
        private float itemSize
        {
            get
            {
                if (item != null)
                {
                    if (direction == Direction.Horizontal)
                    {
                        return item._w;
                    }
                    else if (direction == Direction.Vertical)
                    {
                        return item._h;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Item i sits at offset itemSize*i. The vertical value is negated so later items go
        /// downward from the top pivot.
        /// </summary>
        private void SetItemPosition(UIView tItem, float tPosition)
        {
            if (direction == Direction.Horizontal)
            {
                tItem._x = tPosition;
            }

            if (direction == Direction.Vertical)
            {
                tItem._y = -tPosition;
            }
        }

        /// <summary>
        /// Rounds movePosition to the nearest whole item and negates it, so scrolling forward gives
        /// positive indexes. Example with itemSize 100: position -240 truncates to -2; -200 is 40
        /// away and -300 is 60 away, so the result is 2. Position -250 ties, the further candidate
        /// wins, and the result is 3. Non-Complex views return 0.
        /// </summary>
        public int topItemIndex
        {
            get
            {
                if (buildType != BuildType.Complex)
                {
                    return 0;
                }

                float tPosition = movePosition;
                float tSize = itemSize;
                int tIndex = (int)(tPosition / tSize);

                float tIsExact = tSize * tIndex;
                float tIsUpper;
                int tLowerIndex;
                if (tPosition < 0)
                {
                    tIsUpper = tSize * (tIndex - 1);
                    tLowerIndex = tIndex - 1;
                }
                else
                {
                    tIsUpper = tSize * (tIndex + 1);
                    tLowerIndex = tIndex + 1;
                }
                float tExactAbs = Mathf.Abs(tIsExact - tPosition);
                float tUpperAbs = Mathf.Abs(tIsUpper - tPosition);

                if (tExactAbs < tUpperAbs)
                {
                    tIndex = -tIndex;
                }
                else
                {
                    tIndex = -tLowerIndex;
                }

                return tIndex;
            }
        }

        void LateUpdate()
        {
            if (Application.isPlaying == true)
            {
                // Snapping runs before recycling, so the pool is laid out for the snapped position
                // in the same frame.
                ExecuteSnap();

                UpdateComplex();
            }
        }

        /// <summary>
        /// Eases the content onto the nearest whole-item offset once the user lets go and movement
        /// is slow.
        /// </summary>
        private void ExecuteSnap()
        {
            if (snap == false)
            {
                return;
            }

            // A press, or a velocity above 100 units per second, cancels any snap and resets the
            // state to 0, so a new target is chosen after release. Below that speed the velocity
            // is zeroed every frame, which stops inertia so the snap takes over.
            if ((_scrollRect.velocity.magnitude > 100) || (mPress == true))
            {
                mSnapping = 0;
                return;
            }
            _scrollRect.velocity = Vector2.zero;

            // Snap
            // 0: none, -1: end, 1: process
            if (mSnapping == 0)
            {
                mSnapFromPosition = movePosition;

                float tSize = itemSize;
                // Picks the target with the same rounding as topItemIndex. With itemSize 100 and
                // start -240, -200 (40 away) beats -300 (60 away), so the target is -200.
                int tIndex = (int)(mSnapFromPosition / tSize);
                float tIsExact = tSize * tIndex;
                float tIsLower;
                if (mSnapFromPosition < 0)
                {
                    tIsLower = tSize * (tIndex - 1);
                }
                else
                {
                    tIsLower = tSize * (tIndex + 1);
                }
                float tExactAbs = Mathf.Abs(tIsExact - mSnapFromPosition);
                float tLowerAbs = Mathf.Abs(tIsLower - mSnapFromPosition);

                if (tExactAbs < tLowerAbs)
                {
                    mSnapToPosition = tIsExact;
                }
                else
                {
                    mSnapToPosition = tIsLower;
                }

                if (snapTime <= 0)
                {
                    movePosition = mSnapToPosition;
                    mSnapping = -1;
                    return;
                }

                mSnapBaseTime = Time.realtimeSinceStartup;
                mSnapping = 1;
            }

            if (mSnapping == 1)
            {
                // Progress is elapsed real time over snapTime, capped at 1. The eased share of the
                // total distance is added to the start position, and the last frame sets the exact
                // target so float error cannot leave a gap.
                float tTime = Time.realtimeSinceStartup - mSnapBaseTime;
                float tKey = tTime / snapTime;
                if (tKey > 1)
                {
                    tKey = 1;
                }

                float tValue = (float)(mSnapToPosition - mSnapFromPosition);
                tValue = UITween.GetValue(0, tValue, tKey, UITween.ProcessType.Ease, UITween.EaseType.easeOutQuad, null);

                movePosition = mSnapFromPosition + tValue;

                if (tKey >= 1)
                {
                    movePosition = mSnapToPosition;
                    mSnapping = -1;
                }
            }
        }

        /// <summary>
        /// Shifts the content by tCount item lengths. Positive counts raise movePosition, toward
        /// the start of the list. The pool is updated at once instead of on the next LateUpdate.
        /// </summary>
        public void MovePositionWithItem(int tCount)
        {
            if (buildType != BuildType.Complex)
            {
                return;
            }

            movePosition += itemSize * tCount;

            UpdateComplex();
        }

        /// <summary>
        /// Keeps the pool around the visible area by holding movePosition - mBasePosition within
        /// (-3, -2] item lengths. Each loop step moves mBasePosition one item and moves one clone.
        /// With itemSize 100, displayItemCount 10 and a fresh pool at 0, the second loop runs
        /// twice, so clones cover indexes -2 to 7, and -2 and -1 are hidden in finite mode.
        /// </summary>
        private void UpdateComplex()
        {
            if (buildType != BuildType.Complex)
            {
                return;
            }

            // Scrolled more than three items forward: the first clone moves to the end. It goes to
            // logical index mCurrentItemIndex + displayItemCount, placed at that index times
            // itemSize, and mCurrentItemIndex then advances.
            while (movePosition - mBasePosition < -itemSize * 3)
            {
                mBasePosition -= itemSize;

                UIView tItem = mItemList[0];
                mItemList.RemoveAt(0);
                mItemList.Add(tItem);
                float tNewPosition = itemSize * displayItemCount + itemSize * mCurrentItemIndex;
                SetItemPosition(tItem, tNewPosition);

                int i = mCurrentItemIndex + displayItemCount;
                // Out-of-range clones are hidden in finite mode but onUpdateItem still fires for
                // them. Listeners must therefore accept indexes below 0 or at maxItemCount and
                // above, and in infinite mode any index at all.
                if (infinity == false)
                {
                    if ((i < 0) || (i >= maxItemCount))
                    {
                        tItem.SetActive(false);
                    }
                    else
                    {
                        tItem.SetActive(true);
                    }
                }
                    
                onUpdateItem.Invoke(i, tItem.gameObject);

                mCurrentItemIndex++;
            }

            // Fewer than two items past the base: the last clone moves to the front as index
            // mCurrentItemIndex - 1. The last slot is taken as displayItemCount - 1, which matches
            // the pool size only while displayItemCount is unchanged since StartComplex.
            while (movePosition - mBasePosition > -itemSize * 2)
            {
                mBasePosition += itemSize;

                int tLastIndex = (displayItemCount - 1);
                UIView tItem = mItemList[tLastIndex];
                mItemList.RemoveAt(tLastIndex);
                mItemList.Insert(0, tItem);
                mCurrentItemIndex--;
                float tNewPosition = itemSize * mCurrentItemIndex;
                SetItemPosition(tItem, tNewPosition);

                if (infinity == false)
                {
                    if ((mCurrentItemIndex < 0) || (mCurrentItemIndex >= maxItemCount))
                    {
                        tItem.SetActive(false);
                    }
                    else
                    {
                        tItem.SetActive(true);
                    }
                }

                onUpdateItem.Invoke(mCurrentItemIndex, tItem.gameObject);
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // The fade is driven only in play mode with fade enabled and isEventTrigger set, the
            // same condition OnStart uses to reset it.
            if ((Application.isPlaying == true) && (mScrollbarFadeEnabled == true) && (isEventTrigger == true))
            {
                ProcessScrollbarFade();
            }

            // Queued removals are applied here and their flags cleared, so each request runs once.
            // The item removal is skipped until both its identity and its nonzero instance id are
            // set.
            if (mRemoveHorizontalScrollbar == true)
            {
                RemoveHorizontalScrollbar();
                mRemoveHorizontalScrollbar = false;
            }

            if (mRemoveVerticalScrollbar == true)
            {
                RemoveVerticalScrollbar();
                mRemoveVerticalScrollbar = false;
            }

            if ((string.IsNullOrEmpty(mRemoveItemIdentity) == false) && (mRemoveItemInstance != 0))
            {
                RemoveItem(mRemoveItemIdentity, mRemoveItemInstance);
                mRemoveItemIdentity = null;
                mRemoveItemInstance = 0;
            }
        }

        /// <summary>
        /// True when a horizontal scrollbar reference exists. Setting true creates one at once;
        /// setting false only queues removal for the next OnUpdate.
        /// </summary>
        public bool isHorizontalScrollber
        {
            get
            {
                if (horizontalScrollbar == null)
                {
                    return false;
                }
                return true;
            }

            set
            {
                if (value == true)
                {
                    AddHorizontalScrollbar();
                }
                else
                {
                    mRemoveHorizontalScrollbar = true;
                }
            }
        }

        /// <summary>
        /// Creates a child scrollbar with option H and lays it out. It does nothing if one already
        /// exists or no ScrollRect is found.
        /// </summary>
        public void AddHorizontalScrollbar()
        {
            if (horizontalScrollbar != null)
            {
                return;
            }

            ScrollRect tScrollRect = _scrollRect;
            if (tScrollRect != null)
            {
                UIScrollbar tUIScrollbar = AddView<UIScrollbar>("Scrollber(H)", "H");
                horizontalScrollbar = tUIScrollbar;

                ResetHorizontalScrollbar();
            }
        }

        public void ResetHorizontalScrollbar()
        {
            if (horizontalScrollbar == null)
            {
                return;
            }

            UIScrollbar tScrollbar = horizontalScrollbar;
            if (tScrollbar == null)
            {
                return;
            }

            // Top places a 30-unit bar stretched across the top edge; Bottom places it across the
            // bottom edge.
            if (mHorizontalScrollbarPosition == HorizontalScrollbarPosition.Top)
            {
                tScrollbar.SetAnchorToStretchTop();
                tScrollbar.SetMargin(0, 0, 0, 0);
                tScrollbar._y = 0;
                tScrollbar._h = 30;
                tScrollbar._w = 0;
                tScrollbar.SetPivot(0, 1);
            }
            else if (mHorizontalScrollbarPosition == HorizontalScrollbarPosition.Bottom)
            {
                tScrollbar.SetAnchorToStretchBottom();
                tScrollbar.SetMargin(0, 0, 0, 0);
                tScrollbar._y = 0;
                tScrollbar._h = 30;
                tScrollbar._w = 0;
                tScrollbar.SetPivot(0, 0);
            }

            // With AutoHideAndExpandViewport, the ScrollRect hides the bar when the content fits
            // and lets the viewport use that space. A spacing of 0 makes the bar sit flush against
            // the viewport.
            _scrollRect.horizontalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHideAndExpandViewport;
            _scrollRect.horizontalScrollbarSpacing = 0;
        }

        public void RemoveHorizontalScrollbar()
        {
            if (horizontalScrollbar == null)
            {
                return;
            }

            // DestroyImmediate is used outside play mode because Destroy cannot be used in the
            // editor. The reference is cleared either way so the bar can be re-added.
            if (Application.isPlaying == false)
            {
                DestroyImmediate(horizontalScrollbar.gameObject);
            }
            else
            {
                Destroy(horizontalScrollbar.gameObject);
            }
            horizontalScrollbar = null;
        }

        /// <summary>
        /// Same as the horizontal flag: adding happens at once, and removal waits for the next
        /// OnUpdate.
        /// </summary>
        public bool isVerticalScrollber
        {
            get
            {
                if (verticalScrollbar == null)
                {
                    return false;
                }
                return true;
            }

            set
            {
                if (value == true)
                {
                    AddVerticalScrollbar();
                }
                else
                {
                    mRemoveVerticalScrollbar = true;
                }
            }
        }

        public void AddVerticalScrollbar()
        {
            if (verticalScrollbar != null)
            {
                return;
            }

            ScrollRect tScrollRect = _scrollRect;
            if (tScrollRect != null)
            {
                // Creates a child scrollbar with option V; it does nothing if one exists or no
                // ScrollRect is found.
                UIScrollbar tUIScrollbar = AddView<UIScrollbar>("Scrollbar(V)", "V");
                verticalScrollbar = tUIScrollbar;
                
                ResetVerticalScrollbar();
            }
        }

        public void ResetVerticalScrollbar()
        {
            if (verticalScrollbar == null)
            {
                return;
            }

            UIScrollbar tScrollbar = verticalScrollbar;
            if (tScrollbar == null)
            {
                return;
            }

            // Left and Right each place a 30-unit bar stretched along that side.
            if (mVerticalScrollbarPosition == VerticalScrollbarPosition.Left)
            {
                tScrollbar.SetAnchorToLeftStretch();
                tScrollbar.SetMargin(0, 0, 0, 0);
                tScrollbar._x = 0;
                tScrollbar._w = 30;
                tScrollbar._h = 0;
                tScrollbar.SetPivot(0, 1);
            }
            else if (mVerticalScrollbarPosition == VerticalScrollbarPosition.Right)
            {
                tScrollbar.SetAnchorToRightStretch();
                tScrollbar.SetMargin(0, 0, 0, 0);
                tScrollbar._x = 0;
                tScrollbar._w = 30;
                tScrollbar._h = 0;
                tScrollbar.SetPivot(1, 1);
            }

            _scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHideAndExpandViewport;
            _scrollRect.verticalScrollbarSpacing = 0;
        }

        public void RemoveVerticalScrollbar()
        {
            if (verticalScrollbar == null)
            {
                return;
            }

            if (Application.isPlaying == false)
            {
                DestroyImmediate(verticalScrollbar.gameObject);
            }
            else
            {
                Destroy(verticalScrollbar.gameObject);
            }
            verticalScrollbar = null;
        }

        /// <summary>
        /// Write-only halves of a deferred removal. Nothing happens until both an identity and a
        /// nonzero instance id are set; OnUpdate then removes the matching item and clears both.
        /// </summary>
        public string removeItemIdentity
        {
            set
            {
                mRemoveItemIdentity = value;
            }
        }

        public int removeItemInstance
        {
            set
            {
                mRemoveItemInstance = value;
            }
        }

        /// <summary>
        /// Adds one item under the ScrollRect content. It clones and activates the template when
        /// there is one, or adds an empty UIView otherwise. Every item is named Item and tagged
        /// with tIdentity, which RemoveItem matches on.
        /// </summary>
        public void AddItem(string tIdentity)
        {
            if ((_scrollRect != null) && (_scrollRect.content != null))
            {
                UIView tContent = _scrollRect.content.GetComponent<UIView>();
                if (tContent != null)
                {
                    UIView tItem = null;
                    if (item == null)
                    {
                        tItem = tContent.AddView<UIView>();
                    }
                    else
                    {
                        tItem = GameObject.Instantiate(item);
                        if (content != null)
                        {
                            tItem.transform.SetParent(content.transform, false);
                        }
                        tItem.SetActive(true);
                    }
                    tItem.identity = tIdentity;
                    tItem.name = "Item";
                }
            }
        }

        /// <summary>
        /// Collects the UIView children of the content in sibling order and removes the first whose
        /// identity equals tIdentity. A nonzero tInstance must also match that UIView component's
        /// instance id. If nothing matches, nothing is removed.
        /// </summary>
        public void RemoveItem(string tIdentity, int tInstance = 0)
        {
            if ((_scrollRect == null) || (_scrollRect.content == null))
            {
                return;
            }

            int tCount, tIndex;
            UIView tUIView = null;
            List<UIView> tItemList = new List<UIView>();

            tCount = _scrollRect.content.childCount;
            for (tIndex = 0; tIndex < tCount; tIndex++)
            {
                tUIView = _scrollRect.content.GetChild(tIndex).GetComponent<UIView>();
                if (tUIView != null)
                {
                    tItemList.Add(tUIView);
                }
            }

            tCount = tItemList.Count;
            UIView[] tArray = tItemList.ToArray();
            tCount = tArray.Length;
            for (tIndex = 0; tIndex < tCount; tIndex++)
            {
                if (((tInstance == 0) &&
                     (tArray[tIndex].identity == tIdentity)))
                {
                    break;
                }
                else if ((tInstance != 0) &&
                    (tArray[tIndex].identity == tIdentity) && 
                    (tItemList[tIndex].GetInstanceID() == tInstance))
                {
                    break;
                }
            }

            if (tIndex >= tCount)
            {
                return;
            }


            // DestroyImmediate in the editor, Destroy in play mode, where the object goes away at
            // the end of the frame.
            if (Application.isPlaying == false)
            {
                DestroyImmediate(tItemList[tIndex].gameObject);
            }
            else
            {
                Destroy(tItemList[tIndex].gameObject);
            }
        }

        /// <summary>
        /// Called by the ScrollRect with its normalized position. It forwards the value to the
        /// delegate, using the object name when identity is empty.
        /// </summary>
        private void OnValueChangedInner(Vector2 tValue)
        {
            if (mOnValueChangedDelegate != null)
            {
                string tIdentity = identity;
                if (string.IsNullOrEmpty(tIdentity) == true)
                {
                    tIdentity = this.name;
                }

                mOnValueChangedDelegate(tIdentity, this, tValue);
            }
        }

        /// <summary>
        /// Replaces any previous delegate; passing null stops forwarding.
        /// </summary>
        public void SetOnValueChangedDelegate(Action<string, UIView, Vector2> tOnValueChangedDelegate)
        {
            mOnValueChangedDelegate = tOnValueChangedDelegate;
        }

        /// <summary>
        /// Added to onUpdateItem by StartComplex, so the delegate receives every fill and recycle
        /// in Complex mode.
        /// </summary>
        private void OnUpdateItemInner(int tIndex, GameObject tGameObject)
        {
            if (mOnUpdateItemDelegate != null)
            {
                string tIdentity = identity;
                if (string.IsNullOrEmpty(tIdentity) == true)
                {
                    tIdentity = this.name;
                }
                    
                mOnUpdateItemDelegate(tIdentity, this, tIndex, tGameObject);
            }
        }

        public void SetOnUpdateItemDelegate(Action<string, UIScrollView, int, GameObject> tOnUpdateItemDelegate)
        {
            mOnUpdateItemDelegate = tOnUpdateItemDelegate;
        }

        /// <summary>
        /// Adds the listener straight to the ScrollRect's onValueChanged.
        /// </summary>
        public void AddOnValueChangedListener(UnityAction<Vector2> tOnValueChanged)
        {
            ScrollRect tScrollRect = _scrollRect;
            if (tScrollRect != null)
            {
                tScrollRect.onValueChanged.AddListener(tOnValueChanged);
            }
        }

        /// <summary>
        /// Also removes the OnValueChangedInner listener added in OnStart, so a delegate set with
        /// SetOnValueChangedDelegate stops receiving changes.
        /// </summary>
        public void RemoveOnValueChangedAllListeners()
        {
            ScrollRect tScrollRect = _scrollRect;
            if (tScrollRect != null)
            {
                tScrollRect.onValueChanged.RemoveAllListeners();
            }
        }

        public void AddOnUpdateItemListener(UnityAction<int, GameObject> tOnUpdateItem)
        {
            onUpdateItem.AddListener(tOnUpdateItem);
        }

        /// <summary>
        /// Also removes OnUpdateItemInner, so a delegate set with SetOnUpdateItemDelegate no longer
        /// receives item updates.
        /// </summary>
        public void RemoveOnUpdateItemAllListeners()
        {
        	onUpdateItem.RemoveAllListeners();
        }

        protected override void OnPointerDownBasic(BaseEventData tData)
        {
            base.OnPointerDownBasic(tData);

            // A press starts or resumes the scrollbar fade-in, and a release starts the hold or
            // fade-out.
            ChangeScrollbarFadeState(true);
        }

        protected override void OnPointerUpBasic(BaseEventData tData)
        {
            base.OnPointerUpBasic(tData);

            ChangeScrollbarFadeState(false);
        }

        /// <summary>
        /// Pointer-driven transitions. A press in Disable or FadeOut enters FadeIn with a time
        /// offset matching the current alpha: alpha 0.5 with a 0.2 s fade-in gives 0.1 s, so the
        /// fade continues from 0.5. A press during Hold returns to Show.
        /// </summary>
        private void ChangeScrollbarFadeState(bool tState)
        {
            if (tState == true)
            {
                if ((mScrollbarFadeState == 0) || (mScrollbarFadeState == 4))
                {
                    // Change to FadeIn state
                    mScrollbarFadeState = 1;
                    mScrollbarFadeTime = mScrollbarFadeInDuration * mScrollbarFadeAlpha;
                    mScrollbarBaseTime = Time.realtimeSinceStartup;
                }
                else if (mScrollbarFadeState == 3)
                {
                    mScrollbarFadeState = 2;
                }

            }
            else
            {
                // A release during FadeIn acts only when the hold is exactly zero. Otherwise the
                // fade-in finishes into Show, where the hold timer starts once the pointer is no
                // longer pressed.
                if (mScrollbarFadeState == 1)
                {
                    if (mScrollbarFadeHoldDuration == 0)
                    {
                        // Change to FadeOut state
                        mScrollbarFadeState = 4;
                        // The offset makes the fade-out start from the current alpha. For example,
                        // alpha 0.75 with a 0.2 s fade-out gives 0.05 s, and the first computed
                        // alpha is 1 - 0.05/0.2 = 0.75.
                        mScrollbarFadeTime = mScrollbarFadeOutDuration * (1 - mScrollbarFadeAlpha);
                        mScrollbarBaseTime = Time.realtimeSinceStartup;
                    }
                }
                else if (mScrollbarFadeState == 2)
                {
                    // Releasing from full view either waits in Hold for the hold duration or, with
                    // no hold, starts fading out from full alpha.
                    if (mScrollbarFadeHoldDuration > 0)
                    {
                        // Change to Hold state
                        mScrollbarFadeState = 3;
                        mScrollbarFadeTime = 0;
                        mScrollbarBaseTime = Time.realtimeSinceStartup;

                    }
                    else
                    {
                        // Change to FadeOut state
                        mScrollbarFadeState = 4;
                        mScrollbarFadeTime = 0;
                        mScrollbarBaseTime = Time.realtimeSinceStartup;
                    }
                }
            }
        }

        /// <summary>
        /// Works out this frame's alpha from the fade state and elapsed real time, moves to the
        /// next state when a phase ends, and writes the alpha to both scrollbars' CanvasGroups. In
        /// Disable the alpha stays 0.
        /// </summary>
        private void ProcessScrollbarFade()
        {
            float tAlpha = 0;

            if (mScrollbarFadeState == 1)
            {
                if (mScrollbarFadeInDuration > 0)
                {
                    float tTime = Time.realtimeSinceStartup - mScrollbarBaseTime + mScrollbarFadeTime;
                    if (tTime >= mScrollbarFadeInDuration)
                    {
                        tTime = mScrollbarFadeInDuration;
                    }

                    tAlpha = tTime / mScrollbarFadeInDuration;

                    if (tTime >= mScrollbarFadeInDuration)
                    {
                        // Change to Show state
                        mScrollbarFadeState = 2;
                        mScrollbarFadeTime = 0;
                        mScrollbarBaseTime = Time.realtimeSinceStartup;
                    }
                }
                else
                {
                    tAlpha = 1;

                    // Change to Show state
                    mScrollbarFadeState = 2;
                    mScrollbarFadeTime = 0;
                    mScrollbarBaseTime = Time.realtimeSinceStartup;
                }
            }
            else if (mScrollbarFadeState == 2)
            {
                tAlpha = 1;

                // While pressed, Show keeps alpha at 1 indefinitely. Once released, the hold timer
                // counts from when Show was entered.
                if (mPress == false)
                {
                    if (mScrollbarFadeHoldDuration > 0.0f)
                    {
                        float tTime = Time.realtimeSinceStartup - mScrollbarBaseTime;
                        if (tTime >= mScrollbarFadeHoldDuration)
                        {
                            // Change to FadeOut state
                            mScrollbarFadeState = 4;
                            mScrollbarFadeTime = 0;
                            mScrollbarBaseTime = Time.realtimeSinceStartup;
                        }
                    }
                    else
                    {
                        // Change to FadeOut state
                        mScrollbarFadeState = 4;
                        mScrollbarFadeTime = 0;
                        mScrollbarBaseTime = Time.realtimeSinceStartup;
                    }
                }
            }
            else if (mScrollbarFadeState == 3)
            {
                tAlpha = 1;

                if (mScrollbarFadeHoldDuration > 0.0f)
                {
                    float tTime = Time.realtimeSinceStartup - mScrollbarBaseTime;
                    if (tTime >= mScrollbarFadeHoldDuration)
                    {
                        // Change to FadeOut state
                        mScrollbarFadeState = 4;
                        mScrollbarFadeTime = 0;
                        mScrollbarBaseTime = Time.realtimeSinceStartup;
                    }
                }
                else
                {
                    // Change to FadeOut state
                    mScrollbarFadeState = 4;
                    mScrollbarFadeTime = 0;
                    mScrollbarBaseTime = Time.realtimeSinceStartup;
                }
            }
            else if (mScrollbarFadeState == 4)
            {
                if (mScrollbarFadeOutDuration > 0)
                {
                    float tTime = Time.realtimeSinceStartup - mScrollbarBaseTime + mScrollbarFadeTime;
                    if (tTime >= mScrollbarFadeOutDuration)
                    {
                        tTime = mScrollbarFadeOutDuration;
                    }

                    // The alpha falls linearly from 1 to 0. Reaching the full duration returns the
                    // state to Disable.
                    tAlpha = 1 - (tTime / mScrollbarFadeOutDuration);

                    if (tTime >= mScrollbarFadeOutDuration)
                    {
                        // Change to Disable state
                        mScrollbarFadeState = 0;
                    }
                }
                else
                {
                    tAlpha = 0;

                    // Change to Disable state
                    mScrollbarFadeState = 0;
                }
            }

            mScrollbarFadeAlpha = tAlpha;

            // The CanvasGroup is looked up on first use. A scrollbar without one is not faded.
            if ((mHorizontalScrollbarCanvasGroup == null) && (horizontalScrollbar != null))
            {
                mHorizontalScrollbarCanvasGroup = horizontalScrollbar.GetComponent<CanvasGroup>();
            }
            if (mHorizontalScrollbarCanvasGroup != null)
            {
                mHorizontalScrollbarCanvasGroup.alpha = tAlpha;
                // Raycast blocking is turned off every frame the fade runs, so the faded bars
                // never take pointer input while the fade is active.
                mHorizontalScrollbarCanvasGroup.blocksRaycasts = false;
            }

            if ((mVerticalScrollbarCanvasGroup == null) && (verticalScrollbar != null))
            {
                mVerticalScrollbarCanvasGroup = verticalScrollbar.GetComponent<CanvasGroup>();
            }
            if (mVerticalScrollbarCanvasGroup != null)
            {
                mVerticalScrollbarCanvasGroup.alpha = tAlpha;
                mVerticalScrollbarCanvasGroup.blocksRaycasts = false;
            }
        }

        /// <summary>
        /// Creates a new T directly under the content with the given name and option. It ignores
        /// the template and identity, and returns null when the ScrollRect has no UIView content.
        /// </summary>
        public T AddItem<T>(string tName = "Item", string tOption = null) where T : UIView
        {
            UIView tContent = null;
            if ((_scrollRect != null) && (_scrollRect.content != null))
            {
                tContent = _scrollRect.content.GetComponent<UIView>();
            }
            if (tContent == null)
            {
                return null;
            }

            T tUIView = tContent.AddView<T>(tName, tOption);
            return tUIView;
        }
    }
}
