/*
 * Balance data holding two arrays: usual actions and social actions.
 */
using UnityEngine;
using FullInspector;

public class NPCActionsData : BalanceObject
{
    public NPCAction[] UsualActions;
    public NPCSocialAction[] SocialActions;
}
