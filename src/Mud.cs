using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mud: a swipe lays a strip of mud across the lane (along x, at the swipe's row) for the upgrade's
/// duration. Enemies stepping in take Earth damage and walk slower (their MovementMotor speed is
/// scaled by slowFactor while inside). Anti-earth areas cut the strip. The visuals are laid out by
/// MudAntiMagicAreaSplitter.
/// </summary>
public class Mud : ManaSpell
{
	[System.Serializable]
	public class SpellUpgrade : ManaSpell.SpellUpgrade
	{
		/// <summary>Longest strip in metres (workshop "area").</summary>
		public float lengthMax = 8f;
		/// <summary>Width of the strip along z.</summary>
		public float depth = 2f;
		/// <summary>Speed multiplier of enemies inside the mud.</summary>
		public float slowFactor = 0.5f;
	}

	/// <summary>Raised with "Mud" each time a strip is cast.</summary>
	public static event Action<string> CastMud;

	public static Mud Instance { get; private set; }

	public List<SpellUpgrade> upgrades = new List<SpellUpgrade>();

	/// <summary>The area of one strip piece: a BoxCollider trigger with an Attack (tagged "Mud").</summary>
	public GameObject stripPrefab;
	/// <summary>Mud mesh for the splitter (needs AdjustParticle).</summary>
	public GameObject mudPrefab;
	/// <summary>Trail mesh for the splitter.</summary>
	public GameObject trailPrefab;
	public MudAntiMagicAreaSplitter splitter;

	/// <summary>Shortest strip: a tap-like swipe still makes a strip this long.</summary>
	public float minLength = 1f;

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 5, shots = 3, manaRegen = 0.1f, destroyTime = 5, brokenRingTime = 7 };
	/// <summary>The pieces of the strips on the ground.</summary>
	readonly List<GameObject> pieces = new List<GameObject>();
	/// <summary>Enemies slowed by the mud, with the speed they had before.</summary>
	readonly Dictionary<MovementMotor, float> slowed = new Dictionary<MovementMotor, float>();

	protected override IList Upgrades { get { return upgrades; } }
	protected override ManaSpell.SpellUpgrade DefaultUpgrade { get { return defaultUpgrade; } }
	public float LengthMax { get { return Mathf.Max(minLength, ((SpellUpgrade)CurrentUpgrade).lengthMax); } }
	public float Depth { get { return ((SpellUpgrade)CurrentUpgrade).depth; } }
	float SlowFactor { get { return Mathf.Clamp01(((SpellUpgrade)CurrentUpgrade).slowFactor); } }
	/// <summary>A full pool pays for 'shots' strips of the longest length.</summary>
	protected override float ManaCostPerMeter { get { return ManaCost / LengthMax; } }

	protected override void Awake()
	{
		spellType = Element.Earth;
		base.Awake();
		Instance = this;
		if (splitter == null) splitter = GetComponent<MudAntiMagicAreaSplitter>();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RestoreAll();
		if (Instance == this) Instance = null;
	}

	/// <summary>New game: as every spell, and the slowed enemies get their speed back.</summary>
	protected override void ResetSpellState()
	{
		base.ResetSpellState();
		pieces.Clear();
		RestoreAll();
	}

	protected override void UpdateSpell(float dt)
	{
		pieces.RemoveAll(p => p == null || !p.activeInHierarchy);
		UpdateSlowed();
	}

	/// <summary>
	/// Slows the enemies standing in a strip and gives the others their speed back. A speed changed by
	/// someone else meanwhile is left as it is.
	/// </summary>
	void UpdateSlowed()
	{
		List<MovementMotor> inside = new List<MovementMotor>();
		if (pieces.Count > 0)
		{
			foreach (MovementMotor motor in FindObjectsOfType(typeof(MovementMotor)))
			{
				if (IsInMud(motor.transform.position)) inside.Add(motor);
			}
		}

		foreach (MovementMotor motor in inside)
		{
			if (!slowed.ContainsKey(motor))
			{
				slowed[motor] = motor.speed;
				motor.speed = motor.speed * SlowFactor;
			}
		}

		List<MovementMotor> released = new List<MovementMotor>();
		foreach (KeyValuePair<MovementMotor, float> pair in slowed)
		{
			if (!inside.Contains(pair.Key)) released.Add(pair.Key);
		}
		foreach (MovementMotor motor in released) Restore(motor);
	}

	bool IsInMud(Vector3 position)
	{
		foreach (GameObject piece in pieces)
		{
			Collider c = piece.GetComponent<Collider>();
			Bounds b = c != null ? c.bounds : new Bounds(piece.transform.position, piece.transform.lossyScale);
			if (position.x >= b.min.x && position.x <= b.max.x && position.z >= b.min.z && position.z <= b.max.z)
			{
				return true;
			}
		}
		return false;
	}

	void Restore(MovementMotor motor)
	{
		float original = slowed[motor];
		slowed.Remove(motor);
		if (motor != null && Mathf.Approximately(motor.speed, original * SlowFactor))
		{
			motor.speed = original;
		}
	}

	void RestoreAll()
	{
		foreach (MovementMotor motor in new List<MovementMotor>(slowed.Keys)) Restore(motor);
	}

	/// <summary>
	/// Lays a strip along x from from.x towards to.x (at least minLength, at most LengthMax long),
	/// on the row halfway between the two points. Costs ManaCostPerMeter per metre.
	/// </summary>
	public void Cast(Vector3 from, Vector3 to)
	{
		Vector3 leftEnd, rightEnd;
		List<GameObject> strip = CastStrip(stripPrefab, from, to, minLength, LengthMax, Depth, out leftEnd, out rightEnd);
		if (strip == null) return;

		// The king's earthquake stops at mud (it looks for this tag).
		foreach (GameObject piece in strip) piece.tag = "Mud";
		pieces.AddRange(strip);

		// The splitter draws the mud; it takes the strip left to right.
		if (splitter != null && mudPrefab != null && trailPrefab != null && strip.Count > 0)
		{
			Vector3 scale = new Vector3(rightEnd.x - leftEnd.x, 1f, Depth);
			splitter.mudInit(strip[0], leftEnd, rightEnd, scale, mudPrefab, trailPrefab);
			splitter.mudSetSize(strip[0], leftEnd, rightEnd, scale);
			splitter.mudDestroyOnTimeout(strip[0], Duration);
		}

		if (CastMud != null) CastMud("Mud");
		Casted(new Vector3((leftEnd.x + rightEnd.x) * 0.5f, leftEnd.y, leftEnd.z));
	}
}
