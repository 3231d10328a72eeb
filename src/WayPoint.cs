/*
 * Marks a scene position with an optional Npc holder, drawn in the editor as a 0.2-radius wire
 * sphere in its colour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WayPoint : MonoBehaviour
{
    [HideInInspector]
    public Npc Holder = null;

    public Color Color = Color.magenta;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color;
        Gizmos.DrawWireSphere(transform.position, 0.2f);
    }
}
