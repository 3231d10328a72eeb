using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the toggle on this object off when Escape is pressed.
/// </summary>
public class EscapeToggleOff : MonoBehaviour {

    Toggle m_Toggle;

    // Use this for initialization
    void Start () {
        m_Toggle = GetComponent<Toggle>();
	}
	
	// Update is called once per frame
	void Update () {

        // Checks the toggle itself so objects without one do nothing.
        if (Input.GetKeyDown(KeyCode.Escape) && m_Toggle)
        {
            m_Toggle.isOn = false;
        }
    }
}
