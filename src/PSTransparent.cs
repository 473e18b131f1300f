/*
 * Platform state that fades a platform to transparent and makes it passable. Enter disables the
 * collider at once, and FadeIn lerps the shader's _Fade value from the solid amount to the
 * transparent amount over the timer. Update then holds the transparent value and keeps the
 * collider off.
 */
using SYDEVEX;
using SYDEVEX.FiniteStateMachine;
using UnityEngine;

public class PSTransparent : PlatformState
{
    private Renderer mr;
    private Collider col;

    private Timer fadeTimer = new Timer(0.25f, true, Timer.WrapMode.STOP);

    MaterialPropertyBlock pb = new MaterialPropertyBlock();

    public PSTransparent(FSM parent, ObstacleConfig oc) : base(parent, oc)
    {
        mr = oc.GetComponent<Renderer>();
        col = oc.GetComponent<BoxCollider>();
    }

    public override void Enter()
    {
        fadeTimer.Start();

        if(col != null)
        {
            col.enabled = false;
        }
    }

    public override void Update()
    {
        // Reading the block first keeps any other per-renderer properties that are already set.
        mr.GetPropertyBlock(pb);
        pb.SetFloat(ShaderUniforms.fadeProperty, config.transparentFadeAmount);
        mr.SetPropertyBlock(pb);

        if (col != null)
        {
            col.enabled = false;
        }
    }

    public override bool FadeIn()
    {
        fadeTimer.Update();

        mr.GetPropertyBlock(pb);
        // Example: halfway through, with a solid amount of 1 and a transparent amount of 0.2, the
        // fade is 0.6.
        float targetFade = Mathf.Lerp(config.solidFadeAmount, config.transparentFadeAmount, fadeTimer.percentage);
        pb.SetFloat(ShaderUniforms.fadeProperty, targetFade);
        mr.SetPropertyBlock(pb);

        if (fadeTimer.percentage >= 1.0f)
        {
            return true;
        }

        return false;
    }
}
