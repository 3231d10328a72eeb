// Stand-in for Unity's navigation: the whole world is walkable, so a NavMeshAgent walks in a
// straight line to its destination at its speed (scaled time, in its own Update) and reports
// arrival within stoppingDistance: no path, zero velocity, no remaining distance. There are no
// off-mesh links; obstacles only keep their enabled flag.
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

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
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

        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0; }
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

        void Update()
        {
            if (!m_HasPath || m_IsStopped)
                return;
            Vector3 offset = m_Destination - transform.position;
            float distance = offset.magnitude;
            if (distance > stoppingDistance)
            {
                float step = Mathf.Min(speed * Time.deltaTime, distance - stoppingDistance);
                m_Velocity = offset / distance * speed;
                transform.position += offset / distance * step;
                distance -= step;
            }
            if (distance <= stoppingDistance + 1e-4f)
                ResetPath();
        }

        void OnDisable()
        {
            ResetPath();
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public struct OffMeshLinkData
    {
        public bool valid;
        public Vector3 startPos;
        public Vector3 endPos;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every point is on the mesh: the hit is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0, hit = true };
            return true;
        }
    }
}
