/*
 * A shared empty base type for balance assets, built on BaseScriptableObject.
 */
using FullInspector;
using UnityEngine;

public class BalanceObject : BaseScriptableObject {}
