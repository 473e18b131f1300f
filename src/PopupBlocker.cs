/*
 * Cycles a block between its start position and a point one collider height below: it holds up for
 * upTime, slides down over transitionTime, holds down for downTime, slides up and repeats. Each
 * hold timer's finish starts the transfer timer and sets which callback that timer's finish calls,
 * so the three timers pass control around a loop. Dust plays only while the block slides.
 */
using UnityEngine;
using SYDEVEX;

public class PopupBlocker : MonoBehaviour {

	public float startDelay;
	public float transitionTime = 0.35f;
	Vector3 A;
	Vector3 B;

	public AnimationCurve transitionCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	bool direction;

	public float upTime = 1.5f;
	public float downTime = 1.5f;
	Timer upTimer = new Timer(1.0f, false, Timer.WrapMode.STOP);
	Timer downTimer = new Timer(1.0f, false, Timer.WrapMode.STOP);
	Timer transferTimer = new Timer(1.0f, false, Timer.WrapMode.STOP);

	public ParticleSystem dustParticles;
	
	void Start () {
		A = transform.position;
		B = transform.position;
		// Twice the world half-height drops the block by its full collider height.
		B.y -= GetComponent<BoxCollider>().bounds.extents.y * 2;

		upTimer.length = upTime;
		downTimer.length = downTime;
		transferTimer.length = transitionTime;
		upTimer.onFinish = OnGoingDown;
		downTimer.onFinish = OnGoingUp;

		upTimer.Start();
		// Lowering elapsed after Start lengthens only the first up hold. A delay of 0.5 with
		// upTime 1.5 gives a first hold of 2 seconds.
		upTimer.elapsed -= startDelay;
	}

	void Update() {
		upTimer.Update();
		downTimer.Update();
		transferTimer.Update();

		if(transferTimer.running) {
			if(direction) {
				transform.position = Vector3.LerpUnclamped(A, B, transitionCurve.Evaluate(transferTimer.percentage));
			}
			else {
				transform.position = Vector3.LerpUnclamped(B, A, transitionCurve.Evaluate(transferTimer.percentage));
			}
		}

		// The hold positions are set after the slide, so they take precedence in any frame where
		// both timers run.
		if(upTimer.running) {
			transform.position = A;
		}

		if(downTimer.running) {
			transform.position = B;
		}
	}
	
	void OnDown() {
		downTimer.Start();
		dustParticles.Stop();
	}
	void OnUp() {
		upTimer.Start();
		dustParticles.Stop();
	}
	void OnGoingDown() {
		direction = true;
		transferTimer.Start();
		transferTimer.onFinish = OnDown;
		dustParticles.Play();
	}
	void OnGoingUp() {
		direction = false;
		transferTimer.Start();
		transferTimer.onFinish = OnUp;
		dustParticles.Play();
	}
}
