// Stand-in for the Spine runtime's data and skeleton types (namespace Spine): SkeletonData with its
// bones, events and animations (read from a Spine skeleton JSON when there is one), Skeleton and
// Bone (setup positions and world positions; no rotation, scale, slots or skins), Animation (a
// name, a duration and the events it fires; no bone timelines) and Event/EventData.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class BoneData
    {
        public string Name { get; private set; }
        public BoneData Parent { get; private set; }
        public float X { get; set; }
        public float Y { get; set; }

        public BoneData(string name, BoneData parent)
        {
            Name = name;
            Parent = parent;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class EventData
    {
        public string Name { get; private set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public EventData(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Event
    {
        public EventData Data { get; private set; }
        /// <summary>When the event fires, in seconds from the animation's start.</summary>
        public float Time { get; private set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
            Int = data.Int;
            Float = data.Float;
            String = data.String;
        }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    public class Animation
    {
        public string name;
        public float Duration { get; set; }
        public List<Event> Events { get; private set; }

        public Animation(string name, float duration)
        {
            this.name = name;
            Duration = duration;
            Events = new List<Event>();
        }

        /// <summary>
        /// Poses are not kept, so this only adds to events (when given) the events fired from
        /// lastTime (inclusive) to time; a looping animation fires them again each loop.
        /// </summary>
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events)
        {
            if (events == null || Events.Count == 0)
                return;
            if (loop && Duration > 0)
            {
                for (int k = (int)Math.Floor(lastTime / Duration); k * Duration < time; k++)
                    foreach (var e in Events)
                    {
                        float at = k * Duration + e.Time;
                        if (at >= lastTime && at < time)
                            events.Add(e);
                    }
                return;
            }
            float from = Math.Min(lastTime, Duration);
            float to = Math.Min(time, Duration);
            foreach (var e in Events)
                if (e.Time >= from && e.Time < to || e.Time >= Duration && from < Duration && to >= Duration)
                    events.Add(e);
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class SkeletonData
    {
        /// <summary>How long an animation lasts that the data does not hold (art is missing here).</summary>
        public static float PlaceholderDuration = 1;

        public string Name { get; set; }
        public List<BoneData> Bones { get; private set; }
        public List<EventData> Events { get; private set; }
        public List<Animation> Animations { get; private set; }

        public SkeletonData()
        {
            Bones = new List<BoneData>();
            Events = new List<EventData>();
            Animations = new List<Animation>();
        }

        public BoneData FindBone(string boneName)
        {
            return Bones.FirstOrDefault(b => b.Name == boneName);
        }

        public EventData FindEvent(string eventName)
        {
            return Events.FirstOrDefault(e => e.Name == eventName);
        }

        public Animation FindAnimation(string animationName)
        {
            return Animations.FirstOrDefault(a => a.name == animationName);
        }

        /// <summary>The animation of that name, or a new placeholder of PlaceholderDuration kept in the data.</summary>
        internal Animation FindOrAddAnimation(string animationName)
        {
            var animation = FindAnimation(animationName);
            if (animation == null)
            {
                animation = new Animation(animationName, PlaceholderDuration);
                Animations.Add(animation);
            }
            return animation;
        }

        /// <summary>
        /// Reads a Spine skeleton JSON: "bones" (name, parent, x, y), "events" (name: int, float,
        /// string) and "animations" (name: timelines; the duration is the latest "time" in it, and
        /// its "events" list gives the events it fires).
        /// </summary>
        public static SkeletonData ReadJson(string name, string json)
        {
            var data = new SkeletonData { Name = name };
            JObject root;
            try
            {
                root = JObject.Parse(json);
            }
            catch (JsonException e)
            {
                UnityEngine.Debug.LogError("Spine: can't read skeleton " + name + ": " + e.Message);
                return data;
            }
            foreach (var bone in (root["bones"] as JArray ?? new JArray()).OfType<JObject>())
                data.Bones.Add(new BoneData((string)bone["name"], data.FindBone((string)bone["parent"]))
                {
                    X = (float?)bone["x"] ?? 0,
                    Y = (float?)bone["y"] ?? 0
                });
            foreach (var p in (root["events"] as JObject ?? new JObject()).Properties())
                data.Events.Add(new EventData(p.Name)
                {
                    Int = (int?)p.Value["int"] ?? 0,
                    Float = (float?)p.Value["float"] ?? 0,
                    String = (string)p.Value["string"]
                });
            foreach (var p in (root["animations"] as JObject ?? new JObject()).Properties())
            {
                float duration = p.Value.SelectTokens("$..time").Select(t => (float)t).DefaultIfEmpty(0).Max();
                var animation = new Animation(p.Name, duration);
                foreach (var key in (p.Value["events"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    string eventName = (string)key["name"];
                    var eventData = data.FindEvent(eventName);
                    if (eventData == null)
                    {
                        eventData = new EventData(eventName);
                        data.Events.Add(eventData);
                    }
                    var e = new Event((float?)key["time"] ?? 0, eventData);
                    e.Int = (int?)key["int"] ?? e.Int;
                    e.Float = (float?)key["float"] ?? e.Float;
                    e.String = (string)key["string"] ?? e.String;
                    animation.Events.Add(e);
                }
                data.Animations.Add(animation);
            }
            return data;
        }
    }

    public class Bone
    {
        public BoneData Data { get; private set; }
        public Skeleton Skeleton { get; private set; }
        public Bone Parent { get; private set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float WorldX { get; private set; }
        public float WorldY { get; private set; }

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            Data = data;
            Skeleton = skeleton;
            Parent = parent;
            X = data.X;
            Y = data.Y;
        }

        public void UpdateWorldTransform()
        {
            WorldX = (Parent == null ? 0 : Parent.WorldX) + X;
            WorldY = (Parent == null ? 0 : Parent.WorldY) + Y;
        }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; private set; }
        public List<Bone> Bones { get; private set; }
        /// <summary>Seconds the skeleton has been updated for.</summary>
        public float Time { get; set; }

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Bones = new List<Bone>();
            foreach (var boneData in data.Bones)
            {
                var parent = boneData.Parent == null ? null : Bones[data.Bones.IndexOf(boneData.Parent)];
                Bones.Add(new Bone(boneData, this, parent));
            }
        }

        public Bone FindBone(string boneName)
        {
            return Bones.FirstOrDefault(b => b.Data.Name == boneName);
        }

        public void Update(float delta)
        {
            Time += delta;
        }

        /// <summary>Bones come parents first, as in the data.</summary>
        public void UpdateWorldTransform()
        {
            foreach (var bone in Bones)
                bone.UpdateWorldTransform();
        }
    }
}
