/*
 * Drives the game's start-up through a stepped engine and checks the results in scene state and in
 * the shared text Log. Each test opens the title scene with OpenTitle, then advances time with Run
 * or Engine.Step and feeds input with Press or the Input setters. Screen and NewScreen add screens
 * to UIManager's list so ChangeToScreen can find them by name, and InOrder checks that log lines
 * appear in a given order. Tests that need particular saved values call SaveFileWith before
 * OpenTitle, so the title scene loads a save that already holds them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start: title screen, screens, save game, sound, video, input and loading a stage.</summary>
public class StartTests : EngineTest {
	/// <summary>
	/// Reads the live save data, so after OpenTitle it holds whatever the start scene loaded or
	/// later code changed.
	/// </summary>
	static SaveDataVita.SaveDataT Data { get { return SaveGameVita.Instance.saveDataVita.data; } }

	/// <summary>The start scene, with small stand-in scenes for the areas, until the title screen is open.</summary>
	static StartScreen OpenTitle() {
		Scenes.BuildStart();
		// Each area level builds one object named after it, such as "CastleGround", so tests can
		// tell which area is loaded by looking that object up with Named.
		foreach (string area in new[] { "Castle", "Swamp" })
			Application.RegisterLevel(area, () => new GameObject(area + "Ground"));
		Engine.Step(Dt);
		Engine.Step(Dt);
		return UnityEngine.Object.FindObjectOfType<StartScreen>();
	}

	/// <summary>The named screen of the UI; a blank one when no part builds it.</summary>
	static UIScreen Screen(string name) {
		// The null check skips null entries, and Unity's equality also reports destroyed screens
		// as null.
		UIScreen screen = UIManager.Instance.screens.Find(s => s != null && s.name == name);
		// The fallback is registered under the same name, so a later ChangeToScreen or stage load
		// that opens this screen finds it.
		return screen != null ? screen : NewScreen<UIScreen>(name);
	}

	static T NewScreen<T>(string name) where T : UIScreen {
		T screen = Builder.Make(name, Scenes.Ui, typeof(T)).GetComponent<T>();
		// Adding the screen to UIManager's list lets ChangeToScreen and Screen find it by name.
		UIManager.Instance.screens.Add(screen);
		return screen;
	}

	void InOrder(params string[] lines) {
		string log = Log.ToString();
		// The search starts just past the end of the previous match, so the lines must occur in
		// the given order, and a repeated line needs a separate occurrence. With the log "x A y
		// B", the lines A, B match at 2 and then 6, while B, A fails.
		int at = 0;
		foreach (string line in lines) {
			int found = log.IndexOf(line, at, StringComparison.Ordinal);
			Assert.True(found >= 0, "missing, or out of order: " + line + "\n" + log);
			at = found + line.Length;
		}
	}

	/// <summary>
	/// Find returns null for an unknown child, so asking for one that does not exist ends the test
	/// with an exception.
	/// </summary>
	static GameObject Loading(string part) { return Named("Loading").transform.Find(part).gameObject; }

	// Job 1: the title screen (Job 10: it asks to sign in and carries on signed out).
	[Fact]
	public void TitleTakesStartAfterTwoSecondsAndAFirstGamePlaysTheIntroThenStageZero() {
		StartScreen title = OpenTitle();
		// The prompt starts hidden, and a Return after one second starts no intro, so presses
		// before the prompt appears are ignored.
		Assert.False(title.pressStart.activeSelf);
		Run(1f);
		Press(KeyCode.Return);
		Assert.DoesNotContain("Video intro", Log.ToString());

		Run(1f);
		Assert.True(title.pressStart.activeSelf);
		// Registers HUD_K so that the stage load started after the intro can open it.
		Screen("HUD_K");
		Press(KeyCode.Return);
		Assert.True(VideoController.IsPlaying && !title.gameObject.activeSelf);

		// The six-second limit has to cover the intro video and the stage load.
		Assert.True(Until(() => GameCycle.initGameCalled, 6f));
		InOrder("Video intro", "Video ended", "Visual scene loaded: Castle (stage 0)", "Screen HUD_K", "Game started: stage 1");
		// The stage to load stays 0, while the selection index is 1, which matches "Game started:
		// stage 1".
		Assert.Equal(new[] { 0, 1 }, new[] { LevelParameter.LevelToLoad, UILevelSelection.index });
		Assert.NotNull(Named("CastleGround"));
		Assert.True(Gone(title));
	}

	[Fact]
	public void ResumedGameGoesToTheMapAndSpaceSwitchesAndSavesTheLayout() {
		// The resumed flag sends Return to the map instead of the intro.
		SaveFileWith(d => { d.resumedGame = true; d.gameProgression.stage[4].starsCount = 2; });
		StartScreen title = OpenTitle();
		Screen("MapSelection");
		Run(2.1f);

		Press(KeyCode.Space);
		Engine.Step(Dt);
		// Space switches to the gamepad layout, turns on the cursor and writes the change both to
		// the live data and to the file on disk.
		Assert.True(!Data.pcUseKeyboard && !SavedOnDisk().pcUseKeyboard && RaltazoInput.useCursor);
		Assert.Contains("Input prompts: gamepad", Log.ToString());

		Press(KeyCode.Return);
		Assert.True(Until(() => Log.ToString().Contains("Loading screen off"), 3f));
		InOrder("Screen MapSelection", "Loading screen on", "Visual scene loaded: Castle (stage 0)", "Loading screen off");
		Assert.DoesNotContain("Video intro", Log.ToString());
		Assert.True(LoadingTurnOnOff.isFullscreenLoad);
		Assert.Equal(6, UILevelSelection.index);
		// A resumed game stops at the map, so the game itself is never initialised.
		Assert.False(GameCycle.initGameCalled);
		Assert.True(Gone(title));
	}

	// Job 2: loading a stage.
	[Fact]
	public void LoadingAStageOpensTheHudLoadsItsResourcesAndStartsTheGameWithTheAreasFog() {
		OpenTitle();
		UIScreen hud = Screen("HUD_K");
		Resources.Register("Test/Banner", new GameObject("Banner"));
		VisualSceneLoader.Entry swamp = VisualSceneLoader.Instance.entries.Find(e => e.sceneName == "Swamp");
		// One resource exists and one does not. The missing one is only logged, and the load
		// carries on to "Game started".
		swamp.resources.AddRange(new[] { "Test/Banner", "Test/Missing" });
		List<string> events = new List<string>();
		// The loaded handler records whether the fullscreen loading screen was still showing when
		// OnGameLoaded fired. The expected "loaded True" therefore means the event comes before
		// the screen is turned off.
		Action loaded = () => events.Add("loaded " + Loading("fullscreenLoading").activeSelf), init = () => events.Add("init");
		GameCycle.OnGameLoaded += loaded;
		GameCycle.OnGameInit += init;
		try {
			// Stage 20 maps to the Swamp area, as the expected log line shows.
			LevelParameter.LevelToLoad = 20;
			LoadingTurnOnOff.StartLoading();
			// Right after the load starts, only the loading icon shows and the fullscreen screen
			// does not.
			Assert.True(Loading("loadingIcon").activeSelf && !Loading("fullscreenLoading").activeSelf);

			Assert.True(Until(() => GameCycle.initGameCalled, 2f));
			Assert.Equal(new[] { "loaded True", "init" }, events);
			InOrder("Loading screen on", "Visual scene loaded: Swamp (stage 20)", "Screen HUD_K", "Resource not found: Test/Missing", "Game started: stage 21", "Loading screen off");
			Assert.Equal("Swamp", Application.loadedLevelName);
			Assert.NotNull(Named("SwampGround"));
			Assert.True(hud.gameObject.activeSelf);
			Assert.False(Loading("fullscreenLoading").activeSelf || Loading("loadingIcon").activeSelf);
			Assert.Equal(new[] { 20f, 70f, 1f }, new[] { Shader.GetGlobalFloat("_FogStart"), Shader.GetGlobalFloat("_FogEnd"), Shader.GetGlobalFloat("_Curvature") });
			Assert.Equal(swamp.FogColor, Shader.GetGlobalColor("_FogColor"));
		} finally {
			// The GameCycle events are static, so the handlers are removed in finally to keep them
			// out of later tests even when an assertion fails.
			GameCycle.OnGameLoaded -= loaded;
			GameCycle.OnGameInit -= init;
		}
	}

	[Fact]
	public void TheSceneLoaderKeepsOneAreaAndReportsStagesWithoutOne() {
		OpenTitle();
		VisualSceneLoader loader = VisualSceneLoader.Instance;
		// Each load sets the stage, starts loading and runs 0.3 seconds.
		Action<int> load = stage => { LevelParameter.LevelToLoad = stage; LoadingTurnOnOff.StartLoading(); Run(0.3f); };
		load(3);
		GameObject castle = Named("CastleGround");
		// Stages 3 and 19 both use Castle, so the second load keeps the same ground object instead
		// of building a new one.
		load(19);
		Assert.Contains("Visual scene Castle already loaded", Log.ToString());
		Assert.Same(castle, Named("CastleGround"));
		load(20);
		Assert.True(Gone(castle));
		// Stage 70 has no area. The load only logs this, and the check below shows the loading
		// screen is still turned off after that message.
		load(70);
		Assert.Contains("No visual scene for stage 70", Log.ToString());
		Assert.Contains("Loading screen off", Log.ToString().Substring(Log.ToString().LastIndexOf("No visual scene")));
		loader.DestroyCurrentScene();
		// One step lets the destruction of the current area take effect before the check.
		Engine.Step(Dt);
		Assert.Null(Named("SwampGround"));
	}

	// Job 3: screens.
	[Fact]
	public void ScreensOpenAndCloseByNameWithTheirTweensAndTheSavedEdge() {
		StartScreen title = OpenTitle();
		// An edge of 15 pushes each adjustable item outward, so -200 becomes -215 and 200 becomes
		// 215.
		Data.screenDisplacement = 15;
		UIScreen options = NewScreen<UIScreen>("Options");
		TweenPosition tween = options.gameObject.AddComponent<TweenPosition>();
		tween.from = new Vector3(0, -100, 0);
		tween.duration = 0.3f;
		// With a delay of 0.2 and a duration of 0.3, the open takes 0.5 seconds. At 0.4 seconds
		// input is still locked and nothing is reported, and by 0.6 seconds the open has been
		// reported and input is unlocked.
		tween.delay = 0.2f;
		tween.enabled = false;
		options.screenAnimations.Add(tween);
		foreach (float x in new[] { -200f, 200f }) {
			Transform item = Builder.Child(options.gameObject, "Item" + x).transform;
			item.localPosition = new Vector3(x, 10, 0);
			options.interfaceAjustbleItems.Add(item);
		}
		List<string> events = new List<string>();
		options.OnScreenOpened += s => events.Add("opened " + s.name);
		options.OnScreenClosed += s => events.Add("closed " + s.name);

		UIManager.ChangeToScreen("Options");
		Assert.True(LockInteraction.LockedInput());
		Run(0.4f);
		Assert.True(events.Count == 0 && LockInteraction.LockedInput());
		Run(0.2f);
		Assert.Equal(new[] { "opened Options" }, events);
		Assert.False(LockInteraction.LockedInput());
		Assert.Equal(new[] { -215f, 215f }, options.interfaceAjustbleItems.ConvertAll(t => t.localPosition.x));
		Assert.True(Gone(title));

		// The title is a prefab screen: loaded again, and the scene screen is only turned off.
		UIManager.ChangeToScreen("StartScreen");
		Run(0.6f);
		Assert.Equal(new[] { "opened Options", "closed Options" }, events);
		Assert.False(options.gameObject.activeSelf);
		StartScreen again = UnityEngine.Object.FindObjectOfType<StartScreen>();
		Assert.True(again != null && again != title);

		UIManager.ChangeToScreen("Options");
		Run(0.6f);
		// Opening a second time does not add the edge again: the item stays at -215.
		Assert.Equal(-215f, options.interfaceAjustbleItems[0].localPosition.x);

		// Opened again midway through its close: the close neither stops its tween nor reports.
		events.Clear();
		options.Close();
		Run(0.3f);
		options.Open();
		// The tween still ends at the origin after the second open, and only that open is
		// reported.
		Run(0.7f);
		Assert.Equal(new[] { "opened Options" }, events);
		Assert.Equal(Vector3.zero, options.transform.localPosition);

		UIManager.ChangeToScreen("Nothing");
		Assert.Contains("No screen Nothing", Log.ToString());
		// An unknown name is logged and leaves input unlocked.
		Assert.False(LockInteraction.LockedInput());
	}

	// Job 4: the save game.
	[Fact]
	public void ASaveIsThereInTheNextRunAndANewGameErasesIt() {
		OpenTitle();
		GameObject busy = Scenes.Ui.Find("SaveBusy").gameObject;
		MainManyManagerVita menu = UnityEngine.Object.FindObjectOfType<MainManyManagerVita>();
		// With no save on disk, the Continue button stays hidden.
		Assert.False(busy.activeSelf || menu.buttonContinue.gameObject.activeSelf);
		Data.gameProgression.stage[3].starsCount = 2;
		Data.volumeMusic = 0.3f;
		bool done = false;
		SaveGameVita.Instance.AutoSave(() => done = true);
		// The busy indicator shows for the whole save, which ends between 0.3 and 0.6 seconds
		// after AutoSave.
		Assert.True(busy.activeSelf);
		Run(0.3f);
		Assert.False(done);
		Run(0.3f);
		Assert.True(done && !busy.activeSelf);

		// The next run.
		NextSession();
		OpenTitle();
		Assert.Contains("Saved game loaded", Log.ToString());
		Assert.True(Data.gameProgression.stage[3].starsCount == 2 && Data.volumeMusic == 0.3f);
		menu = UnityEngine.Object.FindObjectOfType<MainManyManagerVita>();
		Assert.True(menu.buttonContinue.gameObject.activeSelf);

		// A new game clears the progression both in memory and on disk, and starts another save.
		menu.buttonNewGame.gameObject.SendMessage("OnClick");
		Assert.Contains("NewGame", Log.ToString());
		Assert.Equal(0, Data.gameProgression.stage[3].starsCount);
		Assert.Equal(0, SavedOnDisk().gameProgression.stage[3].starsCount);
		Assert.True(Scenes.Ui.Find("SaveBusy").gameObject.activeSelf);
	}

	// Job 5: sound and music.
	[Fact]
	public void SoundsAndMusicPlayReplayAndStopByIdAtTheSavedVolumes() {
		SaveFileWith(d => { d.volumeFX = 0.5f; d.volumeMusic = 0.25f; });
		OpenTitle();
		AudioSource music = Named("Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.volume == 0.25f && SoundMusicManager.Instance.activeMusic == "MusicMenu");

		GameObject sound = Named("Sound");
		// Finds the playing children of Sound by clip name, so a count of one means a single
		// source plays that id.
		Func<string, List<AudioSource>> playing = id => new List<AudioSource>(sound.GetComponentsInChildren<AudioSource>()).FindAll(s => s.isPlaying && s.clip.name == id);
		SoundFXManager.Play("Button_Confirm");
		Assert.Equal(0.5f, playing("Button_Confirm")[0].volume);
		Run(0.5f);
		SoundFXManager.RePlay("Button_Confirm");
		Assert.Single(playing("Button_Confirm"));
		// RePlay restarts the source it already has, back to time zero, instead of adding a second
		// one.
		Assert.Equal(0f, playing("Button_Confirm")[0].time);

		SoundFXManager.PlayContinuous("Workshop_LabLoop");
		// A second PlayContinuous with the same id leaves one source. After 1.5 seconds the
		// one-shot confirm sound has ended and the loop goes on.
		SoundFXManager.PlayContinuous("Workshop_LabLoop");
		Run(1.5f);
		Assert.Empty(playing("Button_Confirm"));
		Assert.Single(playing("Workshop_LabLoop"));
		SoundFXManager.SetVolume(0.2f);
		// SetVolume also changes sources that are already playing.
		Assert.Equal(0.2f, playing("Workshop_LabLoop")[0].volume);
		SoundFXManager.StopContinuous("Workshop_LabLoop");
		Assert.Empty(playing("Workshop_LabLoop"));

		SoundFXManager.Play("Nothing");
		SoundFXManager.Play("Nothing");
		// An unknown id is reported once, though it was played twice.
		Assert.Single(Log.ToString().Split('\n'), l => l.Contains("Unknown sound effect: Nothing"));

		SoundMusicManager.Play("Menu_Music");
		Assert.Equal("Menu_Music", SoundMusicManager.Instance.activeMusic);
		SoundMusicManager.Stop();
		Assert.False(music.isPlaying);
		InOrder("Music: MusicMenu", "Music: Menu_Music", "Music stopped");
	}

	// Job 6: video.
	[Fact]
	public void AVideoPlaysWithSubtitlesPausesMusicAndLoadingAndEndsOrIsSkipped() {
		OpenTitle();
		PlatformVideoController video = PlatformVideoController.Instance;
		int ended = 0;
		video.endVideoCallback = () => ended++;
		video.PlayVideo("intro", true);
		Engine.Step(Dt);
		// While the video plays, the music is cleared and the fullscreen loading screen is shown.
		Assert.True(SoundMusicManager.Instance.activeMusic == "" && Loading("fullscreenLoading").activeSelf);
		Run(0.6f);
		// The subtitles follow the play time: the first shows by 0.6 seconds and the second by 1.6
		// seconds.
		Assert.Equal(2, video.subtitleLabel.Count);
		Assert.Equal("Subtitle 1", video.subtitleLabel[0].text);
		Run(1f);
		Assert.Equal("Subtitle 2", video.subtitleLabel[1].text);

		Press(KeyCode.Escape);
		// Escape skips a skippable video, calls the end callback once, hides the loading screen
		// and brings back the menu music.
		Assert.True(ended == 1 && !VideoController.IsPlaying && !Loading("fullscreenLoading").activeSelf);
		Assert.Equal("MusicMenu", SoundMusicManager.Instance.activeMusic);

		// Not skippable: the skip prompt is off, the keys do nothing, and it ends on its own.
		video.endVideoCallback = () => ended++;
		video.PlayVideo("intro", false);
		Engine.Step(Dt);
		GameObject copy = null;
		// The copy being played is the video's active child, and it is removed once it ends.
		foreach (Transform t in video.transform) if (t.gameObject.activeSelf) copy = t.gameObject;
		Assert.False(copy.transform.Find("SkipPrompt").gameObject.activeSelf);
		Press(KeyCode.Escape);
		Press(KeyCode.Return);
		Assert.True(VideoController.IsPlaying);
		Assert.True(Until(() => ended == 2, 3.5f));
		Engine.Step(Dt);
		Assert.True(Gone(copy));
		InOrder("Video intro (can skip)", "Video skipped", "Video ended", "Video intro", "Video ended");
	}

	// Job 7: keyboard and pad input.
	[Fact]
	public void KeysPadButtonsAndSticksReachTheInputHub() {
		OpenTitle();
		RaltazoInput input = RaltazoInput.Instance;
		List<string> events = new List<string>();
		input.OnButtonPress += b => events.Add(b.ToString());
		input.OnAxisSingleUpdate += (a, v) => events.Add(a + " " + v);
		input.OnAxisStickUpdate += (a, v) => events.Add(a + " " + v.x + "," + v.y);

		// Keyboard layout, outside play: Escape is Circle; the number keys are the arrows.
		Press(KeyCode.Escape);
		Press(KeyCode.Alpha1);
		Press(KeyCode.F);
		GameCycle.playing = true;
		// In play, F gives the stick value "Axis2 1,0" instead of Start, D gives Triangle, Space
		// gives R2 and 4 gives the down arrow, and a held W gives "Axis2 0,1".
		foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.F, KeyCode.D, KeyCode.Space, KeyCode.Alpha4 }) Press(key);
		Input.SetKey(KeyCode.W, true);
		Engine.Step(Dt);
		Input.SetKey(KeyCode.W, false);
		Assert.Equal(new[] { "PS_Circle", "LeftArrow", "Start", "PS_Circle", "Axis2 1,0", "PS_Triangle", "PS_R2", "DownArrow", "Axis2 0,1" }, events);

		// Pad layout: joystick buttons, triggers past their dead zone, sticks per component.
		GameCycle.playing = false;
		Data.pcUseKeyboard = false;
		Engine.Step(Dt);
		Assert.True(RaltazoInput.useCursor);
		events.Clear();
		Press(KeyCode.JoystickButton0);
		Input.SetAxis("RT", 0.2f);
		// At 0.2, RT stays inside its dead zone and reports nothing. At 0.6 it reports its value
		// and also an R2 press.
		Engine.Step(Dt);
		Input.SetAxis("RT", 0.6f);
		Input.SetAxis("HorizontalJoyX_B", 0.1f);
		// Per component, a stick B value of 0.1 is reported as 0 and 0.9 is kept, giving "Axis2
		// 0,0.9". A directional value of -1 gives the left arrow.
		Input.SetAxis("VerticalJoyY_B", 0.9f);
		Input.SetAxis("DirectionalX", -1f);
		Engine.Step(Dt);
		Input.SetAxis("HorizontalJoyX_A", 0.9f);
		Engine.Step(Dt);
		Assert.Equal(new[] { "PS_Cross", "PS_R2 0.6", "LeftArrow", "PS_R2", "Axis2 0,0.9", "Axis1 0.9,0", "RightArrowAxis1" }, events);
		Assert.True(input.IsActive && !Log.ToString().Contains("ParentNotFound"));
	}

	// Job 8: menu relays.
	[Fact]
	public void MenuButtonsRelayPlayHelpAndNextAndScaleOnPressAndHover() {
		OpenTitle();
		UIMainSelection main = NewScreen<UIMainSelection>("MainSelection");
		List<string> events = new List<string>();
		main.OnPlay += () => events.Add("play");
		main.OnHelp += () => events.Add("help");
		Func<UIScreen, string, GameObject> button = (screen, action) => {
			GameObject go = Builder.Child(screen.gameObject, action, typeof(UIButtonMessage), typeof(UIButtonScaleSelection));
			go.GetComponent<UIButtonMessage>().target = screen.gameObject;
			go.GetComponent<UIButtonMessage>().functionName = action;
			return go;
		};
		// Buttons at their places: the pointer (finger 0) through the interface camera presses them.
		GameObject play = Menus.Place(button(main, "Play"), -200, 0), help = Menus.Place(button(main, "Help"), 200, 0);
		Action<float, bool> pointer = (x, down) => {
			Input.SetMousePosition(new Vector3(x, 272, 0));
			Input.SetMouseButton(0, down);
			Run(0.2f);
		};
		UIManager.ChangeToScreen("MainSelection");
		Run(0.1f);
		pointer(680, true);
		pointer(680, false);
		pointer(280, true);
		Assert.Equal(new[] { "help" }, events);
		// While it is held, Play is scaled to 1.1.
		Assert.Equal(1.1f, play.transform.localScale.x, 3);
		// Released over it: a click, and the hover scale.
		pointer(280, false);
		Assert.Equal(new[] { "help", "play" }, events);
		Assert.Same(play, UICamera.hoveredObject);
		// After a click, the pointer still hovers over Play, which then scales to 0.9.
		Assert.Equal(0.9f, play.transform.localScale.x, 3);
		// Pressed on it, released away: no click.
		pointer(280, true);
		pointer(480, false);
		Assert.Equal(2, events.Count);
		Assert.Null(UICamera.hoveredObject);
		UIButtonScaleSelection scale = play.GetComponent<UIButtonScaleSelection>();
		// Unpressed returns the scale to 1 within 0.2 seconds. With general input locked, a later
		// release leaves it at 1.
		scale.Unpressed();
		Run(0.2f);
		Assert.Equal(1f, play.transform.localScale.x, 3);
		LockInteraction.LockInputFromGeneral = true;
		pointer(280, false);
		Assert.Equal(1f, play.transform.localScale.x, 3);
		LockInteraction.LockInputFromGeneral = false;

		UICommingSoonNew soon = NewScreen<UICommingSoonNew>("CommingSoon");
		GameObject next = button(soon, "Next");
		Screen("LevelSelection_K");
		// The curve is turned on so that the check after Next shows that Next turned it off again.
		VisualSceneLoader.Instance.TurnOnCurve(true);
		UIManager.ChangeToScreen("CommingSoon");
		Run(0.1f);
		next.SendMessage("OnClick");
		Run(0.1f);
		InOrder("Screen CommingSoon", "Screen LevelSelection_K");
		Assert.Equal(0f, Shader.GetGlobalFloat("_Curvature"));
	}

	// Job 9: the orbit camera.
	[Fact]
	public void TheViewerCameraOrbitsItsPivotWithTheStickAndZoomsWithTheTriggers() {
		SaveFileWith(d => d.pcUseKeyboard = false);
		OpenTitle();
		Camera camera = new GameObject("ViewerCamera").AddComponent<Camera>();
		// The camera starts at (0, 5, 8) looking at the pivot at the origin, about 9.43 units
		// away, and orbiting keeps that distance.
		camera.transform.position = new Vector3(0, 5, 8);
		Transform pivot = new GameObject("Pivot").transform;
		camera.transform.LookAt(pivot.position);
		GameObject go = Builder.Make("Viewer", null, typeof(ShiftViewerCameraController));
		ShiftViewerCameraController viewer = go.GetComponent<ShiftViewerCameraController>();
		viewer.referenceRotateTransform = pivot;
		viewer.RaycastCamera = camera;
		viewer.mSmartInputControllerPanZoom = UnityEngine.Object.FindObjectOfType<SmartInputControllerPanZoom>();
		viewer.stickMovementSpeed = 400;
		viewer.stickZoomSpeed = 200;
		go.SetActive(true);
		float distance = camera.transform.position.magnitude;
		Func<float> yaw = () => Mathf.Atan2(camera.transform.position.x, camera.transform.position.z) * Mathf.Rad2Deg;

		Input.SetAxis("HorizontalJoyX_B", 1f);
		Run(0.3f);
		Assert.InRange(yaw(), 5f, 40f);
		Assert.Equal(distance, camera.transform.position.magnitude, 3);
		Run(2f);
		// Holding the stick turns the yaw by 5 to 40 degrees within 0.3 seconds, and it stops at
		// 45 degrees either way.
		Assert.Equal(45f, Math.Abs(yaw()), 1);
		Input.SetAxis("HorizontalJoyX_B", 0f);

		Input.SetAxis("LT", 1f);
		Run(0.5f);
		Assert.InRange(camera.transform.position.magnitude, 6f, 9f);
		Run(2f);
		// A full LT zooms in to a distance of 3, so after 0.5 seconds the camera is between 6 and
		// 9. A full RT zooms out to 10, and neither changes the yaw.
		Assert.Equal(3f, camera.transform.position.magnitude, 3);
		Input.SetAxis("LT", 0f);
		Input.SetAxis("RT", 1f);
		Run(3f);
		Assert.Equal(10f, camera.transform.position.magnitude, 3);
		Assert.Equal(45f, Math.Abs(yaw()), 1);
	}
}
