// Stand-in for Unity's audio: an AudioSource plays nothing but keeps its clip and settings and
// counts as playing for the clip's length in real time (or until stopped; always when looping).
// Mixers keep their float parameters and the snapshot last transitioned to.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;

        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_Origin;
        [NonSerialized] float m_Time;

        /// <summary>The playback position in seconds; set before Play to start inside the clip.</summary>
        public float time
        {
            get { return m_Playing && !m_Paused ? Position() : m_Time; }
            set
            {
                m_Time = value;
                if (m_Playing && !m_Paused)
                    m_Origin = Time.unscaledTime - value;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Paused && (clip == null || !loop && Time.unscaledTime - m_Origin >= clip.length))
                    Stop();
                return m_Playing && !m_Paused;
            }
        }

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null)
                return;
            m_Playing = true;
            m_Paused = false;
            m_Origin = Time.unscaledTime + delay - m_Time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused)
                return;
            m_Time = Position();
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused)
                return;
            m_Paused = false;
            m_Origin = Time.unscaledTime - m_Time;
        }

        float Position()
        {
            float t = Mathf.Max(0, Time.unscaledTime - m_Origin);
            if (clip == null)
                return 0;
            return loop && clip.length > 0 ? t % clip.length : Mathf.Min(t, clip.length);
        }

        void OnDisable()
        {
            Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        /// <summary>Stand-in: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        /// <summary>Every parameter counts as exposed; one never set reads 0 (dB).</summary>
        public bool GetFloat(string name, out float value)
        {
            m_Values.TryGetValue(name, out value);
            return true;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
                audioMixer.currentSnapshot = this;
        }
    }
}
