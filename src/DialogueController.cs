/*
 * Drives a two-sided dialogue widget, with an NPC avatar and answer bubble on one side and the
 * player's avatar and choice button on the other. SetOrientation picks the side. It hides all four
 * answer and choice objects, points the private fields at the NPC's side and the opposite choice,
 * then shows and colours just those two. Starting and ending a dialogue turn the full-screen
 * blocker image and the widget on or off, and camera dragging is locked while the dialogue is
 * open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections.Generic;

public class DialogueController : BehaviourSingleton<DialogueController>
{
    public string ContinueLabel;
    public Sprite Player;

    public Color PlayerBubbleColor;

    public GameObject Widget;

    public Button RightChoice;
    public Text RightAnswer;
    public RawImage RightAvatar;

    public Button LeftChoice;
    public Text LeftAnswer;
    public RawImage LeftAvatar;

    private Image m_Blocker;
    private List<Button> m_Buttons;
    private RawImage m_NpcAvatar;
    private Text m_Answer;
    private Button m_Choice;

    /// <summary>
    /// Uses the avatar field that SetOrientation sets, so it must be called after SetOrientation.
    /// </summary>
    public void SetNpcAvatar(Sprite _sprite)
    {
        m_NpcAvatar.texture = _sprite.texture;
    }

    public void SetOrientation(bool _right)
    {
        DisableAll();
        if (_right)
        {
            m_NpcAvatar = RightAvatar;
            m_Answer = RightAnswer;
            m_Choice = LeftChoice;

            LeftAvatar.texture = Player.texture;
        }
        else
        {
            m_NpcAvatar = LeftAvatar;
            m_Answer = LeftAnswer;
            m_Choice = RightChoice;

            RightAvatar.texture = Player.texture;
        }

        m_Answer.gameObject.SetActive(true);
        m_Choice.gameObject.SetActive(true);
        // The NPC bubble is white and the player's bubble takes PlayerBubbleColor; in each case
        // the Image coloured is the one on the parent of the text or button.
        m_Answer.transform.parent.GetComponent<Image>().color = Color.white;
        m_Choice.transform.parent.GetComponent<Image>().color = PlayerBubbleColor;
    }

    // Use this for initialization
    void Start()
    {
        m_Blocker = GetComponent<Image>();
        Widget.SetActive(false);
        m_Buttons = new List<Button>();
        DisableAll();

        // Clears the listeners added from code to both choice buttons, so they start with no
        // runtime handlers.
        RightChoice.onClick.RemoveAllListeners();
        LeftChoice.onClick.RemoveAllListeners();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void DisableAll()
    {
        RightChoice.gameObject.SetActive(false);
        RightAnswer.gameObject.SetActive(false);

        LeftChoice.gameObject.SetActive(false);
        LeftAnswer.gameObject.SetActive(false);
    }

    void OnStartedHandler()
    {
        m_Blocker.enabled = true;
        Widget.SetActive(true);
        RTSCameraController.instance.LockDrag = true;
    }

    void OnEndedHandler()
    {
        m_Blocker.enabled = false;
        Widget.SetActive(false);
        RTSCameraController.instance.LockDrag = false;
    }
}
