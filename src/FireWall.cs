using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fire wall: a swipe raises a wall of fire across the lane (along x, at the swipe's row) that burns
/// the enemies walking through it for the upgrade's duration. Anti-fire areas cut the wall: no fire
/// and no damage inside them. The flames are laid out by FireWallAntiMagicAreaSplitter.
/// </summary>
public class FireWall : ManaSpell
{
	[System.Serializable]
	public class SpellUpgrade : ManaSpell.SpellUpgrade
	{
		/// <summary>Longest wall in metres (workshop "area").</summary>
		public float lengthMax = 8f;
		/// <summary>Thickness of the wall along z.</summary>
		public float depth = 1f;
	}

	class Wall
	{
		public List<GameObject> pieces = new List<GameObject>();
		public float timeLeft;
	}

	class Effect
	{
		public GameObject go;
		public float timeLeft;
	}

	/// <summary>Raised with "FireWall" each time a wall is cast.</summary>
	public static event Action<string> CastFire;

	public List<SpellUpgrade> upgrades = new List<SpellUpgrade>();

	/// <summary>The burning area of one wall piece: a BoxCollider trigger with an Attack.</summary>
	public GameObject wallPrefab;
	/// <summary>Flame mesh for the splitter (needs AdjustParticle).</summary>
	public GameObject flamePrefab;
	/// <summary>Trail mesh for the splitter.</summary>
	public GameObject trailPrefab;
	public FireWallAntiMagicAreaSplitter splitter;

	/// <summary>Shortest wall: a tap-like swipe still makes a wall this long.</summary>
	public float minLength = 1f;

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 10, shots = 3, manaRegen = 0.1f, destroyTime = 5, brokenRingTime = 7 };
	readonly List<Wall> walls = new List<Wall>();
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

	/// <summary>Workshop level, kept in the save (level_fire), clamped to the upgrades list.</summary>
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
			return SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_fire;
		}
		set
		{
			if (SaveGameVita.Instance == null || SaveGameVita.Instance.saveDataVita == null) return;
			SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_fire = value;
		}
	}

	Damage Damage { get { return new Damage(spellType, Upgrade.damage, false); } }
	float LengthMax { get { return Mathf.Max(minLength, Upgrade.lengthMax); } }
	float Depth { get { return Upgrade.depth; } }
	float Duration { get { return Upgrade.destroyTime; } }
	/// <summary>A full pool pays for 'shots' walls of the longest length.</summary>
	float ManaCost { get { return 1f / Mathf.Max(1f, Upgrade.shots); } }
	float ManaCostPerMeter { get { return ManaCost / LengthMax; } }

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
		UpdateManaAttributes(Upgrade.manaRegen, ManaCostPerMeter);
		mana.ManaCost = ManaCost;
	}

	#endregion

	#region Life cycle

	protected override void Awake()
	{
		spellType = Element.Fire;
		base.Awake();
		if (splitter == null) splitter = GetComponent<FireWallAntiMagicAreaSplitter>();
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
	/// New game: walls removed, regen delay and broken ring cleared, pool refilled. Called at game
	/// init and by ResetObject.
	/// </summary>
	void ResetSpellState()
	{
		foreach (Wall w in walls) RemoveWall(w);
		walls.Clear();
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

		for (int i = walls.Count - 1; i >= 0; i--)
		{
			Wall w = walls[i];
			w.timeLeft -= dt;
			if (w.timeLeft <= 0)
			{
				walls.RemoveAt(i);
				RemoveWall(w);
			}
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

	void RemoveWall(Wall w)
	{
		foreach (GameObject piece in w.pieces)
		{
			if (piece != null && piece.activeInHierarchy) Spawner.Destroy(piece);
		}
		w.pieces.Clear();
	}

	#endregion

	#region Casting

	bool Locked
	{
		get { return LockInteraction.LockAllSpells && LockInteraction.LockFireWall; }
	}

	/// <summary>
	/// Raises a wall along x from from.x towards to.x (at least minLength, at most LengthMax long),
	/// on the row halfway between the two points. Costs ManaCostPerMeter per metre.
	/// </summary>
	public void Cast(Vector3 from, Vector3 to)
	{
		if (!enabled) return;
		if (Locked) return;
		if (GameCycle.paused) return;

		SkillManager.TrySpellCast(this);

		float dx = to.x - from.x;
		float dir = dx >= 0 ? 1f : -1f;
		float length = Mathf.Clamp(Mathf.Abs(dx), minLength, LengthMax);
		float z = (from.z + to.z) * 0.5f;
		float y = from.y;
		float left = Mathf.Min(from.x, from.x + dir * length);
		float right = Mathf.Max(from.x, from.x + dir * length);

		float cost = length * ManaCostPerMeter;
		if (!CanCast(cost))
		{
			if (!disabledByMoon) SpawnTimed(lowManaPrefab, new Vector3((left + right) * 0.5f, y, z), 1f);
			return;
		}

		SpendMana(cost);

		Wall wall = new Wall { timeLeft = Duration };
		List<Range> pieces = Range.subtract_reverse(new List<Range> { new Range(left, right) }, AntiFireRanges(z));
		foreach (Range piece in pieces)
		{
			GameObject go = SpawnPiece(piece.x1, piece.x2, y, z);
			if (go != null) wall.pieces.Add(go);
		}
		walls.Add(wall);

		// The splitter draws the flames; it takes the wall right to left.
		if (splitter != null && flamePrefab != null && trailPrefab != null && wall.pieces.Count > 0)
		{
			GameObject key = wall.pieces[0];
			Vector3 rightEnd = new Vector3(right, y, z);
			Vector3 leftEnd = new Vector3(left, y, z);
			Vector3 scale = new Vector3(length, 1f, Depth);
			splitter.firewallInit(key, rightEnd, leftEnd, scale, flamePrefab, trailPrefab);
			splitter.firewallSetSize(key, rightEnd, leftEnd, scale);
			splitter.firewallDestroyOnTimeout(key, Duration);
		}

		if (CastFire != null) CastFire("FireWall");
		SkillManager.SpellCast(this);
	}

	GameObject SpawnPiece(float x1, float x2, float y, float z)
	{
		if (wallPrefab == null || x2 - x1 <= 0.0001f) return null;

		float length = x2 - x1;
		GameObject go = Spawner.Spawn(wallPrefab, new Vector3((x1 + x2) * 0.5f, y, z), wallPrefab.transform.rotation);

		BoxCollider box = go.GetComponent<BoxCollider>();
		Vector3 scale = go.transform.lossyScale;
		if (box != null)
		{
			box.isTrigger = true;
			box.size = new Vector3(length / Mathf.Max(0.0001f, Mathf.Abs(scale.x)), box.size.y, Depth / Mathf.Max(0.0001f, Mathf.Abs(scale.z)));
		}
		else
		{
			go.transform.localScale = new Vector3(length, go.transform.localScale.y, Depth);
		}

		Attack attack = go.GetComponent<Attack>();
		if (attack != null) attack.Dmg = Damage;

		if (!go.activeSelf) go.SetActive(true);
		return go;
	}

	/// <summary>x ranges (left, right) of the anti-fire areas crossing the row z.</summary>
	static List<Range> AntiFireRanges(float z)
	{
		List<Range> ranges = new List<Range>();
		int layer = LayerMask.NameToLayer("EnemiesTrigger");
		if (layer < 0) return ranges;

		Ray ray = new Ray(new Vector3(-99f, 0.5f, z), Vector3.right);
		List<Collider> blockers = new List<Collider>();
		foreach (RaycastHit hit in Physics.RaycastAll(ray, 9999f, 1 << layer))
		{
			AntiMagicArea area = hit.collider.GetComponent<AntiMagicArea>();
			if (area && area.antiMagicProperties.antiFire) blockers.Add(hit.collider);
		}
		blockers.Sort((a, b) => a.bounds.min.x.CompareTo(b.bounds.min.x));
		foreach (Collider c in blockers) ranges.Add(new Range(c.bounds.min.x, c.bounds.max.x));
		return ranges;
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
