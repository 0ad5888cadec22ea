/*
 * Makes the unit invincible for the first 0.25 seconds of each enable, then lifts it through a
 * delayed call.
 */
using UnityEngine;

public class RaiseMoveController : MonoBehaviour {
	public Krinkle krinkle;
	public Health health;
	float enableTime;
	
	void Awake () {
	}
	
	void OnEnable () {
		health.Invincible = true;
		Invoke("OnRaiseFinished", 0.25f);

	}

	void OnRaiseFinished()
	{
		health.Invincible = false;
	}
}
