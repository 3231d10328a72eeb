using System;
using FullInspector;
using UnityEngine;

/// <summary>
/// Common base so one settings object can hold either a single clip or a per-type set. It carries
/// no data of its own.
/// </summary>
public abstract class ActionAudioBase
{
}

[Serializable]
public class ActionAudio : ActionAudioBase
{
    public AudioClip Clip;
    public float Delay = 0;
    public bool Loop = false;
    public float Shift = 0;
    public string Key;

    [InspectorRange(0, 1)]
    public float Volume = 1;

    [InspectorRange(-3, 3)]
    public float Pitch = 1;
}

/// <summary>
/// One clip per character type. GetActionAudio maps type 0, 1 and 2 to Man, Woman and Child.
/// </summary>
[Serializable]
public class GenderActionAudio : ActionAudioBase
{
    public ActionAudio Man;
    public ActionAudio Woman;
    public ActionAudio Child;
}

[Serializable]
public class ActionAudioSettings : BalanceObject
{
    public ActionAudioBase Data = new ActionAudio();

    /// <summary>
    /// A single clip is returned for every type. For a per-type set, a type outside 0 to 2 gives
    /// null, and the players treat null as stop.
    /// </summary>
    public ActionAudio GetActionAudio(int type)
    {
        if (Data is GenderActionAudio)
        {
            GenderActionAudio data = Data as GenderActionAudio;
            if (type == 0)
                return data.Man;
            if (type == 1)
                return data.Woman;
            if (type == 2)
                return data.Child;
        }
        else if (Data is ActionAudio)
        {
            return Data as ActionAudio;
        }

        return null;
    }

    public string GetKey(int type)
    {
        return GetActionAudio(type).Key;
    }
}

public static class ActionAudioPlayer
{
    public static void PlayActionAudio(this AudioSource src, ActionAudio audio)
    {
        src.clip = audio.Clip;
        src.loop = audio.Loop;
        src.volume = audio.Volume;
        src.pitch = audio.Pitch;
        // Playback waits Delay seconds, then starts Shift seconds into the clip.
        src.time = audio.Shift;

        src.PlayDelayed(audio.Delay);
    }

    /// <summary>
    /// An unassigned or destroyed settings object stops the current sound.
    /// </summary>
    public static void PlayActionAudio(this MonoBehaviour behaviour, ActionAudioSettings settings, 
        int type = 0)
    {
        if (settings)
        {
            behaviour.PlayActionAudio(settings.GetActionAudio(type));
        }
        else
        {
            behaviour.StopActionAudio();
        }
    }

    public static void PlayActionAudio(this MonoBehaviour behaviour,ActionAudio audio)
    {
        var audios = behaviour.GetComponentInChildren<AudioSource>();
            if (!audios)
            {
                Debug.LogError("Object " + behaviour + " has no Audio Soure");
                return;
            }

        // A null entry, such as a type with no clip, stops the source.
        if (audio != null)
        {
            audios.PlayActionAudio(audio);
        }
        else
        {
            audios.Stop();
        }
    }

    public static void PlayActionAudio(this MonoBehaviour behaviour)
    {
        var audios = behaviour.GetComponentInChildren<AudioSource>();
        if (!audios)
        {
            Debug.LogError("Object " + behaviour + " has no Audio Soure");
            return;
        }

        audios.Play();
    }

    public static void StopActionAudio(this MonoBehaviour behaviour)
    {
        var audios = behaviour.GetComponentInChildren<AudioSource>();
        if (!audios)
        {
            Debug.LogError("Object " + behaviour + " has no Audio Soure");
            return;
        }

        audios.Stop();
    }

    /// <summary>
    /// Unlike the single-source helpers, an object without sources only logs at info level here.
    /// </summary>
    public static void PlayAllAudio(this GameObject behaviour)
    {
        var audios = behaviour.GetComponentsInChildren<AudioSource>();
        if (audios.Length == 0)
        {
            Debug.Log("Object " + behaviour + " has no Audio Soure");
            return;
        }

        foreach (var audio in audios)
        {
            audio.Play();
        }
    }

    public static void StopAllAudio(this GameObject behaviour)
    {
        var audios = behaviour.GetComponentsInChildren<AudioSource>();
        if (audios.Length == 0)
        {
            Debug.Log("Object " + behaviour + " has no Audio Soure");
            return;
        }

        foreach (var audio in audios)
        {
            audio.Stop();
        }
    }
}

public class AnimatorAudioCallback : StateMachineBehaviour
{
    public enum AudioState
    {
        None,
        Play,
        Stop
    }

    public AudioState Action;
    public ActionAudioSettings Audio;

    /// <summary>
    /// Stop states do nothing on enter. Null settings replay whatever clip the source already
    /// holds, and the type is always 0.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Action == AudioState.Stop)
            return;

        var src = animator.GetComponentInChildren<AudioSource>();

        if (Audio == null)
        {
            src.Play();
            return;
        }

        src.PlayActionAudio(Audio.GetActionAudio(0));
    }

    /// <summary>
    /// Play states keep sounding after the state ends. None and Stop stop the source on exit.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Action == AudioState.Play)
            return;

        animator.GetComponentInChildren<AudioSource>().Stop();
    }
}
