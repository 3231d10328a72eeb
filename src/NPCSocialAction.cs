/*
 * Finds a partner for a social npc action and asks that partner to take part. NPCFindTarget picks
 * a random available npc, other than the caller, bound to the caller's current apartment, filtered
 * by gender flags and optionally limited to the caller's own apartment roomers. NPCPersistenTarget
 * picks the first npc whose data equals a set NPCData. TryPartner moves the caller's target to the
 * partner's nearest waypoint and applies SocialAction to the partner, forcing it when the action
 * is important.
 */
using UnityEngine;
using FullInspector;
using System.Linq;

public abstract class NPCTarget
{
    public abstract Npc FindNpc(Npc npc);
}

public class NPCFindTarget : NPCTarget
{
	public bool Man = true;
	public bool Woman = true;
	public bool Child = false;
	public bool Family = false;

	public override Npc FindNpc (Npc npc)
	{
		if (npc == null || npc.CurrentApartment == null)
		    return null;
		var candidates = npc.CurrentApartment.GetBoundedNpcs().Where(n => n != npc && n.IsAvailable()).Where(n => !Family || npc.apartment.roomers.Contains(n))
				.Where(n => (Man && n.Data.Gender == NPCData.NPCGender.Man) || (Woman && n.Data.Gender == NPCData.NPCGender.Woman) || (Child && n.Data.Gender == NPCData.NPCGender.Child));
		return candidates.Count() > 0 ? candidates.RandomElement<Npc>():null;
	}
}

public class NPCPersistenTarget : NPCTarget
{
    public NPCData NPCTarget;

    public override Npc FindNpc (Npc npc)
    {
        return Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(NPCTarget));
    }
}

public class NPCSocialAction : NPCAction
{

	[InspectorMargin(8)]
	[InspectorHeader("Social settings")]
	public Npc.NPCActions WaitState;
	
	public NPCAction SocialAction;
	
	public NPCTarget FindTarget = new NPCFindTarget();


	public override UnityEngine.Events.UnityAction SetupAction (Npc _npc)
	{
		return base.SetupAction(_npc);
	}
	
	public override Npc FindPartner (Npc _this)
	{
	    return FindTarget == null ? null : FindTarget.FindNpc(_this);
	}
	
	public override bool TryPartner (Npc _this, Npc _partner)
	{
		// With no social action, any partner that was found is accepted.
		if (SocialAction == null)
			return true;
		_this.Target = Misc.GetNearest(_partner.transform.GetComponentsInChildren<WayPoint>(),_this.transform.position).transform;
		if (SocialAction.IsImportant())
			return _partner.ForceApplyAction(SocialAction, null, _this, null);
		return _partner.ApplyAction(SocialAction, null, _this, null);
	}
		
}
