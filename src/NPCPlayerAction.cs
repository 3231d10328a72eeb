/*
 * An npc action that involves the player. Setup locks player movement, points the camera at the
 * npc's anchor, locks dragging and plays the warning track. The returned action first undoes these
 * locks through CancelAction, then runs the base action.
 */
using UnityEngine;
using UnityEngine.Events;

public class NPCPlayerAction : NPCAction {

	public PlayerAction PlayerAction;

	public override UnityAction SetupAction (Npc _npc)
	{
		BehaviourSingleton<Player>.instance.LockMovement();
		RTSCameraController.instance.SetTarget(_npc.Anchor);
		RTSCameraController.instance.LockDrag = true;
		BehaviourSingleton<MusicPlayer>.instance.PlayWarningTrack();
		UnityAction action = base.SetupAction(_npc);
		return new UnityAction(()=>{
			CancelAction(_npc);
			action();
		});
	}

	public override void CancelAction (Npc _npc)
	{
		BehaviourSingleton<Player>.instance.UnlockMovement();
		RTSCameraController.instance.SetTarget(null);
		RTSCameraController.instance.LockDrag = false;
	}

	public override void PreAction (Npc _npc)
	{
		if (PlayerAction != null)
		{
			BehaviourSingleton<Player>.instance.ApplyAction(_npc.transform,PlayerAction);
		}
	}
}
