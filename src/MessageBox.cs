using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message for the player with OK and, when an answer is awaited, Cancel. Messages shown while
/// one is up wait their turn; time stands still while any is up. The component sits on an object
/// that stays active, so it is found as a singleton. Parts: m_Window (GameObject, the panel shown
/// while a message is up, holding a CloseableWindow: Escape answers Cancel), m_Text (Text),
/// m_OkButton and m_CancelButton (Buttons).
/// </summary>
public class MessageBox : BehaviourSingleton<MessageBox>
{
    public GameObject m_Window;
    public Text       m_Text;
    public Button     m_OkButton;
    public Button     m_CancelButton;

    private Queue<KeyValuePair<string, Action<bool>>> m_Messages = new Queue<KeyValuePair<string, Action<bool>>>();
    private Action<bool> m_Callback;
    private bool m_Shown;

    /// <summary>
    /// Shows a text or a "$N" string id.
    /// </summary>
    public static void Show(string message)
    {
        Show(message, null);
    }

    /// <summary>
    /// Shows a text or a "$N" string id; the callback gets true for OK and false for Cancel.
    /// </summary>
    public static void Show(string message, Action<bool> callback)
    {
        if (instance == null)
        {
            Debug.LogError("No MessageBox in the scene for " + message);
            return;
        }

        instance.m_Messages.Enqueue(new KeyValuePair<string, Action<bool>>(message, callback));
        if (!instance.m_Shown)
        {
            instance.ShowNext();
        }
    }

    void Start()
    {
        m_OkButton.onClick.AddListener(() => Answer(true));
        m_CancelButton.onClick.AddListener(() => Answer(false));
        m_Window.GetComponent<CloseableWindow>().OnEscape.AddListener(() => Answer(false));
    }

    void ShowNext()
    {
        var message = m_Messages.Dequeue();
        m_Callback = message.Value;
        m_Text.text = LC.T(message.Key);
        // A plain message has nothing to refuse.
        m_CancelButton.gameObject.SetActive(m_Callback != null);

        if (!m_Shown)
        {
            m_Shown = true;
            m_Window.SetActive(true);
            m_Window.GetComponent<CloseableWindow>().AddToStack();
            if (TimeManager.instance != null)
                TimeManager.instance.Pause(true);
        }
    }

    void Answer(bool ok)
    {
        if (!m_Shown)
        {
            return;
        }

        Action<bool> callback = m_Callback;
        m_Callback = null;
        if (m_Messages.Count > 0)
        {
            ShowNext();
        }
        else
        {
            m_Shown = false;
            m_Window.SetActive(false);
            m_Window.GetComponent<CloseableWindow>().RemoveFromStack();
            if (TimeManager.instance != null)
                TimeManager.instance.Pause(false);
        }

        // Called last, so a message the callback shows queues behind the ones already waiting.
        if (callback != null)
        {
            callback(ok);
        }
    }
}
