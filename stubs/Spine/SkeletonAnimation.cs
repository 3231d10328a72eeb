// Stand-in for the Spine Unity runtime's components (global namespace, as the scripts use them):
// SkeletonDataAsset (no skeleton JSON exists: empty data whose animations are placeholders),
// SkeletonRenderer (builds the Skeleton when it wakes; draws nothing), SkeletonAnimation (plays an
// AnimationState, advanced in its own Update by the scaled frame time times timeScale) and
// SkeletonUtilityBone. Spine.Unity holds ISkeletonComponent, for the namespace a using names.
using System;
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public interface ISkeletonComponent
    {
    }
}

public class SkeletonDataAsset : ScriptableObject
{
    [NonSerialized] SkeletonData m_SkeletonData;

    public SkeletonData GetSkeletonData(bool quiet)
    {
        if (m_SkeletonData == null)
            m_SkeletonData = new SkeletonData();
        return m_SkeletonData;
    }
}

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;

    [NonSerialized] public Skeleton skeleton;
    [NonSerialized] public bool valid;

    public virtual void Awake()
    {
        Reset();
    }

    /// <summary>Builds the skeleton anew from skeletonDataAsset.</summary>
    public virtual void Reset()
    {
        var data = skeletonDataAsset == null ? new SkeletonData() : skeletonDataAsset.GetSkeletonData(false);
        skeleton = new Skeleton(data);
        skeleton.UpdateWorldTransform();
        valid = true;
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    public float timeScale = 1;
    public bool loop;
    [SerializeField] string _animationName;

    [NonSerialized] public Spine.AnimationState state;

    /// <summary>The animation on track 0; setting it plays it (with loop), an empty name clears the track.</summary>
    public string AnimationName
    {
        get
        {
            if (!valid)
                return _animationName;
            var entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.name;
        }
        set
        {
            if (_animationName == value)
                return;
            _animationName = value;
            if (!valid)
                return;
            if (string.IsNullOrEmpty(value))
                state.ClearTrack(0);
            else
                state.SetAnimation(0, value, loop);
        }
    }

    /// <summary>Builds the skeleton and a new AnimationState (earlier event handlers are dropped).</summary>
    public override void Reset()
    {
        base.Reset();
        state = new Spine.AnimationState(skeleton.Data);
        if (!string.IsNullOrEmpty(_animationName))
            state.SetAnimation(0, _animationName, loop);
    }

    void Update()
    {
        if (!valid)
            return;
        float delta = Time.deltaTime * timeScale;
        skeleton.Update(delta);
        state.Update(delta);
        skeleton.UpdateWorldTransform();
    }
}

public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
