using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shock look: a hit of a shocking element (energy, thunder) shows the skeleton and hides
/// the skin for showTime. KrinkleFX turns it off for good at death (forceDeactiveSkeleton).
/// </summary>
public class SkeletonSkin : MonoBehaviour
{
	public Health health;
	public GameObject skeleton;
	public List<Renderer> skin = new List<Renderer>();
	public List<Element> shockElements = new List<Element> { Element.Energy, Element.Thunder };
	public float showTime = 0.4f;

	bool forcedOff;

	void Awake()
	{
		if (health) health.OnDamage += OnDamage;
	}

	void OnDestroy()
	{
		if (health) health.OnDamage -= OnDamage;
	}

	void OnEnable()
	{
		forcedOff = false;
		Show(false);
	}

	void OnDamage(Damage damage)
	{
		if (forcedOff || !shockElements.Contains(damage.type)) return;
		Show(true);
		CancelInvoke("HideSkeleton");
		Invoke("HideSkeleton", showTime);
	}

	void HideSkeleton()
	{
		Show(false);
	}

	void Show(bool show)
	{
		if (skeleton) skeleton.SetActive(show);
		foreach (Renderer r in skin)
			if (r) r.enabled = !show;
	}

	/// <summary>Back to the skin now, and no skeleton until the next spawn.</summary>
	public void forceDeactiveSkeleton()
	{
		forcedOff = true;
		CancelInvoke("HideSkeleton");
		Show(false);
	}
}
