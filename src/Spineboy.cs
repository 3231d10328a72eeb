/*
 * At start, queues a non-looping jump after a 2-second delay and then a looping run on track 0,
 * and logs animation events and track ends.
 */
using UnityEngine;

public class Spineboy : MonoBehaviour {
    SkeletonAnimation skeletonAnimation;

    public void Start () {
        skeletonAnimation = GetComponent<SkeletonAnimation>();

        skeletonAnimation.state.Event += Event;
        skeletonAnimation.state.End += delegate (Spine.AnimationState state, int trackIndex) {
            Debug.Log("start: " + state.GetCurrent(trackIndex));
        };

        skeletonAnimation.state.AddAnimation(0, "jump", false, 2f);
        skeletonAnimation.state.AddAnimation(0, "run", true, 0f);
    }

    public void Event (Spine.AnimationState state, int trackIndex, Spine.Event e) {
        Debug.Log(trackIndex + " " + state.GetCurrent(trackIndex) + ": event " + e + ", " + e.Int);
    }

    public void OnMouseDown () {
        // A click replaces track 0 with jump and queues run to follow it; OnMouseDown needs a
        // collider.
        skeletonAnimation.state.SetAnimation(0, "jump", false);
        skeletonAnimation.state.AddAnimation(0, "run", true, 0);
    }
}
