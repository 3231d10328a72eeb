using UnityEngine;

public class ActionsList : MonoBehaviour
{
    /// <summary>
    /// Filled in the Inspector; nothing here changes it at run time.
    /// </summary>
    public PlayerAction[] Actions;

    // Update is called once per frame
    void Update()
    {
        
    }
}
