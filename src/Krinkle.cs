using UnityEngine;

/// <summary>
/// The krinkle root: its kind, the damage it does to the castle, its points, and its place in
/// the stage. A squad (or a boss, for its minions) calls Init after spawning; death gives points
/// and tells the squad once; Destroy removes it (back to the pool when cached).
/// </summary>
public class Krinkle : MonoBehaviour
{
	public enum EnumType
	{
		Normal,
		Fire,
		Air,
		Earth,
		Water,
		Flyer,
		Invisible,
		Underground,
		Robot,
		Undead,
		King
	}

	public EnumType type;

	/// <summary>What one castle attack does.</summary>
	public Damage damage = new Damage(Element.None, 10f, true);

	/// <summary>Points for a kill; 0 takes the default of the type (see DefaultPoints).</summary>
	public int points;

	/// <summary>The AI on the child object; found in Awake when not wired.</summary>
	public AI krinkleAI;

	bool onFire;
	Squad squad;
	bool reported;
	bool removed;

	Health health;
	Rigidbody body;
	Collider bodyCollider;
	bool bodyKinematic;
	Vector3 spawnScale;

	public EnumType Type
	{
		get { return type; }
		set { type = value; }
	}

	public bool OnFire
	{
		get { return onFire; }
		set { onFire = value; }
	}

	public int Points { get { return points > 0 ? points : DefaultPoints(type); } }

	public static int DefaultPoints(EnumType type)
	{
		switch (type)
		{
			case EnumType.Normal: return 10;
			case EnumType.Fire:
			case EnumType.Air:
			case EnumType.Earth:
			case EnumType.Water: return 15;
			case EnumType.Flyer:
			case EnumType.Invisible:
			case EnumType.Underground: return 20;
			default: return 500;
		}
	}

	void Awake()
	{
		health = GetComponent<Health>();
		body = GetComponent<Rigidbody>();
		bodyCollider = GetComponent<Collider>();
		if (body) bodyKinematic = body.isKinematic;
		spawnScale = transform.localScale;
		if (!krinkleAI) krinkleAI = GetComponentInChildren<AI>();
		if (health) health.OnDeath += OnDeath;
	}

	void OnDestroy()
	{
		if (health) health.OnDeath -= OnDeath;
	}

	/// <summary>A reused (pooled) krinkle starts as the prefab did: body, collider, size, no fire.</summary>
	void OnEnable()
	{
		reported = false;
		removed = false;
		onFire = false;
		squad = null;
		if (body)
		{
			body.isKinematic = bodyKinematic;
			body.velocity = Vector3.zero;
		}
		if (bodyCollider) bodyCollider.enabled = true;
		transform.localScale = spawnScale;
	}

	/// <summary>Outside a squad (boss minions): life of the given level.</summary>
	public void Init(int level)
	{
		if (health) health.SetLevel(level);
	}

	/// <summary>From a squad: its member, with the level the wave gives this type.</summary>
	public void Init(Squad squad)
	{
		this.squad = squad;
		Init(squad != null ? squad.GetLevel(type.ToString()) : 0);
	}

	void OnDeath(Damage cause)
	{
		if (health != null && health.Terminated)
		{
			// Removed by its wave: no points, and the squad clears its own list.
			reported = true;
			return;
		}
		GameManager.KrinkleKilled(this);
		Report();
	}

	/// <summary>Tells the squad once that this member is gone.</summary>
	void Report()
	{
		if (reported) return;
		reported = true;
		if (squad) squad.OnKrinkleDeath(gameObject);
	}

	/// <summary>Removes the krinkle from the stage (pooled objects go back to their cache).</summary>
	public void Destroy()
	{
		if (removed || this == null || !gameObject.activeInHierarchy) return;
		removed = true;
		Report();
		if (GameManager.LevelManager) GameManager.LevelManager.RemoveSpawned(gameObject);
		Spawner.Destroy(gameObject);
	}

	/// <summary>Removes a stage object: a krinkle as a krinkle, anything else from the wave lists and the pool.</summary>
	public static void Remove(GameObject go)
	{
		Krinkle krinkle = go.GetComponent<Krinkle>();
		if (krinkle != null)
		{
			krinkle.Destroy();
			return;
		}
		if (GameManager.LevelManager) GameManager.LevelManager.RemoveSpawned(go);
		Spawner.Destroy(go);
	}
}
