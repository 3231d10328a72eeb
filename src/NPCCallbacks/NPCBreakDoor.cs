/*
 * Opens the door that parents the npc's target, in the direction from the npc to the door, then
 * closes it and shows any dark zone after CloseDelay.
 */
using UnityEngine;

namespace NPCCallbacks
{
    public class NPCBreakDoor : NPCActionCallback
    {
        #region implemented abstract members of NPCAction
        public override void Run(Npc n, NPCAction a)
        {
            var door = n.Target.parent.GetComponent<Door>();
            door.Open(door.transform.position-n.transform.position);

            door.Close();
            if (door.DarkZone)
                door.DarkZone.DelayedShow(door.CloseDelay, null);
        }
        #endregion
    }
}
