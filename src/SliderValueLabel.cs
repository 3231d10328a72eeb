/*
 * Shows the linked slider's value, rounded to an integer, in this Text, and refreshes it on every
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SliderValueLabel : MonoBehaviour
{
    public Slider Slider;
    
    private Text m_Text;

    void Start()
    {
        m_Text = GetComponent<Text>();
        SetValue(Slider.value);

        Slider.onValueChanged.AddListener(SetValue);
    }

    private void SetValue(float value)
    {
        m_Text.text = Mathf.RoundToInt(value).ToString();
    }
}
