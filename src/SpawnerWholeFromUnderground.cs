using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hole left where an underground krinkle came up (UndergroundBury spawns it). For readyTime
/// seconds it is ready: the next squads send up to one member each through the ready holes
/// (Squad asks CountTotalReadyWholes / GetNextSpawnerWhole). A used or expired hole closes and
/// is removed after closeTime.
/// </summary>
public class SpawnerWholeFromUnderground : MonoBehaviour
{
	public float readyTime = 20f;
	public float closeTime = 1f;
	/// <summary>Height above the hole where the krinkle appears.</summary>
	public float spawnHeight = 0.5f;
	/// <summary>Shown while the hole is open (optional).</summary>
	public GameObject openVisual;

	static readonly List<SpawnerWholeFromUnderground> ready = new List<SpawnerWholeFromUnderground>();

	void OnEnable()
	{
		if (openVisual) openVisual.SetActive(true);
		if (!ready.Contains(this)) ready.Add(this);
		CancelInvoke();
		Invoke("Close", readyTime);
	}

	void OnDisable()
	{
		ready.Remove(this);
	}

	public static int CountTotalReadyWholes()
	{
		ready.RemoveAll(h => h == null);
		return ready.Count;
	}

	/// <summary>The oldest ready hole, or null when there is none.</summary>
	public static SpawnerWholeFromUnderground GetNextSpawnerWhole()
	{
		CountTotalReadyWholes();
		return ready.Count > 0 ? ready[0] : null;
	}

	/// <summary>Where a krinkle comes up through this hole; the hole is used up and closes.</summary>
	public Vector3 GetPositionToSpawnAndSetState()
	{
		Vector3 position = transform.position + Vector3.up * spawnHeight;
		Close();
		return position;
	}

	void Close()
	{
		if (!ready.Remove(this)) return;
		CancelInvoke("Close");
		if (openVisual) openVisual.SetActive(false);
		Invoke("Remove", closeTime);
	}

	void Remove()
	{
		Spawner.Destroy(gameObject);
	}
}
