/*
 * Fills the apartment info window from an apartment's current state, then shows it: the title, up
 * to two roomer lines and the upkeep costs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApartmentWindow : MonoBehaviour
{
	public Text m_Title;
	public Text[] m_Roomers;
	public Text m_Rent;
	public Text m_Costs;

	public void Show(Apartment apartment)
	{
		m_Title.text = apartment.m_Settings.m_Label;
		m_Roomers[0].text = string.Empty;
		m_Roomers[1].text = string.Empty;
		// Repairing flats show blank fields. Unrepaired idle flats show a need-repair note.
		// Repaired flats list their roomers or a renovation note.
		if (!apartment.repaired)
		{
			if (apartment.repairing)
			{
				m_Rent.text = string.Empty;
				m_Costs.text = string.Empty;
			}
			else
			{
				m_Roomers[0].text = LC.T(MessageKey.NeedRepair);
				m_Rent.text = string.Empty;
				m_Costs.text = string.Empty;
			}
		}
		else
		{
			if (apartment.rented)
			{
				int index = 0;
				foreach (var roomer in apartment.roomers)
				{
					// Each line shows the roomer's name, job string and loyalty truncated to an
					// int.
					m_Roomers[index].text = string.Format(LC.T(MessageKey.ApartmentHero), roomer.GetName(), LC.T(roomer.Job.SreId), (int)roomer.Stats.Loyalty);
					index++;
				}
			}
			else
			{
				m_Roomers[0].text = LC.T(MessageKey.NeedRenovation);
				m_Rent.text = string.Empty;
			}
			// Costs are shown for every repaired flat, rented or not. m_Rent is only ever cleared
			// here.
			m_Costs.text = string.Format(LC.T(MessageKey.ApartmentCosts), apartment.costs);
		}
		gameObject.SetActive(true);
	}
}
