using FullInspector;
using UnityEngine.Audio;
using System;
using UnityEngine;

public class MusicPlayer : BehaviourSingleton<MusicPlayer>
{
    public AudioMixerSnapshot TrackSnapshot;

    public AudioMixerSnapshot PoliceSnapshot;
    public AudioMixerSnapshot WarningSnapshot;

    public AudioClip[] TrackList;

    public AudioSource WarningTrack;
    public AudioSource PoliceTrack;

    public bool RandomTrack = true;
    public float SmoothTime = 3;

    private int m_Index;
    private AudioSource m_Source;
    private bool m_PreventBackMusic;



    /// <summary>
    /// With RandomTrack the playlist starts at a random index and then runs in order. Otherwise it
    /// starts at the first track.
    /// </summary>
    private void Start()
    {       
        if (RandomTrack)
        {
            m_Index = UnityEngine.Random.Range(0, TrackList.Length);
        }

        m_Source = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (!m_Source.isPlaying && !m_PreventBackMusic)
        {
            if (m_Index >= TrackList.Length)
                m_Index = 0;

            // The index wraps to the first track after the last one.
            m_Source.clip = TrackList[m_Index++];
            m_Source.Play();
        }
    }

    /// <summary>
    /// While prevented, the background track is paused and Update starts no other one.
    /// </summary>
    public void PreventBackMusicUse(bool _prevent)
    {
        m_PreventBackMusic = _prevent;
        if (_prevent)
            m_Source.Pause();
        else
            m_Source.UnPause();
    }

    public void Pause()
    {
        m_PreventBackMusic = true;
        m_Source.Pause();
    }

    public void Resume()
    {
        m_PreventBackMusic = false;
        m_Source.UnPause();
    }

    public void PlayPoliceTrack()
    {
        // Stopping first makes a repeated alarm restart from the beginning.
        PoliceTrack.Stop();
        PoliceTrack.Play();
        PoliceSnapshot.TransitionTo(SmoothTime);
    }

    public void PlayWarningTrack()
    {
        WarningTrack.Stop();
        WarningTrack.Play();
        WarningSnapshot.TransitionTo(SmoothTime);
    }

    public void PlayNormalTrack()
    {
        // This only moves the mixer back; the alarm sources are not stopped here.
        TrackSnapshot.TransitionTo(SmoothTime);
    }


}
