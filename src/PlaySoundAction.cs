/*
 * Enables the AudioSource first, because Unity does not play a disabled source, and then plays it.
 */
using UnityEngine;

public class PlaySoundAction : QuestAction
{
    public AudioSource Audio;

    public override void Run()
    {
        Audio.enabled = true;
        Audio.Play();
    }
}
