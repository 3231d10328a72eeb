// Stand-in for the Spine runtime's data and skeleton types (namespace Spine): no skeleton data
// exists here, so SkeletonData holds only the placeholder animations played on it, Skeleton and
// its data have no bones, and Animation is a name and a duration (no timelines, no events);
// Event and EventData are the shapes an event handler takes.
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class BoneData
    {
    }

    public class EventData
    {
        public string Name { get; }
    }

    public class Event
    {
        public EventData Data { get; }
        public int Int { get; }
    }

    public class Animation
    {
        public string name;
        public float Duration { get; set; }

        public Animation(string name, float duration)
        {
            this.name = name;
            Duration = duration;
        }

        /// <summary>Poses are not kept and a placeholder animation fires no events: nothing to apply.</summary>
        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events)
        {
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

        public List<Animation> Animations { get; private set; }

        public SkeletonData()
        {
            Animations = new List<Animation>();
        }

        /// <summary>No bones: null.</summary>
        public BoneData FindBone(string boneName)
        {
            return null;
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
    }

    public class Bone
    {
    }

    public class Skeleton
    {
        public SkeletonData Data { get; private set; }

        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        /// <summary>No bones: null.</summary>
        public Bone FindBone(string boneName)
        {
            return null;
        }

        /// <summary>No poses are kept: nothing to advance.</summary>
        public void Update(float delta)
        {
        }

        /// <summary>No bones: nothing to place.</summary>
        public void UpdateWorldTransform()
        {
        }
    }
}
