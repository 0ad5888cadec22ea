using UnityEngine;

/// <summary>Builds the bosses, their HUD parts and the hazards.</summary>
public static class Bosses
{
	public static void Build()
	{
	}
}
