using UnityEngine;

/// <summary>
/// Sits disabled on a spell's object. SkillManager enables it at each game start (for the spells
/// the stage allows); enabling it resets the spell for the new game (mana refilled, ring whole,
/// regen delay cleared, effects removed) through the spell's ResetSpellState, then it turns itself
/// off so the next game can enable it again.
/// </summary>
public class ResetObject : MonoBehaviour
{
	void OnEnable()
	{
		gameObject.SendMessage("ResetSpellState", SendMessageOptions.DontRequireReceiver);

		Spell spell = GetComponent<Spell>();
		if (spell != null)
		{
			SkillManager.SpellInit(spell);
		}

		enabled = false;
	}
}
