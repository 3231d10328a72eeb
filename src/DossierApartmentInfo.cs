/*
 * Shows one apartment in the dossier index: a long panel while it is vacant, or a short panel with
 * one entry per roomer once it is rented. Each frame, Update compares the apartment with what is
 * displayed and rebuilds the panels on any mismatch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class DossierApartmentInfo : MonoBehaviour
{
    public Text         m_ApartmentName;
    public GameObject   m_LongPanel;
    public GameObject   m_ShortPanel;
    public ListView     m_NpcInfos;
    public GameObject   m_Line;

    Apartment           m_Apartment;
    int                 m_NpcCount;
    
    public void SetApartment(Apartment apartment)
    {
        m_Apartment = apartment;
        // The count is kept so that Update can spot roomers arriving or leaving.
        m_NpcCount = m_Apartment.roomers.Length;
        m_ApartmentName.text = apartment.m_Settings.m_Label;
        UpdateState(false);
    }

    public Apartment GetApartment()
    {
        return m_Apartment;
    }

    void Update()
    {
        if (m_Apartment != null)
        {
            bool update = false;

            // A rebuild is needed when the long panel shows for a rented apartment or is hidden
            // for a vacant one, when the roomer count has changed, or when a shown NPC is no
            // longer among the roomers.
            update = m_Apartment.rented && m_LongPanel.activeSelf;
            if (!update)
                update = !m_Apartment.rented && !m_LongPanel.activeSelf;

            if (!update)
                update = m_NpcCount != m_Apartment.roomers.Length;

            if (!update)
            {
                Npc[] npcs = m_NpcInfos.GetComponentsInChildren<DossierNpcInfo>().Select(
                                            i => i.Npc).ToArray();
                Npc[] apartmentNpcs = m_Apartment.roomers;

                update = npcs.Length > 0 && apartmentNpcs.Length > 0 &&
                         !npcs.All(npc => apartmentNpcs.Contains(npc));
            }

            if (update)
            {
                m_NpcCount = m_Apartment.roomers.Length;
                m_NpcInfos.Clear();
                UpdateState(m_Apartment.rented);
            }
        }
    }

    void UpdateState(bool rented)
    {
        m_LongPanel.SetActive(!rented);
        m_ShortPanel.SetActive(rented);

        if (rented)
        {
            foreach (var npc in m_Apartment.roomers)
            {
                m_NpcInfos.CreateItem<DossierNpcInfo>().Init(npc);
            }
        }
        else
        {
            m_NpcInfos.Clear();
        }

        // The separator line is hidden for the apartment whose number equals the apartment count,
        // for example number 8 of 8.
        m_Line.SetActive(m_Apartment.number != Apartment.GetAllApartments().Length);
    }
}
