using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the UI screens by name. A screen is a UIScreen on a GameObject of that name:
/// either in the scene (the screens list or a child of this object), kept and deactivated when
/// closed, or a prefab loaded from getResourcePath(name) through GeneralResourceLoad, which is
/// instantiated under this object and unloaded (destroyed) when closed. Input is locked while a
/// change is under way.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager Instance;

	/// <summary>Screens held in the scene (children of this object are added too).</summary>
	public List<UIScreen> screens = new List<UIScreen>();

	/// <summary>Folder of the UI prefabs under the resources.</summary>
	public string resourceFolder = "UI/";

	/// <summary>The screen opened at start (none when empty).</summary>
	public string firstScreen = "StartScreen";

	UIScreen current;
	readonly HashSet<UIScreen> tracked = new HashSet<UIScreen>();
	readonly Dictionary<UIScreen, string> loadedScreens = new Dictionary<UIScreen, string>();
	readonly Dictionary<UIScreen, float> closing = new Dictionary<UIScreen, float>();
	int pendingScreenLoads;
	readonly List<GameObject> unloading = new List<GameObject>();
	int changeId;

	void Awake()
	{
		Instance = this;
		LockInteraction.LockInputFromScreenChange = false;
		foreach (UIScreen screen in GetComponentsInChildren<UIScreen>(true))
		{
			if (!screens.Contains(screen))
				screens.Add(screen);
		}
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(firstScreen))
			ChangeToScreen(firstScreen, false);
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
			LockInteraction.LockInputFromScreenChange = false;
		}
	}

	/// <summary>The resource path of a UI prefab.</summary>
	public string getResourcePath(string name)
	{
		return resourceFolder + name;
	}

	/// <summary>
	/// The variant of screen for the saved control scheme: screen + "_K" when the save says
	/// keyboard, else screen itself (also when there is no save).
	/// </summary>
	public static string ForLayout(string screen)
	{
		SaveDataVita.SaveDataT data = SaveGameVita.Data;
		bool keyboard = data != null && data.pcUseKeyboard;
		return keyboard ? screen + "_K" : screen;
	}

	/// <summary>
	/// Closes the open screen and opens the named one. With keepCurrent the open screen stays open
	/// under the new one (a popup).
	/// </summary>
	public static void ChangeToScreen(string name, bool keepCurrent = false)
	{
		if (Instance == null)
		{
			Debug.LogError("No UIManager to open screen " + name);
			return;
		}
		Instance.Change(name, keepCurrent);
	}

	void Change(string name, bool keepCurrent)
	{
		int id = ++changeId;
		LockInteraction.LockInputFromScreenChange = true;

		UIScreen screen = FindScreen(name);
		if (screen != null)
		{
			// A screen of the scene is at hand; the change still counts as a load of one frame.
			if (GeneralResourceLoad.Instance != null)
				GeneralResourceLoad.Instance.AddPendingLoad("screen " + name);
			Show(screen, keepCurrent, id);
			return;
		}

		string path = getResourcePath(name);
		if (Resources.Load(path) == null)
		{
			Debug.LogError("No screen " + name + " (neither in the scene nor at " + path + ")");
			EndChange(id);
			return;
		}

		pendingScreenLoads++;
		if (GeneralResourceLoad.Instance != null)
			GeneralResourceLoad.Instance.LoadResource(path, (p, asset) => OnScreenLoaded(name, p, asset, keepCurrent, id), false);
		else
			OnScreenLoaded(name, path, Resources.Load(path), keepCurrent, id);
	}

	/// <summary>
	/// True when no screen is loading or closing: the old screens are gone (a scene load waits
	/// for this, so a closed screen does not hear it).
	/// </summary>
	internal bool Settled
	{
		get
		{
			foreach (KeyValuePair<UIScreen, float> entry in new List<KeyValuePair<UIScreen, float>>(closing))
			{
				// A close that never reports (its object was turned off meanwhile) stops counting.
				if (entry.Key == null || Time.realtimeSinceStartup > entry.Value)
					closing.Remove(entry.Key);
			}
			unloading.RemoveAll(go => go == null);
			return closing.Count == 0 && pendingScreenLoads == 0 && unloading.Count == 0;
		}
	}

	UIScreen FindScreen(string name)
	{
		foreach (UIScreen screen in screens)
		{
			if (screen != null && screen.gameObject.name == name)
				return screen;
		}
		foreach (UIScreen screen in loadedScreens.Keys)
		{
			if (screen != null && screen.gameObject.name == name)
				return screen;
		}
		return null;
	}

	void OnScreenLoaded(string name, string path, Object asset, bool keepCurrent, int id)
	{
		pendingScreenLoads--;
		GameObject prefab = asset as GameObject;
		if (prefab == null || prefab.GetComponent<UIScreen>() == null)
		{
			Debug.LogError("No screen " + name + " (no UIScreen at " + path + ")");
			Release(path);
			EndChange(id);
			return;
		}

		// A newer change was asked for while this screen loaded: it is not shown.
		if (id != changeId)
		{
			Release(path);
			return;
		}

		// An earlier load of the same screen may have arrived first.
		UIScreen screen = FindScreen(name);
		if (screen != null)
		{
			Release(path);
		}
		else
		{
			GameObject go = (GameObject)Instantiate(prefab);
			go.name = name;
			go.transform.parent = transform;
			go.transform.localPosition = prefab.transform.localPosition;
			go.transform.localRotation = prefab.transform.localRotation;
			go.transform.localScale = prefab.transform.localScale;
			screen = go.GetComponent<UIScreen>();
			loadedScreens[screen] = path;
		}
		Show(screen, keepCurrent, id);
	}

	void Show(UIScreen screen, bool keepCurrent, int id)
	{
		Track(screen);

		UIScreen previous = current;
		current = screen;
		closing.Remove(screen);
		if (previous != null && previous != screen && !keepCurrent)
		{
			CloseScreen(previous);
		}

		Debug.Log("Screen " + screen.gameObject.name + (keepCurrent ? " (over " + (previous != null ? previous.gameObject.name : "nothing") + ")" : ""));

		// The lock goes when the screen reports it is open, or after its opening time in any case
		// (a screen without tweens does not report it).
		StartCoroutine(EndChangeAfter(screen, id));
		screen.Open();
	}

	void CloseScreen(UIScreen screen)
	{
		if (screen == null)
			return;

		if (!screen.gameObject.activeSelf)
		{
			// A screen that hid itself (e.g. the title while the intro plays).
			if (loadedScreens.ContainsKey(screen))
			{
				Unload(screen);
				return;
			}
			screen.gameObject.SetActive(true);
		}

		closing[screen] = Time.realtimeSinceStartup + screen.CloseAnimationTime + 0.5f;
		screen.Close();
		// Close turns off a screen that was not open without reporting it.
		if (closing.ContainsKey(screen) && !screen.gameObject.activeSelf)
			Closed(screen);
	}

	void Track(UIScreen screen)
	{
		if (tracked.Contains(screen))
			return;
		tracked.Add(screen);
		screen.OnScreenOpened += OnScreenOpened;
		screen.OnScreenClosed += OnScreenClosed;
	}

	void OnScreenOpened(UIScreen screen)
	{
		if (screen == current)
			EndChange(changeId);
	}

	void OnScreenClosed(UIScreen screen)
	{
		if (screen == null || screen.IsOpen)
			return;
		Closed(screen);
	}

	void Closed(UIScreen screen)
	{
		closing.Remove(screen);
		if (screen == current)
			current = null;

		if (loadedScreens.ContainsKey(screen))
			Unload(screen);
		else
			screen.gameObject.SetActive(false);
	}

	void Unload(UIScreen screen)
	{
		string path = loadedScreens[screen];
		loadedScreens.Remove(screen);
		closing.Remove(screen);
		unloading.Add(screen.gameObject);
		tracked.Remove(screen);
		screen.OnScreenOpened -= OnScreenOpened;
		screen.OnScreenClosed -= OnScreenClosed;
		Destroy(screen.gameObject);
		Release(path);
	}

	static void Release(string path)
	{
		if (GeneralResourceLoad.Instance != null)
			GeneralResourceLoad.Instance.ReleaseResource(path);
	}

	IEnumerator EndChangeAfter(UIScreen screen, int id)
	{
		// At least one frame, so the input that asked for the change does not reach the new screen.
		float start = Time.realtimeSinceStartup;
		do
		{
			yield return null;
		}
		while (id == changeId && screen != null && Time.realtimeSinceStartup < start + screen.OpenAnimationTime);
		EndChange(id);
	}

	void EndChange(int id)
	{
		if (id == changeId)
			LockInteraction.LockInputFromScreenChange = false;
	}
}
