/*
 * Makes sibling TabPages under one parent act as a group. Selecting a page shows its content and
 * selected image and deselects each other page. Init runs once, from OnEnable or Start, whichever
 * comes first. It hooks the button and records the sibling pages.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;

public class TabPage : BaseBehaviour {

    public Button m_Button;
    public bool m_HideButtonOnSelect;
    public Image m_SelectedButtonImage;
    public GameObject m_Content;
    public bool m_Selected;

    public UnityEvent OnSelected;
    public UnityEvent OnDeselected;

    TabPage[] m_OtherPages;
    bool m_Initiated;

    void Start()
    {
        Init();
    }

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        if (!m_Initiated)
        {
            m_Button.onClick.AddListener(OnButtonClick);

            // Siblings are collected only once. GetComponentsInChildren skips inactive objects by
            // default and also searches deeper descendants of the parent.
            m_OtherPages = transform.parent.GetComponentsInChildren<TabPage>()
                                       .Where(p => p.Equals(this) == false)
                                       .ToArray();

            // Applies the initial state from the m_Selected value set in the inspector.
            ChangeState(m_Selected);

            m_Initiated = true;
        }
    }

    public void SetSelected()
    {
        SetSelected(true);
    }

    public void SetSelected(bool val)
    {
        if (val)
        {
            OnButtonClick();
        }
        else
        {
            ChangeState(false);
        }
    }

    public bool selected
    {
        get { return m_Selected; }
    }

    public void OnButtonClick()
    {
        ChangeState(true);

        // Null only before Init has run, in which case just this page changes.
        if (m_OtherPages != null)
        {
            foreach (var page in m_OtherPages)
            {
                page.ChangeState(false);
            }            
        }
    }

    void ChangeState(bool val)
    {
        m_Content.SetActive(val);
        m_SelectedButtonImage.gameObject.SetActive(val);
        // Hides the tab's button while its selected image is shown.
        m_Button.gameObject.SetActive(!val);

        if (val)
        {
            OnSelected.Invoke();
        }
        else
        {
            OnDeselected.Invoke();
        }

        if (m_HideButtonOnSelect)
        {
            m_Button.gameObject.SetActive(!val);
        }
    }
}
