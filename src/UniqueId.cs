/*
 * Holds the UID string that save handlers use as their key.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute {}

public class UniqueId : MonoBehaviour
{
	[UniqueIdentifierAttribute]
	public string UID;

    void Update()
    {
    }
}
