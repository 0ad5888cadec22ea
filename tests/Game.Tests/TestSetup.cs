using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh scene per test; the log is kept in Log, and a script exception fails the test.</summary>
public abstract class EngineTest : IDisposable {
	protected readonly StringWriter Log = new StringWriter();

	protected EngineTest() {
		Engine.Reset();
		UnityEngine.Random.seed = 1;
		Engine.Log = Log;
	}

	public void Dispose() {
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The engine's null: destroyed objects compare equal to null.</summary>
	protected static bool Gone(UnityEngine.Object o) { return o == null; }

	protected static Spawner NewSpawner(params Spawner.ObjectCache[] caches) { return Scenes.BuildSpawner(caches); }
}
