using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One published directive on the book's directives page: its number, date, text and whether it is
/// in force or canceled. Parts: m_Number, m_Date, m_Text, m_State (Texts) and m_NewBack (the
/// background shown behind the newest directive only).
/// </summary>
public class DirectiveView : MonoBehaviour
{
    public Text       m_Number;
    public Text       m_Date;
    public Text       m_Text;
    public Text       m_State;
    public GameObject m_NewBack;

    private Directive m_Directive;

    public void UpdateState(Directive directive)
    {
        m_Directive   = directive;
        m_Number.text = string.Format(LC.T(9701), directive.number);
        m_Date.text   = directive.Date.ToString("dd.MM.yy");
        m_Text.text   = LC.T(directive.Text);
        m_NewBack.SetActive(false);
        ShowState(directive.canceled);
    }

    /// <summary>
    /// Book calls this on every view when a directive is published. The newest one gets the new
    /// background; a directive the newest one cancels is shown canceled already, since the cancel
    /// itself runs right after the publishing.
    /// </summary>
    public void UpdateBack(Directive published)
    {
        bool canceledNow = published.CancelDirectives != null && published.CancelDirectives.Contains(m_Directive.stateName);
        m_NewBack.SetActive(published == m_Directive);
        ShowState(m_Directive.canceled || canceledNow);
    }

    private void ShowState(bool canceled)
    {
        m_State.text = LC.T(canceled ? 9703 : 9702);
    }
}
