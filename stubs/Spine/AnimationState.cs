// Stand-in for the Spine runtime's AnimationState and TrackEntry (namespace Spine): tracks, each
// playing one entry with more queued behind it. Update(delta) advances the current entries, starts
// a queued entry once the current one reaches its delay, and ends (End) an entry that is replaced,
// cleared or, not looping and with nothing queued, played to its end. An animation the data does
// not hold plays as a placeholder lasting SkeletonData.PlaceholderDuration; placeholders fire no
// events, so Event is never raised.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry m_Next;

        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        /// <summary>For a queued entry: the time of the entry before it at which it starts. For a current one: seconds still to wait.</summary>
        public float Delay { get; set; }
        public float Time { get; set; }

        public float EndTime
        {
            get { return Animation.Duration; }
        }

        public TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.name;
        }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

        public event EventDelegate Event
        {
            add { }
            remove { }
        }

        public event StartEndDelegate End;

        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public SkeletonData Data { get; private set; }

        public AnimationState(SkeletonData data)
        {
            Data = data;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        /// <summary>Plays the animation on the track now, ending the current entry and dropping the queued ones.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(Data.FindOrAddAnimation(animationName), loop);
            var current = GetCurrent(trackIndex);
            if (current != null)
                current.m_Next = null;
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the track's last entry, starting delay seconds into that
        /// entry (delay 0 or less: at its end, plus delay). On an empty track it plays after delay.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(Data.FindOrAddAnimation(animationName), loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = delay > 0 ? delay : 0;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.m_Next != null)
                last = last.m_Next;
            last.m_Next = entry;
            entry.Delay = delay > 0 ? delay : delay + last.EndTime;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null)
                return;
            current.m_Next = null;
            if (End != null)
                End(this, trackIndex);
            if (m_Tracks[trackIndex] == current)
                m_Tracks[trackIndex] = null;
        }

        public void Update(float delta)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                var entry = m_Tracks[i];
                if (entry == null)
                    continue;
                float step = delta;
                if (entry.Delay > 0)
                {
                    entry.Delay -= step;
                    if (entry.Delay > 0)
                        continue;
                    step = -entry.Delay;
                    entry.Delay = 0;
                }
                entry.Time += step;

                float end = entry.EndTime;
                var next = entry.m_Next;
                if (next != null)
                {
                    if (entry.Time >= next.Delay)
                    {
                        next.Time = entry.Time - next.Delay;
                        next.Delay = 0;
                        SetCurrent(i, next);
                    }
                }
                else if (!entry.Loop && entry.Time >= end)
                    ClearTrack(i);
            }
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_Tracks.Count <= trackIndex)
                m_Tracks.Add(null);
            var current = m_Tracks[trackIndex];
            if (current != null && End != null)
                End(this, trackIndex);
            m_Tracks[trackIndex] = entry;
        }
    }
}
