/// <summary>
/// Locks on the player's input and on the spells, set by the screens and the tutorials.
/// </summary>
public static class LockInteraction
{
	// Input locks.
	public static bool LockInputFromScreenChange;
	public static bool LockInputFromGeneral;
	public static bool LockStick;

	// Spell and power-up locks.
	public static bool LockAllSpells;
	public static bool LockAllPowerups;
	public static bool LockEnergyBolt;
	public static bool LockFireWall;
	public static bool LockMud;
	public static bool LockWaveOfAir;
	public static bool LockIceCrown;
	public static bool LockThunder;
	public static bool LockManaRegen;

	/// <summary>True while a screen change is under way, a general lock is set or a video plays.</summary>
	public static bool LockedInput()
	{
		return LockInputFromScreenChange || LockInputFromGeneral || VideoController.IsPlaying;
	}

	/// <summary>
	/// True when the spell of this element may not be cast now: while LockAllSpells holds the
	/// spells (a tutorial), each one stays locked until its own lock is lifted.
	/// </summary>
	public static bool LockedSpell(Element element)
	{
		if (!LockAllSpells)
			return false;

		switch (element)
		{
		case Element.Energy: return LockEnergyBolt;
		case Element.Fire: return LockFireWall;
		case Element.Earth: return LockMud;
		case Element.Air: return LockWaveOfAir;
		case Element.Water: return LockIceCrown;
		case Element.Thunder: return LockThunder;
		default: return false;
		}
	}

	/// <summary>
	/// Clears the gameplay locks and the general input lock. The screen-change lock belongs to
	/// UIManager, which releases it when its change is over.
	/// </summary>
	public static void SetUnlock()
	{
		LockInputFromGeneral = false;
		LockStick = false;
		LockAllSpells = false;
		LockAllPowerups = false;
		LockEnergyBolt = false;
		LockFireWall = false;
		LockMud = false;
		LockWaveOfAir = false;
		LockIceCrown = false;
		LockThunder = false;
		LockManaRegen = false;
	}
}
