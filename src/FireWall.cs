using System;
using System.Collections;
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

	protected override IList Upgrades { get { return upgrades; } }
	protected override ManaSpell.SpellUpgrade DefaultUpgrade { get { return defaultUpgrade; } }
	float LengthMax { get { return Mathf.Max(minLength, ((SpellUpgrade)CurrentUpgrade).lengthMax); } }
	float Depth { get { return ((SpellUpgrade)CurrentUpgrade).depth; } }
	/// <summary>A full pool pays for 'shots' walls of the longest length.</summary>
	protected override float ManaCostPerMeter { get { return ManaCost / LengthMax; } }

	protected override void Awake()
	{
		spellType = Element.Fire;
		base.Awake();
		if (splitter == null) splitter = GetComponent<FireWallAntiMagicAreaSplitter>();
	}

	/// <summary>
	/// Raises a wall along x from from.x towards to.x (at least minLength, at most LengthMax long),
	/// on the row halfway between the two points. Costs ManaCostPerMeter per metre.
	/// </summary>
	public void Cast(Vector3 from, Vector3 to)
	{
		Vector3 leftEnd, rightEnd;
		List<GameObject> pieces = CastStrip(wallPrefab, from, to, minLength, LengthMax, Depth, out leftEnd, out rightEnd);
		if (pieces == null) return;

		// The splitter draws the flames; it takes the wall right to left.
		if (splitter != null && flamePrefab != null && trailPrefab != null && pieces.Count > 0)
		{
			Vector3 scale = new Vector3(rightEnd.x - leftEnd.x, 1f, Depth);
			splitter.firewallInit(pieces[0], rightEnd, leftEnd, scale, flamePrefab, trailPrefab);
			splitter.firewallSetSize(pieces[0], rightEnd, leftEnd, scale);
			splitter.firewallDestroyOnTimeout(pieces[0], Duration);
		}

		if (CastFire != null) CastFire("FireWall");
		Casted(new Vector3((leftEnd.x + rightEnd.x) * 0.5f, leftEnd.y, leftEnd.z));
	}
}
