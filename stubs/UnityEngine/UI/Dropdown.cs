// Stand-in for UnityEngine.UI.Dropdown and InputField: a dropdown's options and chosen index (its
// caption shows the chosen option's text; value changes fire onValueChanged) and an input field's
// text (changes fire onValueChanged, ending the edit fires onEndEdit). No list pops up and no
// keyboard is read: the host sets value and text.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(Sprite image)
            {
                m_Image = image;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public Text captionText;
        public Image captionImage;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        /// <summary>The chosen option's index, clamped to the options; fires onValueChanged when it changed.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                if (m_Value == v)
                    return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>Shows the chosen option's text and image in the caption.</summary>
        public void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (captionText != null)
                captionText.text = data != null ? data.text ?? "" : "";
            if (captionImage != null)
            {
                captionImage.sprite = data != null ? data.image : null;
                captionImage.enabled = captionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            AddOptions(options.Select(text => new OptionData(text)).ToList());
        }

        public void AddOptions(List<Sprite> options)
        {
            AddOptions(options.Select(image => new OptionData(image)).ToList());
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>The text (cut to characterLimit when set); fires onValueChanged when it changed.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                    v = v.Substring(0, characterLimit);
                if (m_Text == v)
                    return;
                m_Text = v;
                if (textComponent != null)
                    textComponent.text = v;
                if (placeholder != null)
                    placeholder.enabled = v.Length == 0;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Ends the edit as leaving the field does: fires onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            onEndEdit.Invoke(m_Text);
        }
    }
}
