/*
 * Captures a body on the Player layer that enters the trigger and holds it kinematic and still at
 * shootPos while the first timer runs. When that timer finishes, the effects play. When the second
 * timer, set 0.1 seconds longer, finishes, the body is launched with an impulse and released. Only
 * one body is held at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDEVEX;

public class Cannon : MonoBehaviour {

	public float angle;
	public float force = 3;
	public Transform shootPos;

	Rigidbody captured;
	public List<ParticleSystem> triggeredParticles;
	public Timer timer = new Timer(0.5f, false, Timer.WrapMode.STOP);
	public Timer timerDelay = new Timer(0.6f, false, Timer.WrapMode.STOP);
	Animator anim;

	void Start () {
		timer.onFinish = PlayEffects;
		// With timer length 0.5 the launch comes at 0.6 seconds, just after the hold ends.
		timerDelay.length = timer.length + 0.1f;
		timerDelay.onFinish = OnShoot;
		anim = GetComponentInChildren<Animator>();
		
	}

	void Update() {
		timer.Update();
		timerDelay.Update();
		
		if(timer.running) {
			captured.isKinematic = true;
			captured.position = shootPos.position;
			captured.velocity = Vector3.zero;
			captured.angularVelocity = Vector3.zero;
		}
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer != LayerMask.NameToLayer("Player")) {
			return;
		}

		if(captured == null) {
			captured = other.attachedRigidbody;
			timer.Start();
			timerDelay.Start();
		}
	}

	void OnShoot() {
		captured.isKinematic = false;
		// Local forward is tilted by angle about X and then taken into world space. The impulse
		// goes along its negation.
		Quaternion q = Quaternion.Euler(angle,0,0);
		Vector3 dirVector = q * Vector3.forward;
		dirVector = transform.TransformDirection(dirVector);
		captured.AddForce(-dirVector * force, ForceMode.Impulse);
		captured = null;
		PlayEffects();
	}

	void PlayEffects() {
		for (int i = 0; i < triggeredParticles.Count; i++)
		{
			triggeredParticles[i].Play();
		}
		anim.SetTrigger("shoot");
	}
}
