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

	class Bolt
	{
		public GameObject go;
		public float timeLeft;
	}

	class Effect
	{
		public GameObject go;
		public float timeLeft;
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
	readonly List<Bolt> bolts = new List<Bolt>();
	readonly List<Effect> effects = new List<Effect>();
	float chargeTarget = -1;

	#region Stats

	SpellUpgrade Upgrade
	{
		get { return upgrades.Count > 0 ? upgrades[Level] : defaultUpgrade; }
	}

	SpellUpgrade NextUpgrade
	{
		get { return upgrades.Count > 0 ? upgrades[Mathf.Min(Level + 1, upgrades.Count - 1)] : defaultUpgrade; }
	}

	/// <summary>
	/// The workshop level of the bolt, kept in the save (level_bolt) and clamped to the upgrades list.
	/// </summary>
	public override int Level
	{
		get
		{
			int saved = SavedLevel;
			if (saved >= 0 && saved != level)
			{
				level = saved;
				UpdateAttributes();
			}
			if (upgrades.Count == 0) return 0;
			return Mathf.Clamp(level, 0, upgrades.Count - 1);
		}
		set
		{
			level = value;
			SavedLevel = value;
			UpdateAttributes();
		}
	}

	int SavedLevel
	{
		get
		{
			if (SaveGameVita.Instance == null || SaveGameVita.Instance.saveDataVita == null) return -1;
			return SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_bolt;
		}
		set
		{
			if (SaveGameVita.Instance == null || SaveGameVita.Instance.saveDataVita == null) return;
			SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_bolt = value;
		}
	}

	Damage Damage { get { return new Damage(spellType, Upgrade.damage, false); } }
	float Radius { get { return Upgrade.radius; } }
	float Duration { get { return Upgrade.destroyTime; } }
	/// <summary>Share of the pool one bolt costs: a full pool holds 'shots' bolts.</summary>
	float ManaCost { get { return 1f / Mathf.Max(1f, Upgrade.shots); } }

	protected override float BrokenRingTime
	{
		get { return Upgrade.brokenRingTime > 0 ? Upgrade.brokenRingTime : base.BrokenRingTime; }
	}

	public int WorkshopDamage { get { return Upgrade.workshopDamage; } }
	public int WorkshopArea { get { return Upgrade.workshopArea; } }
	public int WorkshopManaRegen { get { return Upgrade.workshopManaRegen; } }
	public int WorkshopManaPool { get { return Upgrade.workshopManaPool; } }
	public int WorkshopDuration { get { return Upgrade.workshopDuration; } }
	public int NextWorkshopDamage { get { return NextUpgrade.workshopDamage; } }
	public int NextWorkshopArea { get { return NextUpgrade.workshopArea; } }
	public int NextWorkshopManaRegen { get { return NextUpgrade.workshopManaRegen; } }
	public int NextWorkshopManaPool { get { return NextUpgrade.workshopManaPool; } }
	public int NextWorkshopDuration { get { return NextUpgrade.workshopDuration; } }

	void UpdateAttributes()
	{
		if (mana == null) return;
		SpellUpgrade u = Upgrade;
		UpdateManaAttributes(u.manaRegen);
		mana.ManaCost = ManaCost;
	}

	#endregion

	#region Life cycle

	protected override void Awake()
	{
		spellType = Element.Energy;
		base.Awake();
		Instance = this;
		UpdateAttributes();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this) Instance = null;
	}

	protected override void OnGameInit()
	{
		bool wasBroken = isRingBroken;
		base.OnGameInit();
		UpdateAttributes();
		ResetSpellState();
		if (wasBroken) SkillManager.FinishBrokenRing(spellType);
	}

	/// <summary>
	/// New game: bolts and explosions removed, regen delay and broken ring cleared, pool refilled.
	/// Called at game init and by ResetObject.
	/// </summary>
	void ResetSpellState()
	{
		foreach (Bolt b in bolts) if (b.go != null) Spawner.Destroy(b.go);
		bolts.Clear();
		foreach (Effect e in effects) if (e.go != null) Spawner.Destroy(e.go);
		effects.Clear();

		if (isRingBroken)
		{
			isRingBroken = false;
			SkillManager.FinishBrokenRing(spellType);
		}
		regenDelayOn = false;
		waitTime = 0;
		chargeTarget = -1;
		UpdateAttributes();
		if (mana != null)
		{
			mana.enabled = true;
			// A ring meant to start empty is left to the HUD, which empties it when it opens.
			if (!mana.initEmpty) mana.FastRefill();
		}
	}

	void Update()
	{
		if (GameCycle.paused) return;
		float dt = Time.deltaTime;

		if (isRingBroken)
		{
			// The ring mends after BrokenRingTime; refill starts again from there.
			waitTime += dt;
			if (waitTime >= BrokenRingTime)
			{
				isRingBroken = false;
				regenDelayOn = false;
				waitTime = 0;
				mana.enabled = true;
				SkillManager.FinishBrokenRing(spellType);
			}
		}
		else if (regenDelayOn)
		{
			waitTime += dt;
			if (waitTime >= regenDelay)
			{
				regenDelayOn = false;
				mana.enabled = true;
			}
		}

		if (chargeTarget >= 0 && mana.CurrentMana >= chargeTarget)
		{
			chargeTarget = -1;
			UpdateAttributes();
		}

		for (int i = bolts.Count - 1; i >= 0; i--)
		{
			Bolt b = bolts[i];
			if (b.go == null || !b.go.activeInHierarchy)
			{
				bolts.RemoveAt(i);
				continue;
			}
			b.timeLeft -= dt;
			if (b.timeLeft <= 0) Explode(b.go);
		}

		for (int i = effects.Count - 1; i >= 0; i--)
		{
			Effect e = effects[i];
			e.timeLeft -= dt;
			if (e.timeLeft <= 0 || e.go == null)
			{
				effects.RemoveAt(i);
				if (e.go != null) Spawner.Destroy(e.go);
			}
		}
	}

	#endregion

	#region Casting

	bool Locked
	{
		// In a tutorial every spell is locked (LockAllSpells) except the ones whose own lock the
		// tutorial has cleared.
		get { return LockInteraction.LockAllSpells && LockInteraction.LockEnergyBolt; }
	}

	/// <summary>
	/// Lays a bolt at point (a ground point). Refused when the spell is not unlocked for the stage,
	/// locked (unless forced), the game is paused, the moon hides energy or there is too little mana
	/// with the ring already broken. Spending more mana than is left breaks the ring.
	/// </summary>
	public void Cast(Vector3 point, bool forced)
	{
		if (!enabled) return;
		if (!forced && Locked) return;
		if (GameCycle.paused) return;

		SkillManager.TrySpellCast(this);

		float cost = ManaCost;
		if (!CanCast(cost))
		{
			if (!disabledByMoon) SpawnTimed(lowManaPrefab, point, 1f);
			return;
		}

		SpendMana(cost);

		if (boltPrefab == null)
		{
			SpawnExplosion(point);
		}
		else
		{
			GameObject bolt = Spawner.Spawn(boltPrefab, point, boltPrefab.transform.rotation);
			if (!bolt.activeSelf) bolt.SetActive(true);
			bolts.Add(new Bolt { go = bolt, timeLeft = Duration });

			EnergyBoltMineScale mine = bolt.GetComponentInChildren<EnergyBoltMineScale>();
			if (mine != null && mine.target != null && growTime > 0)
			{
				mine.SetDuration(growTime);
			}
		}

		SkillManager.SpellCast(this);
	}

	/// <summary>The bolt touched an anti-magic area: it goes away without exploding.</summary>
	public void CancelExplosion(GameObject bolt)
	{
		int index = bolts.FindIndex(b => b.go == bolt);
		if (index < 0) return;

		bolts.RemoveAt(index);
		SpawnTimed(cancelPrefab, bolt.transform.position, 1f);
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
		if (explosionPrefab == null) return;

		GameObject explosion = Spawner.Spawn(explosionPrefab, position, explosionPrefab.transform.rotation);

		// The hit area is the collider, sized to the upgrade's radius; the visuals keep their scale.
		SphereCollider sphere = explosion.GetComponent<SphereCollider>();
		BoxCollider box = explosion.GetComponent<BoxCollider>();
		Vector3 scale = explosion.transform.lossyScale;
		if (sphere != null)
		{
			sphere.isTrigger = true;
			sphere.radius = Radius / Mathf.Max(0.0001f, Mathf.Abs(scale.x));
		}
		else if (box != null)
		{
			box.isTrigger = true;
			box.size = new Vector3(2 * Radius / Mathf.Max(0.0001f, Mathf.Abs(scale.x)), box.size.y, 2 * Radius / Mathf.Max(0.0001f, Mathf.Abs(scale.z)));
		}

		Attack attack = explosion.GetComponent<Attack>();
		if (attack != null) attack.Dmg = Damage;

		// Set up before the next physics step, when the trigger first meets the enemies.
		if (!explosion.activeSelf) explosion.SetActive(true);
		effects.Add(new Effect { go = explosion, timeLeft = explosionTime });
	}

	void SpawnTimed(GameObject prefab, Vector3 position, float time)
	{
		if (prefab == null) return;
		GameObject go = Spawner.Spawn(prefab, position, prefab.transform.rotation);
		if (!go.activeSelf) go.SetActive(true);
		effects.Add(new Effect { go = go, timeLeft = time });
	}

	/// <summary>
	/// Refills the pool by a share (1 = full, as the rage power-up gives), quickly rather than at
	/// once; it also ends a pending regen delay.
	/// </summary>
	public override void Charge(float percentage)
	{
		if (percentage <= 0 || mana == null) return;

		regenDelayOn = false;
		if (percentage >= 1)
		{
			chargeTarget = -1;
			UpdateAttributes();
			mana.FastRefill();
		}
		else
		{
			chargeTarget = Mathf.Min(1f, mana.CurrentMana + percentage);
			mana.refillRatePerSec = 4f;
		}
		mana.enabled = true;
	}

	#endregion
}
