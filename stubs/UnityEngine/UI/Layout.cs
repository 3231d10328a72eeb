// Stand-in for UnityEngine.UI's ScrollRect, GridLayoutGroup and Outline. ScrollRect keeps its
// normalized position (0..1, 1 = top) and moves its content by the part that does not fit the
// view. Nothing is laid out or drawn here, so the grid's layout calls do nothing and an Outline is
// only switched on and off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0, 1);

        /// <summary>Scroll position per axis, 0..1; (0, 1) shows the top left of the content.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition == value)
                    return;
                Vector2 before = Offset(m_NormalizedPosition);
                m_NormalizedPosition = value;
                if (content != null)
                    content.localPosition += (Vector3)(Offset(value) - before);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        /// <summary>Where the content sits, relative to its top-left position, at a normalized position.</summary>
        Vector2 Offset(Vector2 position)
        {
            RectTransform view = transform as RectTransform;
            if (content == null || view == null)
                return Vector2.zero;
            Vector2 hidden = content.rect.size - view.rect.size;
            return new Vector2(-Mathf.Max(0, hidden.x) * position.x, Mathf.Max(0, hidden.y) * (1 - position.y));
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public void CalculateLayoutInputHorizontal()
        {
        }

        public void CalculateLayoutInputVertical()
        {
        }

        public void SetLayoutHorizontal()
        {
        }

        public void SetLayoutVertical()
        {
        }
    }

    public class Outline : UIBehaviour
    {
    }
}
