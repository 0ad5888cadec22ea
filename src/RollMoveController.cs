/*
 * Sets the motor rolling forward on enable, and each frame caps its direction at unit length while
 * leaving shorter vectors unchanged.
 */
using UnityEngine;

public class RollMoveController : MonoBehaviour {
	public MovementMotor motor;
	
	void OnEnable () {
		motor.movementDirection = Vector3.forward;
	}
	
	void Update () {
		if(motor.movementDirection.sqrMagnitude > 1)
			motor.movementDirection.Normalize();
	}
}
