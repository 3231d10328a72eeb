/*
 * On start, sets track 1 to "empty" and queues a non-looping "gungrab" to follow after delay 2.
 */
using UnityEngine;

public class Raptor : MonoBehaviour
{
    public void Start ()
    {
        SkeletonAnimation animation = GetComponent<SkeletonAnimation>();
        animation.state.SetAnimation(1, "empty", false);
        animation.state.AddAnimation(1, "gungrab", false, 2);
    }
}
