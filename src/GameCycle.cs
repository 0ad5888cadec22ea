using System;
using System.Collections;
using UnityEngine;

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
		Debug.Log("Game started: stage " + (LevelParameter.LevelToLoad + 1));

		if (OnGameLoaded != null)
			OnGameLoaded();
		if (OnGameInit != null)
			OnGameInit();
	}

	/// <summary>The stage is won or lost: play stops until the stage is unloaded or started again.</summary>
	public static void FinishGame()
	{
		playing = false;
		Debug.Log("Game finished: stage " + (LevelParameter.LevelToLoad + 1));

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

	/// <summary>
	/// Loads the stage picked (LevelParameter.LevelToLoad) and starts it: input locked for the
	/// screen change; at the end of the frame the HUD for the layout opens behind the full-screen
	/// loading screen; InitGame runs once the stage's resources are loaded. runner runs the coroutine.
	/// </summary>
	public static void LoadStage(MonoBehaviour runner)
	{
		LockInteraction.LockInputFromScreenChange = true;
		Action onEndLoading = null;
		onEndLoading = () =>
		{
			GeneralResourceLoad.Instance.OnEndLoading -= onEndLoading;
			InitGame();
		};
		GeneralResourceLoad.Instance.OnEndLoading += onEndLoading;
		runner.StartCoroutine(OpenHud());
	}

	static IEnumerator OpenHud()
	{
		yield return new WaitForEndOfFrame();
		LoadingTurnOnOff.isFullscreenLoad = true;
		UIManager.ChangeToScreen(UIManager.ForLayout("HUD"), false);
	}
}
