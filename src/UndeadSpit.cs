/*
 * An acid spit that flies along world z at speed and spins by movementRotation each physics step.
 * Hitting Ice ends it, and hitting the Castle deals damageOnCastle first. Every ending goes
 * through SpitCollision, which places spitImpact and destroys the spit.
 */
using UnityEngine;

public class UndeadSpit : MonoBehaviour {

	UndeadAI ai;
	[HideInInspector]
	public Vector3 movementDirection;
	public Vector3 movementRotation;
	public GameObject spitImpact;
	public float damageOnCastle;
	public float speed;

	void OnEnable () {
		movementDirection = Vector3.forward;
	}
	
	void OnDisable () {
		movementDirection = Vector3.zero;
	}
	
	void FixedUpdate () {
		Vector3 velocity = movementDirection * speed;
		GetComponent<Rigidbody>().velocity = velocity;
		// The spin changes only orientation; velocity stays along movementDirection.
		transform.localEulerAngles += movementRotation;
	}

	public void SpitCollision()
	{
		Instantiate(spitImpact, transform.position, spitImpact.transform.localRotation);
		Destroy(gameObject);
	}

	void OnTriggerEnter(Collider target)
	{
		if(target.tag == "Ice") SpitCollision();
		else if(target.tag == "Castle")
		{
			GameManager.Castle.TakeDamage( new Damage( Element.None, damageOnCastle, true ), false, transform.position.x );
			SpitCollision();
		}
	}
}
