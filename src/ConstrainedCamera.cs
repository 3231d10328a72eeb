/*
 * Each frame after updates, eases this transform toward the target's position plus offset, clamped
 * per axis into the min–max box; smoothing times deltaTime sets how much of the gap closes per
 * frame.
 */
using UnityEngine;

public class ConstrainedCamera : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public Vector3 min;
    public Vector3 max;

    public float smoothing = 5f;

    void Start ()
    {

    }

    void LateUpdate ()
    {
        Vector3 newPos = target.position + offset;
        newPos.x = Mathf.Clamp( newPos.x, min.x, max.x );
        newPos.y = Mathf.Clamp( newPos.y, min.y, max.y );
        newPos.z = Mathf.Clamp( newPos.z, min.z, max.z );

        transform.position = Vector3.Lerp( transform.position, newPos, smoothing * Time.deltaTime );
    }
}
