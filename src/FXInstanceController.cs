using UnityEngine;

/// <summary>
/// Makes the creature effects. Each is a prefab registered as a resource under "FX/" and spawned
/// through the Spawner pool; its lifetime is set with the FXInstance components (added when the
/// prefab has none): timed effects end with FXToTime, effects that follow a creature use
/// FXEmitterFollowToTime (timed) or FXEmitterFollowToDeath (until the creature is gone), one-shot
/// effects FXEmitterToEmissionEnd. A missing resource is reported once and nothing is made.
/// </summary>
public static class FXInstanceController
{
	public const string IceCube = "FX/IceCube";
	public const string IceCubeFlyer = "FX/IceCubeFlyer";
	public const string IceDeath = "FX/IceDeath";
	public const string FollowFire = "FX/FollowFire";
	public const string FireKrinkleFlame = "FX/FireKrinkleFlame";
	public const string FollowMud = "FX/FollowMud";
	public const string BombFuse = "FX/BombFuse";
	public const string WaterWalk = "FX/WaterWalk";
	public const string InvisibleMist = "FX/InvisibleMist";

	static readonly System.Collections.Generic.HashSet<string> missing = new System.Collections.Generic.HashSet<string>();

	static GameObject Prefab(string path)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null && missing.Add(path)) Debug.LogWarning("[FXInstanceController] No effect prefab " + path);
		return prefab;
	}

	static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null) return null;
		GameObject fx = Spawner.Spawn(prefab, position, rotation);
		fx.SetActive(true);
		return fx;
	}

	static T Get<T>(GameObject fx) where T : Component
	{
		T c = fx.GetComponent<T>();
		return c != null ? c : fx.AddComponent<T>();
	}

	/// <summary>A timed effect: it goes back to the pool (or is destroyed) after seconds.</summary>
	static GameObject Timed(string path, Vector3 position, Quaternion rotation, float seconds, Transform parent)
	{
		GameObject prefab = Prefab(path);
		GameObject fx = Spawn(prefab, position, rotation);
		if (fx == null) return null;
		if (parent != null) fx.transform.parent = parent;
		FXToTime timer = Get<FXToTime>(fx);
		timer.timeToRemoveSec = seconds;
		if (Spawner.All(prefab) != null) timer.ResetInvoke();
		return fx;
	}

	/// <summary>Follows the target for seconds, then fades out and is removed.</summary>
	static GameObject FollowForTime(string path, GameObject target, float seconds)
	{
		if (target == null) return null;
		GameObject fx = Spawn(Prefab(path), target.transform.position, target.transform.rotation);
		if (fx == null) return null;
		FXEmitterFollowToTime follow = Get<FXEmitterFollowToTime>(fx);
		follow.target = target;
		follow.timeToRemoveSec = seconds;
		return fx;
	}

	/// <summary>Follows the target while it is active, then fades out and is removed.</summary>
	static GameObject FollowToDeath(string path, GameObject target)
	{
		if (target == null) return null;
		GameObject fx = Spawn(Prefab(path), target.transform.position, target.transform.rotation);
		if (fx == null) return null;
		Get<FXEmitterFollowToDeath>(fx).target = target;
		return fx;
	}

	/// <summary>Plays out once and is removed.</summary>
	static GameObject OneShot(string path, Vector3 position, Quaternion rotation)
	{
		GameObject fx = Spawn(Prefab(path), position, rotation);
		if (fx != null && fx.GetComponent<FXInstance>() == null) fx.AddComponent<FXEmitterToEmissionEnd>();
		return fx;
	}

	public static GameObject InstanciateIceCube(Vector3 position, Quaternion rotation, float seconds, Transform parent = null)
	{
		return Timed(IceCube, position, rotation, seconds, parent);
	}

	public static GameObject InstanciateIceCubeForFlyer(Vector3 position, Quaternion rotation, float seconds, Transform parent)
	{
		return Timed(IceCubeFlyer, position, rotation, seconds, parent);
	}

	/// <summary>With seconds: burning for that time; without: the lasting flame of a fire krinkle.</summary>
	public static GameObject InstanciateFollowFire(GameObject target, float seconds)
	{
		return FollowForTime(FollowFire, target, seconds);
	}

	public static GameObject InstanciateFollowFire(GameObject target)
	{
		return FollowToDeath(FireKrinkleFlame, target);
	}

	public static GameObject InstanciateFollowMud(GameObject target, float seconds)
	{
		return FollowForTime(FollowMud, target, seconds);
	}

	/// <summary>The ice bursting when a frozen creature dies; it plays out and is removed.</summary>
	public static GameObject InstanciateIceDeath(Vector3 position, Quaternion rotation)
	{
		return OneShot(IceDeath, position, rotation);
	}

	public static GameObject InstanciateFollowBombFuse(GameObject head)
	{
		return FollowToDeath(BombFuse, head);
	}

	public static GameObject InstanciateWaterWalk(Vector3 position, Quaternion rotation)
	{
		return OneShot(WaterWalk, position, rotation);
	}

	public static GameObject InstanciateInvisibleMist(GameObject target)
	{
		return FollowToDeath(InvisibleMist, target);
	}
}
