/*
 * Ends the boss knockback by finishing the boss stun on the inherited ai.
 */
using UnityEngine;

public class UndeadKnockbackMoveController : BossKnockbackMoveController {

	public override void EndKockback() { ai.FinishBossStun(); }
}
