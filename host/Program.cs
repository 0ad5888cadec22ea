/*
 * Turns command-line options into scripted input, optionally rewrites the save so the game resumes
 * at a chosen stage, then drives the engine frame by frame and logs each scripted event. Main
 * parses plain key presses into a local list and the held keys, pointer samples and axis values
 * into the static lists. When --stage is given, Main calls ResumeAt before Run builds the scenes.
 * Run fires every scripted event whose time falls in the coming frame, then steps the engine by
 * one fixed interval.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
		"  --holdkey T:KEY:S   hold KEY down from T seconds for S seconds; repeatable\n" +
		"  --save FILE   the save file to use (default: the game's file in the user's data folder)\n" +
		"  --stage N[:S] resume at stage N (0-based): the save is written resumed, stages before N won (S stars, default 1)\n" +
		"  --tap T:X:Y, --hold T:X:Y, --swipe T:X1:Y1:X2:Y2   the mouse (finger 0) at screen pixels: a tap,\n" +
		"                a press held still 0.8 s, or a drag over 0.15 s, starting at T seconds; repeatable\n" +
		"  --axis T:NAME:V   set the input axis NAME (e.g. VerticalJoyY_A, the left stick) to V at T seconds; repeatable";

	/// <summary>Pointer script from --tap/--hold/--swipe: at each time, the mouse position and button.</summary>
	static readonly List<KeyValuePair<float, Vector3>> pointer = new List<KeyValuePair<float, Vector3>>();

	/// <summary>Held keys from --holdkey: the key, down at its time and up S seconds later.</summary>
	static readonly List<KeyValuePair<float, (KeyCode key, float seconds)>> heldKeys = new List<KeyValuePair<float, (KeyCode key, float seconds)>>();

	/// <summary>Axis script from --axis: at each time, an axis name and its value (as given, and parsed).</summary>
	static readonly List<KeyValuePair<float, (string name, string text, float value)>> axes = new List<KeyValuePair<float, (string name, string text, float value)>>();

	public static int Main(string[] args)
	{
		// A frames value of -1 means it is derived from seconds and fps after parsing, and a stage
		// of -1 means no resume.
		float seconds = 10f, fps = 30f;
		int frames = -1, stage = -1, stars = 1;
		List<KeyValuePair<float, KeyCode>> keys = new List<KeyValuePair<float, KeyCode>>();
		try
		{
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					// args[++i] consumes the option's value, so a missing value throws
					// IndexOutOfRangeException; like any parse error it reaches the catch, which
					// prints the usage and returns 2.
					case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--frames": frames = int.Parse(args[++i]); break;
					case "--fps": fps = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--key":
						string[] parts = args[++i].Split(':');
						// Enum.Parse ignores case here, so "return" and "Return" give the same
						// KeyCode.
						keys.Add(new KeyValuePair<float, KeyCode>(float.Parse(parts[0], CultureInfo.InvariantCulture), (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)));
						break;
					case "--holdkey":
						string[] held = args[++i].Split(':');
						heldKeys.Add(new KeyValuePair<float, (KeyCode, float)>(float.Parse(held[0], CultureInfo.InvariantCulture), ((KeyCode)Enum.Parse(typeof(KeyCode), held[1], true), float.Parse(held[2], CultureInfo.InvariantCulture))));
						break;
					case "--save": SaveGameVita.DefaultSavePath = args[++i]; break;
					case "--stage":
						string[] resume = args[++i].Split(':');
						stage = int.Parse(resume[0]);
						if (resume.Length > 1) stars = int.Parse(resume[1]);
						break;
					case "--tap": case "--hold": case "--swipe":
						// All three share one format, and v[0] is the start time; a tap or hold
						// uses only v[1] and v[2].
						float[] v = Array.ConvertAll(args[++i].Split(':'), x => float.Parse(x, CultureInfo.InvariantCulture));
						// i already points at the value, so args[i - 1] is the option name.
						float length = args[i - 1] == "--hold" ? 0.8f : 0.15f;
						Vector2 from = new Vector2(v[1], v[2]), to = args[i - 1] == "--swipe" ? new Vector2(v[3], v[4]) : from;
						// Six samples at s = 0..5, each with z = 1 (button down) from
						// Vector3.forward; for --tap 2:100:50 they fall at 2.00, 2.03, 2.06, 2.09,
						// 2.12 and 2.15 s, all at 100,50.
						for (int s = 0; s <= 5; s++) pointer.Add(new KeyValuePair<float, Vector3>(v[0] + length * s / 5, (Vector3)Vector2.Lerp(from, to, s / 5f) + Vector3.forward));
						// A final sample 0.05 s after the last, converted from Vector2 so z = 0,
						// releases the button at the end point.
						pointer.Add(new KeyValuePair<float, Vector3>(v[0] + length + 0.05f, to));
						break;
					case "--axis":
						string[] axis = args[++i].Split(':');
						// The raw text is kept beside the parsed value so the log shows the value
						// exactly as typed.
						axes.Add(new KeyValuePair<float, (string, string, float)>(float.Parse(axis[0], CultureInfo.InvariantCulture), (axis[1], axis[2], float.Parse(axis[2], CultureInfo.InvariantCulture))));
						break;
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
		// Sets the invariant culture for this thread and new threads, so number formatting does
		// not follow the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// With the defaults, 10 s at 30 fps gives Math.Round(300) = 300 frames.
		if (frames < 0) frames = (int)Math.Round(seconds * fps);
		if (stage >= 0) ResumeAt(stage, stars);
		Run(frames, 1f / fps, keys);
		return 0;
	}

	/// <summary>--stage: the save (read, or new) resumed with stars (at least) on each stage before it; it is the stage to load.</summary>
	static void ResumeAt(int stage, int stars)
	{
		string path = SaveGameVita.DefaultSavePath;
		// An existing save is read and changed in place; otherwise a new one starts from its
		// defaults.
		SaveDataVita save = File.Exists(path) ? SaveDataVita.ReadFromBuffer(File.ReadAllBytes(path)) : new SaveDataVita();
		save.data.resumedGame = true;
		save.data.gameProgression.currentStage = stage;
		// Math.Max only raises counts, so stages already won with more stars keep them.
		for (int i = 0; i < stage; i++)
			save.data.gameProgression.stage[i].starsCount = Math.Max(stars, save.data.gameProgression.stage[i].starsCount);
		// Creates the save's folder so the write below also works when no save exists yet.
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		File.WriteAllBytes(path, SaveDataVita.WriteToBuffer(save));
		LevelParameter.LevelToLoad = stage;
	}

	public static void Run(int frames, float dt, List<KeyValuePair<float, KeyCode>> keys)
	{
		Engine.Reset();
		Scenes.BuildStart();
		Console.WriteLine("[host] running " + frames + " frames at " + (1f / dt).ToString("0.#", CultureInfo.InvariantCulture) + " fps");
		// A scripted time falls in the frame about to run; the log line of what happens then.
		bool Due(float t) { return t >= Time.realtimeSinceStartup && t < Time.realtimeSinceStartup + dt; }
		void Say(string what) { Console.WriteLine("[host] " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + "s " + what); }
		// Due's window is half-open, so when the clock advances by dt each frame a scripted time
		// is picked up in exactly one frame; at dt = 1/30 and a clock of 1.00 s, an event at 1.02
		// fires now.
		for (int frame = 0; frame < frames; frame++)
		{
			foreach (KeyValuePair<float, KeyCode> k in keys)
				if (Due(k.Key))
				{
					Say("press " + k.Value);
					Input.PressKey(k.Value);
				}
			// The press and the release use the same check, so a hold shorter than a frame can
			// press and release before one Step sees it.
			foreach (KeyValuePair<float, (KeyCode key, float seconds)> h in heldKeys)
			{
				if (Due(h.Key))
				{
					Say("hold " + h.Value.key + " for " + h.Value.seconds + " s");
					Input.SetKey(h.Value.key, true);
				}
				if (Due(h.Key + h.Value.seconds))
				{
					Say("release " + h.Value.key);
					Input.SetKey(h.Value.key, false);
				}
			}
			foreach (KeyValuePair<float, Vector3> p in pointer)
				if (Due(p.Key))
				{
					// z = 1: button down, 0: released.
					if ((p.Value.z > 0) != Input.GetMouseButton(0)) Say("mouse " + (p.Value.z > 0 ? "down" : "up") + " at " + p.Value.x + "," + p.Value.y);
					// A log line is written only when the button state changes, so drag samples
					// between the press and the release move the mouse without a line.
					Input.SetMousePosition(new Vector3(p.Value.x, p.Value.y, 0));
					Input.SetMouseButton(0, p.Value.z > 0);
				}
			foreach (KeyValuePair<float, (string name, string text, float value)> a in axes)
				if (Due(a.Key))
				{
					Say("axis " + a.Value.name + " " + a.Value.text);
					Input.SetAxis(a.Value.name, a.Value.value);
				}
			// Stepping after all scripted inputs are applied makes them visible during this frame.
			Engine.Step(dt);
		}
		Console.WriteLine("[host] stopped after " + Time.frameCount + " frames, " + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " s");
	}
}
