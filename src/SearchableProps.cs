/*
 * A furniture piece that holds a searchable inventory and can be broken, with the broken state
 * shown by an icon on the icons layer. Save and load handle the broken flag, the collider's
 * enabled state and the inventory, in that order. Disabling the object repairs it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PropsSettings : BalanceObject
{
	public readonly ShopItem m_ShopItem;
}


public class SearchableProps : BaseBehaviour, IPointerEnterHandler, IPointerExitHandler, SaveLoadHandler
{
	public PropsSettings m_Settings;
	Inventory<InventoryItemBase> m_Inventory = new Inventory<InventoryItemBase>();
	[HideInInspector]
	public bool Broke;
	GameObject m_BrokeIcon;

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		SelectionEffectCamera.SelectObject(gameObject);
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		SelectionEffectCamera.UnselectObject(gameObject);
	}

	/// <summary>
	/// The queue is read positionally, so this order must match OnLoad.
	/// </summary>
	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		data.Enqueue(Broke);
		data.Enqueue(GetComponent<Collider>().enabled);
		Inventory.OnSave(data);
	}

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		Broke = (bool)data.Dequeue();
		// DoBroke recreates the icon for a piece that was saved as broken.
		if (Broke)
		{
			DoBroke();
		}
		GetComponent<Collider>().enabled = (bool)data.Dequeue();
		Inventory.OnLoad(data);
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(gameObject);
	}

	private void Awake()
	{
		SaveLoadManager.Handle(this);
	}

	void Start()
	{
	}

	private void OnDestroy()
	{
		// No pointer exit comes for a destroyed object, so it leaves the selection here.
		SelectionEffectCamera.UnselectObject(gameObject);
		if (IconsLayer.instance && m_BrokeIcon)
		{
			IconsLayer.instance.RemoveIcon(m_BrokeIcon.transform as RectTransform);
		}
	}

	void OnDisable()
	{
		// Hiding a piece, as PropsOut does, clears its broken state and hides the icon.
		Repair();
	}

	public Inventory<InventoryItemBase> Inventory
	{
		get { return m_Inventory; }
	}

	public string GetName()
	{
		return m_Settings.m_ShopItem.m_Name;
	}

	public Apartment Apartment
	{
		// The parent apartment is looked up on each access. The result is null for props outside
		// any apartment.
		get { return GetComponentInParent<Apartment>(); }
	}

	public void Search()
	{
		if (Apartment != null)
		{
			// A search is refused while NPCs are inside a flat that is not AlwaysOpen, and the
			// flat loses FullAccess. Props outside apartments open with no quest conditions
			// raised.
			if (!Apartment.AlwaysOpen && Apartment.GetBoundedNpcs().Count > 0)
			{
				Apartment.FullAccess = false;
				return;
			}

			QuestManager.instance.InvokeCondition<SearchApartmentCondition>(Apartment, this);
		}

		foreach (var item in Inventory)
		{
			if (Apartment != null)
			{
				QuestManager.instance.InvokeCondition<FindObjectCondition>(Apartment, this, item);
			}
		}
		SceneGui.instance.ShowPropsInventory(this);
	}
	
	public void DoBroke()
	{
		Broke = true;

		// The icon is created once, anchored to the child "gui_point", and reused after that.
		if (m_BrokeIcon == null)
		{
			m_BrokeIcon = Instantiate(BalanceSingleton<GameSettings>.instance.m_BrokeIcon).gameObject;
			IconsLayer.instance.AddIcon(m_BrokeIcon.transform as RectTransform, transform.FindChild("gui_point"));
		}
		m_BrokeIcon.SetActive(true);
	}

	/// <summary>
	/// Returns true on every path, and otherwise breaks the piece the same way DoBroke does.
	/// </summary>
	public bool TryToBroke()
	{
		if (Broke)
		{
			return true;
		}

		if (m_BrokeIcon == null)
		{
			m_BrokeIcon = Instantiate(BalanceSingleton<GameSettings>.instance.m_BrokeIcon).gameObject;
			IconsLayer.instance.AddIcon(m_BrokeIcon.transform as RectTransform, transform.FindChild("gui_point"));
		}
		m_BrokeIcon.SetActive(true);
		Broke = true;
		return Broke;
	}

	public void Repair()
	{
		if (Broke)
		{
			Broke = false;
			// Repair only hides the icon and keeps it for reuse; OnDestroy removes it from the
			// icons layer.
			if (m_BrokeIcon)
			{
				m_BrokeIcon.SetActive(false);
			}
		}
	}
}
