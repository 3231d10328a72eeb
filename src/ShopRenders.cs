/*
 * Deactivates its own game object on the third Update call after it is enabled for the first time.
 */
using UnityEngine;

public class ShopRenders : MonoBehaviour
{
    int m_Count = 3;

    void Start()
    { }

    void Update()
    {
        // The pre-decrement counts 3→2→1→0, so the object turns off on the third frame.
        if (--m_Count == 0)
            gameObject.SetActive(false);
    }
}
