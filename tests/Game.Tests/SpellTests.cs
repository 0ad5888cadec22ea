using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player defends the castle: spells cast by gestures, mana rings, thunder, power-ups, the moon, anti-magic, lights, pad input.</summary>
public class SpellTests : EngineTest
{
	/// <summary>
	/// The start scene's managers, the spells and the stage part as the host builds them, stage
	/// `stage` loaded in its area's scene and the game started, its waves held back. `unlocked`
	/// stages have a star (40: every spell but the last).
	/// </summary>
	static void Play(int stage = 1, int unlocked = 40)
	{
		Title.BuildManagers();
		SpellBook.Build();
		Stage.Build();
		SpellBook.BuildHud();
		Scenes.Ui.GetComponent<UIManager>().firstScreen = "";
		SaveDataVita.SaveDataT data = SaveGameVita.Instance.saveDataVita.data;
		if (unlocked > 0) data.gameProgression.stage[unlocked - 1].starsCount = 1;
		data.tutorialBrokenRingIsDone = true;
		Scenes.Ui.gameObject.SetActive(true);
		Begin(stage, "HUD_K");
		Run(0.5f);
	}

	/// <summary>The ground point under a screen point (the camera looks from behind the castle: screen x grows towards -x).</summary>
	static Vector3 At(float x, float y)
	{
		Vector3 p;
		Assert.True(CurveComponent.GetCollisionPoint(new Vector3(x, y, 0), out p));
		return p;
	}

	static GameObject Krinkle(Vector3 at, string kind = "Normal")
	{
		GameObject k = Spawner.Spawn(Stage.Krinkles[kind], at, Quaternion.identity);
		k.SetActive(true);
		return k;
	}

	static float Life(GameObject k) { return k.GetComponent<Health>().life; }

	/// <summary>Finger 0 (the mouse) drawn through the points, one frame each, then lifted.</summary>
	static void Drag(params Vector2[] points)
	{
		foreach (Vector2 p in points)
		{
			Input.SetMousePosition(p);
			Input.SetMouseButton(0, true);
			Engine.Step(Dt);
		}
		Input.SetMouseButton(0, false);
		Engine.Step(Dt);
	}

	static void Tap(float x, float y) { Drag(new Vector2(x, y), new Vector2(x, y)); }

