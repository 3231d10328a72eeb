/*
 * Runs a tenant NPC as a per-frame state machine over a list of queued actions, kept sorted by
 * priority. A settled NPC either walks to and performs its current action, or picks the next one
 * from the queue, its job timetable, or a random usual or social action. Physics triggers track
 * which apartment it is in, its doors, silent zones and spy cameras, and an overlap-sphere view
 * lets it react to posters and dead NPCs. OnSave and OnLoad write and read its state through one
 * shared queue, in the same fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using UnityEngine.Events;
using Spine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Npc : BaseBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, SaveLoadHandler
{
	#region SaveLoad

	/// <summary>
	/// Only NPCs that are not settlers lock camera dragging while pressed. OnPointerUp releases the
	/// lock under the same condition, so the two stay paired.
	/// </summary>
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		if (Settler)
			return;
		
		RTSCameraController.instance.LockDrag = true;
	}
	
	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		if (Settler)
			return;
		RTSCameraController.instance.LockDrag = false;
	}

	/// <summary>
	/// A click makes this NPC the EventSystem's selected object.
	/// </summary>
	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		EventSystem.current.SetSelectedGameObject(gameObject);
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
	}
	
	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
	}

	/// <summary>
	/// The order of Enqueue calls is a contract with OnLoad, which dequeues in the same order. With
	/// NoSaveLoad set both sides skip everything, so the shared queue stays aligned for the
	/// handlers that follow.
	/// </summary>
	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		if (NoSaveLoad)
			return;

		data.Enqueue(gameObject.activeSelf);
		data.Enqueue(transform.position);
		data.Enqueue(Settler);
		data.Enqueue(Dead);
		data.Enqueue(DialogId);
		// The string "null" marks a tenant with no apartment. OnLoad checks for that exact string.
		data.Enqueue(apartment == null ? "null" : apartment.m_Settings.name);

		// Without a current action only the "null" marker is written. The three action fields are
		// then absent, and OnLoad reads them only when a name was saved.
		if (CurrentAction == null)
		{
			data.Enqueue("null");
		}
		else
		{
			data.Enqueue(CurrentAction.name);
			data.Enqueue(m_CurrentActionDuration);
			data.Enqueue(m_SocialActionWaitTime);
			data.Enqueue(m_WaitActionPartner);
		}

		SaleItems.OnSave(data);
	}

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		if (NoSaveLoad)
			return;

		gameObject.SetActive((bool)data.Dequeue());
		// Warp moves the NavMeshAgent straight to the saved position instead of pathing there.
		GetComponent<NavMeshAgent>().Warp ((Vector3)data.Dequeue());
		Settler = (bool)data.Dequeue();
		Dead = (bool)data.Dequeue();
		DialogId = (string)data.Dequeue();
		string apartment_name = (string)data.Dequeue();
		if (apartment_name == "null")
		{
			// The homeless are parked under the scene object "RecentNpcs", keeping their world
			// position.
			transform.SetParent(GameObject.Find("RecentNpcs").transform, true);
		}
		else
		{
			if ((apartment = Apartment.GetAllApartments().FirstOrDefault(a => a.name == apartment_name)) != null)
			{
				transform.SetParent(apartment.transform.parent, true);
				// A tenant let in after the scene was built (where he waited in the ads, his agent
				// and colliders off) walks and is clicked again, as OnRent left him.
				GetComponent<NavMeshAgent>().enabled = true;
				GetComponentsInChildren<Collider>().Modify(c => c.enabled = true);
			}
			else
			{
				Debug.LogError("Npc cannot find apartment " + apartment_name);
			}
		}

		// Saved actions are found by asset name among every loaded NPCAction. They are started
		// directly through SetAction and never enter m_ActionsQueue.
		string action_name = (string)data.Dequeue();
		if (action_name == "null")
		{
			Debug.Log("Npc " + name + " have no action for load");
		}
		else
		{
			NPCAction action = Resources.FindObjectsOfTypeAll<NPCAction>().FirstOrDefault(a => a.name == action_name);
			if (action == null)
			{
				Debug.LogError("Npc " + name + " cannot load action " + action_name);
			}
			else
			{
				QueueElement element = new QueueElement(action, null, null, null);
				SetAction(element);
			}

			// These are read even when the action lookup failed, so the queue stays aligned. They
			// overwrite the full duration that SetAction just set, which resumes the saved
			// remaining time.
			m_CurrentActionDuration = (float)data.Dequeue();
			m_SocialActionWaitTime = (float)data.Dequeue();
			m_WaitActionPartner = (bool)data.Dequeue();
		}

		// The inventory is cleared first, so the loaded items replace its current contents instead
		// of adding to them.
		SaleItems.Clear();
		SaleItems.OnLoad(data);
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(gameObject);
	}

	#endregion SaveLoad

	#region ViewDistance

	/// <summary>
	/// Eye offset 2 units above the feet, the origin for the view sphere and line-of-sight casts.
	/// </summary>
	private Vector3 ViewDelta
	{
		get { return new Vector3(0.0f, 2.0f, 0.0f); }
	}
	
	private Vector3 ViewPoint
	{
		get { return transform.position + ViewDelta; }
	}
	
	/// <summary>
	/// Only colliders with one of these tags can be seen.
	/// </summary>
	private string[] ViewTags = new string[] { "NPC", "Player", "Poster" };
	
	/// <summary>
	/// Radius of the view sphere, in world units.
	/// </summary>
	private static int ViewDistance = 3;

	#endregion ViewDistance
	
	#region Content

	public NPCData Data;

	public NPCActionsData ActionsList;

	public Transform Anchor;
	
	public Sprite SpriteMoodGood;
	
	public Sprite SpriteMoodBad;

	/// <summary>
	/// Update and FixedUpdate do nothing until this is true. OnRent sets it.
	/// </summary>
	public bool Settler;

	public bool Dead;
	
	public bool NoSaveLoad;

	public NPCType NpcType
	{
		get { return Data.Type; }
	}

	public Job Job
	{
		get { return Data.Job; }
	}
	
	public NPCStats Stats { get; private set; }
	#endregion Content
	
	#region Working Body

	[HideInInspector]
	public Transform Target;
	
	/// <summary>
	/// Set while inside an "NPCSilent" trigger, and makes IsAvailable false.
	/// </summary>
	private bool m_Silent;
	
	public NPCAction CurrentAction { get; private set; }
	
	public Apartment CurrentApartment { get; private set; }
	
	[HideInInspector]
	public UnityEvent ActionCallback;

	/// <summary>
	/// One queued request: the action, plus an optional fixed target, partner and completion
	/// callback.
	/// </summary>
	class QueueElement
	{
		public QueueElement(NPCAction a, Transform t, Npc p, UnityAction c)
		{
			action = a;
			target = t;
			partner = p;
			callback = c;
		}
		public NPCAction action;
		public Transform target;
		public UnityAction callback;
		private Npc partner;

		/// <summary>
		/// Uses the given partner, or else asks the action to find one. It returns true when there
		/// is no partner, or when the partner is inactive, in which case partner and Target are
		/// cleared and the action runs alone. Otherwise the action's own TryPartner decides. False
		/// makes SetAction move the element to the deferred list.
		/// </summary>
		public bool TryPartner(Npc _this, ref Npc _partner)
		{
			if (partner)
			{
				_partner = partner;
			}
			else
			{
				_partner = action.FindPartner(_this);
			}
			
			if (_partner)
			{
				if (_partner.gameObject.activeSelf == false)
				{
					_this.Target = null;
					_partner = null;
					return true;
				}
				
				return action.TryPartner(_this, _partner);
			}
			return true;
		}
	}

	/// <summary>
	/// Counter of nested Pause calls. Only the 0→1 and 1→0 transitions stop or restart the agent.
	/// </summary>
	private int m_Paused;
	
	/// <summary>
	/// True while an action is current; FindNextAction runs only while it is false.
	/// </summary>
	private bool m_Busy;
	
	/// <summary>
	/// Set by ForceActionComplete so that finishing the action does not chain its NextAction.
	/// </summary>
	private bool m_ForceComplete;
	
	private Npc m_ActionPartner;

	/// <summary>
	/// While true, Update holds the arrived NPC in place until the partner arrives and clears it,
	/// or m_SocialActionWaitTime runs out.
	/// </summary>
	private bool m_WaitActionPartner;

	/// <summary>
	/// Layer 0 is Default and layer 2 is Ignore Raycast, which the default raycast layers leave
	/// out.
	/// </summary>
	[HideInInspector]
	private bool Interactable
	{
		get { return gameObject.layer == 0; }
		set { gameObject.layer = value ? 0 : 2; }
	}
	
	public string DialogId { get; set; }
	
	[HideInInspector]
	public Inventory<InventoryItemBase> SaleItems = new Inventory<InventoryItemBase>();

	/// <summary>
	/// Only 0 and 1 are set, through SetAlpha. IsVisible tests it for &gt; 0.
	/// </summary>
	private float m_Alpha = 1.0f;

	private List<NPCAction> m_RandomActions = new List<NPCAction>();

	/// <summary>
	/// Remaining cooldown seconds per action, reduced every Update. ActionIsActive rejects an
	/// action while its value is above 0.
	/// </summary>
	private Dictionary<NPCAction, float> m_CountDownActions = new Dictionary<NPCAction, float>();

	/// <summary>
	/// Kept sorted by descending Priority, so the first element is the one SetAction starts next.
	/// </summary>
	private List<QueueElement> m_ActionsQueue = new List<QueueElement>();
	
	/// <summary>
	/// Elements whose partner refused. They are appended back to m_ActionsQueue once that queue is
	/// empty.
	/// </summary>
	private List<QueueElement> m_DeferredQueue = new List<QueueElement>();
	#endregion Working Body
	#region Action Modifiers

	private string m_Prefab;
	
	private bool m_InSpyCamera;

	private bool m_InSpyCameraRecord;

	/// <summary>
	/// Pool of items that UpdateItems drops, one at random per completed action at a prop,
	/// shrinking as it goes.
	/// </summary>
	private List<InventoryItem> m_PersonalItems = new List<InventoryItem>();

	private List<NPCAction> m_UsualActions = new List<NPCAction>();

	private NavMeshAgent m_NavAgent;
	
	private Animator m_Animator;

	private float m_CurrentActionDuration;
	
	/// <summary>
	/// x and y are the minimum and maximum idle seconds after a random action is picked. The two
	/// floats are the wait for a partner and the cooldown between reactions, in seconds.
	/// </summary>
	private static Vector2 BetweenActions = new Vector2(1.0f, 10.0f);
	private static float SocialActionWaitTime = 30.0f;
	private static float ReactionWaitTime = 30.0f;

	private float m_SocialActionWaitTime;
	private float m_ReactionWaitTime;

	private BubbleController m_Bubble;

	private Transform m_GlobalWaypoints;

	/// <summary>
	/// Idle time left before FindNextAction may pick another random action.
	/// </summary>
	private float m_BetweenActions;

	/// <summary>
	/// Instance spawned for NPCActions.Custom; destroyed when the state returns to None.
	/// </summary>
	private GameObject CustomEffect;

	#endregion Action Modifiers
	#region Actions

	/// <summary>
	/// Registers with SaveLoadManager in Awake, before any Start runs.
	/// </summary>
	void Awake()
	{
		SaveLoadManager.Handle(this);
	}

	/// <summary>
	/// Builds runtime state. It creates stats and the thought bubble, fills the personal-item pool
	/// from the global generated items plus the NPC's own, and makes usual actions the list's usual
	/// actions plus every interest's actions. It then sets sale counts from the Job, and rents an
	/// Apartment found under the parent through ForceRent.
	/// </summary>
	void Start()
	{
		Stats = new NPCStats();
		gameObject.AddComponent<MeshSelection>();

        m_GlobalWaypoints = GameObject.Find("GlobalWaypoints").transform;
        m_NavAgent = GetComponent<NavMeshAgent>();
		m_Animator = GetComponentInChildren<Animator>();

		SkeletonAnimation anim = GetComponentInChildren<SkeletonAnimation>();
		if (anim)
		{
			anim.state.Event += OnAnimationEvent;
		}

		if (Anchor == null)
		{
			Debug.LogError("NPC " + name + " has wrong Anchor");
		}

		m_Bubble = IconsLayer.instance.CreateBubbles();
		m_Bubble.Init(this);

		Vector3 delta = new Vector3(0.0f, 0.5f, 0.0f);
		IconsLayer.instance.AddIcon(m_Bubble.GetComponent<RectTransform>(), Anchor, delta);
		m_Bubble.gameObject.SetActive(true);

		m_PersonalItems.AddRange(BalanceSingleton<GameSettings>.instance.GeneratedAllItems.Items);
		if (Data.Items != null)
		{
			m_PersonalItems.AddRange(Data.Items);
		}

		m_UsualActions.AddRange(ActionsList.UsualActions);
		foreach (NPCInterest interest in Data.Interests)
		{
			m_UsualActions.AddRange(interest.Actions);
		}

		DialogId = Data.defaultDialog;

		if (Job != null)
		{
			// Add puts the item in, and Find by name then sets the count given by the Job entry.
			foreach (KeyValuePair<InventoryItemBase, int> item in Job.SaleItems)
			{
				SaleItems.Add(item.Key);
				SaleItems.Find(item.Key.name).count = item.Value;
			}
		}
		
		// Only an Apartment under the same parent is taken as this tenant's home.
		if (transform.parent)
		{
			if ((apartment = transform.parent.GetComponentInChildren<Apartment>()) != null)
			{
				apartment.ForceRent(this);
			}
		}
	}

	void OnDisable()
	{
		m_Bubble.HideBubble();
	}

	void OnDestroy()
	{
		// A dialogue left open when the scene goes (a load, a restart) never completes, so its
		// command handler leaves with the tenant.
		Yarn.Unity.Example.ExampleDialogueUI.CommandEvent -= OnDialogCommand;
	}
	
	void OnEnable()
	{
	}

	public string GetName()
	{
		return LC.T(Data.FirstName) + " " + LC.T(Data.LastName);
	}

	public bool IsVisible()
	{
		return m_Alpha > 0.0f;
	}

	/// <summary>
	/// True unless the NPC is in a silent zone, dead, or doing an important action.
	/// </summary>
	public bool IsAvailable()
	{
		return m_Silent == false && Dead == false && (CurrentAction == null || !CurrentAction.IsImportant());
	}

	/// <summary>
	/// True when the item belongs to one of his interest actions that cannot be done right now, for
	/// example because no matching waypoint exists.
	/// </summary>
	public bool NeedIt(InventoryItemBase _item)
	{
		NPCAction action = GetRelatedAction(_item);
		return action != null && !ActionIsAvailable(action);
	}

	/// <summary>
	/// Only furniture is matched. It matches an interest action that has a "WayPoint"-tagged object
	/// whose parent is named like the furniture's prefab. The first match wins, and any other item
	/// type gives null.
	/// </summary>
	NPCAction GetRelatedAction(InventoryItemBase _item)
	{
		foreach (NPCInterest interest in Data.Interests)
		{
			foreach (NPCAction action in interest.Actions)
			{
				if (_item is InventoryItemFurniture)
				{
					InventoryItemFurniture fur = (InventoryItemFurniture)_item;
					foreach (GameObject go in action.WayPoints)
					{
						if (go.CompareTag("WayPoint"))
						{
							Transform parent = go.transform.parent;
							if (parent)
							{
								if (parent.name == fur.Prefab.name)
								{
									return action;
								}
							}
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// An off-mesh link is crossed instantly by teleporting to its end. Then it reports whether the
	/// agent is still computing or following a path.
	/// </summary>
	public bool IsKeepGoing()
	{
		if (m_NavAgent.isOnOffMeshLink)
		{
			transform.position = m_NavAgent.currentOffMeshLinkData.endPos;
			m_NavAgent.CompleteOffMeshLink();
		}
		return m_NavAgent && (m_NavAgent.pathPending || m_NavAgent.hasPath);
	}

	public void ThoughtAbout(Sprite _sprite, bool _negative = false)
	{
		m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, _sprite, -2.0f, _negative);
	}

	public bool ForceBubbles { get; set; }

	/// <summary>
	/// Checks TimeManager's current seconds against a window. Both bounds 0 means no window. When
	/// finish &lt; start the window wraps: with start 100 and finish 20, 10 passes, 50 fails and
	/// 100 passes. Normal windows exclude their ends, while wrapped windows include them.
	/// </summary>
	private bool CompareTime(float _start_time, float _finish_time)
	{
		if (_start_time == 0.0f && _finish_time == 0.0f)
		{
			return true;
		}
		float curr_time = BehaviourSingleton<TimeManager>.instance.seconds;

		if (_finish_time < _start_time)
			return !(_start_time > curr_time && curr_time > _finish_time);
		else
			return _start_time < curr_time && curr_time < _finish_time;
	}
	
	/// <summary>
	/// A missing bound on either side means no time limit.
	/// </summary>
	private bool CompareTime(GameTime _start_time, GameTime _finish_time)
	{
		if (_start_time == null || _finish_time == null)
		{
			return true;
		}
		return CompareTime((float)_start_time.seconds, (float)_finish_time.seconds);
	}

	public Apartment apartment { get; private set; }

	#endregion Actions
	
	#region Utility

	public static Npc[] GetAllNpcs()
	{
		return FindObjectsOfType<Npc>();
	}

	public bool IsDead()
	{
		// Dead means the animator is missing or its "state" parameter holds NPCActions.Death.
		return m_Animator == null || m_Animator.GetInteger("state") == (int)NPCActions.Death;
	}

	public bool IsPaused()
	{
		return m_Paused > 0;
	}

	/// <summary>
	/// The first Pause stops the agent, sets the idle state and zeroes the walk parameters. Later
	/// Pause calls only count.
	/// </summary>
	public void Pause()
	{
		if (m_NavAgent == null)
		{
			return;
		}
		if (m_Paused++ == 0)
		{
			if (m_NavAgent.isActiveAndEnabled)
			{
				m_NavAgent.Stop();
			}
			SetAnimatorState((int)NPCActions.None);
			m_Animator.SetFloat("speed", 0.0f);
			m_Animator.SetFloat("z_normal", 0.0f);
		}
	}

	/// <summary>
	/// Only the Resume that brings the counter back to 0 restarts the agent.
	/// </summary>
	public void Resume()
	{
		if (m_NavAgent == null)
		{
			return;
		}
		if (--m_Paused == 0)
		{
			if (m_NavAgent.isActiveAndEnabled)
			{
				m_NavAgent.Resume();
			}
		}
	}

	/// <summary>
	/// Important actions refuse and return false. Otherwise the path is dropped and the duration
	/// zeroed, so the next Update completes the action without chaining NextAction. It also returns
	/// true when nothing is running.
	/// </summary>
	public bool ForceActionComplete()
	{
		if (CurrentAction == null)
		{
			return true;
		}
		if (CurrentAction.IsImportant())
		{
			return false;
		}
		if (m_NavAgent.isActiveAndEnabled)
		{
			m_NavAgent.ResetPath();
		}
		m_CurrentActionDuration = 0.0f;
		m_ForceComplete = true;
		return true;
	}

	/// <summary>
	/// Needs an apartment.
	/// </summary>
	public void MoveOut()
	{
		transform.SetParent(GameObject.Find("RecentNpcs").transform, true);
		apartment.RemoveNpc(this);
		apartment = null;
	}

	#endregion Utility

	#region Action Processing
	
	/// <summary>
	/// Returns false only when a target outside stopping distance cannot be set as the destination.
	/// Being within stopping distance counts as success, and so does having no target (or itself as
	/// target), which also clears the path.
	/// </summary>
	public bool UpdateNavMesh()
	{
		if (Target && Target != transform)
		{
			if ((transform.position - Target.position).magnitude > m_NavAgent.stoppingDistance)
			{
				if (!m_NavAgent.isActiveAndEnabled || !m_NavAgent.SetDestination(Target.position))
				{
					Debug.LogWarning("SetDestination FAILED! " + CurrentAction + " has wrong waypoint \"" + Target + "\"!");
					return false;
				}
			}
			else
			{
				return true;
			}
		}
		else
		{
			if (m_NavAgent.isActiveAndEnabled)
				m_NavAgent.ResetPath();
		}

		return true;
	}
	
	/// <summary>
	/// The spy camera flags come from OnTriggerStay in the previous physics step and are cleared
	/// here after use. Bubbles therefore stay on only while the NPC remains inside a spy camera
	/// trigger, unless ForceBubbles is set.
	/// </summary>
	void FixedUpdate()
	{
		if (Settler == false)
			return;
		
		if (IsPaused())
		{
			return;
		}

		m_Bubble.SetFlag(BubbleController.BubbleActions.Action, (m_InSpyCamera || ForceBubbles) ? 1 : 0);
		m_Bubble.SetFlag(BubbleController.BubbleActions.Thoughts, (m_InSpyCamera || ForceBubbles) ? 1 : 0);
		m_Bubble.SetFlag(BubbleController.BubbleActions.Conversation, (m_InSpyCamera || ForceBubbles) ? 1 : 0);
		m_Bubble.SetInteractive(m_InSpyCameraRecord);

		m_InSpyCamera = false;
		m_InSpyCameraRecord = false;
	}

	/// <summary>
	/// Walk parameters are fed even while paused, so the animator matches the agent's real
	/// velocity.
	/// </summary>
	protected void Update()
	{
		if (!Settler)
			return;

		if (m_Animator)
		{
			m_Animator.SetFloat("speed", m_NavAgent.velocity.magnitude);
			m_Animator.SetFloat("z_normal", m_NavAgent.velocity.normalized.z);
		}

		if (IsPaused())
		{
			return;
		}

		BroadcastVisibleTargets();

		CheckDoors();

		// Keys are copied with ToList because the dictionary values are written during the loop.
		foreach (NPCAction act in m_CountDownActions.Keys.ToList())
		{
			m_CountDownActions[act] -= Time.deltaTime;
		}

		if (m_Busy)
		{
			if (IsKeepGoing())
			{
				UpdateFlip();
				m_Animator.SetInteger("walk_state", (int)CurrentAction.WalkAction);
			}
			else
			{
				// On arrival the partner's wait flag is cleared, so each side of a social action
				// waits only until the other arrives.
				if (m_ActionPartner)
				{
					m_ActionPartner.m_WaitActionPartner = false;
				}
				if (m_WaitActionPartner)
				{			
					LookAtTarget();
					if (CurrentAction is NPCSocialAction)
					{
						SetAnimatorState((int)(CurrentAction as NPCSocialAction).WaitState);
					}

					// Important actions wait for the partner without a time limit. Otherwise,
					// after SocialActionWaitTime seconds the partner's matching social action is
					// removed and this action ends.
					if (!CurrentAction.IsImportant())
 					{
						if (m_SocialActionWaitTime > 0.0f)
						{
							m_SocialActionWaitTime -= Time.deltaTime;
						}
						else
						{
							if (m_ActionPartner)
							{
								m_ActionPartner.RemoveFromQueue((CurrentAction as NPCSocialAction).SocialAction);
								m_ActionPartner = null;
							}
							m_CurrentActionDuration = 0.0f;
							m_WaitActionPartner = false;
						}
					}
				}
				else if (m_CurrentActionDuration > 0.0f)
				{
					bool broken = false;
					if (Target)
					{
						SearchableProps props = Target.GetComponentInParent<SearchableProps>();
						if (props)
						{
							broken = props.Broke;
						}
					}

					// Remaining time equal to the full Duration marks the first performing frame,
					// because the decrement comes later in this branch. This frame runs PreAction,
					// animation, bubble and audio exactly once. A broken prop replaces the
					// duration with the cancel time from GameSettings.
					if (CurrentAction.Duration.seconds == m_CurrentActionDuration)
 					{
						CurrentAction.PreAction (this);
						if (broken)
						{
							m_CurrentActionDuration = BalanceSingleton<GameSettings>.instance.m_NPCActionCanceling;
							m_Bubble.ShowBubble(CurrentAction.Bubble, CurrentAction.BubbleIcon, m_CurrentActionDuration, true, -1);
						}
						else
						{
							if (CurrentAction.Hide)
							{
								SetAlpha(0.0f);
							}
							SetAnimatorState((int)CurrentAction.Action);
							m_Bubble.ShowBubble(CurrentAction.Bubble, CurrentAction.BubbleIcon, m_CurrentActionDuration, false,
							                    BehaviourSingleton<Directives>.instance.GetForbiddenActionImportance(CurrentAction));
						}
						// Audio is started here only when the action has no key for this gender.
						// Keyed audio is started from Spine animation events in OnAnimationEvent.
						if (CurrentAction.Audio &&
						    string.IsNullOrEmpty(CurrentAction.Audio.GetKey((int)Data.Gender)))
						{
							ActionAudioPlayer.PlayActionAudio(this, CurrentAction.Audio, (int)Data.Gender);
						}
					}

					LookAtTarget();
					m_CurrentActionDuration -= Time.deltaTime;
				}
				else
				{
					// Completion order: items, stats, unhide, cooldown, dequeue, stop audio, free
					// the waypoint, then callbacks. NextAction is queued while CurrentAction is
					// still set, and the next frame's FindNextAction starts the queue head.
					UpdateItems();

					ApplyStats(CurrentAction.Modifiers);
					if (CurrentAction.Hide)
					{
						SetAlpha(1.0f);
					}

					CountDownAction(CurrentAction);
					RemoveFromQueue(CurrentAction);

					ActionAudioPlayer.StopActionAudio(this);

					UnlockTarget();

					ActionCallback.Invoke();
					
					if (!m_ForceComplete && CurrentAction.NextAction)
					{
						ApplyAction(CurrentAction.NextAction);
					}
					
					m_Busy = false;
					CurrentAction = null;
					m_ForceComplete = false;
				}
			}
		}
		else
		{
			FindNextAction();
		}
	}

	private bool IsValidSocial(NPCAction _action)
	{
		return _action is NPCSocialAction && (_action as NPCSocialAction).SocialAction != null;
	}

	/// <summary>
	/// Keeps actions that are available, off cooldown and allowed by stats, then queues one picked
	/// by Misc.RandomElement. It returns false when none qualify.
	/// </summary>
	private bool RandomizeAction(NPCAction[] _actions)
	{
		m_RandomActions.Clear();
		foreach (NPCAction action in _actions)
		{
			if (ActionIsAvailable(action) && ActionIsActive(action) && CheckStats(action.Conditions))
			{
				m_RandomActions.Add(action);
			}
		}
		if (m_RandomActions.Count > 0)
		{
			NPCAction action = Misc.RandomElement(m_RandomActions);
			AddToQueue(action, null, null, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// With an empty queue it first queues every timetable action of a Job, when outside an
	/// apartment or when that apartment has no Target. Then it either idles out m_BetweenActions or
	/// picks a random action, and returns deferred elements to the queue. A non-empty queue starts
	/// its head.
	/// </summary>
	void FindNextAction()
	{
		if (m_ActionsQueue.Count == 0)
		{
			if (Job != null)
			{
				if (CurrentApartment == null || CurrentApartment.Target == null)
				{
					foreach (NPCAction a in Job.Timetable)
					{
						if (a == null)
						{
							Debug.LogError("Timetable " + Job.Name + " has null action!");
						}
						else
						{
							ApplyAction(a);
						}
					}
				}
			}
			
			if (m_BetweenActions > 0.0f)
			{
				m_BetweenActions -= Time.deltaTime;
				SetAnimatorState((int)NPCActions.None);
				UpdateFlip();
			}
			else
			{
				List<NPCAction> actions = new List<NPCAction>();
				actions.AddRange(m_UsualActions);
				// Social actions are offered only inside an apartment that has bound NPCs.
				if (CurrentApartment && CurrentApartment.GetBoundedNpcs().Count > 0)
				{
					actions.AddRange(ActionsList.SocialActions);
				}

				// When no random action qualifies, m_BetweenActions stays at 0 and the pick is
				// retried next frame.
				if (RandomizeAction(actions.ToArray()))
				{
					m_BetweenActions = UnityEngine.Random.Range(BetweenActions.x, BetweenActions.y);
				}
			}

			m_ActionsQueue.AddRange(m_DeferredQueue);
			m_DeferredQueue.Clear();
		}
		else
		{
			SetAction(m_ActionsQueue.First());
		}
	}

	private bool ActionIsActive(NPCAction _action)
	{
		return !(m_CountDownActions.ContainsKey(_action) && m_CountDownActions[_action] > 0.0f);
	}

	/// <summary>
	/// Actions without waypoints are available without any item check. Others need their expend
	/// items plus one waypoint, matched by name, that is free or held by this NPC. Candidates come
	/// from the parent (the home building), the global waypoints and the player's children. It
	/// relies on transform.parent being set.
	/// </summary>
	private bool ActionIsAvailable(NPCAction _action)
	{
		if (_action.WayPoints == null)
		{
			return true;
		}
		if (_action.WayPoints.Length == 0)
		{
			return true;
		}
		if (!CheckExpendItems(_action.ExpendItems))
		{
			return false;
		}
		
		List<WayPoint> potentialTargets = new List<WayPoint>();
		potentialTargets.AddRange(transform.parent.GetComponentsInChildren<WayPoint>());
		potentialTargets.AddRange(m_GlobalWaypoints.GetComponentsInChildren<WayPoint>());
		potentialTargets.AddRange(GameObject.FindWithTag("Player").GetComponentsInChildren<WayPoint>());
	
		List<WayPoint> waypoints = new List<WayPoint>();
		foreach (GameObject go in _action.WayPoints)
		{
			if (go == null)
			{
				Debug.LogError("Action " + _action + " has null waypoint");
				continue;
			}
			WayPoint[] wps = go.GetComponentsInChildren<WayPoint>();
			waypoints.AddRange(wps);
		}
		
		foreach (WayPoint search in waypoints)
		{
			foreach (WayPoint target in potentialTargets)
			{
				if (target.name == search.name)
				{
					if (target.Holder == null || target.Holder == this)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// The first knocked door is consumed and forces the open-door action, one door per frame.
	/// </summary>
	private bool CheckDoors()
	{
		if (CurrentApartment != null)
		{
			foreach (Door d in CurrentApartment.Doors)
			{
				if (d.KnockKnock)
				{
					d.KnockKnock = false;

					ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_OpenDoorAction);
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Queues the action and then ends the current one, so the queue head, the highest priority,
	/// starts next. It returns false when queuing is refused or the current action is important.
	/// </summary>
	public bool ForceApplyAction(NPCAction _action)
	{
		return ForceApplyAction(_action, null, null);
	}

	public bool ForceApplyAction(NPCAction _action, Transform _custom_target, Npc _partner, UnityAction _callback = null)
	{
		if (ApplyAction(_action, _custom_target, _partner, _callback))
		{
			return ForceActionComplete();
		}

		return false;
	}

	public bool ApplyAction(NPCAction _action)
	{
		return ApplyAction(_action, null, null);
	}
	
	public bool ApplyAction(NPCAction _action, Transform _custom_target)
	{
		return ApplyAction(_action, _custom_target, null);
	}
	
	public bool ApplyAction(NPCAction _action, Npc _partner)
	{
		return ApplyAction(_action, null, _partner);
	}
	
	/// <summary>
	/// An action is queued only when its stats conditions pass, it is available and it is off
	/// cooldown. Otherwise nothing is queued and false is returned.
	/// </summary>
	public bool ApplyAction(NPCAction _action, Transform _custom_target, Npc _partner, UnityAction _callback = null)
	{
		if (_action != null && CheckStats(_action.Conditions) && ActionIsAvailable(_action) && ActionIsActive(_action))
		{
			AddToQueue(_action, _custom_target, _partner, _callback);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Passes when any one listed item, by name, is held by any prop of his apartment; not all of
	/// them are needed. Without an apartment a non-empty list fails.
	/// </summary>
	bool CheckExpendItems(InventoryItemBase[] items)
	{
		if (items == null || items.Length == 0)
		{
			return true;
		}

		if (apartment != null)
		{
			SearchableProps[] sprops = apartment.GetProps();
			
			foreach (InventoryItemBase item in items)
			{
				if (sprops.Count(p =>
				{
					if (p.Inventory == null) return false;
					return p.Inventory.Count(i => i.name.Equals(item.name)) > 0;
				}) > 0)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Search order: the props of his apartment, then his interests' items, then his own
	/// Data.Items. The first name match is returned.
	/// </summary>
	InventoryItemBase FindItem(string _id)
	{
		if (apartment != null)
		{
			SearchableProps[] sprops = apartment.GetProps();

			foreach (SearchableProps p in sprops)
			{
				InventoryItemBase item = p.Inventory.Find(_id);
				if (item)
				{
					return item;
				}
			}
		}
		
		foreach (NPCInterest interest in Data.Interests)
		{
			InventoryItem item = interest.InventoryItems.FirstOrDefault(it => it.name == _id);
			if (item)
			{
				return item;
			}
		}

		return Data.Items == null ? null : Data.Items.FirstOrDefault(i => i.name == _id);
	}

	private void AddToQueue(NPCAction _action, Transform _custom_target, Npc _partner, UnityAction _callback = null)
	{
		if (_action == null)
		{
			return;
		}

		m_ActionsQueue.Add (new QueueElement(_action, _custom_target, _partner, _callback));
		// Sorts with the higher Priority first. List.Sort is not stable, so equal priorities may
		// swap order.
		m_ActionsQueue.Sort((QueueElement a1, QueueElement a2) => a2.action.Priority.CompareTo(a1.action.Priority));
	}
	
	/// <summary>
	/// Removes only the first element holding this action.
	/// </summary>
	private void RemoveFromQueue(NPCAction _action)
	{
		QueueElement element = m_ActionsQueue.FirstOrDefault(a => a.action.Equals(_action));
		if (element != null)
		{
			m_ActionsQueue.Remove(element);
		}
	}

	/// <summary>
	/// Holder claims the waypoint. UpdateDestination skips held waypoints, and ActionIsAvailable
	/// allows only free ones or this NPC's own.
	/// </summary>
	private void LockTarget()
	{
		if (Target)
		{
			WayPoint w = Target.GetComponent<WayPoint>();
			if (w)
			{
				w.Holder = this;
			}
		}
	}

	private void UnlockTarget()
	{
		if (Target)
		{
			WayPoint w = Target.GetComponent<WayPoint>();
			if (w)
			{
				w.Holder = null;
			}
		}
	}

	/// <summary>
	/// A refused partner defers the element and leaves the NPC not busy. With no given target the
	/// nearest free waypoint is chosen. If navigation fails, m_Busy stays false and the head is
	/// retried next frame.
	/// </summary>
	void SetAction(QueueElement _element)
	{
		ActionCallback.RemoveAllListeners();
		SetAnimatorState((int)NPCActions.None);
		
		CurrentAction = _element.action;
		Target = _element.target;
		
		if (_element.TryPartner(this, ref m_ActionPartner))
		{
			m_CurrentActionDuration = _element.action.Duration.seconds;
			m_SocialActionWaitTime = SocialActionWaitTime;
		}
		else
		{
			m_ActionsQueue.Remove(_element);
			m_DeferredQueue.Add(_element);
			return;
		}

		m_Busy = Target == null ? UpdateDestination() : UpdateNavMesh();

		if (m_Busy)
		{
			LockTarget();
			// On completion the listeners run in this order: the action's SetupAction result, then
			// the element's own callback.
			ActionCallback.AddListener(_element.action.SetupAction(this));
			if (_element.callback != null)
			{
				ActionCallback.AddListener(_element.callback);
			}
			
			if (m_ActionPartner)
			{
				m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, m_ActionPartner.Data.Photo, -2.0f);
				m_WaitActionPartner = true;
			}
			else
			{
				m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, _element.action.BubbleIcon, -2.0f);
			}
		}

	}

	public void ApplyStats(NPCActionModifier _modifier)
	{
		ApplyStats (new NPCActionModifier[] { _modifier });
	}

	/// <summary>
	/// Only the first modifier whose Id matches this NPC's type, or None, is applied. The rest are
	/// ignored.
	/// </summary>
	public void ApplyStats(NPCActionModifier[] _modifiers)
	{
		if (_modifiers == null)
		{
			return;
		}
		foreach (NPCActionModifier mod in _modifiers)
		{
			if (mod.Id == NpcType.Id || mod.Id == NPCType.NPCTypes.None)
			{
				ChangeMood(mod.Stats.Mood);
				ChangePatriotism(mod.Stats.Patriotism);
				ChangeLoyalty(mod.Stats.Loyalty);
				break;
			}
		}
	}
	
	/// <summary>
	/// Mood is clamped to 0..100, so 95 + 10 gives 100. A zero change shows nothing. Any other
	/// change pauses the NPC while the mood bubble shows, and resumes after ShowDelay + FadeTime.
	/// </summary>
	public void ChangeMood(float _value)
	{
		Stats.Mood += _value;
		Stats.Mood = Mathf.Clamp (Stats.Mood, 0.0f, 100.0f);

		Sprite icon = null;
		if (_value == 0.0f)
			return;
		if (_value > 0.0f)
		{
			icon = SpriteMoodGood;
		}
		else if (_value < 0.0f)
		{
			icon = SpriteMoodBad;
		}

		if (icon)
		{
			Pause();
			m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, icon, m_CurrentActionDuration);
			Misc.DelayedAction(this, m_Bubble.ShowDelay + m_Bubble.FadeTime, () => { Resume(); });
		}
	}

	public void ChangePatriotism(float _value)
	{
		Stats.Patriotism += _value;
		Stats.Patriotism = Mathf.Clamp (Stats.Patriotism, 0.0f, 100.0f);
	}
	
	public void ChangeLoyalty(float _value)
	{
		Stats.Loyalty += _value;
		Stats.Loyalty = Mathf.Clamp (Stats.Loyalty, 0.0f, 100.0f);
	}

	/// <summary>
	/// Conditions are alternatives: the first one matching the type, or None, whose time window and
	/// all three stat ranges pass, allows the action. Null entries are skipped. If none match, the
	/// result is false.
	/// </summary>
	public bool CheckStats(NPCActionCondition[] _conditions)
	{
		if (_conditions == null || _conditions.Length == 0)
		{
			return true;
		}
		
		foreach (NPCActionCondition condition in _conditions)
		{
			if (condition == null)
			{
				continue;
			}
			if (condition.Id == NpcType.Id || condition.Id == NPCType.NPCTypes.None)
			{
				if (CompareTime(condition.Left, condition.Right) &&
				    CompareState(Stats.Mood, condition.Mood) &&
				    CompareState(Stats.Patriotism, condition.Patriotism) &&
				    CompareState(Stats.Loyalty, condition.Loyalty))
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Inclusive range, so mood 40 passes (30, 60). A range of (0, 0) means no limit.
	/// </summary>
	private bool CompareState(float _value, Vector2 _range)
	{
		return (_range.x <= _value && _range.y >= _value || _range.magnitude == 0.0f);
	}

	/// <summary>
	/// Picks the unheld waypoint closest in a straight line whose name equals any of the action's
	/// waypoint names. If none is free, Target stays null and UpdateNavMesh returns true, so the
	/// action is done where the NPC stands.
	/// </summary>
	private bool UpdateDestination()
	{
		if (!CurrentAction.NoTarget())
		{
			List<WayPoint> potentialTargets = new List<WayPoint>();
			potentialTargets.AddRange(transform.parent.GetComponentsInChildren<WayPoint>());
			potentialTargets.AddRange(m_GlobalWaypoints.GetComponentsInChildren<WayPoint>());
			potentialTargets.AddRange(GameObject.FindWithTag("Player").GetComponentsInChildren<WayPoint>());
			
			List<WayPoint> waypoints = new List<WayPoint>();
			foreach (GameObject go in CurrentAction.WayPoints)
			{
				if (go == null)
				{
					Debug.LogError(CurrentAction + " has null waypoint");
					continue;
				}
				WayPoint[] wps = go.GetComponentsInChildren<WayPoint>();
				if (wps.Length < 1)
				{
					Debug.LogError(CurrentAction + " has wrong waypoint \"" + go + "\"!");
				}
				waypoints.AddRange(wps);
			}

			float dist = float.MaxValue;
			foreach (WayPoint search in waypoints)
			{
				foreach (WayPoint target in potentialTargets)
				{
					if (target.Holder == null)
					{
						float tmp = (target.transform.position - transform.position).magnitude;
						if (target.name == search.name && dist > tmp)
						{
							dist = tmp;
							Target = target.transform;
						}
					}
				}
			}
			
			if (Target == null)
			{
				Debug.LogError("NPC: " + name + ". " + CurrentAction + " waypoint is not available!");
			}
		}
		
		return UpdateNavMesh();
	}

	/// <summary>
	/// The prop is Target's own SearchableProps, or the parent's when Target is a waypoint. One
	/// random personal item is moved in, and all crafted items are added.
	/// </summary>
	private void UpdateItems()
	{
		if (Target)
		{
			SearchableProps target = Target.GetComponent<SearchableProps>();
			if (Target.CompareTag("WayPoint"))
			{
				target = Target.parent.GetComponent<SearchableProps>();
			}
			if (target && target.Inventory != null)
			{
				if (m_PersonalItems.Count > 0)
				{
					InventoryItem item = Misc.RandomElement(m_PersonalItems);
					target.Inventory.Add(item);
					m_PersonalItems.Remove(item);
				}
				if (CurrentAction.CraftedItems != null)
				{
					foreach (InventoryItemBase item in CurrentAction.CraftedItems)
					{
						target.Inventory.Add(item);
					}
				}
			}
		}
	}

    /// <summary>
    /// Custom spawns the action's effect as a child with identity local transform, and leaves the
    /// animator untouched. Other states are set on this animator and mirrored to every animator
    /// under the target prop. Going idle is not mirrored while another standing holder of a
    /// waypoint there keeps the prop animated.
    /// </summary>
    public void SetAnimatorState(int _state)
    {
	    if (_state == (int)NPCActions.None && CustomEffect)
	    {
		    DestroyImmediate(CustomEffect);
	    }

	    if (_state == (int) NPCActions.Custom)
	    {
		    if (CurrentAction.CustomEffect)
		    {
			    CustomEffect = Instantiate(CurrentAction.CustomEffect);
			    CustomEffect.transform.SetParent(transform);
			    CustomEffect.transform.localPosition = Vector3.zero;
			    CustomEffect.transform.localRotation = Quaternion.identity;
			    CustomEffect.transform.localScale = Vector3.one;
		    }
	    }
	    else
	    {
	        if (m_Animator && m_Animator.GetInteger("state") != _state)
	        {
	            m_Animator.SetInteger("state", _state);
	            if (Target)
	            {
	                Transform target = Target;
	                if (target.CompareTag("WayPoint"))
	                {
	                    target = Target.parent;
	                }
	                if (target)
	                {
	                    if (_state == (int) NPCActions.None &&
	                        target.GetComponentsInChildren<WayPoint>().FirstOrDefault(w =>
	                            w.Holder != null && w.Holder != this && !w.Holder.IsKeepGoing()))
	                    {
	                        return;
	                    }
	                    Animator[] anims = target.GetComponentsInChildren<Animator>();
	                    foreach (Animator a in anims)
	                    {
	                        a.SetInteger("state", _state);
	                    }
	                }
	            }
	        }
	    }
    }

	/// <summary>
	/// Only the sign of the x difference matters; see Flip.
	/// </summary>
	public void LookAtTarget(Transform _target)
	{
		Flip(transform.position.x - _target.position.x);
	}

	/// <summary>
	/// A waypoint target faces its parent prop; other targets give no turn. With no target the NPC
	/// faces its partner.
	/// </summary>
	void LookAtTarget()
	{
		if (Target && Target != transform)
		{
			if (Target.CompareTag("WayPoint"))
			{
				LookAtTarget(Target.parent);
			}
		}
		else
		{
			if (m_ActionPartner)
			{
				LookAtTarget(m_ActionPartner.transform);
			}
		}
	}

	private void UpdateFlip()
	{
		Flip(-m_NavAgent.velocity.x);
	}

	/// <summary>
	/// Only the sign is used: -3.2 becomes -1, so a scale.x of 0.8 becomes -0.8. Zero keeps the
	/// current facing.
	/// </summary>
	private void Flip(float _koeff)
	{
		if (_koeff == 0.0f)
		{
			return;
		}
		_koeff /= Mathf.Abs(_koeff);
		Vector3 s = m_Animator.transform.localScale;
		s.x = Mathf.Abs(s.x) * _koeff;
		m_Animator.transform.localScale = s;
	}

	/// <summary>
	/// Not a fade: any value above 0 shows the NPC. 0 hides renderers, bubble and outline, disables
	/// the agent, and makes the NPC non-interactable.
	/// </summary>
	public void SetAlpha(float _koeff)
	{
		if (m_Alpha == _koeff)
		{
			return;
		}

		m_Bubble.SetVisible(_koeff > 0.0f);
		m_NavAgent.enabled = _koeff > 0.0f;
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in renderers)
		{
			mr.enabled = _koeff > 0.0f;
		}
		GetComponent<OutlineSpriteEffect>().enabled = _koeff > 0.0f;
		Interactable = _koeff > 0.0f;
		m_Alpha = _koeff;
	}

	/// <summary>
	/// Dialogue commands. "action" forces the dialogue action with EventId args[0], targeting a
	/// prop of his apartment named args[1] by object or settings name. "addinfo" pays a reward and
	/// records an action and/or item about him, or about the NPC named args[0] when two args are
	/// given. "bubble"/"nbubble" show a sprite. "show"/"hide" toggle a prop, inactive ones
	/// included. "fullaccess" opens his apartment.
	/// </summary>
	public void OnDialogCommand(string command, string[] args)
	{
		if (command == "action")
		{
			SearchableProps props = apartment == null || args.Count() < 2 ? null : apartment.GetComponentsInChildren<SearchableProps>().FirstOrDefault
				(p => args[1] != string.Empty && (p.name == args[1] || p.m_Settings.name == args[1]));
			ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_DialogueActions.FirstOrDefault(a => a.EventId == args[0]),
			                 props ? props.transform : null, null);
		}
		else if (command == "addinfo")
		{
			BehaviourSingleton<Funds>.instance.AddDossierSP(BalanceSingleton<GameSettings>.instance.InfoReward);
			Npc npc = this;
			string id = args[0];
			if (args.Length == 2)
			{
				npc = GetAllNpcs().FirstOrDefault(n => n.Data.name == args[0]);
				id = args[1];
			}

			if (npc)
			{
				// The action is looked up among his usual actions, and the item through FindItem.
				// Each falls back to Resources by the same id, and both may be recorded.
				NPCAction action = npc.m_UsualActions.FirstOrDefault(a => a.name == id);
				InventoryItemBase item = npc.FindItem(id);
				if (!action)
				{
					action = Resources.Load<NPCAction>(id);
				}
				if (!item)
				{
					item = Resources.Load<InventoryItemBase>(id);
				}
				if (action)
				{
					BehaviourSingleton<Dossier>.instance.AddAction(npc, action);
				}
				if (item)
				{
					BehaviourSingleton<Dossier>.instance.AddItem(npc, item);
				}
				if (action == null && item == null)
				{
					Debug.LogError("'addinfo' has wrong info id " + id);
				}
				else
				{
					BehaviourSingleton<Book>.instance.OnAddDossierInfo();
				}
			}
			else
			{
				Debug.LogError("'addinfo' can't find npc " + args[0]);
			}
		}
		else if (command == "bubble" || command == "nbubble")
		{
			Sprite sprite = Resources.Load<Sprite>(args[0]);
			if (sprite)
			{
				m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, sprite, -2.0f, command == "nbubble");
			}
			else
			{
				Debug.LogError("Command: " + command + " cannot find sprite " + args[0]);
			}
		}
		else if (command == "show" || command == "hide")
		{
			string id = args[0];
			SearchableProps props = apartment == null ? null : apartment.GetComponentsInChildren<SearchableProps>(true).
				FirstOrDefault(s => s.name == id || s.m_Settings.name == id);
			if (props)
			{
				props.gameObject.SetActive(command == "show");
			}
			else
			{
				Debug.LogError("Command: " + command + " cannot find gameObject " + id);
			}
			
		}
		else if (command == "fullaccess" && apartment != null)
		{
			apartment.FullAccess = true;
			apartment.Access = true;
			apartment.Doors.Modify(d => d.FullPermission = true);
		}
	}

	/// <summary>
	/// Entering an apartment sets CurrentApartment, adds one settler to each of its doors and
	/// resets access. OnTriggerExit takes the settler back off.
	/// </summary>
	void OnTriggerEnter(Collider _collider)
    {
	    if (_collider.CompareTag("Door"))
	    {
		    Door d = _collider.GetComponent<Door>();
		    if (d)
		    {
			    d.Open(m_NavAgent.velocity);
		    }
	    }
	    else if (_collider.CompareTag("Apartment"))
	    {
		    CurrentApartment = _collider.GetComponentInParent<Apartment>();

		    if (CurrentApartment == apartment && CurrentApartment.SomethingLost.Count() > 0)
		    {
			    UnityAction search = null;
			    // The delegate is declared null first so it can pass itself as the next callback.
			    // Each search it queues pops one lost prop, so two lost props give What, search,
			    // search.
			    search = delegate
				    {
					    if (CurrentApartment.SomethingLost.Count() > 0)
					    {
							SearchableProps props = CurrentApartment.SomethingLost.First();
						    CurrentApartment.SomethingLost.RemoveAt(0);

						    ApplyAction(
							    BalanceSingleton<GameSettings>.instance.m_SearchSomething,
							    Misc.GetNearest(props.GetComponentsInChildren<WayPoint>(), transform.position).transform,
							    null, search);
					    }
			    };
				ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_What, null, null, search);
		    }
		    CurrentApartment.Doors.Modify(d => d.Settlers++);
			CurrentApartment.Doors.Modify(d => d.FullPermission = false);
			CurrentApartment.Access = false;
	    }
	    else if (_collider.CompareTag("NPCSilent"))
	    {
		    Interactable = false;
		    m_Silent = true;
	    }
    }
	
	private bool ContainsAction(NPCAction action)
	{
		return m_ActionsQueue.FirstOrDefault(a => a.action == action) != null;
	}

	/// <summary>
	/// In his own apartment without full or always-open access: police present forces a single
	/// wait-cops action. Otherwise, with a player target and the NPC available, granted access is
	/// punished at once and revoked. Without access, hate-player fires once the reaction countdown
	/// runs out.
	/// </summary>
	void OnTriggerStay (Collider _collider)
	{
		if (_collider.CompareTag("SpyCamera") || _collider.CompareTag("SpyCameraRecord"))
		{
			m_InSpyCamera = true;
			m_InSpyCameraRecord |= _collider.CompareTag("SpyCameraRecord");
		}
		else if (_collider.CompareTag("Apartment"))
		{
			if (apartment != CurrentApartment)
			{
				return;
			}
			if (CurrentApartment.FullAccess == false && CurrentApartment.AlwaysOpen == false)
			{
				if (CurrentApartment.PoliceHere && !ContainsAction(BalanceSingleton<GameSettings>.instance.m_WaitCops))
				{
					ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_WaitCops);
				}
				else if (CurrentApartment.Target && IsAvailable())
				{
					if (CurrentApartment.Access)
					{
						ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_OffenceAction);
						LookAtTarget(CurrentApartment.Target);
						BehaviourSingleton<SceneGui>.instance.ClosePropsInventory();
						CurrentApartment.Doors.Modify(d => d.FullPermission = false);
						CurrentApartment.Access = false;
					}
					else
					{
						if (!ContainsAction(BalanceSingleton<GameSettings>.instance.m_HatePlayer))
						{
							if (m_ReactionWaitTime > 0.0f)
							{
								m_ReactionWaitTime -= Time.deltaTime;
							}
							else
							{
								ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_HatePlayer);
								m_ReactionWaitTime = ReactionWaitTime;
							}
						}
					}
				}
			}
		}
	}
	
	void OnTriggerExit(Collider _collider)
	{
		if (_collider.CompareTag("Door"))
		{
			Door d = _collider.GetComponent<Door>();
			if (d)
			{
				d.Close();
			}
		}
		else if (_collider.CompareTag("Apartment"))
		{
			CurrentApartment.Doors.Modify(d => d.Settlers--);
			CurrentApartment = null;
		}
		else if (_collider.CompareTag("NPCSilent"))
		{
			Interactable = true;
			m_Silent = false;
		}
	}

	/// <summary>
	/// m_ReactionWaitTime is shared with OnTriggerStay, and it counts down on each call for each
	/// visible target. A dead NPC in view forces crying at the nearest waypoint and resets the
	/// countdown.
	/// </summary>
	void OnVisibleTarget(Collider _collider)
	{
		if (m_ReactionWaitTime > 0.0f)
		{
			m_ReactionWaitTime -= Time.deltaTime;
		}
		else
		{
			if (_collider.CompareTag("Poster"))
			{
				PosterController pc = _collider.GetComponent<PosterController>();
				// Posters are only noticed while walking to an action that isn't important, so a
				// police call or an escort reaches where it was sent. If the waypoint is taken or
				// the action is refused, a thought bubble is shown instead.
				if (CurrentAction != null && !CurrentAction.IsImportant() && IsKeepGoing() && pc.IsEmpty() == false)
				{
					WayPoint w = Misc.GetNearest(_collider.GetComponentsInChildren<WayPoint>(), transform.position);
					if (w.Holder == null && ApplyAction(BalanceSingleton<GameSettings>.instance.m_SeeIt))
					{
						// The waypoint his action had taken is let go for the poster's.
						UnlockTarget();
						Target = w.transform;
						m_Busy = UpdateNavMesh();
						LockTarget();
					}
					else
					{
						m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, pc.Icon, -2.0f);
					}
				}
			}
			else if (_collider.CompareTag("NPC"))
			{
				Npc npc = _collider.GetComponent<Npc>();
				if (npc.Dead)
				{
					ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_CryAction,
					                 Misc.GetNearest(npc.transform.GetComponentsInChildren<WayPoint>(), transform.position).transform, null);
					m_ReactionWaitTime = ReactionWaitTime;
				}
			}
		}
	}

	/// <summary>
	/// Sets or resets the cooldown to CountDown seconds; see ActionIsActive.
	/// </summary>
	private void CountDownAction(NPCAction action)
	{
		if (!m_CountDownActions.ContainsKey(CurrentAction))
		{
			m_CountDownActions.Add(CurrentAction, CurrentAction.CountDown.seconds);
		}
		else
		{
			m_CountDownActions[CurrentAction] = CurrentAction.CountDown.seconds;
		}
	}
	
	/// <summary>
	/// The integer values are written to the Animator's "state" parameter, so reordering changes
	/// which animation each one plays.
	/// </summary>
	public enum NPCActions
	{
		None = 0,
		DoSomething,
		Watch,
		ReadBook,
		Sleep,
		Death,
		Visit,
		Fight,
		OpenDoor,
		CloseDoor,
		Offence,
		Kill,
		Phone,
		Eat,
		Alcohol,
		BurnLetters,
		CleanGun,
		Clean,
		Coffee,
		Cry,
		Dance,
		DialogAgressive,
		DialogCalm,
		Disease,
		Flag,
		Make,
		Paint,
		PlayViolin,
		Sing,
		SmokeCig,
		SmokeTube,
		Walk,
		Write,
		Piano,
		Joy,
		Sorrow,
		ArrestCryStand,
		ArrestCryDown,
		AddPoster,
		ChildPlay,
		Kick,
		Beating,
		Suicide,
		MakeLove,
		Custom,
	}
	
	public enum NPCWalkActions
	{
		Walk,
		WalkBag
	}
	
	/// <summary>
	/// Editor view: red is velocity, blue the path, gray the view sphere with lines to what is
	/// seen. Queue cubes are green for the current action, yellow for important ones and white for
	/// the rest.
	/// </summary>
	void OnDrawGizmos()
	{
		NavMeshAgent nav = GetComponent<NavMeshAgent>();
		if (nav.enabled)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, transform.position + nav.velocity.normalized);
			
			Gizmos.color = Color.blue;
			Vector3 prev = transform.position;
			foreach (Vector3 c in nav.path.corners)
			{
				Gizmos.DrawLine(prev, c);
				prev = c;
			}
		}

		Gizmos.color = Color.gray;
		Gizmos.DrawWireSphere(ViewPoint, ViewDistance);
		Collider[] visibles = FindVisibleObjects();
		foreach (Collider c in visibles)
		{
			Gizmos.DrawLine(ViewPoint, c.transform.position);
		}

		for (int idx = 0; idx < m_ActionsQueue.Count; idx++)
		{
			NPCAction action = m_ActionsQueue[idx].action;
			if (action == CurrentAction)
			{
				Gizmos.color = Color.green;
			}
			else if (action.IsImportant())
			{
				Gizmos.color = Color.yellow;
			}
			else
			{
				Gizmos.color = Color.white;
			}
			
			Gizmos.DrawCube(transform.position + new Vector3(0.15f * idx, 0.0f, 0.0f), Vector3.one / 10.0f);
		}
	}

	/// <summary>
	/// Static colliders and this NPC are skipped. A tagged collider counts as seen when no solid
	/// collider lies on the line from the view point to its origin.
	/// </summary>
	private Collider[] FindVisibleObjects()
	{
		Collider[] overlaps = Physics.OverlapSphere(ViewPoint, ViewDistance);
		List<Collider> visibles = new List<Collider>();

		foreach (Collider c in overlaps)
		{
			if (c.gameObject.isStatic)
			{
				continue;
			}
			if (c.gameObject != gameObject)
			{
				// The default raycast layers are every layer except layer 2, Ignore Raycast; triggers
				// are ignored. A target counts as seen only if nothing solid lies between the view
				// point, 2 units above the feet, and the target's origin.
				if (ViewTags.Contains(c.tag) && !Physics.Linecast(ViewPoint, c.transform.position, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
				{
					visibles.Add(c);
				}
			}
		}

		return visibles.ToArray();
	}

	/// <summary>
	/// The same sight test without excluding itself; each hit is passed to OnVisibleTarget.
	/// </summary>
	private void BroadcastVisibleTargets()
	{
		Collider[] overlaps = Physics.OverlapSphere(ViewPoint, ViewDistance);
		
		foreach (Collider c in overlaps)
		{
			if (c.gameObject.isStatic)
			{
				continue;
			}
			if (ViewTags.Contains(c.tag) && !Physics.Linecast(ViewPoint, c.transform.position, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
			{
				OnVisibleTarget(c);
			}
		}
	}

	#endregion Action Processing
	#region NPC Customize

	/// <summary>
	/// Makes the NPC a settler housed beside the apartment, turns agent and colliders on and queues
	/// the go-home action. It then stays paused while handed to BusLineController.Bring.
	/// </summary>
	public void OnRent(Apartment a)
	{
		transform.SetParent(a.transform.parent);
		apartment = a;
		Settler = true;
		GetComponent<NavMeshAgent>().enabled = true;
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders)
		{
			c.enabled = true;
		}
		transform.rotation = Quaternion.identity;

		ApplyAction(a.m_Settings.m_GoHomeAction);
		Pause();

		BusLineController.instance.Bring(this);
	}

	/// <summary>
	/// Records the current action in his dossier, if it is one of his interests or is forbidden by
	/// a directive, and opens the book at his page. It returns true only when something new was
	/// recorded.
	/// </summary>
	public bool OnClickBubble(Vector3 pos)
	{
		if (CurrentAction != null)
		{
			if (Data.Interests.Count(i => i.Actions.Count(a => a.Equals(CurrentAction)) > 0) > 0 ||
			    BehaviourSingleton<Directives>.instance.IsActionForbidden(CurrentAction, Directive.Importance.Any))
			{
				if (!BehaviourSingleton<Dossier>.instance.GetDossier(this).HasAction(CurrentAction))
				{
					BehaviourSingleton<Dossier>.instance.AddAction(this, CurrentAction);
					BehaviourSingleton<Book>.instance.OnAddDossierInfo();
					BehaviourSingleton<Book>.instance.Show(true);
					BehaviourSingleton<Book>.instance.OpenDossierPage();
					BehaviourSingleton<Book>.instance.OnClickApartmentIndex(this);
					return true;
				}
			}
		}
		return false;
	}

	public void PresentFurniture(InventoryItemFurniture item)
	{
	}

	/// <summary>
	/// The item goes into a random prop of his apartment.
	/// </summary>
	public void PresentItem(InventoryItem item)
	{
		if (apartment == null)
		{
			return;
		}
		apartment.GetProps().RandomElement().Inventory.Add(item);
	}

	/// <summary>
	/// Lists expend items of usual actions that no prop of his apartment holds, by name. An item
	/// named by several actions appears once per action. Without an apartment the list is empty.
	/// </summary>
	public InventoryItemBase[] GetRequiredItems()
	{
		List<InventoryItemBase> a = new List<InventoryItemBase>();
		List<InventoryItemBase> req = new List<InventoryItemBase>();

		if (apartment)
		{
			foreach (SearchableProps sprop in apartment.GetProps())
			{
				a.AddRange(sprop.Inventory);
			}

			foreach (NPCAction act in m_UsualActions)
			{
				if (act.ExpendItems != null)
				{
					foreach (InventoryItemBase item in act.ExpendItems)
					{
						if (a.Count(i => i.name.Equals(item.name)) == 0)
						{
							req.Add(item);
						}
					}
				}
			}
		}

		return req.ToArray();
	}

	/// <summary>
	/// Removes one unit of the sold item.
	/// </summary>
	public virtual void OnSaleItem(InventoryItemBase _item)
	{
		SaleItems.Remove(_item, 1, false);
	}

	/// <summary>
	/// A "stop" event ends action audio. An event named like the action's audio key for this gender
	/// starts it.
	/// </summary>
	void OnAnimationEvent(Spine.AnimationState state, int idx, Spine.Event e)
	{
		if (e.Data.Name == "stop")
		{
			ActionAudioPlayer.StopActionAudio(this);
		}
		else if (CurrentAction && CurrentAction.Audio && e.Data.Name.Equals(CurrentAction.Audio.GetKey((int)Data.Gender)))
		{
			ActionAudioPlayer.PlayActionAudio(this, CurrentAction.Audio, (int)Data.Gender);
		}
	}
	#endregion NPC Customize
}
