/*
 * Runs one bus trip at a time. Update starts a trip when a waypoint holds an npc that is not
 * keep-going, or when a bus call is pending. After StartDelay the bus drives from StartPoint to
 * StopPoint, hides the waiting npcs, releases queued npcs at LeavePoint, then drives to
 * FinishPoint and hides itself. m_InProgress stays true from StartBus until that last move ends,
 * while Bring and CallBus only queue npcs and raise m_BusCalls for the next check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BusLineController : MonoBehaviour {
	public static BusLineController instance;
	public WayPoint StartPoint;
	public WayPoint StopPoint;
	public WayPoint FinishPoint;
	public WayPoint LeavePoint;
	public Transform Bus;
	public Animator BusAnimation;
	
	public float StartDelay = 1;
	public float StopDelay = 5;
	public float NpcDelay = 0.5f;
	public float MoveTime = 5;
	
	private WayPoint[] m_Points;
	private float m_Delay;
	private bool m_InProgress;
	private int m_BusCalls;
	private List<Npc> m_Npcs;
	// Use this for initialization
	void Start () {
		instance = this;
		m_Points = GetComponentsInChildren<WayPoint>();
		m_Npcs = new List<Npc>();
		Bus.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if (m_InProgress)
			return;
		foreach(WayPoint p in m_Points)
		{
			if (p.Holder && !p.Holder.IsKeepGoing())
			{
				StartBus();
			}
		}
		if (m_BusCalls > 0)
		{
			StartBus();
		}
	}
	
	public void CallBus()
	{
		m_BusCalls++;
	}
	private void StartBus()
	{
		if (m_InProgress)
			return;
		Misc.DelayedAction(this,StartDelay,()=>{
			Bus.gameObject.SetActive(true);
			Bus.position = StartPoint.transform.position;
			StartCoroutine(Actions.Move(Bus,StopPoint.transform.position,MoveTime,()=>{

				BusLeaves();
				
			}));
		});
		// Set at once rather than inside the delayed action, so Update cannot schedule a second
		// trip during StartDelay.
		m_InProgress = true;
	}
	
	public void Bring(Npc _npc)
	{
		m_Npcs.Add(_npc);
		CallBus();
	}
	public void Bring(Npc[] _npc)
	{
		m_Npcs.AddRange(_npc);
		CallBus();
	}
	
	private void BusLeaves()
	{
		BusAnimation.SetTrigger("next");
		Misc.DelayedAction(this,StopDelay,()=>{
			foreach(WayPoint p in m_Points)
			{
				if (p.Holder && !p.Holder.IsKeepGoing())
				{
					var npc = p.Holder;
					p.Holder = null;
					npc.SetAlpha(0);
					npc.ActionCallback.AddListener(()=>{
						if (npc.Settler)
						{
							CallBus();
							m_Npcs.Add(npc);
							npc.Pause();
						}
					});
				}
			}
			
			// Npc i reappears after NpcDelay*i seconds, e.g. at 0, 0.5 and 1 s for three npcs at
			// the default 0.5; the bus then departs at NpcDelay*Count, here 1.5 s.
			for (int i = 0; i < m_Npcs.Count; ++i)
			{
				var n = m_Npcs[i];
				Misc.DelayedAction(this, NpcDelay*i, ()=>{
					n.transform.position = LeavePoint.transform.position;
					n.SetAlpha(1);
					n.Resume();
                });
            }
			Misc.DelayedAction(this, NpcDelay*m_Npcs.Count, ()=>{
				BusAnimation.SetTrigger("next");
				StartCoroutine(Actions.Move(Bus,FinishPoint.transform.position,MoveTime,()=>{
					Bus.gameObject.SetActive(false);
					m_InProgress = false;
				}));
			});
			m_Npcs.Clear();
			m_BusCalls = 0;
		});
		
	}
}
