/*
 * A police call in which a cop comes through the apartment door and beats the player. The cop then
 * escorts the player to the police waypoint, and the arrest final screen is shown. OnRun starts
 * the door sequence, and Update drives it: before the escort it defers to OnDoorUpdate, and during
 * the escort the cop follows the player. The camera stays locked on the cop until the player
 * reaches the waypoint.
 */
using UnityEngine;

public class PoliceArrestPlayer : PoliceCall
{
    private Apartment m_Apartment;
    private Player m_Player;
    private NPCAction m_BeatPlayer;
    private PlayerAction m_PlayerEscort;

    private bool m_Escort;
    private float m_EscortUpdateDelay;

    public PoliceArrestPlayer(Apartment apartment)
    {
        m_Apartment = apartment;
        m_Player = BehaviourSingleton<Player>.instance;
        m_BeatPlayer = BehaviourSingleton<Police>.instance.CopBeatPlayerAction;
        m_PlayerEscort = BehaviourSingleton<Police>.instance.PlayerEscortAction;
        m_EscortUpdateDelay = ESCORT_UPDATE_DELAY;
    }

    private static float ESCORT_UPDATE_DELAY = 0.01f;
    private static float ESCORT_EPSILON = 0.5f;

    public override bool IsAvailable()
    {
        return true;
    }

    public override void Update()
    {
        if (m_Escort)
        {
            Cop.LookAtTarget(m_Player.transform);

            // The cop re-paths only when farther than 0.5 from the player, and at most once each
            // time the delay countdown runs out through deltaTime.
            if ((Cop.transform.position - m_Player.transform.position).magnitude > ESCORT_EPSILON)
            {
                if (m_EscortUpdateDelay > 0f) { m_EscortUpdateDelay -= Time.deltaTime; return; }
                // Each re-path copies the cop's agent speed onto the player's agent.
                m_Player.GetComponent<NavMeshAgent>().speed = Cop.GetComponent<NavMeshAgent>().speed;
                Cop.Target = m_Player.transform;
                Cop.UpdateNavMesh();
                m_EscortUpdateDelay = ESCORT_UPDATE_DELAY;
            }
        }
        else
        {
            OnDoorUpdate();
        }
    }

    protected override void OnRun()
    {
        WayPoint way = TryOpenDoor(m_Apartment, () =>
        {
            Cop.ApplyAction(m_BeatPlayer, null, null, () =>
            {
                RTSCameraController.instance.SetTarget(Cop.Anchor);
                RTSCameraController.instance.LockDrag = true;

                m_Escort = true;
                m_Player.LockMovement();
                m_Player.ApplyAction(BehaviourSingleton<Police>.instance.PlayerWaypoint.transform, m_PlayerEscort, () =>
				{
					RTSCameraController.instance.SetTarget(null);
					RTSCameraController.instance.LockDrag = false;
					BehaviourSingleton<FinalScreen>.instance.FinalArrest();
				}, null);
            });
        });
        // When TryOpenDoor returns a waypoint, the cop is warped onto it instead of walking there.
        if (way)
        {
            Cop.GetComponent<NavMeshAgent>().Warp(way.transform.position);
        }
    }
}
