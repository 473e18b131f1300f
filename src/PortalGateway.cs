/*
 * One end of a portal. When a Player-layer collider enters an active gateway, the other end's
 * gateway and mesh collider are disabled and the ball's speed and local height are recorded. A
 * one-second timer then runs, during which the ball is hidden, kinematic and moved from this end
 * toward the other. When the timer finishes, the ball reappears at the other end, moving along
 * that end's forward at its entry speed. Leaving a gateway's trigger reactivates that gateway.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDEVEX;

public class PortalGateway : MonoBehaviour
{
    public GameObject otherPortal;
    [HideInInspector]
    public PortalGateway exit;

    public List<ParticleSystem> exitParticles;

    Rigidbody ballObject;
    Vector3 newVelocity;
    Vector3 newPosition;
    [HideInInspector]
    public MeshCollider mcol;
    [HideInInspector]
    public bool active = true;
    Timer teleportTimer = new Timer(1, false, Timer.WrapMode.STOP);
    
    void Start()
    {
        mcol = GetComponentInChildren<MeshCollider>();
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer != LayerMask.NameToLayer("Player")) {
            return;
        }

        if(!active) {
            return;
        }
        
        // Deactivating the far end stops the ball from being sent straight back when it appears
        // there. OnTriggerExit on that end turns it on again.
        exit.active = false;
        exit.mcol.enabled = false;
        teleportTimer.Start();
        teleportTimer.onFinish = Teleport;


        ballObject = other.GetComponent<Rigidbody>();

        Vector3 localVelocity = transform.InverseTransformVector(ballObject.velocity);
        Vector3 localPosition = transform.InverseTransformPoint(ballObject.position);
        // Only the local height is kept. A ball entering 0.2 above the centre leaves 0.2 above the
        // exit's centre, centred on the other axes.
        localPosition = new Vector3(0, localPosition.y, 0);
        
        // The entry direction is discarded and only the speed is carried over.
        newVelocity = exit.transform.forward * localVelocity.magnitude;
        newPosition = exit.transform.TransformPoint(localPosition);
    }

    void Update() {
        teleportTimer.Update();

        if(teleportTimer.running) {
            ballObject.isKinematic = true;
            ballObject.gameObject.SetActive(false);
            ballObject.transform.position = Vector3.Lerp(transform.position, exit.transform.position, teleportTimer.percentage);
        }
    }

    void Teleport() {
        ballObject.isKinematic = false;
        ballObject.gameObject.SetActive(true);
        ballObject.position = newPosition;
        ballObject.velocity = newVelocity;
        TriggerEffects();
    }

    void TriggerEffects() {
		for (int i = 0; i < exit.exitParticles.Count; i++)
		{
			exit.exitParticles[i].Play();
		}
	}

    void OnTriggerExit(Collider other) {
        if(other.gameObject.layer != LayerMask.NameToLayer("Player")) {
            return;
        }
        active = true;
        mcol.enabled = true;
    }

    void OnValidate() {
        if(otherPortal != null) {
            // Pairing is written to both gateways. If the chosen object has no gateway, the
            // reference is cleared.
            exit = otherPortal.GetComponentInChildren<PortalGateway>();
            if(exit != null) {
                exit.otherPortal = gameObject;
            }
            else {
                otherPortal = null;
            }
        }
    }
}
