using UnityEngine;

public class WayPointsController : MonoBehaviour
{
    /// <summary>
    /// Set only in Start, so it stays null when read before this object starts.
    /// </summary>
    public static WayPointsController instance { get; private set; }

    public WayPoint JobWayPoint;

    // Use this for initialization
    void Start()
    {
        // A later instance overwrites this, so only one per scene is kept.
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
