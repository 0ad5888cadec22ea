using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Water that carries damage (a puddle or swamp pool with a trigger collider): a hit on it
/// (Attack's water damage) reaches every creature standing in it, and with cascade on it flows on
/// into the connected waters. Each hit is passed once per water, so loops of waters are safe.
/// </summary>
public class WaterDamageChannelingCascade : MonoBehaviour
{
	public List<WaterDamageChannelingCascade> connected = new List<WaterDamageChannelingCascade>();

	readonly List<Health> inside = new List<Health>();
	Damage lastDamage;

	void OnDisable()
	{
		inside.Clear();
	}

	void OnTriggerEnter(Collider other)
	{
		Health h = other.GetComponent<Health>();
		if (h != null && !inside.Contains(h)) inside.Add(h);
	}

	void OnTriggerExit(Collider other)
	{
		Health h = other.GetComponent<Health>();
		if (h != null) inside.Remove(h);
	}

	public void TakeDamage(Damage damage, bool cascade)
	{
		if (damage == null || ReferenceEquals(damage, lastDamage)) return;
		lastDamage = damage;
		foreach (Health h in new List<Health>(inside))
			if (h != null && !h.Dead) h.TakeDamage(damage, true);
		if (!cascade) return;
		foreach (WaterDamageChannelingCascade water in connected)
			if (water != null && water.isActiveAndEnabled) water.TakeDamage(damage, true);
	}
}
