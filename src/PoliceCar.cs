/*
 * Drives a police car along three waypoints with a NavMeshAgent. RaceIn shows the car, places it
 * at the start and heads for the stop point; RaceOut drives to the end point and then hides the
 * car. Race stores the callback and the target. Update fires the callback once the agent has no
 * pending or current path, then disables the agent. Listed prisoner NPCs that stay inside the
 * trigger are moved out, disabled and dropped from the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoliceCar : MonoBehaviour {

    public Animator m_Animator;

    public Transform m_StartWayPoint;
    public Transform m_StopWayPoint;
    public Transform m_EndWayPoint;

    private NavMeshAgent m_NavAgent;
    private Transform m_CurrentWaypoint;
    private System.Action m_Callback;
    private bool m_Force;

    private readonly List<Npc> m_Prisoners = new List<Npc>();

    // Use this for initialization
    void Start()
    {
        m_NavAgent = GetComponent<NavMeshAgent>();
        m_Animator.gameObject.SetActive(false);
    }

    public void AddPrisoners(Npc[] npcs)
    {
        m_Prisoners.AddRange(npcs);
    }

    public int prisonersCount { get { return m_Prisoners.Count; } }

    public void RaceIn(System.Action action, bool force = false)
    {
        m_Animator.gameObject.SetActive(true);
        transform.position = m_StartWayPoint.position;
        Race(action, m_StopWayPoint, force);
	}

    public void RaceOut(System.Action action)
    {
        Race(() =>
        {
            action();
            m_Animator.gameObject.SetActive(false);
        }, m_EndWayPoint); 
        // The prisoner list is cleared immediately, not when the car reaches the end point.
        m_Prisoners.Clear();
    }

    private void Race(System.Action action, Transform wayPoint, bool force = false)
    {
        m_NavAgent.enabled = true;

        m_Callback = action;
        m_CurrentWaypoint = wayPoint;
        m_Force = force;

        // A forced race warps straight to the waypoint and skips the animator trigger, both here
        // and on arrival.
        if (m_Force)
        { 
            m_NavAgent.Warp(wayPoint.position); 
        }
        else
        {
            m_NavAgent.SetDestination(wayPoint.position);
            m_Animator.SetTrigger("next");
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Arrival means the agent has finished computing a path and has none left. Clearing
        // m_CurrentWaypoint first ensures the callback fires only once per race.
        if (m_CurrentWaypoint != null && !m_NavAgent.pathPending && !m_NavAgent.hasPath) 
        {
            m_CurrentWaypoint = null;

            if (m_Callback != null)
            {
                m_Callback();
                m_Callback = null;
                m_NavAgent.enabled = false;

                if (!m_Force) { m_Animator.SetTrigger("next"); }
            }
        }
	}

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("NPC"))
        {
            Npc npc = other.gameObject.GetComponent<Npc>();
            if (npc != null && m_Prisoners.IndexOf(npc) != -1)
            {
                m_Prisoners.Remove(npc);
                new NPCCallbacks.NPCMoveOut().Run(npc, null);
                new NPCCallbacks.NPCDisable().Run(npc, null);
            }
        }
    }
}
