using UnityEngine;

/// <summary>Builds the tutorial screen and the tutorial prefabs.</summary>
public static class Tutorials
{
	public static void Build()
	{
	}
}
