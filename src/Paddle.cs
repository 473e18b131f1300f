/*
 * Drives the paddle's hinge-joint motor at rpm converted to degrees per second. When rotating is
 * off, the paddle body is kinematic and the motor is disabled.
 */
using UnityEngine;
using SYDEVEX;

public class Paddle : MonoBehaviour
{
	public bool collidesWithWalls;
	public bool rotating = true;
	public float rpm = 10;
	public Rigidbody paddleObject;

	HingeJoint joint;
    
    void Start()
    {
		if(rotating) {
			paddleObject.isKinematic = false;
		}
		else {
			paddleObject.isKinematic = true;
		}

		if(collidesWithWalls) {
			paddleObject.detectCollisions = true;
		}

		joint = paddleObject.GetComponent<HingeJoint>();
    }

	void Update() {
		// For example, 10 rpm gives 60 degrees per second.
		float velocity = (rpm/60) * 360; 
		JointMotor m = joint.motor;
		m.targetVelocity = velocity;
		joint.motor = m;

		if(rotating) {
			joint.useMotor = true;
		}
		else {
			joint.useMotor = false;
		}
	}
}
