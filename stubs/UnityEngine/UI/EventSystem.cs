// Stand-in for UnityEngine.EventSystems.UIBehaviour, EventSystem and the input modules: the current
// EventSystem keeps the selection, raycasts through every active raycaster, and each frame (its
// Update, called by the engine) lets its input module turn UnityEngine.Input's mouse into pointer
// events: enter/exit, down, up, click, drag and drop, as Unity's StandaloneInputModule does for the
// left button.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public int pixelDragThreshold = 10;
        public GameObject firstSelectedGameObject;

        [System.NonSerialized] GameObject m_CurrentSelected;
        [System.NonSerialized] bool m_SelectionGuard;

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public BaseInputModule currentInputModule
        {
            get { return GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled); }
        }

        protected override void OnEnable()
        {
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
        }

        protected override void Start()
        {
            if (firstSelectedGameObject != null && m_CurrentSelected == null)
                SetSelectedGameObject(firstSelectedGameObject);
        }

        /// <summary>Deselects the old object and selects the new one (IDeselectHandler / ISelectHandler).</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_SelectionGuard = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>
        /// Raycasts every active raycaster and sorts the hits as Unity does: overlay UI before the
        /// world, then by sorting order, graphic depth (top first) and distance (near first).
        /// </summary>
        int m_CachedFrame = -1;
        Vector2 m_CachedPosition;
        readonly List<RaycastResult> m_Cached = new List<RaycastResult>();

        /// <summary>
        /// Every raycaster's hits at the pointer, front first. The scripts ask several times a frame
        /// at the same point; the answer is kept for the rest of the frame.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity raycasts again on every call. Here a second call in the same frame at the same
            // position reuses the first answer, even if objects were moved, enabled or disabled in
            // between.
            if (m_CachedFrame == Time.frameCount && m_CachedPosition == eventData.position)
            {
                raycastResults.Clear();
                raycastResults.AddRange(m_Cached);
                return;
            }
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in Engine.FindObjects(typeof(BaseRaycaster), false))
                if (raycaster.IsActive())
                    raycaster.Raycast(eventData, raycastResults);
            // Unlike Unity's comparer, this one ignores the event camera's depth and the sorting
            // layer. It also compares the module priorities even when two hits come from the same
            // raycaster, where Unity skips them.
            var sorted = raycastResults.OrderByDescending(r => r.module.sortOrderPriority)
                .ThenByDescending(r => r.module.renderOrderPriority)
                .ThenByDescending(r => r.sortingOrder)
                .ThenByDescending(r => r.depth)
                .ThenBy(r => r.distance)
                .ThenBy(r => r.index)
                .ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
            m_CachedFrame = Time.frameCount;
            m_CachedPosition = eventData.position;
            m_Cached.Clear();
            m_Cached.AddRange(sorted);
        }

        void Update()
        {
            if (current != this)
                return;
            var module = currentInputModule;
            // Unity never adds an input module by itself, so an EventSystem without one processes
            // no input. This stub adds a StandaloneInputModule on the first Update that finds
            // none.
            if (module == null && GetComponent<BaseInputModule>() == null)
                module = gameObject.AddComponent<StandaloneInputModule>();
            if (module != null)
                module.Process();
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        public EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var r in candidates)
                if (r.gameObject != null)
                    return r;
            return new RaycastResult();
        }

        /// <summary>Sends exit to the objects the pointer left and enter to the ones it entered, up to their common parent.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || data.pointerEnter == null)
            {
                foreach (var go in data.hovered.ToArray())
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (newEnterTarget == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }
            if (data.pointerEnter == newEnterTarget)
                return;

            Transform common = null;
            for (var t = newEnterTarget.transform; t != null && common == null; t = t.parent)
                if (data.pointerEnter != null && data.pointerEnter.transform.IsChildOf(t))
                    common = t;

            if (data.pointerEnter != null)
            {
                for (var t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
    }

    /// <summary>Mouse input: the left button only (a drag on it, clicks and double clicks).</summary>
    public class StandaloneInputModule : BaseInputModule
    {
        [System.NonSerialized] PointerEventData m_Pointer;
        [System.NonSerialized] readonly List<RaycastResult> m_RaycastCache = new List<RaycastResult>();

        /// <summary>
        /// Unity's StandaloneInputModule does more than this. It also sends move, submit and cancel
        /// events from the keyboard or axes, scroll events, events for the right and middle
        /// buttons, and touch input, and it skips dragging while the cursor is locked. None of
        /// these happen here.
        /// </summary>
        public override void Process()
        {
            var system = eventSystem;
            if (m_Pointer == null)
                m_Pointer = new PointerEventData(system) { position = Input.mousePosition };
            var data = m_Pointer;
            Vector2 position = Input.mousePosition;
            data.delta = position - data.position;
            data.position = position;
            data.button = PointerEventData.InputButton.Left;

            system.RaycastAll(data, m_RaycastCache);
            data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastCache);
            m_RaycastCache.Clear();
            GameObject over = data.pointerCurrentRaycast.gameObject;

            if (Input.GetMouseButtonDown(0))
                Press(system, data, over);
            if (Input.GetMouseButtonUp(0))
                Release(data, over);

            HandlePointerExitAndEnter(data, over);
            if (Input.GetMouseButton(0))
                Drag(system, data);
        }

        void Press(EventSystem system, PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;

            if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, data);

            // Unity also sends IInitializePotentialDragHandler to pointerDrag at this point in a
            // press. This stub has no such interface and sends nothing.
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);

            float time = Time.unscaledTime;
            if (pressed == data.lastPress && time - data.clickTime < 0.3f)
                data.clickCount++;
            else
                data.clickCount = 1;
            data.clickTime = time;

            data.pointerPress = pressed;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);

            data.eligibleForClick = false;
            if (data.pointerPress != null)
                data.lastPress = data.pointerPress;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
        }

        void Drag(EventSystem system, PointerEventData data)
        {
            if (data.pointerDrag == null || !data.IsPointerMoving())
                return;
            if (!data.dragging)
            {
                float threshold = system.pixelDragThreshold;
                if (data.useDragThreshold && (data.pressPosition - data.position).sqrMagnitude < threshold * threshold)
                    return;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }
    }
}
