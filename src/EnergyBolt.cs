using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Energy bolt: a tap lays a bolt on the ground. The bolt grows like a mine and explodes when an
/// enemy touches it (EnergyBoltExplodeTrigger calls forceExplosion) or when its time runs out; it
/// fizzles without damage on an anti-magic area (CancelExplosion). The explosion is an Attack with
/// Energy damage over the upgrade's radius.
/// </summary>
public class EnergyBolt : ManaSpell
{
	[System.Serializable]
	public class SpellUpgrade : ManaSpell.SpellUpgrade
	{
		/// <summary>Radius of the explosion (workshop "area").</summary>
		public float radius = 2f;
	}

	public static EnergyBolt Instance { get; private set; }

	public List<SpellUpgrade> upgrades = new List<SpellUpgrade>();

	/// <summary>The bolt laid on the ground: a child trigger with EnergyBoltExplodeTrigger, and an
	/// optional EnergyBoltMineScale. Do not pool it (the trigger keeps its hit flags).</summary>
	public GameObject boltPrefab;
	/// <summary>The explosion: a trigger collider with an Attack.</summary>
	public GameObject explosionPrefab;
	/// <summary>Optional fizzle effect shown when a bolt lands on an anti-magic area.</summary>
	public GameObject cancelPrefab;

	/// <summary>Seconds the bolt takes to grow to full size.</summary>
	public float growTime = 0.3f;
	/// <summary>Seconds the explosion stays (and can hit) before it is removed.</summary>
	public float explosionTime = 0.5f;

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 10, shots = 5, manaRegen = 0.1f, destroyTime = 5, brokenRingTime = 7 };
	readonly List<Timed> bolts = new List<Timed>();

	protected override IList Upgrades { get { return upgrades; } }
	protected override ManaSpell.SpellUpgrade DefaultUpgrade { get { return defaultUpgrade; } }
	float Radius { get { return ((SpellUpgrade)CurrentUpgrade).radius; } }

	protected override void Awake()
	{
		spellType = Element.Energy;
		base.Awake();
		Instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this) Instance = null;
	}

	protected override void ResetSpellState()
	{
		foreach (Timed b in bolts) if (b.go != null) Spawner.Destroy(b.go);
		bolts.Clear();
		base.ResetSpellState();
	}

	protected override void UpdateSpell(float dt)
	{
		for (int i = bolts.Count - 1; i >= 0; i--)
		{
			Timed b = bolts[i];
			if (b.go == null || !b.go.activeInHierarchy)
			{
				bolts.RemoveAt(i);
				continue;
			}
			b.timeLeft -= dt;
			if (b.timeLeft <= 0) Explode(b.go);
		}
	}

	/// <summary>
	/// Lays a bolt at point (a ground point). Refused when the spell is not unlocked for the stage,
	/// locked (unless forced), the game is paused, the moon hides energy or there is too little mana
	/// with the ring already broken. Spending more mana than is left breaks the ring.
	/// </summary>
	public void Cast(Vector3 point, bool forced)
	{
		if (!MayCast(forced) || !Pay(ManaCost, point)) return;

		if (boltPrefab == null)
		{
			SpawnExplosion(point);
		}
		else
		{
			GameObject bolt = SpawnActive(boltPrefab, point);
			bolts.Add(new Timed { go = bolt, timeLeft = Duration });

			EnergyBoltMineScale mine = bolt.GetComponentInChildren<EnergyBoltMineScale>();
			if (mine != null && mine.target != null && growTime > 0)
			{
				mine.SetDuration(growTime);
			}
		}

		Casted(point);
	}

	/// <summary>The bolt touched an anti-magic area: it goes away without exploding.</summary>
	public void CancelExplosion(GameObject bolt)
	{
		int index = bolts.FindIndex(b => b.go == bolt);
		if (index < 0) return;

		bolts.RemoveAt(index);
		Keep(SpawnActive(cancelPrefab, bolt.transform.position), 1f);
		Spawner.Destroy(bolt);
	}

	/// <summary>An enemy touched the bolt: it explodes now.</summary>
	public void forceExplosion(GameObject bolt)
	{
		Explode(bolt);
	}

	void Explode(GameObject bolt)
	{
		int index = bolts.FindIndex(b => b.go == bolt);
		if (index < 0) return;

		bolts.RemoveAt(index);
		Vector3 position = bolt.transform.position;
		Spawner.Destroy(bolt);
		SpawnExplosion(position);
	}

	void SpawnExplosion(Vector3 position)
	{
		// The hit area is the collider, sized to the upgrade's radius; the visuals keep their scale.
		Keep(SpawnArea(explosionPrefab, position, 2 * Radius, 2 * Radius), explosionTime);
	}
}
