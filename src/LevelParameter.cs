/// <summary>
/// The stage to load next (0-based index; the stage's wave ID is LevelToLoad + 1).
/// </summary>
public static class LevelParameter
{
	public static int LevelToLoad;
}
