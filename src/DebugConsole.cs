/*
 * Shows log lines in an on-screen scroll list that the D key toggles. Each Log overload ends in
 * the one taking a message and a colour. That one clones the hidden TextElement template under the
 * same parent and sets the text and colour. Logging needs Start to have run first, since it goes
 * through the static instance set there.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour
{
    private static DebugConsole m_This;
    public Text TextElement;
    public ScrollRect Scroll;
    private Image m_Back;
    private bool m_Show;

    public static void Log(string _header, string _message)
    {
        Log(_header, _message, Color.white);
    }

    public static void Log(string _header, string _message, Color _color)
    {
        Log(_header + ": " + _message, _color);
    }

    public static void Log(string _message)
    {
        Log(_message, Color.white);
    }
    
    public static void Log(string _message, Color _color)
    {
        Text text = Instantiate(m_This.TextElement);
        text.transform.SetParent(m_This.TextElement.transform.parent);
        // SetParent keeps the world scale by default, which can change the local scale, so it is
        // reset to one.
        text.transform.localScale = Vector3.one;
        text.text = _message;
        text.color = _color;
        text.gameObject.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        m_Show = false;
        m_This = this;
        Scroll.verticalNormalizedPosition = 1;
        m_Back = GetComponent<Image>();

        UpdateVisibility();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            m_Show = !m_Show;
            UpdateVisibility();
        }
    }

    void UpdateVisibility()
    {
        m_Back.enabled = m_Show;
        Scroll.gameObject.SetActive(m_Show);
    }
}
