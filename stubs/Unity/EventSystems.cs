// Stand-in for the Unity engine's UnityEngine.EventSystems: selection, raycasts over UI rects,
// handler dispatch and the standalone input module, fed by scripted input (see Input and
// SimulatedPointer) since there is no mouse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public BaseInputModule currentInputModule => m_EventSystem != null ? m_EventSystem.currentInputModule : null;

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set => m_EventSystem?.SetSelectedGameObject(value, this);
        }
    }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public List<GameObject> hovered = new List<GameObject>();
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject lastPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public bool IsScrolling() => scrollDelta.x * scrollDelta.x + scrollDelta.y * scrollDelta.y > 0;
    }

    public struct RaycastResult
    {
        private GameObject m_GameObject;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => module != null && gameObject != null;
        public void Clear() => this = default;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class =>
            data as T ?? throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler =>
            target == null || !target.activeInHierarchy
                ? new List<T>()
                : target.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToList();

        /// <summary>Calls every active handler on the object; an exception is logged, as the engine does.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Systems = new List<EventSystem>();
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>As in the engine: the first enabled EventSystem, unless another is made current.</summary>
        public static EventSystem current
        {
            get => Systems.Count > 0 ? Systems[0] : null;
            set
            {
                if (!Systems.Remove(value)) return;
                Systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_SelectionGuard;
        public BaseInputModule currentInputModule { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        /// <summary>Every enabled raycaster, front to back.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.All.ToList())
                if (raycaster != null && raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
            var sorted = raycastResults.OrderByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
            // nothing is laid out or drawn here, so a pointer that the host placed on an object is over that object
            var placed = SimulatedPointer.PlacedOn(eventData);
            if (placed == null) return;
            raycastResults.RemoveAll(r => r.gameObject == placed);
            raycastResults.Insert(0, new RaycastResult { gameObject = placed, screenPosition = eventData.position });
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Systems.Add(this);
        }

        protected override void OnDisable()
        {
            Systems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this) return;
            currentInputModule = GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
            currentInputModule?.Process();
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> All = new List<BaseRaycaster>();
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }

        protected override void OnEnable()
        {
            base.OnEnable();
            All.Add(this);
        }

        protected override void OnDisable()
        {
            All.Remove(this);
            base.OnDisable();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates) =>
            candidates.FirstOrDefault(c => c.gameObject != null);

        /// <summary>Exit for the objects the pointer left and enter for the new ones, up the hierarchy.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || currentPointerData.pointerEnter == null)
            {
                foreach (var go in currentPointerData.hovered.ToList())
                    ExecuteEvents.Execute(go, currentPointerData, ExecuteEvents.pointerExitHandler);
                currentPointerData.hovered.Clear();
                if (newEnterTarget == null)
                {
                    currentPointerData.pointerEnter = null;
                    return;
                }
            }
            if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget) return;
            var common = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
            if (currentPointerData.pointerEnter != null)
            {
                for (var t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (common != null && common.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
                    currentPointerData.hovered.Remove(t.gameObject);
                }
            }
            currentPointerData.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget.transform; t != null && t.gameObject != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
                currentPointerData.hovered.Add(t.gameObject);
            }
        }

        private static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (var t1 = a.transform; t1 != null; t1 = t1.parent)
            for (var t2 = b.transform; t2 != null; t2 = t2.parent)
                if (t1 == t2) return t1.gameObject;
            return null;
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create) return false;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData.Add(id, data);
            return true;
        }

        protected PointerEventData GetLastPointerEventData(int id)
        {
            m_PointerData.TryGetValue(id, out var data);
            return data;
        }

        internal PointerEventData MousePointer()
        {
            GetPointerData(kMouseLeftId, out var data, true);
            return data;
        }

        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent) =>
            Deselect(eventSystem, currentOverGo, pointerEvent);

        internal static void Deselect(EventSystem system, GameObject currentOverGo, BaseEventData pointerEvent)
        {
            if (system == null) return;
            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandler != system.currentSelectedGameObject) system.SetSelectedGameObject(null, pointerEvent);
        }

        /// <summary>A press as the module sends it: down up the hierarchy, the press target remembered.</summary>
        internal static void Press(EventSystem system, PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            Deselect(system, over, data);
            var pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler)
                          ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            // Every press counts as a single click here; Unity raises clickCount when the same
            // object is pressed again within a short interval, which is how double clicks are
            // detected.
            data.clickCount = 1;
            data.clickTime = Time.unscaledTime;
            data.pointerPress = pressed;
            data.rawPointerPress = over;
        }

        /// <summary>A release: up on the press target, and click when released over the same handler.</summary>
        internal static void Release(PointerEventData data, GameObject over)
        {
            // Unity also sends drop and end-drag events on release; this stub sends only the up
            // and click events.
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            data.eligibleForClick = false;
            data.lastPress = data.pointerPress;
            data.pointerPress = null;
            data.rawPointerPress = null;
        }

        internal void EnterExit(PointerEventData data, GameObject target) => HandlePointerExitAndEnter(data, target);
    }

    /// <summary>The mouse, once the host has placed it (Input.SetMousePosition); pointer -1 always exists.</summary>
    public class StandaloneInputModule : PointerInputModule
    {
        private float m_NextRaycast;
        private Vector2 m_LastPosition;

        protected override void OnEnable()
        {
            base.OnEnable();
            MousePointer();
        }

        /// <summary>
        /// Only the left button, the pointer position and the wheel are read here; unlike Unity's
        /// module, this one sends no drag, drop, right or middle button, touch, move, submit or
        /// cancel events.
        /// </summary>
        public override void Process()
        {
            var data = MousePointer();
            if (!Input.mousePresent) return;
            var position = (Vector2)Input.mousePosition;
            var pressed = Input.GetMouseButtonDown(0);
            var released = Input.GetMouseButtonUp(0);
            var scroll = Input.mouseScrollDelta;
            var moved = position != m_LastPosition;
            // When the pointer is idle, the raycast is repeated at most once every 0.25 s of real
            // time, whereas Unity's module raycasts the mouse every frame.
            if (!moved && !pressed && !released && scroll == Vector2.zero && Time.realtimeSinceStartup < m_NextRaycast) return;
            m_NextRaycast = Time.realtimeSinceStartup + 0.25f;
            data.delta = position - m_LastPosition;
            m_LastPosition = position;
            data.position = position;
            data.scrollDelta = scroll;
            data.button = PointerEventData.InputButton.Left;
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            var over = data.pointerCurrentRaycast.gameObject;
            if (pressed) Press(eventSystem, data, over);
            if (released) Release(data, over);
            HandlePointerExitAndEnter(data, over);
            if (scroll != Vector2.zero)
                ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), data, ExecuteEvents.scrollHandler);
        }
    }

    /// <summary>
    /// What a person's pointer does to one object, for a host without a mouse (the player or a test):
    /// the pointer comes over the object, presses, releases and leaves, and the handlers get the
    /// events that the input module would send, with the module's own pointer data.
    /// </summary>
    public static class SimulatedPointer
    {
        private static PointerEventData PointerData(EventSystem system, out PointerInputModule module)
        {
            module = system != null ? system.GetComponents<PointerInputModule>().FirstOrDefault(m => m.isActiveAndEnabled) : null;
            return module != null ? module.MousePointer() : new PointerEventData(system);
        }

        private static (GameObject target, Vector2 position) _placed;

        /// <summary>The active object that the host placed this pointer on, while the pointer stays there.</summary>
        internal static GameObject PlacedOn(PointerEventData data) =>
            _placed.target != null && _placed.target.activeInHierarchy && data.position == _placed.position ? _placed.target : null;

        private static void Place(PointerEventData data, GameObject target)
        {
            var screen = RectTransformUtility.ScreenPointOf(target.transform);
            _placed = (target, screen);
            data.position = screen;
            data.button = PointerEventData.InputButton.Left;
            data.scrollDelta = Vector2.zero;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = screen, worldPosition = target.transform.position };
        }

        private static void Over(PointerEventData data, PointerInputModule module, GameObject target)
        {
            if (target == null) _placed = default;
            if (module != null)
            {
                module.EnterExit(data, target);
                return;
            }
            if (target == null)
            {
                foreach (var go in data.hovered.ToList()) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                data.pointerEnter = null;
                return;
            }
            data.pointerEnter = target;
            for (var t = target.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }

        /// <summary>Enter, down, up, click and exit on the object, with Input.mousePosition at its centre meanwhile.</summary>
        public static void Click(GameObject target)
        {
            if (target == null) return;
            var system = EventSystem.current;
            var data = PointerData(system, out var module);
            Place(data, target);
            using (Input.PointerAt(data.position))
            {
                Over(data, module, target);
                PointerInputModule.Press(system, data, target);
                PointerInputModule.Release(data, target);
                Over(data, module, null);
            }
        }

        /// <summary>The pointer comes over the object and stays there: enter on it, exit on what it left.</summary>
        public static void Hover(GameObject target)
        {
            if (target == null) return;
            var data = PointerData(EventSystem.current, out var module);
            Place(data, target);
            Over(data, module, target);
        }

        /// <summary>
        /// Host: Input.mousePosition is over a link of the text (the first, or the one with the id), at its first
        /// character, until disposed; null when the text holds no such link.
        /// </summary>
        public static IDisposable OverLink(TMPro.TMP_Text text, string linkId)
        {
            text.Visible(out var links);
            var link = links.FindIndex(l => l.length > 0 && (linkId == null || l.id == linkId));
            if (link < 0) return null;
            var box = text.CharacterBox(links[link].first);
            return Input.PointerAt(RectTransformUtility.WorldToScreen(text.rectTransform.TransformPoint(box.center)));
        }

        /// <summary>A wheel turn over the object, sent to the first scroll handler up its hierarchy.</summary>
        public static void Scroll(GameObject target, Vector2 delta)
        {
            if (target == null) return;
            var data = PointerData(EventSystem.current, out _);
            Place(data, target);
            data.scrollDelta = delta;
            using (Input.PointerAt(data.position))
                ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(target), data, ExecuteEvents.scrollHandler);
            data.scrollDelta = Vector2.zero;
        }
    }
}
