using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Builds the start scene's managers (save, sound, input, video, loading, scene loader, camera, pool) and the UI with the title screen.</summary>
public static class Title
{
	/// <summary>The stage scenes over 0-based stage ranges, with their fog; the stage part registers each scene.</summary>
	static readonly VisualSceneLoader.Entry[] Areas = {
		Area("Castle", 0, 19, 30f, 90f, new Color(0.75f, 0.8f, 0.9f)),
		Area("Swamp", 20, 39, 20f, 70f, new Color(0.45f, 0.55f, 0.4f)),
		Area("Forest", 40, 58, 25f, 80f, new Color(0.5f, 0.65f, 0.45f)),
		// 60: after the King's credits, the game completed.
		Area("King", 59, 60, 35f, 100f, new Color(0.6f, 0.5f, 0.7f)),
	};

	/// <summary>The effect ids the game plays (blank clips: nothing is heard).</summary>
	static readonly string[] Effects = {
		"Button_Confirm", "Button_Select", "Button_Back", "Button_Negative", "Combo", "Barrel_Break", "Barrel_Bounce",
		"Blink_Teleport", "Bury", "Digging", "General_Ring_Alert", "General_Ring_Break", "Victory_Cheers", "Victory_ChestOpened",
		"Workshop_Door_Open", "Workshop_Gem", "Workshop_LabLoop", "Workshop_Ring_Select", "Workshop_Unequip_Gem",
		"Mecha_Attack", "Mecha_Bomb_Attack", "Mecha_Bomb_Hit", "Mecha_Death", "Mecha_Overheat", "Mecha_Shield_Break", "Mecha_Shield_On",
		"Undead_Attack", "Undead_CastMist", "Undead_Death", "Undead_Mist_Raise", "Undead_Regen", "Undead_Spit",
		"King_Attack", "King_Jewel_Swap", "King_Spit", "King_Unbalance", "Victory_Star1", "Victory_Star2", "Victory_Star3",
	};

	static readonly string[] Music = { "MusicMenu", "Menu_Music" };

	/// <summary>The intro's subtitles: "seconds|text" lines.</summary>
	const string IntroSubtitles = "0.5|Subtitle 1\n1.5|Subtitle 2\n2.5|";

	static VisualSceneLoader.Entry Area(string scene, int first, int last, float fogStart, float fogEnd, Color fog)
	{
		return new VisualSceneLoader.Entry { sceneName = scene, firstStage = first, lastStage = last, fogStart = fogStart, fogEnd = fogEnd, FogColor = fog };
	}

	/// <summary>The scene of the area that holds the 0-based stage.</summary>
	public static string SceneOf(int stage) { return Array.Find(Areas, a => stage >= a.firstStage && stage <= a.lastStage).sceneName; }

