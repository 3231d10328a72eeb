/*
 * Grants the npc's apartment full access and access, and sets FullPermission on its doors through
 * Doors.Modify.
 */
using UnityEngine;

namespace NPCCallbacks
{
    public class NPCFullaccess : NPCActionCallback
    {

        #region implemented abstract members of NPCAction

        public override void Run(Npc n, NPCAction a)
        {
            n.apartment.FullAccess = true;
            n.apartment.Access = true;
			n.apartment.Doors.Modify((d)=>{
				d.FullPermission = true;
			});
        }

        #endregion
    }
}
