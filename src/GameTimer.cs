/*
 * A countdown driven by Tick: the time never drops below zero, and the timeout action runs once
 * when it reaches zero. Stop ends it without running the action.
 */
using System;
using UnityEngine;

public class GameTimer
{
    private float m_Time;
    private Action m_Action;

    public GameTimer(float time, Action timeoutAction)
    {
        m_Time = time;
        m_Action = timeoutAction;
    }

    public bool isComplete
    {
        get { return m_Time == 0; }
    }

    public void Stop()
    {
        m_Time = 0;
        m_Action = null;
    }

    public void Tick(float ticks)
    {
        m_Time -= Mathf.Min(ticks, m_Time);
        if (m_Time == 0 && m_Action != null)
        {
            m_Action();
            m_Action = null;
        }
    }
}
