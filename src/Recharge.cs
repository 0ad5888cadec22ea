/*
 * Each time this object is enabled, charges the Thunder spell by charge, but only when that spell
 * is held.
 */
using UnityEngine;

public class Recharge : MonoBehaviour {
	public float charge = .25f;
	void OnEnable () {
		if(SkillManager.HasSpell(Element.Thunder)) {
			SkillManager.Thunder.Charge(charge);
		}
	}
}
