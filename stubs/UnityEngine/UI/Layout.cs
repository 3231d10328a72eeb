// Stand-in for UnityEngine.UI's ScrollRect, layout components and mesh effects. ScrollRect keeps its
// normalized position (0..1, 1 = top) and moves its content by the part that does not fit the
// view. Layout groups, LayoutElement, ContentSizeFitter and Outline/Shadow only hold their values:
// nothing is laid out or drawn here, so the layout calls do nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public float scrollSensitivity = 1;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0, 1);

        RectTransform viewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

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
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        /// <summary>Where the content sits, relative to its top-left position, at a normalized position.</summary>
        Vector2 Offset(Vector2 position)
        {
            if (content == null || viewRect == null)
                return Vector2.zero;
            Vector2 hidden = content.rect.size - viewRect.rect.size;
            return new Vector2(-Mathf.Max(0, hidden.x) * position.x, Mathf.Max(0, hidden.y) * (1 - position.y));
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1;
        public float minHeight = -1;
        public float preferredWidth = -1;
        public float preferredHeight = -1;
        public float flexibleWidth = -1;
        public float flexibleHeight = -1;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit;
        public FitMode verticalFit;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);
        public bool useGraphicAlpha = true;
    }

    public class Outline : Shadow
    {
    }
}
