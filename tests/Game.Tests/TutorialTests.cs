using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorials: a tutorial stage starts its lesson, the steps lock, speak, wait, retry and finish or skip.</summary>
public class TutorialTests : EngineTest
{
	static UITutorialScreen Screen { get { return UnityEngine.Object.FindObjectOfType<UITutorialScreen>(); } }

	static Wave Wave { get { return GameManager.LevelManager.CurrentWave; } }

	/// <summary>
	/// The start scene as the host builds it, then the stage begun as the stage cards begin it, by a
	/// player who won the stages before it.
	/// </summary>
	static void Play(int stage)
	{
		Scenes.BuildStart();
		Engine.Step(Dt);
		for (int i = 0; i < stage; i++) SaveGameVita.Instance.saveDataVita.data.gameProgression.stage[i].starsCount = 1;
		Begin(stage, "HUD_K");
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

	/// <summary>The mouse pressed at from, moved to to over the given seconds, released: a swipe, or a hold when still.</summary>
	static void Drag(Vector2 from, Vector2 to, float seconds)
	{
		Input.SetMouseButton(0, true);
		for (float t = 0; t <= seconds; t += Dt)
		{
			Input.SetMousePosition(Vector2.Lerp(from, to, t / seconds));
			Engine.Step(Dt);
		}
		Input.SetMouseButton(0, false);
		Engine.Step(Dt);
	}

	static void Click(Vector2 pixel) { Click(pixel.x, pixel.y); }

	static T Appears<T>(float seconds = 2f) where T : Component
	{
		T found = null;
		Assert.True(Until(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null, seconds), "no " + typeof(T).Name);
		return found;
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

	/// <summary>A screen pixel whose ray meets the collider first (among the layers of mask), near its ground point.</summary>
	static Vector2 PixelOn(Collider c, int mask = Physics.DefaultRaycastLayers)
	{
		Vector2 near = PixelAt(c.transform.position);
		for (int i = 0; i <= 40; i += 4)
			foreach (Vector2 p in new[] { near + new Vector2(0, i), near - new Vector2(0, i) })
			{
				RaycastHit hit;
				if (CurveComponent.Raycast(p, out hit, mask) && hit.collider == c) return p;
			}
		throw new Exception("not on screen: " + c.name);
	}

	/// <summary>The screen pixel over the ground point nearest to the given point (a coarse search, then a fine one).</summary>
	static Vector2 PixelAt(Vector3 point)
	{
		Vector2 best = new Vector2(480, 272);
		for (int step = 32; step >= 4; step /= 2)
		{
			Vector2 centre = best;
			float nearest = float.MaxValue;
			int reach = step == 32 ? 16 : 2;
			for (int i = -reach; i <= reach; i++)
				for (int j = -reach; j <= reach; j++)
				{
					Vector2 p = centre + new Vector2(i, j) * step;
					Vector3 ground;
					CurveComponent.GetCollisionPoint(p, out ground);
					float d = new Vector2(ground.x - point.x, ground.z - point.z).magnitude;
					if (d < nearest) { nearest = d; best = p; }
				}
		}
		return best;
	}

	static bool Finished()
	{
		return TutorialManager.CurrentTutorial == null && !LockInteraction.LockAllSpells && !LockInteraction.LockAllPowerups && !LockInteraction.LockStick && !Wave.Pause;
	}

	string LastScreen() { return Log.ToString().Split('\n').Last(l => l.StartsWith("Screen ")); }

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
		Through(Bubbles("W:energybolt01c_mage W:energybolt02_mage G:energybolt03_glove"));
		WaitFor("WizardSpeech: tutorial_energybolt04_mage");
		GameObject ring = Screen.transform.Find("Panel/Anchor_Center/Ring").gameObject;
		Assert.True(ring.activeSelf);
		Through(Bubbles("W:energybolt04_mage G:energybolt05_glove W:energybolt06_mage"));
		Assert.False(ring.activeSelf);

		// The stick lesson: no click goes on; the stick scrolls the camera to the krinkle.
		WaitFor("WizardSpeech: tutorial_energybolt07_mage");
		Click();
		Assert.Equal("WizardSpeech: tutorial_energybolt07_mage", Shown());
		Assert.False(LockInteraction.LockStick);
		Assert.True(Screen.stick.activeSelf);
		Input.SetAxis("VerticalJoyY_A", 1f);
		WaitFor("RegularSpeech: tutorial_energybolt_tap", 10f);
		Input.SetAxis("VerticalJoyY_A", 0f);
		Assert.True(LockInteraction.LockStick && !Screen.stick.activeSelf);
		Assert.True(Screen.energyBolt.gameObject.activeSelf && !Screen.fireWall.gameObject.activeSelf);

		// The target area: on layer "Tutorial", just ahead of the krinkle.
		TutorialBoltArea area = Appears<TutorialBoltArea>();
		Assert.Equal(LayerMask.NameToLayer("Tutorial"), area.gameObject.layer);
		Assert.Equal(krinkle.transform.position.z + 1.5f, area.transform.position.z, 3);

		// A miss says so once; nothing is cast.
		Click(8, 8);
		Assert.Equal("GloveSpeech: tutorial_energybolt_wrongtap", Shown());
		Assert.DoesNotContain("Cast Energy", Log.ToString());

		// A hit that leaves the krinkle alive: the bolt is cast on the area, then the lesson again.
		Health health = krinkle.GetComponent<Health>();
		health.life = 25f;
		Click(PixelOn(area.GetComponent<Collider>(), 1 << area.gameObject.layer));
		Assert.True(Until(() => health.life < 25f, 3f));
		Assert.Contains("Cast Energy at " + area.transform.position, Log.ToString());
		Assert.True(Gone(area) && LockInteraction.LockEnergyBolt);
		// The tutorial screen's spell row mirrors the bolt's mana.
		float mana = SkillManager.EnergyBolt.MyMana.CurrentMana;
		Assert.True(mana < 1f && Math.Abs(Fill(Screen.energyBolt) - mana) < 0.001f);
		WaitFor("RegularSpeech: tutorial_energybolt_tap", 5f);

		// The killing hit: the closing bubble, then the HUD comes back and nothing is locked.
		area = Appears<TutorialBoltArea>();
		health.life = 5f;
		Click(PixelOn(area.GetComponent<Collider>(), 1 << area.gameObject.layer));
		Through("GloveSpeech: tutorial_energybolt08_glove");
		Assert.True(Until(Finished, 1f));
		Assert.Single(Log.ToString().Split('\n'), l => l == "Tutorial GloveSpeech: tutorial_energybolt08_glove");
		Assert.True(Gone(step) && !LockInteraction.LockedSpell(Element.Energy));
		Assert.Equal("Screen HUD_K", LastScreen());
	}

	[Fact]
	public void ALessonShownAgainMayBeSkippedAndAWonStagePlaysNone()
	{
		Play(2);
		WaitFor("WizardSpeech: tutorial_firewall01_mage");
		Press(KeyCode.D);
		Assert.Equal("WizardSpeech: tutorial_firewall01_mage", Shown());
		Assert.False(Screen.skipButton.activeSelf);

		// The stage again (a retry): the same lesson, now with the skip button; triangle skips it.
		GameCycle.InitGame();
		Assert.True(Until(() => Shown() == "", 2f));
		WaitFor("WizardSpeech: tutorial_firewall01_mage");
		Assert.True(Screen.skipButton.activeSelf);
		GameObject krinkle = Assert.Single(Wave.SpawnedKrinkles);
		Press(KeyCode.D);
		Assert.Equal("", Shown());
		Assert.True(Until(Finished, 0.5f));
		Assert.Equal(new Vector3(0, 0, 1), krinkle.GetComponent<MovementMotor>().movementDirection);
		Assert.Equal("Screen HUD_K", LastScreen());

		// A stage already won starts without its lesson.
		LevelParameter.LevelToLoad = 0;
		GameCycle.InitGame();
		Assert.True(Until(() => Wave.SpawnedKrinkles.Count > 0, 2f));
		Engine.Run(1f, Dt);
		Assert.Null(TutorialManager.CurrentTutorial);
		Assert.False(LockInteraction.LockAllSpells);
	}

	/// <summary>Bubbles written short: "W:", "G:", "R:" for the wizard's, the glove's and the plain one.</summary>
	static string[] Bubbles(string shorts)
	{
		return shorts.Split(' ').Select(b => (b[0] == 'W' ? "WizardSpeech: " : b[0] == 'G' ? "GloveSpeech: " : "RegularSpeech: ") + "tutorial_" + b.Substring(2)).ToArray();
	}

	public static IEnumerable<object[]> MarkerLessons()
	{
		yield return new object[] { 2, Element.Fire, "W:firewall01_mage G:firewall02_glove W:firewall03_mage G:firewall04_glove W:firewall05_mage R:firewall_swipe_to_create G:firewall06_glove", 6f };
		yield return new object[] { 10, Element.Air, "W:tornado01_mage G:tornado02_glove W:tornado03_mage G:tornado04_glove W:tornado05_mage R:tornado_swipe_to_create G:tornado06_glove", 6f };
		yield return new object[] { 22, Element.Earth, "W:mudpit01_mage G:mudpit02_glove W:mudpit03_mage G:mudpit04_glove W:mudpit05_mage W:mudpit06_mage R:mud_swipe_to_create G:mudpit07_glove", -16f };
		yield return new object[] { 26, Element.Water, "W:icecrown01 G:icecrown02 W:icecrown03 W:icecrown04 G:icecrown05 R:ice_hold_to_create G:icecrown06", -16f };
	}

	[Theory]
	[MemberData(nameof(MarkerLessons))]
	public void ASpellLessonHoldsTheSquadExplainsThenUnlocksOnlyItsSpellUntilItIsCastAtTheMarker(int stage, Element element, string speeches, float stopZ)
	{
		// The bubbles, the lesson's hint and the closing bubble.
		string[] all = Bubbles(speeches), bubbles = all.Take(all.Length - 2).ToArray();
		string lesson = all[all.Length - 2], closing = all[all.Length - 1];
		Play(stage);
		WaitFor(bubbles[0]);
		GameObject krinkle = Assert.Single(Wave.SpawnedKrinkles);
		Assert.InRange(krinkle.transform.position.z, stopZ, stopZ + 2f);
		Assert.Equal(Vector3.zero, krinkle.GetComponent<MovementMotor>().movementDirection);
		Assert.True(Wave.Pause && !Screen.CanSkip);
		// Only the spell taught is shown, after the first bubble.
		Assert.False(Screen.GetComponentsInChildren<UISpellsContent>().Any());
		Through(bubbles);
		Assert.Equal(new[] { element }, Screen.GetComponentsInChildren<UISpellsContent>().Select(c => c.Element));

		// The lesson: the marker ahead of the squad, only this spell unlocked.
		WaitFor(lesson);
		GameObject marker = null;
		Assert.True(Until(() => (marker = Named(MarkerName(element) + "(Clone)")) != null, 1f));
		Assert.Equal(krinkle.transform.position.z + 1.5f, marker.transform.position.z, 3);
		foreach (Element e in new[] { Element.Energy, Element.Fire, Element.Earth, Element.Air, Element.Water, Element.Thunder })
			Assert.Equal(e != element, LockInteraction.LockedSpell(e));

		// Once the camera has stopped, the player casts it on the marker on screen as the game takes
		// it: a swipe right (fire), left (mud), up (wind), a hold (ice).
		Assert.True(Until(CameraStopped, 20f));
		Vector2 centre = OnScreen(PixelAt(marker.transform.position));
		Vector2 way = element == Element.Fire ? new Vector2(200, 0) : element == Element.Earth ? new Vector2(-100, 0) : element == Element.Air ? new Vector2(0, 100) : Vector2.zero;
		Drag(centre - way, centre + way, way == Vector2.zero ? 0.8f : 0.15f);
		Assert.True(Gone(marker) && Shown() == "");
		Assert.Equal(new Vector3(0, 0, 1), krinkle.GetComponent<MovementMotor>().movementDirection);

		// The squad walks on a moment into the spell, then the closing bubble; the HUD comes back and
		// the squad walks on, unless the fire wall burned it.
		WaitFor(closing, 3f);
		Assert.Contains("Normal(Clone) takes ", Log.ToString());
		Assert.Equal(Vector3.zero, krinkle.GetComponent<MovementMotor>().movementDirection);
		Click();
		Assert.True(Until(Finished, 1f));
		Assert.Equal(element == Element.Fire, krinkle.GetComponent<Health>().Dead);
		if (element != Element.Fire) Assert.Equal(new Vector3(0, 0, 1), krinkle.GetComponent<MovementMotor>().movementDirection);
	}

	/// <summary>A frame steps without the camera's scroll moving.</summary>
	static bool CameraStopped()
	{
		float scroll = CameraControl.scroller;
		Engine.Step(Dt);
		return scroll == CameraControl.scroller;
	}

	static Vector2 OnScreen(Vector2 pixel)
	{
		Assert.True(pixel.x > 0 && pixel.x < 960 && pixel.y > 0 && pixel.y < 544, "off screen: " + pixel);
		return pixel;
	}

	static string MarkerName(Element e) { return e == Element.Fire ? "FirewallMarker" : e == Element.Earth ? "MudMarker" : e == Element.Air ? "WindMarker" : "IceMarker"; }

	[Theory]
	[InlineData(14, PowerUp.Type.CastleRepair, "tutorial_repair", 8f)]
	[InlineData(36, PowerUp.Type.ChargingThunder, "tutorial_instantthunder", -12f)]
	[InlineData(46, PowerUp.Type.Rage, "tutorial_infinitemana", -19f)]
	[InlineData(51, PowerUp.Type.TimeStop, "tutorial_slowtime", -19f)]
	public void APowerUpLessonRollsInItsBarrelAndGivesThePowerUpPickedFromIt(int stage, PowerUp.Type type, string speech, float stopZ)
	{
		Play(stage);
		WaitFor("WizardSpeech: " + speech + "_01_mage");
		Health barrel = Assert.Single(Wave.SpawnedBarrels);
		Assert.Equal(type.ToString(), barrel.GetComponentInChildren<BarrelAI>().content);
		Assert.InRange(barrel.transform.position.z, stopZ, stopZ + 1f);
		Assert.Equal(Vector3.zero, barrel.GetComponent<MovementMotor>().movementDirection);
		Assert.True(Wave.Pause && LockInteraction.LockAllSpells);

		// Break the barrel: the spells are free until it breaks.
		Click();
		Assert.Equal("RegularSpeech: " + speech + "_02_break_barrel", Shown());
		Assert.True(!LockInteraction.LockAllSpells && Screen.energyBolt.gameObject.activeSelf);
		// ... then pick what it left: the power-ups are free, the help shows; back (circle) ends the lesson.
		BreakBarrelAndPick(barrel, "RegularSpeech: " + speech + "_03_select");
		Assert.True(barrel.Dead && LockInteraction.LockAllSpells);
		Assert.Contains("PowerUpPickUP: " + type, Log.ToString());
		Assert.True(!LockInteraction.LockAllPowerups && Screen.HelpInterface.activeSelf && Shown() == "");
		Press(KeyCode.F);
		Assert.True(Until(Finished, 0.5f));

		// Back on the HUD the power-up is given again, ready in the first slot.
		Engine.Run(0.5f, Dt);
		Assert.Equal(2, Log.ToString().Split('\n').Count(l => l == "PowerUpPickUP: " + type));
		Assert.Equal(type, SkillManager.GetPowerUps()[0].type);
	}

	/// <summary>Once the camera has stopped, breaks the lesson's barrel on screen with a bolt and taps what it leaves.</summary>
	static void BreakBarrelAndPick(Health barrel, string select)
	{
		Assert.True(Until(CameraStopped, 20f));
		Click(OnScreen(PixelAt(barrel.transform.position)));
		WaitFor(select, 3f);
		PickPowerUp pick = Appears<PickPowerUp>();
		Click(PixelOn(pick.GetComponent<Collider>(), 1 << pick.gameObject.layer));
	}

	[Fact]
	public void TheFoodCartLessonGivesTheFoodButtonAndWaitsForAKrinkleToGoForTheCart()
	{
		Play(6);
		WaitFor("WizardSpeech: tutorial_firstConsumable01_mage");
		Health barrel = Assert.Single(Wave.SpawnedBarrels);
		Assert.Equal("Food", barrel.GetComponentInChildren<BarrelAI>().content);
		Click();
		Assert.Equal("RegularSpeech: tutorial_firstConsumable01_break_barrel", Shown());
		Assert.DoesNotContain("Cast ", Log.ToString());
		BreakBarrelAndPick(barrel, "RegularSpeech: tutorial_firstConsumable01_select_food");
		Assert.Equal("RegularSpeech: tutorial_firstConsumable01_use_food", Shown());

		// Only the food button shows, and its click goes to the lesson; the keys of hidden buttons do nothing.
		UIButtonMessage button = Screen.food.GetComponent<UIButtonMessage>();
		Assert.True(Screen.food.gameObject.activeSelf && !Screen.castleRepair.gameObject.activeSelf);
		Assert.Same(TutorialManager.CurrentTutorial.gameObject, button.target);
		Assert.Equal("SpawnFoodCart", button.functionName);
		Press(KeyCode.F1);
		Assert.DoesNotContain("Power-up CastleRepair used", Log.ToString());
		button.SendMessage("OnClick");
		Assert.False(Screen.food.gameObject.activeSelf);
		FoodAtraction cart = Appears<FoodAtraction>(0.1f);

		// The squad walks to the cart; once one goes for it, the closing bubble.
		GameObject krinkle = Assert.Single(Wave.SpawnedKrinkles);
		Assert.Equal(new Vector3(0, 0, 1), krinkle.GetComponent<MovementMotor>().movementDirection);
		WaitFor("GloveSpeech: tutorial_firstConsumable02_glove", 20f);
		Assert.NotEmpty(cart.targets);
		Click();
		Assert.True(Until(Finished, 1f));
	}

	[Fact]
	public void InThePadLayoutTheCrossThatClosesALessonsBubbleCastsNothing()
	{
		Play(6);
		SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard = false;
		WaitFor("WizardSpeech: tutorial_firstConsumable01_mage");
		Press(KeyCode.JoystickButton0);
		Engine.Run(0.3f, Dt);
		Assert.Equal("RegularSpeech: tutorial_firstConsumable01_break_barrel", Shown());
		Assert.DoesNotContain("Cast ", Log.ToString());
	}

	[Fact]
	public void TheThunderLessonHoldsTheThunderUntilTheLastBubbleAndItsStrikeHitsEveryKrinkle()
	{
		Play(34);
		WaitFor("WizardSpeech: tutorial_thunder01_mage");
		Click();
		// The thunder button, aimed at the lesson; the thunder is held while the bubbles run.
		UISpellsContent thunder = Screen.thunder;
		Assert.True(thunder.gameObject.activeSelf);
		Assert.Equal("Thunder", thunder.GetComponent<UIButtonMessage>().functionName);
		Assert.Same(TutorialManager.CurrentTutorial.gameObject, thunder.GetComponent<UIButtonMessage>().target);
		Press(KeyCode.F5);
		Assert.DoesNotContain("Cast Thunder", Log.ToString());
		Through(Bubbles("G:thunder02_glove W:thunder03_mage G:thunder04_glove W:thunder05_mage"));

		// Charged and free: the tutorial screen's gem fills as the cooldown does; its key strikes.
		WaitFor("RegularSpeech: tutorial_thunder_use");
		Assert.False(LockInteraction.LockedSpell(Element.Thunder));
		Assert.True(Until(() => Fill(thunder) == 1f, 3f));
		Health health = Assert.Single(Wave.SpawnedKrinkles).GetComponent<Health>();
		float life = health.life;
		Press(KeyCode.F5);
		Assert.True(Log.ToString().Contains("Cast Thunder") && health.life < life);
		Engine.Run(0.5f, Dt);
		Assert.InRange(Fill(thunder), 0.001f, 0.999f);
		Assert.True(thunder.transform.Find("ringDisabled").gameObject.activeSelf);
		WaitFor("GloveSpeech: tutorial_thunder06_glove", 3f);
		// A row of spells is centred without the thunder, shown on its own.
		Screen.RefreshUISpellsContents(new List<Element> { Element.Energy, Element.Fire, Element.Thunder });
		Assert.Equal(new[] { -65f, 65f }, new[] { Screen.energyBolt, Screen.fireWall }.Select(c => c.transform.localPosition.x));
		Click();
		Assert.True(Until(Finished, 1f));

		// The stage again: the lesson, skipped once the thunder is free; a thunder on the HUD is then the HUD's alone.
		GameCycle.InitGame();
		WaitFor("WizardSpeech: tutorial_thunder01_mage");
		Through(Bubbles("W:thunder01_mage G:thunder02_glove W:thunder03_mage G:thunder04_glove W:thunder05_mage"));
		WaitFor("RegularSpeech: tutorial_thunder_use");
		Press(KeyCode.D);
		Assert.True(Until(Finished, 1f));
		Assert.Single(Wave.SpawnedKrinkles).GetComponent<Health>().life = 500f;
		Log.GetStringBuilder().Clear();
		Assert.True(Until(() => { Click(880, 482); return Log.ToString().Contains("Cast Thunder"); }, 10f));
		Engine.Run(1f, Dt);
		Assert.Single(Log.ToString().Split('\n'), l => l.Contains("takes 60 Thunder damage"));
	}

	[Theory]
	[InlineData(2, "WizardSpeech: tutorial_firewall01_mage")]
	[InlineData(10, "WizardSpeech: tutorial_tornado01_mage")]
	[InlineData(34, "WizardSpeech: tutorial_thunder01_mage")]
	public void ALessonWhoseSquadStopsWalkingOnTheWayToItsMarkSpeaksWhereItStands(int stage, string bubble)
	{
		Play(stage);
		Assert.True(Until(() => Wave.Pause, 20f));
		GameObject krinkle = Assert.Single(Wave.SpawnedKrinkles);
		// Knocked back on its way, it has stopped walking (and the held wave lets it walk on no more).
		krinkle.GetComponent<ExternalForces>().KnockBack(new Vector3(0, 0, -8f));
		WaitFor(bubble, 2f);
		Assert.Equal(Vector3.zero, krinkle.GetComponent<MovementMotor>().movementDirection);
	}

	[Fact]
	public void TheFirstBrokenRingExplainsItselfOnceAndTheSaveRemembersIt()
	{
		Play(1);
		Assert.True(Until(() => Wave.SpawnedKrinkles.Count > 0, 3f));
		Assert.Null(TutorialManager.CurrentTutorial);

		// Bolts until the ring breaks: the lesson stops the squad and explains.
		for (int i = 0; i < 8 && TutorialManager.CurrentTutorial == null; i++) Click(480, 200);
		Assert.True(TutorialManager.CurrentTutorial is TutorialBrokenRing && SkillManager.EnergyBolt.IsRingBroken);
		WaitFor("WizardSpeech: tutorial_brokenRing_mage", 2f);
		GameObject krinkle = Wave.SpawnedKrinkles[0];
		Assert.Equal(Vector3.zero, krinkle.GetComponent<MovementMotor>().movementDirection);
		Assert.True(Wave.Pause && LockInteraction.LockAllSpells);
		Click();
		Assert.True(Screen.HelpInterface.activeSelf);
		Press(KeyCode.F);
		Assert.True(Until(Finished, 1f));
		Assert.Equal(new Vector3(0, 0, 1), krinkle.GetComponent<MovementMotor>().movementDirection);
		Assert.Equal("Screen HUD_K", LastScreen());
		Engine.Run(1f, Dt);
		Assert.True(SavedOnDisk().tutorialBrokenRingIsDone);

		// The next broken ring goes without it.
		Assert.True(Until(() => !SkillManager.EnergyBolt.IsRingBroken, 30f));
		for (int i = 0; i < 8 && !SkillManager.EnergyBolt.IsRingBroken; i++) Click(480, 200);
		Assert.True(SkillManager.EnergyBolt.IsRingBroken);
		Assert.Null(TutorialManager.CurrentTutorial);
	}

	[Fact]
	public void TheMoonLessonHoldsTheMoonAtMidSkyWhileItSpeaks()
	{
		Play(25);
		Assert.True(Until(() => TutorialManager.CurrentTutorial is TutorialMoon, 3f));
		Assert.True(Until(() => Screen.undeadKrinkle.activeSelf, 1f));
		Assert.True(Wave.Pause && LockInteraction.LockAllSpells && !Screen.CanSkip);

		// The moon rises for the lesson and waits at mid sky until its bubbles are done.
		WaitFor("GloveSpeech: tutorial_moon01_glove", 10f);
		Assert.True(Moon.CurrentState.phase == Moon.Phase.MidSky && Moon.CurrentState.paused);
		Through(Bubbles("G:moon01_glove W:moon02_mage G:moon03_glove W:moon04_mage"));
		Engine.Run(15f, Dt);
		Assert.Equal(Moon.Phase.MidSky, Moon.CurrentState.phase);
		Through("WizardSpeech: tutorial_moon05_mage");
		Assert.True(Until(Finished, 1f));
		Assert.False(Moon.CurrentState.paused);
		Assert.True(Until(() => Moon.CurrentState.phase == Moon.Phase.Down, 20f));
	}

	[Fact]
	public void TheKingsLessonFreezesTheKingUntilItEnds()
	{
		Play(59);
		WaitFor("GloveSpeech: tutorial_kingkrinkle_01_glove", 20f);
		KingAI king = UnityEngine.Object.FindObjectOfType<KingAI>();
		Assert.False(king.enabled || RaltazoInput.Instance.OnBossPresentation);
		Assert.All(UnityEngine.Object.FindObjectsOfType<Krinkle>(), k => Assert.Equal(Vector3.zero, k.GetComponent<MovementMotor>().movementDirection));
		Assert.False(Screen.slotsSprites.activeSelf || Screen.thunder.gameObject.activeSelf || Screen.CanSkip);
		Assert.Equal(-90f, Screen.transform.localPosition.z);
		Through(Bubbles("G:kingkrinkle_01_glove W:kingkrinkle_02_mage W:kingkrinkle_03_mage G:kingkrinkle_04_glove"));

		// The fight begins: the king takes up his behaviours, the HUD is back.
		Assert.True(Until(Finished, 1f) && king.enabled);
		Assert.Equal("Screen HUD_K", LastScreen());
	}

	[Fact]
	public void TheWorkshopLessonSpeaksOverTheWorkshopTheFirstTimeItOpens()
	{
		// After a stage, the workshop (from the results).
		Play(1);
		Assert.True(Until(() => Wave.SpawnedKrinkles.Count > 0, 3f));
		GameCycle.FinishGame();
		UIManager.ChangeToScreen("Workshop");
		WaitFor("WizardSpeech: tutorial_workshop01_mage", 2f);
		Assert.True(TutorialManager.CurrentTutorial is TutorialWorkshop && UIWorkshop.LockInput);
		Assert.Contains("Screen Tutorial (over Workshop)", Log.ToString());
		Assert.True(SavedOnDisk().tutorialWorkshopIsDone);

		// The help picture shows with the second bubble only; the last one leaves the workshop open and free.
		Click();
		WaitFor("GloveSpeech: tutorial_workshop02_glove");
		Assert.True(Screen.HelpInterface.activeSelf);
		Click();
		WaitFor("WizardSpeech: tutorial_workshop03_mage");
		Assert.False(Screen.HelpInterface.activeSelf);
		Through("WizardSpeech: tutorial_workshop03_mage", "WizardSpeech: tutorial_workshop04_mage");
		Assert.True(Until(() => TutorialManager.CurrentTutorial == null, 1f));
		Assert.False(UIWorkshop.LockInput || LockInteraction.LockAllSpells || LockInteraction.LockStick);
		Assert.True(Screen == null && UnityEngine.Object.FindObjectOfType<UIWorkshop>().IsOpen);

		// Opened again, it is the workshop alone.
		UIManager.ChangeToScreen("MapSelection");
		Engine.Run(0.5f, Dt);
		UIManager.ChangeToScreen("Workshop");
		Engine.Run(0.5f, Dt);
		Assert.Null(TutorialManager.CurrentTutorial);
	}
}
