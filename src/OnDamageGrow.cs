using UnityEngine;

/// <summary>
/// An elemental krinkle feeds on its own element: each hit of it makes it one size bigger, up to
/// growCountMax; fully grown, its castle attack is special (CastleAttackMoveController). Sits on
/// the krinkle root beside Health; the element is the one of the krinkle's type unless set.
/// </summary>
public class OnDamageGrow : MonoBehaviour
{
	public Health health;
	public Krinkle krinkle;
	/// <summary>The element it grows on; None takes the one of the krinkle's type.</summary>
	public Element element = Element.None;
	public int growCountMax = 3;
	/// <summary>Scale added per size (0.15 makes each size 15% bigger than the first).</summary>
	public float growStep = 0.15f;
	/// <summary>What is scaled; this object when not set.</summary>
	public Transform model;

	public int currentGrowSize;

	Vector3 baseScale;

	void Awake()
	{
		if (!health) health = GetComponent<Health>();
		if (!krinkle) krinkle = GetComponent<Krinkle>();
		if (!model) model = transform;
		baseScale = model.localScale;
		if (health) health.OnDamage += OnDamage;
	}

	void OnDestroy()
	{
		if (health) health.OnDamage -= OnDamage;
	}

	void OnEnable()
	{
		currentGrowSize = 0;
		model.localScale = baseScale;
	}

	public Element GrowElement
	{
		get
		{
			if (element != Element.None || !krinkle) return element;
			switch (krinkle.type)
			{
				case Krinkle.EnumType.Fire: return Element.Fire;
				case Krinkle.EnumType.Water: return Element.Water;
				case Krinkle.EnumType.Earth: return Element.Earth;
				case Krinkle.EnumType.Air: return Element.Air;
			}
			return Element.None;
		}
	}

	void OnDamage(Damage damage)
	{
		if (health.Dead || damage.type == Element.None || damage.type != GrowElement) return;
		if (currentGrowSize >= growCountMax) return;
		currentGrowSize++;
		model.localScale = baseScale * (1f + growStep * currentGrowSize);
	}
}
