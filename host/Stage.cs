using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the stage part: the stage data (TextAssets "Data/&lt;file&gt;"), the effect prefabs
/// ("FX/..."), the krinkle, barrel and barrier prefabs (one table), the stage scenes ("Castle",
/// "Swamp", "Forest", "King": ground, castle, spawn and spell areas, LevelManager, lights, look,
/// moon), the camera's scroll (CameraControl) and the HUD screens "HUD" and "HUD_K".
/// </summary>
public static class Stage
{
	/// <summary>The krinkle prefabs by the names the stage data uses; a scene's LevelManager gets them all.</summary>
	public static readonly Dictionary<string, GameObject> Krinkles = new Dictionary<string, GameObject>();

	/// <summary>Built after a scene's own objects, with the scene's name (other parts add theirs).</summary>
	public static readonly List<Action<string>> SceneParts = new List<Action<string>>();

	/// <summary>The HUD screens built by the last Build.</summary>
	public static readonly List<UIHudNew> Huds = new List<UIHudNew>();

	public static readonly string[] SceneNames = { "Castle", "Swamp", "Forest", "King" };

	/// <summary>Shared materials of the krinkles, the castle, its water and the sky (LightmapSetup, MaterialXChanger).</summary>
	public static Material KrinkleMaterial, CastleMaterial, WaterMaterial, SkyMaterial;

	static readonly string[] Effects = {
		FXInstanceController.IceCube, FXInstanceController.IceCubeFlyer, FXInstanceController.IceDeath,
		FXInstanceController.FollowFire, FXInstanceController.FireKrinkleFlame, FXInstanceController.FollowMud,
		FXInstanceController.BombFuse, FXInstanceController.WaterWalk, FXInstanceController.InvisibleMist
	};

	enum Brain { Krinkle, Blink, Underground, MiniUndead, Bomb }

	/// <summary>One krinkle prefab: its kind, brain, walk, life, speed, castle damage and element.</summary>
	class Kind
	{
		public string name;
		public Krinkle.EnumType type;
		public Brain brain;
		public Type walk = typeof(BasicMoveController);
		public float life, speed = 2f, damage = 10f;
		/// <summary>The element it grows on (immune to it) and the one that hurts it double.</summary>
		public Element grow = Element.None, weak = Element.None;
	}

	static readonly Kind[] Kinds = {
		new Kind { name = "Normal", type = Krinkle.EnumType.Normal, life = 10 },
		new Kind { name = "Fire", type = Krinkle.EnumType.Fire, life = 15, grow = Element.Fire, weak = Element.Water },
		new Kind { name = "Water", type = Krinkle.EnumType.Water, life = 15, grow = Element.Water, weak = Element.Fire },
		new Kind { name = "Earth", type = Krinkle.EnumType.Earth, life = 15, grow = Element.Earth, weak = Element.Air },
		new Kind { name = "Air", type = Krinkle.EnumType.Air, life = 15, grow = Element.Air, weak = Element.Earth, walk = typeof(CrazyMoveController) },
		new Kind { name = "Flyer", type = Krinkle.EnumType.Flyer, life = 20, speed = 2.5f },
		new Kind { name = "Invisible", type = Krinkle.EnumType.Invisible, life = 20 },
		new Kind { name = "Underground", type = Krinkle.EnumType.Underground, brain = Brain.Underground, life = 20 },
		new Kind { name = "Blink", type = Krinkle.EnumType.Normal, brain = Brain.Blink, life = 20 },
		new Kind { name = "Bomb", type = Krinkle.EnumType.Normal, brain = Brain.Bomb, life = 10, damage = 20 },
		new Kind { name = "MiniUndead", type = Krinkle.EnumType.Normal, brain = Brain.MiniUndead, life = 5 },
	};

	public static void Build()
	{
		Krinkles.Clear();
		Huds.Clear();
		KrinkleMaterial = NewMaterial("Krinkle");
		CastleMaterial = NewMaterial("Castle");
		WaterMaterial = NewMaterial("Water");
		SkyMaterial = NewMaterial("Sky");
		RegisterData();
		BuildEffects();
		foreach (Kind kind in Kinds) Krinkles[kind.name] = BuildKrinkle(kind);
		Krinkles["Barrel"] = BuildBarrel();
		Krinkles["Barrier"] = BuildBarrier();
		foreach (string name in SceneNames)
		{
			string scene = name;
			Application.RegisterLevel(scene, () => BuildScene(scene));
		}
		if (Scenes.Camera) BuildCameraControl(Scenes.Camera);
		if (Scenes.Ui)
		{
			BuildHud("HUD", Scenes.Ui);
			BuildHud("HUD_K", Scenes.Ui);
		}
	}

