using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The creatures presented on the level selection for the selected stage: SetSelected picks the
/// stage (1-based ID), LoadKrinkles puts that stage's preview creatures (prefabs loaded through
/// GeneralResourceLoad) in a row at the presentation point, in place of the previous ones.
/// </summary>
public class PresentationManager : MonoBehaviour
{
	/// <summary>The creatures shown for a range of stages (1-based IDs, inclusive).</summary>
	[Serializable]
	public class Preview
	{
		public int firstStage;
		public int lastStage;
		public List<string> krinkles = new List<string>();
	}

	public List<Preview> previews = new List<Preview>();

	/// <summary>Where the row of creatures stands (this object when not wired).</summary>
	public Transform presentationPoint;

	/// <summary>Distance between two creatures of the row.</summary>
	public float spacing = 2f;

	static PresentationManager instance;
	static int selected = 1;

	readonly List<GameObject> shown = new List<GameObject>();
	readonly List<string> loadedPaths = new List<string>();
	int loadId;

	void Awake()
	{
		instance = this;
		if (presentationPoint == null)
			presentationPoint = transform;
	}

	void OnDestroy()
	{
		Clear();
		if (instance == this)
			instance = null;
	}

	public static void SetSelected(int stage)
	{
		selected = stage;
	}

	public static void LoadKrinkles()
	{
		if (instance != null)
			instance.Load();
	}

	void Load()
	{
		Clear();
		int id = ++loadId;

		Preview preview = previews.Find(p => p != null && selected >= p.firstStage && selected <= p.lastStage);
		if (preview == null || GeneralResourceLoad.Instance == null)
			return;

		for (int i = 0; i < preview.krinkles.Count; i++)
		{
			int slot = i;
			int count = preview.krinkles.Count;
			GeneralResourceLoad.Instance.LoadResource(preview.krinkles[i], (path, asset) => Place(id, slot, count, path, asset), false);
		}
	}

	void Place(int id, int slot, int count, string path, UnityEngine.Object asset)
	{
		loadedPaths.Add(path);
		GameObject prefab = asset as GameObject;
		if (id != loadId || prefab == null)
			return;

		GameObject krinkle = (GameObject)Instantiate(prefab);
		krinkle.transform.parent = presentationPoint;
		krinkle.transform.localPosition = new Vector3((slot - (count - 1) * 0.5f) * spacing, 0f, 0f);
		krinkle.transform.localRotation = Quaternion.identity;
		shown.Add(krinkle);
	}

	void Clear()
	{
		foreach (GameObject go in shown)
		{
			if (go != null)
				Destroy(go);
		}
		shown.Clear();

		if (GeneralResourceLoad.Instance != null)
		{
			foreach (string path in loadedPaths)
				GeneralResourceLoad.Instance.ReleaseResource(path);
		}
		loadedPaths.Clear();
	}
}
