using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crown of ice: held on a point, it raises an ice crown there. Every enemy within Radius takes
/// Water damage (the crown's Attack) and is frozen for FrozenTime (by its ExternalForces); the
/// crown melts away when the freeze ends.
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

	public List<SpellUpgrade> upgrades = new List<SpellUpgrade>();

	/// <summary>The crown: a trigger collider with an Attack, optionally a CrownOfIceAnimation.</summary>
	public GameObject crownPrefab;

	/// <summary>Seconds the melting (CrownOfIceAnimation.PlayExit) is shown before removal.</summary>
	public float exitTime = 0.5f;

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 5, shots = 3, manaRegen = 0.1f, destroyTime = 3, brokenRingTime = 7 };
	readonly List<Crown> crowns = new List<Crown>();

	protected override IList Upgrades { get { return upgrades; } }
	protected override ManaSpell.SpellUpgrade DefaultUpgrade { get { return defaultUpgrade; } }
	float Radius { get { return ((SpellUpgrade)CurrentUpgrade).radius; } }
	/// <summary>Seconds the enemies under the crown stay frozen (the upgrade's destroyTime).</summary>
	public float FrozenTime { get { return Duration; } }

	protected override void Awake()
	{
		spellType = Element.Water;
		base.Awake();
	}

	protected override void ResetSpellState()
	{
		foreach (Crown c in crowns) if (c.go != null && c.go.activeInHierarchy) Spawner.Destroy(c.go);
		crowns.Clear();
		base.ResetSpellState();
	}

	/// <summary>
	/// Raises a crown at point. When refused for lack of mana or by the moon the hold is aborted
	/// (SkillManager.AbortIce).
	/// </summary>
	public void Cast(Vector3 point)
	{
		if (!MayCast(false)) return;
		if (!Pay(ManaCost, point))
		{
			SkillManager.AbortIce();
			return;
		}

		GameObject go = SpawnArea(crownPrefab, point, 2 * Radius, 2 * Radius);
		if (go != null) crowns.Add(new Crown { go = go, timeLeft = FrozenTime });

		Casted(point);
	}

	protected override void UpdateSpell(float dt)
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
}
