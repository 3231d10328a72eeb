using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tenant of an offer in the rent window: photo, name and job. Parts: m_Photo (Image),
/// m_Name (Text), m_Job (Text).
/// </summary>
public class NpcRentInfoView : MonoBehaviour
{
    public Image m_Photo;
    public Text  m_Name;
    public Text  m_Job;

    public void Init(Npc npc)
    {
        m_Photo.sprite = npc.Data.Photo;
        m_Name.text = npc.GetName();
        // A tenant without a job shows an empty line.
        m_Job.text = npc.Job != null ? LC.T(npc.Job.SreId) : string.Empty;
    }
}
