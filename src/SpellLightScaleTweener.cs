using UnityEngine;

/// <summary>
/// Tweens the range of the SpellLight on the same object: the range sent to the shader is the
/// light's LightRange times a factor going from 'from' to 'to' over duration (after delay). SpellLight
/// calls ScaleTweenerUpdate each frame and hands ApplyLightRange to this component when present.
/// </summary>
public class SpellLightScaleTweener : MonoBehaviour
{
	public Vector2 from = Vector2.one;
	public Vector2 to = Vector2.one;
	public float duration = 1f;
	public float delay = 0f;
	public SpellLightColorTweener.Style style = SpellLightColorTweener.Style.Once;

	SpellLight spellLight;
	float elapsed;
	Vector2 current = Vector2.one;

	void Awake()
	{
		spellLight = GetComponent<SpellLight>();
		current = from;
	}

	void OnEnable()
	{
		// Pooled lights start the tween over each time they come back.
		elapsed = 0;
		current = from;
	}

	public void ScaleTweenerUpdate()
	{
		elapsed += Time.deltaTime;
		current = Vector2.Lerp(from, to, SpellLightColorTweener.Factor(elapsed - delay, duration, style));
		ApplyLightRange();
	}

	public void ApplyLightRange()
	{
		ApplyLightRange(Vector2.one);
	}

	/// <summary>Sends LightRange x p_scale x the tween factor to the light's shader slot.</summary>
	public void ApplyLightRange(Vector2 p_scale)
	{
		if (spellLight == null) spellLight = GetComponent<SpellLight>();
		if (spellLight == null || spellLight.Owner == null) return;

		int slot = spellLight.Owner.FindIndexInList(spellLight);
		if (slot < 0) return;

		Vector2 range = spellLight.LightRange;
		Shader.SetGlobalVector("m_lightRadius" + slot, new Vector2(range.x * p_scale.x * current.x, range.y * p_scale.y * current.y));
	}
}
