using UnityEngine;

/// <summary>
/// The golf ball. Shots are given by the input scripts, which set MOVING; once the ball comes to
/// rest it goes back to IDLE and tells the GolfyGameManager.
/// </summary>
public class Player : MonoBehaviour {

	public enum State {
		IDLE,
		MOVING
	}

	public Rigidbody rb;
	public GameObject arrow;
	public Renderer arrowRenderer;
	public State currentState;
	public Vector3 previousPos;

	// The ball counts as stopped once its speed stays below stopVelocity for stopTime seconds,
	// so the frame before a shot's impulse and the top of a jump don't end the move.
	const float stopVelocity = 0.05f;
	const float stopTime = 0.2f;

	private Vector3 startPos;
	private float stillTime;

	void Awake() {
		startPos = rb.transform.position;
		previousPos = startPos;
	}

	void FixedUpdate() {
		if(currentState != State.MOVING) {
			stillTime = 0;
			return;
		}

		// Held by a cannon
		if(rb.isKinematic) {
			stillTime = 0;
			return;
		}

		if(rb.velocity.magnitude < stopVelocity) {
			stillTime += Time.fixedDeltaTime;
		}
		else {
			stillTime = 0;
		}

		if(stillTime >= stopTime) {
			Stop();
			FindObjectOfType<GolfyGameManager>().OnBallStopped();
		}
	}

	public void Restart() {
		rb.transform.position = startPos;
		previousPos = startPos;
		Stop();
	}

	public void RedoLast() {
		rb.transform.position = previousPos;
		Stop();
	}

	void Stop() {
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		currentState = State.IDLE;
		stillTime = 0;
	}
}
