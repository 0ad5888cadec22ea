/*
 * An earthquake attack that moves from the moment it is enabled and triggers a short vibration.
 * Mud destroys it. Ice objects it touches are destroyed while it continues. Hitting the castle
 * deals damageOnCastle before it is destroyed. On destruction it reports itself to whichever owner
 * references are set.
 */
using UnityEngine;

public class KingEarthquakeUnity : KingAttack
{
    [HideInInspector]
    public float damageOnCastle;
    [HideInInspector]
    public KingSittingAI kingSitting;
    [HideInInspector]
    public QuakeController quakeController;

    protected override void OnEnable()
    {
        base.OnEnable();
        CanMove();
        Vibration.VibrateOn(0.1f);
    }

    protected override void OnTriggerEnter(Collider target)
    {
        if (target.tag == "Mud")
        {
            Destroy(gameObject);
        }
        if (target.tag == "Ice")
        {
            target.GetComponent<DestroyLeavingObjects>().DestroyObject();
        }
        if (target.tag == "Castle")
        {
            GameManager.Castle.TakeDamage(new Damage(Element.None, damageOnCastle, true),false, transform.position.x);
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (kingSitting)
        {
            kingSitting.QuakeDestroyed(gameObject);
        }
        if (quakeController)
        {
            quakeController.QuakeDestroyed(gameObject);
        }
    }
}
