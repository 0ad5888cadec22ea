using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the button prompts between the gamepad and the keyboard: the texts of the prompts
/// (localization entries added to the common ones) and the objects shown for each layout.
/// </summary>
public class LanguageSelector : MonoBehaviour
{
	public static LanguageSelector Instance;

	/// <summary>The texts; found in the scene when not wired.</summary>
	public Localization localization;

	/// <summary>Prompt texts ("key = value") for each layout, added to the localization's own.</summary>
	public string[] gamepadEntries = new string[0];
	public string[] keyboardEntries = new string[0];

	/// <summary>Objects shown only with one layout.</summary>
	public List<GameObject> gamepadObjects = new List<GameObject>();
	public List<GameObject> keyboardObjects = new List<GameObject>();

	string[] commonEntries;
	bool gamepad;
	bool set;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>true: gamepad prompts; false: keyboard prompts.</summary>
	public void SetInputs(bool useGamepad)
	{
		if (!set || useGamepad != gamepad)
			Debug.Log("Input prompts: " + (useGamepad ? "gamepad" : "keyboard"));
		gamepad = useGamepad;
		set = true;

		if (localization == null)
			localization = FindObjectOfType<Localization>();
		if (localization != null)
		{
			if (commonEntries == null)
				commonEntries = localization.entries ?? new string[0];
			List<string> entries = new List<string>(commonEntries);
			entries.AddRange(useGamepad ? gamepadEntries : keyboardEntries);
			// A new array makes the localization read its texts again.
			localization.entries = entries.ToArray();
		}

		foreach (GameObject go in gamepadObjects)
		{
			if (go != null)
				go.SetActive(useGamepad);
		}
		foreach (GameObject go in keyboardObjects)
		{
			if (go != null)
				go.SetActive(!useGamepad);
		}
	}
}
