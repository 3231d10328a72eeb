/*
 * Callbacks run when an NPC action completes, each receiving the NPC and the finished action. They
 * freeze a dead NPC and hand the body to the police, start an arrest, hang a poster, move an
 * arrested NPC out, or hide and deactivate the NPC.
 */
using UnityEngine;
using FullInspector;

namespace NPCCallbacks
{
    public abstract class NPCActionCallback
    {
        public abstract void Run(Npc n, NPCAction a);
    }

    public class NPCDead : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            // Animation is halted by disabling the proxy and zeroing both the Animator speed and
            // the Spine time scale before pausing.
            n.GetComponentInChildren<AnimationProxy>().enabled = false;
            n.GetComponentInChildren<Animator>().speed = 0;
            n.GetComponentInChildren<SkeletonAnimation>().timeScale = 0;
            n.Pause();
            n.Dead = true;
            Police.instance.StartRemoveBody(n);
        }
    }

    public class NPCKill : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            Police.instance.StartArrest(n);
        }
    }

    public class NPCAddPoster : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            var p = n.Target;
            // When the target is a waypoint, the poster controller sits on its parent.
            if (p.CompareTag("WayPoint"))
                p = p.parent;
            var pc = p.GetComponent<PosterController>();
            // An existing poster is taken down first so the new one replaces it.
            if (!pc.IsEmpty())
                pc.TakePoster();
            // The action's first expended item is used as the poster.
            pc.AddPoster(a.ExpendItems[0] as InventoryItemFurniture);
        }
    }

    public class NPCMoveOut : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            // The arrest is recorded in the dossier before the NPC moves out.
            Dossier.instance.Arrested(n);
            n.MoveOut();
        }
    }

    public class NPCDisable : NPCActionCallback
    {
        public override void Run(Npc n, NPCAction a)
        {
            n.SetAlpha(0.0f);
            n.Settler = false;
            n.gameObject.SetActive(false);
        }
    }
}
