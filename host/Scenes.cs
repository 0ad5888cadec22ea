using UnityEngine;

/// <summary>
/// Builds the objects that the game's scenes hold, as the scene files would, and wires their fields.
/// The start scene keeps the game's persistent objects (managers, input, camera, pool, spells and
/// the UI with its screens); each part of the game adds its own in Build, in this order, and the UI
/// is activated last so that its first screen opens with everything in place.
/// </summary>
public static class Scenes
{
	/// <summary>The object that holds the UIManager: screens are built under it.</summary>
	public static Transform Ui;

	/// <summary>The gameplay camera.</summary>
	public static Camera Camera;

	public static void BuildStart()
	{
		Title.BuildManagers();
		SpellBook.Build();
		Stage.Build();
		SpellBook.BuildHud();
		Bosses.Build();
		Tutorials.Build();
		Menus.Build();
		Title.BuildUi();
	}

	/// <summary>The object pool, with the given caches.</summary>
	public static Spawner BuildSpawner(params Spawner.ObjectCache[] caches)
	{
		GameObject go = Builder.Make("Spawner", null, typeof(Spawner));
		Spawner spawner = go.GetComponent<Spawner>();
		spawner.cacheStorage = Builder.Child(go, "Cache").transform;
		spawner.inUseStorage = Builder.Child(go, "InUse").transform;
		spawner.caches = new System.Collections.Generic.List<Spawner.ObjectCache>(caches);
		go.SetActive(true);
		return spawner;
	}
}
