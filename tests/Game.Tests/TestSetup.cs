using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene per test, with its own save file; the log is kept in Log, and a script exception
/// fails the test.
/// </summary>
public abstract class EngineTest : IDisposable {
	protected readonly StringWriter Log = new StringWriter();
	protected readonly string SaveFile = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"), "save.bin");

	protected EngineTest() {
		Engine.Reset();
		ResetGameState();
		UnityEngine.Random.seed = 1;
		Engine.Log = Log;
		SaveGameVita.DefaultSavePath = SaveFile;
		UICamera.hoveredObject = null;
	}

	public void Dispose() {
		Exception[] thrown = Engine.Exceptions.ToArray();
		ResetGameState();
		Engine.Reset();
		if (Directory.Exists(Path.GetDirectoryName(SaveFile))) Directory.Delete(Path.GetDirectoryName(SaveFile), true);
		Assert.Empty(thrown);
	}

	/// <summary>What a new process starts with (the game keeps these in statics); the tests point from the castle view.</summary>
	static void ResetGameState() {
		GameCycle.playing = GameCycle.paused = GameCycle.initGameCalled = false;
		LevelParameter.LevelToLoad = 0;
		UILevelSelection.index = 1;
		LockInteraction.SetUnlock();
		LockInteraction.LockInputFromScreenChange = false;
		RaltazoInput.useCursor = false;
		UIWorkshop.LockInput = false;
		UICredits.fromSettings = false;
		UIScreenResolution.fromSettings = false;
		StartScreen.canSignIn = false;
		CameraControl.scroller = 1f;
		CameraControl.StopForcedScroll();
		typeof(TutorialStep).GetField("lastTutorialShown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");
	}

	/// <summary>The length of a frame.</summary>
	protected const float Dt = 1f / 30f;

	/// <summary>Steps frames of dt until seconds of game time have passed.</summary>
	protected static void Run(float seconds, float dt = Dt) { Engine.Run(seconds, dt); }

	/// <summary>Steps frames until done, for at most seconds of game time; whether it is done.</summary>
	protected static bool Until(Func<bool> done, float seconds) {
		for (float t = 0; t < seconds && !done(); t += Dt) Engine.Step(Dt);
		return done();
	}

	/// <summary>A key pressed, then one frame.</summary>
	protected static void Press(KeyCode key) {
		Input.PressKey(key);
		Engine.Step(Dt);
	}

	/// <summary>A live object of that name, else null.</summary>
	protected static GameObject Named(string name) {
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) if (t.name == name) return t.gameObject;
		return null;
	}

	/// <summary>A save file written with new data as edit leaves it.</summary>
	protected void SaveFileWith(Action<SaveDataVita.SaveDataT> edit) {
		SaveDataVita save = new SaveDataVita();
		edit(save.data);
		Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
		File.WriteAllBytes(SaveFile, SaveDataVita.WriteToBuffer(save));
	}

	/// <summary>The data in the save file.</summary>
	protected SaveDataVita.SaveDataT SavedOnDisk() { return SaveDataVita.ReadFromBuffer(File.ReadAllBytes(SaveFile)).data; }

	/// <summary>Stage `stage` (0-based) begun: the hud screen opened (if given), its area's scene loaded, the game started.</summary>
	protected static void Begin(int stage, string hud = null) {
		LevelParameter.LevelToLoad = stage;
		if (hud != null) UIManager.ChangeToScreen(hud);
		Application.LoadLevelAdditive(Title.SceneOf(stage));
		GameCycle.InitGame();
	}

	/// <summary>Another session (a new run of the program) on the same save: nothing thrown so far, the engine reset, the log kept.</summary>
	protected void NextSession() {
		Assert.Empty(Engine.Exceptions);
		Engine.Reset();
		Engine.Log = Log;
	}

	/// <summary>The engine's null: destroyed objects compare equal to null.</summary>
	protected static bool Gone(UnityEngine.Object o) { return o == null; }
}
