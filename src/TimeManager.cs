/*
 * Runs the game clock. Each unpaused frame adds Time.deltaTime times timeKoefficient to m_Clock,
 * and reaching the configured start and end hours toggles dayNow, counts days and raises the day
 * events. Pause and SpeedUp drive the global Time.timeScale, with pauses counted so that nested
 * callers combine. The clock, day flag and day number travel through the save queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : BehaviourSingleton<TimeManager>, SaveLoadHandler
{
    public float m_SpeedUpValue = 10;

    Int32 m_PauseCount;
    Single m_TempScale;

    DateTimeOffset m_Clock;

    public Action<Int32> DayStartedEvent;
    public Action<Int32> DayCompleteEvent;

    #region SaveLoad

    void SaveLoadHandler.OnSave( Queue<System.Object> data )
    {
        // OnLoad dequeues in this same order and casts to long, bool and int, so changing one side
        // alone breaks loading.
        data.Enqueue( m_Clock.Ticks );
        data.Enqueue( dayNow );
        data.Enqueue( day );
    }

    void SaveLoadHandler.OnLoad( Queue<System.Object> data )
    {
        m_Clock = new DateTimeOffset( (Int64)data.Dequeue(), new TimeSpan() );
        dayNow = (Boolean)data.Dequeue();
        day = (Int32)data.Dequeue();
    }

    String SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID( gameObject );
    }

    #endregion

    void Awake()
    {
        SaveLoadManager.Handle( this );
    }

    void Start()
    {
        // Time.timeScale is global and persists across scene loads, so Start resets it before
        // setting the clock to the start date at the day start hour.
        Time.timeScale = 1;

        m_Clock = new DateTimeOffset
        (
            BalanceSingleton<GameSettings>.instance.m_StartYear,
            BalanceSingleton<GameSettings>.instance.m_StartMonth,
            BalanceSingleton<GameSettings>.instance.m_StartDay,
            BalanceSingleton<GameSettings>.instance.m_DayStartHour,
            0,
            0,
            new TimeSpan() );

    }

    public DateTime DateTime
    {
        get { return m_Clock.DateTime; }
    }

    public Int32 seconds
    {
        // Seconds since midnight on the clock's date, from 0 to 86399.
        get { return DateTime.Hour * 3600 + DateTime.Minute *60 + DateTime.Second; }
    }

    public Int32 day
    {
        get; private set;
    }

    public Boolean dayNow
    {
        get; private set;
    }

    public Single gameTimeDelta
    {
        get { return Time.deltaTime * BalanceSingleton<GameSettings>.instance.timeKoefficient; }
    }

    public Boolean paused
    {
        get { return m_PauseCount > 0; }
    }

    public void Pause( Boolean pause )
    {
        Debug.Assert( m_PauseCount >= 0, "TimeManager m_PauseCount < 0" );

        if( pause )
        {
            // Pauses are counted, so Pause(true) twice then Pause(false) once stays paused. Only
            // the first pause saves the scale, and only the last release restores it.
            if( m_PauseCount++ == 0 )
            {
                m_TempScale = Time.timeScale;
                Time.timeScale = 0;
            }
        }
        else
        if( (--m_PauseCount) == 0 )
        {
            Time.timeScale = m_TempScale;
        }
    }

    public void SpeedUp( Boolean on )
    {
        // Ignored while paused, so a speed change cannot overwrite the zero scale or the saved
        // one.
        if( m_PauseCount != 0 )
            return;

        if ( on )
        {
            Time.timeScale = m_SpeedUpValue;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public Boolean speedUp
    {
        get { return Time.timeScale > 1; }
    }

    public DateTime GetDate(Int32 day)
    {
        // Day 1 is the start date and day 3 is two days later, which matches day reaching 1 at the
        // first start hour.
        return (new DateTimeOffset
        (
            BalanceSingleton<GameSettings>.instance.m_StartYear,
            BalanceSingleton<GameSettings>.instance.m_StartMonth,
            BalanceSingleton<GameSettings>.instance.m_StartDay,
            BalanceSingleton<GameSettings>.instance.m_DayStartHour,
            0,
            0,
            new TimeSpan() )).AddDays( day - 1 ).DateTime;
    }

    void Update()
    {
        if( m_PauseCount != 0 )
            return;

        // For example, a 0.02 s frame with coefficient 60 adds 1.2 game seconds, or 12,000,000
        // ticks.
        m_Clock = m_Clock.AddTicks((Int64)(Time.deltaTime * BalanceSingleton<GameSettings>.instance.timeKoefficient * TimeSpan.TicksPerSecond));

        // dayNow makes each threshold fire once: the start hour lasts many frames, but day
        // increments only on the first of them.
        if( !dayNow )
        {           
            if( DateTime.Hour == BalanceSingleton<GameSettings>.instance.m_DayStartHour )
            {
                ++day;

                dayNow = true;

                if( DayStartedEvent != null )
                {
                    DayStartedEvent(day);
                }
            }
        }

        if( dayNow )
        {
            if( DateTime.Hour == BalanceSingleton<GameSettings>.instance.m_DayEndHour )
            {
                dayNow = false;

                if( DayCompleteEvent != null )
                {
                    DayCompleteEvent(day);
                }
            }
        }
    }
}
