/*
 * Runs the police response: calls for searches, arrests, penalties, body removal and player
 * punishments are queued, a police car is brought in, and each cop takes one call at a time.
 * m_CallQueue holds waiting calls with available ones sorted first, and m_Calls maps every cop to
 * its current call or null. CarIn and CarOut move the car through Free, InAction and IsHere, with
 * m_CarOut counting cops still away from the car. A call runs through Run, per-frame Update and
 * Complete. Complete hands the cop its next call through EventCompleted and FindNextCall; a cop
 * with nothing left walks back to the car.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Yarn.Unity.Example;
using BehaviourMachine;

public class Police : BehaviourSingleton<Police>, SaveLoadHandler
{
    public WayPoint PoliceWaypoint;
    public WayPoint PlayerWaypoint;
    public Npc[] Cops;
    public PoliceCar Car;
    public NPCAction CopOpenDoorAction;
    public NPCAction CopSearchAction;
    public NPCAction CopFindAction;
    public NPCAction CopBeatAction;
    public NPCAction CopKickAction;
    public NPCAction CopGotoCarAction;
    public NPCAction NpcEscortAction;
    public NPCAction CopRemoveBody;
    public NPCAction CopPenaltyNpc;
    public NPCAction CopBeatPlayerAction;
    public NPCAction CopOffencePlayerAction;
    public PlayerAction PlayerEscortAction;

    /// <summary>
    /// Free means no car is present, InAction means the car is arriving or leaving, and IsHere
    /// means the cops are on foot and can take calls.
    /// </summary>
    private enum CarStates
    {
        Free,
        InAction,
        IsHere
    }

        /// <summary>
        /// Every cop is a key from Start on; a null value means the cop has no call.
        /// </summary>
        Dictionary<Npc, PoliceCall> m_Calls = new Dictionary<Npc, PoliceCall>();
    List<PoliceCall> m_CallQueue = new List<PoliceCall>();
    Apartment[] m_Apartments;
    /// <summary>
    /// Number of cops not yet back at the car; the car leaves only when it drops to zero.
    /// </summary>
    int m_CarOut = 0;

    CarStates m_CarStates = CarStates.Free;

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
    }
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
    }
    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
    /// <summary>
    /// Registers every cop with no call and listens for dialogue commands; OnDestroy removes the
    /// listener.
    /// </summary>
    void Start()
    {
        m_Apartments = Apartment.GetAllApartments();
        foreach (var i in Cops)
            m_Calls[i] = null;
        ExampleDialogueUI.CommandEvent += OnDialogCommand;
    }

    void OnDestroy()
    {
        ExampleDialogueUI.CommandEvent -= OnDialogCommand;
    }

    /// <summary>
    /// Each Start method queues its call and then brings in the car; a car that is already here
    /// hands the call to an idle cop at once.
    /// </summary>
    public PoliceSearch StartSearch(Apartment apartments, InventoryItemBase[] items)
    {
        var search = new PoliceSearch(apartments, items);
        AddCall(search);
        CarIn();
        return search;
    }

    public PoliceArrest StartArrest(Npc npc)
    {
        var arrest = new PoliceArrest(npc);
        AddCall(arrest);
        CarIn();
        return arrest;
    }

    /// <summary>
    /// The player-related calls pass force to the car's RaceIn, unlike the NPC calls.
    /// </summary>
    public PoliceArrestPlayer StartArrestPlayer(Apartment apartment)
    {
        var arrest = new PoliceArrestPlayer(apartment);
        AddCall(arrest);
        CarIn(true);
        return arrest;
    }

    public PolicePenaltyPlayer StartPenaltyPlayer(Apartment apartment)
    {
        var penalty = new PolicePenaltyPlayer(apartment);
        AddCall(penalty);
        CarIn(true);
        return penalty;
    }

    public PoliceBeatPlayer StartBeatPlayer(Apartment apartment)
    {
        var beat = new PoliceBeatPlayer(apartment);
        AddCall(beat);
        CarIn(true);
        return beat;
    }

    public PolicePenalty StartPenalty(Npc npc)
    {
        var penalty = new PolicePenalty(npc);
        AddCall(penalty);
        CarIn();
        return penalty;
    }

    public void EventCompleted(PoliceCall search)
    {
        FindNextCall(search.Cop);
    }

    public PoliceRemoveBody StartRemoveBody(Npc npc)
    {
        var remove_body = new PoliceRemoveBody(npc);
        AddCall(remove_body);
        CarIn();
        return remove_body;
    }

    private void AddCall(PoliceCall call)
    {
        m_CallQueue.Add(call);
        // Sorts descending on IsAvailable, so available calls (true) come before calls still
        // waiting on their NPC (false).
        m_CallQueue.Sort((c1, c2) => c2.IsAvailable().CompareTo(c1.IsAvailable()));
    }

    /// <summary>
    /// If the car is already here, idle cops pick up work at once. Each one is counted out again in
    /// m_CarOut because it already went back to the car on finishing. A car still arriving or
    /// leaving only queues the call; a car that is leaving comes back for it once it is free
    /// (Update).
    /// </summary>
    private void CarIn(bool force = false)
    {
        if (m_CarStates == CarStates.IsHere)
        {
            foreach (var i in Cops)
            {
                if (m_Calls[i] == null)
                {
                    m_CarOut++;
                    FindNextCall(i);
                }
            }
        }
        // Only a car that is gone starts a new arrival; arriving or leaving states return here and
        // leave the call in the queue.
        if (m_CarStates != CarStates.Free) return;
        m_CarStates = CarStates.InAction;

        // On arrival every cop is placed at the police waypoint, made visible and given a working
        // nav agent before calls are handed out.
        Car.RaceIn(() => {
            foreach (var i in Cops)
            {
                i.transform.position = PoliceWaypoint.transform.position;
                i.SetAlpha(1.0f);
                i.gameObject.SetActive(true);
                i.GetComponent<NavMeshAgent>().enabled = true;
            }

            m_CarStates = CarStates.IsHere;
            foreach (var i in Cops)
                FindNextCall(i);
            // Every cop now counts as out; each cop that later reaches the car with no work
            // decrements this in CarOut.
            m_CarOut = Cops.Length;
        }, force);
        BehaviourSingleton<MusicPlayer>.instance.PlayPoliceTrack();
    }

    private void CarOut()
    {
        // With 2 cops, m_CarOut goes 2 to 1 when the first returns and 1 to 0 on the second, and
        // only then are the cops hidden and the car sent off.
        if (m_CarStates != CarStates.IsHere) return;
        m_CarOut--;
        if (m_CarOut > 0) return;
        m_CarStates = CarStates.InAction;

        foreach (var i in Cops)
        {
            i.SetAlpha(0.0f);
            i.gameObject.SetActive(false);
            i.GetComponent<NavMeshAgent>().enabled = false;
        }

        // The state becomes Free only when the drive-out finishes, and Update then recalls the car
        // if calls were queued meanwhile.
        Car.RaceOut(() => { m_CarStates = CarStates.Free; });
        BehaviourSingleton<MusicPlayer>.instance.PlayNormalTrack();
    }

    private void FindNextCall(Npc cop)
    {
        // Takes the head of the queue; a call that is not yet available sends the cop to the car
        // to wait, and Update keeps trying Run until the call can start.
        if (m_CallQueue.Count > 0)
        {
            var call = m_CallQueue.First();
            m_CallQueue.RemoveAt(0);
            if (!call.IsAvailable())
                cop.ApplyAction(CopGotoCarAction);
            m_Calls[cop] = call;
            return;
        }

        // No work left: the cop walks to the car and is counted back in through CarOut on arrival.
        m_Calls[cop] = null;
        cop.ApplyAction(CopGotoCarAction, null, null, () => {
            CarOut();
        });
    }

    public PoliceSearch StartReportSearch(Apartment apartment, Npc npc, InventoryItemBase[] items, Action<bool, ReportResult.NpcPunishment> punishment)
    {
        var search = StartSearch(apartment, items);
        bool is_arrest = false;
        bool is_penalty = false;
        // FindItem only records what was found; a Hard item marks an arrest and a Middle item
        // marks a penalty.
        search.FindItem += (n, i) => {
            if (BehaviourSingleton<Directives>.instance.IsItemForbidden(i, Directive.Importance.Hard))
                is_arrest = true;
            if (BehaviourSingleton<Directives>.instance.IsItemForbidden(i, Directive.Importance.Middle))
                is_penalty = true;
        };
        // Runs before EventCompleted (see Complete), so a follow-up call is already queued when
        // this cop looks for its next call. An arrest wins over a penalty, and punishment is
        // reported after the follow-up completes, or at once with false when nothing was flagged.
        // Nothing happens when npc no longer exists.
        search.CompleteCallback += c => {
            if (npc)
            {
                if (is_arrest)
                {
                    var arrest = new PoliceArrest(npc);
                    AddCall(arrest);
                    arrest.CompleteCallback += cl => punishment(true, ReportResult.NpcPunishment.Arrest);
                }
                else if (is_penalty)
                {
                    var penalty = new PolicePenalty(npc);
                    AddCall(penalty);
                    penalty.CompleteCallback += cl => punishment(true, ReportResult.NpcPunishment.Penalty);
                }
                else punishment(false, ReportResult.NpcPunishment.None);
            }
        };
        return search;
    }

    public void StartGlobalSearch()
    {
        // Searches every rented apartment that is not AlwaysRented for all forbidden items; n
        // keeps the last NPC reported by FindItem, and the follow-up call takes no punishment
        // callback.
        foreach(var a in Apartment.GetAllApartments().Where(a => a.rented && !a.AlwaysRented).ToArray()) {
            Npc n = null;
            var search = StartSearch(a, BehaviourSingleton<Directives>.instance.GetForbiddenItems(Directive.Importance.Any));
            bool arrest = false;
            bool penalty = false;
            search.FindItem += (npc, i) =>
            {
                n = npc;
                if (BehaviourSingleton<Directives>.instance.IsItemForbidden(i, Directive.Importance.Hard))
                    arrest = true;
                if (BehaviourSingleton<Directives>.instance.IsItemForbidden(i, Directive.Importance.Middle))
                    penalty = true;
            };
            search.CompleteCallback += (c) =>
            {
                if (n)
                {
                    if (arrest) AddCall(new PoliceArrest(n));
                    else if (penalty) AddCall(new PolicePenalty(n));
                }
            };
        }
    }

    /// <summary>
    /// Update runs only for calls that have started; Run starts a call once it is available. A
    /// call queued while the car drove away brings it back once it is free.
    /// </summary>
    void Update()
    {
        if (m_CarStates == CarStates.Free && m_CallQueue.Count > 0)
            CarIn();
        foreach (var i in Cops)
        {
            var call = m_Calls[i];
            // Run returns true only once the call has started, so Update runs only for started
            // calls.
            if (call != null && call.Run(i))
                call.Update();
        }
    }

    void OnDialogCommand(string command, string[] args)
    {
        if (command == "police")
        {
            // Handles "police arrest player" and "police beat player". If the player is talking to
            // a cop, that cop gets the call directly, with no queue and no car. Otherwise the
            // normal Start method runs. Both pass a null apartment, so no door is opened.
            if (args[0] == "arrest")
            { 
                if (args[1] == "player")
                {
                    if (BehaviourSingleton<Player>.instance.Interlocutor.CompareTag("Cop"))
                        m_Calls[BehaviourSingleton<Player>.instance.Interlocutor] = new PoliceArrestPlayer(null);
                    else
                        StartArrestPlayer(null);
                }
            }
            else if (args[0] == "beat")
            { 
                if (args[1] == "player")
                {
                    if (BehaviourSingleton<Player>.instance.Interlocutor.CompareTag("Cop"))
                        m_Calls[BehaviourSingleton<Player>.instance.Interlocutor] = new PoliceBeatPlayer(null);
                    else
                        StartBeatPlayer(null);
                }
            }
        }
    }

}

/// <summary>
/// Base of all police calls: Run starts a call once it is available and binds it to a cop,
/// subclasses drive it from OnRun and per-frame Update, and Complete ends it.
/// </summary>
public abstract class PoliceCall
{
    public event Action<PoliceCall> CompleteCallback;
    /// <summary>
    /// Read from the Police singleton when the call is constructed.
    /// </summary>
    NPCAction m_OpenDoor = BehaviourSingleton<Police>.instance.CopOpenDoorAction;
    private bool m_Run = false;

    protected abstract void OnRun();
    public abstract void Update();
    public abstract bool IsAvailable();

    public Npc Cop { get; private set; }

    protected WayPoint TryOpenDoor(Apartment apartment, Action callback)
    {
        // A door is used only when an apartment is given and the cop is not already in it; the
        // target is the apartment's child waypoint named "outside_way_point".
        WayPoint w = apartment != null && Cop.CurrentApartment != apartment ?
                     apartment.GetComponentsInChildren<WayPoint>().FirstOrDefault(point => point.name == "outside_way_point") : null;
        // With that waypoint the cop runs the open-door action and continues in its completion;
        // without it the callback runs at once. The waypoint, or null, is returned.
        if (w)
        {
            Cop.ApplyAction(m_OpenDoor, w.transform, null, () =>
            {
                callback();
            });
        }
        else callback();
        return w;
    }

    protected void OnDoorUpdate()
    {
        // Ends the open-door action early once the cop has stopped moving and the door shows as
        // open.
        if (Cop.CurrentAction == m_OpenDoor && !Cop.IsKeepGoing() &&
            Cop.Target.GetComponentInParent<Door>().IsVisualOpened()) Cop.ForceActionComplete();
    }

    public bool Run(Npc cop)
    {
        // Starts only once; later calls just report that the call is running.
        if (!m_Run && IsAvailable())
        {
            m_Run = true;
            Cop = cop;
            OnRun();
        }
        return m_Run;
    }

    protected void Complete()
    {
        // Handlers are cleared after firing, so a second Complete does not repeat them; the cop is
        // then handed its next call.
        if (CompleteCallback != null)
        {
            CompleteCallback(this);
            CompleteCallback = null;
        }
        Police.instance.EventCompleted(this);
    }
}

public class PoliceSearch : PoliceCall
{
    Apartment m_Apartment;
    NPCAction m_Search;
    NPCAction m_Find;
    InventoryItemBase[] m_Items;
    int m_FindItems = 0;

    public PoliceSearch(Apartment apartment, InventoryItemBase[] items)
    {
        m_Apartment = apartment;
        m_Items = items;
        m_Search = Police.instance.CopSearchAction;
        m_Find = Police.instance.CopFindAction;
    }

    public event Action<Npc, InventoryItemBase> FindItem;

    /// <summary>
    /// Visits the apartment's props in order, each through a search action whose completion starts
    /// the next step; after the last prop the call completes.
    /// </summary>
    protected override void OnRun()
    {
        var props = m_Apartment.GetProps();
        int index = 0;
        System.Action next_action = null;
        next_action = () =>
        {
            if (index < props.Count())
            {
                var p = props[index++];
                Cop.ApplyAction(m_Search, p.GetComponentsInChildren<WayPoint>().GetNearest(Cop.transform.position).transform, null, () => {
                    // Takes the first of m_Items found by name in this prop's inventory and
                    // removes it. The find action shows its icon, and FindItem reports it with the
                    // apartment's first roomer. At most one item is taken per prop.
                    var h = m_Items.FirstOrDefault(it => p.Inventory.Find(it.name));
                    if(h)
                    {
                        p.Inventory.Remove(h);
                        m_Find.BubbleIcon = h.icon;
                        Cop.ApplyAction(m_Find, null, null, () => next_action());
                        FindItem(m_Apartment.roomers[0], h);
                    }
                    else
                    {
                        next_action();
                    }
                });
            }
            else Complete();
        };

        TryOpenDoor(m_Apartment, next_action);
    }

    public override void Update()
    {
        OnDoorUpdate();
    }

    public override bool IsAvailable()
    {
        return true;
    }
}

public class PoliceArrest : PoliceCall
{
    Npc m_Npc;
    NPCAction m_Beat;
    NPCAction m_Kick;
    bool m_Escort;
    NavMeshAgent m_NpcAgent;
    NavMeshAgent m_CopAgent;
    /// <summary>
    /// Normal agent speeds, kept so they can be restored after the escort slows them.
    /// </summary>
    float m_NpcSpeed;
    float m_CopSpeed;
    float m_EscortUpdateDelay;

    static float ESCORT_DEGRADATION = 0.1f;
    static float KICK_THRESHOLD = 0.4f;
    static float ESCORT_UPDATE_DELAY = 0.01f;
    static float ESCORT_EPSILON = 1.0f;

    public PoliceArrest(Npc npc)
    {
        m_Npc = npc;
        m_Beat = Police.instance.CopBeatAction;
        m_Kick = Police.instance.CopKickAction;
        m_Escort = false;
        m_NpcAgent = m_Npc.GetComponent<NavMeshAgent>();
        m_NpcSpeed = m_NpcAgent.speed;

        m_EscortUpdateDelay = ESCORT_UPDATE_DELAY;
    }

    protected override void OnRun()
    {
        m_CopAgent = Cop.GetComponent<NavMeshAgent>();
        m_CopSpeed = m_CopAgent.speed;

        // The tenant is paused while the cop reaches the door, then resumed for the beat; the car
        // takes him away when he reaches it.
        Police.instance.Car.AddPrisoners(new[] { m_Npc });
        // The tenant is added to the car's prisoners before the cop sets off.
        m_Npc.Pause();
        TryOpenDoor(m_Npc.CurrentApartment, () =>
        {
            m_Npc.Resume();
            Cop.ForceApplyAction(m_Beat, null, m_Npc, () => {
                m_Escort = true;
            });
        });
    }

    public override void Update()
    {
        if (m_Escort)
        {
            // The arrest completes once m_Npc.Settler is false, and the cop's speed is restored.
            if (!m_Npc.Settler)
            {
                Complete();
                m_Escort = false;
                m_CopAgent.speed = m_CopSpeed;
                return;
            }
            // The tenant slows by 0.1 per second and the cop matches him; on an off-mesh link his
            // speed resets to normal. From 3.5 he reaches the 0.4 threshold after (3.5 - 0.4) /
            // 0.1 = 31 seconds.
            if (m_NpcAgent.speed > KICK_THRESHOLD)
            {
                if (!m_NpcAgent.isOnOffMeshLink)
                {
                    m_NpcAgent.speed -= Time.deltaTime * ESCORT_DEGRADATION;
                    m_CopAgent.speed = m_NpcAgent.speed;
                }
                else
                    m_NpcAgent.speed = m_NpcSpeed;
            }
            else
            {
                // Below the threshold the tenant stops and plays his death animation while the cop
                // kicks him; after the kick his speed is restored and the escort resumes.
                m_CopAgent.speed = m_CopSpeed;
                m_NpcAgent.speed = 0.0f;
                m_Escort = false;
                m_Npc.SetAnimatorState((int)Npc.NPCActions.Death);
                Cop.ApplyAction(m_Kick, m_NpcAgent.GetComponentsInChildren<WayPoint>().GetNearest(Cop.transform.position).transform, null, () => {
                    m_NpcAgent.speed = m_NpcSpeed;
                    m_Escort = true;
                });
            }
            Cop.LookAtTarget(m_Npc.transform);
            // When more than 1 unit apart, the cop re-targets the tenant, with a 0.01 second
            // countdown between path updates.
            if ((Cop.transform.position - m_Npc.transform.position).magnitude > ESCORT_EPSILON)
                if (m_EscortUpdateDelay > 0.0f) m_EscortUpdateDelay -= Time.deltaTime;
                else
                {
                    Cop.Target = m_Npc.transform;
                    Cop.UpdateNavMesh();
                    m_EscortUpdateDelay = ESCORT_UPDATE_DELAY;
                }
        }
        else OnDoorUpdate();
    }

    public override bool IsAvailable()
    {
        return m_Npc.IsAvailable();
    }
}

public class PolicePenalty : PoliceCall
{
    Npc m_Npc;
    NPCAction m_Penalty;

    public PolicePenalty(Npc npc)
    {
        m_Npc = npc;
        m_Penalty = Police.instance.CopPenaltyNpc;
    }

    protected override void OnRun()
    {
        // The NPC is paused while the cop reaches the door and resumed before the forced penalty
        // action, which completes the call when it finishes.
        m_Npc.Pause();
        TryOpenDoor(m_Npc.CurrentApartment, () =>
        {
            m_Npc.Resume();
            Cop.ForceApplyAction(m_Penalty, null, m_Npc, () =>
            {
                Complete();
            });
        });
    }

    public override void Update()
    {
        OnDoorUpdate();
    }

    public override bool IsAvailable()
    {
        return m_Npc.IsAvailable();
    }
}

public class PoliceRemoveBody : PoliceCall
{
    Npc m_Npc;
    NPCAction m_RemoveBody;

    public PoliceRemoveBody(Npc body)
    {
        m_Npc = body;
        m_RemoveBody = Police.instance.CopRemoveBody;
    }

    public override bool IsAvailable()
    {
        return true;
    }

    public override void Update()
    {
        OnDoorUpdate();
    }

    protected override void OnRun()
    {
        TryOpenDoor(m_Npc.CurrentApartment, () =>
        {
            // When the removal action finishes, the NPC is moved out and disabled before the call
            // completes.
            Cop.ForceApplyAction(m_RemoveBody, m_Npc.GetComponentsInChildren<WayPoint>().GetNearest(Cop.transform.position).transform, null, () =>
            {
                new NPCCallbacks.NPCMoveOut().Run(m_Npc, null);
                new NPCCallbacks.NPCDisable().Run(m_Npc, null);
                Complete();
            });
        });
    }
}
public class PolicePenaltyPlayer : PoliceCall
{
    Apartment m_Apartment;
    Player m_Player;
    NPCAction m_OffencePlayer;

    public PolicePenaltyPlayer(Apartment apartment)
    {
        m_Apartment = apartment;
        m_Player = BehaviourSingleton<Player>.instance;
        m_OffencePlayer = Police.instance.CopOffencePlayerAction;
    }

    public override bool IsAvailable()
    {
        return true;
    }

    public override void Update()
    {
        OnDoorUpdate();
    }

    protected override void OnRun()
    {
        var door = TryOpenDoor(m_Apartment, () => {
            Cop.ApplyAction(m_OffencePlayer, null, null, () => 
                Complete());
        });
        // When a door waypoint was found, the cop's agent is moved straight to it, so the door
        // action starts there without walking.
        if(door) Cop.GetComponent<NavMeshAgent>().Warp(door.transform.position);
    }
}
