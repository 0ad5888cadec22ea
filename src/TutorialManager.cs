using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the tutorials. StartTutorial loads a tutorial prefab (a TutorialStep) from Resources,
/// instantiates it, opens the tutorial screen and hands the step its UITutorialScreen. At each game
/// start the stage's own tutorial (see StageTutorial) is started when the save shows the stage has
/// not been won yet. The step ends itself through FinishedTutorial.
///
/// While a tutorial runs, every spell's own lock is set (TutorialStep sets LockAllSpells), so only
/// the spells the tutorial unlocks one by one can be cast; FinishedTutorial clears them.
/// </summary>
public static class TutorialManager
{
	/// <summary>Name of the screen object holding the UITutorialScreen.</summary>
	const string ScreenName = "Tutorial";

	/// <summary>Resources folder of the tutorial prefabs, each named after its TutorialStep class.</summary>
	const string ResourceFolder = "Tutorial/";

	static Action onTutorialBegin;
	static TutorialStep currentTutorial;
	static Runner runner;

	static TutorialManager()
	{
		Hook();
	}

	/// <summary>Raised when a tutorial starts, after CurrentTutorial is set.</summary>
	public static event Action OnTutorialBegin
	{
		add { Hook(); onTutorialBegin += value; }
		remove { onTutorialBegin -= value; }
	}

	/// <summary>The running tutorial, or null.</summary>
	public static TutorialStep CurrentTutorial
	{
		get
		{
			// A step destroyed with its scene no longer counts.
			if (currentTutorial == null) currentTutorial = null;
			return currentTutorial;
		}
	}

	/// <summary>
	/// The tutorial of a stage (LevelParameter.LevelToLoad, 0-based), or null. Each comes on the stage
	/// that brings in its spell, power-up or enemy: energy bolt on 0, fire wall on 2, food cart on 6,
	/// wind on 10, castle repair on 14, mud on 22, moon on 25, ice on 26, thunder on 34, instant
	/// thunder on 36, infinite mana on 46, slow time on 51 and the king on the last stage.
	/// </summary>
	static string StageTutorial(int stage)
	{
		switch (stage)
		{
			case 0: return ResourceFolder + "TutorialEnergyBolt";
			case 2: return ResourceFolder + "TutorialFirewall";
			case 6: return ResourceFolder + "TutorialFoodCart";
			case 10: return ResourceFolder + "TutorialWind";
			case 14: return ResourceFolder + "TutorialRepair";
			case 22: return ResourceFolder + "TutorialMud";
			case 25: return ResourceFolder + "TutorialMoon";
			case 26: return ResourceFolder + "TutorialIce";
			case 34: return ResourceFolder + "TutorialThunder";
			case 36: return ResourceFolder + "TutorialInstantThunder";
			case 46: return ResourceFolder + "TutorialInfiniteMana";
			case 51: return ResourceFolder + "TutorialSlowTime";
		}
		if (stage == GameConfig.StagesTotalCount - 1) return ResourceFolder + "TutorialKingKrinkle";
		return null;
	}

	/// <summary>
	/// Starts the tutorial whose prefab is at resourcePath. Ignored while another tutorial runs or
	/// when the prefab is missing.
	/// </summary>
	public static void StartTutorial(string resourcePath)
	{
		Hook();

		if (CurrentTutorial != null)
		{
			Debug.LogWarning("[TutorialManager] " + resourcePath + " not started: " + currentTutorial.name + " is running.");
			return;
		}

		Object asset = Resources.Load(resourcePath);
		GameObject prefab = asset as GameObject;
		if (prefab == null && asset is Component) prefab = ((Component)asset).gameObject;
		if (prefab == null)
		{
			Debug.LogError("[TutorialManager] Tutorial not found: " + resourcePath);
			return;
		}

		SetSpellLocks(true);

		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (!go.activeSelf) go.SetActive(true);
		TutorialStep step = go.GetComponentInChildren<TutorialStep>();
		if (step == null)
		{
			Debug.LogError("[TutorialManager] " + resourcePath + " has no TutorialStep.");
			Object.Destroy(go);
			SetSpellLocks(false);
			return;
		}
		currentTutorial = step;

		// The workshop tutorial lies over the workshop screen; the others replace the HUD.
		UIManager.ChangeToScreen(ScreenName, step is TutorialWorkshop);

		// The screen may load later; the step waits for it (waitTutorialScreenToLoad).
		if (!GiveScreen(step))
		{
			go.AddComponent<ScreenFinder>();
		}

		if (onTutorialBegin != null) onTutorialBegin();
	}

	/// <summary>Skips the running tutorial, as its SkipTutorial does it.</summary>
	public static void SkipTutorial()
	{
		if (CurrentTutorial == null) return;
		currentTutorial.SkipTutorial();
	}

