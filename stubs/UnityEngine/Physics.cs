// Stand-in for Unity's 3D physics queries: colliders are axis-aligned boxes (their bounds);
// Raycast, RaycastAll, Linecast and OverlapSphere test against those bounds. Trigger and collision
// messages come from Engine.FixedStep (see PhysicsMessages in this folder).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        static Collider()
        {
            Engine.FixedStep += PhysicsMessages.Step;
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public virtual Bounds bounds
        {
            // A plain Collider has bounds of zero size at the transform's position, so queries can
            // only touch that point. Unity derives the bounds from the collider's real shape.
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody>(); }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Min(Vector3.Max(position, b.min), b.max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            // The size is scaled by lossyScale, but the transform's rotation is not applied to it.
            // A rotated box therefore keeps its unrotated extents, whereas Unity's bounds enclose
            // the rotated box.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size).Abs()); }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;

        public void MovePosition(Vector3 position)
        {
            // The transform is set at once in this stub, while Unity moves the body during the
            // next physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }

    public class Joint : Component
    {
        public Vector3 connectedAnchor;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                var body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static bool queriesHitTriggers = true;

        /// <summary>Enabled colliders on live objects in the mask; triggers as the query asks.</summary>
        internal static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return Engine.FindObjects(typeof(Collider), false).Cast<Collider>()
                .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && (hitTriggers || !c.isTrigger));
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
            {
                float distance;
                if (c.bounds.IntersectRay(ray, out distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance) });
            }
            // The hits are always sorted nearest first here, while Unity gives RaycastAll results
            // in no guaranteed order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(start, end - start), (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Colliders(layerMask, queryTriggerInteraction)
                .Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius)
                .ToArray();
        }
    }

    internal static class VectorExtensions
    {
        public static Vector3 Abs(this Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }
    }
}
