using UnityEngine;

/// <summary>
/// Holds no state or behaviour; it only needs to exist as a scene component.
/// </summary>
public class SocialController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
