using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StageTests : EngineTest
{
	readonly ITestOutputHelper output;
	public StageTests(ITestOutputHelper output) { this.output = output; }

	LevelManager Play(int stage, string scene = "Castle")
	{
		Scenes.Ui = null;
		Scenes.Camera = null;
		Scenes.BuildSpawner();
		Stage.Build();
		LevelParameter.LevelToLoad = stage;
		Application.LoadLevelAdditive(scene);
		GameCycle.InitGame();
		return GameManager.LevelManager;
	}

	[Fact]
	public void Scratch()
	{
		LevelManager level = Play(0);
		for (int i = 0; i < 90; i++)
		{
			Run(1f);
			string ks = string.Join(" ", level.CurrentWave.SpawnedKrinkles.Where(k => k).Select(k => k.transform.position.z.ToString("0.0") + "/" + k.transform.position.y.ToString("0.0")));
			output.WriteLine(i + "s castle " + GameManager.Castle.Life + " wave " + level.CurrentWave.Index + " " + ks);
		}
		output.WriteLine(Log.ToString());
	}
}
