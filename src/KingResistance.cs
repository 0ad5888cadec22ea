using UnityEngine;

/// <summary>
/// The king's current weakness, for the crown jewel that shows it (CrownJewelColor). It follows
/// KingAI, which draws a new weak element every changeWeaknessTime.
/// </summary>
public class KingResistance : MonoBehaviour
{
	public KingAI ai;

	private void Awake()
	{
		if (ai == null)
			ai = FindKing();
	}

	/// <summary>The element that breaks the king's jewel now; None while no king is found.</summary>
	public Element Vunerability
	{
		get
		{
			if (ai == null)
				ai = FindKing();
			return ai != null ? ai.CurrentWeakness : Element.None;
		}
	}

	private KingAI FindKing()
	{
		KingAI king = GetComponentInChildren<KingAI>();
		if (king == null && transform.parent != null)
			king = transform.parent.GetComponentInChildren<KingAI>();
		if (king == null)
			king = FindObjectOfType(typeof(KingAI)) as KingAI;
		return king;
	}
}
