using UnityEngine;

/// <summary>
/// This class models the AI of a type of krinkle that matches the blink archetype,
/// that is a krinkle which attacks the same way that a BasicAI but sometimes make
/// a short distance teleport
/// </summary>
public class BlinkAI : KrinkleAI
{
    public float teleportDistance = 3f;
    public float teleportTime = 3f;
    public float deltaTime = 2f;
    public MonoBehaviour behaviourOnTeleport;


    Castle castle;

    float countdownTeleportTimeSec;

    public event System.Action OnTeleport;

    public float TeleportDistance
    {
        get { return teleportDistance; }
        set { teleportDistance = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        behaviours.Add(behaviourOnTeleport);
        castle = GameManager.Castle;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        countdownTeleportTimeSec = teleportTime;
    }

    void Update()
    {
        //if outside of the level's area
        if (motor.cachedTransform.position.y < -10)
        {
            krinkle.Destroy();
        }

        // The timer pauses while attacking, while near food or while frozen.
        if (insideAttackArea || insideFoodArea) return;
        if (externalForces.Frozen) return;

        //update teleport timer
        countdownTeleportTimeSec -= Time.deltaTime;

        // The timer still counts down near the castle. Once the creature is farther than
        // teleportDistance and the timer has run out, it teleports at once.
        if (DistanceToTarget(castle.cachedTransform) <= teleportDistance) return;
        if (countdownTeleportTimeSec > 0) return;

        //reset time
        countdownTeleportTimeSec = teleportTime + Random.Range(-deltaTime, deltaTime);
        Teleport();
    }

    public void Teleporting()
    {
        if (OnTeleport != null) OnTeleport();
    }

    public event System.Action OnTeleportAction;
    public void TeleportAction()
    {
        // Teleport actions are ignored after death.
        if (health.Dead) return;
        if (OnTeleportAction != null) OnTeleportAction();
    }

    void Teleport()
    {
        // An active knockback takes priority, so the teleport is skipped. The timer has already
        // been reset.
        if (behaviourOnKnockBack.enabled) return;
        behaviours.ForEach(b => { b.enabled = false; });
        behaviourOnTeleport.enabled = true;
    }
}
