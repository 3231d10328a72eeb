/*
 * Describes one NPC activity as balance data: action and walk action, bubble, duration, priority,
 * conditions, waypoints and items crafted or consumed. SetupAction scales the NPC's navigation
 * speed by WalkScale and returns a completion delegate that restores the speed, removes expended
 * items from apartment props, and runs the callback. Subclasses can override the partner,
 * pre-action and cancel hooks; the base versions do nothing or accept any partner.
 */
using FullInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class NPCAction : BalanceObject 
{
	public string EventId;

	public string Name;

	public Npc.NPCActions Action;

	public Npc.NPCWalkActions WalkAction;

	public NPCCallbacks.NPCActionCallback Callback;
	
	public BubbleController.BubbleActions Bubble;

	public Sprite BubbleIcon;

	public RealTime Duration;

	public float WalkScale = 1;

	public int Priority;

	public bool Hide;

	public GameObject CustomEffect;

	public ActionAudioSettings Audio;

	public NPCActionCondition[] Conditions;

	public NPCActionModifier[] Modifiers;

	public GameObject[] WayPoints;

	public InventoryItemBase[] CraftedItems;

	public InventoryItemBase[] ExpendItems;

	public NPCAction NextAction;

	public RealTime CountDown = new RealTime{seconds = 30};

	public virtual UnityAction SetupAction(Npc _npc)
	{
        var agent = _npc.GetComponent<UnityEngine.NavMeshAgent>();
	    // Speed is captured before scaling so the delegate restores the original, e.g. 3.5 with
	    // WalkScale 0.5 runs at 1.75 and returns to 3.5.
	    var speed = agent.speed;
        agent.speed *= WalkScale;
        return delegate {
            agent.speed = speed;

            if (_npc.apartment != null && ExpendItems != null && ExpendItems.Length > 0)
            {
                var props = _npc.apartment.GetProps();

                foreach (var item in ExpendItems)
                {
                    // Takes the first prop holding an item of the same name; one unit is removed
                    // per listed item, and items no prop holds are skipped.
                    var p = props.FirstOrDefault(_p => _p.Inventory.Count(i => i.name.Equals(item.name)) > 0);
                    if (p != null)
                        p.Inventory.Remove(item, 1, false);
                }
            }
            if (Callback != null)
                Callback.Run(_npc, this);
        };
	}

	public virtual void CancelAction(Npc _npc)
	{
	}

	public virtual void PreAction(Npc _npc)
	{
	}

	public bool NoTarget()
	{
		// An action without waypoints has no walk target.
		return WayPoints == null || WayPoints.Length == 0;
	}

	public bool IsImportant()
	{
		// Priority 2 and above counts as important.
		return Priority > 1;
	}

	public virtual Npc FindPartner(Npc _this)
	{
		return null;
	}

	public virtual bool TryPartner(Npc _this, Npc _partner)
	{
		return true;
	}
}
