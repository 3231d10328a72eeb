using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The report to the ministry: the player picks the department, the tenant, the apartment, the
/// directive and its date, drops dossier evidence and sends; ReportChecker checks the Raport built
/// here. Index 0 of every dropdown is the empty choice. Parts: m_DepartmentsList (its options, the
/// department names or their "$id"s, set in the scene), m_NpcList (filled here), m_ApartmentsList
/// (set in the scene, option N is apartment N), m_DirectivesList and m_DatesList (filled here),
/// m_ItemsList (a ListView of DossierForbiddenItemView), m_SendButton (-> Send), m_SelectEffect
/// (the drop highlight), m_NotAvailable (a Text shown while the chosen tenant's last report is
/// still being checked). A cancel button and CloseableWindow.OnEscape call Close(false).
/// </summary>
public class RaportWindow : DropHandler<DossierItem>
{
    public DropdownEx m_DepartmentsList;
    public DropdownEx m_NpcList;
    public DropdownEx m_ApartmentsList;
    public DropdownEx m_DirectivesList;
    public DropdownEx m_DatesList;
    public ListView   m_ItemsList;
    public Button     m_SendButton;
    public Outline    m_SelectEffect;
    public Text       m_NotAvailable;

    private ObservableList<DossierItem> m_Items = new ObservableList<DossierItem>();
    private Npc                         m_Npc;

    /// <summary>
    /// Opens a copy of the prefab where the prefab sits, as the other worktable windows do.
    /// </summary>
    public static GameObject Show(Transform parent, GameObject prefab)
    {
        GameObject obj = Instantiate(prefab);
        obj.transform.parent     = parent;
        obj.transform.position   = prefab.transform.position;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);
        obj.GetComponent<RaportWindow>().Init();
        obj.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());
        obj.GetComponent<CloseableWindow>().AddToStack();
        return obj;
    }

    private void Init()
    {
        m_NotAvailable.text = LC.T(9700);

        // The same fill as the blackmail form: a number per published directive, each date once.
        foreach (Directive directive in BehaviourSingleton<Directives>.instance.publishedDirectives)
        {
            m_DirectivesList.options.Add(new DropdownEx.OptionData(directive.number.ToString()));
            DropdownEx.OptionData date = new DropdownEx.OptionData(directive.Date.ToString("dd.MM.yy"));
            if (!m_DatesList.options.Contains(date))
            {
                m_DatesList.options.Add(date);
            }
        }

        m_NpcList.options.AddRange(Apartment.GetAllRoomers().Select(npc => new DropdownEx.OptionData(npc.GetName())));
        m_ItemsList.SetDataSource<DossierForbiddenItemView, DossierItem>(m_Items, (view, item) => view.Init(item), false);

        m_DepartmentsList.onValueChanged.AddListener(UpdateState);
        m_NpcList        .onValueChanged.AddListener(UpdateState);
        m_ApartmentsList .onValueChanged.AddListener(UpdateState);
        m_DirectivesList .onValueChanged.AddListener(UpdateState);
        m_DatesList      .onValueChanged.AddListener(UpdateState);
        m_Items.ChangedEventT += (e, items) => UpdateState(0);
        UpdateState(0);
    }

    /// <summary>
    /// Send stays off until every dropdown has a choice, some evidence lies in the form and the
    /// tenant has no report still being checked.
    /// </summary>
    public void UpdateState(int val)
    {
        // The tenant is found by the shown name, as in the other worktable forms.
        m_Npc = m_NpcList.value > 0
            ? Npc.GetAllNpcs().FirstOrDefault(npc => npc.GetName() == m_NpcList.options[m_NpcList.value].text)
            : null;
        bool available = m_Npc == null || BehaviourSingleton<ReportChecker>.instance.AvailableForRaport(m_Npc);

        m_NotAvailable.gameObject.SetActive(!available);
        m_SendButton.interactable = CanSend();

        if (m_SendButton.interactable)
        {
            WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportInfo);
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportSend);
        }
    }

    private bool CanSend()
    {
        return m_Npc != null && m_DepartmentsList.value > 0 && m_ApartmentsList.value > 0 &&
               m_DirectivesList.value > 0 && m_DatesList.value > 0 && m_Items.Count > 0 &&
               BehaviourSingleton<ReportChecker>.instance.AvailableForRaport(m_Npc);
    }

    public void Send()
    {
        int directiveNumber;
        Int32.TryParse(m_DirectivesList.options[m_DirectivesList.value].text, out directiveNumber);
        // Raport compares the department with the localized name, so a "$id" option is resolved.
        string department = LC.T(m_DepartmentsList.options[m_DepartmentsList.value].text);
        string date       = m_DatesList.options[m_DatesList.value].text;

        // The apartment dropdown index is the apartment number, as in the blackmail form.
        var raport = new Raport(m_Npc, department, m_ApartmentsList.value, directiveNumber, date, m_Items.ToArray());
        BehaviourSingleton<ReportChecker>.instance.AddRaport(raport);
        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportSend);

        // The sent evidence stays with the report; the book opens on the results.
        Close(true);
        BehaviourSingleton<Book>.instance.OpenReportResultsPage();
        BehaviourSingleton<Book>.instance.Show(true);
    }

    /// <summary>
    /// On cancel each dropped entry goes back to the dossier it came from.
    /// </summary>
    public void Close(bool ok)
    {
        if (!ok)
        {
            foreach (var item in m_Items)
            {
                BehaviourSingleton<Dossier>.instance.GetDossier(item.Npc).Add(item);
            }
        }

        GetComponent<CloseableWindow>().RemoveFromStack();
        Destroy(gameObject);
    }

    protected override void OnDrop(DossierItem item)
    {
        m_Items.Insert(0, item);
        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportMoveEvidence);
    }

    /// <summary>
    /// The same dossier entry cannot be dropped twice.
    /// </summary>
    protected override bool CanDrop(DossierItem item)
    {
        return m_Items.IndexOf(item) == -1;
    }

    protected override void OnDragEnter()
    {
        if (CanDrop(draggingItem))
            m_SelectEffect.enabled = true;
    }

    protected override void OnDragExit()
    {
        m_SelectEffect.enabled = false;
    }
}
