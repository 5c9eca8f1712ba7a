// Stand-in for the Unity engine's UI: Canvas, CanvasGroup and RectTransformUtility, and
// UnityEngine.UI (graphics, selectables, buttons, scrolling, canvas scaling and raycasts). Nothing
// is drawn; a root canvas is sized to the screen so that layout reads real rects, and the world
// origin is the centre of the screen, one unit a pixel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>
    /// In the engine a native Behaviour; here a MonoBehaviour so that the frame loop lets a root
    /// canvas follow the screen size and scale factor, telling the rects that change size.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : MonoBehaviour
    {
        [SerializeField] private RenderMode m_RenderMode;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100;
        [SerializeField] private int m_SortingOrder;
        private float m_ScaleFactor = 1;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set
            {
                m_ScaleFactor = Mathf.Max(0.0001f, value);
                Fit();
            }
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        private void Awake() => Fit();
        private void Update() => Fit();

        private void Fit()
        {
            // A screen-space-camera root canvas is fitted exactly like an overlay one, and
            // worldCamera and planeDistance play no part; Unity places such a canvas in front of
            // that camera at the plane distance.
            if (gameObject == null || !(transform is RectTransform rt) || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            var size = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            var scale = new Vector3(m_ScaleFactor, m_ScaleFactor, 1);
            var centre = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta == size && rt.localScale == scale && rt.anchorMin == centre && rt.anchorMax == centre &&
                rt.pivot == centre && rt.anchoredPosition == Vector2.zero) return;
            var before = rt.GetComponentsInChildren<RectTransform>(true).Select(r => (r, r.rect.size)).ToList();
            rt.anchorMin = rt.anchorMax = rt.pivot = centre;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = size;
            rt.localScale = scale;
            foreach (var (r, oldSize) in before)
            {
                if (r.rect.size == oldSize || !r.gameObject.activeInHierarchy) continue;
                foreach (var mb in r.GetComponents<MonoBehaviour>()) Engine.SendMessage(mb, "OnRectTransformDimensionsChange");
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }

        /// <summary>Whether the enabled groups over an object, up to one that ignores its parents, all allow it.</summary>
        internal static bool Allow(Transform t, Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!flag(g)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) return true;
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        internal static Vector3 ScreenToWorld(Vector2 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0);
        internal static Vector2 WorldToScreen(Vector3 w) => new Vector2(w.x + Screen.width / 2f, w.y + Screen.height / 2f);

        internal static Vector2 ScreenPointOf(Transform t) =>
            WorldToScreen(t is RectTransform rt ? rt.TransformPoint(rt.rect.center) : t.position);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true: the point is mapped through the
            // screen-centred origin. Unity uses the camera for non-overlay canvases and returns
            // false when the screen ray misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(ScreenToWorld(screenPoint));
            return true;
        }

        /// <summary>
        /// The camera is ignored here too, so camera-space canvases are treated like overlay ones.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect.rect.Contains((Vector2)rect.InverseTransformPoint(ScreenToWorld(screenPoint)));
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material(Shader.Find("UI/Default"));
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1;
        [SerializeField] private bool m_PreserveAspect;
        private Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_HighlightedSprite;
        [SerializeField] private Sprite m_PressedSprite;
        [SerializeField] private Sprite m_SelectedSprite;
        [SerializeField] private Sprite m_DisabledSprite;

        public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
        public Sprite selectedSprite { get => m_SelectedSprite; set => m_SelectedSprite = value; }
        public Sprite disabledSprite { get => m_DisabledSprite; set => m_DisabledSprite = value; }
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private SpriteState m_SpriteState;
        private bool isPointerInside;
        private bool isPointerDown;
        private bool hasSelection;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject) system.SetSelectedGameObject(null);
                DoStateTransition(currentSelectionState, false);
            }
        }

        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        /// <summary>Also false when an enclosing CanvasGroup is not interactable.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allow(transform, g => g.interactable);

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var system = EventSystem.current;
            if (system != null && system.currentSelectedGameObject == gameObject) hasSelection = true;
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            base.OnDisable();
        }

        /// <summary>The look of a state; nothing is drawn, so there is nothing to change.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system == null || system.alreadySelecting) return;
            system.SetSelectedGameObject(gameObject);
        }

        /// <summary>Navigation between selectables is not rebuilt: a move changes nothing.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var system = EventSystem.current;
            if (IsInteractable() && system != null) system.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            // The pressed look lasts a fixed 0.1 s of real time here; Unity's Button waits for its
            // colour fade duration, counted in unscaled time.
            yield return new WaitForSecondsRealtime(0.1f);
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>Host: what a person's click on the button does (see SimulatedPointer.Click).</summary>
        public void Click() => SimulatedPointer.Click(gameObject);
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_ScrollSensitivity = 1;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_PrevPosition;
        private Rect m_PrevContentBounds;
        private Rect m_PrevViewBounds;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        private RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        /// <summary>The view's rect and the content's bounds in the view's space, a short content grown to the view.</summary>
        private void Bounds(out Rect view, out Rect contentBounds)
        {
            var v = viewRect;
            view = v.rect;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var points = corners.Select(c => (Vector2)v.InverseTransformPoint(c)).ToList();
            var min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
            var max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
            var size = max - min;
            var centre = (min + max) / 2;
            var excess = view.size - size;
            if (excess.x > 0)
            {
                centre.x -= excess.x * (m_Content.pivot.x - 0.5f);
                size.x = view.width;
            }
            if (excess.y > 0)
            {
                centre.y -= excess.y * (m_Content.pivot.y - 0.5f);
                size.y = view.height;
            }
            contentBounds = new Rect(centre - size / 2, size);
        }

        private Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Bounds(out var view, out var bounds);
            var min = bounds.min + delta;
            var max = bounds.max + delta;
            if (m_Horizontal)
            {
                if (min.x > view.xMin) offset.x = view.xMin - min.x;
                else if (max.x < view.xMax) offset.x = view.xMax - max.x;
            }
            if (m_Vertical)
            {
                if (max.y < view.yMax) offset.y = view.yMax - max.y;
                else if (min.y > view.yMin) offset.y = view.yMin - min.y;
            }
            return offset;
        }

        /// <summary>
        /// Read-only here; in Unity, normalizedPosition can also be set to scroll the content.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get
            {
                Bounds(out var view, out var bounds);
                return new Vector2(Normalized(view.xMin, bounds.xMin, bounds.width - view.width),
                    Normalized(view.yMin, bounds.yMin, bounds.height - view.height));
            }
        }

        private static float Normalized(float viewMin, float contentMin, float hidden) =>
            hidden <= 0 ? (viewMin > contentMin ? 1 : 0) : (viewMin - contentMin) / hidden;

        /// <summary>A wheel turn; a clamped or elastic rect comes to rest inside its bounds at once.</summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal)
            {
                if (Math.Abs(delta.x) > Math.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Math.Abs(delta.y) > Math.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0;
            }
            var position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            position += CalculateOffset(position - m_Content.anchoredPosition);
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            m_Content.anchoredPosition = position;
            NotifyIfChanged();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content == null) return;
            Bounds(out m_PrevViewBounds, out m_PrevContentBounds);
            m_PrevPosition = m_Content.anchoredPosition;
        }

        /// <summary>
        /// Changes are looked for in Update here; Unity's ScrollRect updates its bounds and raises
        /// onValueChanged in LateUpdate, after other scripts have moved the content.
        /// </summary>
        protected virtual void Update() => NotifyIfChanged();

        private void NotifyIfChanged()
        {
            if (m_Content == null) return;
            Bounds(out var view, out var bounds);
            if (m_Content.anchoredPosition == m_PrevPosition && Same(view, m_PrevViewBounds) && Same(bounds, m_PrevContentBounds)) return;
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevViewBounds = view;
            m_PrevContentBounds = bounds;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        private static bool Same(Rect a, Rect b) => a.position == b.position && a.size == b.size;
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get => m_HandleRect; set => m_HandleRect = value; }
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float value
        {
            get => m_Value;
            set
            {
                var input = Mathf.Clamp01(value);
                if (m_Value == input) return;
                // The handle rect is never moved or resized here; Unity's Scrollbar repositions
                // its handle to match value and size.
                m_Value = input;
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected float m_ScaleFactor = 1;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected virtual void Update() => Handle();

        /// <summary>A constant pixel size: the root canvas takes the scale factor.</summary>
        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.scaleFactor == m_ScaleFactor) return;
            canvas.scaleFactor = m_ScaleFactor;
        }
    }

    /// <summary>Hits every raycast-target graphic of its canvas whose rect holds the point, front first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas Canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                var canvas = Canvas;
                return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = Canvas;
            if (canvas == null) return;
            var world = RectTransformUtility.ScreenToWorld(eventData.position);
            var hits = new List<RaycastResult>();
            var depth = 0;
            foreach (var graphic in GetComponentsInChildren<Graphic>())
            {
                depth++;
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.canvas != canvas) continue;
                var rt = graphic.rectTransform;
                // Only the graphic's own rect is tested, with no masks, raycast filters or image
                // alpha thresholds consulted. In Unity, a graphic clipped by a Mask is not hit
                // outside the mask.
                if (rt == null || !rt.rect.Contains((Vector2)rt.InverseTransformPoint(world))) continue;
                if (!CanvasGroup.Allow(graphic.transform, g => g.blocksRaycasts)) continue;
                hits.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject, module = this, depth = depth, sortingOrder = canvas.sortingOrder,
                    screenPosition = eventData.position, worldPosition = world
                });
            }
            foreach (var hit in hits.OrderByDescending(h => h.depth))
            {
                var result = hit;
                result.index = resultAppendList.Count;
                resultAppendList.Add(result);
            }
        }
    }
}
