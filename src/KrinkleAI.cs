/*
 * Chooses which of the krinkle's behaviour components runs, disabling the whole list before
 * enabling one. Enabling starts the launch behaviour. While castRay is set, Update waits for a
 * short downward ray to hit the environment layer, then restores the motor and the parent's
 * physics. Food and elemental areas are tracked in lists as they are entered and left. LostTrack
 * picks food attraction, castle attack or walking from that state, and a dead krinkle ignores food
 * events and LostTrack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KrinkleAI : AI
{
    public MonoBehaviour behaviourOnTornado;
    public MonoBehaviour behaviourOnLaunch;
    public MonoBehaviour behaviourOnFoodAttraction;
    public bool AttractByFire;
    public bool AttractByEarth;
    public bool AttractByEnergy;
    public bool GotDrag;
    public MonoBehaviour behaviourOnFireAttraction;
    protected bool insideFoodArea;
    protected string layer = "Environment";
    protected bool onTornado;
    /// <summary>
    /// Food areas currently held, in entry order; foods[0] is the target handed on when tracking is
    /// recalculated.
    /// </summary>
    protected List<Transform> foods;
    /// <summary>
    /// One list per element of the areas currently entered; only Fire, Earth and Energy can drive
    /// the attraction behaviour.
    /// </summary>
    protected List<Transform> ElementAreaAir = new List<Transform>();
    protected List<Transform> ElementAreaEarth = new List<Transform>();
    protected List<Transform> ElementAreaEnergy = new List<Transform>();
    protected List<Transform> ElementAreaFire = new List<Transform>();
    protected List<Transform> ElementAreaThunder = new List<Transform>();
    protected List<Transform> ElementAreaWater = new List<Transform>();

    /// <summary>
    /// Static, so the first instance's Awake computes the mask and every later one reuses it; -1
    /// means not computed yet.
    /// </summary>
    private static int layerFilter = -1;
    public event Action<Transform> OnFoodAttraction;

    public bool OnTornado
    {
        get { return onTornado; }
        set { onTornado = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        foods = new List<Transform>();

        // Disabling the list touches each entry, so these two must be assigned; the tornado and
        // fire attraction behaviours are optional.
        behaviours.Add(behaviourOnLaunch);
        behaviours.Add(behaviourOnFoodAttraction);
        if (behaviourOnTornado != null)
        {
            behaviours.Add(behaviourOnTornado);
        }
        if (behaviourOnFireAttraction != null)
        {
            behaviours.Add(behaviourOnFireAttraction);
        }

        if (layerFilter == -1)
        {
            // Example: if the Environment layer had index 8, the mask would be 1 << 8 = 256.
            layerFilter = 1 << LayerMask.NameToLayer(layer);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        insideFoodArea = false;
        behaviours.ForEach(b => b.enabled = false);
        behaviourOnLaunch.enabled = true;
    }

    protected void Update()
    {
        // A krinkle that falls below y -10 is destroyed.
        if (motor.cachedTransform.position.y < -10f)
        {
            krinkle.Destroy();
        }

        // The ray starts at the collider center and reaches just past its radius (radius + 0.02),
        // so it hits only when the krinkle rests on the environment.
        if (castRay)
        {
            if (
                !Physics.Raycast(motor.cachedTransform.position + motor.col.center, Vector3.down,
                    motor.col.radius + 0.02f, layerFilter))
            {
                return;
            }
            // After landing, the ray check stops and the tornado flag clears. The parent rigidbody
            // goes back under physics simulation.
            castRay = false;
            onTornado = false;

            if (motor.enabled != true)
                motor.enabled = true;

            if (this.transform.parent.GetComponent<Rigidbody>().isKinematic == true)
                this.transform.parent.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    public void EnterElementalArea(Transform target, Element elementType)
    {
        switch (elementType)
        {
            case Element.Air:
                ElementAreaAir.Add(target);
                break;
            case Element.Earth:
                ElementAreaEarth.Add(target);
                break;
            case Element.Energy:
                ElementAreaEnergy.Add(target);
                break;
            case Element.Fire:
                ElementAreaFire.Add(target);
                break;
            case Element.Thunder:
                ElementAreaThunder.Add(target);
                break;
            case Element.Water:
                ElementAreaWater.Add(target);
                break;
        }

        // The checks run in order and each overwrites the targets, so when several apply, Energy
        // beats Earth and Earth beats Fire.
        if (behaviourOnFireAttraction != null && AttractByFire && ElementAreaFire.Count > 0)
        {
            Debug.Log("LOG LOG LOG LOG LOG LOG ++++++++++++++++++++++++++ ");
            // The behaviour receives the live list, not a copy, so later Add and Remove calls
            // change its targets. ExitElementalArea's reference comparison depends on this.
            behaviourOnFireAttraction.GetComponent<BasicElementalNearestTargetMoveToController>().targets = ElementAreaFire;
            behaviours.ForEach(b => b.enabled = false);
            behaviourOnFireAttraction.enabled = true;
        }
        if (behaviourOnFireAttraction != null && AttractByEarth && ElementAreaEarth.Count > 0)
        {
            Debug.Log("LOG LOG LOG LOG LOG LOG ++++++++++++++++++++++++++ ");
            behaviourOnFireAttraction.GetComponent<BasicElementalNearestTargetMoveToController>().targets = ElementAreaEarth;
            behaviours.ForEach(b => b.enabled = false);
            behaviourOnFireAttraction.enabled = true;
        }
        if (behaviourOnFireAttraction != null && AttractByEnergy && ElementAreaEnergy.Count > 0)
        {
            Debug.Log("LOG LOG LOG LOG LOG LOG ++++++++++++++++++++++++++ ");
            behaviourOnFireAttraction.GetComponent<BasicElementalNearestTargetMoveToController>().targets = ElementAreaEnergy;
            behaviours.ForEach(b => b.enabled = false);
            behaviourOnFireAttraction.enabled = true;
        }
    }

    public void ExitElementalArea(Transform target, Element elementType)
    {
        switch (elementType)
        {
            case Element.Air:
                ElementAreaAir.Remove(target);
                break;
            case Element.Earth:
                ElementAreaEarth.Remove(target);
                break;
            case Element.Energy:
                ElementAreaEnergy.Remove(target);
                break;
            case Element.Fire:
                ElementAreaFire.Remove(target);
                break;
            case Element.Thunder:
                ElementAreaThunder.Remove(target);
                break;
            case Element.Water:
                ElementAreaWater.Remove(target);
                break;
        }

        // A running knockback is not interrupted; LostTrack runs once the knockback ends.
        if (behaviourOnFireAttraction != null && behaviourOnKnockBack.enabled)
        {
            return;
        }

        // Only the list the attraction follows falls back through LostTrack once it is empty, so
        // leaving the last area of one element keeps an attraction that follows another.
        List<Transform> followed = behaviourOnFireAttraction != null ? behaviourOnFireAttraction.GetComponent<BasicElementalNearestTargetMoveToController>().targets : null;
        // Example: with AttractByFire set and ElementAreaFire followed, leaving the only Fire area
        // empties the list, and LostTrack returns the krinkle to food, attack or walking.
        if (behaviourOnFireAttraction != null && AttractByFire && followed == ElementAreaFire && ElementAreaFire.Count <= 0)
        {
            Debug.Log("LOG LOG LOG LOG LOG LOG --------------------------- ");
            LostTrack();
        }
        if (behaviourOnFireAttraction != null && AttractByEarth && followed == ElementAreaEarth && ElementAreaEarth.Count <= 0)
        {
            Debug.Log("LOG LOG LOG LOG LOG LOG --------------------------- ");
            LostTrack();
        }
        if (behaviourOnFireAttraction != null && AttractByEnergy && followed == ElementAreaEnergy && ElementAreaEnergy.Count <= 0)
        {
            Debug.Log("LOG LOG LOG LOG LOG LOG --------------------------- ");
            LostTrack();
        }
    }

    public void TornadoHit()
    {
        if (behaviourOnTornado != null)
        {
            behaviourOnTornado.enabled = true;
        }
    }

    public void EnterFoodArea(Transform target)
    {
        if (health.Dead)
        {
            return;
        }

        // The target is recorded even during knockback, so a later LostTrack still counts it.
        foods.Add(target);

        // Entering another area while already attracted only extends the list and keeps the
        // current target.
        if (insideFoodArea)
        {
            return;
        }

        insideFoodArea = foods.Count > 0;

        if (behaviourOnKnockBack.enabled)
        {
            return;
        }

        if (insideFoodArea && OnFoodAttraction != null)
        {
            OnFoodAttraction(target);
        }

        behaviours.ForEach(b => b.enabled = false);
        behaviourOnFoodAttraction.enabled = true;
    }

    public void ExitFoodArea(Transform target)
    {
        if (health.Dead)
        {
            return;
        }

        foods.Remove(target);
        // Example: inside areas A then B, leaving A keeps insideFoodArea true and retargets to
        // foods[0], which is now B.
        insideFoodArea = foods.Count > 0;

        if (behaviourOnKnockBack.enabled)
        {
            return;
        }

        if (!insideFoodArea)
        {
            LostTrack();
        }
        else if (OnFoodAttraction != null)
        {
            OnFoodAttraction(foods[0]);
        }
    }

    /// <summary>
    /// Also clears the knocked-back flag. Food attraction wins whenever any food area is held;
    /// otherwise the attack area decides between castle attack and walking.
    /// </summary>
    public override void LostTrack()
    {
        if (health.Dead)
            return;

        externalForces.KnockedBack = false;

        behaviours.ForEach(b => b.enabled = false);

        insideFoodArea = foods.Count > 0;
        behaviourOnFoodAttraction.enabled = insideFoodArea;

        if (behaviourOnFoodAttraction.enabled && OnFoodAttraction != null)
        {
            OnFoodAttraction(foods[0]);
        }

        behaviourOnCastleAttack.enabled = !insideFoodArea && insideAttackArea;
        behaviourOnWalk.enabled = !insideFoodArea && !insideAttackArea;
    }

    protected override void OnDeath(Damage damage)
    {
        // Replacing the list drops all held food targets, so nothing carries over past death.
        foods = new List<Transform>();
        base.OnDeath(damage);
    }

    protected float DistanceToTarget(Transform target)
    {
        // Example: a target at z 12 and a krinkle at z 5 give 12 - 5 - 1 = 6; a result below zero
        // means the target is less than one unit ahead.
        return target.position.z - motor.cachedTransform.position.z - 1.0f;
    }
}
