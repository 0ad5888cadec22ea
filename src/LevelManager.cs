using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage: one in the stage scene. Awake registers it (and its castle, lights) in GameManager.
/// GameCycle.OnGameLoaded prepares the stage LevelParameter.LevelToLoad (per-stage values reset,
/// its data read by WaveManager, its waves made as children, CurrentWave = the first), and
/// GameCycle.OnGameInit starts it (prepared then if it was not). Each finished wave starts the
/// next after the stage's pause; the last one wins the stage and a fallen castle loses it. Either
/// way GameCycle.FinishGame() is called and, resultsDelay later, the results screen opens.
/// GameCycle.OnGameUnloaded clears the stage.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public Castle castle;
	/// <summary>Area where squads spawn; spawnBounds is used when it is not set.</summary>
	public Collider spawnArea;
	public Bounds spawnBounds = new Bounds(new Vector3(0f, 0f, -35f), new Vector3(16f, 0f, 6f));
	/// <summary>Area where spells may be cast; spellBounds is used when it is not set.</summary>
	public Collider spellArea;
	public Bounds spellBounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(16f, 4f, 64f));
	public LightManager lightManager;
	/// <summary>Krinkle prefabs, found by their object name (the names used in the stage data).</summary>
	public List<GameObject> krinklePrefabs = new List<GameObject>();

	public string resultsScreen = "GameResults";
	public float resultsDelay = 2f;

	static int startedStage = -1;

	readonly List<Wave> waves = new List<Wave>();
	WaveManager.StageInfo stage;
	Wave currentWave;
	bool playing;
	bool prepared;

	public Wave CurrentWave { get { return currentWave; } }

	public List<Wave> Waves { get { return waves; } }

	/// <summary>The stage being played (0-based); before any stage starts, LevelParameter.LevelToLoad.</summary>
	public static int StageIndex { get { return startedStage >= 0 ? startedStage : LevelParameter.LevelToLoad; } }

	public static bool IsCastleStage { get { return StageIndex >= 0 && StageIndex <= 19; } }
	public static bool IsForestStage { get { return StageIndex >= 40 && StageIndex <= 58; } }
	public static bool IsRobotStage { get { return StageIndex == 19; } }
	public static bool IsUndeadStage { get { return StageIndex == 39; } }
	public static bool IsKingStage { get { return StageIndex == 59; } }

	public Bounds SpawnBounds { get { return spawnArea ? spawnArea.bounds : spawnBounds; } }

	public Bounds SpellBounds { get { return spellArea ? spellArea.bounds : spellBounds; } }

	void Awake()
	{
		GameManager.LevelManager = this;
		if (lightManager) GameManager.LightManager = lightManager;
		GameCycle.OnGameLoaded += OnGameLoaded;
		GameCycle.OnGameInit += OnGameInit;
		GameCycle.OnGameUnloaded += OnGameUnloaded;
	}

	void OnDestroy()
	{
		GameCycle.OnGameLoaded -= OnGameLoaded;
		GameCycle.OnGameInit -= OnGameInit;
		GameCycle.OnGameUnloaded -= OnGameUnloaded;
		// GameManager keeps it (destroyed, its values readable) until the next stage scene's one
		// registers: the gate opened after a boss's video, its scene unloaded, reads the stage won.
	}

	void OnGameLoaded()
	{
		PrepareStage(LevelParameter.LevelToLoad);
	}

	void OnGameInit()
	{
		StartStage(LevelParameter.LevelToLoad);
	}

	void OnGameUnloaded()
	{
		StopStage();
	}

	void Update()
	{
		if (playing) GameManager.UpdateCombo();
	}

	public GameObject GetKrinkle(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (GameObject prefab in krinklePrefabs)
			if (prefab != null && prefab.name == name) return prefab;
		return null;
	}

	/// <summary>
	/// Makes the stage of that index ready: fresh per-stage values, full castle, its waves made,
	/// CurrentWave the first one (not started).
	/// </summary>
	public void PrepareStage(int index)
	{
		StopStage();
		startedStage = index;
		GameManager.ResetStage();
		Castle c = GameManager.Castle;
		if (c) c.ResetLife();

		WaveManager.LoadGlobals(SpawnBounds);
		stage = WaveManager.LoadStage(index);
		prepared = true;
		if (stage == null)
		{
			Debug.LogError("[LevelManager] Stage " + index + " has no data");
			return;
		}
		for (int i = 0; i < stage.waves.Count; i++)
		{
			Wave wave = Wave.Create(transform, stage, i);
			wave.OnWaveFinished += OnWaveFinished;
			waves.Add(wave);
		}
		currentWave = waves.Count > 0 ? waves[0] : null;
	}

	/// <summary>Starts the stage of that index from its first wave (preparing it if needed).</summary>
	public void StartStage(int index)
	{
		if (!prepared || startedStage != index || playing) PrepareStage(index);
		if (stage == null) return;
		prepared = false;
		playing = true;
		Debug.Log("[LevelManager] Stage " + stage.id + " begins: " + waves.Count + " waves");
		if (waves.Count == 0)
		{
			Win();
			return;
		}
		BeginWave(0);
	}

	/// <summary>Removes the stage's waves and what they spawned.</summary>
	public void StopStage()
	{
		playing = false;
		prepared = false;
		CancelInvoke();
		foreach (Wave wave in waves)
		{
			if (!wave) continue;
			wave.OnWaveFinished -= OnWaveFinished;
			wave.Clear();
			Destroy(wave.gameObject);
		}
		waves.Clear();
		// CurrentWave stays (destroyed, its values readable) until the next stage is prepared: the
		// results screen reads its ID after unloading the stage for a retry or the next stage.
	}

	void BeginWave(int index)
	{
		currentWave = waves[index];
		Debug.Log("[LevelManager] Wave " + (index + 1) + "/" + waves.Count);
		currentWave.Begin();
	}

	void BeginNextWave()
	{
		if (!playing || currentWave == null) return;
		BeginWave(currentWave.Index + 1);
	}

	void OnWaveFinished(Wave wave)
	{
		if (!playing || wave != currentWave) return;
		Debug.Log("[LevelManager] Wave " + (wave.Index + 1) + "/" + waves.Count + " cleared");
		if (wave.Index + 1 < waves.Count) Invoke("BeginNextWave", stage.timeBetweenWaves);
		else Win();
	}

	public void RemoveSpawned(GameObject krinkle)
	{
		foreach (Wave wave in waves)
			if (wave) wave.RemoveSpawned(krinkle);
	}

	void Win()
	{
		if (!playing) return;
		GameManager.StageVictory = true;
		EndStage();
	}

	/// <summary>The castle has fallen.</summary>
	public void Lose()
	{
		if (!playing) return;
		GameManager.StageVictory = false;
		EndStage();
	}

	void EndStage()
	{
		playing = false;
		CancelInvoke("BeginNextWave");
		foreach (Wave wave in waves)
			if (wave) wave.Halt();
		GameManager.FinishCombo();
		Debug.Log("[LevelManager] Stage " + (stage != null ? stage.id : StageIndex + 1) + (GameManager.StageVictory ? " won" : " lost") + ", score " + GameManager.Score);
		GameCycle.FinishGame();
		if (!string.IsNullOrEmpty(resultsScreen)) Invoke("OpenResults", resultsDelay);
	}

	void OpenResults()
	{
		UIManager.ChangeToScreen(resultsScreen);
	}
}
