using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorials: a tutorial stage starts its lesson, the steps lock, speak, wait, retry and finish or skip.</summary>
public class TutorialTests : EngineTest, IDisposable
{
	const float Dt = 1f / 30f;

	public TutorialTests() { ResetGameState(); }

	void IDisposable.Dispose()
	{
		ResetGameState();
		base.Dispose();
	}

	// What a new process starts with (the game keeps these in statics).
	static void ResetGameState()
	{
		GameCycle.playing = GameCycle.paused = GameCycle.initGameCalled = false;
		LevelParameter.LevelToLoad = 0;
		LockInteraction.SetUnlock();
		LockInteraction.LockInputFromScreenChange = false;
		RaltazoInput.useCursor = false;
		CameraControl.scroller = 1f;
		CameraControl.StopForcedScroll();
		Input.SetAxis("VerticalJoyY_A", 0f);
	}

	static SaveDataVita.SaveDataT Save { get { return SaveGameVita.Instance.saveDataVita.data; } }

	static UITutorialScreen Screen { get { return UnityEngine.Object.FindObjectOfType<UITutorialScreen>(); } }

	static Wave Wave { get { return GameManager.LevelManager.CurrentWave; } }

	/// <summary>The start scene as the host builds it, then the stage begun as the stage cards begin it.</summary>
	static void Play(int stage, Action<SaveDataVita.SaveDataT> save = null)
	{
		Scenes.BuildStart();
		Engine.Step(Dt);
		string data = "Data/Stage" + stage.ToString("00");
		// Stages without data of their own: one krinkle at once, then two more.
		if (Resources.Load(data) == null)
			Resources.Register(data, new TextAsset("<Stage timeBetweenWaves=\"3\"><Waves><Wave><Squads>" +
				"<Squad pattern=\"Single\" spawnTime=\"0\"><Krinkles><Krinkle>Normal</Krinkle></Krinkles></Squad>" +
				"<Squad pattern=\"Pair\" spawnTime=\"40\"><Krinkles><Krinkle>Normal</Krinkle></Krinkles></Squad></Squads></Wave></Waves></Stage>"));
		if (save != null) save(Save);
		LevelParameter.LevelToLoad = stage;
		UIManager.ChangeToScreen("HUD_K");
		Application.LoadLevelAdditive(stage < 20 ? "Castle" : stage < 40 ? "Swamp" : "Forest");
		GameCycle.InitGame();
	}

