using FullInspector;
using Spine;
using System.Collections.Generic;
using UnityEngine;
using AnimationState = Spine.AnimationState;

[RequireComponent(typeof(SkeletonAnimation))]
[RequireComponent(typeof(AudioSource))]
public class SpineAudioProxy : BaseBehavior
{
    public Dictionary<string,AudioClip> Sounds = new Dictionary<string, AudioClip>();

    private AudioSource m_Audio;
    // Use this for initialization
    void Start ()
    {
        GetComponent<SkeletonAnimation>().state.Event += OnEvent;
        m_Audio = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Every Spine event name must be a key in Sounds. Each event replaces whatever clip the single
    /// source is playing.
    /// </summary>
    void OnEvent(AnimationState state, int idx, Spine.Event e)
    {
        Debug.Assert(Sounds.ContainsKey(e.Data.Name),"Wrong spine event name");

        m_Audio.clip = Sounds[e.Data.Name];
        m_Audio.Play();
    }
}
