using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>A stage plays: waves, the castle, health and effects, movement, special krinkles, HUD, look.</summary>
public class StageTests : EngineTest
{
	/// <summary>The stage part as the host builds it (pool, camera, UI root), its scene loaded and the game started.</summary>
	static LevelManager Play(int stage)
	{
		Scenes.BuildSpawner();
		Scenes.Camera = new GameObject("Camera").AddComponent<Camera>();
		Scenes.Ui = Builder.Make("UI", null, typeof(UIManager)).transform;
		Scenes.Ui.GetComponent<UIManager>().firstScreen = "";
		Stage.Build();
		Scenes.Ui.gameObject.SetActive(true);
		Begin(stage);
		return GameManager.LevelManager;
	}

	static GameObject Spawn(string krinkle, Vector3 at)
	{
		GameObject k = Spawner.Spawn(Stage.Krinkles[krinkle], at, Quaternion.identity);
		k.SetActive(true);
		return k;
	}

	static void Hit(GameObject k, Element element, float amount) { k.GetComponent<Health>().TakeDamage(new Damage(element, amount, true)); }

	static void KillAll(Wave wave)
	{
		foreach (GameObject k in wave.SpawnedKrinkles.Where(k => k && !k.GetComponent<Health>().Dead).ToList()) Hit(k, Element.Energy, 100f);
	}

	static T Behaviour<T>(GameObject k) where T : MonoBehaviour { return k.transform.Find("AI").GetComponentInChildren<T>(); }

	static float Z(GameObject k) { return k.transform.position.z; }

	[Fact]
	public void WavesSpawnTheirSquadsInFormationAndTheLastClearedWaveWins()
	{
		LevelManager level = Play(0);
		Wave first = level.CurrentWave;
		Assert.Equal(new[] { 0, 1 }, level.Waves.Select(w => w.Index));
		Assert.Equal(1, first.ID);
		Run(0.9f);
		Assert.Empty(first.SpawnedKrinkles);

		// The single krinkle at 1 s, the pair at 6 s, side by side; all through the pool, launched.
		Run(0.2f);
		GameObject single = Assert.Single(first.SpawnedKrinkles);
		Assert.False(single.GetComponent<MovementMotor>().enabled);
		Run(5f);
		Assert.Equal(new[] { -2f, 0f, 2f }, first.SpawnedKrinkles.Select(k => k.transform.position.x).OrderBy(x => x));
		Assert.All(first.SpawnedKrinkles, k => Assert.Equal("InUse", k.transform.parent.name));
		Assert.All(first.SpawnedKrinkles, k => Assert.Equal("Normal(Clone)", k.name));

		// Cleared: the next wave comes after the stage's pause.
		KillAll(first);
		Run(0.1f);
		Assert.True(first.Finished);
		Assert.Same(first, level.CurrentWave);
		Run(3f);
		Wave second = level.CurrentWave;
		Assert.Equal(1, second.Index);
		Run(8.5f);
		Assert.Equal(5, second.SpawnedKrinkles.Count);
		Assert.False(GameManager.StageVictory);

		KillAll(second);
		Run(0.1f);
		Assert.True(GameManager.StageVictory);
		Assert.False(GameCycle.playing);
		Assert.Contains("[LevelManager] Wave 2/2 cleared", Log.ToString());
		Assert.Contains("[LevelManager] Stage 1 won", Log.ToString());
	}

