/*
 * Watches the trigger around an energy bolt and decides one physics step after the first contact.
 * If an object named AntiMagicArea was touched, it asks the EnergyBolt singleton to cancel the
 * parent's explosion. Otherwise, if a living object on the enemy, barrel, bomb or boss layer was
 * touched, it asks the singleton to force the explosion. Cancelling wins when both happen in the
 * same step.
 */
using UnityEngine;
using System.Collections;

public class EnergyBoltExplodeTrigger : MonoBehaviour {
	
	bool startedCoroutine = false;
	bool hitForceField = false;
	bool hitKrinkle = false;
	/// <summary>
	/// These are static so the layer lookups run once for all instances; -1 marks them as not yet
	/// resolved.
	/// </summary>
	static int enemiesLayer = -1, barrelLayer = -1, bombLayer = -1, bossEnemyLayer = -1;
	
	void Awake() {
		if (enemiesLayer == -1) {
			enemiesLayer = LayerMask.NameToLayer("Enemies");
			barrelLayer = LayerMask.NameToLayer("Barrel");
			bombLayer = LayerMask.NameToLayer("Bomb");
			bossEnemyLayer = LayerMask.NameToLayer("BossEnemy");
		}
	}
	
	IEnumerator DoAction() {
		// Waiting for the fixed update lets every trigger contact in this step set its flag before
		// the decision is made.
		yield return new WaitForFixedUpdate();
		if (hitForceField) {
			EnergyBolt.Instance.CancelExplosion(transform.parent.gameObject);
		} else if (hitKrinkle) {
			EnergyBolt.Instance.forceExplosion(transform.parent.gameObject);
		}
		startedCoroutine = false;
	}	
	
	private void OnTriggerEnter (Collider target) {
		if (!startedCoroutine) {
			startedCoroutine = true;
			StartCoroutine ("DoAction");
		}
		if (target.name == "AntiMagicArea") {
			hitForceField = true;
			return;
		}
		Health targetHealth = target.GetComponent("Health") as Health;
		if(targetHealth != null && targetHealth.Dead) {
			return;
		}
		if (target.gameObject.layer == enemiesLayer || target.gameObject.layer == barrelLayer || target.gameObject.layer == bombLayer || target.gameObject.layer == bossEnemyLayer) {
			hitKrinkle = true;
		}
	}	
}
