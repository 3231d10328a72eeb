/*
 * A police call in which a cop comes through the apartment door, beats the player, and charges the
 * fight penalty. The cop then escorts the player to the apartment's outside waypoint, and the call
 * completes. Update calls OnDoorUpdate until the escort starts; after that the cop turns toward
 * the player and follows. The camera lock and the player's movement lock last only for the escort.
 */
using UnityEngine;
using System.Linq;

public class PoliceBeatPlayer : PoliceCall 
{
    private Apartment m_Apartment;
    private Player m_Player;
    private NPCAction m_BeatPlayer;
    private PlayerAction m_PlayerEscort;

    private bool m_Escort;
    private float m_EscortUpdateDelay;

    public PoliceBeatPlayer(Apartment apartment)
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

            // Re-pathing waits until the player is more than 0.5 units away and the 0.01-second
            // delay has run down.
            if ((Cop.transform.position - m_Player.transform.position).magnitude > ESCORT_EPSILON)
            {
                if (m_EscortUpdateDelay > 0f) { m_EscortUpdateDelay -= Time.deltaTime; return; }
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
                BehaviourSingleton<Funds>.instance.FightPenalty(BalanceSingleton<GameSettings>.instance.m_HealthCost);

                // The escort target is the first child WayPoint named outside_way_point. With no
                // current apartment it is null, so there is no escort and the call completes at
                // once.
                Transform wayPoint = Cop.CurrentApartment == null
                                    ? null
                                    : Cop.CurrentApartment.GetComponentsInChildren<WayPoint>()
                                        .FirstOrDefault(w => w.name == "outside_way_point").transform;

                if (wayPoint)
                {
                    RTSCameraController.instance.SetTarget(Cop.Anchor);
                    RTSCameraController.instance.LockDrag = true;

                    m_Escort = true;
                    m_Player.LockMovement();
                    m_Player.ApplyAction(wayPoint, m_PlayerEscort, () =>
                    { 
						RTSCameraController.instance.SetTarget(null);
						RTSCameraController.instance.LockDrag = false;

						// Movement is unlocked only when the player arrives, and then Complete
						// ends the call.
						m_Player.UnlockMovement();
		                Complete();
                    }, null);
                }
                else
                {
                    Complete();
                }
            });
        });
        if (way)
        { Cop.GetComponent<NavMeshAgent>().Warp(way.transform.position); }
    }
}
