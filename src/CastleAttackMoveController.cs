/*
 * Makes a krinkle that reached the castle leap along z to the castle line, then deal its damage to
 * GameManager.Castle and destroy itself through the parent AI. The jump starts in LateUpdate once
 * external forces no longer freeze it. Because jumping stays true until OnEnable, the jump keeps
 * going even if the krinkle is frozen later.
 */
using UnityEngine;

/// <summary>
/// This class is responsible for updating kirnkle move controls when its attacking
/// </summary>
public class CastleAttackMoveController : MonoBehaviour
{
    public Krinkle krinkle;
    public MovementMotor motor;

    public ExternalForces externalForces;

    public float jumpSpeed = 8;

    //References
    private AI ai;

    //states
    private bool jumping;

    //Awake
    void Awake(){
        ai = transform.parent.GetComponent<AI>();
    }

    //OnEnable
    void OnEnable()
    {
        jumping = false;
        ai.Walking();
    }

    //LateUpdate
    void LateUpdate(){
        if(!externalForces.Frozen && !jumping){
            InitJump();
        }

        if(jumping){
            Jump();
        }
    }

    //InitJump
    void InitJump(){
        jumping = true;
        motor.movementDirection = Vector3.zero;
        // Motor, collider and physics are switched off so the manual position steps in Jump are
        // not overridden or blocked.
        motor.enabled = false;
        motor.col.enabled = false;
        motor.GetComponent<Rigidbody>().isKinematic = true;
    }

    //Jump
    void Jump(){
        //move
        Vector3 dir = Vector3.zero;
        // Only z changes: from z 30, with jumpSpeed 8 and a 0.02 s frame, the krinkle moves 0.16
        // toward z 32.
        dir.z = 32 - motor.cachedTransform.position.z;

        float dist = dir.magnitude;
        dir /= dist;
        motor.cachedTransform.position += dir * jumpSpeed * Time.deltaTime;


        if(dist < 0.2f){
            //perform attack
            bool withSpecial = false;
            if(krinkle.type == Krinkle.EnumType.Air || krinkle.type == Krinkle.EnumType.Earth || krinkle.type == Krinkle.EnumType.Fire || krinkle.type == Krinkle.EnumType.Water){
                OnDamageGrow grow = krinkle.GetComponent<OnDamageGrow>();
                // An elemental krinkle hits with its special only when it is at its maximum grow
                // size.
                withSpecial = grow.currentGrowSize == grow.growCountMax;
            }
            Damage attack = krinkle.damage;
            if(krinkle.type == Krinkle.EnumType.Robot || krinkle.type == Krinkle.EnumType.Undead || krinkle.type == Krinkle.EnumType.King){
                // These three types hit for a fixed 1000, whatever their own damage amount is.
                attack.amount = 1000f;
            }
            if(krinkle.type == Krinkle.EnumType.Robot){
				SoundFXManager.Play("Mecha_Attack", false);
            }else if(krinkle.type == Krinkle.EnumType.Undead){
				SoundFXManager.Play("Undead_Attack", false);
            }else if (krinkle.type == Krinkle.EnumType.King)
            {
                SoundFXManager.Play("King_Attack", false);
            }
            GameManager.Castle.TakeDamage(attack, withSpecial, motor.cachedTransform.position.x);

            //destroy
            ai.Destroy();
        }
    }
}
