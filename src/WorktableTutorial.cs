/*
 * Tutorial overlay for the worktable, with one view object per Steps value. Steps do nothing until
 * StartTutorial has validated the views, and only while this object is active. A disabled step is
 * remembered, so it never shows again even if enabled later. The instance is found lazily on the
 * scene GUI's "worktable" child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Worktable))]
public class WorktableTutorial : BaseBehaviour
{
    private static WorktableTutorial _instance = null;
    public static WorktableTutorial instance
    {
        get
        {
            if (_instance == null)
                _instance = BehaviourSingleton<SceneGui>.instance.transform.FindChild("worktable").GetComponent<WorktableTutorial>();
            
            return _instance;
        }
    }

    public enum Steps
    {
        Report,
        ReportNpc,
        ReportMoveEvidence,
        ReportInfo,
        ReportSend,
        WorktableResult,
        StepsCount
    }

    public GameObject[] StepsViews;

    private List<Steps> m_DisabledSteps = new List<Steps>();
    private bool m_Started;

    public void StartTutorial()
    {
        // Needs at least one non-null view per step, six here, or the tutorial does not start.
        if (StepsViews.Length == 0 || StepsViews.Length < (int)Steps.StepsCount || StepsViews.Any(v => !v))
        {
            Debug.LogError("wrong number of steps");
            return;
        }

        m_Started = true;
    }

    public void EndTutorial()
    {
        // Hides every view but keeps the disabled-step list.
        StepsViews.Modify(o => o.SetActive(false));
        m_Started = false;
    }

    public bool CheckNpcDossier(Npc npc)
    {
        return npc.name == "disgasting";
    }

    public void EnableStep(Steps step)
    {
        // Does nothing before start, while inactive, or for a step already disabled.
        if (m_Started && gameObject.activeSelf && !m_DisabledSteps.Contains(step))
        {
            StepsViews[(int)step].SetActive(true);
        }
    }

    public void DisableStep(Steps step)
    {
        if (m_Started && gameObject.activeSelf && !m_DisabledSteps.Contains(step))
        {
            StepsViews[(int)step].SetActive(false);
            // Recording the step makes this hide final; a later EnableStep for it does nothing.
            m_DisabledSteps.Add(step);
        }
    }
}
