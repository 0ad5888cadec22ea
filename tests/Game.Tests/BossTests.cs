using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests : EngineTest {

	Castle castle;

	/// <summary>
	/// The start scene as the host builds it (managers, input, UI, the stage and boss parts), the
	/// HUD open; Play then loads the stage's scene and starts the game. With spells, the player's
	/// spells too, all unlocked.
	/// </summary>
	static void Arena(bool spells = false) {
		Title.BuildManagers();
		Scenes.Ui.GetComponent<UIManager>().firstScreen = "";
		if (spells) SpellBook.Build();
		Stage.Build();
		if (spells) {
			SpellBook.BuildHud();
			SaveGameVita.Instance.saveDataVita.data.gameProgression.stage[58].starsCount = 1;
		}
		Bosses.Build();
		Scenes.Ui.gameObject.SetActive(true);
		UIManager.ChangeToScreen("HUD");
		Engine.Step(Dt);
	}

	void Play(int stage) {
		Begin(stage);
		castle = GameManager.Castle;
	}

	static T Prefab<T>(GameObject boss) where T : Component { return boss.transform.Find("AI").GetComponent<T>(); }

	static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	static int Count<T>() where T : Object { return Object.FindObjectsOfType<T>().Length; }

	/// <summary>A player's gust of wind (tagged "Wind") blowing toward the spawn side from z.</summary>
	static GameObject Gust(float z) {
		GameObject go = new GameObject("Gust");
		go.SetActive(false);
		go.tag = "Wind";
		go.transform.position = new Vector3(0, 0, z);
		go.transform.rotation = Quaternion.Euler(0, 180, 0);
		go.AddComponent<Rigidbody>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(20, 3, 1);
		go.AddComponent<WindMoveAheadAndDestroy>();
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void KingAttacksByChanceOnTheClockShowsHisWeaknessAndIsUnbalancedKnockedBackAndStunned() {
		Arena();
		Prefab<KingAI>(Bosses.King).timeRanges.ForEach(r => r.rainChance = 0);
		Play(59);
		Run(5);
		KingAI king = Live<KingAI>();
		Assert.Contains("[King] attack: spit krinkles", Log.ToString());
		// A hit during the spit does not cut it short: when it ends he walks on.
		king.health.TakeDamage(new Damage(Element.None, 1, true));
		Run(1);
		Assert.True(king.behaviourOnWalk.enabled);
		Assert.Equal(2, Object.FindObjectsOfType<Krinkle>().Count(k => k.name.StartsWith("Normal")));

		// The crown shows the current weakness; a hit of that element breaks the gem.
		Transform crown = king.transform.parent.Find("AI/Crown");
		string jewel = "c_king_crown_jewel_" + king.CurrentWeakness.ToString().ToLower();
		Assert.Equal(new[] { jewel }, crown.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		king.health.TakeDamage(new Damage(king.CurrentWeakness, 10, true));
		Assert.True(king.gemBroken.gameObject.activeSelf);

		// Spike unbalances him (once the stun clock allows), wind then knocks him back (the
		// achievement), enough damage stuns him.
		Run(4);
		king.health.TakeDamage(new Damage(Element.Spike, 10, true));
		Assert.True(king.IsUnbalance && king.behaviourUnbalance.enabled);
		king.health.TakeDamage(new Damage(Element.Air, 10, true));
		Assert.True(king.IsKnockedback && king.behaviourBossKnockback.enabled);
		Run(4);
		Assert.Contains("Achievement earned: tornado_against_tornado_king", Log.ToString());
		Assert.False(king.IsKnockedback || king.IsUnbalance);
		Run(5);
		king.health.TakeDamage(new Damage(Element.Fire, 60, true));
		Assert.True(king.IsKnockedback && king.behaviourStun.enabled);
		Assert.Contains("[King] stunned", Log.ToString());

		// Attacks by their chances (rain has none), while the clock runs down.
		float bar = UIKingTimer.Instance.timerBar.fillAmount;
		Run(20);
		Assert.True(UIKingTimer.Instance.timerBar.fillAmount < bar);
		foreach (string attack in new[] { "quake", "wind", "spit krinkles, then wind" })
			Assert.Contains("[King] attack: " + attack + "\n", Log.ToString().Replace("\r", ""));
		Assert.DoesNotContain("[King] attack: rain", Log.ToString());

		// Time over: he falls, the stage is won and he attacks no more.
		Assert.True(Until(() => king.health.Dead, 20));
		Assert.Equal(0f, UIKingTimer.Instance.timerBar.fillAmount);
		Assert.True(UIKingTimer.Instance.timeOverObject.activeSelf);
		Assert.Contains("[LevelManager] Stage 60 won", Log.ToString());
		int attacks = Log.ToString().Split("[King] attack").Length;
		Run(6);
		Assert.Equal(attacks, Log.ToString().Split("[King] attack").Length);
	}

	[Fact]
	public void SeatedKingSitsInTheForestCallsHazardsOnHisLoopAndGoesWithTheGame() {
		Arena();
		// A forest stage: its first wave brings barriers (for his wind to aim at).
		// The map loads the forest scene and the stage card unloads the last game: he sits once the stage starts.
		LevelParameter.LevelToLoad = 41;
		Application.LoadLevelAdditive(Title.SceneOf(41));
		Assert.Equal(0, Count<KingSittingAI>());
		GameCycle.UnloadGame();
		GameCycle.InitGame();
		castle = GameManager.Castle;
		KingSittingAI king = Assert.Single(Object.FindObjectsOfType<KingSittingAI>());
		Assert.Contains("Stage behavior Forest selected.", Log.ToString());

		Run(30);
		foreach (string attack in new[] { "quake", "rain", "wind" })
			Assert.Contains("[Seated King] attack: " + attack, Log.ToString());
		Assert.True(castle.Life < castle.MaxLife);
		Assert.NotNull(Named("SwampWater(Clone)"));

		GameCycle.FinishGame();
		Assert.True(king.GetComponentInChildren<Animation>().IsPlaying(GameManager.StageVictory ? "idleBad" : "idleGood"));
		GameCycle.UnloadGame();
		Engine.Step(Dt);
		Assert.True(Gone(king.gameObject));
		Assert.Equal(0, Count<KingEarthquakeUnity>());
	}

	[Fact]
	public void RobotShieldsBombsGetsItsBombBackByTheWindOverheatsAndShowsItsHealth() {
		Arena();
		Play(19);
		Run(5);
		RobotAI robot = Live<RobotAI>();
		Assert.Contains("[Robot] attack: shield", Log.ToString());
		Assert.True(robot.behaviourShield.IsShieldActive && robot.health.Invincible);
		robot.health.TakeDamage(new Damage(Element.Fire, 30, true));
		Assert.Equal(300f, robot.health.Life);

		// A bomb rolls at the castle; a gust sends it back into the robot.
		Assert.True(Until(() => Count<RobotBomb>() > 0, 15));
		RobotBomb bomb = Live<RobotBomb>();
		Run(1);
		Gust(bomb.transform.position.z + 2);
		Assert.True(Until(() => Gone(bomb), 3));
		Assert.Contains("Achievement earned: mecha_bomb_back_by_tornado", Log.ToString());
		Assert.Contains("[Robot] knocked back", Log.ToString());
		Assert.Equal(260f, robot.health.Life);
		Assert.False(robot.behaviourShield.IsShieldActive);

		// Out of the knockback, two quick heavy hits overheat it; the bar follows its life.
		Assert.True(Until(() => !robot.behaviourBossKnockback.enabled, 6));
		robot.health.TakeDamage(new Damage(Element.Fire, 30, true));
		Run(0.5f);
		robot.health.TakeDamage(new Damage(Element.Fire, 25, true));
		Assert.True(robot.behaviourOverheat.enabled);
		Assert.Contains("[Robot] overheated", Log.ToString());
		Run(2);
		Assert.Equal(205f / 300f, UIRobotHeath.Instance.mainHealth.fillAmount, 3);
		Assert.True(UIRobotHeath.Instance.secondLayerHealth.fillAmount < 1f);

		// The stage lost, it attacks no more.
		castle.TakeDamage(new Damage(Element.None, 1000, true), false, 0);
		int attacks = Log.ToString().Split("[Robot] attack").Length;
		Run(10);
		Assert.Equal(attacks, Log.ToString().Split("[Robot] attack").Length);
	}

	[Fact]
	public void UndeadSpitsAcidRaisesMinionsInItsMistSwallowsKrinklesAndIsKnockedBack() {
		Arena();
		Play(39);
		Run(5);
		UndeadAI undead = Live<UndeadAI>();
		Transform body = undead.transform.parent;
		Assert.Contains("[Undead] attack: mist", Log.ToString());
		Run(2);
		Assert.Equal(2, Count<MiniUndeadAI>());

		// In front of its mouth: a krinkle to swallow (life back) and a burning one (upsets it).
		undead.health.TakeDamage(new Damage(Element.Fire, 100, true));
		Assert.Equal(0.75f, UIUndeadHeath.Instance.mainHealth.fillAmount);
		foreach (bool burning in new[] { false, true }) {
			GameObject k = Object.Instantiate(Stage.Krinkles["Normal"], body.position + new Vector3(burning ? 1 : -1, 0, 5), Quaternion.identity);
			k.GetComponent<MovementMotor>().speed = 0;
			if (burning) k.GetComponent<Krinkle>().type = Krinkle.EnumType.Fire;
		}
		Assert.True(Until(() => Log.ToString().Contains("[Undead] attack: swallow"), 30));
		float z = body.position.z;
		Assert.True(Until(() => Log.ToString().Contains("[Undead] knocked back"), 4));
		Assert.Equal(0, Object.FindObjectsOfType<Krinkle>().Count(k => k.name.StartsWith("Normal")));
		Assert.True(undead.health.Life > 300);
		Assert.Equal(undead.health.Life / 400, UIUndeadHeath.Instance.secondLayerHealth.fillAmount);
		Run(1.5f);
		Assert.True(body.position.z < z);
		Assert.True(Until(() => !undead.IsKnockedback, 5));

		// Acid spit on the castle.
		Assert.True(Until(() => castle.Life < castle.MaxLife, 30));
		Assert.Contains("[Undead] attack: acid spit", Log.ToString());
	}

	/// <summary>A hit of wind (an Air attack) at a point, for a frame.</summary>
	static void WindHit(Vector3 at) {
		GameObject go = new GameObject("Air");
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<Attack>().damage = new Damage(Element.Air, 0, true);
		Engine.Step(Dt);
		Object.Destroy(go);
		Engine.Step(Dt);
	}

	[Fact]
	public void TheUndeadsMistRaisesNoMinionBeforeItIsCastAndANewMistTakesItsOwnWindHits() {
		Arena();
		// Minion waves quicker than the mist is cast.
		Prefab<UndeadAI>(Stage.Krinkles["Undead"]).lifeRanges.ForEach(r => r.mistMinionsSpawnRate = 0.3f);
		Play(39);
		Run(4.1f);
		UndeadAI undead = Live<UndeadAI>();
		MistController mist = undead.behaviourMist.mistController;
		Assert.True(mist.enabled);
		Run(0.3f);
		Assert.Null(Named("UndeadMist(Clone)"));
		Assert.Equal(0, Count<MiniUndeadAI>());
		undead.CurrentParameters.mistMinionsSpawnRate = 4;
		Run(2);
		Assert.NotNull(Named("UndeadMist(Clone)"));
		Assert.True(Count<MiniUndeadAI>() > 0);

		// Three hits of wind break it; the next mist takes three again.
		for (int i = 0; i < 3; i++) WindHit(mist.transform.position);
		Assert.False(mist.enabled);
		undead.CastMist();
		Run(2);
		WindHit(mist.transform.position);
		Assert.True(mist.enabled);
		Assert.NotNull(Named("UndeadMist(Clone)"));
	}

	[Fact]
	public void AGustOfWindPushesNoBoss() {
		Arena(true);
		Play(39);
		Run(5);
		Transform body = Live<UndeadAI>().transform.parent;
		float z = body.position.z;
		SkillManager.WaveOfAir.Cast(body.position + Vector3.forward * 3, body.position + Vector3.forward * 6);
		Run(1.5f);
		Assert.True(body.position.z >= z);
	}

	[Fact]
	public void TheCrownShowsTheKingsFirstWeaknessWhateverJewelItIsBuiltWith() {
		Arena();
		Transform crown = Bosses.King.transform.Find("AI/Crown");
		crown.Find("c_king_crown_jewel_fire").gameObject.SetActive(false);
		crown.Find("c_king_crown_jewel_water").gameObject.SetActive(true);
		// With this seed his first weakness is fire.
		UnityEngine.Random.seed = 20;
		Play(59);
		Assert.True(Until(() => Live<KingAI>() != null, 5));
		Engine.Step(Dt);
		KingAI king = Live<KingAI>();
		Assert.Equal(Element.Fire, king.CurrentWeakness);
		crown = king.transform.parent.Find("AI/Crown");
		Assert.Equal(new[] { "c_king_crown_jewel_fire" }, crown.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
	}

	[Fact]
	public void PresentationBlocksInputThenTheFallenBossAndItsMinionsAreRemoved() {
		Arena(true);
		CameraAnimation camera = CameraAnimation.Instance;
		camera.presentationSpeed = 2;
		SmartInputControllerPanZoom pan = Live<SmartInputControllerPanZoom>();
		float speed = 0;
		Action<float> presented = s => speed = s;
		CameraAnimation.OnBossPresentation += presented;
		int presses = 0;
		RaltazoInput.Instance.OnButtonPress += b => presses++;
		try {
			Play(59);
			Input.SetKey(KeyCode.D, true);
			Run(1);
			KingAI king = Live<KingAI>();
			Animation clips = king.transform.parent.GetComponentInChildren<Animation>();
			Assert.True(RaltazoInput.Instance.OnBossPresentation && !pan.enabled);
			Assert.Equal(2f, speed);
			Assert.True(clips.IsPlaying("presentation") && clips["presentation"].speed == 2f);
			Assert.Equal(0, presses);
			Assert.Equal(0, Count<KrinkleAI>());
			RaltazoGestures.Tap(0, new Vector2(480, 272));
			Assert.DoesNotContain("Cast Energy", Log.ToString());

			Run(1.5f);
			Assert.False(RaltazoInput.Instance.OnBossPresentation);
			Assert.True(pan.enabled);
			Assert.Equal(1, presses);
			Run(2);
			Assert.Equal(2, Count<KrinkleAI>());

			// Beaten: the wave (and stage) ends, the crown falls, the minions go, then the body.
			king.health.TakeDamage(new Damage(Element.Fire, 5000, true));
			Assert.Contains("[LevelManager] Stage 60 won", Log.ToString());
			Assert.True(king.transform.parent.Find("AI/FallingCrown").gameObject.activeSelf);
			Run(1);
			Assert.Equal(0, Count<KrinkleAI>());
			Assert.NotNull(Live<KingAI>());
			Run(1.5f);
			Assert.Null(Live<KingAI>());
			Assert.Empty(GameManager.LevelManager.CurrentWave.SpawnedKrinkles);
		} finally {
			CameraAnimation.OnBossPresentation -= presented;
		}
	}

	[Fact]
	public void MudThenWindKnockTheKingBackIceBreaksOnHimTornadoesLaunchKrinklesThunderRunsThroughSwampWater() {
		Arena(true);
		Prefab<KingAI>(Bosses.King).timeRanges.ForEach(r => r.quakeChance = r.rainChance = r.windChance = r.spitKrikleWindChance = 0);
		Play(59);
		Run(10);
		KingAI king = Live<KingAI>();
		Transform body = king.transform.parent;
		Vector3 at = body.position;

		// The mud strip stings him (unbalanced), the wind knocks him back: his clip's push alone moves him.
		SkillManager.Mud.Cast(at + Vector3.right * 3, at + Vector3.left * 3);
		Run(0.1f);
		Assert.True(king.IsUnbalance);
		SkillManager.WaveOfAir.Cast(at + Vector3.forward * 3, at + Vector3.forward * 6);
		Assert.True(Until(() => king.IsKnockedback, 1));
		Run(1);
		Assert.True(body.position.z < at.z - 1);
		Assert.True(Until(() => Log.ToString().Contains("Achievement earned: tornado_against_tornado_king"), 3));

		// An ice crown in his path breaks.
		SkillManager.CrownOfIce.Cast(body.position + Vector3.forward * 2);
		Run(0.1f);
		Assert.Contains("IceCrown(Clone) breaks", Log.ToString());

		// His tornado launches a krinkle in its way.
		GameObject tornado = Prefab<KingAI>(Bosses.King).behaviourWind.GetComponent<WindController>().tornado;
		Object.Instantiate(Stage.Krinkles["Normal"], new Vector3(0, 0, -10), Quaternion.identity).GetComponent<MovementMotor>().speed = 0;
		Object.Instantiate(tornado, new Vector3(0, 0, -14), Quaternion.identity);
		Assert.True(Until(() => Log.ToString().Contains("Normal(Clone) launched by a tornado"), 3));

		// Thunder runs through the swamp water to a krinkle standing in it.
		Environment.CastRain(1);
		GameObject pool = Named("SwampWater(Clone)");
		Object.Instantiate(Stage.Krinkles["Normal"], pool.transform.position, Quaternion.identity).GetComponent<MovementMotor>().speed = 0;
		Run(0.1f);
		SkillManager.Thunder.Cast(Vector3.zero);
		Run(0.1f);
		Assert.Contains("Normal(Clone) takes 30 Thunder damage", Log.ToString());
	}

	[Fact]
	public void TheKingSpitsNoneOrMoreThanFitApartAndAStingBeforeHisComboWindHoldsHim() {
		Arena();
		// Nothing to spit, and spit then wind is his only attack.
		Prefab<KingAI>(Bosses.King).timeRanges.ForEach(r => {
			r.quakeChance = r.rainChance = r.windChance = r.spitKrikleChance = r.type_1_amount = 0;
			r.spitKrikleWindMinCastTime = r.stunMinTime = 0;
		});
		Play(59);
		Run(5);
		KingAI king = Live<KingAI>();
		Assert.Contains("[King] attack: spit krinkles", Log.ToString());
		Run(1);
		Assert.Equal(0, Count<KrinkleAI>());

		// A sting between the spit and the wind of his combo: the wind is dropped, he stays unbalanced.
		Assert.True(Until(() => Log.ToString().Contains("[King] attack: spit krinkles, then wind"), 6));
		king.health.TakeDamage(new Damage(Element.Spike, 1, true));
		Run(2.5f);
		Assert.True(king.IsUnbalance && king.behaviourUnbalance.enabled);
		Assert.DoesNotContain("[King] attack: wind", Log.ToString());

		// More minions than fit apart around his mouth: all are spat.
		king.CurrentParameters.type_1_amount = 20;
		king.behaviourSpitKlikles.enabled = true;
		Run(1);
		Assert.Equal(20, Count<KrinkleAI>());
	}

	static int Copies(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }

	[Fact]
	public void HazardsQuakeWithRumbleRainWindAgainstAGustAndUnbalance() {
		Arena();
		// The King only spits here: the quake below is the one asked of him.
		Prefab<KingAI>(Bosses.King).timeRanges.ForEach(r => r.quakeChance = r.rainChance = r.windChance = r.spitKrikleWindChance = 0);
		Play(59);
		Vector3 view = Scenes.Camera.transform.position;

		Environment.CastEarthquake(4);
		Assert.True(Vibration.IsOn);
		Assert.Equal(0.6f, Vibration.Strength);
		Assert.Equal(4, Copies("Leaves(Clone)"));
		Engine.Step(Dt);
		Assert.NotEqual(view, Scenes.Camera.transform.position);
		Run(2);
		Assert.False(Vibration.IsOn);
		Assert.Equal(view, Scenes.Camera.transform.position);

		// The King's quake waves rumble the pad until the last one is gone (on the castle).
		Live<KingAI>().behaviourQuake.enabled = true;
		Run(1);
		Assert.Equal(3, Count<KingEarthquakeUnity>());
		Assert.True(Vibration.IsOn && Vibration.Strength == 0.1f);
		Assert.True(Until(() => Count<KingEarthquakeUnity>() == 0, 15));
		Assert.False(Vibration.IsOn);
		Assert.Equal(castle.MaxLife - 6, castle.Life);

		Environment.CastRain(3);
		Assert.Equal(3, Copies("SwampWater(Clone)"));
		Assert.Equal(1, Copies("Rain(Clone)"));
		Environment.CastTornado();
		Assert.Equal(1, Copies("Wind(Clone)"));

		// A tornado and a gust of wind stop each other.
		GameObject tornado = Object.Instantiate(Prefab<KingAI>(Bosses.King).behaviourWind.GetComponent<WindController>().tornado, new Vector3(0, 0, -10), Quaternion.identity);
		GameObject gust = Gust(0);
		Assert.True(Until(() => Gone(tornado), 3));
		Assert.True(Gone(gust));

		// A sting (Spike) unbalances the King: he totters, hurt, for a while, then walks on.
		KingAI king = Live<KingAI>();
		ParticleSystem hurt = king.transform.parent.Find("AI/Injury").GetComponent<ParticleSystem>();
		king.health.TakeDamage(new Damage(Element.Spike, 1, true));
		Assert.True(king.IsUnbalance && king.behaviourUnbalance.enabled && hurt.enableEmission);
		Run(3.1f);
		Assert.False(king.IsUnbalance || hurt.enableEmission);
		Assert.True(king.behaviourOnWalk.enabled);

		GameCycle.UnloadGame();
		Engine.Step(Dt);
		Assert.Equal(0, Copies("SwampWater(Clone)") + Copies("Leaves(Clone)"));
	}

	/// <summary>Unbalances the King (Spike), then knocks him back (wind) until he is up again.</summary>
	static void KnockBackTheKing() {
		KingAI king = Live<KingAI>();
		king.health.TakeDamage(new Damage(Element.Spike, 1, true));
		king.health.TakeDamage(new Damage(Element.Air, 1, true));
		Assert.True(king.IsKnockedback);
		Assert.True(Until(() => !king.IsKnockedback, 5));
	}

	[Fact]
	public void AchievementsAreEarnedOnceAndKeptBesideTheSave() {
		Arena();
		Play(59);
		Run(10);
		KnockBackTheKing();
		Run(6);
		KnockBackTheKing();
		string record = Path.Combine(Path.GetDirectoryName(SaveFile), "achievements.txt");
		Assert.Single(Log.ToString().Split('\n'), l => l.StartsWith("Achievement earned: tornado_against_tornado_king"));
		Assert.Equal(new[] { "tornado_against_tornado_king" }, File.ReadAllLines(record));

		// Another session with the same save: the trophy is already there.
		NextSession();
		Arena();
		Play(59);
		Run(10);
		KnockBackTheKing();
		Assert.Single(Log.ToString().Split('\n'), l => l.StartsWith("Achievement earned: tornado_against_tornado_king"));
		Assert.Equal(new[] { "tornado_against_tornado_king" }, File.ReadAllLines(record));
	}

	[Fact]
	public void AttacksArePickedInProportionToTheirChances() {
		Arena();
		KingSittingAI.Parameters p = Bosses.SeatedKing.GetComponent<KingSittingAI>().stageBehaviorRanges[0];
		p.loopTimeMin = p.loopTimeMax = 0.05f;
		p.quakeMinCastTime = p.rainMinCastTime = 0;
		p.quakeMaxCombo = p.rainMaxCombo = 1000;
		p.quakeChance = 1;
		p.rainChance = 3;
		p.windChance = p.quakeAmount = p.quakeSpawnLeavesNumber = p.rainSpawnSwampWaterNumber = 0;
		Play(59);
		Object.Instantiate(Bosses.SeatedKing);
		Run(15);
		string[] log = Log.ToString().Split('\n');
		int quakes = log.Count(l => l.StartsWith("[Seated King] attack: quake")), rains = log.Count(l => l.StartsWith("[Seated King] attack: rain"));
		Assert.True(quakes + rains > 200);
		Assert.InRange(rains / (float)(quakes + rains), 0.7f, 0.8f);

		// The King and the Undead, among three attacks (3:1:1): the last one a fifth of the time.
		KingAI king = Live<KingAI>();
		KingAI.Parameters k = king.CurrentParameters;
		k.quakeChance = k.spitKrikleWindChance = 0;
		k.rainChance = 3;
		k.windChance = k.spitKrikleChance = 1;
		k.rainMaxCombo = k.windMaxCombo = k.spitKrikleMaxCombo = 1000;
		k.rainMinCastTime = k.windMinCastTime = k.spitKrikleMinCastTime = -1;
		UndeadAI undead = Object.Instantiate(Stage.Krinkles["Undead"]).GetComponentInChildren<UndeadAI>();
		UndeadAI.Parameters u = undead.CurrentParameters;
		u.mistMinCastTime = 1000;
		u.acidDoubleChance = 3;
		u.regenChance = u.acidChance = 1;
		u.acidDoubleMinCastTime = -1;
		u.regenComboLimit = u.acidComboLimit = 1000;
		foreach (Action attack in new Action[] { king.RandomAttack, undead.RandomAttack }) {
			int from = Log.ToString().Length;
			for (int i = 0; i < 300; i++) attack();
			log = Log.ToString().Substring(from).Replace("\r", "").Split('\n');
			Assert.InRange(log.Count(l => l == "3") / 300f, 0.15f, 0.25f);
		}
	}
}
