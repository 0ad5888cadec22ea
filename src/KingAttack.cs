/*
 * Base for the king's attack objects. Enabling turns off the collider, schedules destruction after
 * timeToDestroy seconds and subscribes to game finish and unload events, which destroy the object.
 * Once CanMove runs, FixedUpdate sets the rigidbody velocity to movementDirection times speed on
 * each physics step.
 */
using UnityEngine;

public class KingAttack : MonoBehaviour
{
    [HideInInspector]
    public Vector3 movementDirection;
    public float speed;
    public float timeToDestroy;
    protected bool canMove;

    protected virtual void OnEnable()
    {
        GetComponent<Collider>().enabled = false;
        movementDirection = Vector3.forward;
        GameCycle.OnGameFinished += OnGameFinished;
        GameCycle.OnGameUnloaded += OnGameUnloaded;
        Destroy(gameObject, timeToDestroy);
    }

    protected virtual void CanMove()
    {
        canMove = true;
        GetComponent<Collider>().enabled = true;
    }

    protected virtual void OnDisable()
    {
        movementDirection = Vector3.zero;
        // The events are static, so unsubscribing here stops them from holding and calling this
        // component after it is gone.
        GameCycle.OnGameFinished -= OnGameFinished;
        GameCycle.OnGameUnloaded -= OnGameUnloaded;
    }

    protected void AutoDestroy()
    {
    }

    protected virtual void FixedUpdate()
    {
        if (canMove)
        {
            Vector3 velocity = movementDirection * speed;
            GetComponent<Rigidbody>().velocity = velocity;
        }
    }

    protected virtual void OnGameUnloaded()
    {
        Destroy(gameObject);
    }

    protected virtual void OnGameFinished()
    {
        Destroy(gameObject);
    }

    protected virtual void OnTriggerEnter(Collider target)
    {
    }
}
