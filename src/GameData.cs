/*
 * An empty ScriptableObject type with no fields or behaviour.
 */
using UnityEngine;
using FullInspector;

public class GameData : ScriptableObject
{
}
