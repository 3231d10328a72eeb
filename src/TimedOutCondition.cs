/*
 * Counts down m_Time.seconds of game time from activation. Each Update subtracts the TimeManager's
 * game time delta and reports the remaining and total seconds to Tick. Once the counter is at or
 * below zero, the condition completes once, but only when CompleteEvent has a listener. The
 * counter is saved, so the countdown resumes after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedOutCondition : QuestCondition
{
    public GameTime m_Time = new GameTime();

    public event Action<float, float> Tick;

    private float m_Counter;

    public override void OnActivated()
    {
        m_Counter = m_Time.seconds;
    }

    public override void Update()
    {
        // For example, 10 seconds with deltas of 4 gives 6, 2 and then -2; the next Update
        // completes the condition.
        if (m_Counter > 0.0f)
        {
            m_Counter -= BehaviourSingleton<TimeManager>.instance.gameTimeDelta;
            if (Tick != null) Tick(m_Counter, m_Time.seconds);
        }
        else if (!complete && CompleteEvent != null)
        {
            // Clearing Tick drops every listener once time is up.
            Tick = null;
            complete = true;
            CompleteEvent(this);
        }
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Counter);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Counter = (float)data.Dequeue();
    }
}