	static void Swipe(float x1, float y1, float x2, float y2)
	{
		Drag(Enumerable.Range(0, 5).Select(i => Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), i / 4f)).ToArray());
	}

	static void Hold(float x, float y) { Drag(Enumerable.Repeat(new Vector2(x, y), 20).ToArray()); }

	static UISpellsContent Ring(Element e) { return UIHudNew.Instance.transform.Find("Rings/" + e + "Ring").GetComponent<UISpellsContent>(); }

	static GameObject RingPart(Element e, string part) { return UIHudNew.Instance.transform.Find("Rings/" + e + "Ring/" + part).gameObject; }

	[Fact]
	public void TapsSwipesAndHoldsCastTheirSpellsWhereThePlayerPoints()
	{
		Play();

		// Tap: a bolt on the ground; the krinkle walking onto it sets it off.
		GameObject bolted = Krinkle(At(480, 350) + Vector3.back);
		Tap(480, 350);
		Run(1f);
		Assert.Contains("Cast Energy at (-0.0, 0.0, 23.3)", Log.ToString());
		Assert.True(bolted.GetComponent<Health>().Dead);

		// A swipe across the screen to the right: a fire wall along that row, burning who walks in.
		GameObject burnt = Krinkle(At(480, 300) + Vector3.back);
		Swipe(400, 300, 560, 300);
		Assert.Contains("Cast Fire at (-0.0, 0.0, 27.0), mana 0.71", Log.ToString());
		Run(1f);
		Assert.Contains("Normal(Clone) takes 15 Fire damage, dies", Log.ToString());
		Assert.True(burnt.GetComponent<Health>().Dead);

		// To the left: a mud strip that slows and hurts.
		GameObject slowed = Krinkle(At(480, 400) + Vector3.back);
		Swipe(560, 400, 400, 400);
		Run(0.6f);
		Assert.Equal(1f, slowed.GetComponent<MovementMotor>().speed);
		Assert.Equal(5f, 10f - Life(slowed));

		// Down the screen: a gust that blows the krinkle back towards the spawn.
		GameObject blown = Krinkle(At(480, 450) + Vector3.back);
		float z = blown.transform.position.z;
		Swipe(480, 450, 480, 350);
		Run(0.5f);
		Assert.True(blown.transform.position.z < z - 1f);
		Assert.Contains("takes 5 Air damage", Log.ToString());

		// Held still: an ice crown that freezes who is under it.
		GameObject frozen = Krinkle(At(300, 350));
		Hold(300, 350);
		Assert.True(frozen.GetComponent<ExternalForces>().Frozen);
		Assert.Contains("takes 5 Water damage", Log.ToString());
		Assert.Equal(1, Log.ToString().Split('\n').Count(l => l.StartsWith("Cast Water")));
	}

	[Fact]
	public void CastsSpendManaThatRefillsAfterTheDelayAndOverspendingBreaksTheRingForAWhile()
	{
		Play();
		EnergyBolt bolt = SkillManager.EnergyBolt;
		Mana mana = bolt.MyMana;
		UIFilledSprite gem = RingPart(Element.Energy, "gemEnabled").GetComponent<UIFilledSprite>();
		Vector3 field = At(480, 500);

		// One bolt is a fifth of the ring; the HUD ring shows it and goes dim.
		bolt.Cast(field, false);
		Assert.Equal(0.8f, mana.CurrentMana, 3);
		Assert.Equal(0.8f, gem.fillAmount, 3);
		Assert.False(RingPart(Element.Energy, "ringEnabled").activeSelf);

		// Nothing comes back during the regen delay, then it refills.
		Run(0.9f);
		Assert.Equal(0.8f, mana.CurrentMana, 3);
		Run(1.1f);
		Assert.InRange(mana.CurrentMana, 0.85f, 0.95f);
		Assert.Equal(mana.CurrentMana, gem.fillAmount, 3);

		// Below one bolt's worth: the ring's alert.
		for (int i = 0; i < 4; i++) bolt.Cast(field, false);
		Assert.True(mana.CurrentMana < 0.2f);
		Assert.True(RingPart(Element.Energy, "alert").GetComponent<TweenColor>().enabled);

		// With the ring whole, one more bolt still goes and breaks the ring; then casts are refused
		// with the low-mana mark, until the ring mends (7 s at this level) and refills.
		bolt.Cast(field, false);
		Assert.True(bolt.IsRingBroken);
		Assert.Contains("(ring broken)", Log.ToString());
		Assert.True(RingPart(Element.Energy, "gemBroken").GetComponent<UISprite>().enabled);
		int casts = Log.ToString().Split('\n').Count(l => l.StartsWith("Cast Energy"));
		bolt.Cast(field, false);
		Assert.Equal(casts, Log.ToString().Split('\n').Count(l => l.StartsWith("Cast Energy")));
		Assert.NotNull(Named("LowMana(Clone)"));
		Run(6.5f);
		Assert.True(bolt.IsRingBroken);
		Assert.Equal(0f, mana.CurrentMana);
		Run(1f);
		Assert.False(bolt.IsRingBroken);
		Assert.False(RingPart(Element.Energy, "gemBroken").GetComponent<UISprite>().enabled);
		Assert.True(mana.CurrentMana > 0f);
		Run(10f);
		Assert.Equal(1f, mana.CurrentMana);
		Assert.True(RingPart(Element.Energy, "ringEnabled").activeSelf);
		Assert.False(RingPart(Element.Energy, "alert").GetComponent<TweenColor>().enabled);
	}

	[Fact]
	public void ThunderStrikesFromItsButtonThenCoolsDownFasterWhenRecharged()
	{
		Play();
		Thunder thunder = SkillManager.Thunder;
		Cooldown cooldown = thunder.getCooldown();
		GameObject k = Krinkle(At(480, 400), "Earth");

		// The workshop level comes from the save: the second upgrade (100 damage, 15 s) once bought.
		Assert.Equal(0, thunder.Level);
		SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo.level_thunder = 1;
		// The HUD's thunder button, top right.
		Tap(880, 482);
		Run(0.2f);
		Assert.Contains("Earth(Clone) takes 100 Thunder damage, dies", Log.ToString());
		Assert.True(cooldown.enabled);
		Assert.False(RingPart(Element.Thunder, "ringEnabled").activeSelf);

		// Refused while cooling down (15 s at this level).
		Tap(880, 482);
		Run(0.2f);
		Assert.Single(Log.ToString().Split('\n'), l => l.StartsWith("Cast Thunder"));

		// The charging thunder power-up takes a quarter of the cooldown off at once.
		float before = cooldown.Percent;
		SkillManager.Instance.PickChargingThunder();
		Run(0.05f);
		Assert.InRange(cooldown.Percent - before, 0.25f, 0.26f);
		Assert.Equal(cooldown.Percent, RingPart(Element.Thunder, "gemEnabled").GetComponent<UIFilledSprite>().fillAmount, 3);
		Run(10.5f);
		Assert.True(cooldown.enabled);
		Run(0.6f);
		Assert.False(cooldown.enabled);
		Assert.True(RingPart(Element.Thunder, "ringEnabled").activeSelf);
		// In the pad layout, R1 strikes too.
		SaveGameVita.Data.pcUseKeyboard = false;
		Input.PressKey(KeyCode.JoystickButton5);
		Run(0.1f);
		Assert.Equal(2, Log.ToString().Split('\n').Count(l => l.StartsWith("Cast Thunder")));
	}

	[Fact]
	public void AStageAllowsTheSpellsReachedSoFarTutorialLocksHoldThemAndTheMoonEclipsesOne()
	{
		// Stage 29 (a moon at 20 s, fire) reached with 25 stages starred: ice and thunder come later.
		Play(stage: 28, unlocked: 25);
		Assert.Equal(new[] { Element.Energy, Element.Fire, Element.Earth, Element.Air }, SkillManager.GetEnabledSpells());
		Hold(480, 400);
		Assert.DoesNotContain("Cast Water", Log.ToString());

		// A tutorial's lock holds a spell until its own lock is lifted.
		LockInteraction.LockAllSpells = true;
		LockInteraction.LockEnergyBolt = true;
		Tap(480, 400);
		Assert.DoesNotContain("Cast Energy", Log.ToString());
		LockInteraction.LockEnergyBolt = false;
		Tap(480, 400);
		LockInteraction.LockAllSpells = false;
		Assert.Contains("Cast Energy", Log.ToString());

		// The moon of fire: a swipe to the right lays mud instead, the fire ring is eclipsed.
		Run(20f);
		Assert.Equal(Element.Fire, Moon.CurrentState.moonElement);
		Assert.True(RingPart(Element.Fire, "skillEclipse/hideRing").activeSelf);
		Swipe(400, 350, 560, 350);
		Assert.DoesNotContain("Cast Fire", Log.ToString());
		Assert.Contains("Cast Earth", Log.ToString());
		SkillManager.FireWall.Cast(At(400, 300), At(560, 300));
		Assert.DoesNotContain("Cast Fire", Log.ToString());
		Assert.Null(Named("LowMana(Clone)"));

		// Once it has set, fire again.
		Run(16.5f);
		Assert.Equal(Element.None, Moon.CurrentState.moonElement);
		Assert.False(RingPart(Element.Fire, "skillEclipse/hideRing").activeSelf);
		Swipe(400, 300, 560, 300);
		Assert.Contains("Cast Fire", Log.ToString());
	}

	[Fact]
	public void ABarrelDropsAPickUpAndEachPowerUpWorksWhereItIsUsed()
	{
		Play();
		Castle castle = GameManager.Castle;

		// A broken barrel leaves its pick-up (from the pool); a tap on it fills slot 0 and casts nothing.
		GameObject barrel = Krinkle(At(300, 300), "Barrel");
		barrel.GetComponentInChildren<BarrelAI>().content = "CastleRepair";
		barrel.GetComponent<Health>().TakeDamage(new Damage(Element.Energy, 100, true));
		PickPowerUp pick = (PickPowerUp)Object.FindObjectOfType(typeof(PickPowerUp));
		Assert.Equal(PowerUp.Type.CastleRepair, pick.type);
		Tap(300, 300);
		Assert.Same(SkillManager.CastleRepair, SkillManager.GetPowerUps()[0]);
		Assert.DoesNotContain("Cast Energy", Log.ToString());
		Run(0.6f);
		Assert.False(pick.gameObject.activeSelf);
		Assert.Contains(pick.gameObject, Spawner.All((GameObject)Resources.Load("PickUps/CastleRepair")));

		// Selected by its HUD button, the next tap uses it there: a quarter of the castle's life back.
		castle.TakeDamage(new Damage(Element.None, 30, true), false, 0);
		Tap(80, 482);
		Tap(480, 450);
		Assert.Contains("Power-up CastleRepair used at (-0.0, 0.0, 8.6)", Log.ToString());
		Assert.Equal(45f, castle.Life);
		Assert.Null(SkillManager.SelectedPowerUp);

		// Time stop: the krinkles on the field stop.
		GameObject stopped = Krinkle(At(480, 400));
		Use(PowerUp.Type.TimeStop, 480, 450);
		Run(0.1f);
		float z = stopped.transform.position.z;
		Run(2f);
		Assert.Equal(z, stopped.transform.position.z);

		// Food, selected in the pad layout (with its cursor) by the d-pad's left: the cart draws the krinkles around it.
		GameObject hungry = Krinkle(At(300, 400));
		SkillManager.PowerUpPicked(PowerUp.Type.Food);
		SaveGameVita.Data.pcUseKeyboard = false;
		Input.SetAxis("DirectionalX", -1);
		Run(0.1f);
		Input.SetAxis("DirectionalX", 0);
		Tap(380, 400);
		Run(0.2f);
		FoodAtraction lure = (FoodAtraction)Object.FindObjectOfType(typeof(FoodAtraction));
		Assert.Contains(hungry.GetComponentInChildren<KrinkleAI>(), lure.targets);

		// Rage: no mana spent for noCooldownTime (4 s); when it ends, the rings show the mana as it is.
		Tap(480, 500);
		Tap(480, 500);
		Use(PowerUp.Type.Rage, 480, 450);
		Assert.True(SkillManager.UnderRageEffect);
		Run(1f);
		float mana = SkillManager.EnergyBolt.MyMana.CurrentMana;
		Tap(480, 500);
		Assert.Equal(mana, SkillManager.EnergyBolt.MyMana.CurrentMana);
		Run(3.5f);
		Assert.False(SkillManager.UnderRageEffect);
		Assert.Equal(1f, SkillManager.EnergyBolt.MyMana.CurrentMana);
		Assert.True(RingPart(Element.Energy, "ringEnabled").activeSelf);
	}

	/// <summary>The power-up picked into slot 0, selected by its HUD button (top left, in the order CastleRepair, Food, Rage, TimeStop) and used by a tap.</summary>
	static void Use(PowerUp.Type type, float x, float y)
	{
		SkillManager.PowerUpPicked(type);
		Tap(80 + 90 * (type == PowerUp.Type.Rage ? 2 : 3), 482);
		Assert.Equal(type, SkillManager.SelectedPowerUp.type);
		Tap(x, y);
	}

	[Fact]
	public void AntiMagicCutsWallsAndStripsAndFizzlesBoltsBoltsWaitAsMinesAndAForceFieldShields()
	{
		Play();
		GameObject area = new GameObject("AntiMagicArea");
		area.layer = LayerMask.NameToLayer("EnemiesTrigger");
		area.transform.position = new Vector3(0, 0.5f, 20);
		area.AddComponent<BoxCollider>().isTrigger = true;
		area.GetComponent<BoxCollider>().size = new Vector3(2, 2, 4);
		area.AddComponent<AntiMagicArea>();

		// Walls and strips across the area are laid on both sides of it only.
		SkillManager.FireWall.Cast(new Vector3(-3, 0, 20), new Vector3(3, 0, 20));
		SkillManager.Mud.Cast(new Vector3(3, 0, 21), new Vector3(-3, 0, 21));
		foreach (string piece in new[] { "FireWallPiece(Clone)", "MudStrip(Clone)" })
		{
			Bounds[] pieces = Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>().Where(c => c.name == piece).Select(c => c.bounds).OrderBy(b => b.min.x).ToArray();
			Assert.Equal(2, pieces.Length);
			Assert.Equal(-3f, pieces[0].min.x, 3);
			Assert.Equal(-1f, pieces[0].max.x, 3);
			Assert.Equal(1f, pieces[1].min.x, 3);
			Assert.Equal(3f, pieces[1].max.x, 3);
		}
		// The wall's flames resized clear of the area: one flame and one trail are left.
		FireWallAntiMagicAreaSplitter flames = SkillManager.FireWall.splitter;
		flames.firewallSetSize(flames.firewallInstances.Keys.Single(), new Vector3(3, 0, 20), new Vector3(1.5f, 0, 20), new Vector3(1.5f, 1, 1));
		Run(0.1f);
		foreach (string visual in new[] { "FireWallFlame(Clone)", "FireWallTrail(Clone)" })
			Assert.Single(Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>(), t => t.name == visual);

		// A bolt laid on the area fizzles; one laid elsewhere grows and waits until a krinkle comes.
		SkillManager.EnergyBolt.Cast(new Vector3(0, 0, 19), false);
		SkillManager.EnergyBolt.Cast(new Vector3(6, 0, 10), false);
		Run(0.5f);
		GameObject mine = Named("EnergyBoltMine(Clone)");
		Assert.Equal(6f, mine.transform.position.x);
		Assert.Equal(1f, mine.transform.Find("Mesh").localScale.x, 1);
		Assert.Null(Named("EnergyBoltExplosion(Clone)"));
		GameObject walker = Krinkle(new Vector3(6, 0, 8));
		Run(1.5f);
		Assert.True(Gone(mine));
		Assert.True(walker.GetComponent<Health>().Dead);

		// A force field: whoever is inside when it comes up (1.3 s) cannot be hurt until it goes.
		GameObject shield = new GameObject("Shield");
		shield.SetActive(false);
		shield.transform.position = new Vector3(-6, 0, 5);
		shield.AddComponent<SphereCollider>().isTrigger = true;
		shield.GetComponent<SphereCollider>().radius = 3;
		ForceField field = shield.AddComponent<ForceField>();
		field.enabled = false;
		field.health = shield.AddComponent<Health>();
		field.ShieldFX = Builder.Child(shield, "ShieldFX");
		field.ShieldBreakFX = Builder.Child(shield, "ShieldBreakFX");
		field.Antimagic = Builder.Child(shield, "AntiMagicArea", typeof(AntiMagicArea)).GetComponent<AntiMagicArea>();
		shield.SetActive(true);
		GameObject shielded = Krinkle(new Vector3(-6, 0, 5));
		shielded.GetComponent<MovementMotor>().speed = 0;
		field.Configure(5);
		field.enabled = true;
		Run(1.4f);
		SkillManager.Thunder.Cast(Vector3.zero);
		Run(0.1f);
		Assert.False(shielded.GetComponent<Health>().Dead);
		field.DisableShield();
		Run(0.1f);
		Assert.False(shielded.GetComponent<Health>().Invincible);
	}

	[Fact]
	public void ADelayedAttackHitsEachTargetOnceWithTheBatchItEnteredIn()
	{
		Attack blast = new GameObject("Blast").AddComponent<Attack>();
		blast.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		blast.delay = 0.5f;
		blast.damage = new Damage(Element.Fire, 10, true);
		Health first = new GameObject("First").AddComponent<Health>(), second = new GameObject("Second").AddComponent<Health>();
		first.gameObject.AddComponent<SphereCollider>();
		second.gameObject.AddComponent<SphereCollider>();
		second.transform.position = new Vector3(10, 0, 0);
		Run(0.6f);
		Assert.Equal(90f, first.life);

		// The second target walks in after the first batch: only it is hit by the next.
		second.transform.position = Vector3.zero;
		Run(0.6f);
		Assert.Equal(90f, first.life);
		Assert.Equal(90f, second.life);
	}

	[Fact]
	public void ASpellsLightReachesTheShaderWhileItsEffectLives()
	{
		// With no light manager in the scene, a light has no owner: it is switched on and off all the same.
		SpellLight loose = new GameObject("Loose").AddComponent<SpellLight>();
		loose.gameObject.SetActive(false);
		Assert.Null(loose.Owner);

		Play();
		SkillManager.CrownOfIce.Cast(At(480, 400));
		Run(0.2f);
		Assert.Equal(new Color(0.6f, 0.9f, 1f), Shader.GetGlobalColor("m_lightColors0"));
		Assert.Equal(17.8f, Shader.GetGlobalVector("m_lightPositions0").z, 1);
		Assert.Equal(1f, Shader.GetGlobalFloat("m_diffuseIntensity0"));

		// The crown melts after the freeze (3 s) and its exit (0.5 s): the slot is cleared.
		Run(3.5f);
		Assert.Equal(new Color(0, 0, 0, 0), Shader.GetGlobalColor("m_lightColors0"));
	}

	[Fact]
	public void BackTouchCastsIcePointerIsTrackedCrossCastsAtTheCursorAndThunderVibrates()
	{
		Play();

		// Rear touch: Left Shift held with the mouse, then let go: ice there.
		Input.SetMousePosition(new Vector3(480, 400, 0));
		Input.SetKey(KeyCode.LeftShift, true);
		Run(0.1f);
		Input.SetKey(KeyCode.LeftShift, false);
		Run(0.1f);
		Assert.Contains("Cast Water at (-0.0, 0.0, 17.8)", Log.ToString());

		// The mouse stands in for the pad's pointer: tracked from where Start calibrated it.
		RaltazoPSMoveTracker tracker = (RaltazoPSMoveTracker)Object.FindObjectOfType(typeof(RaltazoPSMoveTracker));
		Vector3 pointer = Vector3.zero;
		tracker.OnPointerUpdate += move => pointer = move.Position;
		Input.SetMousePosition(new Vector3(480, 272, 0));
		Run(0.1f);
		RaltazoInput.Instance.SetButtonState(RaltazoInput.Button.Start, true);
		RaltazoInput.Instance.SetButtonState(RaltazoInput.Button.Start, false);
		Input.SetMousePosition(new Vector3(580, 472, 0));
		Run(0.1f);
		Assert.Equal(new Vector3(0.1f, 0.2f, 0), pointer);

		// With the pad, Cross casts like a finger at the cursor.
		SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard = false;
		Input.SetMousePosition(new Vector3(480, 450, 0));
		Run(0.1f);
		Input.SetKey(KeyCode.JoystickButton0, true);
		Run(0.1f);
		Input.SetKey(KeyCode.JoystickButton0, false);
		Run(0.1f);
		Assert.Contains("Cast Energy at (-0.0, 0.0, 8.6)", Log.ToString());

		// The cursor follows the pointer, whose scale Cross has halved: twice as far as the mouse.
		Input.SetMousePosition(new Vector3(480, 361, 0));
		Run(0.1f);
		Assert.Equal(450f, RaltazoPSMoveGestures.Instance.CursorPosition.y, 2);

		// The thunder's strike vibrates the pad as it appears.
		SkillManager.OnThunderClicked();
		Assert.Contains("Vibration: Long x1", Log.ToString());
		Assert.Equal(RaltazoPSMoveGestures.Vibration.Long, RaltazoPSMoveGestures.Instance.LastVibration);
	}

	[Fact]
	public void NothingIsCastOutsidePlayWhilePausedOrOverTheInterface()
	{
		Play();
		GameCycle.paused = true;
		Tap(480, 400);
		GameCycle.paused = false;
		Tap(80, 482);
		// Cross pressed in the pause menu, let go in play.
		SaveGameVita.Instance.saveDataVita.data.pcUseKeyboard = false;
		GameCycle.paused = true;
		Input.SetKey(KeyCode.JoystickButton0, true);
		Run(0.1f);
		GameCycle.paused = false;
		Input.SetKey(KeyCode.JoystickButton0, false);
		Run(0.1f);
		GameCycle.FinishGame();
		Tap(480, 400);
		Swipe(400, 350, 560, 350);
		Assert.DoesNotContain("Cast ", Log.ToString());
	}

	[Fact]
	public void ASpellsLevelComesFromTheSaveAndANewGameMakesItWholeAgain()
	{
		Play();
		SaveDataVita.WorkshopUpgradeInfoT levels = SaveGameVita.Instance.saveDataVita.data.workshopUpgradeInfo;
		levels.level_fire = 2;
		levels.level_wind = 9;
		FireWall fire = SkillManager.FireWall;
		Assert.Equal(2, fire.Level);
		Assert.Equal(3, fire.WorkshopDamage);
		Assert.Equal(4, fire.NextWorkshopArea);
		Assert.Equal(4, SkillManager.WaveOfAir.Level);
		Assert.Equal(5, SkillManager.WaveOfAir.NextWorkshopManaPool);
		Assert.Equal(1, SkillManager.EnergyBolt.WorkshopDamage);
		SkillManager.CrownOfIce.Level = 3;
		Assert.Equal(3, levels.level_ice);

		// Level 2: 5 walls of 8 m in a pool, 22.5 damage.
		fire.Cast(new Vector3(4, 0, 5), new Vector3(-4, 0, 5));
		Assert.Equal(0.8f, fire.MyMana.CurrentMana, 3);
		GameObject k = Krinkle(new Vector3(0, 0, 5), "Earth");
		Run(0.1f);
		Assert.Contains("Earth(Clone) takes 22.5 Fire damage", Log.ToString());

		// Overspent, then a new game: the wall is gone, the ring whole, the pool refilling.
		for (int i = 0; i < 5; i++) fire.Cast(new Vector3(4, 0, 5), new Vector3(-4, 0, 5));
		Assert.True(fire.IsRingBroken);
		bool mended = false;
		SkillManager.ElementHandler finish = e => mended |= e == Element.Fire;
		SkillManager.OnBrokenRingFinish += finish;
		GameCycle.InitGame();
		SkillManager.OnBrokenRingFinish -= finish;
		Assert.True(mended);
		Assert.False(fire.IsRingBroken);
		Run(0.5f);
		Assert.Equal(1f, fire.MyMana.CurrentMana);
		Assert.Null(Named("FireWallPiece(Clone)"));
	}
}
