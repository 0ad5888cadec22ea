/*
 * A tornado attack that starts moving half a second after enabling. It hands each non-underground
 * krinkle it touches to tornado behaviour. It is destroyed on touching the castle or a Wind
 * object, and it notifies the Wind object.
 */
using UnityEngine;

public class KingTornado : KingAttack
{
    protected override void OnEnable()
    {
        base.OnEnable();
        Invoke("CanMove", 0.5f);
    }

    protected override void OnTriggerEnter(Collider target)
    {
        KrinkleAI krinkleAI = target.GetComponent<KrinkleAI>();

        if (krinkleAI && krinkleAI.krinkle.type != Krinkle.EnumType.Underground)
        {
            krinkleAI.TornadoHit();
        }

        if (target.tag == "Wind")
        {
            target.GetComponent<WindMoveAheadAndDestroy>().TornadoCollision();
            Destroy(gameObject);
        }
        if (target.tag == "Castle")
        {
            Destroy(gameObject);
        }
    }
}
