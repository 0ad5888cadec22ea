using UnityEngine;

/// <summary>
/// Base of the power-ups held by SkillManager (one object each). Cast spawns the power-up's effect
/// and reports the use; the subclasses decide what Create spawns.
/// </summary>
public abstract class PowerUp : MonoBehaviour
{
	public enum Type { CastleRepair, ChargingThunder, TimeStop, Food, Rage }

	public Type type;

	/// <summary>
	/// How many extra uses are left (SkillManager takes one off for power-ups used from the extra
	/// slots).
	/// </summary>
	[SerializeField] private int amount;

	public int Amount
	{
		get { return amount; }
		set { amount = Mathf.Max(0, value); }
	}

	protected virtual void Awake()
	{
		// The type follows the class, so a scene cannot give Rage the wrong type by mistake.
		if (this is CastleRepair) type = Type.CastleRepair;
		else if (this is ChargingThunder) type = Type.ChargingThunder;
		else if (this is TimeStop) type = Type.TimeStop;
		else if (this is Food) type = Type.Food;
		else if (this is Rage) type = Type.Rage;
	}

	public abstract void Create(Vector3 position);

	/// <summary>
	/// Spawns the effect at point and tells SkillManager it was used. Refused while
	/// LockInteraction.LockAllPowerups is set, unless forced (tutorial and HUD buttons force it).
	/// </summary>
	public void Cast(Vector3 point, bool forced)
	{
		if (!forced && LockInteraction.LockAllPowerups)
		{
			return;
		}

		Debug.Log("Power-up " + type + " used at " + point);
		Create(point);
		SkillManager.PowerUpUsed(this);
	}
}
