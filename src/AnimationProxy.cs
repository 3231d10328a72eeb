/*
 * Each frame, copies layer 0's current Animator state onto the Spine skeleton on the same object.
 * The skeleton animation whose name matches the state is played, with its time scale set to the
 * state's speed times its speed multiplier.
 */
using UnityEngine;
using Spine.Unity;

public class AnimationProxy : MonoBehaviour
{
    private Animator m_Animator;
    private SkeletonAnimation m_Skeleton;
    
    void Start()
    {
        m_Animator = GetComponent<Animator>();
        m_Skeleton = GetComponent<SkeletonAnimation>();
    }

    void Update()
    {
        int layer = 0;
        // Returns early during transitions, so the skeleton keeps its previous animation until the
        // blend ends.
        if (m_Animator.IsInTransition(layer)) return;
        foreach (Spine.Animation animation in m_Skeleton.skeleton.Data.Animations)
        {
            if (m_Animator.GetCurrentAnimatorStateInfo(layer).IsName(animation.name))
            {
                if (!animation.name.Equals(m_Skeleton.AnimationName))
                {
                    m_Skeleton.AnimationName = animation.name;
                }
                m_Skeleton.timeScale =
                    m_Animator.GetCurrentAnimatorStateInfo(layer).speed *
                    m_Animator.GetCurrentAnimatorStateInfo(layer).speedMultiplier;
            }
        }
    }
}
