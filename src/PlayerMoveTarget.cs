/*
 * Overrides the base click handler so that clicking this object does nothing.
 */
using BehaviourMachine;
using UnityEngine;

public class PlayerMoveTarget : BaseBehaviour
{


    protected override void OnClick(Vector3 pos)
    {
    }
}
