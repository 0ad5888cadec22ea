/*
 * Walks the krinkle straight forward while enabled, stands still if the current wave is paused,
 * and zeroes movement on disable.
 */
using UnityEngine;

public class BasicMoveController : MonoBehaviour
{
    public MovementMotor motor;
    
    AI ai;

    void Awake(){
        ai = transform.parent.GetComponent<AI>();
    }

    void OnEnable()
    {
        Wave currentWave = GameManager.LevelManager.CurrentWave;
        motor.movementDirection =  currentWave.Pause ? Vector3.zero : Vector3.forward;
        ai.Walking();
    }

    void OnDisable()
    {
        motor.movementDirection = Vector3.zero;
    }

    void Update()
    {
        // Directions longer than unit length are normalized; shorter ones, such as zero, are left
        // as they are.
        if (motor.movementDirection.sqrMagnitude > 1)
        {
            motor.movementDirection.Normalize();
        }
    }
}
