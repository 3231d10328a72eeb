/*
 * Poses the skeleton each frame, in edit mode too, at time fill of the chosen animation, so the
 * animation works as a gauge.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SkeletonRenderer))]
public class SpineGauge : MonoBehaviour {
    [Range(0, 1)]
    public float fill;

    [SpineAnimation]
    public string fillAnimationName;
    Spine.Animation fillAnimation;

    SkeletonRenderer skeletonRenderer;

    void Start () {
        skeletonRenderer = GetComponent<SkeletonRenderer>();
    }

    void Update () {
        var skeleton = skeletonRenderer.skeleton;
        if (skeleton == null) return;

        // Looked up once and cached; while the name isn't found, the frame is skipped and the
        // lookup is tried again.
        if (fillAnimation == null) {
            fillAnimation = skeleton.Data.FindAnimation(fillAnimationName);
            if (fillAnimation == null) return;
        }
        fillAnimation.Apply(skeleton, 0, fill, false, null);

        skeleton.Update(Time.deltaTime);
        skeleton.UpdateWorldTransform();
    }
}
