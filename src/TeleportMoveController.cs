/*
 * Teleports a blink enemy when its AI raises OnTeleportAction. Enabling asks BlinkAI to start
 * teleporting, and the handler moves the motor's cached transform. The subscription lasts from
 * Awake to OnDestroy.
 */
using UnityEngine;

public class TeleportMoveController : MonoBehaviour {
	public MovementMotor motor;
	BlinkAI ai;

	void Awake () {
		ai = transform.parent.GetComponentInChildren<BlinkAI>();
		ai.OnTeleportAction += OnTeleportAction;
	}
	
	void OnEnable () {
		ai.Teleporting();
	}

	void OnDestroy()
	{
		ai.OnTeleportAction -= OnTeleportAction;
	}

	public void OnTeleportAction()
	{
        SoundFXManager.Play("Blink_Teleport", false);
		Vector3 position = motor.cachedTransform.position;
		// Forward turned by a random yaw of up to 45 degrees. For example, 30 degrees with
		// TeleportDistance 4 moves it by about (2, 0, 3.46) before x is clamped to ±5 and z to
		// ±32.
		Vector3 dir = Quaternion.Euler(0, Random.Range(-45f, 45f), 0) * new Vector3(0, 0, 1);
		position += dir * ai.TeleportDistance;
		position.x = Mathf.Clamp(position.x, -5, 5);
		position.z = Mathf.Clamp(position.z, -32, 32);

        motor.cachedTransform.position = position;

		ai.LostTrack();
	}
}
