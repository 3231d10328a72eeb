/*
 * Holds a single static float, RunningTime, shared across the whole process.
 */
using UnityEngine;

public class StaticContainer 
{
    public static float RunningTime;
}
