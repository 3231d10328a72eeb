/*
 * Real seconds, scaled into game seconds by multiplying with the time coefficient.
 */
using System;
using UnityEngine;

[Serializable]
public class RealTime
{
    public float seconds;

    public RealTime()
    {
    }

    public float gameTime
    {
        get { return seconds * BalanceSingleton<GameSettings>.instance.timeKoefficient; }
    }
}
