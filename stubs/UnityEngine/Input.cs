// Stand-in for the engine (UnityEngine): time, input set by the host or a test, screen, debug log.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			// This clock only moves by the dt handed to Advance, whereas Unity's
			// realtimeSinceStartup follows the real wall clock and changes even within a frame.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum KeyCode
	{
		None, Return, Escape, Space, LeftShift, LeftArrow, RightArrow, UpArrow, DownArrow, KeypadEnter, Keypad6,
		A, D, F, G, S, W, Alpha1, Alpha2, Alpha3, Alpha4, F1, F2, F3, F4, F5,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
		Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
		Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4,
		Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
		Joystick3Button0, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4,
		Joystick3Button5, Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9,
		Joystick4Button0, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4,
		Joystick4Button5, Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Input as the game reads it. The host or a test sets the state for the next frame (SetKey,
	/// PressKey, SetAxis, ...); a key pressed with PressKey is down for exactly one frame.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), previous = new HashSet<string>(), releaseAfterFrame = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		public static bool simulateMouseWithTouches = true;
		public static Vector3 mousePosition { get; private set; }

		static bool Down(string k) { return held.Contains(k) && !previous.Contains(k); }

		public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return Down("key:" + key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains("key:" + key) && previous.Contains("key:" + key); }
		public static bool GetButtonDown(string name) { return Down("button:" + name); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse:" + button); }
		public static bool GetMouseButtonDown(int button) { return Down("mouse:" + button); }

		public static float GetAxis(string name)
		{
			float v;
			// An axis that was never set reads 0 here, whereas Unity raises an error for an axis
			// not defined in its input settings.
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		// ---- driver ----

		static void Set(string k, bool down)
		{
			if (down) held.Add(k); else held.Remove(k);
			releaseAfterFrame.Remove(k);
		}

		public static void SetKey(KeyCode key, bool down) { Set("key:" + key, down); }
		public static void PressKey(KeyCode key) { Set("key:" + key, true); releaseAfterFrame.Add("key:" + key); }
		public static void SetMouseButton(int button, bool down) { Set("mouse:" + button, down); }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouches(params Touch[] list) { touchList = list ?? new Touch[0]; }

		internal static void EndFrame()
		{
			previous.Clear();
			previous.UnionWith(held);
			held.ExceptWith(releaseAfterFrame);
			releaseAfterFrame.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			previous.Clear();
			releaseAfterFrame.Clear();
			axes.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
			simulateMouseWithTouches = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes here, whereas Unity reports the size of the actual window or display.
		/// </summary>
		public static int width = 960;
		public static int height = 544;
	}

	public static class Cursor
	{
		/// <summary>
		/// Only stores the flag, whereas setting Unity's Cursor.visible shows or hides the system
		/// cursor.
		/// </summary>
		public static bool visible = true;
	}

	public static class Debug
	{
		/// <summary>
		/// Always true unless changed, whereas Unity's read-only value depends on how the player
		/// was built.
		/// </summary>
		public static bool isDebugBuild = true;

		static void Write(string kind, object message)
		{
			Engine.Log.WriteLine(kind + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// The context object is ignored here, whereas Unity uses it to link the message to that
		/// object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
	}

	/// <summary>A text file asset (data shipped with the game).</summary>
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	/// <summary>Assets loaded by path: the host registers them in code, as asset files would hold them.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static void Register(string path, Object asset) { assets[path] = asset; }

		public static Object Load(string path)
		{
			Object o;
			return assets.TryGetValue(path, out o) ? o : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		/// <summary>
		/// Does nothing here, whereas Unity frees assets that nothing references and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		internal static void Reset() { assets.Clear(); }
	}

	public static class Application
	{
		static readonly Dictionary<string, System.Action> levels = new Dictionary<string, System.Action>();

		public static string loadedLevelName { get; private set; }

		/// <summary>Driver: registers the code that builds a scene's objects under its name.</summary>
		public static void RegisterLevel(string name, System.Action build) { levels[name] = build; }

		public static void LoadLevelAdditive(string name)
		{
			System.Action build;
			if (!levels.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			loadedLevelName = name;
			build();
		}

		internal static void Reset() { levels.Clear(); loadedLevelName = null; }
	}

	public static class AudioSettings
	{
		/// <summary>
		/// Derived from realtimeSinceStartup here, whereas Unity's dspTime counts the audio
		/// system's processed samples.
		/// </summary>
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}
}
