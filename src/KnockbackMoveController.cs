/*
 * Drives a knockback by pushing the motor forward until motor.IsForward turns from false to true.
 * It then stops the motor and disables itself, and OnDisable calls the parent AI's LostTrack.
 */
using UnityEngine;

public class KnockbackMoveController : MonoBehaviour
{
    public MovementMotor motor;
    private bool forward;
    private bool oldForward;
    private AI ai;

    private void Awake()
    {
        ai = this.transform.parent.GetComponent("AI") as AI;
    }

    private void OnEnable()
    {
        motor.movementDirection = Vector3.forward;
        oldForward = true;
    }

    private void Update()
    {
        // oldForward starts true, so stopping needs IsForward to read false on some frame first.
        var shouldStop = !oldForward && motor.IsForward();
        motor.movementDirection = shouldStop ? Vector3.zero : Vector3.forward;

        enabled = !shouldStop;

        oldForward = motor.IsForward();
    }

    private void OnDisable()
    {
        ai.LostTrack();
    }
}
