/*
 * A game-time span in whole seconds, with hour and minute parts, conversion to real seconds, and
 * ordering operators that compare seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class GameTime
{
    public int seconds;

    public GameTime()
    {

    }

    public float hours
    {
        // Integer division happens before conversion, so 5400 seconds gives 1, not 1.5.
        get { return seconds / 3600; }
    }

    public float minutes
    {
        // Gives minutes within the hour; for example, 3725 seconds gives 62 % 60 = 2.
        get { return seconds / 60 % 60; }
    }

    public float realTime
    {
        get { return seconds / BalanceSingleton<GameSettings>.instance.timeKoefficient; }
    }

    public static bool operator > (GameTime x, GameTime y)
    {
        return x.seconds > y.seconds;
    }

    public static bool operator < (GameTime x, GameTime y)
    {
        return x.seconds < y.seconds;
    }

    public static bool operator >= (GameTime x, GameTime y)
    {
        return x.seconds >= y.seconds;
    }

    public static bool operator <= (GameTime x, GameTime y)
    {
        return x.seconds <= y.seconds;
    }
}
