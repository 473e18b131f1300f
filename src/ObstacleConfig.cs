/*
 * Drives one obstacle's look through two state machines and a fade-out timer. Awake registers the
 * solid and transparent states and starts in solid. For spiked obstacles it also registers spiked
 * and flat states and starts in spiked. Update advances both machines, then writes opacity into
 * the renderer's property block. Switch and OnTick each toggle within one of these pairs.
 */
using UnityEngine;
using SYDEVEX.FiniteStateMachine;

public class ObstacleConfig : MonoBehaviour
{
    public ObstacleType obstacleType;
    [Range(0f, 1f)]
    public float solidFadeAmount;
    [Range(0f, 1f)]
    public float transparentFadeAmount;
    [HideInInspector]
    public bool isSafe;
    /// <summary>
    /// Shared by Update, SetColor and Kill; values are read back from the renderer before each
    /// change so that earlier settings, such as the color, are kept.
    /// </summary>
    MaterialPropertyBlock pb;
    public FSM fsm = new FSM();
    public FSM spikeFsm = new FSM();

    /// <summary>
    /// Kill starts a single 0.2 second run, and on finish it hides the parent object.
    /// </summary>
    SYDEVEX.Timer destroyTimer = new SYDEVEX.Timer(0.2f, false, SYDEVEX.Timer.WrapMode.STOP);

    void Awake()
    {
        pb = new MaterialPropertyBlock();
        fsm.AddState(new PSSolid(fsm, this));
        fsm.AddState(new PSTransparent(fsm, this));
        fsm.SetState(typeof(PSSolid));
        if (obstacleType == ObstacleType.Spiked)
        {
            spikeFsm.AddState(new PSSpiked(spikeFsm, this));
            spikeFsm.AddState(new PSFlat(spikeFsm, this));
            spikeFsm.SetState(typeof(PSSpiked));
        }
        destroyTimer.onFinish = OnKillEnded;
    }

    void Update()
    {
        fsm.Update();
        if (obstacleType == ObstacleType.Spiked)
            spikeFsm.Update();

        Renderer r = GetComponent<Renderer>();
        destroyTimer.Update();
        r.GetPropertyBlock(pb);
        if (destroyTimer.running == true)
        {
            // Opacity is one minus the timer's progress, so the obstacle fades as the kill timer
            // advances.
            float t = 1f - destroyTimer.percentage;
            pb.SetFloat(ShaderUniforms.opacityProperty, t);
        }
        else
        {
            pb.SetFloat(ShaderUniforms.opacityProperty, 1f);
        }
        r.SetPropertyBlock(pb);
    }

    public void Switch()
    {
        // Safe obstacles stay in their current state.
        if (obstacleType == ObstacleType.Safe)
            return;
        if (fsm.CurrentState is PSSolid)
        {
            fsm.RequestTransition(typeof(PSTransparent));
        }
        else
        {
            fsm.RequestTransition(typeof(PSSolid));
        }
    }

    /// <summary>
    /// The spiked and flat states are registered only when Awake sees a Spiked obstacle.
    /// </summary>
    public void OnTick()
    {
        if (spikeFsm.CurrentState is PSSpiked)
        {
            spikeFsm.RequestTransition(typeof(PSFlat));
        }
        else
        {
            spikeFsm.RequestTransition(typeof(PSSpiked));
        }
    }

    public void SetColor(Color c)
    {
        Renderer r = GetComponent<Renderer>();
        r.GetPropertyBlock(pb);
        pb.SetColor(ShaderUniforms.colorProperty, c);
        r.SetPropertyBlock(pb);
    }

    /// <summary>
    /// Sets the solid or transparent machine directly, unlike Switch, which requests a transition.
    /// </summary>
    public void SetState(System.Type stateType)
    {
        fsm.SetState(stateType);
    }

    public void Kill()
    {
        destroyTimer.Start();
        Renderer r = GetComponent<Renderer>();
        r.GetPropertyBlock(pb);
    }

    void OnKillEnded()
    {
        // Deactivates the parent rather than this object.
        transform.parent.gameObject.SetActive(false);
    }
}
