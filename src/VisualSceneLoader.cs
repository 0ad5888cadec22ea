using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the visual scene (the area's world) of a stage by name, additively, keeps track of its
/// objects to destroy them later, loads the stage's resources through GeneralResourceLoad and
/// sets the area's fog. Each Entry gives the scene of a range of stages.
/// </summary>
public class VisualSceneLoader : MonoBehaviour
{
	public static VisualSceneLoader Instance;

	/// <summary>The scene and fog of a range of stages (0-based stage indices, inclusive).</summary>
	[Serializable]
	public class Entry
	{
		public string sceneName;
		public int firstStage;
		public int lastStage;
		public float fogStart;
		public float fogEnd;
		public Color FogColor = Color.white;
		/// <summary>Resource paths the stages of this entry need, loaded with the scene.</summary>
		public List<string> resources = new List<string>();
	}

	public List<Entry> entries = new List<Entry>();

	/// <summary>Applies the fog; one is added to this object when none is wired.</summary>
	public FogConfigurator fogConfigurator;

	/// <summary>Global shader value that bends the world (the curve): curveAmount on, 0 off.</summary>
	public string curveProperty = "_Curvature";
	public float curveAmount = 1f;

	public event Action OnVisualSceneLoaded;

	Entry currentEntry;
	readonly List<GameObject> sceneObjects = new List<GameObject>();
	readonly List<string> loadedResources = new List<string>();
	bool loadRequested;

	void Awake()
	{
		Instance = this;
		if (fogConfigurator == null)
			fogConfigurator = gameObject.AddComponent<FogConfigurator>();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Loads the scene of LevelParameter.LevelToLoad on a later frame (the caller may still set
	/// the stage after asking), then ends the loading once the stage's resources are in.
	/// </summary>
	internal void RequestLoad()
	{
		if (loadRequested)
			return;
		loadRequested = true;
		if (GeneralResourceLoad.Instance != null)
			GeneralResourceLoad.Instance.held++;
		StartCoroutine(LoadLater());
	}

	IEnumerator LoadLater()
	{
		// A later frame, and the screens of the last change opened and closed.
		do
		{
			yield return null;
		}
		while (UIManager.Instance != null && !UIManager.Instance.Settled);
		loadRequested = false;
		if (GeneralResourceLoad.Instance != null)
			GeneralResourceLoad.Instance.held--;
		LoadStageScene(LevelParameter.LevelToLoad);

		while (GeneralResourceLoad.Instance != null && GeneralResourceLoad.Instance.IsLoading)
			yield return null;
		LoadingTurnOnOff.FinishLoading();
	}

	Entry EntryFor(int stage)
	{
		foreach (Entry entry in entries)
		{
			if (stage >= entry.firstStage && stage <= entry.lastStage)
				return entry;
		}
		return null;
	}

	void LoadStageScene(int stage)
	{
		Entry entry = EntryFor(stage);
		if (entry == null)
		{
			Debug.LogError("No visual scene for stage " + stage);
		}
		else if (entry == currentEntry && sceneObjects.Exists(o => o != null))
		{
			Debug.Log("Visual scene " + entry.sceneName + " already loaded");
		}
		else
		{
			DestroyCurrentScene();
			currentEntry = entry;

			HashSet<Transform> before = new HashSet<Transform>(RootObjects());
			Application.LoadLevelAdditive(entry.sceneName);
			foreach (Transform root in RootObjects())
			{
				if (!before.Contains(root))
					sceneObjects.Add(root.gameObject);
			}
			Debug.Log("Visual scene loaded: " + entry.sceneName + " (stage " + stage + ")");
		}

		if (entry != null)
		{
			fogConfigurator.configuration = entry;
			fogConfigurator.enabled = true;
		}

		if (GeneralResourceLoad.Instance != null)
		{
			GeneralResourceLoad.Instance.AddPendingLoad("scene " + (entry != null ? entry.sceneName : ""));
			if (entry != null)
			{
				foreach (string path in entry.resources)
				{
					if (!loadedResources.Contains(path))
						GeneralResourceLoad.Instance.LoadResource(path, OnResourceLoaded, false);
				}
			}
		}

		if (OnVisualSceneLoaded != null)
			OnVisualSceneLoaded();
	}

	void OnResourceLoaded(string path, UnityEngine.Object resource)
	{
		loadedResources.Add(path);
	}

	static IEnumerable<Transform> RootObjects()
	{
		foreach (Transform t in FindObjectsOfType<Transform>())
		{
			if (t.parent == null)
				yield return t;
		}
	}

	/// <summary>Bends the world on (in a stage) or off (on the level selection).</summary>
	public void TurnOnCurve(bool on)
	{
		Shader.SetGlobalFloat(curveProperty, on ? curveAmount : 0f);
	}

	/// <summary>Destroys the loaded scene's objects and releases its resources.</summary>
	public void DestroyCurrentScene()
	{
		foreach (GameObject go in sceneObjects)
		{
			if (go != null)
				Destroy(go);
		}
		sceneObjects.Clear();

		if (GeneralResourceLoad.Instance != null)
		{
			foreach (string path in loadedResources)
				GeneralResourceLoad.Instance.ReleaseResource(path);
		}
		loadedResources.Clear();

		if (currentEntry != null)
			Debug.Log("Visual scene destroyed: " + currentEntry.sceneName);
		currentEntry = null;
	}
}
