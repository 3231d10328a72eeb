/*
 * Runs the in-game book: its quest, directive, forbidden-item, dossier, economics and
 * report-result pages, the badge animations that flag new content, and the opening and closing of
 * the book. Start fills the dossier index, binds the quest lists and subscribes to quest,
 * directive and report events. The report-result, dossier and economics pages finish their setup
 * the first time each one is selected. Init is called from every Update but does its work once,
 * building the forbidden lists and binding the directive list. UpdateForbidden rebuilds those
 * lists whenever a directive is published or canceled, and other windows drive the book through
 * the Open...Page methods and Show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using System.Collections.Generic;

public class Book : BehaviourSingleton<Book>
{
    public ListView               m_ActiveQuestsList;
    public ListView               m_InactiveQuestsList;
    public TabPage                m_QuestsPage;
    public Animator               m_QuestsButtonAnimator;

    public ListView               m_DirectivesList;
    public TabPage                m_DirectivesPage;
    public Animator               m_DirectivesButtonAnimator;

    public Text                   m_RedTitle;
    public Text                   m_OrangeTitle;
    public Text                   m_YellowTitle;
    public TabPage                m_ForbiddenPage;
    public ListView               m_ForbiddenRedList;
    public ListView               m_ForbiddenOrangeList;
    public ListView               m_ForbiddenYellowList;

    public ListView               m_DossierApartmentsList;
    public DossierView            m_Dossier;
    public GameObject             m_DossierIndex;
    public TabPage                m_DossierPage;
    public Animator               m_DossierButtonAnimator;
    public Animator               m_NewInfoDossierAnimator;

    public TabPage                m_EconomicsPage;
    public Text                   m_RentedApartments;
    public Text                   m_TotalMoney;
    public ListView               m_DaysStatistics;
    public GameObject             m_DayStatisticsPrefab;

    public ListView               m_ReportResults;
    public TabPage                m_ReportResultsPage;
    public Animator               m_ReportResultsButtonAnimator;

    public Animator               m_Animator;
    public Animator               m_GlowButtonAnimator;
    public Toggle                 m_Toggle;
    public AudioSource            m_BookAudio;

    /// <summary>
    /// Cached in Start and read every frame by Update for the rented count.
    /// </summary>
    private Apartment[]           m_Apartments;
    /// <summary>
    /// Each of these three flags makes its page's first-selection setup run only once.
    /// </summary>
    private bool                  m_ReportResultsInitialized;
    private bool                  m_DossierInitialized;
    private bool                  m_EconomicsInitialized;
    /// <summary>
    /// Set by Init after its one-time setup.
    /// </summary>
    private bool                  m_Init;

    void Start()
    {
        m_Apartments = Apartment.GetAllApartments();
        // An unlocked quest only flashes the quests button; the quest lists themselves are bound
        // to the manager's collections below.
        BehaviourSingleton<QuestManager>.instance.QuestUnlockedEvent += (Quest q) => OnAddQuest();

        m_DossierApartmentsList.Clear();
        // Only apartments whose settings mark them visible get an index entry.
        foreach (var apartment in m_Apartments.Where(aa => aa.m_Settings.m_Visible))
        {
            m_DossierApartmentsList.CreateItem<DossierApartmentInfo>().SetApartment(apartment);
        }

        // Controllers on the book are told apart by ActiveQuests, and the first of each kind
        // builds the views for its own list.
        var components = GetComponents<GroupedQuestViewsController>();
        var activeViewsController = components.Where(vc => vc.ActiveQuests).FirstOrDefault();
        var inactiveViewsController = components.Where(vc => !vc.ActiveQuests).FirstOrDefault();

        m_ActiveQuestsList.SetDataSource<QuestView, Quest>(BehaviourSingleton<QuestManager>.instance.activeQuests,
          (questView, quest) => activeViewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInBook), true);
        m_InactiveQuestsList.SetDataSource<QuestView, Quest>(BehaviourSingleton<QuestManager>.instance.inactiveQuests,
          (questView, quest) => inactiveViewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInBook), true);

        BehaviourSingleton<Directives>.instance.DirectivePublishedEvent += OnDirectiveAdded;
        BehaviourSingleton<Directives>.instance.DirectiveCanceledEvent += (Directive d) => UpdateForbidden();


        // The report results are bound on first selection only, while every selection turns off
        // the worktable-result tutorial step.
        m_ReportResultsPage.OnSelected.AddListener(() =>
            {
                if (!m_ReportResultsInitialized)
                {
                    m_ReportResultsInitialized = true;
                    m_ReportResults.SetDataSource<ReportResultView, ReportResult>(BehaviourSingleton<ReportChecker>.instance.reportResults,
                                                  (resultView, result) => resultView.Init(result), false);
                }

                WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.WorktableResult);
            });
        BehaviourSingleton<ReportChecker>.instance.CheckResultEvent += (ReportResult result) => OnNewReportResult(result);

        // The first selection shows the apartment index instead of an NPC dossier. If the dossier
        // under back/npc_dossier is open when the page is selected, its NPC goes through the
        // tutorial check.
        m_DossierPage.OnSelected.AddListener(() =>
            {
                if (!m_DossierInitialized)
                {
                    m_DossierInitialized = true;
                    m_Dossier.gameObject.SetActive(false);
                    m_DossierIndex.SetActive(true);
                }

                var dossierBack = m_DossierPage.transform.FindChild("back/npc_dossier").gameObject;
                if (dossierBack.activeSelf)
                {
                    CheckTutorialStep(dossierBack.GetComponent<DossierView>().Npc);
                }
            });

        // Economics are built once; with a null day the view then refreshes its own figures every
        // frame.
        m_EconomicsPage.OnSelected.AddListener(() =>
            {
                if (!m_EconomicsInitialized)
                {
                    m_EconomicsInitialized = true;
                    UpdateEconomics();
                }
            });
    }

    void Init()
    {
        // Update calls this every frame; the flag limits building the forbidden lists and binding
        // the directive list to the first call.
        if (!m_Init)
        {
            UpdateForbidden();
            m_DirectivesList.SetDataSource<DirectiveView, Directive>(BehaviourSingleton<Directives>.instance.publishedDirectives,
                                            (directiveView, directive) => directiveView.UpdateState(directive), false);

            m_Init = true;
        }
    }

    /// <summary>
    /// Shows the chosen NPC's dossier, then runs the same tutorial check as selecting the dossier
    /// page.
    /// </summary>
    public void OnClickApartmentIndex(Npc npc)
    {
        m_Dossier.UpdateState(npc);
        CheckTutorialStep(npc);
    }

    void CheckTutorialStep(Npc npc)
    {
        // Once the tutorial accepts this NPC, the step asking for an NPC ends, and the steps for
        // moving evidence and reading info start.
        if (WorktableTutorial.instance.CheckNpcDossier(npc))
        {
            WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportNpc);
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportMoveEvidence);
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportInfo);
        }
    }

    public void OpenQuestsPage()
    {
        m_QuestsPage.SetSelected();
    }

    public void OpenQuestsPage(Quest quest, bool isGroup)
    {
        OpenQuestsPage();

        // Quests hidden from the book have no view to scroll to. A view is matched by its first
        // quest, by group id when isGroup is set or by the quest itself otherwise; if nothing
        // matches, the page opens without scrolling.
        if (quest.ShowInBook)
        {
            var scrollRect = m_QuestsPage.GetComponent<MoveableScrollRect>();
            var questView =
               m_QuestsPage.GetComponentsInChildren<QuestView>().FirstOrDefault(v => isGroup ? v.Quests[0].GroupId.Equals(quest.GroupId) : v.Quests[0].Equals(quest));
            if (questView != null)
            {
                scrollRect.CenterOnItem(questView.GetComponent<RectTransform>());
                questView.GetComponent<ItemHighlightingEffect>().ShowSelectionEffect();
            }
        }
    }

    public void OpenDossierPage()
    {
        m_DossierPage.SetSelected();
        // Back is called on every DossierView on the page, as happens when the book closes.
        m_DossierPage.GetComponentsInChildren<DossierView>().Modify(v => v.Back());
    }

    public void OpenDossierPage(Apartment apartment)
    {
        OpenDossierPage();

        // The apartment's index entry is highlighted only if one is found.
        var apartmentInfo = m_DossierPage.GetComponentsInChildren<DossierApartmentInfo>().FirstOrDefault(v => v.GetApartment().Equals(apartment));
        if (apartmentInfo != null)
        {
            apartmentInfo.GetComponent<ItemHighlightingEffect>().ShowSelectionEffect();
        }
    }

    public void OpenDirectivesPage()
    {
        m_DirectivesPage.SetSelected();
    }

    public void OpenReportResultsPage()
    {
        m_ReportResultsPage.SetSelected();
    }

    public void OpenEconomicsPage()
    {
        m_EconomicsPage.SetSelected();
    }

    public void Show(bool show)
    {
        EventSystem.current.SetSelectedGameObject(null);

        // The animator's visible flag holds the open state. The book joins the close stack only
        // when going from hidden to shown and leaves it only when going from shown to hidden, so
        // repeated calls never push or pop twice. The sound plays on every call.
        bool old = m_Animator.GetBool("visible");
        if (show && !old)
        {
            GetComponent<CloseableWindow>().AddToStack();
        }
        else if (!show && old)
        {
            GetComponent<CloseableWindow>().RemoveFromStack();
        }

        m_Animator.SetBool("visible", show);
        m_BookAudio.Play();
    }

    public void OnShow()
    {

    }

    public void OnClose()
    {
        m_DossierPage.GetComponentsInChildren<DossierView>().Modify(v => v.Back());
    }

    public void OnAddDossierInfo()
    {
        // New dossier info triggers both the new-info animation and the dossier button animation.
        m_NewInfoDossierAnimator.SetTrigger("Show");
        m_DossierButtonAnimator.SetTrigger("Show");
    }

    public void OnAddQuest()
    {
        m_QuestsButtonAnimator.SetTrigger("Show");
    }

    public void OnNewReportResult(ReportResult result)
    {
        m_ReportResultsButtonAnimator.SetTrigger("Show");
    }

    void OnDirectiveAdded(Directive d)
    {
        // A new directive flashes the directives button, rebuilds the forbidden lists, and is
        // passed to UpdateBack on each directive view.
        m_DirectivesButtonAnimator.SetTrigger("Show");
        UpdateForbidden();

        foreach (Transform child in m_DirectivesList.transform)
        {
            child.GetComponent<DirectiveView>().UpdateBack(d);
        }
    }

    void UpdateForbidden()
    {
        // Each title fills the localized importance pattern with the localized colour name.
        m_RedTitle.text = String.Format(LC.T(Term.Directive_Importance_Title), LC.T(Term.Directive_Red_Title));
        m_OrangeTitle.text = String.Format(LC.T(Term.Directive_Importance_Title), LC.T(Term.Directive_Orange_Title));
        m_YellowTitle.text = String.Format(LC.T(Term.Directive_Importance_Title), LC.T(Term.Directive_Yellow_Title));

        // The three lists are cleared and rebuilt from the active directives on each call.
        m_ForbiddenRedList.Clear();
        m_ForbiddenOrangeList.Clear();
        m_ForbiddenYellowList.Clear();

        Directive[] directives = BehaviourSingleton<Directives>.instance.activeDirectives;
        foreach (var directive in directives)
        {
            if (directive.ForbiddenObjects != null)
            {
                // The set removes duplicates only within one directive, so an object forbidden by
                // two active directives gets one row per directive.
                HashSet<InventoryItemBase> showed = new HashSet<InventoryItemBase>();
                foreach (var item in directive.ForbiddenObjects)
                {
                    if (!showed.Contains(item.Object))
                    {
                        showed.Add(item.Object);
                        // Hard goes to the red list, Middle to the orange one, any other level to
                        // the yellow one.
                        switch (item.Importance)
                        {
                        case Directive.Importance.Hard:
                            m_ForbiddenRedList.CreateItem<DirectiveItemView>().UpdateObject(item);
                            break;
                        case Directive.Importance.Middle:
                            m_ForbiddenOrangeList.CreateItem<DirectiveItemView>().UpdateObject(item);
                            break;
                        default:
                            m_ForbiddenYellowList.CreateItem<DirectiveItemView>().UpdateObject(item);
                            break;
                        }
                    }
                }
            }

            // Actions follow the same per-directive rule and importance-to-colour mapping as
            // objects and go into the same three lists.
            if (directive.ForbiddenActions != null)
            {
                HashSet<NPCAction> showed = new HashSet<NPCAction>();
                foreach (var action in directive.ForbiddenActions)
                {
                    if (!showed.Contains(action.Action))
                    {
                        showed.Add(action.Action);
                        switch (action.Importance)
                        {
                        case Directive.Importance.Hard:
                            m_ForbiddenRedList.CreateItem<DirectiveItemView>().UpdateAction(action);
                            break;
                        case Directive.Importance.Middle:
                            m_ForbiddenOrangeList.CreateItem<DirectiveItemView>().UpdateAction(action);
                            break;
                        default:
                            m_ForbiddenYellowList.CreateItem<DirectiveItemView>().UpdateAction(action);
                            break;
                        }
                    }
                }
            }
        }
    }

    void UpdateEconomics()
    {
        m_DaysStatistics.Clear();
        // A null day makes the view show the current fund totals, polled every frame.
        m_DaysStatistics.CreateItem<DayStatisticsView>(m_DayStatisticsPrefab).Init(null, BehaviourSingleton<Funds>.instance);
    }

    void Update()
    {
        Init();

        // The text is rebuilt every frame; with 3 of 8 apartments rented it reads the localized
        // label followed by 3/8.
        m_RentedApartments.text = LC.T(Term.Rented_Apartments) + " " + m_Apartments.Count(a => a.rented) + "/" + m_Apartments.Length;
        m_TotalMoney.text = LC.T(Term.Total_Money) + " $" + BehaviourSingleton<Funds>.instance.money;
    }
}
