using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. Builds the scene objects from the game's classes, feeds the
/// keys given on the command line at their times, steps frames and prints the game's log.
/// </summary>
public static class Program
{
	const string Usage = "usage: dotnet run --project host [--seconds S] [--frames N] [--fps F] [--key T:KEY]...\n" +
		"  --seconds S   game seconds to run (default 10)\n" +
		"  --frames N    frames to run instead of seconds\n" +
		"  --fps F       frames per second (default 30)\n" +
		"  --key T:KEY   press KEY (a KeyCode name, e.g. Return) at T seconds; repeatable\n" +
		"  --save FILE   the save file to use (default: the game's file in the user's data folder)";

	public static int Main(string[] args)
	{
		float seconds = 10f, fps = 30f;
		int frames = -1;
		List<KeyValuePair<float, KeyCode>> keys = new List<KeyValuePair<float, KeyCode>>();
		try
		{
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--frames": frames = int.Parse(args[++i]); break;
					case "--fps": fps = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--key":
						string[] parts = args[++i].Split(':');
						keys.Add(new KeyValuePair<float, KeyCode>(float.Parse(parts[0], CultureInfo.InvariantCulture), (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)));
						break;
					case "--save": SaveGameVita.DefaultSavePath = args[++i]; break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine(Usage);
			return 2;
		}
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		if (frames < 0) frames = (int)Math.Round(seconds * fps);
		Run(frames, 1f / fps, keys);
		return 0;
	}

	public static void Run(int frames, float dt, List<KeyValuePair<float, KeyCode>> keys)
	{
		Engine.Reset();
		Scenes.BuildStart();
		Console.WriteLine("[host] running " + frames + " frames at " + (1f / dt).ToString("0.#", CultureInfo.InvariantCulture) + " fps");
		for (int frame = 0; frame < frames; frame++)
		{
			foreach (KeyValuePair<float, KeyCode> k in keys)
				if (k.Key >= Time.realtimeSinceStartup && k.Key < Time.realtimeSinceStartup + dt)
				{
					Console.WriteLine("[host] " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + "s press " + k.Value);
					Input.PressKey(k.Value);
				}
			Engine.Step(dt);
		}
		Console.WriteLine("[host] stopped after " + Time.frameCount + " frames, " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " s");
	}
}
