using System.Collections;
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

	protected override IList Upgrades { get { return upgrades; } }
	protected override ManaSpell.SpellUpgrade DefaultUpgrade { get { return defaultUpgrade; } }
	SpellUpgrade Upgrade { get { return (SpellUpgrade)CurrentUpgrade; } }
	float WidthMax { get { return Mathf.Max(minWidth, Upgrade.widthMax); } }
	float Reach { get { return Upgrade.range; } }
	/// <summary>How far back an enemy hit by the wind is pushed (workshop "knockback").</summary>
	float Knockback { get { return Upgrade.knockback; } }

	#region Life cycle

	protected override void Awake()
	{
		spellType = Element.Air;
		base.Awake();
	}

	/// <summary>New game: as every spell, and the gusts and pushes stop.</summary>
	protected override void ResetSpellState()
	{
		foreach (Gust g in gusts) if (g.go != null && g.go.activeInHierarchy) Spawner.Destroy(g.go);
		gusts.Clear();
		pushes.Clear();
		base.ResetSpellState();
	}

	protected override void UpdateSpell(float dt)
	{
		UpdateGusts(dt);
		UpdatePushes(dt);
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

	#endregion
}
