using UnityEngine;

/// <summary>
/// The robot boss's health bar on the HUD, a two-layer bar (see UIDynamicHealth): RobotAI reports
/// the life left as a fraction of the maximum. A lower value is damage (the main layer drops at once
/// and the second layer trails down after it); a higher one is regeneration.
/// </summary>
public class UIRobotHeath : UIDynamicHealth
{
	public static UIRobotHeath Instance { get; private set; }
	protected override bool StartsFull { get { return true; } }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
