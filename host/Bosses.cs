using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the bosses (the King, the seated King, the Robot, the Undead) with their attacks, clips
/// and clip events, the hazard resources ("Environment/..."), the boss HUD parts on the HUD screens
/// and the presentation on the gameplay camera. The boss stages' data (src/Data/Stage19, 39, 59) is
/// registered by the stage part with the rest; their squads name the boss prefabs.
/// </summary>
public static class Bosses
{
	public static GameObject King, SeatedKing;

	static GameObject fxStun, fxShockWave, fxBurp, fxImpact, crystal, earthquake, tornado;

	/// <summary>
	/// After the stage part: the boss prefabs join the stage's krinkles (every stage scene's
	/// LevelManager gets them), the seated King sits in each forest stage, the boss HUD parts go on
	/// the HUD screens and the presentation on the gameplay camera.
	/// </summary>
	public static void Build()
	{
		BuildHazards();
		BuildPrefabs();
		GameCycle.OnGameInit -= SeatedKingInForest;
		GameCycle.OnGameInit += SeatedKingInForest;
		if (Scenes.Camera != null) BuildCamera(Scenes.Camera.gameObject);
		foreach (UIHudNew hud in Stage.Huds) BuildHud(hud.transform);
	}

	/// <summary>
	/// A forest stage starts (its waves made): the seated King on his throne behind the spawn area; he
	/// goes when the game is unloaded.
	/// </summary>
	static void SeatedKingInForest()
	{
		if (LevelManager.IsForestStage) UnityEngine.Object.Instantiate(SeatedKing);
	}

	/// <summary>
	/// The bosses and what they throw; their minions are the stage's krinkles of those names, and the
	/// boss prefabs join them under the names the boss stages' squads use ("King", "Robot", "Undead").
	/// </summary>
	public static void BuildPrefabs()
	{
		fxStun = Builder.Prefab("FX_Stun", typeof(ParticleSystem));
		fxShockWave = Builder.Prefab("FX_King_earthquake", typeof(ParticleSystem));
		fxBurp = Builder.Prefab("UndeadBoss_Burp", typeof(ParticleSystem));
		fxImpact = Builder.Prefab("FX_Impact", typeof(ParticleSystem));
		crystal = Builder.Prefab("Crystal", typeof(MeshRenderer));
		earthquake = Attack<KingEarthquakeUnity>("KingEarthquake", 6f, 12f, new Vector3(1f, 1f, 1f));
		tornado = Attack<KingTornado>("KingTornado", 4f, 16f, new Vector3(1.5f, 3f, 1.5f));
		King = BuildKing();
		GameObject robot = BuildRobot();
		GameObject undead = BuildUndead();
		SeatedKing = BuildSeatedKing();
		foreach (GameObject boss in new[] { King, robot, undead }) Stage.Krinkles[boss.name] = boss;
	}

	#region Hazards, camera, HUD

	/// <summary>The stage-wide hazards' effects and props (blank art), loaded by Environment.</summary>
	public static void BuildHazards()
	{
		foreach (string name in new[] { "Earthquake", "Rain", "Wind" })
			Resources.Register("Environment/" + name, Builder.Prefab(name, typeof(ParticleSystem)));
		Resources.Register("Environment/Leaves", Builder.Prefab("Leaves", typeof(MeshRenderer)));
		// A swamp pool carries the water damage of a hit on it to whoever stands in it.
		GameObject swamp = Builder.Prefab("SwampWater", typeof(MeshRenderer), typeof(BoxCollider), typeof(WaterDamageChannelingCascade));
		Set(swamp.GetComponent<BoxCollider>(), c => { c.isTrigger = true; c.size = new Vector3(2f, 0.2f, 2f); });
		Resources.Register("Environment/SwampWater", swamp);
	}