	/// <summary>Every file of the build's Data folder as the TextAsset "Data/&lt;name&gt;".</summary>
	public static void RegisterData()
	{
		string dir = Path.Combine(AppContext.BaseDirectory, "Data");
		if (!Directory.Exists(dir))
		{
			Debug.LogWarning("[host] No stage data at " + dir);
			return;
		}
		foreach (string file in Directory.GetFiles(dir))
			Resources.Register("Data/" + Path.GetFileNameWithoutExtension(file), new TextAsset(File.ReadAllText(file)));
	}

	static Material NewMaterial(string name)
	{
		Material m = new Material((Shader)null) { name = name };
		m.mainTexture = Texture(name);
		return m;
	}

	static Texture2D Texture(string name) { return new Texture2D(4, 4) { name = name }; }

	/// <summary>A particle effect: looping, or playing once (then its FX component removes it).</summary>
	static GameObject Effect(string name, bool once)
	{
		GameObject fx = Builder.Prefab(name);
		ParticleSystem ps = Builder.Child<ParticleSystem>(fx, "Particles");
		ps.loop = !once;
		ps.duration = 0.5f;
		ps.startLifetime = 0.5f;
		if (once) fx.AddComponent<FXEmitterToEmissionEnd>();
		return fx;
	}

	static void BuildEffects()
	{
		foreach (string path in Effects)
		{
			bool once = path == FXInstanceController.IceDeath || path == FXInstanceController.WaterWalk;
			GameObject fx = Effect(path.Substring(3), once);
			if (path == FXInstanceController.IceCube || path == FXInstanceController.IceCubeFlyer)
				Builder.Child(fx, "Ice", typeof(MeshRenderer));
			Resources.Register(path, fx);
		}
		Resources.Register(HealthVisualFeedbackConfigurator.BlinkMaterialResource, NewMaterial("KrinkleBlink"));
	}

	// ---- krinkles ----

	static MonoBehaviour Behaviour(GameObject ai, string name, Type type)
	{
		MonoBehaviour b = (MonoBehaviour)Builder.Child(ai, name, type).GetComponent(type);
		b.enabled = false;
		return b;
	}

	/// <summary>A clip with its events (the method called, the time into the clip).</summary>
	static AnimationClip Clip(Animation a, string name, float length, params (string function, float time)[] events)
	{
		Builder.Clips(a.gameObject, length, name);
		foreach ((string function, float time) e in events) Builder.Event(a, name, e.time, e.function);
		return a[name].clip;
	}

