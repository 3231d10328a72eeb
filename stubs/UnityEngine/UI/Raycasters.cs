// Stand-in for UnityEngine.EventSystems' raycasters: PhysicsRaycaster (on a camera) casts the
// pointer's ray into the 3D world through Physics.RaycastAll; GraphicRaycaster (on a canvas) hits
// the canvas's active Graphics with raycastTarget whose rectangle holds the pointer (the
// rectangle is the RectTransform's world corners, taken as screen pixels for a canvas without a
// worldCamera, else projected through that camera), the last drawn (deepest in hierarchy order) first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority
        {
            get { return int.MinValue; }
        }

        public virtual int renderOrderPriority
        {
            get { return int.MinValue; }
        }
    }

    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        [SerializeField] protected LayerMask m_EventMask = -1;

        public override Camera eventCamera
        {
            get { return GetComponent<Camera>(); }
        }

        public LayerMask eventMask
        {
            get { return m_EventMask; }
            set { m_EventMask = value; }
        }

        public int finalEventMask
        {
            get { return eventCamera == null ? -1 : eventCamera.cullingMask & m_EventMask; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera camera = eventCamera;
            if (camera == null || !camera.isActiveAndEnabled)
                return;
            Vector2 p = eventData.position;
            if (p.x < 0 || p.y < 0 || p.x > camera.pixelWidth || p.y > camera.pixelHeight)
                return;
            Ray ray = camera.ScreenPointToRay(eventData.position);
            float distance = camera.farClipPlane - camera.nearClipPlane;
            foreach (var hit in Physics.RaycastAll(ray, distance, finalEventMask))
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.collider.gameObject,
                    module = this,
                    distance = hit.distance,
                    worldPosition = hit.point,
                    worldNormal = hit.normal,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count
                });
            }
        }
    }

    /// <summary>UI hits on the canvas this sits on.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics = true;

        Canvas canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        public override Camera eventCamera
        {
            get { return canvas == null ? null : canvas.worldCamera; }
        }

        public override int sortOrderPriority
        {
            get { return canvas != null && canvas.worldCamera == null ? canvas.sortingOrder : int.MinValue; }
        }

        public override int renderOrderPriority
        {
            get { return sortOrderPriority; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.isActiveAndEnabled)
                return;
            Camera camera = eventCamera;
            var graphics = c.GetComponentsInChildren<Graphic>();
            var hits = new List<KeyValuePair<Graphic, int>>();
            for (int depth = 0; depth < graphics.Length; depth++)
            {
                Graphic g = graphics[depth];
                if (g.raycastTarget && g.isActiveAndEnabled && g.canvas == c && BlocksRaycasts(g)
                    && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, camera))
                    hits.Add(new KeyValuePair<Graphic, int>(g, depth));
            }
            foreach (var hit in hits.OrderByDescending(h => h.Value))
            {
                Vector3 world = camera == null ? (Vector3)eventData.position : hit.Key.transform.position;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.Key.gameObject,
                    module = this,
                    distance = camera == null ? 0 : Vector3.Distance(camera.transform.position, world),
                    worldPosition = world,
                    worldNormal = -hit.Key.transform.forward,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = hit.Value,
                    sortingOrder = c.sortingOrder
                });
            }
        }

        /// <summary>False when a CanvasGroup above the graphic turns raycasts off.</summary>
        static bool BlocksRaycasts(Graphic g)
        {
            foreach (var group in g.GetComponentsInParent<CanvasGroup>())
            {
                if (!group.enabled)
                    continue;
                if (!group.blocksRaycasts)
                    return false;
                if (group.ignoreParentGroups)
                    break;
            }
            return true;
        }
    }
}
