using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Trophies. Each id is earned once and stays earned: a second call with the same id does nothing.
/// The platform's trophy service is not on this machine; in its place the earned ids are recorded,
/// one a line, in a small file beside the save game (SaveDataVita has no field for them), and each
/// unlock is logged as "Achievement earned: id".
/// </summary>
public static class AchievementManager
{
	const string FileName = "achievements.txt";

	/// <summary>Ids earned while the record could not be written, so they still unlock only once.</summary>
	static readonly HashSet<string> unsaved = new HashSet<string>();

	public static void EarnAchievement(string id)
	{
		if (string.IsNullOrEmpty(id))
			return;

		string path = RecordPath();
		if (unsaved.Contains(id) || ReadRecord(path).Contains(id))
			return;

		try
		{
			File.AppendAllText(path, id + "\n");
		}
		catch (Exception e)
		{
			unsaved.Add(id);
			Debug.LogWarning("Achievement " + id + " could not be recorded: " + e.Message);
		}

		Debug.Log("Achievement earned: " + id);
	}

	static HashSet<string> ReadRecord(string path)
	{
		HashSet<string> ids = new HashSet<string>();
		try
		{
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string id = line.Trim();
					if (id.Length > 0)
						ids.Add(id);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Achievements could not be read: " + e.Message);
		}
		return ids;
	}

	/// <summary>The record lies beside the save game's file.</summary>
	static string RecordPath()
	{
		string save = SaveGameVita.Instance != null && !string.IsNullOrEmpty(SaveGameVita.Instance.savePath)
			? SaveGameVita.Instance.savePath : SaveGameVita.DefaultSavePath;
		try
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(save));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, FileName);
		}
		catch (Exception)
		{
			return Path.Combine(AppContext.BaseDirectory, FileName);
		}
	}
}
