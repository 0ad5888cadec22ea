using System;

/// <summary>
/// The stage's life: loaded and started (InitGame), finished (won or lost) and unloaded.
/// </summary>
public static class GameCycle
{
	public static bool playing;
	public static bool paused;
	public static bool initGameCalled;

	public static event Action OnGameLoaded;
	public static event Action OnGameInit;
	public static event Action OnGameFinished;
	public static event Action OnGameUnloaded;

	/// <summary>Starts the loaded stage: OnGameLoaded, then OnGameInit (the waves start).</summary>
	public static void InitGame()
	{
		initGameCalled = true;
		playing = true;
		paused = false;
		UnityEngine.Debug.Log("Game started: stage " + (LevelParameter.LevelToLoad + 1));

		if (OnGameLoaded != null)
			OnGameLoaded();
		if (OnGameInit != null)
			OnGameInit();
	}

	/// <summary>The stage is won or lost: play stops until the stage is unloaded or started again.</summary>
	public static void FinishGame()
	{
		playing = false;
		UnityEngine.Debug.Log("Game finished: stage " + (LevelParameter.LevelToLoad + 1));

		if (OnGameFinished != null)
			OnGameFinished();
	}

	/// <summary>Tears the stage down (before a retry, the next stage or a menu).</summary>
	public static void UnloadGame()
	{
		playing = false;
		paused = false;
		initGameCalled = false;

		if (OnGameUnloaded != null)
			OnGameUnloaded();
	}
}
