// Stand-in for Unity's EventSystems: event data, handler interfaces, ExecuteEvents and raycaster bases (driven by Engine's input stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() => m_Used = false;
        public virtual void Use() => m_Used = true;
        public virtual bool used => m_Used;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        /// <summary>
        /// Always null here, and typed BaseRaycaster, whereas Unity returns the event system's
        /// current BaseInputModule.
        /// </summary>
        public BaseRaycaster currentInputModule => null;
        public GameObject selectedObject { get => m_EventSystem ? m_EventSystem.currentSelectedGameObject : null; set { if (m_EventSystem) m_EventSystem.SetSelectedGameObject(value); } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        GameObject m_PointerPress;
        public GameObject pointerPress { get => m_PointerPress; set { if (m_PointerPress != value) { lastPress = m_PointerPress; m_PointerPress = value; } } }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public Camera enterEventCamera => pointerCurrentRaycast.module ? pointerCurrentRaycast.module.eventCamera : null;
        public Camera pressEventCamera => pointerPressRaycast.module ? pointerPressRaycast.module.eventCamera : null;
        public bool IsPointerMoving() => delta.x != 0 || delta.y != 0;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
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

    public abstract class BaseRaycaster : MonoBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
        public override string ToString() => "Name: " + name;
    }

    /// <summary>Raycasts into the world through the camera it sits on; finalEventMask = camera culling mask &amp; eventMask.</summary>
    public class PhysicsRaycaster : BaseRaycaster
    {
        [SerializeField] protected LayerMask m_EventMask = -1;
        Camera m_EventCamera;
        public override Camera eventCamera => m_EventCamera ? m_EventCamera : (m_EventCamera = GetComponent<Camera>()) ? m_EventCamera : Camera.main;
        public virtual int depth => eventCamera ? (int)eventCamera.depth : 0xFFFFFF;
        public int finalEventMask => eventCamera ? eventCamera.cullingMask & m_EventMask : -1;
        public LayerMask eventMask { get => m_EventMask; set => m_EventMask = value; }
        /// <summary>
        /// The body is empty, so this stub never appends a hit and RaycastAll gets nothing from it,
        /// unlike Unity, which casts a physics ray from the event camera and reports what it hits.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => !s); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set { s_Systems.Remove(value); s_Systems.Insert(0, value); }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports true while a
        /// SetSelectedGameObject call is under way.
        /// </summary>
        public bool alreadySelecting => false;
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        /// <summary>
        /// Both overloads only store the object, and this one ignores pointer; Unity also sends
        /// deselect to the old selection and select to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => currentSelectedGameObject = selected;
        /// <summary>
        /// Always false in this stub, whereas Unity asks the current input module whether the
        /// pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        protected virtual void OnEnable() { s_Systems.Add(this); }
        protected virtual void OnDisable() { s_Systems.Remove(this); }

        /// <summary>Asks every active raycaster for hits, sorted as Unity does (priorities, then sorting layer/order, depth, distance).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in Object.FindObjectsOfType<BaseRaycaster>())
                if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
            var sorted = raycastResults.Select((x, i) => (x, i)).OrderBy(p => p.x, Comparer<RaycastResult>.Create(Compare)).ThenBy(p => p.i).Select(p => p.x).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }
        static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module && a.module && b.module)
            {
                if (a.module.sortOrderPriority != b.module.sortOrderPriority) return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (a.module.renderOrderPriority != b.module.renderOrderPriority) return b.module.renderOrderPriority.CompareTo(a.module.renderOrderPriority);
            }
            if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.depth != b.depth && a.module == b.module) return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        /// <summary>
        /// A wrong data type gives null in this stub, so the handler receives null, unlike Unity,
        /// which throws an ArgumentException.
        /// </summary>
        public static T ValidateEventData<T>(BaseEventData data) where T : class => data as T;

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
            => target == null || !target.activeInHierarchy ? new List<T>()
               : target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();

        /// <summary>Calls the handler on every active, enabled component of target that implements T; true if any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }
}
