using UnityEngine;

/// <summary>
/// The robot boss's health bar on the HUD, a two-layer bar (see UIDynamicHealth): RobotAI reports
/// the life left as a fraction of the maximum. A lower value is damage (the main layer drops at once
/// and the second layer trails down after it); a higher one is regeneration.
/// </summary>
public class UIRobotHeath : UIDynamicHealth
{
	public static UIRobotHeath Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		mainHealth.fillAmount = 1f;
		secondLayerHealth.fillAmount = 1f;
	}

	public void UpdateHud(float lifeFraction)
	{
		lifeFraction = Mathf.Clamp01(lifeFraction);
		UpdateHud(lifeFraction, lifeFraction <= instantLayerAmount);
		// The layer that jumps is set here; HealthAnimation moves the other one after it.
		instantLayer.fillAmount = lifeFraction;
	}
}