	public static void BuildManagers()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		Scenes.Camera = camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 10, -10);
		camera.transform.rotation = Quaternion.Euler(45, 0, 0);

		GameObject save = Builder.Make("SaveGame", null, typeof(SaveGameVita));
		GameObject resources = Builder.Make("ResourceLoad", null, typeof(GeneralResourceLoad));

		GameObject scenes = Builder.Make("VisualSceneLoader", null, typeof(VisualSceneLoader));
		scenes.GetComponent<VisualSceneLoader>().entries.AddRange(Areas);

		GameObject loading = Builder.Make("Loading", null, typeof(LoadingTurnOnOff));
		Builder.Wire(loading.GetComponent<LoadingTurnOnOff>());

		GameObject sound = Builder.Make("Sound", null, typeof(SoundFXManager));
		foreach (string id in Effects)
			sound.GetComponent<SoundFXManager>().sounds.Add(new SoundFXManager.Sound { id = id, clip = new AudioClip { name = id } });
		GameObject music = Builder.Make("Music", null, typeof(SoundMusicManager));
		SoundMusicManager musicManager = music.GetComponent<SoundMusicManager>();
		foreach (string id in Music)
			musicManager.tracks.Add(new SoundMusicManager.Track { id = id, clip = new AudioClip { name = id, length = 120f } });
		musicManager.startMusic = "MusicMenu";

		GameObject language = Builder.Make("LanguageSelector", null, typeof(LanguageSelector), typeof(RichPresenceString));

		// The input hub with its controllers as children; touch snapshot and mouse pan/zoom beside it.
		GameObject input = Builder.Make("Input", null, typeof(RaltazoInput), typeof(RaltazoInputDebugger), typeof(RaltazoInputFilter), typeof(SmartInputControllerPanZoom));
		Builder.Child(input, "PS3MoveBall", typeof(RaltazoPS3MoveBall));
		Builder.Child(input, "VitaController", typeof(RaltazoVitaController));
		Builder.Child(input, "PS3Controller", typeof(RaltazoPS3Controller));
		Builder.Child(input, "MouseController", typeof(RaltazoMouseController));
		GameObject gestures = Builder.Make("Gestures", null, typeof(FingerGesturesInput), typeof(RaltazoFingerGestures), typeof(RaltazoPSMoveGestures));

		// The video object is a template: each video plays on a live copy of it.
		GameObject video = Builder.Make("Video", null, typeof(PlatformVideoController));
		GameObject player = Builder.Child(video, "VideoObject", typeof(UITexture), typeof(ExampleVideoPlaybackWrapper), typeof(VideoRenderer),
			typeof(SubtitleLoader), typeof(VideoCanSkipTurnOffGameobjectInChildren));
		player.SetActive(false);
		ExampleVideoPlaybackWrapper wrapper = player.GetComponent<ExampleVideoPlaybackWrapper>();
		wrapper.m_movieWidth = 960;
		wrapper.m_movieHeight = 544;
		Builder.Wire(player.GetComponent<SubtitleLoader>());
		player.GetComponent<VideoCanSkipTurnOffGameobjectInChildren>().objects.Add(Builder.Child(player, "SkipPrompt", typeof(UILabel)));
		video.GetComponent<PlatformVideoController>().videoObject = player;
		Resources.Register(video.GetComponent<PlatformVideoController>().subtitleFolder + "intro", new TextAsset(IntroSubtitles));

		Scenes.BuildSpawner();

		// The UI root: the other parts build their screens under it; it is activated last (BuildUi).
		Scenes.Ui = Builder.Make("UI", null, typeof(UIManager)).transform;
		// The interface lies away from the stage, so its colliders never touch it. Its camera sees it
		// one unit a pixel and casts the pointer at its buttons.
		Scenes.Ui.position = new Vector3(0, 1000, 0);
		GameObject eye = Builder.Child(Scenes.Ui.gameObject, "Camera", typeof(Camera), typeof(UICamera), typeof(InterfaceButtons));
		eye.transform.localPosition = new Vector3(0, 0, -100);
		Camera view = eye.GetComponent<Camera>();
		view.orthographic = true;
		view.orthographicSize = Screen.height / 2f;
		view.cullingMask = 1 << LayerMask.NameToLayer("UI");
		Builder.Child(Scenes.Ui.gameObject, "SaveBusy/Icon", typeof(UISprite));
		Builder.Child(Scenes.Ui.gameObject, "SaveBusy", typeof(SaveBusySetOnOff));

		foreach (GameObject go in new[] { save, resources, scenes, loading, sound, music, language, input, gestures, video })
			go.SetActive(true);
	}

	public static void BuildUi()
	{
		GameObject start = Builder.Prefab("StartScreen", typeof(StartScreen));
		StartScreen screen = start.GetComponent<StartScreen>();
		Builder.Child<UILabel>(start, "Title").text = "title";
		screen.pressStart = Builder.Child(start, "PressStart", typeof(UILabel));
		screen.pressStart.GetComponent<UILabel>().text = "press start";
		screen.pressStart.SetActive(false);
		TweenScale tween = start.AddComponent<TweenScale>();
		tween.from = new Vector3(0.9f, 0.9f, 0.9f);
		tween.duration = 0.3f;
		tween.enabled = false;
		screen.screenAnimations.Add(tween);
		Resources.Register(Scenes.Ui.GetComponent<UIManager>().getResourcePath("StartScreen"), start);

		// The console menu: Continue shows when a save was loaded.
		GameObject menu = Builder.Child(Scenes.Ui.gameObject, "MainMenu");
		MainManyManagerVita main = Builder.Wire(menu.AddComponent<MainManyManagerVita>(), 1);
		foreach (string action in new[] { "Continue", "NewGame" })
		{
			UIButtonMessage message = (action == "Continue" ? main.buttonContinue : main.buttonNewGame).gameObject.AddComponent<UIButtonMessage>();
			message.target = menu;
			message.functionName = action;
			Menus.Place(message.gameObject, 0, action == "Continue" ? -120 : -190);
		}
		// It goes with the title screen.
		start.AddComponent<TitleParts>().parts.Add(menu);

		// This platform offers sign-in (the stand-in stays signed out).
		StartScreen.canSignIn = true;
		Scenes.Ui.gameObject.SetActive(true);
	}
}

/// <summary>
/// The engine's part of the title scene's end: the title's other objects go when the title screen
/// goes (it hides itself for the intro, or is closed and unloaded).
/// </summary>
public class TitleParts : MonoBehaviour
{
	public List<GameObject> parts = new List<GameObject>();

	void OnDisable()
	{
		foreach (GameObject part in parts)
			if (part) part.SetActive(false);
	}
}
