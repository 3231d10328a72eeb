// Stand-in for UnityEngine.Transform and RectTransform: position, rotation and scale in a
// parent/child hierarchy, with path lookup (Find/FindChild) and sibling order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [NonSerialized] internal Vector3 m_LocalPosition;
        [NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        /// <summary>Position, rotation and scale in the world, in one walk up the parents.</summary>
        void World(out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            position = m_LocalPosition;
            rotation = m_LocalRotation;
            scale = m_LocalScale;
            for (var p = m_Parent; p != null; p = p.m_Parent)
            {
                position = p.m_LocalPosition + p.m_LocalRotation * Vector3.Scale(p.m_LocalScale, position);
                rotation = p.m_LocalRotation * rotation;
                scale = Vector3.Scale(p.m_LocalScale, scale);
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 position, scale;
                Quaternion rotation;
                World(out position, out rotation, out scale);
                return scale;
            }
        }

        public Quaternion rotation
        {
            get
            {
                Vector3 position, scale;
                Quaternion rotation;
                World(out position, out rotation, out scale);
                return rotation;
            }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get
            {
                Vector3 position, scale;
                Quaternion rotation;
                World(out position, out rotation, out scale);
                return position;
            }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 position, scale;
            Quaternion rotation;
            World(out position, out rotation, out scale);
            return position + rotation * Vector3.Scale(scale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 position, s;
            Quaternion rotation;
            World(out position, out rotation, out s);
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
                return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasLive = gameObject.IsLive;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
                SceneManagement.SceneManager.SetSceneRecursive(gameObject, parent.gameObject.m_Scene);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            bool isLive = gameObject.IsLive;
            if (!wasLive && isLive)
                Engine.Activate(gameObject);
            else if (wasLive && !isLive)
                Engine.Deactivate(gameObject);
        }

        public int GetSiblingIndex()
        {
            // A root transform always reports index 0 here. Unity returns a root's position among
            // the root objects of its scene.
            return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing. Unity reorders the object among its scene's
            // roots.
            if (m_Parent == null)
                return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent)
                    return true;
            return false;
        }

        /// <summary>Finds a descendant by a path of child names such as "Panel/Ok".</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (var part in name.Split('/'))
            {
                current = current.m_Children.FirstOrDefault(c => !c.m_Destroyed && c.gameObject.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A plain field that is not linked to m_LocalPosition. Setting it moves nothing: position,
        /// TransformPoint and GetWorldCorners ignore it. In Unity, anchoredPosition and
        /// localPosition change together through the anchors.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, m_LocalPosition.z); }
            set
            {
                anchoredPosition = value;
                m_LocalPosition.z = value.z;
            }
        }

        /// <summary>The rectangle in local space around the pivot, sized by sizeDelta.</summary>
        public Rect rect
        {
            // The size here is always sizeDelta, because this stub has no anchors. In Unity, rect
            // width is sizeDelta.x plus the parent's width times (anchorMax.x - anchorMin.x), so
            // the two agree only when the anchors meet at one point. For example, a child
            // stretched over a 200-wide parent with sizeDelta.x 0 is 200 wide in Unity and 0 wide
            // here.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            // The corners come from this rect placed at localPosition. Because anchoredPosition is
            // ignored, a RectTransform moved only through anchoredPosition still gives its old
            // corners.
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
