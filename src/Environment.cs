using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage-wide side of the kings' hazards (the quake, rain and wind attacks): what happens to the
/// whole stage, while the attack objects themselves (quake waves, tornado) are spawned by the
/// callers. Each cast makes a timed hazard object that plays its effect prefab, if the host or the
/// stage registered one under Resources "Environment/...", and lays its props on the battlefield:
/// - earthquake: the camera shakes and the pad rumbles, and leaf piles fall ("Environment/Leaves");
/// - rain: rain falls and pools of swamp water form ("Environment/SwampWater");
/// - wind: a gust blows across the stage.
/// Props lie at random points of the spell area (GameManager.SpellBounds) at their prefab's height,
/// and everything cast is removed when the game is unloaded.
/// </summary>
public static class Environment
{
	const string EarthquakePath = "Environment/Earthquake";
	const string LeavesPath = "Environment/Leaves";
	const string RainPath = "Environment/Rain";
	const string SwampWaterPath = "Environment/SwampWater";
	const string WindPath = "Environment/Wind";

	const float QuakeTime = 1.5f;
	const float QuakeShake = 0.15f;
	const float QuakeRumble = 0.6f;
	const float RainTime = 5f;
	const float WindTime = 2.5f;
	/// <summary>Props try to keep this far apart (a few tries each, then they may touch).</summary>
	const float PropSpacing = 1f;

	/// <summary>The battlefield used when the stage gives no spell area.</summary>
	static readonly Bounds DefaultField = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(10f, 0f, 50f));

	static readonly List<GameObject> cast = new List<GameObject>();
	static readonly HashSet<string> missingWarned = new HashSet<string>();

	static Environment()
	{
		GameCycle.OnGameUnloaded += RemoveAll;
	}

	/// <summary>Shakes the stage (camera and pad) and drops the given number of leaf piles.</summary>
	public static void CastEarthquake(int leaves)
	{
		Hazard quake = NewHazard("Earthquake", EarthquakePath, QuakeTime);
		quake.Shake(ShakenCamera(), QuakeShake, QuakeRumble);
		Scatter(LeavesPath, leaves);
	}

	/// <summary>Rain over the stage, leaving the given number of swamp water pools.</summary>
	public static void CastRain(int swampWater)
	{
		NewHazard("Rain", RainPath, RainTime);
		Scatter(SwampWaterPath, swampWater);
	}

	/// <summary>A gust of wind across the stage (the tornado itself comes from the caller).</summary>
	public static void CastTornado()
	{
		NewHazard("Gust", WindPath, WindTime);
	}

	static Hazard NewHazard(string name, string effectPath, float duration)
	{
		Prune();
		GameObject go = new GameObject("Environment " + name);
		go.transform.position = Field().center;
		GameObject effect = Load(effectPath);
		if (effect != null)
		{
			GameObject fx = Object.Instantiate(effect, go.transform.position, effect.transform.localRotation) as GameObject;
			fx.transform.parent = go.transform;
		}
		Hazard hazard = go.AddComponent<Hazard>();
		hazard.duration = duration;
		cast.Add(go);
		return hazard;
	}

	static void Scatter(string path, int count)
	{
		if (count <= 0)
			return;
		GameObject prefab = Load(path);
		if (prefab == null)
			return;

		Bounds field = Field();
		List<Vector3> taken = new List<Vector3>();
		for (int i = 0; i < count; i++)
		{
			Vector3 point = RandomPoint(field, prefab.transform.position.y);
			for (int tries = 0; tries < 8 && TooClose(point, taken); tries++)
				point = RandomPoint(field, prefab.transform.position.y);
			taken.Add(point);

			Quaternion turn = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
			GameObject prop = Object.Instantiate(prefab, point, turn * prefab.transform.localRotation) as GameObject;
			cast.Add(prop);
		}
	}

	static Vector3 RandomPoint(Bounds field, float height)
	{
		Vector3 min = field.min, max = field.max;
		return new Vector3(Random.Range(min.x, max.x), height, Random.Range(min.z, max.z));
	}

	static bool TooClose(Vector3 point, List<Vector3> taken)
	{
		foreach (Vector3 other in taken)
		{
			if ((other - point).magnitude < PropSpacing)
				return true;
		}
		return false;
	}

	static Bounds Field()
	{
		Bounds spells = GameManager.SpellBounds;
		return spells.size.x > 0f && spells.size.z > 0f ? spells : DefaultField;
	}

	static GameObject Load(string path)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null && missingWarned.Add(path))
			Debug.LogWarning("Environment: nothing registered at " + path);
		return prefab;
	}

	/// <summary>The gameplay camera: the one with the boss presentation, else the main one.</summary>
	static Transform ShakenCamera()
	{
		if (CameraAnimation.Instance != null)
			return CameraAnimation.Instance.transform;
		Camera found = null;
		foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera)))
		{
			if (camera.tag == "MainCamera" || camera.name == "Main Camera")
				return camera.transform;
			if (found == null)
				found = camera;
		}
		return found != null ? found.transform : null;
	}

	static void Prune()
	{
		cast.RemoveAll(go => go == null);
	}

	static void RemoveAll()
	{
		foreach (GameObject go in cast)
		{
			if (go != null)
				Object.Destroy(go);
		}
		cast.Clear();
	}

	/// <summary>
	/// One cast hazard: lasts its duration, then goes. When it shakes, the camera is moved by a
	/// decaying random offset each frame (the offset is taken back first, so other camera moves still
	/// apply) and the pad rumbles until the end.
	/// </summary>
	private class Hazard : MonoBehaviour
	{
		public float duration;

		private Transform shaken;
		private float amplitude;
		private float rumble;
		private float timer;
		private Vector3 offset;

		public void Shake(Transform target, float shakeAmplitude, float rumbleStrength)
		{
			shaken = target;
			amplitude = shakeAmplitude;
			rumble = rumbleStrength;
			if (rumble > 0f)
				Vibration.VibrateOn(rumble);
		}

		private void LateUpdate()
		{
			timer += Time.deltaTime;
			TakeBackOffset();
			if (timer >= duration)
			{
				Destroy(gameObject);
				return;
			}
			if (shaken != null && amplitude > 0f)
			{
				float strength = amplitude * (1f - timer / duration);
				Vector2 flat = Random.insideUnitCircle;
				offset = new Vector3(flat.x, Random.Range(-1f, 1f), flat.y) * strength;
				shaken.position += offset;
			}
		}

		private void OnDestroy()
		{
			TakeBackOffset();
			// The pad stops unless something else (a quake wave) asked for another strength since.
			if (rumble > 0f && Vibration.IsOn && Vibration.Strength == rumble)
				Vibration.VibrateOff();
		}

		private void TakeBackOffset()
		{
			if (shaken != null)
				shaken.position -= offset;
			offset = Vector3.zero;
		}
	}
}
