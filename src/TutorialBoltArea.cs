/*
 * Clicking this area casts an energy bolt at its position, lifting the bolt lock only for that
 * cast.
 */
using UnityEngine;

public class TutorialBoltArea : MonoBehaviour {

	void OnClick()
	{
		LockInteraction.LockEnergyBolt = false;
		SkillManager.EnergyBolt.Cast (transform.position, false);
		LockInteraction.LockEnergyBolt = true;
	}

}
