/*
 * A bomb that moves along z until it hits something. FixedUpdate drives its rigidbody at speed
 * along z and leaves the y velocity to gravity. A Wind trigger turns it back once, and after that
 * it can damage a robot; a Castle hit, or death through its Health, also ends it. Each ending
 * despawns the bomb through Spawner and places ParticleToCreateOnDestroy at the bomb's x and z.
 */
using UnityEngine;

public class RobotBomb : MonoBehaviour {
	public int damageOnCastle;
	public int damageOnRobot;
	
	public float speed = 1f;
	public float knockbackSpeed = 20f;
	
	protected float initialSpeed = 4f;

	[HideInInspector]
	public Vector3 movementDirection;
	[HideInInspector]
	public Vector3 movementTarget;
	[HideInInspector]
	public Vector3 facingDirection;
	
	Animation anim;
	Health myHealth;
	bool knockedBack;

	public GameObject ParticleToCreateOnDestroy;

	void Awake () {
		anim = GetComponentInChildren<Animation>();
		myHealth = GetComponent("Health") as Health;
	}
	
	void OnEnable () {
		movementDirection = Vector3.forward;
		// Subscribed on enable and removed on disable, so a disabled bomb ignores death events
		// from its Health.
		myHealth.OnDeath += OnDeath;
	}
	
	void OnDisable () {
		movementDirection = Vector3.zero;
		myHealth.OnDeath -= OnDeath;
	}
	
	void FixedUpdate () {
		// Every physics step sets x to zero and z to speed, leaving y to gravity.
		GetComponent<Rigidbody>().velocity = new Vector3(0, GetComponent<Rigidbody>().velocity.y, speed);
		
		Vector3 targetDirection = facingDirection;
		if (targetDirection == Vector3.zero) targetDirection = movementDirection;
	}
	
	void OnTriggerEnter ( Collider target )
	{
		RobotAI robotAI = target.GetComponent("RobotAI") as RobotAI;
		
		// check if this bomb have been hit by wind and if it hit a robot
		if ( knockedBack && robotAI != null )
		{
			robotAI.BombHit( damageOnRobot );
			Spawner.Destroy( gameObject );
			
            Vector3 particlesPosition = new Vector3(transform.position.x, 0.0999999f, transform.position.z);
			Spawner.Spawn( ParticleToCreateOnDestroy, particlesPosition, transform.rotation );
		}
		else if ( !knockedBack && target.tag == "Wind" )
		{
			movementDirection = -Vector3.forward;
			knockedBack = true;
			anim.Stop();
			// The wind's z velocity becomes the bomb's speed, so the bomb travels with the wind.
			// knockedBack stops later Wind triggers from changing it again.
			speed = target.GetComponent<Rigidbody>().velocity.z;
		}
		
		// check if this bomb have hit the castle
		else if ( target.tag == "Castle" )
		{
			// This branch is reached whenever the earlier two did not match, so a knocked-back
			// bomb still damages the castle.
			GameManager.Castle.TakeDamage( new Damage( Element.None, damageOnCastle, true ), false, transform.position.x );
			Spawner.Destroy( gameObject );
			
			Vector3 particlesPosition = new Vector3(transform.position.x, 0.0999999f, transform.position.z);
			Spawner.Spawn( ParticleToCreateOnDestroy, particlesPosition, transform.rotation );
		}
	}
	
	void OnDeath ( Damage dmg )
	{
		Spawner.Destroy( gameObject );
		Vector3 particlesPosition = new Vector3(transform.position.x, 0.0999999f, transform.position.z);
		Spawner.Spawn( ParticleToCreateOnDestroy, particlesPosition, transform.rotation );
	}
}
