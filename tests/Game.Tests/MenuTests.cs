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

	public MenuTests() { GameCycle.UnloadGame(); }

	/// <summary>A save file with the given progress (gamepad layout), then the start scene built on it.</summary>
	void Start(Action<SaveDataVita.SaveDataT> edit = null) {
		SaveFileWith(d => {
			d.pcUseKeyboard = false;
			d.tutorialWorkshopIsDone = true;
			d.tutorialBrokenRingIsDone = false;
			if (edit != null) edit(d);
		});
		Scenes.BuildStart();
		Run(0.2f);
	}

	static void Stars(SaveDataVita.SaveDataT data, int first, int last, int stars) {
		for (int i = first; i <= last; i++) data.gameProgression.stage[i].starsCount = stars;
	}

	static void Press(KeyCode key, float after = 0.3f) {
		Input.PressKey(key);
		Run(after);
	}

	/// <summary>A tap of the gamepad's d-pad.</summary>
	static void Pad(int x, int y, int times = 1) {
		for (int i = 0; i < times; i++) {
			Input.SetAxis("DirectionalX", x);
			Input.SetAxis("DirectionalY", y);
			Engine.Step(Dt);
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
	static void EndStage(int index, int score, bool victory, bool flawless) {
		if (GameManager.LevelManager == null) Stage.BuildScene("Castle");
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
		Assert.Equal(2, SavedOnDisk().gameProgression.stage[0].starsCount);
		Assert.Equal(170, SavedOnDisk().gameProgression.stage[0].maxPoints);
		Assert.True(SavedOnDisk().gameProgression.stage[0].flawlessVictory);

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
		Assert.Equal("MapSelection", Find<UIMapSelect>().name);
		Assert.True(Find<UIMapSelect>().IsOpen);
	}

	// ---- 2. chest and gate ----

	[Fact]
	public void TheGateAfterABossVideoReadsTheStageWonAndOnlyNextLeadsOn() {
		Start(d => Stars(d, 0, 18, 1));
		LevelParameter.LevelToLoad = 19;
		// The stage's scene loaded as the title loads it; the boss video unloads it.
		LoadingTurnOnOff.StartLoading();
		Run(0.5f);
		EndStage(19, 250, true, false);
		Run(9f);
		Assert.Contains("Video castleFinish", LogText);
		UIResultGate gate = Find<UIResultGate>();
		Assert.True(gate.IsOpen);
		Assert.Equal(new[] { false, false }, gate.buttons.Take(2).Select(b => b.GetComponent<BoxCollider>().enabled).ToArray());
		Press(Cross, 1f);
		Assert.Equal(20, LevelParameter.LevelToLoad);
		Assert.Contains("Game started: stage 21", LogText);
		Assert.InRange(LogText.IndexOf("Visual scene loaded: Swamp"), 0, LogText.IndexOf("Game started: stage 21"));
	}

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
		Assert.Equal(1, SavedOnDisk().workshopUpgradeInfo.gemsCount_Available);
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
	public void TheWorkshopLessonRunsWhenTheWorkshopIsOpenedFromTheMapOutsideAStage() {
		Start(d => { Stars(d, 0, 9, 3); d.tutorialWorkshopIsDone = false; });
		Stage.BuildScene("Castle");
		UIWorkshop.returnScreen = "MapSelection";
		Open("Workshop");
		for (int i = 0; i < 4; i++) Press(Cross, 1f);
		Assert.Contains("Tutorial WizardSpeech: tutorial_workshop04_mage", LogText);
		Assert.False(UIWorkshop.LockInput);
	}

	[Fact]
	public void WorkshopUpgradesAndDowngradesARingWithinItsStageAndGemsAndPricesItsShopItems() {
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

		// A ring's last level is never a step up from it.
		WorkshopProduct bolt = UINamespace.Workshop.Instance.boltUpgrades;
		Assert.False(bolt.CanUpgrade(bolt.upgrades.Count - 1));

		// The castle: its life level only, its next one a preview over the bolt's damage shown before.
		Pad(-1, 0);
		Assert.Equal("workshop_item_castle", screen.transform.Find("SelectedItem").GetComponent<UILabel>().text);
		Assert.True(screen.transform.Find("itemLevelCastleParent").gameObject.activeSelf);
		Assert.False(screen.transform.Find("Stats/Row1").gameObject.activeSelf);
		Assert.False(screen.transform.Find("Stats/Row0/Full0").GetComponent<UISprite>().enabled);
		Assert.True(screen.transform.Find("Stats/Row0/Next0").GetComponent<UISprite>().enabled);
		Press(Cross);
		Assert.Equal(1, UINamespace.Workshop.Instance.castleUpgrades.upgradeLevel);
		Assert.Equal(0, UINamespace.Workshop.AvailableGems);

		// A tap on a ring picks it: the rings' colliders lie each at its own place.
		Vector3 fire = ScreenOf(screen.transform.Find("ItemsCamera").GetComponent<Camera>(), screen.transform.Find("Items/fire").position);
		Mouse(fire.x, fire.y, true);
		Mouse(fire.x, fire.y, false);
		Assert.Equal("workshop_item_fire", screen.transform.Find("SelectedItem").GetComponent<UILabel>().text);

		// The shop items of the rings and their prices.
		SpellProduct product = Find<SpellProduct>();
		Assert.Same(product, product.item1.manager);
		Assert.Equal(new[] { 5, 10, 20, 5 }, new Item[] { product.item1, product.item2, product.item3, product.upgrade }.Select(i => i.Price).ToArray());
		product.item1.bought = true;
		product.upgrade.level = 7;
		Assert.Equal(new[] { 0, 0 }, new Item[] { product.item1, product.upgrade }.Select(i => i.Price).ToArray());

		Press(Circle);
		Assert.Equal(1, SavedOnDisk().workshopUpgradeInfo.level_bolt);
		Assert.Equal(1, SavedOnDisk().workshopUpgradeInfo.level_castle);
		Assert.Equal(0, SavedOnDisk().workshopUpgradeInfo.gemsCount_Available);
		Assert.True(Find<UIMapSelect>().IsOpen);
	}

	// ---- 4. settings ----

	/// <summary>The left stick held for some frames (the cursor reads it one frame later, so one more update).</summary>
	static void Stick(float x, int frames) {
		Input.SetAxis("HorizontalJoyX_A", x);
		for (int i = 0; i < frames; i++) Engine.Step(Dt);
		Input.SetAxis("HorizontalJoyX_A", 0);
		Run(0.2f);
	}

	[Fact]
	public void SettingsSetTheVolumesShowTheCreditsAndAdjustTheTvEdgeAllSaved() {
		Start();
		Open("MapSelection");
		Pad(-1, 0);
		Press(Cross);
		Assert.Contains("Screen Settings (over MapSelection)", LogText);

		// Up from Close: Credits, then the music slider, then the effects slider.
		Pad(0, 1, 2);
		Stick(-1, 2);
		Pad(0, 1);
		Stick(-1, 1);
		Press(Circle);
		Assert.Equal(0.7f, SavedOnDisk().volumeMusic, 3);
		Assert.Equal(0.8f, SavedOnDisk().volumeFX, 3);
		Assert.True(Find<UIMapSelect>().IsOpen);

		Press(Cross);
		Pad(0, 1);
		Press(Cross);
		Assert.Contains("Screen Credits", LogText);
		Press(Cross);
		Assert.NotNull(Find<UISettings>());
		Assert.False(Find<UICredits>() != null && Find<UICredits>().IsOpen);

		// The TV edge: the stick moves the edges out, Circle asks, Yes keeps it.
		Child(Find<UISettings>(), "ScreenAdjustment").SendMessage("OnClick");
		Run(0.3f);
		UIScreenResolution edge = Find<UIScreenResolution>();
		Stick(1, 2);
		Assert.Equal(-215f, edge.interfaceAjustbleItems[0].localPosition.x, 3);
		Assert.Equal(215f, edge.interfaceAjustbleItems[1].localPosition.x, 3);
		Press(Circle);
		Assert.Contains("Screen Confirm (over SetResolution)", LogText);
		Pad(-1, 0);
		Press(Cross);
		Assert.Equal(15f, SavedOnDisk().screenDisplacement);
		Assert.True(SavedOnDisk().resolutionComplete);
		Assert.True(Find<UISettings>().IsOpen);
	}

	[Fact]
	public void SettingsEraseTheProgressOnlyOnYesAndSwitchTheKeyboard() {
		Start(d => { Stars(d, 0, 4, 3); d.volumeMusic = 0.4f; });
		Open("MapSelection");
		Pad(-1, 0);
		Press(Cross);

		// Erase: No goes back to the settings, Yes erases the progress and keeps the settings.
		Pad(-1, 0);
		Press(Cross);
		Assert.Contains("Screen Confirm", LogText);
		Press(Cross);
		Assert.True(Find<UISettings>().IsOpen);
		Assert.Equal(3, SavedOnDisk().gameProgression.stage[4].starsCount);
		Pad(-1, 0);
		Press(Cross);
		Pad(-1, 0);
		Press(Cross);
		Assert.Contains("Progress erased", LogText);
		Assert.Contains("Screen StartScreen", LogText);
		Assert.Equal(0, SavedOnDisk().gameProgression.stage[4].starsCount);
		Assert.Equal(0.4f, SavedOnDisk().volumeMusic);

		// The keyboard switch (Space) is saved and the interface starts again from its message.
		Open("MapSelection");
		Press(Cross, 0.1f);
		Open("Settings");
		Press(KeyCode.Space);
		Assert.True(SavedOnDisk().pcUseKeyboard);
		Assert.Contains("Input prompts: keyboard", LogText);
		Assert.True(Find<StartScreen>().name == "IntroMessage");
	}

	// ---- 5. help ----

	[Fact]
	public void HelpShowsTheTopicsOfTheStageReachedInItsListAndPages() {
		Start(d => d.gameProgression.currentStage = 2);
		Open("MapSelection");
		Pad(1, 0, 2);
		Press(Cross);
		UIHelpScreen help = Find<UIHelpScreen>();
		Assert.Equal(new[] { "EnergyBlast", "Scroll", "FireWall" }, UIHelpScreen.contentToShow);
		Assert.Equal(new[] { "help_topic_0", "help_topic_1", "???", "???", "???", "???", "???", "help_close" },
			help.m_buttonsList.Select(b => b.labels[0].text).ToArray());
		Assert.Equal(new[] { Color.white, Color.white, new Color(0.33f, 0.33f, 0.33f) }, help.m_navegationDeselected.Take(3).Select(d => d.color).ToArray());

		// The first topic opens its page; R1 and L1 turn the pages, Circle goes back to the list.
		Press(Cross);
		Assert.True(help.pages[0].pageObject.activeSelf);
		Assert.False(help.listScreen.activeSelf);
		Press(R1);
		Assert.False(help.pages[0].pageObject.activeSelf);
		Assert.True(help.pages[1].pageObject.activeSelf);
		Assert.True(help.m_navegationSelected[1].enabled);
		Press(R1);
		Assert.True(help.pages[1].pageObject.activeSelf);
		Press(L1);
		Assert.True(help.pages[0].pageObject.activeSelf);
		Press(Circle);
		Assert.True(help.listScreen.activeSelf);

		// Down to the close entry (the third of three) and out.
		Pad(0, -1, 2);
		Press(Cross);
		Assert.True(Find<UIMapSelect>().IsOpen);

		// With the Broken Ring's page, five pages and five topics: the fifth opens the last page.
		SaveGameVita.Instance.saveDataVita.data.gameProgression.currentStage = 10;
		SaveGameVita.Instance.saveDataVita.data.tutorialBrokenRingIsDone = true;
		Press(Cross);
		Pad(0, -1, 4);
		Press(Cross);
		Assert.True(Find<UIHelpScreen>().pages[4].pageObject.activeSelf);
	}

	// ---- 6. videos ----

	[Fact]
	public void TheGalleryPlaysTheUnlockedVideosOnly() {
		Start(d => Stars(d, 0, 24, 1));
		Open("MapSelection");
		Pad(1, 0, 3);
		Press(Cross);
		UIVideoScreen videos = Find<UIVideoScreen>();
		UIVideoButtonScale[] tiles = videos.m_buttonsList.ToArray();
		Assert.Equal(new[] { true, true, false, false }, tiles.Select(t => t.GetComponent<BoxCollider>().enabled).ToArray());
		Assert.Equal(new[] { false, false, true, true }, tiles.Select(t => t.lockedSprite.enabled).ToArray());
		Assert.True(tiles[0].selectedSprite.enabled);

		Press(Cross, 0.5f);
		Assert.Contains("Video intro (can skip)", LogText);
		Pad(1, 0);
		Run(3f);
		Assert.True(tiles[0].selectedSprite.enabled);
		Pad(1, 0);
		Press(Cross, 0.5f);
		Assert.Contains("Video castleFinish (can skip)", LogText);
		Run(3f);
		// Only the two unlocked tiles take turns.
		Pad(1, 0);
		Assert.True(tiles[0].selectedSprite.enabled);
		Assert.DoesNotContain("Video swampFinish", LogText);

		// A click on the other tile picks it; a second click plays it.
		Tap(tiles[1]);
		Assert.True(tiles[1].selectedSprite.enabled);
		Assert.Single(LogText.Split("Video castleFinish").Skip(1));
		Tap(tiles[1]);
		Assert.Equal(2, LogText.Split("Video castleFinish").Length - 1);
	}

	// ---- 7. stage cards, preview, scroll bar, pause ----

	/// <summary>Where an orthographic camera shows a point on the screen.</summary>
	static Vector3 ScreenOf(Camera cam, Vector3 world) {
		Vector3 local = cam.transform.InverseTransformPoint(world);
		float aspect = (float)Screen.width / Screen.height;
		return new Vector3((local.x / (cam.orthographicSize * aspect) + 1) * 0.5f * Screen.width, (local.y / cam.orthographicSize + 1) * 0.5f * Screen.height, 0);
	}

	static void Mouse(float x, float y, bool down) {
		Input.SetMousePosition(new Vector3(x, y, 0));
		Input.SetMouseButton(0, down);
		Engine.Step(Dt);
	}

	/// <summary>The mouse pressed at dx pixels right of the object as the interface's camera shows it, dragged to dx2, released.</summary>
	static void Tap(Component c, float dx = 0, float dx2 = 0) {
		Vector3 p = ScreenOf(Scenes.Ui.Find("Camera").GetComponent<Camera>(), c.transform.position);
		Mouse(p.x + dx, p.y, true);
		Mouse(p.x + dx2, p.y, true);
		Mouse(p.x + dx2, p.y, false);
		Run(0.3f);
	}

	[Fact]
	public void ATapPicksAnOpenStageCardAndPlayPlaysItALockedCardPicksNothing() {
		Start(d => { Stars(d, 0, 2, 1); d.pcUseKeyboard = true; });
		Open("LevelSelection_K");
		UIStageCardsSelection cards = Find<UIStageCardsSelection>();
		Tap(cards.cards[5]);
		Assert.Equal(1, UILevelSelection.index);
		Tap(cards.cards[2]);
		Assert.Equal(3, UILevelSelection.index);
		Tap(cards.transform.parent.Find("PlayButton"));
		Run(0.5f);
		Assert.Contains("Game started: stage 3", LogText);
	}

	[Fact]
	public void ADragAlongEachVolumeSliderSetsItsVolumeKeptInTheSave() {
		Start(d => d.pcUseKeyboard = true);
		Open("MapSelection_K");
		Tap(Find<UIMapSelect>().transform.Find("Options/Settings"));
		UISettings settings = Find<UISettings>();
		Tap(settings.sliderMusic, -100, -80);
		Tap(settings.sliderFX, 0, 160);
		Tap(settings.buttons[1]);
		Assert.Contains("Volumes saved: music 0.3, effects 0.9", LogText);
		Assert.Equal(0.3f, SavedOnDisk().volumeMusic, 3);
		Assert.Equal(0.9f, SavedOnDisk().volumeFX, 3);
	}

	[Fact]
	public void StageCardsShowTheSavedStarsThePreviewKrinklesTellWhatTheyAreAndTheScrollBarFollowsTheFinger() {
		Start(d => { Stars(d, 0, 6, 1); Stars(d, 1, 1, 2); Stars(d, 0, 0, 3); d.gameProgression.stage[0].flawlessVictory = true; });
		UILevelSelection.index = 8;
		Open("MapSelection");
		Press(Cross);
		UIStageCardsSelection cards = Find<UIStageCardsSelection>();
		Func<int, bool[]> look = i => new[] { "Star1/IconStar", "Star2/IconStar", "Star3/IconStar", "FlawlessVictory/Crown" }
			.Select(p => cards.cards[i].transform.Find(p).GetComponent<UISprite>().enabled).ToArray();
		Assert.Equal(new[] { true, true, true, true }, look(0));
		Assert.Equal(new[] { true, true, false, false }, look(1));
		Assert.True(cards.cards[7].GetComponent<BoxCollider>().enabled);
		Assert.False(cards.cards[8].GetComponent<BoxCollider>().enabled);
		Assert.Equal(new Color(0.33f, 0.33f, 0.33f), cards.cards[8].m_stageNumberLabel.color);
		Assert.Equal("stagecard_selected", cards.cards[7].transform.Find("Stagecard").GetComponent<UISprite>().spriteName);

		// The arrows pick another unlocked card (not a locked one); the scroll bar follows it.
		Pad(1, 0);
		Pad(-1, 0, 2);
		Assert.Equal(6, UILevelSelection.index);
		Assert.Equal("stagecard_body", cards.cards[7].transform.Find("Stagecard").GetComponent<UISprite>().spriteName);
		Assert.Equal(5f / 59, cards.scrollBar.scrollValue, 4);

		// The preview krinkles of stage 6: R1 and L1 pick one, a click too; the window tells which.
		PreviewBehavior preview = Find<PreviewBehavior>();
		Assert.Equal(2, preview.infoKrinkleList.Count);
		Press(R1);
		Press(R1);
		Assert.Equal("levelSelection_krinklepopup_text_name_fire", preview.infoWindow.title.text);
		Assert.Equal("F", preview.infoWindow.resistanceIcon.text);
		Assert.True(preview.infoKrinkleList[1].borderMaterial[0].enabled);
		Vector3 normal = ScreenOf(preview.previewCamera, preview.infoKrinkleList[0].transform.position);
		Mouse(normal.x, normal.y, true);
		Mouse(normal.x, normal.y, false);
		Assert.Equal("levelSelection_krinklepopup_text_name_krinkle", preview.infoWindow.title.text);
		Assert.Equal("", preview.infoWindow.resistance.text);
		Assert.False(preview.infoKrinkleList[1].borderMaterial[0].enabled);
		Press(R1);
		Assert.Equal("levelSelection_krinklepopup_text_name_fire", preview.infoWindow.title.text);

		// A finger on the bar drags it: the thumb stays under it, within the track.
		UIScrollBar1 bar = cards.scrollBar;
		Vector3 mid = ScreenOf(bar.uiCamera, bar.background.position);
		Mouse(mid.x, mid.y, true);
		Mouse(mid.x, mid.y + 10, true);
		Mouse(mid.x, mid.y + 20, true);
		Assert.True(bar.scrollValue < 0.5f);
		Mouse(mid.x, 0, true);
		Assert.Equal(1f, bar.scrollValue);
		Mouse(mid.x, 0, false);
		Run(0.2f);
		Assert.Equal(1f, bar.scrollValue);
		Assert.Equal(bar.background.localPosition.y - 0.6f, bar.foreground.localPosition.y, 3);

		Press(Cross, 0.5f);
		Assert.Equal(5, LevelParameter.LevelToLoad);
		Assert.Contains("Game started: stage 6", LogText);
	}

	[Fact]
	public void ATapOnThePausesResumeOrRetryCastsNothing() {
		Start(d => { Stars(d, 0, 0, 1); d.pcUseKeyboard = true; });
		Stage.BuildScene("Castle");
		Open("HUD_K");
		GameCycle.InitGame();
		Run(0.5f);
		Press(KeyCode.Escape);
		Tap(UIPauseScreen.Instance.buttons[0]);
		Assert.False(GameCycle.paused);
		Press(KeyCode.Escape);
		Tap(UIPauseScreen.Instance.buttons[1]);
		Assert.Equal(2, LogText.Split("Game started: stage 1").Length - 1);
		Assert.DoesNotContain("Cast ", LogText);
	}

	[Fact]
	public void PauseResumesRetriesHelpsAndLeavesForTheLevelSelection() {
		Start(d => Stars(d, 0, 0, 1));
		Stage.BuildScene("Castle");
		Open("HUD");
		GameCycle.InitGame();
		Run(0.5f);

		Press(StartKey);
		Assert.Contains("Screen Pause (over HUD)", LogText);
		Assert.True(GameCycle.paused);
		Assert.Equal(0f, Time.timeScale);
		Press(StartKey);
		Assert.False(GameCycle.paused);
		Assert.Equal(1f, Time.timeScale);

		// Help, and back to the pause with the game still paused.
		Press(StartKey);
		Pad(0, -1, 2);
		Press(Cross);
		Assert.True(Find<UIHelpScreen>().IsOpen);
		Press(Circle);
		Assert.True(UIPauseScreen.Instance.IsOpen);
		Assert.True(GameCycle.paused);

		Pad(0, -1);
		Press(Cross, 1f);
		Assert.Equal(2, Log.ToString().Split("Game started: stage 1").Length - 1);
		Assert.False(GameCycle.paused);

		Press(StartKey);
		Pad(0, 1);
		Press(Cross, 0.5f);
		Assert.Contains("Screen LevelSelection", LogText);
		Assert.False(GameCycle.playing);
		Assert.Equal(1f, Time.timeScale);
	}
}
