using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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

	static string RecordPath()
	{
		return Path.Combine(SaveDirectory(), FileName);
	}

	/// <summary>
	/// The folder of SaveGameVita's save file: the value of its path member (a string field or
	/// property, static or on its Instance, whose name holds "Path"), else the program's folder.
	/// </summary>
	static string SaveDirectory()
	{
		string savePath = SaveGamePath();
		if (!string.IsNullOrEmpty(savePath))
		{
			try
			{
				string full = Path.GetFullPath(savePath);
				if (Directory.Exists(full))
					return full;
				string folder = Path.GetDirectoryName(full);
				if (!string.IsNullOrEmpty(folder))
				{
					Directory.CreateDirectory(folder);
					return folder;
				}
			}
			catch (Exception)
			{
			}
		}
		return AppContext.BaseDirectory;
	}

	static string SaveGamePath()
	{
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		Type type = typeof(SaveGameVita);
		object instance = SaveGameVita.Instance;

		string found = null;
		foreach (MemberInfo member in type.GetMembers(flags))
		{
			string name = member.Name;
			if (name.IndexOf("path", StringComparison.OrdinalIgnoreCase) < 0)
				continue;

			object value = null;
			try
			{
				FieldInfo field = member as FieldInfo;
				PropertyInfo property = member as PropertyInfo;
				if (field != null && field.FieldType == typeof(string))
				{
					if (field.IsStatic || instance != null)
						value = field.GetValue(field.IsStatic ? null : instance);
				}
				else if (property != null && property.PropertyType == typeof(string) && property.CanRead && property.GetIndexParameters().Length == 0)
				{
					MethodInfo getter = property.GetGetMethod(true);
					if (getter.IsStatic || instance != null)
						value = property.GetValue(getter.IsStatic ? null : instance, null);
				}
			}
			catch (Exception)
			{
				value = null;
			}

			string text = value as string;
			if (string.IsNullOrEmpty(text))
				continue;
			// A member named for the save (or its file) wins over any other path.
			if (name.IndexOf("save", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("file", StringComparison.OrdinalIgnoreCase) >= 0)
				return text;
			if (found == null)
				found = text;
		}
		return found;
	}
}
