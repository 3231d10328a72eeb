using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mail in a mailbox, read a page at a time; a page may be turned over. Each side the player
/// sees is reported to the quests (ReadMailCondition). Time stands still while it is open. Parts:
/// m_Pages (GameObjects, one a page, named as the quests name them, each with a child "Face" and
/// an optional child "Back"), m_PreviousButton, m_NextButton, m_TurnButton and m_CloseButton
/// (Buttons); a CloseableWindow (Escape closes) on this object.
/// </summary>
public class MailboxWindow : MonoBehaviour
{
    public GameObject[] m_Pages;
    public Button       m_PreviousButton;
    public Button       m_NextButton;
    public Button       m_TurnButton;
    public Button       m_CloseButton;

    private int  m_Page;
    private bool m_Face;
    private bool m_Open;

    void Start()
    {
        m_PreviousButton.onClick.AddListener(() => ShowPage(m_Page - 1, true));
        m_NextButton.onClick.AddListener(() => ShowPage(m_Page + 1, true));
        m_TurnButton.onClick.AddListener(() => ShowPage(m_Page, !m_Face));
        m_CloseButton.onClick.AddListener(Close);
        GetComponent<CloseableWindow>().OnEscape.AddListener(Close);
    }

    public void Show()
    {
        if (m_Open)
            return;

        m_Open = true;
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();
        if (TimeManager.instance != null)
            TimeManager.instance.Pause(true);
        ShowPage(0, true);
    }

    public void Close()
    {
        if (!m_Open)
            return;

        m_Open = false;
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
        if (TimeManager.instance != null)
            TimeManager.instance.Pause(false);
    }

    /// <summary>
    /// Shows one side of a page; a side the page lacks, or a page past the ends, is not shown.
    /// </summary>
    void ShowPage(int page, bool face)
    {
        if (page < 0 || page >= m_Pages.Length || Side(m_Pages[page], face) == null)
            return;

        m_Page = page;
        m_Face = face;
        for (int i = 0; i < m_Pages.Length; i++)
        {
            m_Pages[i].SetActive(i == page);
        }
        Side(m_Pages[page], true).gameObject.SetActive(face);
        if (Side(m_Pages[page], false) != null)
            Side(m_Pages[page], false).gameObject.SetActive(!face);

        m_PreviousButton.interactable = page > 0;
        m_NextButton.interactable = page < m_Pages.Length - 1;
        m_TurnButton.interactable = Side(m_Pages[page], false) != null;

        BehaviourSingleton<QuestManager>.instance.InvokeCondition<ReadMailCondition>(m_Pages[page].name, face);
    }

    static Transform Side(GameObject page, bool face)
    {
        return page.transform.FindChild(face ? "Face" : "Back");
    }
}
