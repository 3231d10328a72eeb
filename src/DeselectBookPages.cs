/*
 * When the animator leaves the state this behaviour sits on, it deselects the book's quests,
 * dossier, directives, forbidden and report-results pages, and leaves the economics page as it is.
 */
using UnityEngine;

public class DeselectBookPages : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var book = animator.transform.GetComponentInChildren<Book>();
        book.m_QuestsPage.SetSelected(false);
        book.m_DossierPage.SetSelected(false);
        book.m_DirectivesPage.SetSelected(false);
        book.m_ForbiddenPage.SetSelected(false);
        book.m_ReportResultsPage.SetSelected(false);
    }
}