	/// <summary>
	/// The root every creature and barrel shares: body, collider (radius, resting on the ground), life
	/// (its levels growing by half each when levelScaled, else all the same) and motor; a creature's
	/// Krinkle of the given type last.
	/// </summary>
	public static GameObject Body(string name, string layer, float life, float speed, float radius = 0.5f, bool levelScaled = true, global::Krinkle.EnumType? krinkle = null)
	{
		GameObject root = Builder.Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(Health), typeof(MovementMotor), typeof(ExternalForces));
		root.layer = LayerMask.NameToLayer(layer);
		SphereCollider col = root.GetComponent<SphereCollider>();
		col.center = new Vector3(0f, radius, 0f);
		col.radius = radius;
		Health health = root.GetComponent<Health>();
		health.life = health.maxLife = life;
		foreach (float f in levelScaled ? new[] { 1f, 1.5f, 2f } : new[] { 1f, 1f, 1f })
			health.healths.Add(new Health.Entry { life = life * f, maxLife = life * f });
		MovementMotor motor = root.GetComponent<MovementMotor>();
		motor.speed = speed;
		motor.col = col;
		ExternalForces forces = root.GetComponent<ExternalForces>();
		forces.health = health;
		forces.motor = motor;
		if (krinkle != null) root.AddComponent<global::Krinkle>().type = krinkle.Value;
		return root;
	}

	/// <summary>
	/// The AI's links to the body (life, motor, krinkle, and the krinkle's to it), its walk and the
	/// behaviours every creature has: the castle attack and the knockback.
	/// </summary>
	public static void WireAi(AI ai, GameObject root, MonoBehaviour walk)
	{
		ExternalForces forces = root.GetComponent<ExternalForces>();
		ai.health = root.GetComponent<Health>();
		ai.motor = root.GetComponent<MovementMotor>();
		ai.krinkle = root.GetComponent<global::Krinkle>();
		ai.krinkle.krinkleAI = ai;
		ai.behaviourOnWalk = walk;
		if (walk is BasicMoveController basic) basic.motor = ai.motor;
		if (walk is CrazyMoveController crazy)
		{
			crazy.motor = ai.motor;
			crazy.externalForces = forces;
		}
		ai.behaviourOnCastleAttack = Builder.Behaviour<CastleAttackMoveController>(ai.gameObject, "CastleAttack", b => { b.krinkle = ai.krinkle; b.motor = ai.motor; b.externalForces = forces; });
		ai.behaviourOnKnockBack = Builder.Behaviour<KnockbackMoveController>(ai.gameObject, "Knockback", b => b.motor = ai.motor);
	}

	static GameObject BuildKrinkle(Kind k)
	{
		GameObject root = Body(k.name, "Enemies", k.life, k.speed, krinkle: k.type);
		Health health = root.GetComponent<Health>();
		MovementMotor motor = root.GetComponent<MovementMotor>();
		ExternalForces forces = root.GetComponent<ExternalForces>();
		Krinkle krinkle = root.GetComponent<Krinkle>();
		krinkle.damage = new Damage(Element.None, k.damage, true);
		if (k.grow != Element.None)
		{
			health.elementModifiers.Add(new Health.ElementModifier { element = k.grow, multiplier = 0f });
			health.elementModifiers.Add(new Health.ElementModifier { element = k.weak, multiplier = 2f });
			// An air krinkle feeds on the wind instead of being blown back.
			if (k.grow == Element.Air) forces.knockbackElements.Clear();
		}

		// The model: clips, animation driver, effects.
		GameObject model = Builder.Child(root, "Model");
		if (k.type == Krinkle.EnumType.Flyer) model.transform.localPosition = new Vector3(0f, 1.5f, 0f);
		Renderer mesh = Builder.Child<SkinnedMeshRenderer>(model, "Mesh");
		mesh.sharedMaterial = KrinkleMaterial;
		Transform head = Builder.Child(model, "Head").transform;
		head.localPosition = new Vector3(0f, 1f, 0f);
		Transform pelvis = Builder.Child(model, "Pelvis").transform;
		pelvis.localPosition = new Vector3(0f, 0.5f, 0f);
		GameObject shadow = Builder.Child(root, "Shadow");

		if (k.grow != Element.None)
		{
			OnDamageGrow grow = root.AddComponent<OnDamageGrow>();
			grow.health = health;
			grow.krinkle = krinkle;
			grow.model = model.transform;
		}

		// The AI and its behaviours.
		Type brain = k.brain == Brain.Blink ? typeof(BlinkAI) : k.brain == Brain.Underground ? typeof(UndergroundAI)
			: k.brain == Brain.MiniUndead ? typeof(MiniUndeadAI) : typeof(KrinkleAI);
		// The AI's object has the body's collider too: the tornadoes find the AI by the collider they touch.
		GameObject aiGo = Builder.Child(root, "AI", brain, typeof(SphereCollider));
		SphereCollider aiCol = aiGo.GetComponent<SphereCollider>();
		aiCol.center = motor.col.center;
		aiCol.radius = motor.col.radius;
		KrinkleAI ai = (KrinkleAI)aiGo.GetComponent(brain);
		ai.behaviourOnLaunch = Builder.Behaviour<LaunchMoveController>(aiGo, "Launch", b => { b.motor = motor; b.shadow = shadow; });
		WireAi(ai, root, Behaviour(aiGo, "Walk", k.walk));
		ai.behaviourOnFoodAttraction = Builder.Behaviour<BasicAttackMoveController>(aiGo, "FoodAttack", b => { b.motor = motor; b.externalForces = forces; });
		// A blink krinkle's own Update leaves no landing after a tornado, so it has none.
		if (k.brain == Brain.Krinkle || k.brain == Brain.Bomb)
			ai.behaviourOnTornado = Builder.Behaviour<TornadoMoveController>(aiGo, "Tornado", b => b.force = 8f);

		Animation anim = Builder.Clips(model, 1f, "Airborne", "Jump", "Attack");
		BasicAnimation driver;
		switch (k.brain)
		{
			case Brain.Blink:
				{
					((BlinkAI)ai).behaviourOnTeleport = Builder.Behaviour<TeleportMoveController>(aiGo, "Teleport", t => t.motor = motor);
					BlinkAnimation b = model.AddComponent<BlinkAnimation>();
					b.teleport = Clip(anim, "Teleport", 0.5f, ("EnableTeleportParticle", 0.1f), ("TeleportAnimationFinished", 0.5f));
					b.teleportParticle = Builder.Child(model, "TeleportParticle", typeof(TeleportAutoDisable));
					b.teleportParticle.SetActive(false);
					driver = b;
					break;
				}
			case Brain.Underground:
				{
					UndergroundAI under = (UndergroundAI)ai;
					under.behaviourOnUnderground = Builder.Behaviour<UndergroundMoveController>(aiGo, "Underground", d => { d.motor = motor; d.health = health; });
					UndergroundAnimation u = model.AddComponent<UndergroundAnimation>();
					u.drillAnimationClip = Clip(anim, "Drill", 1.5f, ("DrillAnimationEnd", 1.5f));
					u.SimpleWhole = Builder.Prefab("SimpleHole", typeof(MeshRenderer));
					UndergroundBury bury = model.AddComponent<UndergroundBury>();
					bury.ai = under;
					bury.objectToBury = mesh.gameObject;
					bury.SpawnWholePrefab = Builder.Prefab("UndergroundHole", typeof(SpawnerWholeFromUnderground));
					ParticleSystem dust = Builder.Child<ParticleSystem>(model, "Dust");
					dust.playOnAwake = false;
					bury.Particles.Add(dust);
					driver = u;
					break;
				}
			case Brain.MiniUndead:
				{
					((MiniUndeadAI)ai).behaviourOnRaise = Builder.Behaviour<RaiseMoveController>(aiGo, "Raise", r => { r.krinkle = krinkle; r.health = health; });
					MiniUndeadAnimation m = model.AddComponent<MiniUndeadAnimation>();
					m.raise = Clip(anim, "Raise", 0.5f);
					driver = m;
					break;
				}
			default:
				driver = model.AddComponent<BasicAnimation>();
				break;
		}
		// The walk: an underground krinkle counts its steps and digs small holes; a water one splashes.
		(string, float)[] walkEvents = k.brain == Brain.Underground ? new[] { ("WalkMakeSimpleWhole", 0.5f), ("WalkAnimationFinished", 1f) }
			: k.type == Krinkle.EnumType.Water ? new[] { ("WalkWaterSplash", 0.5f) } : new (string, float)[0];
		driver.walk = Clip(anim, "Walk", 1f, walkEvents);
		driver.knockBack = Clip(anim, "KnockBack", 0.8f, ("KnockBackAnimationFinished", 0.8f));
		driver.forwardDeaths.Add(Clip(anim, "Death", 1f, ("DeathAnimationFinished", 1f)));
		driver.backwardDeaths.Add(Clip(anim, "DeathBack", 1f, ("DeathAnimationFinished", 1f)));
		driver.airborne = anim["Airborne"].clip;
		driver.jump = anim["Jump"].clip;
		driver.attacks.Add(anim["Attack"].clip);
		driver.motor = motor;
		driver.health = health;
		driver.externalForces = forces;
		driver.ai = ai;

		if (k.brain == Brain.Bomb)
		{
			BombFX bomb = model.AddComponent<BombFX>();
			bomb.health = health;
			bomb.rendererList.Add(mesh);
			bomb.head = head;
			bomb.pelvis = pelvis;
			bomb.shockParticle = Builder.Child(model, "Shock");
		}
		else
		{
			KrinkleFX fx = model.AddComponent<KrinkleFX>();
			fx.health = health;
			fx.ai = ai;
			fx.krinkle = krinkle;
			fx.rendererList.Add(mesh);
			fx.head = head;
			fx.pelvis = pelvis;
			SkeletonSkin skin = model.AddComponent<SkeletonSkin>();
			skin.health = health;
			skin.skeleton = Builder.Child(model, "Skeleton");
			skin.skin.Add(mesh);
			if (k.type == Krinkle.EnumType.Water) model.AddComponent<FXAnimationWalk>().fx = fx;
		}
		return root;
	}

	/// <summary>A barrel: rolls to the castle, breaks (dropping its content) or explodes there.</summary>
	static GameObject BuildBarrel()
	{
		GameObject root = Body("Barrel", "Barrel", 10f, 1.5f);
		Health health = root.GetComponent<Health>();
		MovementMotor motor = root.GetComponent<MovementMotor>();
		GameObject aiGo = Builder.Child(root, "AI", typeof(BarrelAI));
		BarrelAI ai = aiGo.GetComponent<BarrelAI>();
		ai.health = health;
		ai.motor = motor;
		ai.explosionEffect = Effect("BarrelExplosion", true);
		ai.behaviourOnLaunch = Builder.Behaviour<LaunchMoveController>(aiGo, "Launch", b => b.motor = motor);
		ai.behaviourOnWalk = Builder.Behaviour<RollMoveController>(aiGo, "Roll", b => b.motor = motor);

		GameObject model = Builder.Child(root, "Model");
		Animation anim = model.AddComponent<Animation>();
		BarrelAnimation a = model.AddComponent<BarrelAnimation>();
		a.motor = motor;
		a.health = health;
		a.ai = ai;
		a.bounce = Clip(anim, "Barrel_Bounce", 0.5f);
		a.death = Clip(anim, "Barrel_Break", 1f, ("DeathAnimationFinished", 1f));
		BarrelFX fx = model.AddComponent<BarrelFX>();
		fx.health = health;
		fx.ai = ai;
		fx.rendererList.Add(Builder.Child<MeshRenderer>(model, "Content"));
		fx.rendererListBarrel.Add(Builder.Child<MeshRenderer>(model, "Staves"));
		fx.head = Builder.Child(model, "Top").transform;
		fx.pelvis = model.transform;
		return root;
	}

	/// <summary>A barrier: stands where its squad put it; hits crack it, death breaks and removes it.</summary>
	static GameObject BuildBarrier()
	{
		GameObject root = Body("Barrier", "Enemies", 30f, 0f);
		Krinkle krinkle = root.AddComponent<Krinkle>();
		krinkle.damage = new Damage(Element.None, 0f, true);
		GameObject model = Builder.Child(root, "Model");
		Animation anim = Builder.Clips(model, 0.5f, "Hit1", "Hit2");
		BarrierAnimation b = model.AddComponent<BarrierAnimation>();
		b.health = root.GetComponent<Health>();
		b.hits.Add(anim["Hit1"].clip);
		b.hits.Add(anim["Hit2"].clip);
		b.barrier = Builder.Child<MeshRenderer>(model, "Intact");
		b.barrierb = Builder.Child<MeshRenderer>(model, "Cracked");
		b.broken = Builder.Child<MeshRenderer>(model, "Broken");
		b.spawnEffect = Builder.Child(model, "SpawnEffect");
		b.hitEffect = Builder.Child(model, "HitEffect");
		b.deathEffect = Builder.Child(model, "DeathEffect");
		b.destroyObject = model.AddComponent<DestroyObject>();
		b.destroyObject.target = root;
		return root;
	}

	// ---- scenes ----

	static GameObject Box(string name, string layer, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = Builder.Make(name, null, typeof(BoxCollider));
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = position;
		BoxCollider box = go.GetComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>A stage scene: its objects are built inactive, wired, then activated.</summary>
	public static void BuildScene(string scene)
	{
		List<GameObject> roots = new List<GameObject>();

		// The look: lightmaps, the krinkles' shared materials and the material sets.
		GameObject look = Builder.Make(scene + "Look", null, typeof(SetupKrinkleMaterial), typeof(LightmapSetup), typeof(MaterialXChanger));
		look.GetComponent<SetupKrinkleMaterial>().materials.Add(KrinkleMaterial);
		LightmapSetup lightmaps = look.GetComponent<LightmapSetup>();
		lightmaps.TextureList.Add(Texture(scene + "Lightmap"));
		lightmaps.oldCastleLightmapTexture = Texture(scene + "CastleLightmap");
		lightmaps.oldCastleGlobalMaterial = CastleMaterial;
		lightmaps.oldCastleWaterGlobalMaterial = WaterMaterial;
		lightmaps.oldKrinklesLightmapTexture = Texture(scene + "KrinkleLightmap");
		lightmaps.oldKrinklesGlobalMaterial = KrinkleMaterial;
		MaterialXChanger changer = look.GetComponent<MaterialXChanger>();
		for (int i = 1; i <= 6; i++)
		{
			MaterialXChanger.MaterialSet set = new MaterialXChanger.MaterialSet { name = scene + " look " + i };
			set.scene = NewMaterial(set.name + " scene");
			set.scene.SetTexture("_LightmapTexture", Texture(set.name + " lightmap"));
			set.Krinkle = NewMaterial(set.name + " krinkle");
			set.sky = NewMaterial(set.name + " sky");
			changer.SceneMaterials.Add(set);
		}
		changer.sharedMaterialScene = CastleMaterial;
		changer.sharedMaterialKrinkle = KrinkleMaterial;
		changer.sharedMaterialSky = SkyMaterial;
		changer.GUIParent = Scenes.Ui ? Scenes.Ui : look.transform;
		GameObject message = Builder.Prefab("LookMessage");
		Builder.Child<UILabel>(message, "Title");
		Builder.Child<UILabel>(message, "Title2");
		changer.MessagePrefab = message.transform;
		UIButtonMessage next = Menus.Place(Builder.Child(look, "NextLook", typeof(UIButtonMessage)), 0, 250, 80, 40).GetComponent<UIButtonMessage>();
		// A button of the interface (top centre): it lies where the interface camera looks.
		if (Scenes.Ui) next.transform.position = Scenes.Ui.position + next.transform.localPosition;
		next.target = look;
		next.functionName = "IncrementAndSetMaterials";
		roots.Add(look);

		GameObject lights = Builder.Make(scene + "Lights", null, typeof(LightManager));
		roots.Add(lights);

		// The field: ground from behind the spawn area to the castle, top at y = 0.
		roots.Add(Box(scene + "Ground", "Environment", new Vector3(0f, -1f, -4f), new Vector3(20f, 2f, 76f), false));
		GameObject spawnArea = Box("SpawnArea", "Ignore Raycast", new Vector3(0f, 0f, -35f), new Vector3(16f, 1f, 6f), true);
		GameObject spellArea = Box("SpellArea", "Ignore Raycast", new Vector3(0f, 0f, -2f), new Vector3(16f, 4f, 60f), true);
		roots.Add(spawnArea);
		roots.Add(spellArea);

		// The castle: its wall at z = 32, its attack band z 29..32 across the field.
		GameObject castleGo = Box("Castle", "Default", new Vector3(0f, 0f, 32f), new Vector3(20f, 4f, 3f), true);
		castleGo.tag = "Castle";
		castleGo.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, -1.5f);
		Castle castle = castleGo.AddComponent<Castle>();
		castle.maxLife = 60f;
		castle.lifeByUpgrade.AddRange(new[] { 60f, 80f, 100f, 120f });
		castle.hitEffect = Effect("CastleHit", true);
		Builder.Child<MeshRenderer>(castleGo, "Wall").sharedMaterial = CastleMaterial;
		roots.Add(castleGo);

		GameObject levelGo = Builder.Make("LevelManager", null, typeof(LevelManager));
		LevelManager level = levelGo.GetComponent<LevelManager>();
		level.castle = castle;
		level.spawnArea = spawnArea.GetComponent<Collider>();
		level.spellArea = spellArea.GetComponent<Collider>();
		level.lightManager = lights.GetComponent<LightManager>();
		level.krinklePrefabs.AddRange(Krinkles.Values);
		roots.Add(levelGo);

		if (scene != "Castle")
		{
			GameObject moon = Builder.Make(scene + "Moon", null, typeof(Moon));
			Moon m = moon.GetComponent<Moon>();
			m.moonObject = Builder.Child(moon, "Body");
			m.moonAnimation = Builder.Clips(moon, 3f, m.riseClip, m.setClip);
			roots.Add(moon);
		}

		foreach (GameObject go in roots) go.SetActive(true);
		foreach (Action<string> part in SceneParts) part(scene);
	}

	// ---- camera and HUD ----

	/// <summary>
	/// The camera's scroll between the view over the castle and the view over the spawn area: it
	/// moves a rig between two points on the field (the lessons measure their krinkles from it), and
	/// the camera rides the rig 8 m up and 11.5 m back, pitched 35 degrees towards the spawn area. So
	/// the castle is seen from z 40 and the spawn area from z 11.5, and a lesson's barrel or squad
	/// held just beyond z 6 at scroll 0.1 or 0.2 is on screen.
	/// </summary>
	public static CameraControl BuildCameraControl(Camera camera)
	{
		GameObject views = new GameObject("CameraViews");
		Transform castleView = Builder.Child(views, "CastleView").transform;
		castleView.position = new Vector3(0f, 0f, 28.5f);
		Transform fieldView = Builder.Child(views, "FieldView").transform;
		Transform rig = Builder.Child(views, "CameraRig").transform;
		camera.transform.parent = rig;
		camera.transform.localPosition = new Vector3(0f, 8f, 11.5f);
		camera.transform.localRotation = Quaternion.Euler(35f, 180f, 0f);

		bool active = camera.gameObject.activeSelf;
		camera.gameObject.SetActive(false);
		CameraControl control = camera.gameObject.AddComponent<CameraControl>();
		control.cameraTransform = rig;
		control.castleView = castleView;
		control.fieldView = fieldView;
		camera.gameObject.SetActive(active);
		return control;
	}

	/// <summary>A HUD screen (inactive until the UIManager opens it): castle bar, combo, score.</summary>
	public static UIHudNew BuildHud(string name, Transform parent)
	{
		GameObject go = Builder.Make(name, parent, typeof(UIHudNew));
		UIHudNew hud = go.GetComponent<UIHudNew>();
		hud.panel = Builder.Child(go, "Panel");
		hud.rageEffect = Builder.Child(go, "Panel/Rage");

		UIDynamicHealth bar = Builder.Child<UIDynamicHealth>(go, "Panel/CastleHealth");
		bar.mainHealth = Builder.Child<UIFilledSprite>(go, "Panel/CastleHealth/Main");
		bar.secondLayerHealth = Builder.Child<UIFilledSprite>(go, "Panel/CastleHealth/Second");
		bar.speed = 0.5f;
		bar.damageColor = new Color(1f, 0.2f, 0.2f);
		bar.regenColor = new Color(0.2f, 1f, 0.2f);
		hud.castleHealth = bar;

		hud.score = Counter(go, "Panel/Score", 1f);
		ComboFeedback combo = Builder.Child<ComboFeedback>(go, "Panel/Combo");
		combo.score = Counter(go, "Panel/Combo/Score", 0.5f);
		for (int x = 2; x <= GameManager.MaxComboMultiplier; x++)
		{
			GameObject multiplier = Builder.Child(go, "Panel/Combo/x" + x);
			combo.multiplierMats.Add(multiplier.AddComponent<MeshRenderer>());
			// When the combo ends its multiplier shrinks away, then the combo counts its bonus.
			TweenScale pop = multiplier.AddComponent<TweenScale>();
			pop.to = Vector3.zero;
			pop.duration = 0.3f;
			pop.eventReceiver = combo.gameObject;
			pop.callWhenFinished = "FinishedScaleAnimation";
			pop.enabled = false;
			multiplier.SetActive(false);
			combo.multipliers.Add(multiplier);
		}
		hud.combo = combo;
		Huds.Add(hud);
		return hud;
	}

	static UILabelNumberAnimation Counter(GameObject hud, string path, float duration)
	{
		UILabelNumberAnimation counter = Builder.Child<UILabelNumberAnimation>(hud, path);
		counter.labels = new[] { Builder.Child<UILabel>(hud, path + "/Label") };
		counter.duration = duration;
		return counter;
	}
}
