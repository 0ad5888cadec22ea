using UnityEngine;

/// <summary>
/// The loading screen. StartLoading turns it on and has VisualSceneLoader load the scene of
/// LevelParameter.LevelToLoad on a later frame; it goes off when the game starts (FinishLoading)
/// or, for a load that starts no game, when the load is over. It also shows while resources are
/// loading and while a video forces it. isFullscreenLoad picks the full loading screen or the
/// small loading icon.
/// </summary>
public class LoadingTurnOnOff : MonoBehaviour
{
	public static LoadingTurnOnOff Instance;

	/// <summary>The next loading shows the full loading screen (else the small icon).</summary>
	public static bool isFullscreenLoad;

	/// <summary>The full loading screen.</summary>
	public GameObject fullscreenLoading;

	/// <summary>The small loading icon.</summary>
	public GameObject loadingIcon;

	static bool loading;
	static bool forced;
	bool shown;

	void Awake()
	{
		Instance = this;
		loading = false;
		forced = false;
		isFullscreenLoad = false;
		GameCycle.OnGameInit += FinishLoading;
		Refresh();
	}

	void OnDestroy()
	{
		GameCycle.OnGameInit -= FinishLoading;
		if (Instance == this)
			Instance = null;
	}

	void LateUpdate()
	{
		Refresh();
	}

	/// <summary>Turns the loading screen on and loads the scene of the stage to load.</summary>
	public static void StartLoading()
	{
		loading = true;
		if (Instance != null)
			Instance.Refresh();

		if (VisualSceneLoader.Instance != null)
			VisualSceneLoader.Instance.RequestLoad();
		else
			Debug.LogWarning("No VisualSceneLoader: nothing to load");
	}

	/// <summary>The loading is over: the loading screen goes off (unless a video forces it).</summary>
	public static void FinishLoading()
	{
		loading = false;
		if (Instance != null)
			Instance.Refresh();
	}

	/// <summary>Keeps the full loading screen on (behind a video) until TurnOffShowForced.</summary>
	public void ForceShowLoadingScreen()
	{
		forced = true;
		Refresh();
	}

	public void TurnOffShowForced()
	{
		forced = false;
		Refresh();
	}

	void Refresh()
	{
		bool busy = GeneralResourceLoad.Instance != null && GeneralResourceLoad.Instance.IsLoadingResources;
		bool show = forced || loading || busy;
		bool fullscreen = forced || isFullscreenLoad;

		if (fullscreenLoading != null)
			fullscreenLoading.SetActive(show && fullscreen);
		if (loadingIcon != null)
			loadingIcon.SetActive(show && !fullscreen);

		// Only the stage loads are logged; resource loads come and go every screen change.
		bool stageLoad = forced || loading;
		if (stageLoad != shown)
		{
			shown = stageLoad;
			Debug.Log(shown ? "Loading screen on" : "Loading screen off");
		}
	}
}
