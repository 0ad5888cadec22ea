using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wave of a stage (a child of the LevelManager). Once begun, its clock runs (not while
/// paused) and each squad is enabled, and so spawned, at its spawn time; barrels roll in at
/// theirs. The wave is finished when every squad has spawned and its krinkles are dead or gone
/// (each squad reported its last member, or none is left alive), or when it is terminated; then
/// it tells its LevelManager. ID is the stage number (1-based) and the star
/// thresholds and bonus are the stage's, so the results read them from the current wave.
/// </summary>
public class Wave : MonoBehaviour
{
	public int ID;
	public int Index;
	public bool Pause;
	public int NoDmgBonus;
	public int MinPoint2Star;
	public int MinPoint3Star;

	public List<GameObject> SpawnedKrinkles = new List<GameObject>();
	public List<Health> SpawnedBarrels = new List<Health>();

	public event Action<Wave> OnWaveFinished;

	class PendingBarrel
	{
		public WaveManager.BarrelInfo info;
		public bool spawned;
	}

	readonly List<Squad> squads = new List<Squad>();
	readonly List<Squad> spawnedSquads = new List<Squad>();
	readonly List<PendingBarrel> barrels = new List<PendingBarrel>();
	Dictionary<string, int> levels = new Dictionary<string, int>();
	int defaultLevel;
	int finishedSquads;
	float time;
	bool running;
	bool finished;
	int spawnCount;

	public float CurrentWaveTimeSec { get { return time; } }

	public bool Finished { get { return finished; } }

	/// <summary>Makes the wave object with its squads (not started).</summary>
	public static Wave Create(Transform parent, WaveManager.StageInfo stage, int index)
	{
		GameObject go = new GameObject("Wave " + index);
		go.transform.parent = parent;
		Wave wave = go.AddComponent<Wave>();
		wave.ID = stage.id;
		wave.Index = index;
		wave.NoDmgBonus = stage.noDmgBonus;
		wave.MinPoint2Star = stage.minPoint2Star;
		wave.MinPoint3Star = stage.minPoint3Star;
		wave.levels = stage.levels;
		wave.defaultLevel = stage.defaultLevel;

		WaveManager.WaveInfo info = stage.waves[index];
		for (int i = 0; i < info.squads.Count; i++)
		{
			Squad.Resource resource = WaveManager.Resolve(info.squads[i]);
			if (resource == null) continue;
			wave.squads.Add(Squad.Create(wave, "Squad " + i, resource));
		}
		foreach (WaveManager.BarrelInfo barrel in info.barrels)
			wave.barrels.Add(new PendingBarrel { info = barrel });
		return wave;
	}

	/// <summary>Starts the clock; a wave with no squads is finished at once.</summary>
	public void Begin()
	{
		if (running || finished) return;
		running = true;
		time = 0f;
		CheckFinished();
	}

	void Update()
	{
		if (!running) return;
		if (!Pause) time += Time.deltaTime;

		foreach (Squad squad in squads)
		{
			if (spawnedSquads.Contains(squad) || squad.SpawnTime > time) continue;
			spawnedSquads.Add(squad);
			int before = spawnCount;
			squad.enabled = true;
			// A squad none of whose krinkles exists has nobody to report its end.
			if (spawnCount == before) finishedSquads++;
		}

		foreach (PendingBarrel barrel in barrels)
		{
			if (barrel.spawned || barrel.info.spawnTime > time) continue;
			barrel.spawned = true;
			SpawnBarrel(barrel.info.content, barrel.info.x, barrel.info.z);
		}

		CheckFinished();
	}

	void CheckFinished()
	{
		if (!running || finished) return;
		if (spawnedSquads.Count < squads.Count) return;
		if (finishedSquads < squads.Count && !AllGone()) return;
		Finish();
	}

	void Finish()
	{
		running = false;
		finished = true;
		if (OnWaveFinished != null) OnWaveFinished(this);
	}

	/// <summary>Every krinkle it spawned is dead or gone (e.g. taken back by the pool).</summary>
	bool AllGone()
	{
		foreach (GameObject k in SpawnedKrinkles)
		{
			if (k == null || !k.activeInHierarchy) continue;
			Health h = k.GetComponent<Health>();
			if (h == null || !h.Dead) return false;
		}
		return true;
	}

	/// <summary>Called by Squad.OnEnable for each member it spawns.</summary>
	public void AddSpawnedKrinkles(GameObject krinkle)
	{
		spawnCount++;
		if (krinkle.GetComponentInChildren<BarrelAI>() != null)
		{
			Health h = krinkle.GetComponent<Health>();
			if (h != null && !SpawnedBarrels.Contains(h)) SpawnedBarrels.Add(h);
			return;
		}
		if (!SpawnedKrinkles.Contains(krinkle)) SpawnedKrinkles.Add(krinkle);
	}

	public void RemoveSpawned(GameObject krinkle)
	{
		SpawnedKrinkles.Remove(krinkle);
		Health h = krinkle.GetComponent<Health>();
		if (h != null) SpawnedBarrels.Remove(h);
	}

	/// <summary>The level (index into Health.healths) krinkles of this type have in the stage.</summary>
	public int GetLevel(string type)
	{
		int level;
		return type != null && levels.TryGetValue(type, out level) ? level : defaultLevel;
	}

	/// <summary>A squad has lost its last member.</summary>
	public void SquadFinished()
	{
		finishedSquads++;
		CheckFinished();
	}

	/// <summary>
	/// Ends the wave now (a boss is beaten): no more spawns, the ordinary members of every squad
	/// are killed without points, and the wave is finished.
	/// </summary>
	public void Terminate()
	{
		if (finished) return;
		foreach (Squad squad in squads)
			if (spawnedSquads.Contains(squad)) squad.Terminate();
		Finish();
	}

	/// <summary>Stops the clock: nothing more spawns (the stage has ended).</summary>
	public void Halt()
	{
		running = false;
	}

	/// <summary>Stops the wave and removes whatever it spawned (the stage is left or restarted).</summary>
	public void Clear()
	{
		running = false;
		finished = true;
		foreach (Squad squad in squads)
			if (squad) squad.Reset();
		foreach (GameObject k in new List<GameObject>(SpawnedKrinkles))
			if (k && k.activeInHierarchy) Spawner.Destroy(k);
		foreach (Health b in new List<Health>(SpawnedBarrels))
			if (b && b.gameObject.activeInHierarchy) Spawner.Destroy(b.gameObject);
		SpawnedKrinkles.Clear();
		SpawnedBarrels.Clear();
	}

	/// <summary>The live krinkle nearest the castle (largest z), or null.</summary>
	public Transform MostAdvancedKrinkle
	{
		get
		{
			Transform best = null;
			foreach (GameObject k in SpawnedKrinkles)
			{
				if (k == null || !k.activeInHierarchy) continue;
				Health h = k.GetComponent<Health>();
				if (h != null && h.Dead) continue;
				Transform t = k.transform;
				if (best == null || t.position.z > best.position.z) best = t;
			}
			return best;
		}
	}

	/// <summary>Rolls in a barrel carrying the named power-up at (0, z); it counts in SpawnedBarrels.</summary>
	public void ForceSpawnBarrel(string content, float z)
	{
		SpawnBarrel(content, 0f, z);
	}

	/// <summary>
	/// The barrel prefab is the stage's krinkle "Barrel&lt;content&gt;" (else "Barrel"); it is
	/// dropped just above the ground at (x, z) and rolls to the castle.
	/// </summary>
	public GameObject SpawnBarrel(string content, float x, float z)
	{
		GameObject prefab = GameManager.GetKrinkle("Barrel" + content);
		if (prefab == null) prefab = GameManager.GetKrinkle("Barrel");
		if (prefab == null)
		{
			Debug.LogError("[Wave] No barrel prefab for " + content);
			return null;
		}
		Vector3 position = new Vector3(x, GameManager.SpawnBounds.center.y + 1f, z);
		GameObject barrel = Spawner.Spawn(prefab, position, Quaternion.identity);
		barrel.SetActive(true);
		BarrelAI ai = barrel.GetComponentInChildren<BarrelAI>();
		if (ai != null && !string.IsNullOrEmpty(content)) ai.content = content;
		Health health = barrel.GetComponent<Health>();
		if (health != null && !SpawnedBarrels.Contains(health)) SpawnedBarrels.Add(health);
		return barrel;
	}
}
