using UnityEngine;

/// <summary>
/// The stage card selected on the level selection: the 1-based ID of the stage to play next.
/// A victory moves it on to the following stage (GameProgress.SaveOnStageEnd), so a retry steps
/// it back.
/// </summary>
public static class UILevelSelection
{
	public static int index = 1;

	public static void SubtractIndexOnRetry()
	{
		index = Mathf.Max(1, index - 1);
	}
}
