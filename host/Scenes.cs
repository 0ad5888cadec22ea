using UnityEngine;

/// <summary>
/// Builds the objects that the game's scenes hold, as the scene files would, and wires their fields.
/// </summary>
public static class Scenes
{
	/// <summary>The start scene: camera, input and the object pool.</summary>
	public static void BuildStart()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 10, -10);
		camera.transform.rotation = Quaternion.Euler(45, 0, 0);

		GameObject input = new GameObject("Input");
		input.AddComponent<RaltazoInputFilter>();
		input.AddComponent<SmartInputControllerPanZoom>();

		BuildSpawner();
	}

	/// <summary>The object pool, with the given caches.</summary>
	public static Spawner BuildSpawner(params Spawner.ObjectCache[] caches)
	{
		GameObject go = new GameObject("Spawner");
		go.SetActive(false);
		Spawner spawner = go.AddComponent<Spawner>();
		spawner.cacheStorage = new GameObject("Cache").transform;
		spawner.cacheStorage.parent = go.transform;
		spawner.inUseStorage = new GameObject("InUse").transform;
		spawner.inUseStorage.parent = go.transform;
		spawner.caches = new System.Collections.Generic.List<Spawner.ObjectCache>(caches);
		go.SetActive(true);
		return spawner;
	}
}
