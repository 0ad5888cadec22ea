using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus around the stages, built by the host (Scenes.BuildStart) and driven with the gamepad's
/// keys (cursor mode) as a player would: results, chest and gate, workshop, settings, help, videos,
/// stage cards, pause and the krinkle preview.
/// </summary>
public class MenuTests : EngineTest {
	const KeyCode Cross = KeyCode.JoystickButton0, Circle = KeyCode.JoystickButton1, Square = KeyCode.JoystickButton2;
	const KeyCode L1 = KeyCode.JoystickButton4, R1 = KeyCode.JoystickButton5, StartKey = KeyCode.JoystickButton7;

	public MenuTests() {
		LevelParameter.LevelToLoad = 0;
		UILevelSelection.index = 1;
		UIWorkshop.LockInput = false;
		UICredits.fromSettings = false;
		UIScreenResolution.fromSettings = false;
		GameCycle.UnloadGame();
	}

	/// <summary>A save file with the given progress (gamepad layout), then the start scene built on it.</summary>
	void Start(Action<SaveDataVita.SaveDataT> edit = null) {
		SaveDataVita save = new SaveDataVita();
		save.data.pcUseKeyboard = false;
		save.data.tutorialWorkshopIsDone = true;
		save.data.tutorialBrokenRingIsDone = false;
		if (edit != null) edit(save.data);
		Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
		File.WriteAllBytes(SaveFile, SaveDataVita.WriteToBuffer(save));
		Scenes.BuildStart();
		Run(0.2f);
	}

	static void Stars(SaveDataVita.SaveDataT data, int first, int last, int stars) {
		for (int i = first; i <= last; i++) data.gameProgression.stage[i].starsCount = stars;
	}

	SaveDataVita.SaveDataT Saved { get { return SaveDataVita.ReadFromBuffer(File.ReadAllBytes(SaveFile)).data; } }

	SaveDataVita.SaveDataT Data { get { return SaveGameVita.Instance.saveDataVita.data; } }

	static void Press(KeyCode key, float after = 0.3f) {
		Input.PressKey(key);
		Run(after);
	}

	/// <summary>A tap of the gamepad's d-pad.</summary>
	static void Pad(int x, int y, int times = 1) {
		for (int i = 0; i < times; i++) {
			Input.SetAxis("DirectionalX", x);
			Input.SetAxis("DirectionalY", y);
			Engine.Step(1f / 30f);
			Input.SetAxis("DirectionalX", 0);
			Input.SetAxis("DirectionalY", 0);
			Run(0.2f);
		}
	}

	static void Open(string screen) {
		UIManager.ChangeToScreen(screen);
		Run(0.3f);
	}

	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	static GameObject Child(Component c, string path) { return c.transform.Find(path).gameObject; }

	string LogText { get { return Log.ToString(); } }

	/// <summary>The stage's scene with stage index prepared (its first wave current), ended with that result.</summary>
	static Wave EndStage(int index, int score, bool victory, bool flawless) {
		if (GameManager.LevelManager == null) Stage.BuildScene("Castle");
		if (Resources.Load(WaveManager.StageResource(index)) == null)
			Resources.Register(WaveManager.StageResource(index), Resources.Load(WaveManager.StageResource(0)));
		LevelParameter.LevelToLoad = index;
		UILevelSelection.index = index + 1;
		GameManager.LevelManager.PrepareStage(index);
		Wave wave = GameManager.LevelManager.CurrentWave;
		wave.MinPoint2Star = 100;
		wave.MinPoint3Star = 200;
		wave.NoDmgBonus = 50;
		GameManager.Score = score;
		GameManager.StageVictory = victory;
		GameManager.FlawlessStage = flawless;
		UIManager.ChangeToScreen("GameResults");
		Run(0.1f);
		return wave;
	}

	// ---- 1. results ----

