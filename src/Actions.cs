/*
 * Coroutine helpers that animate a Transform's rotation or position, the alpha of every renderer
 * under a GameObject, or a plain float, one step per frame. Each one must be run through
 * StartCoroutine, and yielding a new YieldInstruction just resumes on the next frame. All of them
 * except Lerp advance by Time.deltaTime, so they stall while timeScale is zero. The optional
 * complete delegate runs once, after the final value is applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Actions
{
    public delegate void CompleteDelegate();

    public static IEnumerator Rotate( this Transform transform, Vector3 eulerAngles, float time, Space relativeTo, CompleteDelegate complete = null )
    {
        Quaternion startQuaternion = transform.rotation;
        // Space.Self multiplies the offset on the right, turning about the object's own axes;
        // Space.World multiplies it on the left, turning about world axes.
        Quaternion endQuaternion = relativeTo == Space.Self ? transform.rotation * Quaternion.Euler(eulerAngles) : Quaternion.Euler(eulerAngles) * transform.rotation;

        float timer = 0;

        // Quaternion.Lerp clamps its factor at 1, so once timer passes time the rotation sits on
        // the end value and the loop exits.
        while (transform.rotation != endQuaternion)
        {
            transform.rotation = Quaternion.Lerp(startQuaternion, endQuaternion, timer/time);

            timer += Time.deltaTime;
            yield return new YieldInstruction();
        }

        if(complete != null)
        {
            complete.Invoke();
        }
    }

    public static IEnumerator MoveLocal( this Transform transform, Vector3 position, float time, CompleteDelegate complete = null )
    {
        Vector3 startPosition = transform.localPosition;
        float timer = 0;
        // Frames step timer past time without hitting it exactly, so the last lerp may stop short
        // of the target. For example, with time 0.5 the timer may go 0.48 then 0.58. The
        // assignment after the loop snaps to the exact target.
        while (timer <= time)
        {
            transform.localPosition = Vector3.Lerp(startPosition, position, timer / time);

            timer += Time.deltaTime;
            yield return new YieldInstruction();
        }
        transform.localPosition = position;
        if(complete != null)
        {
            complete.Invoke();
        }
        yield break;
    }

    public static IEnumerator SmoothDamp( this Transform transform, Vector3 position, float time, CompleteDelegate complete = null )
    {
        // Velocity carries over between frames, so the move reaches the target in about time seconds.
        Vector3 vel = new Vector3();
        // Vector3.SmoothDamp only approaches the target, so the loop ends once each axis passes
        // Mathf.Approximately and then snaps exactly.
        while (!Misc.Approximately( position, transform.localPosition ))
        {
            transform.localPosition = Vector3.SmoothDamp( transform.localPosition, position, ref vel, time );            
            yield return new YieldInstruction();
        }
        transform.localPosition = position;
        if (complete != null)
        {
            complete.Invoke();
        }
        yield break;
    }

    public static IEnumerator Move(this Transform transform, Vector3 position, float time, CompleteDelegate complete = null)
    {
        Vector3 startPosition = transform.position;
        float timer = 0;
        while(timer <= time)
        {
            transform.position = Vector3.Lerp(startPosition, position, timer / time);

            timer += Time.deltaTime;
            yield return new YieldInstruction();
        }
        transform.position = position;
        if(complete != null)
        {
            complete.Invoke();
        }
        yield break;
    }

    public static IEnumerator SetAlpha(this GameObject gameObject, float fromAlpha, float toAlpha, float time, CompleteDelegate complete = null)
    {
        float timer = 0;
        float alpha = fromAlpha;
        // Both lists are gathered once, so children added after the fade starts are not faded.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        CanvasRenderer[] canvasRenderers = gameObject.GetComponentsInChildren<CanvasRenderer>();

        // Stops once alpha is toAlpha exactly: the frame timer reaches time sets it, as the lerp
        // may round off beside it.
        while (alpha != toAlpha)
        {
            alpha = timer < time ? Mathf.Lerp(fromAlpha, toAlpha, timer / time) : toAlpha;

            foreach(var r in renderers)
            {
                Color color = r.material.color;
                color.a = alpha;
                r.material.color = color;
            }
            foreach (var r in canvasRenderers)
            {
                r.SetAlpha(alpha);
            }

            timer += Time.deltaTime;
            yield return new YieldInstruction();
        }

        if(complete != null)
        {
            complete.Invoke();
        }
    }

    /// <summary>
    /// Reports each intermediate value with false and ends with one call of (to, true); it uses
    /// unscaled time, so it keeps running while the game is paused through timeScale.
    /// </summary>
    public static IEnumerator Lerp(float from, float to, float time, Action<float,bool> callback)
    {
        float val = from;

        float timer = 0;

        while(!Mathf.Approximately(val, to))
        {
            val = Mathf.Lerp(from, to, timer / time);
            timer += Time.unscaledDeltaTime;

            callback(val, false);

            yield return new YieldInstruction();
        }

        callback(to, true);
    }
}
