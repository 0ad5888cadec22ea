/*
 * Moves a krinkle in a zigzag, walking diagonally forward and alternating left and right at
 * randomized intervals and speeds. It stands still while the current wave is paused. Update
 * switches side when the interval has elapsed or after OnCollision sets a flag. It defers the
 * switch while external forces report the krinkle frozen.
 */
using UnityEngine;

public class CrazyMoveController : MonoBehaviour
{
    public MovementMotor motor;
    public float directionTime = 2f;
    public float deltaDirectionTime = 0.5f;
    public ExternalForces externalForces;
    public float speedRangeMin;
    public float speedRangeMax = 3f;

    private KrinkleAI ai;
    private bool direction;
    private float lastTime;
    private float changeTime;
    private bool mustChangeDirection;
    private Wave currentWave;

    private void Awake()
    {
        ai = this.transform.parent.GetComponent<KrinkleAI>();
    }

    private void OnEnable()
    {
        currentWave = GameManager.LevelManager.CurrentWave;
        // Random.Range with int bounds excludes the maximum, so it returns 0 or 1 and the first
        // side is a coin toss.
        direction = Random.Range(0, 2) == 0 ? false : true;
        lastTime = Time.time;
        // A zero interval makes the first unpaused Update switch side at once.
        changeTime = 0f;
        mustChangeDirection = false;
        motor.movementDirection = currentWave.Pause ? Vector3.zero : Vector3.forward;
        ai.Walking();
    }

    private void Update()
    {
        if (currentWave.Pause)
        {
            return;
        }

        if (mustChangeDirection || (Time.time - lastTime >= changeTime))
        {
            if (externalForces.Frozen)
            {
                // Resetting the timer while frozen restarts the interval. The collision flag is
                // not cleared here, so a pending switch still happens once unfrozen.
                lastTime = Time.time;
                return;
            }

            if (direction)
            {
                Right();
            }
            else
            {
                Left();
            }

            direction = !direction;
            lastTime = Time.time;
            mustChangeDirection = false;

            // Example: with directionTime 2 and deltaDirectionTime 0.5, the next switch comes
            // after 1.5 to 2.5 seconds.
            changeTime = directionTime + Random.Range(-deltaDirectionTime, deltaDirectionTime);
            // With the defaults 0 and 3, the speed lands between 1 and 4.
            motor.speed = 1f + Random.Range(speedRangeMin, speedRangeMax);
        }

        // Right and Left set diagonals whose squared length is 2, so this brings them back to unit
        // length, about 0.707 per axis.
        if (motor.movementDirection.sqrMagnitude > 1f)
        {
            motor.movementDirection.Normalize();
        }
    }

    private void Right()
    {
        motor.movementDirection = new Vector3(1f, 0f, 1f);
    }

    private void Left()
    {
        motor.movementDirection = new Vector3(-1f, 0f, 1f);
    }

    private void OnCollision()
    {
        mustChangeDirection = true;
    }
}
