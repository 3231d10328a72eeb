/*
 * Shows one quest group in the log as a header with an expandable list of visible conditions, a
 * time-left label and completion animations. AddQuest appends each quest's shown conditions to the
 * list and subscribes to their description changes, completion events and timer ticks. Expanding
 * one view calls ArrowUpButtonPress on every sibling view. When quests are reported modified,
 * completed conditions get a one-time check animation, and after removeWaitTime the view either
 * asks its controller to destroy it or prunes finished conditions and recomputes its arrow and
 * timer state.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestViewLog : GroupedQuestView
{
    public Text m_Text;
    public ListView m_Conditions;
    public GameObject[] m_Circles = new GameObject[3];
    public Color m_CompleteColor;
    public Text m_TimeText;
    public Image m_CompletePrint;
    public Image m_ExpiredPrint;
    public Image m_Progress;
    public float[] m_Thresholds = new[] {1f, 0.6f, 0.2f, 0f};
    public Button ArrowDownButton;
    public Button ArrowUpButton;
    public Animator ConditionCompletion;

    public bool Collapsed {get; private set;}
    /// <summary>
    /// The group id comes from the first quest and is an empty string until a quest is added.
    /// </summary>
    public string QuestsGroupId {get {return Quests.Count > 0 ? Quests[0].GroupId : string.Empty;}}

    /// <summary>
    /// Conditions already animated; OnConditionCompleted uses it so each condition animates once.
    /// </summary>
    HashSet<Condition> m_CompleteConditions = new HashSet<Condition>();
    /// <summary>
    /// Set once any completion with Show adds rows; while false, the arrows stay hidden and expand
    /// or collapse do nothing.
    /// </summary>
    bool m_HasArrowButton = false;
    bool m_HasTimedCondition = false;

    public override void AddQuest(Quest quest)
    {
        m_Text.text = LC.T(quest.Header);
        // The condition list is cleared only for the first quest, so later quests of the group
        // append to it.
        if (Quests.Count == 0)
            m_Conditions.Clear();
        Quests.Add(quest);
        // Kept hidden until ArrowDownButtonPress expands the view.
        m_Conditions.gameObject.SetActive(false);
        foreach (var completion in quest.Completions)
        {
            if (completion.Show)
            {
                m_HasArrowButton = true;
                m_Conditions.Append<Transform, QuestCondition>(completion.CompleteConditions, (transform, condition) =>
                    {
                        // Each row's child named text follows the condition's description.
                        condition.ListenChanges(description =>
                                transform.FindChild("text").GetComponent<Text>().text = description);
                        condition.CompleteEvent += OnConditionCompleted;
                    });
            }
            // Timed conditions are looked for in every completion, shown or not, so the timer
            // label can appear even without arrows.
            Misc.Modify<QuestCondition>(completion.CompleteConditions, condition =>
                {
                    if (condition is TimedOutCondition)
                    {
                        m_HasTimedCondition = true;
                        (condition as TimedOutCondition).Tick += (_remaining, _time) => {
                            // The remaining value is divided by 3600 and rounded to a whole number
                            // before formatting.
                            m_TimeText.text = string.Format(LC.T(32), Mathf.RoundToInt(_remaining/3600));
                        };
                    }
                });
        }

        ArrowDownButton.gameObject.SetActive(m_HasArrowButton);
        ArrowDownButton.transform.parent.gameObject.SetActive(m_HasArrowButton);

        m_TimeText.gameObject.SetActive(m_HasTimedCondition);
        
        // The view stays expanded only if it was not already collapsed, has rows to show and
        // Log.AllViewsCollapsedExcept(this) returns true; otherwise it collapses.
        Collapsed = Collapsed || !m_HasArrowButton || !GetComponentInParent<Log>().AllViewsCollapsedExcept(this);
        if (!Collapsed)
            ArrowDownButtonPress();
    }

    public void ArrowDownButtonPress()
    {
        if (!m_HasArrowButton) return;

        Collapsed = false;
        // Collapses every other QuestViewLog under the same ListView, so expanding one closes the
        // rest.
        var views = GetComponentInParent<ListView>().GetComponentsInChildren<QuestViewLog>();
        foreach (var view in views)
        {
            if (view != this) view.ArrowUpButtonPress();
        }
        m_Conditions.gameObject.SetActive(true);
        ArrowDownButton.gameObject.SetActive(false);
        ArrowUpButton.gameObject.SetActive(true);
    }

    public void ArrowUpButtonPress()
    {
        if (!m_HasArrowButton) return;
        
        Collapsed = true;
        m_Conditions.gameObject.SetActive(false);
        ArrowUpButton.gameObject.SetActive(false);
        ArrowDownButton.gameObject.SetActive(true);
    }

    public void OnClick()
    {
        BehaviourSingleton<Book>.instance.OpenQuestsPage(Quests[0], Quests.Count > 1);
        BehaviourSingleton<Book>.instance.Show(true);
    }

    void OnConditionCompleted(Condition _c)
    {
        // если данный код исполняется потому что до нас его трогал другой обработчик, то не надо дублировать анимации и анимировать условие не получится
        if (!m_CompleteConditions.Add(_c)) return;
        
        // GetItem can return null for a condition without a row, such as one from a completion
        // that is not shown; then only the set records it.
        Transform conditionView = m_Conditions.GetItem(_c);
        if (conditionView != null) StartCoroutine(ShowEffect(conditionView));
    }

    const float removeWaitTime = 3f; //должнс быть совместимо с временем анимации
    
    /// <summary>
    /// Length of the animation_line_select clip, read in Start and shared by all views.
    /// </summary>
    static float questAnimationTime;

    IEnumerator ShowEffect(Transform condition)
    {
        // When the rows are not visible, the header animation plays first and the coroutine waits
        // its length before expanding.
        if(!m_HasArrowButton || Collapsed) 
        {
            ConditionCompletion.SetTrigger("Show");
            yield return new WaitForSeconds(questAnimationTime);
        }
        
        // Expands so the row is visible before its colour changes and its check-mark animation
        // plays.
        ArrowDownButtonPress();
        condition.GetComponentInChildren<Text>().color = m_CompleteColor; //может быть несколько элементов, но в принципе должен быть один
        Animator conditionAnimator = condition.GetComponentInChildren<Animator>();
        conditionAnimator.enabled = true;
        // Waits the length of the mark_check_greeen clip, then disables the animator only if it
        // still exists, since the row may be removed meanwhile.
        yield return new WaitForSeconds(conditionAnimator.runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == "mark_check_greeen").length);
        if(conditionAnimator)
            conditionAnimator.enabled = false;
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(removeWaitTime);
        // When every quest is complete, the controller removes the whole view.
        if (Quests.All(q => q.complete))
        {
            GetComponentInParent<GroupedQuestViewsController>().DestroyView(this);
        }
        else
        {
            // Otherwise only conditions of completed quests are removed, and the arrows, collapsed
            // state and timer label are rebuilt from what remains.
            Misc.Modify(Quests.Where(q => q.complete).SelectMany(q => q.Completions).SelectMany(c => c.CompleteConditions), 
                c => m_Conditions.RemoveItem(c));
            m_HasArrowButton = m_Conditions.Length > 0;
            Collapsed = !m_HasArrowButton;
            ArrowDownButton.gameObject.SetActive(m_HasArrowButton);
            ArrowUpButton.gameObject.SetActive(false);
            ArrowDownButton.transform.parent.gameObject.SetActive(m_HasArrowButton);
            if (!Collapsed) ArrowDownButtonPress();
            m_HasTimedCondition = Quests.Where(q => !q.complete).SelectMany(q => q.Completions).SelectMany(c => c.CompleteConditions).Any(c => c is TimedOutCondition);
            m_TimeText.gameObject.SetActive(m_HasTimedCondition);
        }
    }

    public override bool OnQuestsModified(Quest[] quests)
    {
        // Returns false in every case, including null input.
        if (quests == null || Quests == null) return false;
        // Replays completion for every already completed condition; the set in
        // OnConditionCompleted keeps repeats from animating again, and DestroySelf starts only
        // when a passed quest held here is complete.
        Misc.Modify(Quests, quest => 
                    Misc.Modify(quest.Completions.SelectMany(c => c.CompleteConditions).Where(c => c.complete), c => OnConditionCompleted(c)));
        //анимация должна завершаться раньше чем уничтожится
        if (Quests.Intersect(quests).Any(q => q.complete)) StartCoroutine(DestroySelf());
        return false;
    }

    private void Start()
    {
        // Each view's Start writes the shared questAnimationTime again from its own animator.
        questAnimationTime = ConditionCompletion.runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == "animation_line_select").length;
    }


    private void Update()
    {
        
    }
}
