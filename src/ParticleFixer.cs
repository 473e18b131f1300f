/*
 * Plays, stops or stops and clears the attached ParticleSystem, doing nothing when the object has
 * none, in which case Start also disables the component.
 */
using UnityEngine;

public class ParticleFixer : MonoBehaviour {
    private ParticleSystem ps;

    private void Start() {
        ps = GetComponent<ParticleSystem>();
        if (ps == null)
            enabled = false;
    }

    public void StartParticles() {
        if (ps != null) {
            ps.Play();
        }
    }

    public void StopParticles() {
        if (ps != null)
            ps.Stop(true);
    }

    public void StopParticlesInstant() {
        if (ps != null)
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }
}
