using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One forbidden object or action in the book's lists of forbidden things: its icon, name and
/// importance. Parts: m_Icon (Image), m_Name and m_Importance (Texts).
/// </summary>
public class DirectiveItemView : MonoBehaviour
{
    public Image m_Icon;
    public Text  m_Name;
    public Text  m_Importance;

    public void UpdateObject(Directive.ForbiddenObject forbidden)
    {
        Show(forbidden.Object.icon, forbidden.Object.Name, forbidden.Importance);
    }

    public void UpdateAction(Directive.ForbiddenAction forbidden)
    {
        // An action has no item icon; its bubble icon stands for it, as in the dossier.
        Show(forbidden.Action.BubbleIcon, forbidden.Action.Name, forbidden.Importance);
    }

    private void Show(Sprite icon, string name, Directive.Importance importance)
    {
        m_Icon.sprite = icon;
        m_Name.text   = LC.T(name);

        // The importance names are the titles of the red, orange and yellow lists.
        switch (importance)
        {
            case Directive.Importance.Hard:
                m_Importance.text = LC.T(Term.Directive_Red_Title);
                break;
            case Directive.Importance.Middle:
                m_Importance.text = LC.T(Term.Directive_Orange_Title);
                break;
            default:
                m_Importance.text = LC.T(Term.Directive_Yellow_Title);
                break;
        }
    }
}