	[Fact]
	public void KrinklesWalkToTheCastleAndTheirAttacksBringItDown()
	{
		LevelManager level = Play(0);
		Castle castle = GameManager.Castle;
		Assert.Equal(60f, castle.Life);
		Run(20f);
		GameObject first = level.CurrentWave.SpawnedKrinkles[0];
		Assert.True(Z(first) > 15f);
		Assert.True(Behaviour<BasicMoveController>(first).enabled);

		// In the castle's band it jumps onto the wall, hits it for its damage and is gone.
		while (castle.Life == 60f) Run(0.1f);
		Assert.Equal(50f, castle.Life);
		Assert.False(GameManager.FlawlessStage);
		Run(0.1f);
		Assert.True(Gone(first));

		Run(40f);
		Assert.Equal(0f, castle.Life);
		Assert.True(castle.Destroyed);
		Assert.False(GameManager.StageVictory);
		Assert.False(GameCycle.playing);
		string log = Log.ToString();
		Assert.Equal(6, log.Split('\n').Count(l => l.StartsWith("[Castle] Hit for 10")));
		Assert.Contains("[Castle] Destroyed", log);
		Assert.Contains("[LevelManager] Stage 1 lost", log);
	}

	[Fact]
	public void ElementsCountAsTheKrinkleTakesThemAndTheDeadBlinkDissolveAndGo()
	{
		Play(0);
		GameObject earth = Spawn("Earth", new Vector3(0f, 0f, 0f));
		Health health = earth.GetComponent<Health>();
		int damaged = 0, died = 0;
		health.OnDamage += d => damaged++;
		health.OnDeath += d => died++;
		Renderer skin = earth.GetComponentInChildren<SkinnedMeshRenderer>();
		Material look = skin.material;

		// Its own element feeds it: no life lost, it grows, blinks and mud follows it.
		Hit(earth, Element.Earth, 5f);
		Assert.Equal(15f, health.Life);
		Assert.Equal(1, earth.GetComponent<OnDamageGrow>().currentGrowSize);
		Assert.NotSame(look, skin.material);
		Run(0.1f);
		Assert.Contains(Object.FindObjectsOfType<FXEmitterFollowToTime>(), f => f.target == earth.transform.Find("Model").gameObject);

		// Its weakness counts double; nothing counts while invincible.
		Hit(earth, Element.Air, 5f);
		Assert.Equal(5f, health.Life);
		health.Invincible = true;
		Hit(earth, Element.Fire, 50f);
		Assert.Equal(5f, health.Life);
		health.Invincible = false;

		// Death comes once; burning, it gets a fire that follows its head.
		Hit(earth, Element.Fire, 50f);
		Hit(earth, Element.Fire, 50f);
		Assert.True(health.Dead);
		Assert.Equal(1, died);
		Assert.Equal(3, damaged);
		Assert.True(earth.GetComponent<Krinkle>().OnFire);
		Assert.Equal(15, GameManager.Score);
		Transform head = earth.transform.Find("Model/Head");
		Assert.Contains(Object.FindObjectsOfType<FXEmitterFollowToTime>(), f => f.target == head.gameObject);

		// The death clip ends, the body dissolves, then it is removed.
		Run(1.9f);
		Assert.InRange(skin.material.GetFloat("_DissolveLerp"), 0.01f, 0.99f);
		Assert.True(earth.activeInHierarchy);
		Run(1f);
		Assert.True(Gone(earth));
	}

