using UnityEngine;

/// <summary>Builds the menu screens around the stages.</summary>
public static class Menus
{
	public static void Build()
	{
	}
}
