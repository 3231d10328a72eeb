/*
 * Hides a dark zone for a while when the player, a cop or an NPC busy with an important action is
 * inside its trigger. After the delay it shows the zone again and runs an optional callback once.
 * While hidden the object carries its original tag, and while shown it is untagged.
 */
using UnityEngine;

public class DarkZoneGameplay : MonoBehaviour
{
    private float m_Delay;
    private bool m_DelayedShow;
    private DarkZoneController m_Controller;
    private System.Action m_Callback;
    private string m_Tag;
    /// <summary>
    /// Starts true, so the first Hide call really hides and the first Show call does nothing.
    /// </summary>
    private bool m_Show = true;

    void Start()
    {
        m_Controller = GetComponent<DarkZoneController>();
        m_Tag = tag;
    }

    void FixedUpdate()
    {
        if (m_DelayedShow)
        {
            if (m_Delay > 0)
            {
                m_Delay -= Time.deltaTime;
            }
            else
            {
                Show();
                if (m_Callback != null)
                {
                    m_Callback();
                    m_Callback = null;
                }
                m_DelayedShow = false;
            }
        }
        else
        {
            Show();
        }
    }

    void OnTriggerStay(Collider _collider)
    {
        Npc npc = _collider.GetComponent<Npc>();
        if(_collider.CompareTag("Player") || _collider.CompareTag("Cop") || (npc && npc.CurrentAction && npc.CurrentAction.IsImportant()))
        {
            // Each physics step with such a collider inside restarts the five-second countdown and
            // drops any pending callback, so the zone comes back five seconds after the last one
            // leaves.
            DelayedShow(5);
        }
    }

    public void DelayedShow(float _time, System.Action _callback = null)
    {
        m_Delay = _time;
        m_DelayedShow = true;
        m_Callback = _callback;
        Hide();
    }

    public void Hide()
    {
        if(m_Show)
        {
            m_Show = false;
            m_Controller.Hide();
            tag = m_Tag;
        }
    }

    public void Show()
    {
        if(!m_Show)
        {
            m_Show = true;
            m_Controller.Show();
            tag = "Untagged";
        }
    }
}