	[Fact]
	public void KrinklesAreLaunchedKnockedBackTossedRaisedAndWalkTheirWays()
	{
		LevelManager level = Play(0);
		GameObject launched = Spawn("Normal", new Vector3(-6f, 4f, -10f));
		GameObject pushed = Spawn("Normal", new Vector3(-3f, 0f, 0f));
		GameObject tossed = Spawn("Normal", new Vector3(3f, 0f, 0f));
		GameObject crazy = Spawn("Air", new Vector3(0f, 0f, -20f));
		GameObject raised = Spawn("MiniUndead", new Vector3(6f, 0f, 0f));
		GameObject barrel = level.CurrentWave.SpawnBarrel("", -6f, 0f);

		// Launch: no motor in the air; on the ground the walk takes over.
		Assert.False(launched.GetComponent<MovementMotor>().enabled);
		Assert.True(Behaviour<RaiseMoveController>(raised).enabled);
		Assert.True(raised.GetComponent<Health>().Invincible);
		Run(0.5f);
		Assert.False(raised.GetComponent<Health>().Invincible);
		Assert.True(Behaviour<BasicMoveController>(raised).enabled);
		Assert.True(Behaviour<RollMoveController>(barrel).enabled);
		Run(1f);
		Assert.True(launched.GetComponent<MovementMotor>().enabled);
		Assert.True(Behaviour<BasicMoveController>(launched).enabled);

		// Knockback: wind pushes it back, then it walks on.
		float z = Z(pushed);
		Hit(pushed, Element.Air, 1f);
		Assert.True(Behaviour<KnockbackMoveController>(pushed).enabled);
		Run(0.5f);
		Assert.True(Z(pushed) < z);
		Run(1.5f);
		Assert.True(Behaviour<BasicMoveController>(pushed).enabled);
		z = Z(pushed);
		Run(0.5f);
		Assert.True(Z(pushed) > z);

		// Tornado: thrown up with the motor off; it lands and walks again.
		KrinkleAI ai = tossed.GetComponentInChildren<KrinkleAI>();
		ai.TornadoHit();
		Assert.True(ai.OnTornado);
		Run(0.4f);
		Assert.True(tossed.transform.position.y > 0.5f);
		Assert.False(tossed.GetComponent<MovementMotor>().enabled);
		Run(2f);
		Assert.False(ai.OnTornado);
		Assert.True(tossed.GetComponent<MovementMotor>().enabled);
		Assert.Equal(0f, tossed.transform.position.y, 2);

		// The crazy walk zigzags; the barrel rolls on.
		List<float> xs = new List<float>();
		for (int i = 0; i < 40; i++) { Run(0.2f); xs.Add(crazy.transform.position.x); }
		Assert.Contains(xs.Zip(xs.Skip(1), (a, b) => b - a), d => d > 0.1f);
		Assert.Contains(xs.Zip(xs.Skip(1), (a, b) => b - a), d => d < -0.1f);
		Assert.True(Z(barrel) > 5f);
	}

	[Fact]
	public void AKrinkleDrawnByElementsGoesToTheNearestAreaAheadAndWalksOnPastIt()
	{
		Play(0);
		GameObject prefab = Stage.Krinkles["Normal"];
		KrinkleAI brain = prefab.transform.Find("AI").GetComponent<KrinkleAI>();
		brain.AttractByFire = brain.AttractByEarth = true;
		brain.behaviourOnFireAttraction = Builder.Behaviour<BasicElementalNearestTargetMoveToController>(brain.gameObject, "Drawn", b => b.motor = prefab.GetComponent<MovementMotor>());
		GameObject k = Spawn("Normal", Vector3.zero);
		KrinkleAI ai = k.GetComponentInChildren<KrinkleAI>();
		Run(1f);

		// Drawn by fire and earth: the earth decides; leaving the last fire area keeps it drawn.
		Transform fire = new GameObject("Fire").transform, earth = new GameObject("Earth").transform;
		fire.position = k.transform.position + new Vector3(4f, 0f, 8f);
		earth.position = k.transform.position + new Vector3(-4f, 0f, 8f);
		ai.EnterElementalArea(fire, Element.Fire);
		ai.EnterElementalArea(earth, Element.Earth);
		ai.ExitElementalArea(fire, Element.Fire);
		Run(0.5f);
		Assert.True(ai.behaviourOnFireAttraction.enabled);
		Assert.True(k.transform.position.x < -0.2f);

		// Knocked back inside the earth area, which then goes: the knockback plays out, then the walk.
		Hit(k, Element.Air, 1f);
		ai.ExitElementalArea(earth, Element.Earth);
		Assert.True(Behaviour<KnockbackMoveController>(k).enabled);
		Run(1.5f);
		Assert.True(Behaviour<BasicMoveController>(k).enabled);

		// A fire area chased, then left behind: it walks straight on.
		fire.position = k.transform.position + new Vector3(2f, 0f, 3f);
		ai.EnterElementalArea(fire, Element.Fire);
		Run(0.3f);
		Assert.True(k.GetComponent<MovementMotor>().movementDirection.x > 0.1f);
		fire.position = k.transform.position + new Vector3(0f, 0f, -2f);
		Run(0.1f);
		Assert.False(ai.behaviourOnFireAttraction.enabled);
		Assert.True(Behaviour<BasicMoveController>(k).enabled);
		Assert.Equal(Vector3.forward, k.GetComponent<MovementMotor>().movementDirection);
	}

