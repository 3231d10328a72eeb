/*
 * Worktable screen that, when shown, opens the book on its dossier page, hides the inventory and
 * joins the closeable-window stack. Its buttons open a report, blackmail or characteristics window
 * under the scene GUI. Each open first closes any of the three that are still tracked, so at most
 * one is open at a time. Update turns off the button of whichever window is showing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Worktable : MonoBehaviour
{
    public CharacteristicsWindow m_CharacteristicsPrefab;
    public RaportWindow m_ReportPrefab;
    public BlackmailWindow m_BlackmailPrefab;
    public Button m_CharacteristicButton;
    public Button m_ReportButton;
    public Button m_BlackmailButton;
    public Book m_Book;
    public InventoryWindow m_Inventory;

    private GameObject m_CharacteristicWindow;
    private GameObject m_ReportWindow;
    private GameObject m_BlackmailWindow;
    private Npc m_Npc;

    public void Show(bool show)
    {
        // Clears any selected UI element when the screen is shown or hidden.
        EventSystem.current.SetSelectedGameObject(null);

        gameObject.SetActive(show);
        // The dossier page is opened on hide as well as on show.
        m_Book.OpenDossierPage();
        m_Book.Show(show);
        m_Inventory.gameObject.SetActive(!show);

        if (show)
        {
            GetComponent<CloseableWindow>().AddToStack();

            // Points the tutorial at the report button each time the worktable is shown.
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.Report);
        }
        else
        {
            GetComponent<CloseableWindow>().RemoveFromStack();
            // Hiding the worktable also closes whichever child window is open.
            CloseAllWindows();
        }
    }

    public void ShowReport()
    {
        CloseAllWindows();
        m_ReportWindow = RaportWindow.Show(BehaviourSingleton<SceneGui>.instance.transform, m_ReportPrefab.gameObject);
        // Finishes the report-button step for good and moves the tutorial to choosing an NPC.
        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.Report);
        WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportNpc);
    }

    public void ShowBlackmail()
    {
        CloseAllWindows();
        m_BlackmailWindow = BlackmailWindow.Show(BehaviourSingleton<SceneGui>.instance.transform, m_BlackmailPrefab.gameObject);
    }

    public void ShowCharacteristics()
    {
        CloseAllWindows();
        m_CharacteristicWindow = CharacteristicsWindow.Show(BehaviourSingleton<SceneGui>.instance.transform, m_CharacteristicsPrefab.gameObject);
    }

    private void CloseAllWindows()
    {
        // Unity treats a destroyed object as false here, so only live windows are closed; the
        // field is cleared either way.
        if(m_ReportWindow)
        {
            m_ReportWindow.GetComponent<RaportWindow>().Close(false);
            m_ReportWindow = null;
        }

        if (m_BlackmailWindow)
        {
            m_BlackmailWindow.GetComponent<BlackmailWindow>().Close(false);
            m_BlackmailWindow = null;
        }

        if (m_CharacteristicWindow)
        {
            m_CharacteristicWindow.GetComponent<CharacteristicsWindow>().Close();
            m_CharacteristicWindow = null;
        }
    }

    void Update()
    {
        // A window counts as showing only while it exists and is active; a destroyed one compares
        // equal to null.
        m_CharacteristicButton.interactable = m_CharacteristicWindow == null || !m_CharacteristicWindow.activeSelf;
        m_ReportButton.interactable = m_ReportWindow == null || !m_ReportWindow.activeSelf;
        m_BlackmailButton.interactable = m_BlackmailWindow == null || !m_BlackmailWindow.activeSelf;
    }
}
