/*
 * Marks the parent transform as a food area. Each KrinkleAI that enters is sent EnterFoodArea, and
 * each one that leaves is sent ExitFoodArea. A BossAI entering deals 999999 damage to the linked
 * Health. When that Health dies, or this object is destroyed, every tracked krinkle gets
 * ExitFoodArea and the list is emptied.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodAtraction : MonoBehaviour {
	public List<KrinkleAI> targets	= new List<KrinkleAI>();
	public Health health;
	private Transform parent;
	void Awake(){
		parent = transform.parent;
		health.OnDeath += OnDeath;
	}
	void OnEnable(){
		targets = new List<KrinkleAI>();
	}
	void OnDestroy(){
		health.OnDeath -= OnDeath;
		OnDeath(null);
	}
	private void OnTriggerEnter(Collider target){
		KrinkleAI targetKrinkle = target.GetComponentInChildren<KrinkleAI>();
		if (targetKrinkle){
			targets.Add(targetKrinkle);
			targetKrinkle.EnterFoodArea(parent);
		}
		BossAI ba = target.GetComponentInChildren<BossAI>();
		if (ba) {
			health.TakeDamage(
				new Damage(Element.None, 999999, true),
				true
			);
		}
	}
	private void OnTriggerExit(Collider target){
		KrinkleAI targetKrinkle = target.GetComponentInChildren<KrinkleAI>();
		if (targetKrinkle){
			targets.Remove(targetKrinkle);
			targetKrinkle.ExitFoodArea(parent);
		}
	}
	private void OnDeath(Damage damage){
		foreach(KrinkleAI krinkle in targets){
			// A krinkle destroyed while inside compares equal to null, so it is skipped.
			if (krinkle == null){
				continue;
			}
			krinkle.ExitFoodArea(parent);
		}
		targets = new List<KrinkleAI>();
	}
}
