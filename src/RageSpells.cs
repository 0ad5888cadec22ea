/*
 * Each time this object is enabled, passes charge to SkillManager.RagePowerUp.
 */
using UnityEngine;

public class RageSpells : MonoBehaviour {
	public float charge = 1;
	
	void OnEnable () {
		SkillManager.RagePowerUp(charge);
	}
}
