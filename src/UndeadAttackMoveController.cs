/*
 * Fires one projectile half a second after enable, then after attackTime seconds tells BossAI it
 * lost track. The BossAI is looked up from the parent on every enable, which replaces any value
 * set in the Inspector.
 */
using UnityEngine;

public class UndeadAttackMoveController : MonoBehaviour {
	public MovementMotor motor;
	public BossAI ai;
	public GameObject prefab;
	public Transform spawnPoint;
	public float attackTime;
	public float coneAngle = 1.5f; // degrees
	
	float enableTime;
	bool hasFired;
	
	void OnEnable () {
		ai = transform.parent.GetComponentInChildren<BossAI>();
		motor.movementDirection = Vector3.zero;
		hasFired = false;
		enableTime = Time.time;
	}
	
	void Update () {
		if(Time.time - enableTime > 0.5f && !hasFired)
			Fire();
		
		if(Time.time - enableTime > attackTime)
			ai.LostTrack();
	}
	
	void Fire () {
		// Random pitch and yaw, each within ±coneAngle degrees, spread the shot around
		// spawnPoint's facing.
		Quaternion coneRotation = Quaternion.Euler(Random.Range(-coneAngle, coneAngle), 
		                                Random.Range(-coneAngle, coneAngle), 
		                                0);
		Spawner.Spawn(prefab, spawnPoint.position, spawnPoint.rotation * coneRotation);
		hasFired = true;
	}
}
