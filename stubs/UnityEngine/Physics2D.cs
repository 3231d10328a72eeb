// Stand-in for Unity's 2D colliders: a box in the object's XY plane (offset and size scaled by the
// transform), used for its bounds and for point tests. No 2D messages are raised.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(scale.x * size.x), Mathf.Abs(scale.y * size.y), 0));
            }
        }
    }
}
