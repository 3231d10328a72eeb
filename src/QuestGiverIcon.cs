/*
 * Shows a quest-giver icon and its pointer only while the NPC is both available and visible. It
 * hides them by scaling to zero and restores the scales captured in Init. Update polls the NPC
 * each frame and rescales only when availability changes.
 */
using UnityEngine;

public class QuestGiverIcon : MonoBehaviour {

    Npc npc;
    GameObject pointer;
    Vector3 iconScale;
    Vector3 pointerScale;
    bool shown;

    public void Init(Npc npc, GameObject pointer)
    {        
        // When either argument is null, nothing is stored and Update stays idle because npc
        // remains null.
        if (npc != null && pointer != null)
        {
            this.npc = npc;
            this.pointer = pointer;
            // Captures the current scales as the "shown" sizes, so Init must run while both
            // objects are at their normal size.
            iconScale    = gameObject.transform.localScale;
            pointerScale = pointer.transform.localScale;
            shown        = NpcAvailable();
            UpdateVisibility();
        }
    }

    void Update()
    {
        if (npc != null)
        {
            bool available = NpcAvailable();
            // Rescales only on a change, not on every frame.
            if (available != shown)
            {
                shown = available;
                UpdateVisibility();
            }
        }
    }

    void UpdateVisibility()
    {
        UpdateScale(gameObject, iconScale);
        UpdateScale(pointer, pointerScale);
    }

    void UpdateScale(GameObject obj, Vector3 scale)
    {
        obj.transform.localScale = shown ? scale : Vector3.zero;
    }

    bool NpcAvailable()
    {
        return npc.IsAvailable() && npc.IsVisible();
    }
}
