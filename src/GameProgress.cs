using UnityEngine;

/// <summary>
/// The player's progress through the stages, kept in the save data (SaveGameVita).
/// </summary>
public class GameProgress
{
	/// <summary>A stage's best result, as the stage cards show it.</summary>
	public class Stage
	{
		public int starCount;
		public bool flawlessVictory;
	}

	/// <summary>The screen shown after the progress is erased.</summary>
	const string TitleScreen = "StartScreen";

	static GameProgress instance;

	public static GameProgress Instance
	{
		get
		{
			if (instance == null)
				instance = new GameProgress();
			return instance;
		}
	}

	/// <summary>
	/// The count of cleared stages: the 0-based index of the furthest unlocked stage (one past the
	/// furthest stage with at least one star).
	/// </summary>
	public static int CurrentStageUnlocked
	{
		get
		{
			SaveDataVita.SaveDataT data = SaveGameVita.Data;
			if (data == null)
				return 0;

			SaveDataVita.GameProgressionT.StageT[] stages = data.gameProgression.stage;
			for (int i = stages.Length - 1; i >= 0; i--)
			{
				if (stages[i].starsCount > 0)
					return i + 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Stores a won stage's result (stage = its 1-based wave ID) where it beats the saved one, and
	/// saves. Returns true when the result earns a new gem (three stars for the first time on a
	/// stage that gives one), which the results screen follows with the gem gate.
	/// playedBefore tells whether a game had been finished before this one.
	/// </summary>
	public static bool SaveOnStageEnd(int stage, int stars, int score, bool flawless, bool playedBefore)
	{
		SaveDataVita.SaveDataT data = SaveGameVita.Data;
		if (data == null)
		{
			Debug.LogError("GameProgress: no save data to store stage " + stage);
			return false;
		}

		SaveDataVita.GameProgressionT.StageT[] stages = data.gameProgression.stage;
		int index = stage - 1;
		if (index < 0 || index >= stages.Length)
		{
			Debug.LogError("GameProgress: no stage " + stage);
			return false;
		}

		SaveDataVita.GameProgressionT.StageT saved = stages[index];
		// The last stage (the king) gives no gem, as SaveDataVita's gem counts show.
		bool newGem = stars >= 3 && saved.starsCount < 3 && index < GameConfig.StagesTotalCount - 1;

		if (stars > saved.starsCount)
			saved.starsCount = Mathf.Min(stars, 3);
		if (score > saved.maxPoints)
			saved.maxPoints = score;
		if (flawless)
			saved.flawlessVictory = true;
		if (newGem)
			data.workshopUpgradeInfo.gemsCount_Available++;

		data.gameProgression.currentStage = CurrentStageUnlocked;
		UILevelSelection.index = Mathf.Min(stage + 1, GameConfig.StagesTotalCount);

		Debug.Log("Stage " + stage + " saved: " + stars + " stars, score " + score + (flawless ? ", flawless" : "")
			+ (newGem ? ", new gem" : "") + (playedBefore ? "" : " (first game)"));

		SaveGameVita.Instance.AutoSave();
		return newGem;
	}

	/// <summary>
	/// Erases the progress (stages, workshop, tutorials) but keeps the settings (volumes, screen
	/// edge, input layout), saves, and goes back to the title screen.
	/// </summary>
	public void ResetData()
	{
		if (SaveGameVita.Instance == null)
			return;

		SaveDataVita save = SaveGameVita.Instance.saveDataVita;
		SaveDataVita.SaveDataT old = save.data;
		save.Reset();
		save.data.volumeFX = old.volumeFX;
		save.data.volumeMusic = old.volumeMusic;
		save.data.screenDisplacement = old.screenDisplacement;
		save.data.resolutionComplete = old.resolutionComplete;
		save.data.pcUseKeyboard = old.pcUseKeyboard;

		LevelParameter.LevelToLoad = 0;
		UILevelSelection.index = 1;
		Debug.Log("Progress erased");
		SaveGameVita.Instance.AutoSave();

		if (VisualSceneLoader.Instance != null)
			VisualSceneLoader.Instance.DestroyCurrentScene();
		UIManager.ChangeToScreen(TitleScreen, false);
	}
}