	static bool Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Dt) Engine.Step(Dt);
		return done();
	}

	/// <summary>The one bubble shown ("WizardSpeech: key"), "" when none; more than one fails.</summary>
	static string Shown()
	{
		UITutorialScreen s = Screen;
		if (s == null) return "";
		UITutorialScreen.Speech[] shown = new[] { s.wizardSpeech, s.gloveSpeech, s.regularSpeech }.Where(b => b.rootObject.activeSelf).ToArray();
		Assert.True(shown.Length <= 1, "more than one bubble");
		return shown.Length == 0 ? "" : shown[0].rootObject.name + ": " + shown[0].labels[0].text;
	}

	static void WaitFor(string bubble, float seconds = 30f)
	{
		Assert.True(Until(() => Shown() == bubble, seconds), "no " + bubble + ", shown: " + Shown());
	}

	/// <summary>A click (the mouse is the cross button while playing), at the given pixel or the centre.</summary>
	static void Click(float x = 480, float y = 272)
	{
		Input.SetMousePosition(new Vector3(x, y, 0));
		Input.SetMouseButton(0, true);
		Engine.Step(Dt);
		Input.SetMouseButton(0, false);
		Engine.Step(Dt);
	}

	static void Press(KeyCode key)
	{
		Input.PressKey(key);
		Engine.Step(Dt);
	}

	/// <summary>Clicks through the bubbles, each expected in turn.</summary>
	static void Through(params string[] bubbles)
	{
		foreach (string bubble in bubbles)
		{
			WaitFor(bubble);
			Click();
		}
	}

	/// <summary>A screen pixel whose ray hits the collider.</summary>
	static Vector2 PixelOn(Collider c)
	{
		for (int y = 0; y < UnityEngine.Screen.height; y += 8)
			for (int x = 0; x < UnityEngine.Screen.width; x += 8)
			{
				RaycastHit hit;
				if (CurveComponent.Raycast(new Vector3(x, y, 0), out hit, 1 << c.gameObject.layer) && hit.collider == c) return new Vector2(x, y);
			}
		throw new Exception("not on screen: " + c.name);
	}

	static bool Finished()
	{
		return TutorialManager.CurrentTutorial == null && !LockInteraction.LockAllSpells && !LockInteraction.LockAllPowerups && !LockInteraction.LockStick && !Wave.Pause;
	}

	static float Fill(UISpellsContent spell) { return spell.transform.Find("gemEnabled").GetComponent<UIFilledSprite>().fillAmount; }

	[Fact]
	public void TheFirstStageTeachesTheEnergyBoltOnItsTargetAreaAndRetriesUntilTheKrinkleDies()
	{
		Play(0);
		WaitFor("WizardSpeech: tutorial_energybolt01a_mage", 10f);
		TutorialEnergyBolt step = Assert.IsType<TutorialEnergyBolt>(TutorialManager.CurrentTutorial);
		Assert.Contains("Screen Tutorial", Log.ToString());
		Assert.True(Wave.Pause && LockInteraction.LockAllSpells && LockInteraction.LockAllPowerups && LockInteraction.LockStick);
		Assert.True(LockInteraction.LockedSpell(Element.Energy) && LockInteraction.LockedSpell(Element.Fire));
		GameObject krinkle = Assert.Single(Wave.SpawnedKrinkles);
		Assert.Equal(Vector3.zero, krinkle.GetComponent<MovementMotor>().movementDirection);

		// The bubble waits for the player; a new save may not skip (triangle).
		Engine.Run(3f, Dt);
		Press(KeyCode.D);
		Assert.Equal("WizardSpeech: tutorial_energybolt01a_mage", Shown());
		Assert.False(Screen.CanSkip);
		Click();
		WaitFor("WizardSpeech: tutorial_energybolt01b_mage");
		Click();
		// Between the bubbles the krinkle walks on for 2 s.
		Assert.Equal("", Shown());
		Engine.Step(Dt);
		Assert.Equal(new Vector3(0, 0, 1), krinkle.GetComponent<MovementMotor>().movementDirection);
		Through("WizardSpeech: tutorial_energybolt01c_mage", "WizardSpeech: tutorial_energybolt02_mage", "GloveSpeech: tutorial_energybolt03_glove");
		WaitFor("WizardSpeech: tutorial_energybolt04_mage");
		Assert.True(Screen.transform.Find("Panel/Anchor_Center/Ring").gameObject.activeSelf);
		Click();
		Assert.False(Screen.transform.Find("Panel/Anchor_Center/Ring").gameObject.activeSelf);
		Through("GloveSpeech: tutorial_energybolt05_glove", "WizardSpeech: tutorial_energybolt06_mage");

		// The stick lesson: no click goes on; the stick scrolls the camera to the krinkle.
		WaitFor("WizardSpeech: tutorial_energybolt07_mage");
		Click();
		Assert.Equal("WizardSpeech: tutorial_energybolt07_mage", Shown());
		Assert.False(LockInteraction.LockStick);
		Assert.True(Screen.stick.activeSelf);
		Input.SetAxis("VerticalJoyY_A", 1f);
		WaitFor("RegularSpeech: tutorial_energybolt_tap", 10f);
		Input.SetAxis("VerticalJoyY_A", 0f);
		Assert.True(LockInteraction.LockStick);
		Assert.False(Screen.stick.activeSelf);
		Assert.True(Screen.energyBolt.gameObject.activeSelf);
		Assert.False(Screen.fireWall.gameObject.activeSelf);

		// The target area: on layer "Tutorial", just ahead of the krinkle.
		TutorialBoltArea area = null;
		Assert.True(Until(() => (area = UnityEngine.Object.FindObjectOfType<TutorialBoltArea>()) != null, 1f));
		Assert.Equal(LayerMask.NameToLayer("Tutorial"), area.gameObject.layer);
		Assert.Equal(krinkle.transform.position.z + 1.5f, area.transform.position.z, 3);

		// A miss says so once; nothing is cast.
		Click(8, 8);
		Assert.Equal("GloveSpeech: tutorial_energybolt_wrongtap", Shown());
		Assert.DoesNotContain("Cast Energy", Log.ToString());

		// A hit that leaves the krinkle alive: the bolt is cast on the area, then the lesson again.
		Health health = krinkle.GetComponent<Health>();
		health.life = 25f;
		Vector2 pixel = PixelOn(area.GetComponent<Collider>());
		Click(pixel.x, pixel.y);
		Assert.True(Until(() => health.life < 25f, 3f));
		Assert.Contains("Cast Energy at " + area.transform.position, Log.ToString());
		Assert.True(Gone(area));
		Assert.True(LockInteraction.LockEnergyBolt);
		// The tutorial screen's spell row mirrors the bolt's mana.
		Assert.Equal(SkillManager.EnergyBolt.MyMana.CurrentMana, Fill(Screen.energyBolt), 3);
		Assert.True(Fill(Screen.energyBolt) < 1f);
		WaitFor("RegularSpeech: tutorial_energybolt_tap", 5f);

		// The killing hit: the closing bubble, then the HUD comes back and nothing is locked.
		Assert.True(Until(() => (area = UnityEngine.Object.FindObjectOfType<TutorialBoltArea>()) != null, 1f));
		health.life = 5f;
		pixel = PixelOn(area.GetComponent<Collider>());
		Click(pixel.x, pixel.y);
		Through("GloveSpeech: tutorial_energybolt08_glove");
		Assert.True(Until(Finished, 1f));
		Assert.Single(Log.ToString().Split('\n'), l => l == "Tutorial GloveSpeech: tutorial_energybolt08_glove");
		Assert.True(Gone(step));
		Assert.EndsWith("Screen HUD_K", Log.ToString().Split('\n').Where(l => l.StartsWith("Screen ")).Last());
		Assert.False(LockInteraction.LockedSpell(Element.Energy));
	}
}
