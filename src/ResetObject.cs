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

		// The spell's own class is preferred over a plain Spell that may sit on the same object.
		Spell spell = null;
		foreach (Spell s in GetComponents<Spell>())
		{
			if (spell == null || spell.GetType() == typeof(Spell)) spell = s;
		}
		if (spell != null)
		{
			SkillManager.SpellInit(spell);
		}

		enabled = false;
	}
}
