/*
 * A krinkle variant that starts in its raise behaviour instead of launch. It clears the food and
 * attack-area flags on enable without running the base OnEnable.
 */
using UnityEngine;

public class MiniUndeadAI : KrinkleAI
{
    public MonoBehaviour behaviourOnRaise;

    protected override void Awake()
    {
        base.Awake();
        behaviours.Add(behaviourOnRaise);
    }

    protected override void OnEnable()
    {
        insideAttackArea = insideFoodArea = false;
        behaviours.ForEach(b => b.enabled = false);
        behaviourOnRaise.enabled = true;
    }
}
