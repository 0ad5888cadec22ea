/*
 * Launches a krinkle into the air when enabled: the motor is turned off and an impulse is applied.
 * 0.2 seconds later ray casting resumes and this component disables itself, so the next enable
 * launches again.
 */
using UnityEngine;

public class TornadoMoveController : MonoBehaviour {
	public float force;
	
	MovementMotor motor;
	KrinkleAI ai;
	Rigidbody krinkleRigidbody;

	void Awake () 
	{
		ai = transform.parent.GetComponent<KrinkleAI>();
		motor = ai.krinkle.GetComponent<MovementMotor>();
		krinkleRigidbody = ai.krinkle.GetComponent<Rigidbody>();
	}
	
	void OnEnable () 
	{
		TornadoHit();
	}
	
	public void TornadoHit() 
	{
		Debug.Log(ai.krinkle.name + " launched by a tornado");
		ai.OnTornado = true;
		motor.enabled = false;
		Invoke("EnableRayCast", 0.2f);
		float tornadoAngle = 310;
		// An x angle of 310 tilts forward 50 degrees upward, so the impulse is about (0, 0.77,
		// 0.64) times force.
		krinkleRigidbody.AddForce(Quaternion.Euler(tornadoAngle, 0, 0) * Vector3.forward * force, ForceMode.Impulse);
	}

	void EnableRayCast ()
	{
		ai.CastRay = true;
		this.enabled = false;
	}
}
