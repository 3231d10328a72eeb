/*
 * Builds, in code, the book window with its tab pages, the HUD's quest log and the state machines
 * behind directives and quests. BuildBook makes one shared condition template, then the book, the
 * quest log and the directive states. WireBook later builds the quest machines and the quest-giver
 * icon template. Every quest and directive state is filled from its file under Resources and then
 * validated, so that its transitions exist. ChainStates points each state's transitions at the
 * next state, and s_Failures reroutes some of them afterwards. The calendar looks up the Directive
 * children, so DirectiveStates (from BuildBook) must run before QuestStates (from WireBook).
 */
using System.Collections.Generic;
using System.Linq;
using BehaviourMachine;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The book (SceneGui/Book) with its pages, the HUD's book toggle and quest log; the directive
    /// states under Managers/Directives and the quest machines under Managers/QuestManager, each
    /// state filled from its file under Resources/Directives or Resources/Quests.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// These names must match both the files under Resources/Directives and the Directive
        /// entries in s_Calendar.
        /// </summary>
        static readonly string[] s_DirectiveStates = { "Directive1", "Directive2", "Directive3" };

        /// <summary>The story: each quest leads to the next, whichever way it ends.</summary>
        static readonly string[] s_StoryQuests = { "SearchFlat", "FirstDay", "Evidence", "Promotion" };

        /// <summary>The calendar: a day's start (a hidden quest), then the directive published on it.</summary>
        static readonly string[] s_Calendar = { "Day2", "Directive2", "Day3", "Directive3" };

        /// <summary>The side quests: a machine each (its name first), running its quests in turn.</summary>
        static readonly string[][] s_SideQuests =
        {
            new[] { "Settling", "Furnishing" },
            new[] { "Tenants", "RentFlat", "Newcomer", "Characteristic" },
            new[] { "Resettling", "Flat3" },
            new[] { "Ministry", "Call", "Watch", "Raid" },
            new[] { "Post", "Mail" },
            new[] { "Chores", "Tools", "Repair", "Decor" },
            new[] { "Dealing", "Jeans", "Dealer" },
        };

        /// <summary>Where a side quest's other ways out (its deadline passed) lead instead: a state of its machine, or nowhere.</summary>
        static readonly Dictionary<string, string> s_Failures = new Dictionary<string, string> { { "RentFlat", null }, { "Watch", "Arrest" } };

        /// <summary>The quests come last: their actions and conditions name objects of the scene.</summary>
        static partial void WireBook()
        {
            QuestStates();
            // IconsLayer receives a RectTransform template carrying an Image and a QuestGiverIcon.
            Part<global::IconsLayer>().QuestGiverIcon = Build.Template("QuestGiverIcon", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Image>();
                go.AddComponent<QuestGiverIcon>();
            }).GetComponent<RectTransform>();
        }

        static partial void BuildBook()
        {
            // One condition template is shared by the book's quest views and the HUD log's views.
            var condition = QuestConditionTemplate();
            BookWindow(condition);
            QuestLog(condition);
            // Must come before QuestStates, whose calendar searches these Directive components by
            // name.
            DirectiveStates();
        }

        static void BookWindow(GameObject condition)
        {
            var book = Build.Ui("Book", s_Gui.transform).AddComponent<global::Book>();
            var t = book.transform;
            book.m_Animator = book.gameObject.AddComponent<Animator>();
            // Both clips drive "visible": OnShow starts it at true, and OnClose starts it at
            // false, deselects the pages and then moves on to a "hidden" clip.
            book.m_Animator.AddPlaceholderClip("visible", 0.5f, "OnShow").startValue = "true";
            var close = book.m_Animator.AddPlaceholderClip("visible", 0.5f, "OnClose");
            close.startValue = "false";
            close.behaviours.Add(ScriptableObject.CreateInstance<DeselectBookPages>());
            close.next = new AnimationClip { name = "hidden" };
            book.m_BookAudio = book.gameObject.AddComponent<AudioSource>();
            var window = book.gameObject.AddComponent<CloseableWindow>();
            // Two controllers sit on the book: one with ActiveQuests set, one left at its default.
            book.gameObject.AddComponent<GroupedQuestViewsController>().ActiveQuests = true;
            book.gameObject.AddComponent<GroupedQuestViewsController>();

            // The quests page wraps its content in a ScrollRect whose "View" holds the current and
            // done lists. Both lists use the same quest view template, each under its own title.
            book.m_QuestsPage = BookPage(t, "Quests", "$9400", out book.m_QuestsButtonAnimator);
            var scroll = book.m_QuestsPage.m_Content.AddComponent<ScrollRect>();
            scroll.content = Build.Ui("View", scroll.transform).GetComponent<RectTransform>();
            book.m_QuestsPage.gameObject.AddComponent<MoveableScrollRect>().m_ScrollRect = scroll;
            var quest = QuestViewTemplate(condition);
            Build.Label(scroll.content, "CurrentTitle", "$9401");
            book.m_ActiveQuestsList = List("Current", scroll.content, quest);
            Build.Label(scroll.content, "DoneTitle", "$9402");
            book.m_InactiveQuestsList = List("Done", scroll.content, quest);

            book.m_DirectivesPage = BookPage(t, "Directives", "$9403", out book.m_DirectivesButtonAnimator);
            book.m_DirectivesList = List("List", book.m_DirectivesPage.m_Content.transform, DirectiveViewTemplate());

            // The variable none takes tab animators that the Book keeps no field for.
            Animator none;
            book.m_ForbiddenPage = BookPage(t, "Forbidden", "$9404", out none);
            var forbidden = book.m_ForbiddenPage.m_Content.transform;
            // One item template is shared by the red, orange and yellow forbidden lists.
            var item = DirectiveItemTemplate();
            book.m_RedTitle = Build.Label(forbidden, "RedTitle");
            book.m_ForbiddenRedList = List("Red", forbidden, item);
            book.m_OrangeTitle = Build.Label(forbidden, "OrangeTitle");
            book.m_ForbiddenOrangeList = List("Orange", forbidden, item);
            book.m_YellowTitle = Build.Label(forbidden, "YellowTitle");
            book.m_ForbiddenYellowList = List("Yellow", forbidden, item);

            // Book finds the tenant's dossier by the child path back/npc_dossier.
            book.m_DossierPage = BookPage(t, "Dossier", "$9405", out book.m_DossierButtonAnimator, "back");
            // NewInfo sits on the dossier page itself, beside its content.
            book.m_NewInfoDossierAnimator = Build.Ui("NewInfo", book.m_DossierPage.transform).AddComponent<Animator>();
            book.m_DossierIndex = Build.Ui("index", book.m_DossierPage.m_Content.transform);
            book.m_DossierApartmentsList = List("Apartments", book.m_DossierIndex.transform, ApartmentInfoTemplate());
            // The dossier view goes under "back" and is handed the index, which it keeps as
            // m_Index.
            book.m_Dossier = DossierPage(book.m_DossierPage.m_Content.transform, book.m_DossierIndex);

            book.m_EconomicsPage = BookPage(t, "Economics", "$9406", out none);
            var economics = book.m_EconomicsPage.m_Content.transform;
            book.m_RentedApartments = Build.Label(economics, "Rented");
            book.m_TotalMoney = Build.Label(economics, "TotalMoney");
            // The Days list gets no template; the day row template is stored separately in
            // m_DayStatisticsPrefab.
            book.m_DaysStatistics = List("Days", economics, null);
            book.m_DayStatisticsPrefab = DayStatisticsTemplate();

            book.m_ReportResultsPage = BookPage(t, "Results", "$9407", out book.m_ReportResultsButtonAnimator);
            book.m_ReportResults = List("List", book.m_ReportResultsPage.m_Content.transform, ReportResultTemplate());

            // The Hud child must already exist under s_Gui when this runs.
            var hud = s_Gui.transform.Find("Hud");
            book.m_Toggle = Build.Toggle(hud, "BookToggle");
            Build.Label(book.m_Toggle.transform, "Text", "$9408");
            // The toggle's value is passed straight to Show. On escape, the handler turns the
            // toggle off and also calls Show(false) directly.
            book.m_Toggle.onValueChanged.AddListener(book.Show);
            book.m_Toggle.gameObject.AddComponent<EscapeToggleOff>();
            window.OnEscape.AddListener(() =>
            {
                book.m_Toggle.isOn = false;
                book.Show(false);
            });

            // The money text becomes a button that calls ShowEconomyTab, and it is given the book
            // toggle.
            var money = s_SceneGui.m_MoneyText.gameObject.AddComponent<Money>();
            money.Toggle = book.m_Toggle;
            money.gameObject.AddComponent<Button>().onClick.AddListener(money.ShowEconomyTab);
        }

        /// <summary>A page of the book: its tab button, the mark of the open tab, its content.</summary>
        static TabPage BookPage(Transform book, string name, string caption, out Animator tab, string content = "Content")
        {
            // The tab is a button named Tab, carrying the animator returned through tab. Open is
            // an image showing the same caption, and the content child is named by the content
            // parameter.
            var page = Build.Ui(name, book).AddComponent<TabPage>();
            page.m_Button = Build.Button(page.transform, "Tab", null, caption);
            tab = page.m_Button.gameObject.AddComponent<Animator>();
            page.m_SelectedButtonImage = Build.Image(page.transform, "Open");
            Build.Label(page.m_SelectedButtonImage.transform, "Text", caption);
            page.m_Content = Build.Ui(content, page.transform);
            return page;
        }

        /// <summary>A template's root, a UI element.</summary>
        static Transform BookRoot(GameObject go)
        {
            // Template roots get a RectTransform before any child is added.
            return go.AddComponent<RectTransform>();
        }

        /// <summary>A quest's task: its text, struck through when done, and the check mark's animation.</summary>
        static GameObject QuestConditionTemplate()
        {
            // The strike line starts inactive, and the mark's Animator starts disabled with a
            // single clip named "mark_check_greeen".
            return Build.Template("Condition", go =>
            {
                var text = Build.Label(BookRoot(go), "text");
                Build.Ui("line", text.transform).SetActive(false);
                var mark = Build.Ui("Mark", go.transform).AddComponent<Animator>();
                mark.AddPlaceholderClip(null, 0.5f).name = "mark_check_greeen";
                mark.enabled = false;
            });
        }

        static GameObject QuestViewTemplate(GameObject condition)
        {
            // The Selection highlight starts inactive.
            return Build.Template("QuestView", go =>
            {
                var t = BookRoot(go);
                var view = go.AddComponent<QuestView>();
                view.m_Header = Build.Label(t, "Header");
                view.m_Text = Build.Label(t, "Text");
                view.m_GiverImage = Build.Image(t, "Giver");
                view.m_ConditionsHeader = Build.Label(t, "Tasks", "$9409").gameObject;
                view.m_Conditions = List("Conditions", t, condition);
                view.m_CompleteColor = Color.green;
                view.m_TimeAnimator = Build.Ui("Time", t).AddComponent<Animator>();
                view.m_TimeText = Build.Label(view.m_TimeAnimator.transform, "Hours");
                view.m_RewardTitle = Build.Label(t, "Reward", "$9410").gameObject;
                view.m_RewardPlate = Build.Ui("RewardPlate", t);
                view.m_RewardMoney = Build.Label(view.m_RewardPlate.transform, "Money").gameObject;
                view.m_RewardState = Build.Label(view.m_RewardPlate.transform, "StatePoints").gameObject;
                go.AddComponent<ItemHighlightingEffect>().m_Selection = Build.Ui("Selection", t);
                go.GetComponent<ItemHighlightingEffect>().m_Selection.SetActive(false);
            });
        }

        /// <summary>The HUD's quest log: the active quests, each opening the book at its page.</summary>
        static void QuestLog(GameObject condition)
        {
            // Each log entry is a button calling OnClick, with up and down arrows. Its conditions
            // reuse the shared condition template, and a "Show" clip named "animation_line_select"
            // sits on its Animator.
            var log = Build.Ui("QuestLog", s_Gui.transform.Find("Hud")).AddComponent<Log>();
            log.gameObject.AddComponent<GroupedQuestViewsController>().ActiveQuests = true;
            log.ActiveQuestsList = List("List", log.transform, Build.Template("QuestViewLog", go =>
            {
                var t = BookRoot(go);
                var view = go.AddComponent<QuestViewLog>();
                go.AddComponent<Button>().onClick.AddListener(view.OnClick);
                view.m_Text = Build.Label(t, "Text");
                view.m_TimeText = Build.Label(t, "Time");
                var arrows = Build.Ui("Arrows", t).transform;
                view.ArrowDownButton = Build.Button(arrows, "Down", view.ArrowDownButtonPress);
                view.ArrowUpButton = Build.Button(arrows, "Up", view.ArrowUpButtonPress);
                view.m_Conditions = List("Conditions", t, condition);
                view.m_CompleteColor = Color.green;
                view.ConditionCompletion = go.AddComponent<Animator>();
                view.ConditionCompletion.AddPlaceholderClip("Show", 1).name = "animation_line_select";
            }));
        }

        static GameObject DirectiveViewTemplate()
        {
            return Build.Template("DirectiveView", go =>
            {
                var t = BookRoot(go);
                var view = go.AddComponent<DirectiveView>();
                view.m_NewBack = Build.Label(t, "New", "$9411").gameObject;
                view.m_Number = Build.Label(t, "Number");
                view.m_Date = Build.Label(t, "Date");
                view.m_Text = Build.Label(t, "Text");
                view.m_State = Build.Label(t, "State");
            });
        }

        static GameObject DirectiveItemTemplate()
        {
            return Build.Template("DirectiveItemView", go =>
            {
                var t = BookRoot(go);
                var view = go.AddComponent<DirectiveItemView>();
                view.m_Icon = Build.Image(t, "Icon");
                view.m_Name = Build.Label(t, "Name");
                view.m_Importance = Build.Label(t, "Importance");
            });
        }

        static GameObject ApartmentInfoTemplate()
        {
            // The tenant template is built first because the apartment template's tenant list
            // needs it.
            var npc = Build.Template("DossierNpcInfo", go =>
            {
                var t = BookRoot(go);
                var info = go.AddComponent<DossierNpcInfo>();
                go.AddComponent<Button>().onClick.AddListener(info.OnClick);
                info.m_Photo = Build.Image(t, "Photo");
                info.m_Exclamation = Build.Label(t, "New", "!").gameObject;
            });
            return Build.Template("DossierApartmentInfo", go =>
            {
                var t = BookRoot(go);
                var info = go.AddComponent<DossierApartmentInfo>();
                info.m_ApartmentName = Build.Label(t, "Name");
                info.m_LongPanel = Build.Label(t, "Vacant", "$9412").gameObject;
                info.m_ShortPanel = Build.Ui("Tenants", t);
                info.m_NpcInfos = List("List", info.m_ShortPanel.transform, npc);
                info.m_Line = Build.Ui("Line", t);
                go.AddComponent<ItemHighlightingEffect>().m_Selection = Build.Ui("Selection", t);
                go.GetComponent<ItemHighlightingEffect>().m_Selection.SetActive(false);
            });
        }

        /// <summary>A tenant's page: photo, name, age, job, and the forbidden things and interests found.</summary>
        static DossierView DossierPage(Transform back, GameObject index)
        {
            // The page starts inactive.
            var view = Build.Ui("npc_dossier", back).AddComponent<DossierView>();
            var t = view.transform;
            view.m_Index = index;
            view.m_Photo = Build.Image(t, "Photo");
            view.m_NameText = Build.Label(t, "Name");
            view.m_Age = Build.Label(t, "Age");
            view.m_Job = Build.Ui("Job", t).AddComponent<LocalizedText>();
            view.m_Desription = Build.Ui("Description", t).AddComponent<LocalizedText>();
            Build.Label(t, "ForbiddenTitle", "$9413");
            view.m_ForbiddenList = List("Forbidden", t, EvidenceTemplate());
            Build.Label(t, "InterestsTitle", "$9414");
            view.m_Interests = List("Interests", t, InterestTemplate());
            view.m_CheatButton = Build.Button(t, "Cheat", null, "$9415");
            view.gameObject.SetActive(false);
            return view;
        }

        /// <summary>A forbidden thing found (on a tenant's page, on a form): its icon and its hint.</summary>
        static GameObject EvidenceTemplate()
        {
            return Build.Template("DossierForbiddenItemView", go =>
            {
                var item = go.AddComponent<DossierForbiddenItemView>();
                item.m_Image = Build.Image(BookRoot(go), "Icon");
                item.m_Tooltip = DossierHint(go);
            });
        }

        /// <summary>An interest found (on a tenant's page, on the characteristic): its icon and its hint.</summary>
        static GameObject InterestTemplate()
        {
            return Build.Template("DossierInterestView", go =>
            {
                var item = go.AddComponent<DossierInterestView>();
                item.m_Image = Build.Image(BookRoot(go), "Icon");
                item.m_Tooltip = DossierHint(go);
            });
        }

        /// <summary>A hint shown on hover: its content moves under SceneGui when it starts.</summary>
        static ToolTip DossierHint(GameObject go)
        {
            // The tooltip content is built as a child of the item, with a Box image holding the
            // Text.
            var tip = go.AddComponent<ToolTip>();
            tip.m_Content = Build.Ui("ToolTip", go.transform).AddComponent<ToolTipContent>();
            tip.m_Content.m_Image = Build.Image(tip.m_Content.transform, "Box");
            tip.m_Content.m_Text = Build.Label(tip.m_Content.m_Image.transform, "Text");
            return tip;
        }

        static GameObject DayStatisticsTemplate()
        {
            // Two groups, money and state points, each hold an income, an expenses and a total
            // figure.
            return Build.Template("DayStatistics", go =>
            {
                var t = BookRoot(go);
                var view = go.AddComponent<DayStatisticsView>();
                view.m_Title = Build.Label(t, "Title", "$386");
                var money = Build.Label(t, "Money", "$9416").transform;
                view.m_ProfitMoney = DayFigure(money, "Income");
                view.m_CostsMoney = DayFigure(money, "Expenses");
                view.m_TotalMoney = DayFigure(money, "Total");
                var state = Build.Label(t, "StatePoints", "$9417").transform;
                view.m_ProfitState = DayFigure(state, "Income");
                view.m_CostsState = DayFigure(state, "Expenses");
                view.m_TotalState = DayFigure(state, "Total");
            });
        }

        static DayStatisticsText DayFigure(Transform parent, string name)
        {
            return Build.Label(parent, name).gameObject.AddComponent<DayStatisticsText>();
        }

        static GameObject ReportResultTemplate()
        {
            return Build.Template("ReportResultView", go =>
            {
                var t = BookRoot(go);
                var view = go.AddComponent<ReportResultView>();
                view.m_Print = Build.Image(t, "Print");
                view.m_ReportContent = Build.Ui("Report", t);
                var report = view.m_ReportContent.transform;
                view.m_Title = Build.Label(report, "Title");
                view.m_Date = Build.Label(report, "Date");
                view.m_Subject = Build.Label(report, "Subject");
                view.m_Verdict = Build.Label(report, "Verdict");
                view.m_VerdictImage = Build.Image(report, "VerdictMark");
                view.m_Money = Build.Label(report, "Money");
                view.m_TextContent = Build.Ui("Message", t);
                view.m_Text = Build.Label(view.m_TextContent.transform, "Text");
            });
        }

        /// <summary>
        /// The directives: states of a machine on Managers/Directives. The first publishes at the
        /// start; the calendar publishes the others. Each leaves its state by FINISHED, the way
        /// its OnValidate adds in the editor.
        /// </summary>
        static void DirectiveStates()
        {
            // A StateMachine is added to the Directives object, and each Directive is filled from
            // Resources/Directives/<name> and then validated.
            var directives = Part<global::Directives>();
            directives.gameObject.AddComponent<StateMachine>();
            foreach (var name in s_DirectiveStates)
                Build.Fill(Build.Add<Directive>(name, directives.transform), "Directives/" + name).OnValidate();
        }

        /// <summary>
        /// The quests: machines under Managers/QuestManager, the calendar, the story and the side
        /// quests, on a blackboard holding the FINISHEDn events. Each quest's OnValidate adds a
        /// FINISHEDn way out for its n-th completion, as in the editor; every way out leads to the
        /// next state, but a side quest's failures lead where s_Failures says.
        /// </summary>
        static void QuestStates()
        {
            var manager = Part<QuestManager>().transform;
            // The blackboard declares only FINISHED1 and FINISHED2, the events for a quest's first
            // and second completion.
            var blackboard = manager.gameObject.AddComponent<Blackboard>();
            blackboard.AddFsmEvent("FINISHED1");
            blackboard.AddFsmEvent("FINISHED2");
            // The calendar comes first: its day quests pay nothing, so when one completes in the same
            // frame as a story quest, the story quest's autosave is the later one.
            var calendar = Build.Add<StateMachine>("Calendar", manager).transform;
            var directives = Part<global::Directives>().GetComponentsInChildren<Directive>();
            ChainStates(s_Calendar.Select(name =>
            {
                var directive = directives.FirstOrDefault(d => d.name == name);
                if (directive == null)
                    return (StateBehaviour)QuestState(name, calendar);
                var publish = Build.Add<AutoInvoke>("Publish" + name, calendar);
                // Publishing enables the directive's state in its own machine, and the FINISHED
                // transition then moves the calendar on.
                publish.Callback.AddListener(() => directive.fsm.EnableState(directive));
                publish.AddTransition(GlobalBlackboard.FINISHED);
                return publish;
            }));

            var story = Build.Add<StateMachine>("Story", manager).transform;
            ChainStates(s_StoryQuests.Select(name => (StateBehaviour)QuestState(name, story)));
            // The story's last quest ends the game well.
            var last = story.GetComponentsInChildren<Quest>(true).Last().Completions[0].CompleteConditions[0];
            last.Callback = last.Callback ?? new UnityEngine.Events.UnityEvent();
            last.Callback.AddListener(Part<global::FinalScreen>().FinalSuccess);

            foreach (var quests in s_SideQuests)
            {
                // One machine per array: for Ministry, the chain runs Call, then Watch, then Raid.
                var machine = Build.Add<StateMachine>(quests[0], manager).transform;
                var states = quests.Skip(1).Select(name => QuestState(name, machine)).ToList();
                ChainStates(states.Cast<StateBehaviour>());
                // Runs after ChainStates, so it overrides the chain for every transition after the
                // first. Watch's later ways out go to a new Arrest state, and RentFlat's go
                // nowhere. Arrest is not chained, so its own ways out keep what OnValidate gave
                // them.
                foreach (var quest in states.Where(q => s_Failures.ContainsKey(q.name)))
                {
                    var failure = s_Failures[quest.name] == null ? null : QuestState(s_Failures[quest.name], machine);
                    foreach (var transition in quest.transitions.Skip(1))
                        transition.destination = failure;
                }
            }
        }

        static Quest QuestState(string name, Transform machine)
        {
            // OnValidate creates the FINISHEDn transitions, and it must run before ChainStates,
            // which only sets the destinations of transitions that already exist.
            var quest = Build.Fill(Build.Add<Quest>(name, machine), "Quests/" + name);
            quest.OnValidate();
            return quest;
        }

        static void ChainStates(System.Collections.Generic.IEnumerable<StateBehaviour> states)
        {
            // Every transition of state i leads to state i+1, while the last state's transitions
            // are untouched. For [A, B, C]: A goes to B and B to C. With zero or one state,
            // nothing changes.
            var list = states.ToList();
            for (int i = 0; i + 1 < list.Count; i++)
                foreach (var transition in list[i].transitions)
                    transition.destination = list[i + 1];
        }
    }
}
