/*
 * Launches player balls upward. Start collects each Player's rigidbody. Whenever the timer is idle
 * and anything overlaps the pad's box, Update starts a one-second timer. When it finishes, any
 * collected ball still overlapping receives an impulse along the pad's up axis.
 */
using System.Collections.Generic;
using UnityEngine;
using SYDEVEX;

public class JumpPad : MonoBehaviour {

	public float jumpForce = 1;
	public Timer timer = new Timer(1, false, Timer.WrapMode.STOP);

	List<Rigidbody> balls = new List<Rigidbody>();

	void Start () {
		timer.Stop();
		timer.onFinish = OnJump;
		Player[] p = FindObjectsOfType<Player>();

		for (int i = 0; i < p.Length; i++)
		{
			balls.Add(p[i].GetComponentInChildren<Rigidbody>());
		}
	}

	void Update() {
		timer.Update();
		if(!timer.running) {
			BoxCollider b = GetComponent<BoxCollider>();
			// The box is centred on the transform position and uses the collider's world-space
			// half size. Any collider counts, not only balls.
			if(Physics.CheckBox(transform.position, b.bounds.extents, transform.rotation)) {
				timer.Start();
			}
		}
	}

	void OnDrawGizmos() {
		BoxCollider b = GetComponent<BoxCollider>();
		Gizmos.color = new Color(1, 0, 0, 0.3f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, b.size);
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(Vector3.zero, Vector3.up * 0.3f);
		Gizmos.matrix = Matrix4x4.identity;
	}

	void OnJump() {
		BoxCollider b = GetComponent<BoxCollider>();
		Collider[] cols = Physics.OverlapBox(transform.position, b.bounds.extents, transform.rotation);
		for (int i = 0; i < balls.Count; i++)
		{
			for (int j = 0; j < cols.Length; j++)
			{
				// Each ball is matched by its own Collider against the overlap results.
				if(balls[i].GetComponent<Collider>() == cols[j]) {
					balls[i].AddForce(transform.up * jumpForce, ForceMode.Impulse);
				}
			}
		}
	}
}
