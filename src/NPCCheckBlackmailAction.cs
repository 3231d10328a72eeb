/*
 * NPC action that settles a pending blackmail letter. The returned closure clears the apartment's
 * blackmail and reports the outcome to ReportChecker. When the blackmail was correct, it runs an
 * instantiated PaidAction carrying PayItem and fires the blackmail quest condition once that
 * finishes. NextAction follows in either case.
 */
using FullInspector;
using UnityEngine;

public class NPCCheckBlackmailAction : NPCAction
{
    public NPCAction PaidAction;

    [HideInInspector]
    public bool CorrectBlackmail = false;
    [HideInInspector]
    public InventoryItem PayItem;
    [HideInInspector]
    public ReportResult Letter;

    public override UnityEngine.Events.UnityAction SetupAction(Npc _npc)
    {
        // CorrectBlackmail, PayItem and Letter are read when the closure runs, so they must be set
        // before then.
        return () =>
        {
            _npc.apartment.RemoveBlackmail();
            BehaviourSingleton<ReportChecker>.instance.CheckBlackmail(Letter, CorrectBlackmail);

            if (CorrectBlackmail)
            {
                var action = Instantiate(PaidAction);
                action.CraftedItems = new[] { PayItem };
				_npc.ForceApplyAction(action, null, null, () =>
					{
						BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendBlackmailCondition>(_npc);
					});
            }

            if (NextAction)
            {
                _npc.ForceApplyAction(NextAction);
            }
        };
    }
}
