using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Life of a creature or object. Damage is scaled by the element modifiers, blocked while
/// invincible, and raises OnDamage on every hit and OnDeath once, when life reaches zero.
/// Every enable (spawn or reuse from the pool) starts again with the life it was made with.
/// </summary>
public class Health : MonoBehaviour
{
	/// <summary>Life of one level (index from Krinkle.Init or Wave.GetLevel).</summary>
	[Serializable]
	public class Entry
	{
		public float life = 100f;
		public float maxLife = 100f;
	}

	/// <summary>Scales damage of one element: 0 immune, 1 normal, 2 double.</summary>
	[Serializable]
	public class ElementModifier
	{
		public Element element;
		public float multiplier = 1f;
	}

	public float life = 100f;
	public float maxLife = 100f;
	public bool invincible;
	public bool dead;

	public List<Entry> healths = new List<Entry>();
	public List<ElementModifier> elementModifiers = new List<ElementModifier>();

	public event Action<Damage> OnDamage;
	public event Action<Damage> OnDeath;

	float spawnLife, spawnMaxLife;
	bool spawnInvincible;
	bool terminated;

	public float Life
	{
		get { return life; }
		set { life = value; }
	}

	public float MaxLife
	{
		get { return maxLife; }
		set { maxLife = value; }
	}

	public bool Dead { get { return dead; } }

	public bool Invincible
	{
		get { return invincible; }
		set { invincible = value; }
	}

	/// <summary>True when the death came from Terminate (removed by the wave, not killed).</summary>
	public bool Terminated { get { return terminated; } }

	void Awake()
	{
		spawnLife = life;
		spawnMaxLife = maxLife;
		spawnInvincible = invincible;
	}

	void OnEnable()
	{
		life = spawnLife;
		maxLife = spawnMaxLife;
		invincible = spawnInvincible;
		dead = false;
		terminated = false;
	}

	/// <summary>Sets life and max life from healths[level]; out-of-range levels keep the current values.</summary>
	public void SetLevel(int level)
	{
		if (level < 0 || level >= healths.Count) return;
		maxLife = healths[level].maxLife;
		life = healths[level].life;
	}

	/// <summary>How much of a hit of this element counts (modifiers multiply; 1 when none is listed).</summary>
	public float Multiplier(Element element)
	{
		float m = 1f;
		foreach (ElementModifier mod in elementModifiers)
			if (mod != null && mod.element == element) m *= mod.multiplier;
		return m;
	}

	/// <summary>
	/// Applies a hit. withModifiers false takes the amount as it is. A hit that the modifiers bring
	/// to zero still raises OnDamage (it is felt, e.g. by OnDamageGrow), but takes no life.
	/// </summary>
	public void TakeDamage(Damage damage, bool withModifiers = true)
	{
		if (damage == null || dead || invincible) return;

		float amount = damage.amount * (withModifiers ? Multiplier(damage.type) : 1f);
		if (amount > 0) life -= amount;

		bool died = life <= 0f;
		if (died)
		{
			life = 0f;
			dead = true;
		}

		Debug.Log(name + " takes " + amount + " " + damage.type + " damage" + (died ? ", dies" : ", life " + life));
		if (OnDamage != null) OnDamage(damage);
		if (died && OnDeath != null) OnDeath(damage);
	}

	/// <summary>
	/// Ends the creature at once, whatever its invincibility: life 0 and OnDeath (element None),
	/// without OnDamage. Used when the wave removes its members.
	/// </summary>
	public void Terminate()
	{
		if (dead) return;
		Damage cause = new Damage(Element.None, life, true);
		life = 0f;
		dead = true;
		terminated = true;
		if (OnDeath != null) OnDeath(cause);
	}
}
