/*
 * Runs one apartment through its lifecycle. A click buys a repair, and Update counts the repair
 * timer down until the flat counts as repaired. Rent or ForceRent then adds roomers. When the last
 * roomer is removed, PropsOut moves the furniture contents into an out box and ReleaseApartment
 * marks the flat unrepaired again. Each step ends in UpdateState, which derives the stripes,
 * timer, repair sound, dark zones and props visibility from the repaired, repairing and rented
 * flags. Trigger callbacks track the player, NPCs and police inside, and the save handler writes
 * and reads state in a fixed order.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using FullInspector;

/// <summary>
/// Balance data for one apartment. m_Number orders apartments and is passed to the repair purchase.
/// m_RepairTime is the full repair duration and serves as the denominator of the repair progress
/// bar.
/// </summary>
public class ApartmentSettings : BalanceObject
{
	public int m_Number = 1;
	public string m_Label;
	[InspectorName("Стоимость восстановления")]
	public int m_RepairCost;
	[InspectorName("Время ремонта")]
	public RealTime m_RepairTime = new RealTime { seconds = 10 };
	[InspectorName("Начальная рента")]
	public int m_InitialRentMoney;
	[InspectorName("Расходы на содержание")]
	public int m_Costs;
	public NPCAction m_GoHomeAction;
	public bool m_Visible = true;
}

public class Apartment : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IPointerClickHandler, SaveLoadHandler
{
	public ApartmentSettings m_Settings;
	public RentWindow m_RentWindow;
	public Image m_RentStripe;
	public Image m_RepairStripe;
	public Image m_Timer;
	public Text m_TimerText;
	public GameObject m_Blackmail;
	public GameObject m_Props;
	public SearchableProps m_OutBox;
	public bool AlwaysRented;
	public bool AlwaysOpen;
	public AudioSource RepairSound;
	/// <summary>
	/// полный доступ
	/// </summary>
	[HideInInspector]
	public bool FullAccess = true;
	/// <summary>
	/// локальная цель
	/// </summary>
	[HideInInspector]
	public Transform Target;

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (eventData.dragging)
			return;

		// A flat that is not repaired and has no timer running offers a paid repair. Any other
		// flat opens the rent window only when nobody rents it, no props move-out is running and
		// no repair is under way.
		if (!repaired && !repairing)
		{
			MessageBox.Show(LC.T(MessageKey.BuyRepair) + " " + string.Format(LC.T(MessageKey.BuyRepairCost), m_Settings.m_RepairCost),
				(bool ok) => {
					if (ok)
					{
						// Funds decides the purchase and calls back. Only a successful purchase
						// starts the countdown, always with the full configured time, so the
						// progress fill starts at 1.
						BehaviourSingleton<Funds>.instance.BuyRepair(m_Settings.m_RepairCost, number, (bool purchased) =>
						{
							if (purchased)
							{
								Repair(m_Settings.m_RepairTime.seconds);
							}
							else
							{
								MessageBox.Show("$574");
							}
						});
					}
				});
		}
		else if (!rented && !m_PropsOutInProgress && !repairing)
		{
			m_RentWindow.Show(this);
		}
	}

	/// <summary>
	/// The queue is read positionally, so this order must match OnLoad exactly. Roomers are stored
	/// as a count followed by each NPC's data name.
	/// </summary>
	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		data.Enqueue(m_Repaired);
		data.Enqueue(m_RepairTime.seconds);
		data.Enqueue(FullAccess);
		data.Enqueue(PoliceHere);
		data.Enqueue(m_BlackmailCount);
		data.Enqueue(m_Roomers.Count());

		foreach (var n in m_Roomers)
		{
			data.Enqueue(n.Data.name);
		}
	}

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		m_Repaired = (bool)data.Dequeue();
		// Unboxing needs the exact boxed type, so the saved value must be the float written by
		// OnSave. A positive remaining time on an unrepaired flat resumes the countdown after
		// loading.
		m_RepairTime.seconds = (float)data.Dequeue();
		FullAccess = (bool)data.Dequeue();
		PoliceHere = (bool)data.Dequeue();
		m_BlackmailCount = (int)data.Dequeue();
		var count = (int)data.Dequeue();
		var npcs = Npc.GetAllNpcs();

		m_Roomers.Clear();
		while (count-- > 0)
		{
			var id = (string)data.Dequeue();
			// Saved names are resolved against all NPCs, and the first NPC whose data name matches
			// wins.
			var roomer = npcs.FirstOrDefault(n => n.Data.name.Equals(id));
			// A name with no matching NPC is skipped, so no null roomer is listed.
			if (roomer != null)
			{
				m_Roomers.Add(roomer);
			}
		}

		UpdateState();
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(gameObject);
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
	}

	void IDropHandler.OnDrop(PointerEventData eventData)
	{
	}

	private static Apartment[] s_AllApartments;
	public static Apartment[] GetAllApartments()
	{
		return s_AllApartments;
	}
	
	public static Npc[] GetAllRoomers()
	{
		// Distinct keeps an NPC that is listed in more than one apartment only once.
		return GetAllApartments().SelectMany(apartment => apartment.roomers).Distinct().ToArray();
	}

	/// <summary>
	/// контроллеры темных зон
	/// </summary>
	public DarkZoneController[] m_DarkZones;
	[HideInInspector]
	public bool Access
	{
		// Access is true exactly when the object sits on layer 2. When AlwaysOpen is set,
		// assigning false still leaves it on layer 2.
		get { return gameObject.layer == 2; }
		set { gameObject.layer = (value || AlwaysOpen) ? 2 : 0; }
	}
	/// <summary>
	/// Set and cleared by trigger enter and exit for colliders tagged "Cop", and restored on load.
	/// </summary>
	public bool PoliceHere { get; private set; }
	public Door[] Doors { get; private set; }
	/// <summary>
	/// список пользователей
	/// </summary>
	List<Npc> m_Roomers = new List<Npc>();
	/// <summary>
	/// список NPC, находящихся в квартире
	/// </summary>
	List<Npc> m_BoundedNpcs = new List<Npc>();
	/// <summary>
	/// таймер для ремонта
	/// </summary>
	RealTime m_RepairTime = new RealTime();
	/// <summary>
	/// счетчик блэкмейлов
	/// </summary>
	int m_BlackmailCount = 0;
	[HideInInspector]
	public List<SearchableProps> SomethingLost = new List<SearchableProps>();
	/// <summary>
	/// список NPC, находящихся в квартире
	/// </summary>
	/// <returns></returns>
	public List<Npc> GetBoundedNpcs()
	{
		// Inactive NPCs are pruned before the list is returned. The returned list is the internal
		// one, not a copy.
		m_BoundedNpcs.RemoveAll(n => !n.gameObject.activeSelf);
		return m_BoundedNpcs;
	}

	/// <summary>
	/// True from PropsOut until ReleaseApartment. While it is set, clicks do not open the rent
	/// window.
	/// </summary>
	bool m_PropsOutInProgress = false;
	/// <summary>
	/// Set by MoveOut and reset by the next PropsOut. It makes that PropsOut hide props one at a
	/// time instead of all at once.
	/// </summary>
	bool m_PropsOutAnimated = false;
	static float m_FadeTime = 0.3f;

	void Awake()
	{
		SaveLoadManager.Handle(this);

		// Every apartment's Awake replaces the shared array with the same scene-wide search, then
		// sorts it by number.
		s_AllApartments = FindObjectsOfType<Apartment>();
		// The subtraction comparator sorts ascending; for example, numbers 3 and 1 give 2, which
		// puts 1 first.
		Array.Sort(s_AllApartments, (a1, a2) => { return a1.number - a2.number; });
	}

	void Start()
	{
		// Doors and dark zones are collected here, so Rent, IsChildrenDoor and EnableDarkzones
		// need Start to have run first.
		Doors = GetComponentsInChildren<Door>();
		m_DarkZones = GetComponentsInChildren<DarkZoneController>();

		// Only always-rented flats keep their out box visible from the start.
		if (!AlwaysRented)
		{
			m_OutBox.gameObject.SetActive(false);
		}

		UpdateState();
	}

	public bool IsChildrenDoor(Door _door)
	{
		foreach (var door in Doors)
		{
			if (door == _door)
			{
				return true;
			}
		}
		return false;
	}

	public bool rented
	{
		// && binds tighter than ||, so AlwaysRented makes this true whatever the roomer list
		// holds.
		get { return m_Roomers != null && m_Roomers.Count > 0 || AlwaysRented; }
	}

	public int number 
	{
		get { return m_Settings.m_Number; }
	}

	public Npc[] roomers
	{
		get { return m_Roomers.ToArray(); }
	}

	public bool IsEmpty()
	{
		return m_Roomers.Count == 0;
	}

	public bool CanRent()
	{
		return repaired && !rented;
	}
	
	public void Repair(float _seconds)
	{
		// Setting a positive time on an unrepaired flat is what makes repairing true. A call on a
		// flat that is repaired or already repairing is ignored.
		if(repaired || repairing)
		{
			return;
		}
		m_RepairTime.seconds = _seconds;
		m_OutBox.gameObject.SetActive(false);
		UpdateState();
	}

	public void Rent(Npc[] npcs)
	{
		// FullPermission = false leaves each collider a trigger only if that door's FullAccess is
		// set. The following line then makes every door collider solid anyway.
		foreach(var door in Doors)
		{
			door.FullPermission = false;
			door.GetComponent<Collider>().isTrigger = false;
		}
		FullAccess = false;

		m_Roomers.AddRange(npcs);
		// Each NPC is told about the rental, and the quest condition is raised once per NPC.
		foreach (var npc in npcs)
		{
			npc.OnRent(this);
			QuestManager.instance.InvokeCondition<RentApartmentCondition>(this, npc);
		}
		UpdateState();
	}

	/// <summary>
	/// заселить не заплатив
	/// </summary>
	/// <param name="npc">нпц</param>
	public void ForceRent(Npc npc)
	{
		// Skips an NPC already listed. Otherwise it moves the NPC under the apartment's parent and
		// marks the flat repaired with no payment and no timer.
		if (m_Roomers.Contains(npc))
		{
			return;
		}
		npc.transform.SetParent(transform.parent);
		m_Roomers.Add(npc);
		m_Repaired = true;
		FullAccess = false;
		UpdateState();
	}
	
	/// <summary>
	/// добавить жильца в квартиру
	/// </summary>
	/// <param name="npc">жилец</param>
	public void AddNpc(Npc npc)
	{
		// Unlike ForceRent, this adds no duplicate check and does not call UpdateState.
		m_Roomers.Add(npc);
	}

	public void RemoveNpc(Npc npc)
	{
		m_Roomers.Remove(npc);
		// Emptying the list starts PropsOut. This also happens when the removed NPC was not listed
		// but the list is empty.
		if (!roomers.Any())
		{
			PropsOut();
		}
	}

	public void EnableDarkzones(bool enable)
	{
		foreach (var dz in m_DarkZones)
		{
			dz.gameObject.SetActive(enable);
		}
		foreach (var r in roomers)
		{
			// Speech bubbles are forced on for the roomers while the dark zones are switched off.
			r.ForceBubbles = !enable;
		}
	}

	public void MoveOut()
	{
		m_PropsOutAnimated = true;
		if (roomers.Length > 1)
		{
			// Each roomer gets the move-out action aimed at the next one in a ring. With roomers
			// A, B and C: A targets B, B targets C, C targets A. A single roomer gets no target.
			for (int i = 0; i < roomers.Length - 1; i++)
			{
				roomers[i].ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_MoveOutAction, null, roomers[i + 1]);
			}
			roomers.Last().ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_MoveOutAction, null, roomers.First());
		}
		else
		{
			roomers.Last().ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_MoveOutAction, null, null);
		}
	}

	void PropsOut()
	{
		var outBox = m_OutBox.GetComponent<SearchableProps>();
		// The out box is cleared first, then every props inventory is moved into it and emptied.
		outBox.Inventory.Clear();
		foreach (var props in GetProps())
		{
			outBox.Inventory.Add(props.Inventory.ToArray());
			props.Inventory.Clear();
		}
		m_PropsOutInProgress = true;
		EnableDarkzones(false);
		int count = m_Props.transform.childCount;
		float delay = m_PropsOutAnimated ? BalanceSingleton<GameSettings>.instance.m_PropsOutDelay : 0.0f;
		m_PropsOutAnimated = false;

		// Child idx is hidden at (idx + 1) * delay. For example, a delay of 0.5 with 3 children
		// hides them at 0.5, 1.0 and 1.5, and the final step runs at 2.0. With a zero delay
		// everything is scheduled at once.
		for (int idx = 0; idx < count; idx++)
		{
			// Copying the index gives each closure its own value instead of the shared loop
			// variable.
			int current = idx;
			Misc.DelayedAction(this, (idx + 1) * delay, () => { m_Props.transform.GetChild(current).gameObject.SetActive(false); });
		}
		Misc.DelayedAction(this, (count + 1) * delay, () =>
			{
				ItemsOut();
				ReleaseApartment();
				// The children are reactivated here, but ReleaseApartment has already hidden
				// m_Props through UpdateState unless the flat is AlwaysRented.
				for (int idx = 0; idx < count; idx++)
				{
					m_Props.transform.GetChild(idx).gameObject.SetActive(true);
				}
			});
	}

	void ItemsOut()
	{
		m_OutBox.gameObject.SetActive(true);
	}

	void ReleaseApartment()
	{
		// Installed cameras, those whose level is not -1, are removed and each one goes back to
		// the player's inventory.
		var cameras = GetComponentsInChildren<CameraDeviceController>().Where(c => c.CurrentLevel() != -1);
		foreach(var cam in cameras)
		{
			BehaviourSingleton<Player>.instance.inventory.Add(cam.RemCamera(), 1);
		}
		// The flat becomes unrepaired, so it needs a new repair before it can be rented again.
		m_Repaired = false;
		m_PropsOutInProgress = false;
		UpdateState();
	}

	public bool repaired
	{
		// AlwaysRented flats always count as repaired, so they are never repairing.
		get { return m_Repaired || AlwaysRented; }
	}

	public bool repairing
	{
		get { return !repaired && m_RepairTime.seconds > 0.0f; }
	}

	public int costs
	{
		get { return m_Settings.m_Costs; }
	}

	public SearchableProps[] GetProps()
	{
		return GetComponentsInChildren<SearchableProps>();
	}

	/// <summary>
	/// отремонтирована ли квартира
	/// </summary>
	bool m_Repaired = false;
	void UpdateState()
	{
		if(m_RepairStripe) m_RepairStripe.gameObject.SetActive(!repaired);
		if (m_Timer) m_Timer.gameObject.SetActive(repairing);
		if (RepairSound)
		{
			if(repairing)
			{
				RepairSound.Play();
			}
			else
			{
				RepairSound.Stop();
			}
		}
		if(m_RentStripe) m_RentStripe.gameObject.SetActive(repaired && !rented);
		// Dark zones are on only for flats that are both repaired and rented. Props are visible
		// only when the flat is repaired.
		EnableDarkzones(repaired && rented);
		m_Props.SetActive(repaired);
	}
	void Update()
	{
		if(repairing)
		{
			m_RepairTime.seconds -= Time.deltaTime;
			m_TimerText.text = Misc.FormatTimeHM(Mathf.RoundToInt(m_RepairTime.gameTime));
			// Fill is remaining over total. For example, 10 s total with 4 s elapsed gives 6 / 10
			// = 0.6.
			m_RepairStripe.fillAmount = m_RepairTime.seconds / m_Settings.m_RepairTime.seconds;
			// Crossing zero turns repairing false, so this branch runs once per repair: it marks
			// the flat repaired, raises the quest condition and refreshes visuals.
			if (!repairing)
			{
				m_Repaired = true;
				QuestManager.instance.InvokeCondition<RepairApartmentCondition>(this);
				UpdateState();
			}
		}
		else if (m_RepairStripe)
		{
			m_RepairStripe.fillAmount = 1.0f;
		}
	}

	public void ShowInfo()
	{
		BehaviourSingleton<SceneGui>.instance.ShowApartmentWindow(this);
	}

	public void AddBlackmail()
	{
		m_BlackmailCount++;
		m_Blackmail.SetActive(true);
	}

	public void RemoveBlackmail()
	{
		// Decrements first, then hides the icon only when the count reaches exactly zero.
		if (--m_BlackmailCount == 0)
		{
			m_Blackmail.SetActive(false);
		}
	}


	void OnTriggerEnter(Collider _col)
	{
		if(_col.CompareTag("Player"))
		{
			Access = true;
			// Overlays fade out over m_FadeTime (0.3 s) while the player is inside and fade back
			// in on exit.
			if (m_RepairStripe) m_RepairStripe.CrossFadeAlpha(0, m_FadeTime, false);
			if (m_RentStripe) m_RentStripe.CrossFadeAlpha(0, m_FadeTime, false);
			if (m_Timer) m_Timer.CrossFadeAlpha(0, m_FadeTime, false);
			if (m_TimerText) m_TimerText.CrossFadeAlpha(0, m_FadeTime, false);
		}
		else if(_col.CompareTag("NPC"))
		{
			// Adds the NPC on every enter without a duplicate check; exit removes one entry.
			m_BoundedNpcs.Add(_col.GetComponent<Npc>());
		}
		else if(_col.CompareTag("Cop"))
		{
			PoliceHere = true;
		}
	}

	void OnTriggerStay(Collider _col)
	{
		if (_col.CompareTag("Player"))
		{
			// Target is refreshed on every stay callback and cleared when the player leaves.
			Target = _col.transform;
		}
	}

	void OnTriggerExit(Collider _col)
	{
		if (_col.CompareTag("Player"))
		{
			Access = false;
			if (m_RepairStripe) m_RepairStripe.CrossFadeAlpha(1, m_FadeTime, false);
			if (m_RentStripe) m_RentStripe.CrossFadeAlpha(1, m_FadeTime, false);
			if (m_Timer) m_Timer.CrossFadeAlpha(1, m_FadeTime, false);
			if (m_TimerText) m_TimerText.CrossFadeAlpha(1, m_FadeTime, false);
			Target = null;
		}
		else if (_col.CompareTag("NPC"))
		{
			m_BoundedNpcs.Remove(_col.GetComponent<Npc>());
		}
		else if (_col.CompareTag("Cop"))
		{
			PoliceHere = false;
		}
	}
}
