/*
 * Two PlatformState states. PSFlat marks the platform safe and, in FadeIn, blends the PathMesh
 * blend weight from 1 to 0 over 0.05 seconds, then holds it at 0. PSSolid enables the collider
 * and, in FadeIn, fades the shader fade value from transparentFadeAmount to solidFadeAmount over
 * 0.25 seconds; both FadeIn methods return true once their timer completes.
 */
using UnityEngine;
using SYDEVEX;
using SYDEVEX.FiniteStateMachine;

public class PSFlat : PlatformState {
    private PathMesh pm;
    private Timer fadeTimer = new Timer(0.05f, true, Timer.WrapMode.STOP);

    public PSFlat(FSM parent, ObstacleConfig oc) : base(parent, oc) {
        pm = oc.GetComponent<PathMesh>();
    }

    public override void Enter() {
        config.isSafe = true;
        fadeTimer.Start();
    }

    public override void Update() {
        if (pm != null) pm.blendWeight = 0f;
    }

    public override bool FadeIn() {
        fadeTimer.Update();

        if (pm != null) pm.blendWeight = 1f- fadeTimer.percentage;

        if (fadeTimer.percentage >= 1f)
            return true;

        return false;

    }
}

public class PSSolid : PlatformState {
    Renderer mr;
    Collider col;
    Timer fadeTimer = new Timer(0.25f, true, Timer.WrapMode.STOP);
    MaterialPropertyBlock pb = new MaterialPropertyBlock();

    public PSSolid(FSM parent, ObstacleConfig oc) : base(parent, oc) {
        mr = oc.GetComponent<Renderer>();
        col = oc.GetComponent<BoxCollider>();
    }

    public override void Enter() {
        fadeTimer.Start();
        if (col != null) col.enabled = true;
    }

    public override void Update() {
        mr.GetPropertyBlock(pb);
        // Holds the fully solid fade value each frame and keeps the collider enabled.
        pb.SetFloat(ShaderUniforms.fadeProperty, config.solidFadeAmount);
        mr.SetPropertyBlock(pb);
        if (col != null) col.enabled = true;
    }

    public override bool FadeIn() {
        fadeTimer.Update();
        mr.GetPropertyBlock(pb);
        float fade = Mathf.Lerp(config.transparentFadeAmount, config.solidFadeAmount, fadeTimer.percentage);
        pb.SetFloat(ShaderUniforms.fadeProperty, fade);
        mr.SetPropertyBlock(pb);
        if (fadeTimer.percentage >= 1f)
            return true;
        return false;
    }
}
