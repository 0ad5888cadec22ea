using UnityEngine;

/// <summary>
/// The undead boss's health bar on the HUD, a two-layer bar (see UIDynamicHealth): UndeadAI and its
/// swallowing (UndeadSwallowController) report the life left as a fraction of the maximum. A lower
/// value is damage (the main layer drops at once and the second layer trails down after it); a
/// higher one is regeneration (the second layer jumps up and the main layer follows).
/// </summary>
public class UIUndeadHeath : UIDynamicHealth
{
	public static UIUndeadHeath Instance { get; private set; }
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
