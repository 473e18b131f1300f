/*
 * Base for platform FSM states, giving each one the ObstacleConfig of the platform it drives.
 */
using UnityEngine;
using SYDEVEX.FiniteStateMachine;

public class PlatformState : FSMState
{
    protected ObstacleConfig config;

    public PlatformState(FSM parent, ObstacleConfig oc) : base(parent)
    {
        config = oc;
    }
}
