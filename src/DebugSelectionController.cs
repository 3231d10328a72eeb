/*
 * Fills a debug panel with the stats, current action and target of the NPC that the event system
 * has selected, as long as that NPC is visible. The panel is never toggled on or off as objects.
 * Instead it is faded in or out by setting the alpha of every CanvasRenderer found under it in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DebugSelectionController : MonoBehaviour
{
    public Text Name;
    public Text Type;
    public Text Job;
    public Text MoodValue;
    public Text PatriotValue;
    public Text LoyaltyValue;
    public Text Event;
    public Text Target;
    private CanvasRenderer[] m_Renderers;

    void Start()
    {
        m_Renderers = GetComponentsInChildren<CanvasRenderer>();
        Unselect();
    }

    void Update()
    {
        GameObject obj = EventSystem.current.currentSelectedGameObject;
        if (obj)
        {
            Npc npc = obj.GetComponent<Npc>();
            if(npc && npc.IsVisible())
            {
                Unselect(false);
                Name.text = npc.GetName();
                Type.text = npc.NpcType.Id.ToString();
                // The cops and the phone's caller have no job.
                Job.text = npc.Job != null ? npc.Job.Name : "#n#";
                // Stats are shown as whole numbers rounded to the nearest, so a mood of 42.6 shows
                // as 43.
                MoodValue.text = Mathf.RoundToInt(npc.Stats.Mood).ToString();
                PatriotValue.text = Mathf.RoundToInt(npc.Stats.Patriotism).ToString();
                LoyaltyValue.text = Mathf.RoundToInt(npc.Stats.Loyalty).ToString();
                // Reset each frame, so a missing action or target shows the placeholder instead of
                // the last NPC's values.
                Event.text = "#n#";
                Target.text = "#n#";
                if(npc.CurrentAction)
                {
                    Event.text = npc.CurrentAction.name;
                }
                if (npc.Target)
                {
                    Target.text = npc.Target.name;
                }
            }
            else
            {
                Unselect();
            }
        }
        else
        {
            Unselect();
        }
    }

    void Unselect(bool _hide = true)
    {
        foreach (CanvasRenderer renderer in m_Renderers)
        {
            renderer.SetAlpha(_hide ? 0 : 1);
        }
    }
}
