/*
 * On each enable, turns on the robot's force field for the shieldDuration in RobotAI's current
 * parameters. IsShieldActive reports whether the field component is enabled, and Disable hands
 * shutdown to the field.
 */
using UnityEngine;

public class RobotShieldMoveController : MonoBehaviour {
	public MovementMotor motor;
	public ForceField forceField;
	private RobotAI ai;

	public bool IsShieldActive
	{
		get { return forceField.enabled; }
	}

	void Awake () 
	{
		ai = transform.parent.GetComponentInChildren<RobotAI>();
	}
	
	void OnEnable () 
	{
		forceField.Configure(ai.CurrentParameters.shieldDuration);
		forceField.enabled = true;
	}

	public void Disable()
	{
		forceField.DisableShield();
	}
}