	[Fact]
	public void ResultsCountTheScoreRateTheStarsAddTheFlawlessBonusAndSave() {
		Start();
		EndStage(0, 120, true, true);
		UIResultsScreen results = Find<UIResultsScreen>();
		UILabel score = results.scoreLabels.labels[0];
		Run(1f);
		int counted = int.Parse(score.text.Split(' ')[1]);
		Assert.InRange(counted, 1, 119);
		Run(1.2f);
		Assert.Equal("text_score 120 ", score.text);
		// Stars by the score alone first: 120 of 200 for the third.
		Assert.Equal(new[] { 1f, 1f, 0.6f }, results.newStarAnimations.Select(s => s.sprite.fillAmount).ToArray());

		// The flawless bonus (50) counts on and fills the third star to 170 of 200.
		Run(3f);
		Assert.Equal("text_score 170 ", score.text);
		Assert.Equal(0.85f, results.newStarAnimations[2].sprite.fillAmount, 3);
		Assert.Contains("Achievement earned: stage_1_completed", LogText);
		Assert.Contains("Stage 1 saved: 2 stars, score 170, flawless", LogText);
		Assert.Equal(2, Saved.gameProgression.stage[0].starsCount);
		Assert.Equal(170, Saved.gameProgression.stage[0].maxPoints);
		Assert.True(Saved.gameProgression.stage[0].flawlessVictory);

		// Next is picked once the count is over: the next stage loads and starts.
		Press(Cross, 1f);
		Assert.Equal(1, LevelParameter.LevelToLoad);
		Assert.Contains("Screen HUD", LogText);
		Assert.Contains("Game started: stage 2", LogText);
	}

	[Theory]
	[InlineData(0, "HUD")]
	[InlineData(1, "LevelSelection")]
	[InlineData(2, "GameResultsGateNear")]
	public void ResultsButtonsLeadWhereTheySay(int left, string screen) {
		Start();
		// A lost stage without a score: Retry is picked; the arrows move to Level select and Workshop.
		EndStage(0, 0, false, false);
		Run(0.5f);
		Pad(-1, 0, left);
		Press(Cross, 1f);
		Assert.Contains("Screen " + screen, LogText);
		if (left == 0) Assert.Contains("Game started: stage 1", LogText);
	}

	[Fact]
	public void BossVictoryPlaysItsVideoAndTheKingsEndsWithTheCredits() {
		Start(d => Stars(d, 0, 57, 1));
		EndStage(19, 150, true, false);
		Run(2.5f);
		Press(Cross, 0.5f);
		Assert.Contains("Video castleFinish (can skip)", LogText);
		Run(4f);
		Assert.Contains("Music: Menu_Music", LogText);
		Assert.Contains("Screen MapSelection", LogText);
		Assert.Equal(20, LevelParameter.LevelToLoad);

		EndStage(59, 150, true, false);
		Run(2.5f);
		Press(Cross, 4f);
		// The king's video is seen once before it can be skipped.
		Assert.Contains("Video forestFinish\n", LogText);
		Assert.Contains("Screen Credits", LogText);
		Press(Cross, 1f);
		Assert.Contains("Visual scene loaded: King (stage 60)", LogText);
		Assert.Equal("MapSelection", Find<UIMapSelect>().name);
		Assert.True(Find<UIMapSelect>().IsOpen);
	}

	// ---- 2. chest and gate ----

	[Fact]
	public void ThreeStarsOpenTheChestWithItsGemAndTheTenthGemOpensTheGateToTheWorkshop() {
		Start(d => { Stars(d, 1, 9, 3); d.workshopUpgradeInfo.gemsCount_Available = 9; });
		EndStage(0, 250, true, false);
		UIResultsChest chest = Find<UIResultsChest>();
		Run(3f);
		Assert.True(chest.unlockedChest.activeSelf);
		Assert.True(chest.gema.activeSelf);
		Assert.Contains("Stage 1 saved: 3 stars, score 250, new gem", LogText);

		Run(3f);
		UIResultGate gate = Find<UIResultGate>();
		Assert.NotNull(gate);
		Assert.All(gate.Gemas.Take(9), g => Assert.True(g.GetComponent<Renderer>().enabled));
		Assert.True(gate.Gemas[9].transform.Find("Spin").gameObject.activeSelf);
		Run(3f);
		Assert.Contains("Achievement earned: workshop_unlocked", LogText);
		Assert.Equal(1, UINamespace.Workshop.AvailableGems);
		Assert.Equal(1, Saved.workshopUpgradeInfo.gemsCount_Available);
		Run(2f);
		Assert.True(Find<UIWorkshop>().IsOpen);
		Assert.Equal("LevelSelection", UIWorkshop.returnScreen);
	}

