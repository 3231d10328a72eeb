/*
 * Extension and helper methods for random picks, time and month formatting, nearest waypoint
 * search, delayed actions, approximate vector equality and per-element iteration.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class Misc
{
    public static T RandomElement<T>( this IEnumerable<T> _enumerable )
    {
        return RandomElement( _enumerable.ToArray() );
    }

    public static T RandomElement<T>( this T[] _list )
    {
        // Random.Range with ints excludes the upper bound, giving 0 to Length-1; an empty array
        // throws IndexOutOfRangeException.
        return _list[UnityEngine.Random.Range( 0, _list.Length )];
    }

    internal static String FormatTimeHMS( Int32 seconds )
    {
        // Hours are not wrapped at 24, so 3725 gives 01:02:05 and 90000 gives 25:00:00.
        Int32 h = seconds / 3600;
        Int32 m = seconds / 60 % 60;
        Int32 s = seconds % 60;

        String res = String.Empty;

        res += h.ToString( "00" ) + ":";
        res += m.ToString( "00" ) + ":";
        res += s.ToString( "00" );        

        return res;
    }

    internal static String FormatTimeHM( Int32 seconds )
    {
        // Leftover seconds are dropped, so 3725 gives 01:02.
        Int32 h = seconds / 3600;
        Int32 m = seconds / 60 % 60;

        String res = String.Empty;

        res += h.ToString( "00" ) + ":";
        res += m.ToString( "00" );

        return res;
    }

    public static T RandomElement<T>( List<T> _list )
    {
        return _list[UnityEngine.Random.Range( 0, _list.Count )];
    }

    public static WayPoint GetNearest(this WayPoint[] _way_points, Vector3 _from)
    {
        float dist = float.MaxValue;
        WayPoint res = null;

        // An empty array returns null, and on equal distances the first waypoint wins because the
        // test is strict.
        foreach(WayPoint way_point in _way_points)
        {
            float nd = Vector3.Distance( way_point.transform.position, _from );

            if(nd < dist)
            {
                res = way_point;
                dist = nd;
            }
        }

        return res;
    }

    /// <summary>
    /// The coroutine runs on o, so it stops if o is destroyed or its GameObject is deactivated
    /// before the delay ends.
    /// </summary>
    public static void DelayedAction(this MonoBehaviour o, float sec, Action action, bool real_time = false)
    {
        o.StartCoroutine( DelayCoroutine(sec, action, real_time) );
    }

    private static IEnumerator DelayCoroutine(float sec, Action action, bool real_time)
    {
        // The real-time branch polls Time.unscaledTime each frame, so the wait ignores pause and
        // speed-up; WaitForSeconds follows Time.timeScale.
        if(real_time)
        {
            float start = Time.unscaledTime;
            while(Time.unscaledTime < start + sec)
            {
                yield return new YieldInstruction();
            }
        }
        else
        {
            yield return new WaitForSeconds(sec);
        }
        action();
    }

    public static String ConvertToString(this NPCType.NPCTypes type)
    {
        switch(type)
        {
            case NPCType.NPCTypes.Holeric: return LC.T(317);
            case NPCType.NPCTypes.Melancholic: return LC.T(318);
            case NPCType.NPCTypes.Phlegmatic: return LC.T(316);
            case NPCType.NPCTypes.Sanguine: return LC.T(315);
            // Any value outside the four listed types returns the fixed text Unknown.
            default: return "Unknown";
        }
    }

    public static String MonthToString( Int32 month )
    {
        // All twelve lookups run on every call, before the range check; month 1 maps to index 0.
        String[] monthNames = new String[12] { LC.T(131), LC.T(132), LC.T(133), LC.T(134), LC.T(135), LC.T(136), LC.T(137), LC.T(138), LC.T(139), LC.T(140), LC.T(141), LC.T(142) };

        if (month > 0 && month <= 12)
            return monthNames[month-1];
        else
            return "Error month number";
    }

    public static bool Approximately( Vector3 v1, Vector3 v2 )
    {
        // Each axis must pass Mathf.Approximately on its own.
        return Mathf.Approximately( v1.x, v2.x ) && Mathf.Approximately( v1.y, v2.y ) && Mathf.Approximately( v1.z, v2.z );
    }

    public static bool Approximately( Vector2 v1, Vector2 v2 )
    {
        return Mathf.Approximately( v1.x, v2.x ) && Mathf.Approximately( v1.y, v2.y );
    }

    public static void Modify<T>(this IEnumerable<T> _collection, Action<T> _modifier)
    {
        foreach(T el in _collection)
        {
            _modifier(el);
        }
    }

    public static void ModifyIndexed<T>(this IEnumerable<T> _collection, Action<T, int> _modifier)
    {
        int i = 0;
        foreach(T el in _collection)
        {
            // The index starts at 0 and rises by one after each element, in enumeration order.
            _modifier(el, i++);
        }
    }
}
