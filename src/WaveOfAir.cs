using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wave of air: a swipe sends a gust of wind away from the castle (towards -z). The gust is as wide
/// as the swipe (up to WidthMax), travels Reach metres and deals Air damage through its Attack (the
/// enemy's ExternalForces pushes it back). A gust that carries WindMoveAheadAndDestroy is moved by
/// that component instead.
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
	}

	class Gust
	{
		public GameObject go;
		public bool selfMoved;
		public float travelled;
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

	readonly SpellUpgrade defaultUpgrade = new SpellUpgrade { damage = 5, shots = 4, manaRegen = 0.1f, destroyTime = 2, brokenRingTime = 7 };
	readonly List<Gust> gusts = new List<Gust>();

	protected override IList Upgrades { get { return upgrades; } }
	protected override ManaSpell.SpellUpgrade DefaultUpgrade { get { return defaultUpgrade; } }
	SpellUpgrade Upgrade { get { return (SpellUpgrade)CurrentUpgrade; } }
	float WidthMax { get { return Mathf.Max(minWidth, Upgrade.widthMax); } }
	float Reach { get { return Upgrade.range; } }

	#region Life cycle

	protected override void Awake()
	{
		spellType = Element.Air;
		base.Awake();
	}

	/// <summary>New game: as every spell, and the gusts stop.</summary>
	protected override void ResetSpellState()
	{
		foreach (Gust g in gusts) if (g.go != null && g.go.activeInHierarchy) Spawner.Destroy(g.go);
		gusts.Clear();
		base.ResetSpellState();
	}

	protected override void UpdateSpell(float dt)
	{
		UpdateGusts(dt);
	}

	#endregion

	#region Casting

	/// <summary>
	/// Sends a gust from the swipe's start row, centred on the swipe, as wide as the swipe along x
	/// (between minWidth and WidthMax).
	/// </summary>
	public void Cast(Vector3 from, Vector3 to)
	{
		float width = Mathf.Clamp(Mathf.Abs(to.x - from.x), minWidth, WidthMax);
		Vector3 start = new Vector3((from.x + to.x) * 0.5f, from.y, from.z);
		if (!MayCast(false) || !Pay(ManaCost, start)) return;

		GameObject go = SpawnArea(gustPrefab, start, width, gustDepth);
		if (go != null) gusts.Add(new Gust { go = go, selfMoved = go.GetComponent<WindMoveAheadAndDestroy>() == null });

		Casted(start);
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

			if (g.selfMoved && g.travelled >= Reach)
			{
				gusts.RemoveAt(i);
				Spawner.Destroy(g.go);
			}
		}
	}

	#endregion
}
