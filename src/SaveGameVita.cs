using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the game's save data (SaveDataVita) in a file in the user's data folder: loaded at start,
/// written by AutoSave. The busy indicator (OnSetBusy) shows while a save is being written.
/// </summary>
public class SaveGameVita : MonoBehaviour
{
	public static SaveGameVita Instance;

	/// <summary>Raised with true when a save starts and with false when it is done.</summary>
	public static event Action<bool> OnSetBusy;

	public SaveDataVita saveDataVita = new SaveDataVita();

	/// <summary>The save's data, or null when there is no save object.</summary>
	public static SaveDataVita.SaveDataT Data
	{
		get
		{
			if (Instance == null || Instance.saveDataVita == null)
				return null;
			return Instance.saveDataVita.data;
		}
	}

	/// <summary>The save file; empty means the default file in the user's data folder.</summary>
	public string savePath = "";

	/// <summary>Gets "ShowContinueOption" (with the data) when a save was loaded; when not wired, every MainManyManagerVita does.</summary>
	public GameObject continueReceiver;

	/// <summary>How long the busy indicator stays up for a save.</summary>
	public float busySeconds = 0.5f;

	bool loadedFromFile;
	readonly List<Action> pendingDone = new List<Action>();

	static string defaultSavePath;

	/// <summary>
	/// The file used when savePath is empty: save.bin in a folder of the user's local data folder,
	/// unless set to another file (e.g. by a test, before the object wakes).
	/// </summary>
	public static string DefaultSavePath
	{
		get
		{
			if (!string.IsNullOrEmpty(defaultSavePath))
				return defaultSavePath;
			string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			return Path.Combine(Path.Combine(folder, "CastleSpellsGame"), "save.bin");
		}
		set { defaultSavePath = value; }
	}

	void Awake()
	{
		Instance = this;
		if (string.IsNullOrEmpty(savePath))
			savePath = DefaultSavePath;
		Load();
	}

	void Start()
	{
		// Sent in Start so the receivers have run their Awake (which hides the Continue option).
		if (!loadedFromFile)
			return;

		if (continueReceiver != null)
		{
			continueReceiver.SendMessage("ShowContinueOption", saveDataVita, SendMessageOptions.DontRequireReceiver);
			return;
		}
		foreach (MainManyManagerVita menu in FindObjectsOfType<MainManyManagerVita>())
			menu.SendMessage("ShowContinueOption", saveDataVita, SendMessageOptions.DontRequireReceiver);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Load()
	{
		loadedFromFile = false;
		if (!File.Exists(savePath))
		{
			saveDataVita = new SaveDataVita();
			Debug.Log("No saved game: new save data");
			return;
		}

		saveDataVita = SaveDataVita.ReadFromBuffer(File.ReadAllBytes(savePath));
		loadedFromFile = true;
		Debug.Log("Saved game loaded");
	}

	/// <summary>
	/// Writes the save data to the file. The busy indicator is raised for the write and cleared a
	/// moment later, and then onDone is called. With silent set no indicator is shown.
	/// </summary>
	public void AutoSave(Action onDone = null, bool silent = false)
	{
		if (!silent && OnSetBusy != null)
			OnSetBusy(true);

		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
		File.WriteAllBytes(savePath, SaveDataVita.WriteToBuffer(saveDataVita));

		if (onDone != null)
			pendingDone.Add(onDone);

		if (silent)
		{
			SaveDone();
			return;
		}
		CancelInvoke("ClearBusy");
		Invoke("ClearBusy", busySeconds);
	}

	void ClearBusy()
	{
		if (OnSetBusy != null)
			OnSetBusy(false);
		SaveDone();
	}

	void SaveDone()
	{
		List<Action> done = new List<Action>(pendingDone);
		pendingDone.Clear();
		foreach (Action action in done)
			action();
	}
}
