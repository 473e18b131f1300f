/*
 * Makes a renderer's _VertexFactor spike on each player hit. OnEnable subscribes to Player.onTick,
 * OnTick restarts the timer, and Update maps the timer through pulseCurve from pulseValue back
 * toward idleValue.
 */
using UnityEngine;
using SYDEVEX;
using HoloHop;

public class Pulse : MonoBehaviour
{
    private Timer pulseTimer;

    public float pulseDuration = 0.3f;

    public MaterialPropertyBlock mpb;

    public AnimationCurve pulseCurve;

    public float pulseValue = 5.0f;
    public float idleValue = 2.0f;

    public void OnTick()
    {
        pulseTimer.Start();
    }

    void Start()
    {
        mpb = new MaterialPropertyBlock();
    }

    void OnEnable()
    {
        // The timer is created only once, so changing pulseDuration after the first enable has no
        // effect.
        if (pulseTimer == null)
        {
            pulseTimer = new Timer(pulseDuration, true, Timer.WrapMode.STOP);
        }

        GameManager.Instance.player.onTick += OnTick;
    }

    void OnDisable()
    {
        HoloHop.Player player = GameManager.Instance.player;
        if (player != null)
        {
            player.onTick -= OnTick;
        }
    }

    void Update()
    {
        pulseTimer.Update();

        GetComponent<Renderer>().GetPropertyBlock(mpb);
        float targetValue = pulseCurve.Evaluate(pulseTimer.percentage);
        // Example: with a curve rising from 0 to 1, the value runs from 5 at the hit to 2 at the
        // end.
        mpb.SetFloat("_VertexFactor", Mathf.Lerp(pulseValue, idleValue, targetValue));
        GetComponent<Renderer>().SetPropertyBlock(mpb);
    }
}
