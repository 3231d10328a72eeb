/*
 * A singleton player component that turns mouse clicks into navmesh movement, NPC dialogue or a
 * menu of context actions on doors, props, cameras, posters and similar targets. Each action is a
 * PlayerActionCallback subclass: TryRun checks Available, and Run hands the target to ApplyAction,
 * which walks to the target's nearest waypoint, plays the action state for its duration and then
 * fires a delegate that checks Available again before changing anything. Update drives this chain:
 * when the agent stops, m_NavFinishCallback arms m_ActionCallback, and once m_Duration runs out
 * InvokeAction fires it. Each successful SetDestination(Vector3) calls CancelAction, so a new move
 * or action drops whatever was pending. The class also counts apartment triggers to know where the
 * player is, tallies stolen items toward a police penalty, saves position, penalties and inventory
 * in a fixed queue order, and handles dialogue commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviourMachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Yarn;
using Yarn.Unity;
using Yarn.Unity.Example;

public class Player : BehaviourSingleton<Player>, SaveLoadHandler
{
	/// <summary>
	/// Base for per-action behaviour: Available decides whether the action is offered and allowed,
	/// and Run, reached only through TryRun, queues the work through Player.ApplyAction.
	/// </summary>
	public abstract class PlayerActionCallback
	{
		protected abstract void Run(Player _player, Transform _target, PlayerAction _action);

		public abstract bool Available(Player _player, Transform _target, PlayerAction _action);

		public void TryRun(Player _player, Transform _target, PlayerAction _action)
		{
			if (Available(_player, _target, _action))
			{
				Run(_player, _target, _action);
			}
		}
	}

	/// <summary>
	/// Lets the player into a closed door of an occupied apartment from outside, granting passage
	/// and apartment access.
	/// </summary>
	public class UnlockDoor : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			if (_target.CompareTag("Door"))
			{
				Door door = _target.GetComponent<Door>();
				// Every condition must hold: no permission yet, door shut both logically and
				// visually, player outside, and the parent apartment not empty.
				if (!door.FullPermission && !door.IsOpened() && !door.IsVisualOpened() && !_player.InApartment && !door.GetComponentInParent<Apartment>().IsEmpty())
				{
					return true;
				}
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			Door door = _target.GetComponent<Door>();
			// The delegate runs only after the walk and the action duration, so the checks are
			// repeated in case the door or player changed meanwhile.
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action) && door)
				{
					// FullPermission lets the trigger in OnTriggerEnter open the door as the
					// player walks through, and the Open/Close pair plays one open cycle toward
					// the player now.
					door.FullPermission = true;
					door.Open(_player.transform);
					door.Close();
					Apartment apartment = door.transform.parent.GetComponent<Apartment>();
					apartment.Access = true;
					apartment.Target = _player.transform;
					// Target points the apartment at the player until the dark zone reappears
					// after the door's close delay, when the delegate clears it again.
					door.DarkZone.DelayedShow(door.CloseDelay, delegate
					{
						apartment.Target = null;
					});
				}
			});
		}
	}

	/// <summary>
	/// Knocks on a closed door of a rented apartment while the player is outside.
	/// </summary>
	public class KnockKnockDoor : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			if (_target.CompareTag("Door"))
			{
				Door door = _target.GetComponent<Door>();
				Apartment apartment = door.GetComponentInParent<Apartment>();
				if (!door.IsOpened() && apartment.rented && !door.IsVisualOpened() && !_player.InApartment)
				{
					return true;
				}
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			Door door = _target.GetComponent<Door>();
			_player.ApplyAction(_target, _action, delegate
			{
				// The knock is only recorded when someone lives there; with zero settlers the
				// action plays but changes nothing.
				if (Available(_player, _target, _action) && door && door.Settlers > 0)
				{
					door.KnockKnock = true;
				}
			});
		}
	}

	/// <summary>
	/// Peeps through a closed door whose dark zone is active, while the peep cone isn't already
	/// shown.
	/// </summary>
	public class PeepDoor : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			if (_target.CompareTag("Door"))
			{
				Door door = _target.GetComponent<Door>();
				if (door && !door.IsOpened() && door.DarkZone != null && door.DarkZone.isActiveAndEnabled && !door.PeepCone.activeSelf && !door.IsVisualOpened() && !_player.InApartment)
				{
					return true;
				}
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			Door door = _target.GetComponent<Door>();
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					// When the peep itself ends, CancelAction runs, which also fires the cancel
					// delegate below and hides the peep.
					door.ShowPeep(delegate
					{
						_player.CancelAction();
					});
				}
			}, delegate
			{
				door.HidePeep();
			});
		}
	}

	/// <summary>
	/// Searching is offered only on props that are not broken; Repair covers the broken case, so at
	/// most one of the two applies to a prop.
	/// </summary>
	public class Search : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			SearchableProps props = _target.GetComponent<SearchableProps>();
			return props && !props.Broke;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			SearchableProps search = _target.GetComponent<SearchableProps>();
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					search.Search();
				}
			});
		}
	}

	public class Repair : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			SearchableProps props = _target.GetComponent<SearchableProps>();
			if (props && props.Broke)
			{
				return true;
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			SearchableProps search = _target.GetComponent<SearchableProps>();
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					// One unit of the action's item is consumed: its count drops by one, or the
					// item leaves the inventory when it was the last.
					InventoryItemBase item = _player.inventory.Find(_action.Item.name);
					if (item)
					{
						if (item.count > 1)
						{
							item.count--;
						}
						else
						{
							_player.inventory.Remove(item, false);
						}
						search.Repair();
						// Every NPC in the building (the parent of the player's current apartment)
						// reacts by walking to the repaired prop's waypoint nearest to it, or to
						// the prop itself when it has none.
						Npc[] npcs = _player.m_Apartment.transform.parent.GetComponentsInChildren<Npc>();
						WayPoint[] wayPoints = search.transform.GetComponentsInChildren<WayPoint>();
						foreach (Npc npc in npcs)
						{
							WayPoint nearest = Misc.GetNearest(wayPoints, npc.transform.position);
							npc.ApplyAction(BalanceSingleton<GameSettings>.instance.m_RepairedAction, (nearest != null) ? nearest.transform : search.transform);
						}
						BehaviourSingleton<QuestManager>.instance.InvokeCondition<RepairPropsCondition>(_player.m_Apartment, search);
					}
				}
			});
		}
	}

	/// <summary>
	/// Always offered; opening the worktable needs no checks.
	/// </summary>
	public class OpenWorktable : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			return true;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					BehaviourSingleton<SceneGui>.instance.ShowWorktable();
				}
			});
		}
	}

	/// <summary>
	/// Offered when the chosen item is a camera spy device whose level differs from the one already
	/// mounted, so the same level can't be installed twice.
	/// </summary>
	public class InstallCamera : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			if (_action.Item == null)
			{
				return false;
			}
			InventoryItemBase item = _player.inventory.Find(_action.Item.name);
			CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();
			if (camera && item && item is InventoryItemSpyDevice)
			{
				InventoryItemSpyDevice device = (InventoryItemSpyDevice)item;
				if (device.Type == InventoryItemSpyDevice.DeviceType.Camera && device.Level != camera.CurrentLevel())
				{
					return true;
				}
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();
			InventoryItemSpyDevice device = _player.inventory.Find(_action.Item.name) as InventoryItemSpyDevice;
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					Apartment apartment = camera.GetComponentInParent<Apartment>();
					// With an occupied apartment that isn't always open, the attempt fails and
					// revokes full access instead of installing.
					if (apartment != null && !apartment.AlwaysOpen && apartment.GetBoundedNpcs().Count > 0)
					{
						apartment.FullAccess = false;
					}
					else
					{
						// A level above -1 means a camera is mounted; it is returned to the
						// inventory before the new one replaces it.
						if (camera.CurrentLevel() > -1)
						{
							_player.inventory.Add(camera.RemCamera());
						}
						if (camera.SetCamera(device))
						{
							device.RemCount();
							// -1 reports a device placed; UninstallCamera reports the removal with
							// 1.
							BehaviourSingleton<QuestManager>.instance.InvokeCondition<InstallSpyDeviceCondition>(device, _target.GetComponentInParent<Apartment>(), -1);
						}
					}
				}
			});
		}
	}

	/// <summary>
	/// Offered only while a camera is mounted, which CurrentLevel marks with a value above -1.
	/// </summary>
	public class UninstallCamera : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();
			if (camera && camera.CurrentLevel() > -1)
			{
				return true;
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					InventoryItemSpyDevice device = camera.RemCamera();
					_player.inventory.Add(device);
					BehaviourSingleton<QuestManager>.instance.InvokeCondition<InstallSpyDeviceCondition>(device, _target.GetComponentInParent<Apartment>(), 1);
				}
			});
		}
	}

	/// <summary>
	/// Offered for any spy device in the inventory on any searchable prop; unlike InstallCamera the
	/// device type is not checked.
	/// </summary>
	public class InstallTap : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			if (_action.Item == null)
			{
				return false;
			}
			SearchableProps props = _target.GetComponent<SearchableProps>();
			InventoryItemBase item = _player.inventory.Find(_action.Item.name);
			if (item && (item as InventoryItemSpyDevice) && props)
			{
				return true;
			}
			return false;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			InventoryItemSpyDevice device = _player.inventory.Find(_action.Item.name) as InventoryItemSpyDevice;
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					Apartment apartment = _target.GetComponentInParent<Apartment>();
					// Same occupancy rule as InstallCamera: bound NPCs in a non-public apartment
					// block the install and revoke full access.
					if (apartment != null && !apartment.AlwaysOpen && apartment.GetBoundedNpcs().Count > 0)
					{
						apartment.FullAccess = false;
					}
					else
					{
						// The tap controller must sit on the target or its children; Increase is
						// called once per install.
						_target.GetComponentInChildren<TapDeviceController>().Increase();
						device.RemCount();
						BehaviourSingleton<QuestManager>.instance.InvokeCondition<InstallSpyDeviceCondition>(device, apartment, -1);
					}
				}
			});
		}
	}

	public class AddPoster : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			// Needs the poster item in the inventory and an empty poster slot on the target.
			return _player.inventory.Find(_action.Item.name) != null && _target.GetComponent<PosterController>().IsEmpty();
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					InventoryItemFurniture poster = _player.inventory.Find(_action.Item.name) as InventoryItemFurniture;
					poster.RemCount();
					_target.GetComponent<PosterController>().AddPoster(poster);
					// -1 marks a poster placed; RemovePoster reports 1 when it goes back to the
					// inventory.
					BehaviourSingleton<QuestManager>.instance.InvokeCondition<AddPosterCondition>(poster, -1);
				}
			});
		}
	}

	public class RemovePoster : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			return !_target.GetComponent<PosterController>().IsEmpty();
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					InventoryItemFurniture poster = _target.GetComponent<PosterController>().TakePoster();
					_player.inventory.Add(poster);
					BehaviourSingleton<QuestManager>.instance.InvokeCondition<AddPosterCondition>(poster, 1);
				}
			});
		}
	}

	/// <summary>
	/// Always offered; opens the mailbox window found under the target, including inactive
	/// children.
	/// </summary>
	public class OpenMailbox : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			return true;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					_target.GetComponentInChildren<MailboxWindow>(true).Show();
				}
			});
		}
	}

	/// <summary>
	/// Answers a phone NPC: starts its dialogue, resets its animator state to 0 and reports the
	/// answered call.
	/// </summary>
	public class Callphone : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			return true;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					Npc npc = _target.GetComponent<Npc>();
					_player.StartDialogue(npc.DialogId, npc);
					_target.GetComponentInChildren<Animator>().SetInteger("state", 0);
					BehaviourSingleton<QuestManager>.instance.InvokeCondition<AnswerPhoneCondition>();
				}
			});
		}
	}

	/// <summary>
	/// Empties the box's contents and deactivates it, so its items are discarded rather than moved
	/// to the player.
	/// </summary>
	public class RemoveBox : PlayerActionCallback
	{
		public override bool Available(Player _player, Transform _target, PlayerAction _action)
		{
			return true;
		}

		protected override void Run(Player _player, Transform _target, PlayerAction _action)
		{
			_player.ApplyAction(_target, _action, delegate
			{
				if (Available(_player, _target, _action))
				{
					_target.GetComponent<SearchableProps>().Inventory.Clear();
					_target.gameObject.SetActive(false);
				}
			});
		}
	}

	/// <summary>
	/// The integer values are written to the animator's "state" parameter every frame in Update.
	/// </summary>
	public enum ActivityState
	{
		IdleOrWalk = 0,
		SpyPeep = 1,
		Search = 2,
		KnockKnock = 3,
		Beating = 4,
		Killing = 5,
		Poisoning = 6
	}

	public Sprite Avatar;

	public float NormalSpeed = 2f;

	public float RunSpeed = 4f;

	public bool FixedZ;

	public Transform Pointer;

	public Transform Anchor;

	public LayerMask Mask;

	public LayerMask BlockingMask;

	public Toggle Pause;

	public ActionAudioSettings TalkToNpcSound;

	/// <summary>
	/// Items taken while inside the current apartment; cleared when the player leaves all
	/// apartments or when a penalty is applied.
	/// </summary>
	private List<InventoryItemBase> m_StealedItems = new List<InventoryItemBase>();

	/// <summary>
	/// Number of apartment triggers the player is inside; nested or overlapping triggers each add
	/// one.
	/// </summary>
	private int m_Rooms;

	/// <summary>
	/// Seconds left in the current action's animation; InvokeAction fires once it reaches zero or
	/// below.
	/// </summary>
	private float m_Duration;

	private NavMeshAgent m_NavAgent;

	private Animator m_Animator;

	private Animator m_PointerAnim;

	private SkeletonAnimation m_Skeleton;

	/// <summary>
	/// Runs once when the agent has no path left; Action sets it to start the action on arrival.
	/// </summary>
	private Action m_NavFinishCallback;

	/// <summary>
	/// Finishes the current action; armed on arrival and fired by Update once m_Duration has
	/// elapsed.
	/// </summary>
	private Action m_ActionCallback;

	/// <summary>
	/// Multicast delegate run by CancelAction, used to undo side effects such as a shown peep or a
	/// paused NPC.
	/// </summary>
	private Action m_CancelCallback;

	private Apartment m_Apartment;

	private bool m_Guilty;

	private ActivityState m_ActivityState;

	private Vector3 m_MouseDownPosition;

	private Vector3 m_HitPosition;

	/// <summary>
	/// Global and daily counts are multiplied together against the steal limit in TakeItem.
	/// </summary>
	private int m_GlobalStealedItems;

	private int m_DailyStealedItems;

	private bool m_FirstSteal = true;

	private Transform m_LastTarget;

	/// <summary>
	/// Lock depth for nested LockMovement calls; movement resumes only when it is back to zero.
	/// </summary>
	private int m_MovementLocksCount;

	/// <summary>
	/// Raycast mask saved by the first LockMovement and restored by the last UnlockMovement.
	/// </summary>
	private int m_MaskTmp;

	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		// Write order must match OnLoad exactly: position, global penalties, penalties,
		// first-steal flag, then the inventory's own data.
		data.Enqueue(transform.position);
		data.Enqueue(GlobalPenalties);
		data.Enqueue(Penalties);
		data.Enqueue(m_FirstSteal);
		inventory.OnSave(data);
	}

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		// Warp places the agent at the saved position directly, without path-finding from the old
		// one.
		GetComponent<NavMeshAgent>().Warp((Vector3)data.Dequeue());
		GlobalPenalties = (int)data.Dequeue();
		Penalties = (int)data.Dequeue();
		m_FirstSteal = (bool)data.Dequeue();
		inventory.OnLoad(data);
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(gameObject);
	}

	public int GlobalPenalties { get; private set; }

	public int Penalties { get; private set; }

	public bool InApartment { get; private set; }

	private void Awake()
	{
		SaveLoadManager.Handle(this);
	}

	private void Start()
	{
		inventory = new Inventory<InventoryItemBase>();
		m_NavAgent = gameObject.GetComponent<NavMeshAgent>();
		m_NavAgent.enabled = true;
		m_Animator = GetComponentInChildren<Animator>();
		m_Skeleton = GetComponentInChildren<SkeletonAnimation>();
		if (Pointer)
		{
			m_PointerAnim = Pointer.GetComponent<Animator>();
		}
		// Money never stays in the inventory: half a second after it is added it is removed and
		// its nominal value goes to blackmail funds.
		inventory.ItemAddedEvent += delegate(InventoryItemBase item)
		{
			if (item is InventoryItemMoney)
			{
				Misc.DelayedAction(this, 0.5f, delegate
				{
					inventory.Remove(item, false);
					BehaviourSingleton<Funds>.instance.AddBlackmailMoney((item as InventoryItemMoney).Nominal);
				}, true);
			}
			BehaviourSingleton<QuestManager>.instance.InvokeCondition<GetToInventoryObjectCondition>(item);
		};
		ExampleDialogueUI.CommandEvent += OnDialogCommand;
		// The daily steal count restarts each game day, while the global count persists until a
		// penalty resets it.
		BehaviourSingleton<TimeManager>.instance.DayStartedEvent += delegate
		{
			m_DailyStealedItems = 0;
		};
	}

	void OnDestroy()
	{
		ExampleDialogueUI.CommandEvent -= OnDialogCommand;
	}

	public Inventory<InventoryItemBase> inventory { get; private set; }

	public Npc Interlocutor { get; private set; }

	/// <summary>
	/// Adds an item from a prop to the inventory and, when it counts as stolen, tallies the theft
	/// and may trigger a police penalty.
	/// </summary>
	public void TakeItem(InventoryItemBase item)
	{
		bool stolen = IsItemStolen(item);
		// The first theft attempt only shows a message and takes nothing; closing the message
		// clears the flag so the next attempt goes through.
		if (m_FirstSteal && stolen)
		{
			MessageBox.Show("$9141", delegate
			{
				m_FirstSteal = false;
			});
			return;
		}
		else
		{
			item.RemCount();
			inventory.Add(item);
		}
		if (!stolen)
		{
			return;
		}
		// Taking the same item twice is counted once, so a duplicate returns before the tallies
		// rise.
		if (!m_StealedItems.Contains(item))
		{
			m_StealedItems.Add(item);
		}
		else
		{
			return;
		}
		m_GlobalStealedItems++;
		m_DailyStealedItems++;
		// m_LastTarget is the prop the player walked to in Action, and it is marked as having lost
		// something.
		SearchableProps props = m_LastTarget.GetComponent<SearchableProps>();
		if (!m_Apartment.SomethingLost.Contains(props))
		{
			m_Apartment.SomethingLost.Add(props);
		}
		// Example: with a limit of 10, a global count of 4 and a daily count of 3 give 12, which
		// is over the limit and triggers the penalty.
		if (m_DailyStealedItems * m_GlobalStealedItems > BalanceSingleton<GameSettings>.instance.StealLimit)
		{
			BehaviourSingleton<SceneGui>.instance.ClosePropsInventory();
			m_Apartment.Access = false;
			GlobalPenalties++;
			Penalties++;
			m_GlobalStealedItems = 0;
			m_DailyStealedItems = 0;
			// All items stolen in this apartment visit are taken back from the inventory before
			// the police are called.
			foreach (InventoryItemBase stealedItem in m_StealedItems)
			{
				inventory.Remove(stealedItem, false);
			}
			m_StealedItems.Clear();
			m_Apartment.SomethingLost.Clear();
			BehaviourSingleton<Police>.instance.StartPenaltyPlayer(m_Apartment);
		}
	}

	/// <summary>
	/// Only priced items taken inside an apartment that isn't always open count as stolen.
	/// </summary>
	public bool IsItemStolen(InventoryItemBase item)
	{
		return m_Apartment && !m_Apartment.AlwaysOpen && item.Price > 0;
	}

	/// <summary>
	/// Stops the agent and drops the arrival callback without running cancel callbacks.
	/// </summary>
	private void ResetPath()
	{
		m_ActivityState = ActivityState.IdleOrWalk;
		if (m_NavAgent.enabled)
		{
			m_NavAgent.ResetPath();
		}
		m_NavFinishCallback = null;
	}

	/// <summary>
	/// Touching a door's solid collider from inside an apartment grants permission, while from
	/// outside the player is turned back to the door's nearest waypoint, or stopped when it has
	/// none, and any action is cancelled.
	/// </summary>
	private void OnCollisionEnter(Collision _collision)
	{
		GameObject other = _collision.gameObject;
		if (other.CompareTag("Door"))
		{
			if (m_Rooms > 0)
			{
				other.GetComponent<Door>().FullPermission = true;
				return;
			}
			Transform wayPoint = NearestWaypoint(other.transform);
			if (wayPoint)
			{
				m_NavAgent.SetDestination(wayPoint.position);
			}
			else
			{
				ResetPath();
			}
			CancelAction();
		}
	}

	private void OnTriggerEnter(Collider _collider)
	{
		if (_collider.CompareTag("Door"))
		{
			Door door = _collider.GetComponent<Door>();
			if (door && door.FullPermission)
			{
				door.Open(m_NavAgent.velocity);
			}
		}
		else if (_collider.CompareTag("Apartment"))
		{
			// The increment always yields a positive count, so the most recently entered apartment
			// trigger becomes the current apartment.
			if (++m_Rooms > 0)
			{
				m_Apartment = _collider.GetComponentInParent<Apartment>();
			}
		}
		else if (_collider.CompareTag("NPC"))
		{
		}
	}

	private void Guilty()
	{
		if (m_Guilty)
		{
		}
	}

	private void OnTriggerExit(Collider _collider)
	{
		if (_collider.CompareTag("Door"))
		{
			Door door = _collider.GetComponent<Door>();
			if (door)
			{
				// Doors close once the player passes, and permission is withdrawn only when the
				// player is outside every apartment.
				door.Close();
				if (m_Rooms == 0)
				{
					door.FullPermission = false;
				}
			}
		}
		else if (_collider.CompareTag("Apartment"))
		{
			// Leaving the last apartment trigger revokes full access and forgets the stolen items
			// of that visit.
			if (--m_Rooms == 0)
			{
				m_Apartment.FullAccess = false;
				m_Apartment = null;
				m_StealedItems.Clear();
			}
		}
	}

	private bool RightRaycast(out RaycastHit _hit)
	{
		// Right variant also hits trigger colliders; the left one uses the physics default for
		// triggers.
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out _hit, float.PositiveInfinity, Mask.value, QueryTriggerInteraction.Collide))
		{
			return true;
		}
		return false;
	}

	private bool LeftRaycast(out RaycastHit _hit)
	{
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out _hit, float.PositiveInfinity, Mask.value))
		{
			return true;
		}
		return false;
	}

	private bool IsBlocked()
	{
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, results);
		foreach (RaycastResult result in results)
		{
			// A UI hit blocks only when its layer bit equals the whole mask value, e.g. layer 5
			// matches only a mask of exactly 32.
			if (1 << result.gameObject.layer == BlockingMask.value)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the waypoint under _obj closest to the player, or _obj itself when it has no
	/// waypoints.
	/// </summary>
	private Transform NearestWaypoint(Transform _obj)
	{
		Transform result = _obj;
		WayPoint[] candidates;
		WayPoint[] wayPoints = _obj.GetComponentsInChildren<WayPoint>();
		if (_obj.CompareTag("NPC"))
		{
			NavMeshHit hit;
			// For NPCs, waypoints within 0.1 units of the navmesh are preferred; if none qualify,
			// all waypoints are used.
			WayPoint[] onNavMesh = wayPoints.Where((WayPoint way) => NavMesh.SamplePosition(way.transform.position, out hit, 0.1f, -1)).ToArray();
			candidates = ((onNavMesh.Length > 0) ? onNavMesh : wayPoints);
		}
		else
		{
			candidates = wayPoints;
		}
		float minDistance = float.MaxValue;
		foreach (WayPoint wayPoint in candidates)
		{
			float distance = (wayPoint.transform.position - transform.position).magnitude;
			if (minDistance > distance)
			{
				minDistance = distance;
				result = wayPoint.transform;
			}
		}
		return result;
	}

	/// <summary>
	/// Faces the NPC, locks camera drag and movement, pauses the NPC and starts the dialogue;
	/// SetupDialogue's completion undoes each of these.
	/// </summary>
	public void StartDialogue(string _id, Npc _npc, Action _complete = null)
	{
		RotateToTarget(_npc.transform);
		m_ActivityState = ActivityState.IdleOrWalk;
		RTSCameraController.instance.SetTarget(Anchor);
		RTSCameraController.instance.LockDrag = true;
		LockMovement();
		BehaviourSingleton<QuestManager>.instance.InvokeCondition<TalkNpcCondition>(_npc, TalkNpcCondition.TalkType.BeginDialog);
		BehaviourSingleton<SceneGui>.instance.ClosePropsInventory();
		_npc.Pause();
		if (_npc.CompareTag("NPC"))
		{
			_npc.LookAtTarget(transform);
			ActionAudioPlayer.PlayActionAudio(_npc, TalkToNpcSound, (int)_npc.Data.Gender);
		}
		// true when the NPC stands to the right of the player.
		DialogueRunner.instance.dialogueUI.SendMessage("SetOrientation", (_npc.transform.position.x > transform.position.x));
		DialogueRunner.instance.dialogueUI.SendMessage("SetAvatar", _npc.Data.Photo);
		// An empty id falls back to the NPC's default dialogue.
		if (_id == string.Empty)
		{
			_id = _npc.Data.defaultDialog;
		}
		Interlocutor = _npc;
		// Subscribed for the length of the dialogue only; the completion delegate unsubscribes it.
		ExampleDialogueUI.CommandEvent += _npc.OnDialogCommand;
		SetupDialogue(_id, _npc, _complete);
	}

	private void SetupDialogue(string _id, Npc _npc, Action _complete = null)
	{
		DialogueRunner.instance.StartDialogue(_id, delegate
		{
			_npc.Resume();
			Interlocutor = null;
			ExampleDialogueUI.CommandEvent -= _npc.OnDialogCommand;
			m_ActivityState = ActivityState.IdleOrWalk;
			BehaviourSingleton<QuestManager>.instance.InvokeCondition<TalkNpcCondition>(_npc, TalkNpcCondition.TalkType.EndDialog);
			RTSCameraController.instance.LockDrag = false;
			RTSCameraController.instance.SetTarget(null);
			UnlockMovement();
			if (_complete != null)
			{
				_complete();
			}
		});
	}

	/// <summary>
	/// Returns true when the click is consumed and the player should not walk to the hit point.
	/// </summary>
	private bool Interact(RaycastHit _hit)
	{
		ActionsList actionsList = _hit.transform.GetComponentInChildren<ActionsList>();
		// Clicks on an apartment volume or its label are swallowed without any action.
		if (_hit.transform.CompareTag("Apartment"))
		{
			return true;
		}
		if (_hit.transform.GetComponent<ApartmentLabel>() != null)
		{
			return true;
		}
		if (actionsList && !Pause.isOn)
		{
			List<PlayerAction> actions = new List<PlayerAction>();
			foreach (PlayerAction action in actionsList.Actions)
			{
				if (ActionAvailable(action))
				{
					actions.Add(action);
				}
			}
			if (_hit.transform.CompareTag("Door"))
			{
				Door door = _hit.transform.GetComponent<Door>();
				// InApartment is refreshed only when a door is clicked, and the door actions read
				// it to tell inside from outside.
				InApartment = m_Apartment && m_Apartment.IsChildrenDoor(door);
			}
			PlayerActionsUI.instance.Show(actions.ToArray(), _hit, this);
		}
		else if (!TalkToNpc(_hit.transform))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Offered when a callback exists and the action needs no item, the item is in the inventory,
	/// or the action is flagged visible anyway.
	/// </summary>
	private bool ActionAvailable(PlayerAction _action)
	{
		return _action.Callback != null && (_action.Item == null || inventory.Find(_action.Item.name) || _action.IsVisible);
	}

	public void Present(Npc npc, InventoryItemBase item)
	{
	}

	private void Update()
	{
		m_Animator.SetInteger("state", (int)m_ActivityState);
		if (m_NavAgent.enabled)
		{
			m_Animator.SetFloat("speed", m_NavAgent.velocity.magnitude);
			m_Animator.SetFloat("z_normal", m_NavAgent.velocity.normalized.z);
			// Off-mesh links are crossed instantly by jumping to their end point.
			if (m_NavAgent.isOnOffMeshLink)
			{
				transform.position = m_NavAgent.currentOffMeshLinkData.endPos;
				m_NavAgent.CompleteOffMeshLink();
			}
			else if (m_NavAgent.pathPending || m_NavAgent.hasPath)
			{
				Flip(m_NavAgent.velocity.x);
			}
			else if (m_NavFinishCallback != null)
			{
				m_NavFinishCallback();
				m_NavFinishCallback = null;
			}
			// Before arrival m_ActionCallback is null, so InvokeAction does nothing; after
			// arrival, a duration of 2 makes the action finish about 2 seconds later.
			if (m_Duration > 0f)
			{
				m_Duration -= Time.deltaTime;
			}
			else
			{
				InvokeAction();
			}
			if (!IsBlocked())
			{
				if (Input.GetMouseButtonDown(0))
				{
					PlayerActionsUI.instance.Hide();
					m_MouseDownPosition = Input.mousePosition;
				}
				else if (Input.GetMouseButtonUp(0) && Vector3.Distance(m_MouseDownPosition, Input.mousePosition) < EventSystem.current.pixelDragThreshold)
				{
					MouseClick();
				}
			}
		}
	}

	private void LateUpdate()
	{
		if (Pointer)
		{
			Pointer.position = Camera.main.WorldToScreenPoint(m_HitPosition);
		}
	}

	/// <summary>
	/// Interact takes priority; only if it declines does the player walk to the hit point.
	/// </summary>
	private void MouseClick()
	{
		RaycastHit hit;
		if (!LeftRaycast(out hit))
		{
			return;
		}
		m_NavAgent.speed = NormalSpeed;
		if (Interact(hit))
		{
			return;
		}
		if (Pointer)
		{
			m_PointerAnim.SetTrigger("show");
		}
		m_HitPosition = hit.point;
		CancelAction();
		Vector3 destination = m_NavAgent.destination;
		Move(hit.point);
		// Clicking the same destination again while already moving switches to run speed; every
		// click first resets to normal speed.
		if (Mathf.Abs(m_NavAgent.velocity.magnitude) > 0f && Mathf.Abs((destination - m_NavAgent.destination).magnitude) < float.Epsilon)
		{
			m_NavAgent.speed = RunSpeed;
		}
	}

	private bool Move(Vector3 _point)
	{
		return SetDestination(new Vector3(_point.x, _point.y, FixedZ ? transform.position.z : _point.z));
	}

	/// <summary>
	/// Action runs first because its SetDestination calls CancelAction, which clears cancel
	/// callbacks; adding _cancel_callback afterwards keeps it alive for this action.
	/// </summary>
	public void ApplyAction(Transform _target, PlayerAction _action, Action _callback = null, Action _cancel_callback = null)
	{
		Action(_target, _action.Action, _action.State, _action.Duration, _action.Audio, _action.CompleteAudio, _callback);
		m_Guilty = _action.Guilty;
		m_CancelCallback += _cancel_callback;
	}

	private void Action(Transform _target, ActivityState _action, ActivityState _state = ActivityState.IdleOrWalk, float _duration = 0f, ActionAudioSettings _clip = null, ActionAudioSettings _complete_clip = null, Action _callback = null)
	{
		// When the target is null SetDestination succeeds without moving or cancelling, so the
		// action starts where the player stands.
		if (SetDestination(_target))
		{
			m_LastTarget = _target;
			m_NavFinishCallback = delegate
			{
				// On arrival the action state plays, then after the duration the follow-up state
				// and completion sound play and _callback runs.
				m_ActivityState = _action;
				RotateToTarget(_target);
				BehaviourSingleton<SceneGui>.instance.AccelerationOff();
				m_Duration = _duration;
				ActionAudioPlayer.PlayActionAudio(this, _clip);
				m_ActionCallback = delegate
				{
					m_ActivityState = _state;
					ActionAudioPlayer.PlayActionAudio(this, _complete_clip);
					if (_callback != null)
					{
						_callback();
					}
				};
			};
		}
	}

	private bool SetDestination(Transform _transform)
	{
		if (_transform == null)
		{
			return true;
		}
		// The player walks to the target's nearest waypoint, or to the target itself when it has
		// none.
		Transform wayPoint = NearestWaypoint(_transform);
		return SetDestination(wayPoint.position);
	}

	private bool SetDestination(Vector3 _point)
	{
		if (!m_NavAgent.SetDestination(_point))
		{
			Debug.LogError("SetDestination FAILED! Player has wrong destination!");
			return false;
		}
		// A successful move cancels any pending action, so every new destination replaces the old
		// task.
		CancelAction();
		return true;
	}

	private void InvokeAction()
	{
		if (m_ActionCallback != null)
		{
			m_ActionCallback();
			m_ActionCallback = null;
		}
	}

	/// <summary>
	/// Runs and clears cancel callbacks, then resets all pending action state to idle.
	/// </summary>
	private void CancelAction()
	{
		if (m_CancelCallback != null)
		{
			m_CancelCallback();
			m_CancelCallback = null;
		}
		m_NavFinishCallback = null;
		m_Duration = 0f;
		m_ActionCallback = null;
		m_ActivityState = ActivityState.IdleOrWalk;
		m_Guilty = false;
		m_LastTarget = null;
		ActionAudioPlayer.StopActionAudio(this);
	}

	private void Flip(float direction)
	{
		// Velocities below 0.1 in magnitude keep the current facing to avoid flicker.
		if (!(Mathf.Abs(direction) < 0.1f))
		{
			Vector3 localScale = m_Skeleton.transform.localScale;
			// Example: direction 3 gives -|x| and direction -2 gives +|x|, so the sprite faces
			// left by default.
			localScale.x = -Mathf.Abs(localScale.x) * Mathf.Sign(direction);
			m_Skeleton.transform.localScale = localScale;
		}
	}

	private void RotateToTarget(Transform _target)
	{
		if (_target == null)
		{
			return;
		}
		// Waypoints resolve to their parent so the player faces the object, not the standing spot.
		if (_target.CompareTag("WayPoint"))
		{
			_target = _target.parent;
		}
		Flip((_target.position - transform.position).x);
	}

	public bool IsLocked
	{
		get
		{
			return m_MovementLocksCount > 0;
		}
		private set
		{
			if (value)
			{
				m_MovementLocksCount++;
			}
			else
			{
				m_MovementLocksCount--;
			}
		}
	}

	/// <summary>
	/// Only the first lock stops the path and zeroes the raycast mask, so clicks hit nothing; each
	/// lock needs a matching UnlockMovement.
	/// </summary>
	public void LockMovement()
	{
		if (!IsLocked)
		{
			ResetPath();
			m_MaskTmp = Mask.value;
			Mask.value = 0;
		}
		IsLocked = true;
	}

	/// <summary>
	/// Example: two locks then one unlock leave the count at 1 and the mask at zero; the second
	/// unlock restores it.
	/// </summary>
	public void UnlockMovement()
	{
		IsLocked = false;
		if (!IsLocked)
		{
			Mask.value = m_MaskTmp;
		}
	}

	public void Dead()
	{
		GetComponentInChildren<AnimationProxy>().enabled = false;
		GetComponentInChildren<Animator>().speed = 0f;
		GetComponentInChildren<SkeletonAnimation>().timeScale = 0f;
		MessageBox.Show("$234", delegate
		{
			BehaviourSingleton<FinalScreen>.instance.FinalDeath();
		});
	}

	public void Fight()
	{
		BehaviourSingleton<Funds>.instance.FightPenalty(BalanceSingleton<GameSettings>.instance.m_HealthCost);
	}

	public void Trash()
	{
	}

	/// <summary>
	/// Returns true for any NPC, even an unavailable one that only shows a thought, so the click
	/// doesn't fall through to walking.
	/// </summary>
	public bool TalkToNpc(Transform _target)
	{
		Transform target = NearestWaypoint(_target);
		if (_target.CompareTag("NPC"))
		{
			Npc npc = _target.GetComponent<Npc>();
			npc.ThoughtAbout(Avatar, !npc.IsAvailable());
			if (npc.IsAvailable())
			{
				npc.Pause();
				Action(_target, ActivityState.IdleOrWalk, ActivityState.IdleOrWalk, 0f, null, null, delegate
				{
					npc.Resume();
					// Cleared before StartDialogue pauses the NPC again, so a later CancelAction
					// can't resume it mid-dialogue.
					m_CancelCallback = null;
					StartDialogue(npc.DialogId, npc);
				});
				m_Guilty = false;
				// If the walk is cancelled, the paused NPC is resumed.
				m_CancelCallback += delegate
				{
					npc.Resume();
				};
			}
			return true;
		}
		return false;
	}

	private void OnDialogCommand(string command, string[] args)
	{
		// Gives one unit of a named item away; a missing item is only logged.
		if (command.Equals("give_item") && args.Length >= 1)
		{
			string itemName = args[0];
			InventoryItemBase item = inventory.Find(itemName);
			if (item == null)
			{
				Debug.LogError(string.Format("item {0} not found in player inventory", itemName));
			}
			else
			{
				BehaviourSingleton<QuestManager>.instance.InvokeCondition<GiveFromInventoryObjectCondition>(item);
				inventory.Remove(item, 1, false);
			}
		}
		else if (command.Equals("get_item") && args.Length >= 1)
		{
			string itemName = args[0];
			// Items come from the global item catalog, not the player's inventory.
			InventoryItemBase item = InventoryItemBase.FindItem(itemName);
			if (item == null)
			{
				Debug.LogError(string.Format("get_item: item {0} not found", itemName));
			}
			else
			{
				inventory.Add(item);
				InventoryWindow.instance.InventoryToggle.isOn = true;
				InventoryWindow.instance.CurrentPropsWindow = null;
				// The new item's view is made invisible, pulsed back in and then selected.
				InventoryItemView view = InventoryWindow.instance.InventoryItems.FirstOrDefault((InventoryItemView it) => it.item.name.Equals(item.name));
				view.m_Image.CrossFadeAlpha(0f, 0f, true);
				DossierInterestView.PulseImage(this, view.m_Image, delegate
				{
					view.m_SelectButton.isOn = true;
				});
				BehaviourSingleton<QuestManager>.instance.InvokeCondition<TakeObjectCondition>(item, -1);
			}
		}
		else if (command.Equals("money") && args.Length >= 1)
		{
			int money = 0;
			// A value that doesn't parse as an int is logged and ignored.
			if (!int.TryParse(args[0], out money))
			{
				Debug.LogError(string.Format("bad money value: {0}", args[0]));
			}
			else
			{
				BehaviourSingleton<Funds>.instance.AddDialogueMoney(money);
			}
		}
		else if (command.Equals("state_points") && args.Length >= 1)
		{
			int points = 0;
			if (!int.TryParse(args[0], out points))
			{
				Debug.LogError(string.Format("bad state_points value: {0}", args[0]));
			}
			else
			{
				BehaviourSingleton<Funds>.instance.AddDialogueSP(points);
			}
		}
		else if (command.Equals("nopenalties"))
		{
			// Only the current penalty count is cleared; GlobalPenalties keeps its value.
			Penalties = 0;
		}
	}
}
