/*
 * Platform state that morphs a platform into its spiked shape. Enter starts a short timer, and
 * FadeIn ramps the PathMesh blend weight with it. Once the timer is full, FadeIn clears
 * config.isSafe, so Player's spiked branch becomes fatal.
 */
using SYDEVEX;
using SYDEVEX.FiniteStateMachine;
using UnityEngine;

public class PSSpiked : PlatformState
{
    private PathMesh pm;

    private Timer fadeTimer = new Timer(0.05f, true, Timer.WrapMode.STOP);

    public PSSpiked(FSM parent, ObstacleConfig oc) : base(parent, oc)
    {
        pm = oc.GetComponent<PathMesh>();
    }

    public override void Enter()
    {
        fadeTimer.Start();
    }

    public override void Update()
    {
        if(pm != null){
            // After the fade, Update holds the blend at full.
            pm.blendWeight = 1.0f;
        }
    }

    public override bool FadeIn()
    {
        fadeTimer.Update();

        if (pm != null)
        {
            pm.blendWeight = fadeTimer.percentage;
        }

        if(fadeTimer.percentage >= 1.0f)
        {
            config.isSafe = false;
            return true;
        }

        return false;
    }
}
