using UnityEngine;

/// <summary>
/// Pad rumble (quakes). This machine has no pad to shake: the class is a stand-in for the platform's
/// rumble call and only keeps what was asked of it, the last strength and whether it is on.
/// </summary>
public static class Vibration
{
	/// <summary>The strength last given to VibrateOn, 0..1.</summary>
	public static float Strength { get; private set; }

	public static bool IsOn { get; private set; }

	public static void VibrateOn(float strength)
	{
		Strength = Mathf.Clamp01(strength);
		IsOn = Strength > 0f;
	}

	public static void VibrateOff()
	{
		IsOn = false;
	}
}