	[Fact]
	public void SpecialKrinklesTeleportBurrowBreakAndExplode()
	{
		LevelManager level = Play(0);
		Resources.Register("PickUps/Food", Builder.Prefab("FoodPickUp"));
		GameObject blink = Spawn("Blink", new Vector3(-4f, 0f, -20f));
		GameObject digger = Spawn("Underground", new Vector3(4f, 0f, 2f));
		GameObject barrier = Spawn("Barrier", new Vector3(-6f, 0f, -5f));
		GameObject bomb = Spawn("Bomb", new Vector3(6f, 0f, -20f));
		GameObject full = level.CurrentWave.SpawnBarrel("Food", 0f, -10f);
		GameObject nearCastle = level.CurrentWave.SpawnBarrel("Food", 2f, 27f);
		Assert.Contains(Object.FindObjectsOfType<FXEmitterFollowToDeath>(), f => f.target == bomb.transform.Find("Model/Head").gameObject);

		// Blink: after its countdown it plays its teleport and jumps ahead.
		float jump = 0f;
		for (int i = 0; i < 120 && jump < 2f; i++) { float z = Z(blink); Run(Dt); jump = Z(blink) - z; }
		Assert.InRange(jump, 2f, 3.1f);
		Assert.True(blink.transform.Find("Model/TeleportParticle").gameObject.activeSelf);

		// Underground: four steps near the castle, it buries, drills and comes up leaving a hole.
		UndergroundAI digging = digger.GetComponentInChildren<UndergroundAI>();
		bool buried = false;
		while (SpawnerWholeFromUnderground.CountTotalReadyWholes() == 0 && Time.time < 6f)
		{
			Run(Dt);
			buried |= digging.behaviourOnUnderground.enabled;
		}
		Assert.True(buried);
		Assert.True(digging.behaviourOnWalk.enabled);
		SpawnerWholeFromUnderground hole = Object.FindObjectOfType<SpawnerWholeFromUnderground>();
		// The next squad (the pair at 6 s) sends one member up through it.
		while (level.CurrentWave.SpawnedKrinkles.Count < 3) Run(Dt);
		Assert.Contains(level.CurrentWave.SpawnedKrinkles, k => Mathf.Abs(Z(k) - hole.transform.position.z) < 0.5f);
		Assert.Equal(0, SpawnerWholeFromUnderground.CountTotalReadyWholes());

		// Barrier: hits crack it, then break it; dead, it is removed.
		Hit(barrier, Element.Energy, 12f);
		Assert.True(barrier.transform.Find("Model/Cracked").GetComponent<Renderer>().enabled);
		Hit(barrier, Element.Energy, 10f);
		Assert.True(barrier.transform.Find("Model/Broken").GetComponent<Renderer>().enabled);
		Hit(barrier, Element.Energy, 10f);
		Run(1f);
		Assert.True(Gone(barrier));

		// Barrels: broken, one drops what it carries and dissolves; one reaching the castle explodes.
		Assert.True(Gone(nearCastle));
		Assert.Equal(60f, GameManager.Castle.Life);
		Vector3 at = full.transform.position;
		Hit(full, Element.Energy, 20f);
		GameObject food = Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "FoodPickUp(Clone)").gameObject;
		Assert.Equal(at, food.transform.position);
		Run(3f);
		Assert.True(Gone(full));
	}

	[Fact]
	public void TheHudShowsTheCastleTheComboAndTheScore()
	{
		Play(0);
		UIManager.ChangeToScreen("HUD");
		UIHudNew hud = Stage.Huds.Single(h => h.name == "HUD");
		Assert.True(hud.gameObject.activeSelf);
		Assert.True(hud.IsOpen);
		Assert.False(Stage.Huds.Single(h => h.name == "HUD_K").gameObject.activeSelf);

		// The castle bar jumps down; its second layer trails behind.
		GameManager.Castle.TakeDamage(new Damage(Element.None, 30f, true), false, 0f);
		Assert.Equal(0.5f, hud.castleHealth.mainHealth.fillAmount);
		Run(0.5f);
		Assert.InRange(hud.castleHealth.secondLayerHealth.fillAmount, 0.7f, 0.8f);
		Run(1f);
		Assert.InRange(hud.castleHealth.secondLayerHealth.fillAmount, 0.45f, 0.5f);

		// Two kills in a row: the x2 shows, the score counts up, and the combo's bonus is added.
		Hit(Spawn("Normal", new Vector3(0f, 0f, 0f)), Element.Energy, 50f);
		Run(0.5f);
		Hit(Spawn("Normal", new Vector3(2f, 0f, 0f)), Element.Energy, 50f);
		Assert.True(hud.combo.multipliers[0].activeSelf);
		Assert.False(hud.combo.multipliers[1].activeSelf);
		UILabel score = hud.score.labels[0];
		Run(0.5f);
		int counted = int.Parse(score.text.Trim());
		Assert.InRange(counted, 11, 19);
		// The combo ends 1.5 s after the last kill: its x2 shrinks away, its bonus counts on the score.
		Run(1.5f);
		Assert.Equal(40, GameManager.Score);
		Run(0.2f);
		Assert.Equal(Vector3.zero, hud.combo.multipliers[0].transform.localScale);
		Assert.Equal("20", hud.combo.score.labels[0].text.Trim());
		Run(0.8f);
		Assert.Equal("40", score.text.Trim());
		Assert.Equal("", hud.combo.score.labels[0].text);
	}

	[Fact]
	public void TheStageLooksItsOwnAndWaterKrinklesSplash()
	{
		Play(0);
		Run(0.1f);
		Assert.Equal("CastleLightmap", LightmapSettings.lightmaps.Single().lightmapFar.name);
		Assert.Equal("CastleKrinkleLightmap", SetupKrinkleMaterial.Instance.Current.name);
		Assert.Equal("CastleCastleLightmap", Stage.WaterMaterial.GetTexture("_LightmapTexture").name);
		// The material sets start on the sixth; the button cycles on round to the first.
		Assert.Equal("Castle look 6 lightmap", Stage.CastleMaterial.GetTexture("_LightmapTexture").name);
		GameObject button = Object.FindObjectOfType<UIButtonMessage>().gameObject;
		button.SendMessage("OnClick");
		Assert.Equal("Castle look 1 lightmap", Stage.CastleMaterial.GetTexture("_LightmapTexture").name);
		Assert.Equal("Castle look 1 krinkle", Stage.KrinkleMaterial.mainTexture.name);
		Assert.Contains(Object.FindObjectsOfType<UILabel>(), l => l.name == "Title2" && l.text == "Castle look 1");

		// Each step of a water krinkle's walk splashes at its pelvis; the splash plays out.
		GameObject water = Spawn("Water", new Vector3(0f, 0f, 0f));
		Run(1f);
		FXEmitterToEmissionEnd splash = Object.FindObjectsOfType<FXEmitterToEmissionEnd>().First(f => f.name == "WaterWalk(Clone)");
		Assert.Equal(0f, splash.transform.position.x);
		Run(1.1f);
		Assert.True(Gone(splash));
	}

	[Fact]
	public void AFullyGrownElementalHitsTheCastleDouble()
	{
		Play(0);
		GameObject grown = Spawn("Fire", new Vector3(-4f, 0f, 26f));
		GameObject small = Spawn("Fire", new Vector3(4f, 0f, 26f));
		for (int i = 0; i < 3; i++) Hit(grown, Element.Fire, 5f);
		Hit(small, Element.Fire, 5f);
		Assert.Equal(3, grown.GetComponent<OnDamageGrow>().currentGrowSize);
		Run(4f);
		Assert.True(Gone(grown) && Gone(small));
		Assert.Equal(30f, GameManager.Castle.Life);
	}

	[Fact]
	public void StartingAgainClearsTheStageAndGivesNoPointsForTheRemoved()
	{
		LevelManager level = Play(0);
		Run(7f);
		List<GameObject> before = level.CurrentWave.SpawnedKrinkles.ToList();
		Assert.Equal(3, before.Count);
		GameManager.Castle.TakeDamage(new Damage(Element.None, 10f, true), false, 0f);
		GameCycle.InitGame();
		Run(0.1f);
		Assert.All(before, k => Assert.True(Gone(k)));
		Assert.Equal(0, GameManager.Score);
		Assert.Equal(60f, GameManager.Castle.Life);
		Assert.Equal(2, level.Waves.Count);
		Assert.Empty(level.CurrentWave.SpawnedKrinkles);
		Run(1f);
		Assert.Single(level.CurrentWave.SpawnedKrinkles);
	}

	[Fact]
	public void StageDataNamesGroupsFormationsTheirFillingsAndRepetitions()
	{
		LevelManager level = Play(1);
		Assert.Equal(3, level.Waves.Count);
		Squad arrow = level.Waves[1].GetComponentsInChildren<Squad>(true)[0];
		Assert.Equal(5, arrow.spots.Select(s => s.position).Distinct().Count());
		Squad mixed = level.Waves[2].GetComponentsInChildren<Squad>(true)[0];
		Assert.All(mixed.spots, s => Assert.Contains(s.krinkle, new[] { "Normal", "Fire" }));
		Assert.Contains(mixed.spots, s => s.krinkle == "Fire");

		// A triangle filled by lines: its rows take the squad's two krinkles in turn.
		level.PrepareStage(4);
		Squad lines = level.Waves[1].GetComponentsInChildren<Squad>(true)[0];
		Assert.Equal(6, lines.spots.Count);
		List<string> rows = lines.spots.GroupBy(s => s.position.z).OrderByDescending(g => g.Key).Select(g => Assert.Single(g.Select(s => s.krinkle).Distinct())).ToList();
		Assert.Equal(new[] { "Normal", "Fire", "Normal" }, rows);

		// A repetition: two triangles of three, the second the first moved across.
		level.PrepareStage(8);
		Squad twice = level.Waves[1].GetComponentsInChildren<Squad>(true)[1];
		Vector3[] spots = twice.spots.Select(s => s.position).ToArray();
		Assert.Equal(6, spots.Length);
		Vector3 shift = spots[3] - spots[0];
		Assert.True(shift.x > 0 && shift.z == 0);
		for (int i = 0; i < 3; i++) Assert.Equal(spots[i] + shift, spots[i + 3]);

		// Decimal points read the same on a device whose locale writes decimal commas.
		CultureInfo before = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<Squad pattern=\"Custom\" spawnTime=\"2.5\"><Krinkles><Krinkle>Normal</Krinkle></Krinkles><Positions><Position><x>-1.5</x><y>0.5</y></Position></Positions></Squad>");
		CultureInfo.CurrentCulture = comma;
		Squad.Resource read;
		try { read = Squad.Resource.LoadSquadFromXml(doc.DocumentElement); } finally { CultureInfo.CurrentCulture = before; }
		Assert.Equal(2.5f, read.SpawnTime);
		Assert.Equal(new Vector2(-1.5f, 0.5f), Assert.Single(read.Positions));
	}
}
