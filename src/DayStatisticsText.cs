/*
 * Shows a text value read through a delegate and, when a second delegate yields lines, a tooltip
 * listing them. Init must run first because it fetches the Text component. With updateValues set,
 * Update then re-reads both delegates every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DayStatisticsText : MonoBehaviour
{
    public delegate string   GetValueDelegate();
    public delegate string[] GetValuesDelegate();

    public ToolTip           m_ToolTip;
    public int               CharCount;

    private Text             m_Text;
    private GetValueDelegate m_GetValue;
    private GetValuesDelegate m_GetValues;
    private bool             m_UpdateValues;

    void Start()
    {

    }

    public void Init(GetValueDelegate getValue, GetValuesDelegate getValues, bool updateValues)
    {
        m_Text = GetComponent<Text>();
        m_GetValue = getValue;
        m_GetValues = getValues;
        m_UpdateValues = updateValues;
        UpdateState();
    }

    public void UpdateState()
    {
        m_Text.text = m_GetValue();

        if (m_ToolTip != null)
        {
            m_ToolTip.gameObject.SetActive(false);
        }

        if (m_GetValues == null)
        {
            return;
        }

        // The tooltip was hidden above and stays hidden when there is no delegate or the list is
        // empty.
        string[] values = m_GetValues();
        if (values.Length == 0)
        {
            return;
        }

        if (m_ToolTip != null)
        {
            // Lines are joined with newlines and none follows the last one, so the lines a and b
            // give a, a newline, then b.
            int valuesCount = 0;
            m_ToolTip.text = String.Empty;
            foreach (var value in values)
            {
                m_ToolTip.text += value;
                if (valuesCount >= 0 && valuesCount < values.Length - 1)
                {
                    m_ToolTip.text += "\n";
                }
                valuesCount++;
            }

            if (valuesCount > 0)
            {
                m_ToolTip.gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        if (m_UpdateValues)
        {
            UpdateState();
        }
    }
}
