using System.Linq;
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

	public static void EarnAchievement(string id)
	{
		string folder = Path.GetDirectoryName(Path.GetFullPath(SaveGameVita.Instance.savePath));
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, FileName);
		if (File.Exists(path) && File.ReadAllLines(path).Contains(id))
			return;

		File.AppendAllText(path, id + "\n");
		Debug.Log("Achievement earned: " + id);
	}
}