	[Fact]
	public void TheGateSeenFromTheMapShowsTheGemsAndGoesBack() {
		Start(d => { Stars(d, 0, 2, 3); d.workshopUpgradeInfo.gemsCount_Available = 2; });
		Open("MapSelection");
		Pad(1, 0);
		Press(Cross);
		UIResultGateNear near = Find<UIResultGateNear>();
		Assert.Equal(new[] { true, true, true, false }, near.Gemas.Take(4).Select(g => g.GetComponent<Renderer>().enabled).ToArray());
		Assert.Equal("2", near.totalGemLabels[0].text);
		Press(Circle);
		Assert.True(Find<UIMapSelect>().IsOpen);
	}

	// ---- 3. workshop ----

	[Fact]
	public void WorkshopUpgradesAndDowngradesARingWithinItsStageAndGems() {
		Start(d => { Stars(d, 0, 9, 3); d.workshopUpgradeInfo.gemsCount_Available = 3; });
		UIWorkshop.returnScreen = "MapSelection";
		Open("Workshop");
		UIWorkshop screen = Find<UIWorkshop>();
		Pad(1, 0);
		Assert.Contains("Screen Workshop", LogText);
		Assert.Equal("workshop_item_energy", screen.transform.Find("SelectedItem").GetComponent<UILabel>().text);

		// Level II for 1 gem, level III for 2; level IV waits for stage 16.
		Press(Cross);
		Press(Cross);
		Press(Cross);
		Assert.Equal(2, UINamespace.Workshop.Instance.boltUpgrades.upgradeLevel);
		Assert.Equal(2, SkillManager.EnergyBolt.Level);
		Assert.Equal(0, UINamespace.Workshop.AvailableGems);
		Assert.Equal("III", screen.transform.Find("Plaques/energy").GetComponent<UILabel>().text);
		Assert.Equal("0", screen.transform.Find("Gems").GetComponent<UILabel>().text);
		UISprite[] gems = Enumerable.Range(0, 5).Select(i => screen.transform.Find("itemLevelParent/Gem" + i + "/Full0").GetComponent<UISprite>()).ToArray();
		Assert.Equal(new[] { true, true, true, true, true }, gems.Select(g => g.enabled).ToArray());
		Assert.Equal(new[] { "Sprite_RingLevelFull", "Sprite_RingLevelFull", "Sprite_RingLevelLocked" }, gems.Take(3).Select(g => g.spriteName).ToArray());

		// A downgrade gives back the price of the level.
		Press(Square);
		Assert.Equal(1, UINamespace.Workshop.Instance.boltUpgrades.upgradeLevel);
		Assert.Equal(2, UINamespace.Workshop.AvailableGems);

		// The castle: its life level only.
		Pad(-1, 0);
		Assert.Equal("workshop_item_castle", screen.transform.Find("SelectedItem").GetComponent<UILabel>().text);
		Assert.True(screen.transform.Find("itemLevelCastleParent").gameObject.activeSelf);
		Assert.False(screen.transform.Find("Stats/Row1").gameObject.activeSelf);
		Press(Cross);
		Assert.Equal(1, UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel);
		Assert.Equal(0, UINamespace.Workshop.AvailableGems);

		Press(Circle);
		Assert.Equal(1, Saved.workshopUpgradeInfo.level_bolt);
		Assert.Equal(1, Saved.workshopUpgradeInfo.level_castle);
		Assert.Equal(0, Saved.workshopUpgradeInfo.gemsCount_Available);
		Assert.True(Find<UIMapSelect>().IsOpen);
	}

	[Fact]
	public void ShopItemsAreBoughtAtTheirPrices() {
		Start(d => Stars(d, 0, 9, 3));
		UIWorkshop.returnScreen = "MapSelection";
		Open("Workshop");
		SpellProduct product = Find<SpellProduct>();
		Assert.Same(product, product.item1.manager);
		Assert.Equal(new[] { 5, 10, 20, 5 }, new Item[] { product.item1, product.item2, product.item3, product.upgrade }.Select(i => i.Price).ToArray());
		product.item1.bought = true;
		product.upgrade.level = 7;
		Assert.Equal(0, product.item1.Price);
		Assert.True(product.upgrade.Bought);
		Assert.Equal(0, product.upgrade.Price);
	}
}