	/// <summary>
	/// Called by the step when it ends: CurrentTutorial is cleared, the spell locks are lifted, the
	/// screen is given back and the step object is destroyed. Steps whose FinishTutorial changes to
	/// the HUD themselves are left to do it; the broken-ring and king tutorials get the HUD back here,
	/// and the workshop tutorial's screen is closed over the workshop.
	/// </summary>
	public static void FinishedTutorial()
	{
		TutorialStep step = CurrentTutorial;
		currentTutorial = null;
		SetSpellLocks(false);

		if (step == null) return;

		if (step is TutorialWorkshop)
		{
			UITutorialScreen screen = step.tutorialScreen;
			if (screen != null)
			{
				screen.Close();
				screen.gameObject.SetActive(false);
			}
		}
		else if (step is TutorialBrokenRing || step is TutorialKingKrinkle)
		{
			UIManager.ChangeToScreen(UIManager.ForLayout("HUD"), false);
		}

		Object.Destroy(step.gameObject);
	}

	/// <summary>The per-spell locks: set for the whole tutorial, cleared when it ends.</summary>
	static void SetSpellLocks(bool locked)
	{
		LockInteraction.LockEnergyBolt = locked;
		LockInteraction.LockFireWall = locked;
		LockInteraction.LockMud = locked;
		LockInteraction.LockWaveOfAir = locked;
		LockInteraction.LockIceCrown = locked;
		LockInteraction.LockThunder = locked;
	}

	static bool GiveScreen(TutorialStep step)
	{
		if (step == null) return true;
		if (step.tutorialScreen != null) return true;

		UITutorialScreen screen = (UITutorialScreen)Object.FindObjectOfType(typeof(UITutorialScreen));
		if (screen == null) return false;

		step.tutorialScreen = screen;
		return true;
	}

	#region Game cycle

	static void Hook()
	{
		GameCycle.OnGameInit -= OnGameInit;
		GameCycle.OnGameInit += OnGameInit;
		GameCycle.OnGameUnloaded -= OnGameUnloaded;
		GameCycle.OnGameUnloaded += OnGameUnloaded;
	}

	static void OnGameInit()
	{
		Abort();

		string path = StageTutorial(LevelParameter.LevelToLoad);
		if (path == null || StageWon(LevelParameter.LevelToLoad)) return;

		Runner r = GetRunner();
		r.StopAllCoroutines();
		r.StartCoroutine(StartWhenReady(path));
	}

	static void OnGameUnloaded()
	{
		if (runner != null) runner.StopAllCoroutines();
		Abort();
	}

	/// <summary>True when the save has stars for the stage (it was won before).</summary>
	static bool StageWon(int stage)
	{
		SaveDataVita.SaveDataT data = SaveGameVita.Data;
		if (data == null) return false;
		SaveDataVita.GameProgressionT progression = data.gameProgression;
		if (stage < 0 || stage >= progression.stage.Length) return false;
		return progression.stage[stage].starsCount > 0;
	}

	/// <summary>
	/// Waits until the stage's wave exists (the steps read it as they start) and has sent its first
	/// krinkle (the energy bolt's lesson pauses the wave at once and needs one on the field) and,
	/// for the king's tutorial, until the king is there.
	/// </summary>
	static IEnumerator StartWhenReady(string path)
	{
		bool king = path.EndsWith("TutorialKingKrinkle");
		while (GameManager.LevelManager == null || GameManager.LevelManager.CurrentWave == null
			|| GameManager.LevelManager.CurrentWave.SpawnedKrinkles.Count == 0
			|| (king && Object.FindObjectOfType(typeof(KingAI)) == null))
		{
			yield return null;
		}
		if (CurrentTutorial == null) StartTutorial(path);
	}

	/// <summary>A tutorial left over from the previous game is dropped with its locks.</summary>
	static void Abort()
	{
		TutorialStep step = CurrentTutorial;
		currentTutorial = null;
		if (step == null) return;

		SetSpellLocks(false);
		LockInteraction.LockAllSpells = false;
		LockInteraction.LockAllPowerups = false;
		LockInteraction.LockStick = false;
		LockInteraction.LockManaRegen = false;
		Object.Destroy(step.gameObject);
	}

	static Runner GetRunner()
	{
		if (runner == null)
		{
			runner = new GameObject("TutorialManager").AddComponent<Runner>();
		}
		return runner;
	}

	#endregion

	/// <summary>Runs the manager's coroutines.</summary>
	class Runner : MonoBehaviour
	{
	}

	/// <summary>Put on a step whose screen was not there yet: hands it the screen once it shows up.</summary>
	class ScreenFinder : MonoBehaviour
	{
		TutorialStep step;

		void Awake()
		{
			step = GetComponentInChildren<TutorialStep>();
		}

		void Update()
		{
			if (GiveScreen(step)) Destroy(this);
		}
	}
}
