// Stand-in for UnityEngine.Canvas, CanvasRenderer and RectTransformUtility: the UI's root (a
// canvas without a worldCamera lays its children out in screen pixels), the per-graphic alpha a
// fade sets, and screen-point tests on RectTransforms. Nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera;

        public Rect pixelRect
        {
            get { return new Rect(0, 0, Screen.width, Screen.height); }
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