	/// <summary>The boss presentation on the gameplay camera: a 4 s fly-over; camera controls pause meanwhile.</summary>
	public static CameraAnimation BuildCamera(GameObject camera)
	{
		Animation fly = Builder.Clips(camera, 4f, "BossPresentation");
		fly.playAutomatically = false;
		CameraAnimation presentation = camera.GetComponent<CameraAnimation>() ?? camera.AddComponent<CameraAnimation>();
		presentation.cameraAnimation = fly;
		presentation.presentation = fly["BossPresentation"].clip;
		foreach (Type t in new[] { typeof(CameraControl), typeof(SmartInputControllerPanZoom), typeof(ShiftViewerCameraController) })
			foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(t))
				presentation.cursorMovement.Add((MonoBehaviour)o);
		return presentation;
	}

	/// <summary>The King's clock and the Robot's and Undead's health bars on a HUD screen.</summary>
	public static void BuildHud(Transform hud)
	{
		UIHudNew screen = hud.GetComponent<UIHudNew>();
		Transform parent = screen != null && screen.panel != null ? screen.panel.transform : hud;
		UIKingTimer timer = Builder.Make("KingTimer", parent, typeof(UIKingTimer)).GetComponent<UIKingTimer>();
		timer.timerBar = Builder.Child<UIFilledSprite>(timer.gameObject, "Bar");
		timer.timeOverObject = Builder.Child(timer.gameObject, "TimeOver");
		timer.gameObject.SetActive(true);
		foreach (Type bar in new[] { typeof(UIRobotHeath), typeof(UIUndeadHeath) })
		{
			UIDynamicHealth health = (UIDynamicHealth)Builder.Make(bar.Name, parent, bar).GetComponent(bar);
			health.mainHealth = Builder.Child<UIFilledSprite>(health.gameObject, "Main");
			health.secondLayerHealth = Builder.Child<UIFilledSprite>(health.gameObject, "Second");
			health.speed = 0.5f;
			health.gameObject.SetActive(true);
		}
	}

	#endregion

	#region Shared parts

	static T Set<T>(T c, Action<T> fill) where T : Component { fill(c); return c; }

	/// <summary>A moving attack (quake wave, tornado): trigger collider, body without gravity, blank art.</summary>
	static GameObject Attack<T>(string name, float speed, float lifetime, Vector3 size) where T : KingAttack
	{
		GameObject go = Builder.Prefab(name, typeof(Rigidbody), typeof(BoxCollider), typeof(T), typeof(ParticleSystem));
		go.GetComponent<Rigidbody>().useGravity = false;
		Set(go.GetComponent<BoxCollider>(), c => { c.isTrigger = true; c.size = size; c.center = new Vector3(0f, size.y / 2f, 0f); });
		Set(go.GetComponent<T>(), a => { a.speed = speed; a.timeToDestroy = lifetime; });
		return go;
	}

	/// <summary>Blank clips of the given lengths on the model's Animation, set into the component's clip fields.</summary>
	static Animation Clips(Component owner, params object[] fieldsAndLengths)
	{
		Animation a = owner.GetComponent<Animation>() ?? owner.gameObject.AddComponent<Animation>();
		a.playAutomatically = false;
		for (int i = 0; i < fieldsAndLengths.Length; i += 2)
		{
			string field = (string)fieldsAndLengths[i];
			Builder.Clips(owner.gameObject, Convert.ToSingle(fieldsAndLengths[i + 1]), field);
			FieldInfo f = owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
			if (f != null) f.SetValue(owner, a[field].clip);
		}
		return a;
	}

	/// <summary>The boss model (on root's child at path) and its shared fields (BossAnimation): root parts, stun marker, head.</summary>
	static T Model<T>(GameObject root, string path, BossKnockbackMoveController knockback, params GameObject[] particles) where T : BossAnimation
	{
		T anim = Builder.Child(root, path, typeof(Animation), typeof(T)).GetComponent<T>();
		anim.motor = root.GetComponent<MovementMotor>();
		anim.health = root.GetComponent<Health>();
		anim.externalForces = root.GetComponent<ExternalForces>();
		anim.headTarget = Builder.Child(anim.gameObject, "Head").transform;
		anim.headTarget.localPosition = new Vector3(0f, 3f, 0f);
		anim.relativeStunPosition = new Vector3(0f, 1f, 0f);
		anim.bossKnockbackMoveController = knockback;
		anim.particlesList = new List<GameObject>(particles);
		return anim;
	}

	/// <summary>
	/// A boss's root (its body on the BossEnemy layer, removed with the stage) and its AI child with the
	/// behaviours every boss has (walk, castle attack, presentation, knockback); it is knocked back 6 m.
	/// </summary>
	static T BossAi<T, K>(string name, Krinkle.EnumType type, float life, float speed, out GameObject root, out K knockback) where T : BossAI where K : BossKnockbackMoveController
	{
		GameObject body = root = Stage.Body(name, "BossEnemy", life, speed, 1.5f, false, type);
		// The wind pushes no boss: only its AI does (KnockBackBoss), the King's after a sting.
		body.GetComponent<ExternalForces>().knockbackElements.Clear();
		body.AddComponent<BossDestroyObject>();
		GameObject go = Builder.Child(body, "AI");
		T ai = go.AddComponent<T>();
		// A boss ignores the krinkles' knockback (BossAI.OnKnockBack), but the Robot asks whether it runs.
		Stage.WireAi(ai, body, Builder.Behaviour<BasicMoveController>(go, "Walk"));
		// The presentation: the boss stands still while the camera flies over.
		ai.behaviourPresentation = Builder.Behaviour<BossKnockbackMoveController>(go, "Presentation", b => b.motor = ai.motor);
		knockback = Builder.Behaviour<K>(go, "BossKnockback", b => b.motor = ai.motor);
		ai.behaviourBossKnockback = knockback;
		ai.knockbackStrength = 6f;
		return ai;
	}

	#endregion

	#region The King

	static KingAI.Parameters KingRange(int from, int to, float loopMin, float loopMax, int quake, int rain, int wind, int spit, int spitWind)
	{
		return new KingAI.Parameters
		{
			timeRangeMin = from, timeRangeMax = to, loopTimeMin = loopMin, loopTimeMax = loopMax,
			quakeChance = quake, quakeMaxCombo = 1, quakeMinCastTime = 2.5f, quakeDamagePerUnity = 2f, quakeAmountByWave = 3, quakeSpawnLeavesNumber = 4,
			rainChance = rain, rainMaxCombo = 1, rainMinCastTime = 2.5f, rainSpawnSwampWaterNumber = 3,
			windChance = wind, windMaxCombo = 1, windMinCastTime = 2.5f,
			spitKrikleChance = spit, spitKrikleMaxCombo = 2, spitKrikleMinCastTime = 4f,
			spitKrikleWindChance = spitWind, spitKrikleWindMinCastTime = 12f,
			type_1 = SpitKrinkleType.Normal, type_1_amount = 2, type_2 = SpitKrinkleType.Normal, type_3 = SpitKrinkleType.Normal,
			changeWeaknessTime = 8f, invokeIdleChance = 0f, unbalancedDuration = 3f,
			knockbackDuration = 2f, spellStunDuration = 3f, damageAmountToStun = 60f, stunMinTime = 5f, stingMinTime = 2f
		};
	}

	/// <summary>
	/// The standing King: a timed fight (gameDuration seconds; when it is over he falls to
	/// finalLifeAmount, 0 here, so holding out beats him). Each loop he picks an attack by its chance:
	/// quake, rain, wind (a tornado), spitting minions, or spit then wind. Spike damage unbalances him,
	/// wind then knocks him back; enough damage stuns him. His crown jewel shows his weakness.
	/// </summary>
	public static GameObject BuildKing()
	{
		KingAI ai = BossAi<KingAI, KingKnockbackMoveController>("King", global::Krinkle.EnumType.King, 1000f, 0.5f, out GameObject root, out KingKnockbackMoveController knockback);
		GameObject go = ai.gameObject;
		ai.gameDuration = 30f;
		ai.finalLifeAmount = 0f;
		ai.timeRanges = new List<KingAI.Parameters> { KingRange(0, 50, 3f, 5f, 1, 1, 1, 2, 1), KingRange(51, 100, 2f, 4f, 2, 1, 1, 2, 1) };
		ai.behaviourWind = Builder.Behaviour<WindController>(go, "Wind", b => b.tornado = tornado);
		ai.behaviourQuake = Builder.Behaviour<QuakeController>(go, "Quake", b => { b.quakePrefab = earthquake; b.quakeTimer = 0.5f; });
		ai.behaviourRain = Builder.Behaviour<RainController>(go, "Rain");
		SpitKrinklesController spit = Builder.Behaviour<SpitKrinklesController>(go, "Spit");
		spit.krinkle = ai.krinkle;
		spit.motor = ai.motor;
		spit.spawnPoint = Builder.Child(root, "Mouth").transform;
		spit.spawnPoint.localPosition = new Vector3(0f, 3f, 1.5f);
		spit.krinkleList = new List<SpitKrinklesController.KrinkleByType>();
		foreach (SpitKrinkleType type in Enum.GetValues(typeof(SpitKrinkleType)))
			if (Stage.Krinkles.ContainsKey(type.ToString()))
				spit.krinkleList.Add(new SpitKrinklesController.KrinkleByType { krinkleType = type, krinklePrefab = Stage.Krinkles[type.ToString()] });
		GameObject thrower = Builder.Prefab("KrinkleThrower", typeof(Rigidbody), typeof(KrinkleThrowerController));
		Set(thrower.GetComponent<KrinkleThrowerController>(), t => { t.force = 9f; t.growTimer = 0.2f; t.enabled = false; });
		spit.throwerController = thrower;
		ai.behaviourSpitKlikles = spit;
		ai.behaviourUnbalance = Builder.Behaviour<UnbalanceController>(go, "Unbalance");
		ai.behaviourStun = Builder.Behaviour<KingStunController>(go, "Stun");

		// His model is on his AI's object, where his clips' events reach the AI too.
		KingAnimation anim = Model<KingAnimation>(root, "AI", knockback, fxStun, fxShockWave);
		anim.ai = ai;
		Animation clips = Clips(anim, "walk", 1f, "knockBack", 1.2f, "death", 2f, "presentation", 4f, "hit", 0.5f, "hold", 0.5f,
			"stunned", 1f, "rain", 1.5f, "wind", 1.5f, "quake", 1.5f, "injury", 1f, "invoke", 1.5f, "spitKrinkles", 1.5f, "knockbackLoop", 1f);
		foreach (string attack in new[] { "rain", "wind", "quake", "spitKrinkles" })
			Builder.Event(clips, attack, 1.5f, "OnAttackFinished");
		Builder.Event(clips, "quake", 0.7f, "InstantiateShockWave");
		Builder.Event(clips, "invoke", 1.5f, "ToWalkAnimation");
		Builder.Event(clips, "knockBack", 0.3f, "DuringKnockBackAction");
		Builder.Event(clips, "death", 2f, "DeathAnimationFinished");
		anim.injuryParticle = Builder.Child<ParticleSystem>(anim.gameObject, "Injury");
		anim.injuryParticle.enableEmission = false;
		anim.fallingCrown = Builder.Child(anim.gameObject, "FallingCrown");
		anim.fallingCrown.SetActive(false);

		// The crown: one jewel per weak element (KingAI shows the gem, CrownJewelColor the child).
		GameObject crown = Builder.Child(anim.gameObject, "Crown", typeof(KingResistance), typeof(CrownJewelColor));
		anim.headCrown = crown;
		crown.GetComponent<KingResistance>().ai = ai;
		CrownJewelColor jewel = crown.GetComponent<CrownJewelColor>();
		jewel.resistance = crown.GetComponent<KingResistance>();
		jewel.crown = crown.transform;
		ai.gemList = new List<KingAI.GemByElement>();
		for (Element e = Element.Fire; e <= Element.Energy; e++)
		{
			GameObject gem = Builder.Child(crown, jewel.jewelName + "_" + e.ToString().ToLower(), typeof(MeshRenderer), typeof(ParticleSystem));
			gem.SetActive(e == Element.Fire);
			ai.gemList.Add(new KingAI.GemByElement { gemElement = e, gemMesh = gem.GetComponent<MeshRenderer>() });
		}
		ai.gemBroken = Builder.Child(crown, "GemBroken", typeof(MeshRenderer), typeof(ParticleSystem)).GetComponent<MeshRenderer>();
		ai.gemBroken.gameObject.SetActive(false);
		return root;
	}

	/// <summary>
	/// The seated King, in the background of the forest stages: on his own loop he calls quakes, rain
	/// and wind over the stage. Wave 41 opens with his presentation. He goes when the game is unloaded.
	/// </summary>
	public static GameObject BuildSeatedKing()
	{
		GameObject root = Builder.Prefab("KingSitting", typeof(KingSittingAI), typeof(SittingKingDestroyer));
		root.transform.position = new Vector3(0f, 0f, -45f);
		KingSittingAI ai = root.GetComponent<KingSittingAI>();
		ai.behaviorName = "Forest";
		ai.quakePrefab = earthquake;
		ai.quakeTimer = 0.5f;
		ai.windRelativePosition = new Vector3(0f, 0f, -29f);
		ai.stageBehaviorRanges = new List<KingSittingAI.Parameters>
		{
			new KingSittingAI.Parameters
			{
				name = "Forest", loopTimeMin = 4f, loopTimeMax = 6f,
				quakeChance = 1, quakeMaxCombo = 1, quakeMinCastTime = 3f, quakeDamageOnCastle = 2f, quakeAmount = 3, quakeSpawnLeavesNumber = 3,
				rainChance = 1, rainMaxCombo = 1, rainMinCastTime = 3f, rainSpawnSwampWaterNumber = 2,
				windChance = 1, windMaxCombo = 1, windMinCastTime = 3f
			}
		};
		KingSittingAnimation anim = Builder.Child(root, "Model", typeof(Animation), typeof(KingSittingAnimation)).GetComponent<KingSittingAnimation>();
		anim.ai = ai;
		anim.tornado = tornado;
		anim.particlesList = new List<GameObject>();
		Animation clips = Clips(anim, "idle", 2f, "idleBad", 1.5f, "idleGood", 1.5f, "idleInvoke", 1.5f, "quake", 1.5f, "rain", 1.5f, "wind", 1.5f, "presentation", 4f);
		Builder.Event(clips, "presentation", 4f, "OnPresentationFinished");
		return root;
	}

	#endregion

	#region The Robot

	static RobotAI.Parameters RobotRange(int from, int to, float loopMin, float loopMax, int shield, int bomb, int bombs)
	{
		return new RobotAI.Parameters
		{
			lifeRangeMin = from, lifeRangeMax = to, loopTimeMin = loopMin, loopTimeMax = loopMax,
			knockbackDuration = 2f, overheatDuration = 3f, overheatMinDamage = 50, overheatComboTime = 2f,
			shieldDuration = 5f, shieldMinCastTime = 8f, shieldChance = shield, bombChance = bomb, bombComboLimit = bombs,
			canOverheat = true
		};
	}

	/// <summary>
	/// The Robot: opens with its shield (a force field that makes it invincible), then each loop
	/// raises the shield again or rolls a bomb at the castle; wind sends a bomb back at it, which
	/// breaks the shield and knocks it back. Heavy damage within a short time overheats it.
	/// </summary>
	public static GameObject BuildRobot()
	{
		RobotAI ai = BossAi<RobotAI, BossKnockbackMoveController>("Robot", global::Krinkle.EnumType.Robot, 300f, 0.4f, out GameObject root, out BossKnockbackMoveController knockback);
		GameObject go = ai.gameObject;
		// The returned bomb finds the robot by the collider of its AI object.
		Set(go.AddComponent<SphereCollider>(), c => { c.radius = 1.5f; c.center = new Vector3(0f, 1.5f, 0f); });
		ai.lifeRanges = new List<RobotAI.Parameters> { RobotRange(0, 49, 2f, 4f, 1, 2, 3), RobotRange(50, 100, 3f, 5f, 1, 1, 2) };

		GameObject field = Builder.Child(root, "ForceField", typeof(SphereCollider), typeof(ForceField));
		Set(field.GetComponent<SphereCollider>(), c => { c.isTrigger = true; c.radius = 2.5f; c.center = new Vector3(0f, 1.5f, 0f); c.enabled = false; });
		ForceField shield = field.GetComponent<ForceField>();
		shield.krinkle = ai.krinkle;
		shield.health = ai.health;
		shield.BossAI = ai;
		shield.ShieldFX = Builder.Child(field, "ShieldFX", typeof(ParticleSystem));
		shield.ShieldBreakFX = Builder.Child(field, "ShieldBreakFX", typeof(ParticleSystem));
		shield.ShieldFX.SetActive(false);
		shield.ShieldBreakFX.SetActive(false);
		GameObject antiMagic = Builder.Child(field, "AntiMagicArea", typeof(AntiMagicArea), typeof(SphereCollider));
		antiMagic.layer = LayerMask.NameToLayer("EnemiesTrigger");
		Set(antiMagic.GetComponent<SphereCollider>(), c => { c.isTrigger = true; c.radius = 2.5f; c.enabled = false; });
		shield.Antimagic = antiMagic.GetComponent<AntiMagicArea>();
		shield.Antimagic.enabled = false;
		shield.enabled = false;
		ai.behaviourShield = Builder.Behaviour<RobotShieldMoveController>(go, "Shield", b => { b.motor = ai.motor; b.forceField = shield; });

		GameObject bomb = Builder.Prefab("RobotBomb", typeof(Health), typeof(Rigidbody), typeof(SphereCollider), typeof(RobotBomb), typeof(Animation));
		bomb.layer = LayerMask.NameToLayer("Bomb");
		bomb.GetComponent<Rigidbody>().useGravity = false;
		Set(bomb.GetComponent<SphereCollider>(), c => { c.isTrigger = true; c.radius = 0.5f; c.center = new Vector3(0f, 0.5f, 0f); });
		Set(bomb.GetComponent<Health>(), h => { h.life = h.maxLife = 20f; });
		Set(bomb.GetComponent<RobotBomb>(), b => { b.speed = 3f; b.damageOnCastle = 10; b.damageOnRobot = 40; b.ParticleToCreateOnDestroy = fxImpact; });
		Builder.Clips(bomb, 1f, "Roll");
		ai.behaviourBomb = Builder.Behaviour<RobotBombMoveController>(go, "Bomb", b => { b.bomb = bomb; b.bombStartSpot = Builder.Child(root, "BombSpot").transform; });
		ai.behaviourBomb.bombStartSpot.localPosition = new Vector3(0f, 0f, 2.5f);
		ai.behaviourOverheat = Builder.Behaviour<RobotOverheatController>(go, "Overheat");

		RobotAnimation anim = Model<RobotAnimation>(root, "Model", knockback, fxStun);
		anim.ai = ai;
		Animation clips = Clips(anim, "walk", 1f, "knockBack", 1f, "death", 2f, "presentation", 4f, "shield", 1.5f, "bomb", 1.5f, "hit", 0.5f, "hold", 0.5f,
			"knockbackBegin", 1f, "knockbackLoop", 1f, "knockbackEnd", 0.8f, "overheatBegin", 1f, "overheatLoop", 1f, "overheatEnd", 1f);
		Builder.Event(clips, "shield", 1.5f, "CastShieldFinished");
		Builder.Event(clips, "death", 2f, "DeathAnimationFinished");
		anim.neckTransform = anim.headTarget;
		anim.deathParticlesObject = fxImpact;
		anim.crystalObject = crystal;
		return root;
	}

	#endregion

	#region The Undead

	/// <summary>
	/// The Undead: opens with its mist (a cloud that raises mini undead until it ends or the wind
	/// blows it away), then each loop spits acid (one side, or twice), casts the mist again, or
	/// swallows the krinkles in front of it to regain life; a burning one upsets it (knockback).
	/// </summary>
	public static GameObject BuildUndead()
	{
		UndeadAI ai = BossAi<UndeadAI, UndeadKnockbackMoveController>("Undead", global::Krinkle.EnumType.Undead, 400f, 0.4f, out GameObject root, out UndeadKnockbackMoveController knockback);
		GameObject go = ai.gameObject;
		ai.lifeRanges = new List<UndeadAI.Parameters>
		{
			new UndeadAI.Parameters
			{
				lifeRangeMin = 0, lifeRangeMax = 100, loopTimeMin = 3f, loopTimeMax = 5f,
				mistChance = 1, mistDuration = 8f, mistMinCastTime = 12f, mistMinionsSpawnRate = 4f, mistMinionsNumber = 2,
				knockbackDuration = 2f, regenChance = 1, regenComboLimit = 1,
				acidChance = 2, acidComboLimit = 3, acidShotCenterChance = 1, acidShotLeftChance = 1, acidShotRightChance = 1,
				acidDoubleChance = 1, acidDoubleMinCastTime = 8f
			}
		};

		AIMist mist = Builder.Behaviour<AIMist>(go, "Mist");
		mist.ai = ai;
		mist.duration = 6f;
		GameObject cloud = Builder.Child(mist.gameObject, "Cloud", typeof(SphereCollider), typeof(MistController));
		Set(cloud.GetComponent<SphereCollider>(), c => { c.isTrigger = true; c.radius = 4f; c.enabled = false; });
		MistController mistController = cloud.GetComponent<MistController>();
		mistController.ai = ai;
		mistController.krinkle = ai.krinkle;
		mistController.miniUndead = Stage.Krinkles["MiniUndead"];
		mistController.mistHealth = 3;
		mistController.mistDuration = 8f;
		mistController.fartTimer = 0.5f;
		GameObject mistFx = Builder.Prefab("UndeadMist");
		Builder.Child(mistFx, "PoisonCloud", typeof(ParticleSystem));
		mistController.MistFX = mistFx;
		mistController.enabled = false;
		mist.mistController = mistController;
		ai.behaviourMist = mist;

		UndeadSwallowController swallow = Builder.Behaviour<UndeadSwallowController>(go, "Regen");
		swallow.ai = ai;
		swallow.mouth = Builder.Child(root, "Mouth").transform;
		swallow.mouth.localPosition = new Vector3(0f, 1f, 1.5f);
		GameObject trigger = Builder.Child(swallow.gameObject, "Swallow", typeof(BoxCollider), typeof(SwallowCollider));
		// The swallow reaches 1.5-13.5 m ahead: what its pull (6 m/s) brings to the mouth while the clip runs.
		trigger.transform.localPosition = new Vector3(0f, 0.5f, 7.5f);
		Set(trigger.GetComponent<BoxCollider>(), c => { c.isTrigger = true; c.size = new Vector3(4f, 2f, 12f); });
		swallow.swallowCollider = trigger.GetComponent<BoxCollider>();
		ai.behaviourRegen = swallow;

		GameObject spit = Builder.Prefab("AcidSpit", typeof(Rigidbody), typeof(SphereCollider), typeof(UndeadSpit));
		spit.GetComponent<Rigidbody>().useGravity = false;
		Set(spit.GetComponent<SphereCollider>(), c => { c.isTrigger = true; c.radius = 0.4f; });
		Set(spit.GetComponent<UndeadSpit>(), s => { s.speed = 8f; s.damageOnCastle = 5f; s.spitImpact = fxImpact; });
		ai.behaviourAcidSpit = Builder.Behaviour<UndeadSpitController>(go, "AcidSpit", b => { b.acidSpit = spit; b.spitSpawner = swallow.mouth; });

		UndeadAnimation anim = Model<UndeadAnimation>(root, "Model", knockback, fxStun, fxBurp);
		anim.ai = ai;
		Animation clips = Clips(anim, "walk", 1f, "knockBack", 1f, "death", 2f, "presentation", 4f, "atk1_center", 1.2f, "atk1_left", 1.2f, "atk1_right", 1.2f,
			"fart", 1f, "hold", 0.5f, "hit", 0.5f, "swallow", 2.5f, "knockbackLoop", 1f, "knockbackEnd", 0.8f);
		foreach (string acid in new[] { "atk1_center", "atk1_left", "atk1_right" })
		{
			Builder.Event(clips, acid, 0.6f, "InstantiateAcidSpit");
			Builder.Event(clips, acid, 1.2f, "AcidAttackFinished");
		}
		Builder.Event(clips, "swallow", 0.3f, "EnableSwallow");
		Builder.Event(clips, "swallow", 2f, "DisableSwallow");
		Builder.Event(clips, "swallow", 2.5f, "CheckRegenFinalBehavior");
		Builder.Event(clips, "knockBack", 0.3f, "InstantiateBurp");
		Builder.Event(clips, "death", 2f, "DeathAnimationFinished");
		GameObject neck = Builder.Child(anim.gameObject, "Neck", typeof(SkinnedMeshRenderer));
		anim.neckMesh = neck.GetComponent<SkinnedMeshRenderer>();
		anim.neckMesh.enabled = false;
		anim.neckAnimation = Builder.Clips(neck, 1.2f, "atack_left", "atack_right");
		anim.neckAnimation.playAutomatically = false;
		anim.crystalObject = crystal;
		return root;
	}

	#endregion
}
