/*
 * Moves the object back and forth between two world points, distance apart and centred on its
 * start position. It follows a ping-pong timer shaped by moveCurve and spins the wheels to match
 * the ground covered.
 */
using UnityEngine;
using SYDEVEX;

public class MovingBlock : MonoBehaviour {

	[HideInInspector]
	public Vector3 A;
	[HideInInspector]
	public Vector3 B;
	
	public Transform block;
	public Transform wheels;

	public AnimationCurve moveCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public float distance = 5;
	public float wheelRadius = 0.1f;
	public Timer timer = new Timer(2, true, Timer.WrapMode.PINGPONG);

	void Start () {
		// The end points are fixed once here. They must be computed before movement, since the
		// transform itself moves afterwards.
		A = new Vector3(-distance/2,0,0);
		B = -A;
		A = transform.TransformPoint(A);
		B = transform.TransformPoint(B);

		timer.Start();
	}

    void Update() {
		timer.Update();

		//translate
		float percent = moveCurve.Evaluate(timer.percentage);
		transform.position = Vector3.Lerp(A, B, percent);

		//rotation
		float dist = distance * percent;
		// Rotation is the distance travelled divided by the radius, in degrees. Percent 0.5 with
		// distance 5 and radius 0.1 gives 25 radians, about 1432 degrees.
		float rotation = (dist / wheelRadius) * Mathf.Rad2Deg;
		wheels.localRotation = Quaternion.Euler(rotation, 0, 0);
	}

	void OnDrawGizmos() {
		Vector3 A = new Vector3(-distance/2,0,0);
		Vector3 B = -A;
		A = transform.TransformPoint(A);
		B = transform.TransformPoint(B);

		// In play mode the gizmo uses the points stored at Start, because the moving transform no
		// longer gives them.
		if(Application.isPlaying) {
			A = this.A;
			B = this.B;
		}


		MeshRenderer m = GetComponentInChildren<MeshRenderer>();
		float r = 0.3f;
		if(m != null) {
			r = m.bounds.extents.magnitude / 3;
		}

		Gizmos.DrawWireSphere(A, r);
		Gizmos.DrawWireSphere(B, r);
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(A, B);
	}
}
