using UnityEngine;

/// <summary>Builds the spells, power-ups and the SkillManager.</summary>
public static class SpellBook
{
	public static void Build()
	{
	}
}
