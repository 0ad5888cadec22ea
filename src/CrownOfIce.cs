using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crown of ice: held on a point, it raises an ice crown there. Every enemy within Radius takes
/// Water damage (the crown's Attack) and is frozen for FrozenTime (ExternalForces.Stop); the crown
/// melts away when the freeze ends.
/// </summary>
public class CrownOfIce : ManaSpell
{
	[System.Serializable]
	public class SpellUpgrade : ManaSpell.SpellUpgrade
	{
		/// <summary>Radius of the crown (workshop "area").</summary>
		public float radius = 2.5f;
	}

	class Crown
	{
		public GameObject go;
		public float timeLeft;
		public bool melting;
	}

	class Effect
	{
		public GameObject go;
		public float timeLeft;
	}

	public List<SpellUpgrade> upgrades = new List<SpellUpgrade>();

	/// <summary>The crown: a trigger collider with an Attack, optionally a CrownOfIceAnimation.</summary>
	public GameObject crownPrefab;

	/// <summary>Seconds the melting (CrownOfIceAnimation.PlayExit) is shown before removal.</summary>
	public float exitTime = 0.5f;

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 5, shots = 3, manaRegen = 0.1f, destroyTime = 3, brokenRingTime = 7 };
	readonly List<Crown> crowns = new List<Crown>();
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

	/// <summary>Workshop level, kept in the save (level_ice), clamped to the upgrades list.</summary>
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
			return SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_ice;
		}
		set
		{
			if (SaveGameVita.Instance == null || SaveGameVita.Instance.saveDataVita == null) return;
			SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_ice = value;
		}
	}

	Damage Damage { get { return new Damage(spellType, Upgrade.damage, false); } }
	float Radius { get { return Upgrade.radius; } }
	/// <summary>Seconds the enemies under the crown stay frozen (the upgrade's destroyTime).</summary>
	public float FrozenTime { get { return Upgrade.destroyTime; } }
	/// <summary>Share of the pool one crown costs: a full pool holds 'shots' crowns.</summary>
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
		spellType = Element.Water;
		base.Awake();
		UpdateAttributes();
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
	/// New game: crowns removed, regen delay and broken ring cleared, pool refilled.
	/// Called at game init and by ResetObject.
	/// </summary>
	void ResetSpellState()
	{
		foreach (Crown c in crowns) if (c.go != null && c.go.activeInHierarchy) Spawner.Destroy(c.go);
		crowns.Clear();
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

		UpdateCrowns(dt);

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
		get { return LockInteraction.LockAllSpells && LockInteraction.LockIceCrown; }
	}

	/// <summary>
	/// Raises a crown at point. When refused for lack of mana or by the moon the hold is aborted
	/// (SkillManager.AbortIce).
	/// </summary>
	public void Cast(Vector3 point)
	{
		if (!enabled) return;
		if (Locked) return;
		if (GameCycle.paused) return;

		SkillManager.TrySpellCast(this);

		float cost = ManaCost;
		if (!CanCast(cost))
		{
			if (!disabledByMoon) SpawnTimed(lowManaPrefab, point, 1f);
			SkillManager.AbortIce();
			return;
		}

		SpendMana(cost);

		if (crownPrefab != null)
		{
			GameObject go = Spawner.Spawn(crownPrefab, point, crownPrefab.transform.rotation);

			SphereCollider sphere = go.GetComponent<SphereCollider>();
			BoxCollider box = go.GetComponent<BoxCollider>();
			Vector3 scale = go.transform.lossyScale;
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

			Attack attack = go.GetComponent<Attack>();
			if (attack != null) attack.Dmg = Damage;

			if (!go.activeSelf) go.SetActive(true);
			crowns.Add(new Crown { go = go, timeLeft = FrozenTime });
		}

		Freeze(point);

		SkillManager.SpellCast(this);
	}

	/// <summary>Stops every enemy whose centre is within Radius of point (on the ground plane).</summary>
	void Freeze(Vector3 point)
	{
		float r2 = Radius * Radius;
		foreach (ExternalForces forces in FindObjectsOfType(typeof(ExternalForces)))
		{
			Vector3 p = forces.transform.position;
			float dx = p.x - point.x;
			float dz = p.z - point.z;
			if (dx * dx + dz * dz > r2) continue;

			forces.Stop(FrozenTime);
		}
	}

	void UpdateCrowns(float dt)
	{
		for (int i = crowns.Count - 1; i >= 0; i--)
		{
			Crown c = crowns[i];
			if (c.go == null || !c.go.activeInHierarchy)
			{
				crowns.RemoveAt(i);
				continue;
			}

			c.timeLeft -= dt;
			if (c.timeLeft > 0) continue;

			if (!c.melting && exitTime > 0)
			{
				c.melting = true;
				c.timeLeft = exitTime;
				CrownOfIceAnimation anim = c.go.GetComponentInChildren<CrownOfIceAnimation>();
				if (anim != null && anim.GetComponent<Animator>() != null) anim.PlayExit();
				continue;
			}

			crowns.RemoveAt(i);
			Spawner.Destroy(c.go);
		}
	}

	void SpawnTimed(GameObject prefab, Vector3 position, float time)
	{
		if (prefab == null) return;
		GameObject go = Spawner.Spawn(prefab, position, prefab.transform.rotation);
		if (!go.activeSelf) go.SetActive(true);
		effects.Add(new Effect { go = go, timeLeft = time });
	}

	/// <summary>Refills the pool by a share (1 = full), quickly; ends a pending regen delay.</summary>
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
