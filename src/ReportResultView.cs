/*
 * Renders one report result entry and keeps it in sync with the result's Pending flag. Init stores
 * the result, and Update re-renders whenever Pending differs from the value last rendered. A
 * pending result shows its short message as plain text; once settled, reports and characteristics
 * fill the structured fields, and blackmail results use the text layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReportResultView : MonoBehaviour {
	public Text  m_Title;
	public Text  m_Date;
	public Text  m_Subject;
	public Text  m_Verdict;
	public Text  m_Money;
	public Text  m_Text;

	public Image m_VerdictImage;
	public Image m_Print;
	public GameObject m_ReportContent;
	public GameObject m_TextContent;

	public Sprite m_SuccessSprite;
	public Sprite m_ErrorSprite;

	public Sprite[] m_PrintSprites = new Sprite[3];


	ReportResult m_Result;
	/// <summary>
	/// Pending value at the last render; Update compares against it so rendering happens only on
	/// change.
	/// </summary>
	bool m_Pending;

	public void Init(ReportResult result) {
		m_Result = result;
		UpdateState();
	}

	void Update() {
		if (m_Result.Pending != m_Pending)
			UpdateState();
	}

    private void UpdateState()
    {
		m_Pending = m_Result.Pending;
		// The result type's enum value indexes m_PrintSprites, which is created with three slots.
		m_Print.sprite = m_PrintSprites[(int)m_Result.Type];
		if (m_Pending) {
            EnableText(true);
			m_Text.text = m_Result.shortMessage;
		}
		else if (m_Result.Type == ReportResult.RaportType.Raport) {
            EnableText(false);
            m_Title.text = string.Format(LC.T(605), m_Result.Number);
			m_Date.text = string.Format(LC.T(845), m_Result.Date);
			m_Subject.text = string.Format(LC.T(849), m_Result.NpcName);
			// On success the verdict depends on the punishment: arrest and penalty each have a
			// text, and any other value shows ERROR!.
			if (m_Result.Success) {
				if (m_Result.Punishment == ReportResult.NpcPunishment.Arrest)
					m_Verdict.text = LC.T(607);
				else if (m_Result.Punishment == ReportResult.NpcPunishment.Penalty)
					m_Verdict.text = LC.T(876);
				else
					m_Verdict.text = "ERROR!";
			}
			else
				m_Verdict.text = LC.T(608);
			// Success formats the report award into its text, failure the report penalty into
			// another.
			m_Money.text = string.Format(LC.T(m_Result.Success ? 847 : 846), m_Result.Success ? BalanceSingleton<GameSettings>.instance.m_ReportAward : BalanceSingleton<GameSettings>.instance.m_ReportPenalty);
		}
		else if (m_Result.Type == ReportResult.RaportType.Characteristic) {
            EnableText(false);
            m_Title.text = string.Format(LC.T(606), m_Result.Number);
			m_Date.text = string.Format(LC.T(845), m_Result.Date);
			m_Subject.text = string.Format(LC.T(849), m_Result.NpcName);
			m_Verdict.text = string.Format(LC.T(m_Result.Success ? 610 : 611), m_Result.Message);
            // The penalty line is shown only for a failed characteristic.
            m_Money.gameObject.SetActive(!m_Result.Success);
            m_Money.text = string.Format(LC.T(846), BalanceSingleton<GameSettings>.instance.m_CharacteristicPenalty);
		}
        else if (m_Result.Type == ReportResult.RaportType.Blackmail) 
        {
            EnableText(true);
            m_Text.text = string.Format(LC.T(m_Result.Success ? 826 : 621), m_Result.NpcName);
        }
    }

    private void EnableText(bool enable)
    {
        // Switches between the structured report layout and the plain text layout, keeping exactly
        // one of them active.
        m_ReportContent.SetActive(!enable);
        m_TextContent.SetActive(enable);
    }
}
