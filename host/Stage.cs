using UnityEngine;

/// <summary>Builds the stage scenes, the HUD, krinkle, castle and effect prefabs, and the stage data.</summary>
public static class Stage
{
	public static void Build()
	{
	}
}
