// Stand-in for Unity's navigation: each level (height) of the world is walkable, so a NavMeshAgent
// walks in a straight line to its destination at its speed (in fixed steps: its FixedUpdate) and
// reports arrival within stoppingDistance: no path, zero velocity, no remaining distance. A
// destination on another level is reached through the OffMeshLink joining the two: the agent walks
// to the link's near end and crosses to its far end at once. Obstacles only keep their enabled flag.
using System;

namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;

        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] bool m_HasPath;
        [NonSerialized] bool m_IsStopped;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] OffMeshLink m_Link;
        [NonSerialized] bool m_LinkReversed;

        public Vector3 destination
        {
            get { return m_Destination; }
        }

        public bool hasPath
        {
            get { return m_HasPath; }
        }

        /// <summary>Paths are straight lines, so none is ever being computed.</summary>
        public bool pathPending
        {
            get { return false; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
        }

        public bool isStopped
        {
            get { return m_IsStopped; }
            set
            {
                m_IsStopped = value;
                if (value)
                    m_Velocity = Vector3.zero;
            }
        }

        public bool isOnOffMeshLink
        {
            get { return false; }
        }

        public OffMeshLinkData currentOffMeshLinkData
        {
            get { return new OffMeshLinkData(); }
        }

        /// <summary>The straight path: from the agent to its destination.</summary>
        public NavMeshPath path
        {
            get { return new NavMeshPath { corners = m_HasPath ? new[] { transform.position, m_Destination } : new Vector3[0] }; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            m_Link = OffMeshLink.Between(transform.position, target, out m_LinkReversed);
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        public void Stop()
        {
            isStopped = true;
        }

        public void Resume()
        {
            isStopped = false;
        }

        public void CompleteOffMeshLink()
        {
        }

        void FixedUpdate()
        {
            if (!m_HasPath || m_IsStopped)
                return;
            if (m_Link != null)
            {
                Transform near = m_LinkReversed ? m_Link.endTransform : m_Link.startTransform;
                Transform far = m_LinkReversed ? m_Link.startTransform : m_Link.endTransform;
                if (Walk(near.position, 0))
                {
                    transform.position = far.position;
                    m_Link = OffMeshLink.Between(transform.position, m_Destination, out m_LinkReversed);
                }
                return;
            }
            if (Walk(m_Destination, stoppingDistance))
                ResetPath();
        }

        /// <summary>A step towards the point; true once there (within the stopping distance).</summary>
        bool Walk(Vector3 point, float stop)
        {
            Vector3 offset = point - transform.position;
            float distance = offset.magnitude;
            if (distance > stop)
            {
                float step = Mathf.Min(speed * Time.deltaTime, distance - stop);
                m_Velocity = offset / distance * speed;
                transform.position += offset / distance * step;
                distance -= step;
            }
            return distance <= stop + 1e-4f;
        }

        void OnDisable()
        {
            ResetPath();
        }
    }

    public class OffMeshLink : Behaviour
    {
        /// <summary>Points whose heights differ by less than this stand on one level.</summary>
        const float LevelHeight = 1.25f;

        public Transform startTransform;
        public Transform endTransform;

        /// <summary>
        /// The link to cross from the level of one point towards the level of another: of those
        /// leaving the first level (either way), the one landing nearest the second; null on one level.
        /// </summary>
        internal static OffMeshLink Between(Vector3 from, Vector3 to, out bool reversed)
        {
            OffMeshLink best = null;
            float nearest = Mathf.Abs(from.y - to.y);
            reversed = false;
            if (nearest < LevelHeight)
                return null;
            foreach (var link in Object.FindObjectsOfType<OffMeshLink>())
            {
                float start = link.startTransform.position.y, end = link.endTransform.position.y;
                for (int way = 0; way < 2; way++)
                {
                    float near = way == 0 ? start : end, far = way == 0 ? end : start;
                    if (Mathf.Abs(near - from.y) < LevelHeight && Mathf.Abs(far - to.y) < nearest)
                    {
                        best = link;
                        nearest = Mathf.Abs(far - to.y);
                        reversed = way == 1;
                    }
                }
            }
            return best;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    /// <summary>Nothing of a hit is read: every point is on the mesh.</summary>
    public struct NavMeshHit
    {
    }

    public struct OffMeshLinkData
    {
        public Vector3 endPos;
    }

    public static class NavMesh
    {
        /// <summary>Every point is on the mesh.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            return true;
        }
    }
}
