using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The project's dropdown: a list of text options and the chosen index, shown in the caption.
/// Options compare by their text, so a list can tell whether a text is already offered. Parts:
/// captionText (Text showing the chosen option); the scene may give the first options (e.g. an
/// empty choice at index 0), and a copy keeps them.
/// </summary>
public class DropdownEx : Selectable
{
    public class OptionData
    {
        public string text;

        public OptionData(string text)
        {
            this.text = text;
        }

        public override bool Equals(object obj)
        {
            OptionData other = obj as OptionData;
            return other != null && text == other.text;
        }

        public override int GetHashCode()
        {
            return text == null ? 0 : text.GetHashCode();
        }
    }

    [Serializable]
    public class DropdownEvent : UnityEvent<int>
    {
    }

    public Text captionText;
    public DropdownEvent onValueChanged = new DropdownEvent();

    [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
    [SerializeField] private int m_Value;

    public List<OptionData> options
    {
        get { return m_Options; }
        set
        {
            m_Options = value;
            RefreshShownValue();
        }
    }

    /// <summary>
    /// The chosen option's index, kept within the options; a change is shown and fires
    /// onValueChanged.
    /// </summary>
    public int value
    {
        get { return m_Value; }
        set
        {
            int index = value < 0 ? 0 : value >= m_Options.Count ? m_Options.Count - 1 : value;
            if (index < 0 || index == m_Value)
            {
                return;
            }
            m_Value = index;
            RefreshShownValue();
            onValueChanged.Invoke(m_Value);
        }
    }

    public void RefreshShownValue()
    {
        if (captionText != null)
        {
            captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
        }
    }

    protected override void Start()
    {
        base.Start();
        RefreshShownValue();
    }
}
