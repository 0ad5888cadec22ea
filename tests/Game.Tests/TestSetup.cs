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

	/// <summary>Steps frames of dt until seconds of game time have passed.</summary>
	protected static void Run(float seconds, float dt = 1f / 30f) { Engine.Run(seconds, dt); }

	/// <summary>The engine's null: destroyed objects compare equal to null.</summary>
	protected static bool Gone(UnityEngine.Object o) { return o == null; }

	protected static Spawner NewSpawner(params Spawner.ObjectCache[] caches) { return Scenes.BuildSpawner(caches); }
}
