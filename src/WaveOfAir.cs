using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wave of air: a swipe sends a gust of wind away from the castle (towards -z). The gust is as wide
/// as the swipe (up to WidthMax), travels Reach metres, deals Air damage through its Attack and
/// pushes every enemy it meets Knockback metres back (bosses only take the damage). A gust that
/// carries WindMoveAheadAndDestroy is moved by that component instead.
/// </summary>
public class WaveOfAir : ManaSpell
{
	[System.Serializable]
	public class SpellUpgrade : ManaSpell.SpellUpgrade
	{
		/// <summary>Widest gust in metres (workshop "area").</summary>
		public float widthMax = 6f;
		/// <summary>Distance the gust travels.</summary>
		public float range = 20f;
		/// <summary>Distance an enemy is pushed back.</summary>
		public float knockback = 4f;
	}

	class Gust
	{
		public GameObject go;
		public bool selfMoved;
		public float travelled;
		public List<MovementMotor> hit = new List<MovementMotor>();
	}

	class Push
	{
		public Transform target;
		public float remaining;
	}

	class Effect
	{
		public GameObject go;
		public float timeLeft;
	}

	public List<SpellUpgrade> upgrades = new List<SpellUpgrade>();

	/// <summary>The gust: a BoxCollider trigger with an Attack.</summary>
	public GameObject gustPrefab;

	/// <summary>Narrowest gust.</summary>
	public float minWidth = 2f;
	/// <summary>Depth of the gust along z.</summary>
	public float gustDepth = 2f;
	/// <summary>Speed of the gust, in metres per second.</summary>
	public float gustSpeed = 15f;
	/// <summary>Speed at which a hit enemy is pushed back.</summary>
	public float pushSpeed = 12f;

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 5, shots = 4, manaRegen = 0.1f, destroyTime = 2, brokenRingTime = 7 };
	readonly List<Gust> gusts = new List<Gust>();
	readonly List<Push> pushes = new List<Push>();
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

	/// <summary>Workshop level, kept in the save (level_wind), clamped to the upgrades list.</summary>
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
			return SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_wind;
		}
		set
		{
			if (SaveGameVita.Instance == null || SaveGameVita.Instance.saveDataVita == null) return;
			SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_wind = value;
		}
	}

	Damage Damage { get { return new Damage(spellType, Upgrade.damage, false); } }
	float WidthMax { get { return Mathf.Max(minWidth, Upgrade.widthMax); } }
	float Reach { get { return Upgrade.range; } }
	/// <summary>How far back an enemy hit by the wind is pushed (workshop "knockback").</summary>
	float Knockback { get { return Upgrade.knockback; } }
	/// <summary>Share of the pool one gust costs: a full pool holds 'shots' gusts.</summary>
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
		spellType = Element.Air;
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
	/// New game: gusts and pushes stopped, regen delay and broken ring cleared, pool refilled.
	/// Called at game init and by ResetObject.
	/// </summary>
	void ResetSpellState()
	{
		foreach (Gust g in gusts) if (g.go != null && g.go.activeInHierarchy) Spawner.Destroy(g.go);
		gusts.Clear();
		pushes.Clear();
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

		UpdateGusts(dt);
		UpdatePushes(dt);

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
		get { return LockInteraction.LockAllSpells && LockInteraction.LockWaveOfAir; }
	}

	/// <summary>
	/// Sends a gust from the swipe's start row, centred on the swipe, as wide as the swipe along x
	/// (between minWidth and WidthMax).
	/// </summary>
	public void Cast(Vector3 from, Vector3 to)
	{
		if (!enabled) return;
		if (Locked) return;
		if (GameCycle.paused) return;

		SkillManager.TrySpellCast(this);

		float width = Mathf.Clamp(Mathf.Abs(to.x - from.x), minWidth, WidthMax);
		Vector3 start = new Vector3((from.x + to.x) * 0.5f, from.y, from.z);

		float cost = ManaCost;
		if (!CanCast(cost))
		{
			if (!disabledByMoon) SpawnTimed(lowManaPrefab, start, 1f);
			return;
		}

		SpendMana(cost);

		if (gustPrefab != null)
		{
			GameObject go = Spawner.Spawn(gustPrefab, start, gustPrefab.transform.rotation);

			BoxCollider box = go.GetComponent<BoxCollider>();
			Vector3 scale = go.transform.lossyScale;
			if (box != null)
			{
				box.isTrigger = true;
				box.size = new Vector3(width / Mathf.Max(0.0001f, Mathf.Abs(scale.x)), box.size.y, gustDepth / Mathf.Max(0.0001f, Mathf.Abs(scale.z)));
			}

			Attack attack = go.GetComponent<Attack>();
			if (attack != null) attack.Dmg = Damage;

			if (!go.activeSelf) go.SetActive(true);
			gusts.Add(new Gust { go = go, selfMoved = go.GetComponent<WindMoveAheadAndDestroy>() == null });
		}

		SkillManager.SpellCast(this);
	}

	void UpdateGusts(float dt)
	{
		for (int i = gusts.Count - 1; i >= 0; i--)
		{
			Gust g = gusts[i];
			if (g.go == null || !g.go.activeInHierarchy)
			{
				gusts.RemoveAt(i);
				continue;
			}

			if (g.selfMoved)
			{
				float step = gustSpeed * dt;
				g.go.transform.position += Vector3.back * step;
				g.travelled += step;
			}

			HitEnemies(g);

			if (g.selfMoved && g.travelled >= Reach)
			{
				gusts.RemoveAt(i);
				Spawner.Destroy(g.go);
			}
		}
	}

	/// <summary>Starts a push on every living, non-boss enemy inside the gust that it has not hit yet.</summary>
	void HitEnemies(Gust g)
	{
		Collider c = g.go.GetComponent<Collider>();
		Bounds b = c != null ? c.bounds : new Bounds(g.go.transform.position, new Vector3(minWidth, 1f, gustDepth));

		foreach (MovementMotor motor in FindObjectsOfType(typeof(MovementMotor)))
		{
			if (g.hit.Contains(motor)) continue;

			Vector3 p = motor.transform.position;
			if (p.x < b.min.x || p.x > b.max.x || p.z < b.min.z || p.z > b.max.z) continue;

			g.hit.Add(motor);

			Health health = motor.GetComponent<Health>();
			if (health != null && health.Dead) continue;
			if (motor.GetComponentInChildren<BossAI>() != null) continue;
			Krinkle krinkle = motor.GetComponent<Krinkle>();
			if (krinkle != null && krinkle.type == Krinkle.EnumType.Underground) continue;

			pushes.Add(new Push { target = motor.transform, remaining = Knockback });
		}
	}

	void UpdatePushes(float dt)
	{
		for (int i = pushes.Count - 1; i >= 0; i--)
		{
			Push p = pushes[i];
			if (p.target == null || !p.target.gameObject.activeInHierarchy)
			{
				pushes.RemoveAt(i);
				continue;
			}

			float step = Mathf.Min(p.remaining, pushSpeed * dt);
			p.target.position += Vector3.back * step;
			p.remaining -= step;
			if (p.remaining <= 0) pushes.RemoveAt(i);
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
