/*
 * Holds the boss still while this knockback behaviour is enabled. Ending the knockback sets the
 * motor moving forward and tells the parent's BossAI the knockback is over.
 */
using UnityEngine;

public class BossKnockbackMoveController : MonoBehaviour
{
    public MovementMotor motor;
    protected BossAI ai;

    private void Awake()
    {
        ai = this.transform.parent.GetComponent<BossAI>();
    }

    private void OnEnable()
    {
        motor.movementDirection = Vector3.zero;
    }

    protected virtual void OnDisable()
    {
        CancelInvoke();
    }

    public virtual void EndKockback()
    {
        motor.movementDirection = Vector3.forward;
        ai.FinishBossKnockback();
    }
}
