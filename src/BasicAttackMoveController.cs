/*
 * Steers a krinkle toward the food transform handed over by its parent KrinkleAI's
 * OnFoodAttraction event, stops within attackDistance and damages that food's Health at most once
 * per second. Awake takes the parent AI and subscribes, and OnDestroy unsubscribes. Update reports
 * Attacking on entering range, and LostTrack when the target is gone or was cleared by OnDisable.
 */
using UnityEngine;

/// <summary>
/// This class is responsible y updating this krinkle move controls when attacking food
/// </summary>
public class BasicAttackMoveController : MonoBehaviour
{
    public MovementMotor motor;

    public ExternalForces externalForces;

    public float attackDistance = 1f;

    public float FoodAttackDamage = 1f;

    //references
    private KrinkleAI ai;

    //target control
    private Transform target;
    private Vector3 targetPosition;

    //attacking
    private float lastAttackTime;
    private bool attacking;

    //Status
    public bool paused;

    //Awake
    private void Awake(){
            // Requires a parent holding a KrinkleAI. The handler is hooked here rather than in
            // OnEnable, so a target handed over while this component is disabled is still kept.
            ai = transform.parent.GetComponent<KrinkleAI>();
            ai.OnFoodAttraction += OnFoodAttraction;
    }

    //OnEnable
    private void OnEnable(){
            attacking = false;
            ai.Walking();
    }

    //OnDisable
    private void OnDisable(){
            target = null;
    }

    //Update
    private void Update(){
        if(target == null || target.transform == null){
            ai.LostTrack();
            return;
        }
        //change target direction
        Vector3 directionTarget = target.position - motor.cachedTransform.position;
        directionTarget.y = 0;
        float distTarget = directionTarget.magnitude;
        directionTarget /= distTarget;

        //change attack state
        bool wasAttacking = attacking;
        // Only horizontal distance counts: with attackDistance 1, a target 0.8 away on the ground
        // plane means attacking, while one 1.0 away does not.
        attacking = distTarget < attackDistance;

        //if changed attack state
        if(attacking && !wasAttacking){
            ai.Attacking();
        }

        //attack or move
        motor.movementDirection = attacking ? Vector3.zero : directionTarget;

        //do attack
        if(attacking && !externalForces.Frozen && Time.time > lastAttackTime + 1f){
            Attack();
            lastAttackTime = Time.time;
        }

    }

    //OnDestroy
    private void OnDestroy(){
            ai.OnFoodAttraction -= OnFoodAttraction;
    }

    //OnFoodAttraction
    private void OnFoodAttraction(Transform target){
            this.target = target;
    }

    //Attack
    private void Attack(){
            Health targetHealth = target.transform.GetComponent<Health>();
            if(targetHealth){
                targetHealth.TakeDamage(new Damage(Element.None, FoodAttackDamage, 10, true), true);
            }
    }
}
