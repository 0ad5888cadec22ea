using UnityEngine;

/// <summary>
/// Tweens the colour of the SpellLight on the same object from 'from' to 'to' over duration (after
/// delay); SpellLight calls ColorTweenerUpdate each frame and the colour goes to the shader through
/// SpellLight.LightColor.
/// </summary>
public class SpellLightColorTweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Color from = Color.white;
	public Color to = Color.black;
	public float duration = 1f;
	public float delay = 0f;
	public Style style = Style.Once;

	SpellLight spellLight;
	float elapsed;

	void Awake()
	{
		spellLight = GetComponent<SpellLight>();
	}

	void OnEnable()
	{
		elapsed = 0;
	}

	public void ColorTweenerUpdate()
	{
		if (spellLight == null) spellLight = GetComponent<SpellLight>();
		if (spellLight == null || spellLight.Owner == null) return;

		elapsed += Time.deltaTime;
		spellLight.LightColor = Color.Lerp(from, to, Factor(elapsed - delay, duration, style));
	}

	/// <summary>The tween's progress t seconds after its delay, for this tweener and SpellLightScaleTweener.</summary>
	internal static float Factor(float t, float duration, Style style)
	{
		if (t <= 0) return 0;
		if (duration <= 0) return 1;

		float n = t / duration;
		switch (style)
		{
			case Style.Loop:
				return n - Mathf.Floor(n);
			case Style.PingPong:
				float p = n - 2f * Mathf.Floor(n / 2f);
				return p <= 1f ? p : 2f - p;
			default:
				return Mathf.Clamp01(n);
		}
	}
}
