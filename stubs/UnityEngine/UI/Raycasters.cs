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
                    index = resultAppendList.Count
                });
            }
        }
    }

    /// <summary>UI hits on the canvas this sits on.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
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
            var hits = new List<Graphic>();
            Collect(c.transform, c.transform, eventData.position, camera, hits);
            for (int depth = hits.Count - 1; depth >= 0; depth--)
            {
                Graphic g = hits[depth];
                Vector3 world = camera == null ? (Vector3)eventData.position : g.transform.position;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    distance = camera == null ? 0 : Vector3.Distance(camera.transform.position, world),
                    worldPosition = world,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingOrder = c.sortingOrder
                });
            }
        }

        /// <summary>
        /// The graphics of this canvas under the point, in drawing order (later ones on top), in one
        /// walk down the hierarchy.
        /// </summary>
        static void Collect(Transform t, Transform root, Vector2 point, Camera camera, List<Graphic> hits)
        {
            if (!t.gameObject.activeSelf || t != root && t.GetComponent<Canvas>() != null)
                return;
            var g = t.GetComponent<Graphic>();
            if (g != null && g.enabled && g.raycastTarget
                && RectangleContains(g.rectTransform, point, camera))
                hits.Add(g);
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), root, point, camera, hits);
        }

        static bool RectangleContains(RectTransform rect, Vector2 point, Camera camera)
        {
            return rect != null && RectTransformUtility.RectangleContainsScreenPoint(rect, point, camera);
        }
    }
}
