// Stand-in for UnityEngine.Canvas, CanvasRenderer, CanvasGroup and RectTransformUtility: the UI's
// root (a canvas without a worldCamera lays its children out in screen pixels), the per-graphic
// alpha a fade sets, group alpha/interactable/raycast switches, and screen-point tests on
// RectTransforms. Nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera;
        public float scaleFactor = 1;

        public Rect pixelRect
        {
            get { return new Rect(0, 0, Screen.width, Screen.height); }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        public Canvas rootCanvas
        {
            get { return isRootCanvas ? this : transform.parent.GetComponentInParent<Canvas>().rootCanvas; }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] float m_Alpha = 1;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        /// <summary>Whether the groups from a transform upwards let its selectables be used.</summary>
        internal static bool AllowsInteraction(Transform t)
        {
            foreach (var group in t.GetComponentsInParent<CanvasGroup>())
            {
                if (!group.enabled)
                    continue;
                if (!group.interactable)
                    return false;
                if (group.ignoreParentGroups)
                    break;
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Whether a screen point lies in the rectangle's world corners, taken as screen pixels
        /// when cam is null (an overlay canvas), else projected through cam.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (var corner in corners)
            {
                Vector3 p = cam == null ? corner : cam.WorldToScreenPoint(corner);
                xMin = Mathf.Min(xMin, p.x);
                yMin = Mathf.Min(yMin, p.y);
                xMax = Mathf.Max(xMax, p.x);
                yMax = Mathf.Max(yMax, p.y);
            }
            return screenPoint.x >= xMin && screenPoint.x <= xMax && screenPoint.y >= yMin && screenPoint.y <= yMax;
        }
    }
}
