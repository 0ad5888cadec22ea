/*
 * Moves an enemy while it is underground. Enabling stores the motor's speed and zeroes it, and
 * disabling restores it. Each frame steers along world forward at or below ground level, or along
 * its own facing above it.
 */
using System;
using UnityEngine;

public class UndergroundMoveController : MonoBehaviour
{
    public MovementMotor motor;
    public Health health;
	
	private UndergroundAI ai;
	private float originalSpeed;
	
	
	// Use this for initialization
	void OnEnable ()
	{
		this.ai = transform.parent.GetComponentInChildren<UndergroundAI>();
		
		this.originalSpeed = motor.speed;
		motor.speed = 0;
	}
	
	void OnDisable ()
	{
		this.motor.speed = this.originalSpeed;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    this.motor.movementDirection = this.motor.cachedTransform.position.y <= 0 ? Vector3.forward : this.motor.cachedTransform.forward;
		
		// Direction cannot be greater than 1
		if (this.motor.movementDirection.sqrMagnitude > 1)
			this.motor.movementDirection.Normalize();
	}
	
	void OnTeleportFinished ()
	{
		// Ends invincibility and tells the UndergroundAI found under the parent that it lost
		// track.
		this.health.Invincible = false;
		this.ai.LostTrack();
	}
}
