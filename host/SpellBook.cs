using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the player's part of the start scene: the SkillManager with its spells (each with its
/// mana ring or cooldown, upgrade table and effect prefabs, every effect carrying its spell light)
/// and power-ups, the pick-ups that broken barrels drop (resources "PickUps/&lt;type&gt;"), the
/// moons' schedule (on the stage scenes' moon), the HUD's spell rings, and the rear-touch and
/// pointer-tracking input. The stage scenes hold the light manager the spell lights report to.
/// </summary>
public static class SpellBook
{
	static readonly Moon.Entry[] Moons = {
		new Moon.Entry { stage = 28, element = Element.Fire, time = 20 },
		new Moon.Entry { stage = 31, element = Element.Water, time = 30 },
		new Moon.Entry { stage = 37, element = Element.Earth, time = 25 },
	};

	public static readonly Element[] RingElements = { Element.Energy, Element.Fire, Element.Earth, Element.Air, Element.Water, Element.Thunder };

	public static void Build()
	{
		GameObject root = Builder.Make("SkillManager", null, typeof(SkillManager));
		SkillManager skills = root.GetComponent<SkillManager>();

		EnergyBolt bolt = skills.energyBolt = Spell<EnergyBolt>(root, 1);
		bolt.upgrades = Upgrades<EnergyBolt.SpellUpgrade>(10, 5, 5, (u, i) => u.radius = 2f + 0.25f * i);
		bolt.boltPrefab = Builder.Prefab("EnergyBoltMine", typeof(EnergyBoltMineScale));
		bolt.boltPrefab.GetComponent<EnergyBoltMineScale>().target = Builder.Child(bolt.boltPrefab, "Mesh", typeof(MeshRenderer)).transform;
		Builder.Child(bolt.boltPrefab, "Trigger", typeof(SphereCollider), typeof(EnergyBoltExplodeTrigger)).GetComponent<SphereCollider>().isTrigger = true;
		bolt.explosionPrefab = Effect("EnergyBoltExplosion", new Color(0.4f, 0.6f, 1f), typeof(SphereCollider), typeof(Attack), typeof(SpellLightScaleTweener));
		SpellLightScaleTweener flash = bolt.explosionPrefab.GetComponent<SpellLightScaleTweener>();
		flash.from = new Vector2(0.5f, 0.5f);
		flash.to = new Vector2(1.5f, 1.5f);
		flash.duration = 0.5f;
		bolt.cancelPrefab = Builder.Prefab("EnergyBoltFizzle", typeof(ParticleSystem));

		FireWall fire = skills.fireWall = Spell<FireWall>(root, 3, typeof(FireWallAntiMagicAreaSplitter));
		fire.upgrades = Upgrades<FireWall.SpellUpgrade>(15, 3, 5, (u, i) => u.lengthMax = 6f + i);
		(fire.wallPrefab, fire.flamePrefab, fire.trailPrefab) = Strip("FireWallPiece", "FireWallFlame", "FireWallTrail", new Color(1f, 0.5f, 0.1f), Element.Fire);

		Mud mud = skills.mud = Spell<Mud>(root, 23, typeof(MudAntiMagicAreaSplitter));
		mud.upgrades = Upgrades<Mud.SpellUpgrade>(5, 3, 6, (u, i) => u.lengthMax = 6f + i);
		(mud.stripPrefab, mud.mudPrefab, mud.trailPrefab) = Strip("MudStrip", "MudMesh", "MudTrail", new Color(0.5f, 0.35f, 0.2f), Element.Earth);
		// Its sting: beside the Earth hit (the first Attack, which the spell sets), a Spike hit that takes no life.
		mud.stripPrefab.AddComponent<Attack>().damage = new Damage(Element.Spike, 0, true);

		WaveOfAir wind = skills.waveOfAir = Spell<WaveOfAir>(root, 11);
		wind.upgrades = Upgrades<WaveOfAir.SpellUpgrade>(5, 4, 2, (u, i) => { });
		wind.gustPrefab = Effect("Gust", new Color(0.9f, 0.95f, 1f), typeof(BoxCollider), typeof(Attack), typeof(Rigidbody), typeof(WindMoveAheadAndDestroy));
		wind.gustPrefab.tag = "Wind";
		wind.gustPrefab.transform.rotation = Quaternion.Euler(0, 180, 0);
		WindMoveAheadAndDestroy gust = wind.gustPrefab.GetComponent<WindMoveAheadAndDestroy>();
		gust.speed = 15f;
		gust.travelDistance = 20f;

		CrownOfIce ice = skills.crownOfIce = Spell<CrownOfIce>(root, 27);
		ice.upgrades = Upgrades<CrownOfIce.SpellUpgrade>(5, 3, 3, (u, i) => u.radius = 2.5f + 0.25f * i);
		ice.crownPrefab = Effect("IceCrown", new Color(0.6f, 0.9f, 1f), typeof(SphereCollider), typeof(Attack));
		ice.crownPrefab.tag = "Ice";
		// A boss or a quake wave running into the crown breaks it.
		ice.crownPrefab.AddComponent<DestroyLeavingObjects>();

		GameObject low = Builder.Prefab("LowMana", typeof(ParticleSystem));
		foreach (ManaSpell spell in new ManaSpell[] { bolt, fire, mud, wind, ice }) spell.lowManaPrefab = low;

		Thunder thunder = skills.thunder = Builder.Child<Thunder>(root, "Thunder");
		thunder.spellType = Element.Thunder;
		thunder.enabledOnWave = 35;
		thunder.GetComponent<Cooldown>().Spell = thunder;
		thunder.upgrades = new List<Thunder.SpellUpgrade> {
			new Thunder.SpellUpgrade { damage = 60, destroyTime = 1, cooldown = 20 },
			new Thunder.SpellUpgrade { damage = 100, destroyTime = 1, cooldown = 15 },
		};
		thunder.GetComponent<Cooldown>().cooldown = thunder.upgrades[0].cooldown;
		thunder.prefabSmall = Bolt("ThunderSmall", new Vector3(16, 4, 64));
		thunder.prefabLarge = Bolt("ThunderLarge", new Vector3(20, 4, 80));

		// The power-ups, each spawning its effect where it is used.
		skills.castleRepair = PowerUp<CastleRepair>(root, "CastleRepair", typeof(Repair), typeof(FXToTime));
		skills.chargingThunder = PowerUp<ChargingThunder>(root, "ChargingThunder", typeof(Recharge), typeof(FXToTime));
		skills.rage = PowerUp<Rage>(root, "Rage", typeof(RageSpells), typeof(FXToTime));
		skills.timeStop = PowerUp<TimeStop>(root, "TimeStop", typeof(Stop), typeof(BoxCollider), typeof(FXToTime));
		BoxCollider stopArea = skills.timeStop.prefab.GetComponent<BoxCollider>();
		stopArea.isTrigger = true;
		stopArea.size = new Vector3(20, 4, 80);
		skills.food = PowerUp<Food>(root, "Food", typeof(Health), typeof(BoxCollider), typeof(FXToTime));
		skills.food.prefab.GetComponent<Health>().life = skills.food.prefab.GetComponent<Health>().maxLife = 50;
		skills.food.prefab.GetComponent<FXToTime>().timeToRemoveSec = 20;
		GameObject lure = Builder.Child(skills.food.prefab, "Lure", typeof(SphereCollider), typeof(FoodAtraction));
		lure.GetComponent<SphereCollider>().isTrigger = true;
		lure.GetComponent<SphereCollider>().radius = 8;
		lure.GetComponent<FoodAtraction>().health = skills.food.prefab.GetComponent<Health>();

		// What a broken barrel leaves: a pick-up to tap (taps select the objects on the UI layer).
		FingerGesturesInput fingers = (FingerGesturesInput)UnityEngine.Object.FindObjectOfType(typeof(FingerGesturesInput));
		if (fingers != null) fingers.selectionLayers = 1 << LayerMask.NameToLayer("UI");
		foreach (PowerUp.Type type in Enum.GetValues(typeof(PowerUp.Type)))
		{
			GameObject pick = Builder.Prefab("PickUp" + type, typeof(PickPowerUp), typeof(BoxCollider));
			Animation anim = Builder.Clips(pick, 0.5f, "Standing", "Pressed");
			PowerUpAnimation tapped = pick.AddComponent<PowerUpAnimation>();
			tapped.standing = anim["Standing"].clip;
			tapped.pressed = anim["Pressed"].clip;
			pick.layer = LayerMask.NameToLayer("UI");
			pick.GetComponent<PickPowerUp>().type = type;
			pick.GetComponent<PickPowerUp>().lifeTime = 10;
			pick.GetComponent<BoxCollider>().isTrigger = true;
			pick.GetComponent<BoxCollider>().center = new Vector3(0, 0.75f, 0);
			pick.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
			Resources.Register("PickUps/" + type, pick);
		}

		// The moons of the stages after the moon tutorial, on the moon of the stage scene.
		if (!Stage.SceneParts.Contains(AddMoons)) Stage.SceneParts.Add(AddMoons);

		// Rear touch (the mouse with Left Shift) casts ice; the pointer tracker follows the pad's motion
		// and the cursor of the pointer layer follows the tracker.
		GameObject input = Builder.Make("SpellInput", null, typeof(RaltazoPSVitaBackTouchGestures));
		input.GetComponent<RaltazoPSVitaBackTouchGestures>().vitaTouchIce = true;
		RaltazoInput hub = (RaltazoInput)UnityEngine.Object.FindObjectOfType(typeof(RaltazoInput));
		if (hub != null) input.AddComponent<RaltazoPSMoveTracker>().RaltazoInput = hub;
		RaltazoPSMoveGestures gestures = (RaltazoPSMoveGestures)UnityEngine.Object.FindObjectOfType(typeof(RaltazoPSMoveGestures));
		if (gestures != null) gestures.tracker = input.GetComponent<RaltazoPSMoveTracker>();

		foreach (GameObject go in new[] { root, input })
			if (go.transform.parent == null) go.SetActive(true);

		// The pool keeps a cache of each pick-up, filled now as its Awake fills the scene's caches.
		Spawner pool = (Spawner)UnityEngine.Object.FindObjectOfType(typeof(Spawner));
		if (pool != null)
			foreach (PowerUp.Type type in Enum.GetValues(typeof(PowerUp.Type)))
			{
				Spawner.ObjectCache cache = new Spawner.ObjectCache { prefab = (GameObject)Resources.Load("PickUps/" + type), cacheSize = 2, activateOnSpawn = true };
				cache.Initialize(pool.cacheStorage);
				pool.caches.Add(cache);
			}
	}

	/// <summary>
	/// On each HUD screen (built by the stage part): the spell rings, the thunder ring as the thunder
	/// button (top right) and the power-up buttons (top left).
	/// </summary>
	public static void BuildHud()
	{
		global::PowerUp.Type[] types = { global::PowerUp.Type.CastleRepair, global::PowerUp.Type.Food, global::PowerUp.Type.Rage, global::PowerUp.Type.TimeStop };
		foreach (UIHudNew hud in Stage.Huds)
		{
			GameObject bar = Builder.Child(hud.gameObject, "Rings");
			hud.rings.Clear();
			foreach (Element e in RingElements) hud.rings.Add(Ring(bar, e));
			UIButtonMessage thunder = Menus.Place(bar.transform.Find("ThunderRing").gameObject, 400, 210, 80, 80).AddComponent<UIButtonMessage>();
			thunder.target = hud.gameObject;
			thunder.functionName = "UseThunder";
			for (int i = 0; i < types.Length; i++)
			{
				GameObject button = Menus.Place(Builder.Child(hud.gameObject, "Panel/PowerUps/" + types[i], typeof(UIButtonMessage)), -400 + 90 * i, 210, 80, 80);
				button.GetComponent<UIButtonMessage>().target = hud.gameObject;
				button.GetComponent<UIButtonMessage>().functionName = "UsePowerUp";
				button.AddComponent<UIPowerUpButtonContent>().type = types[i];
			}
		}
	}

	static void AddMoons(string scene)
	{
		if (Moon.Instance != null) Moon.Instance.schedule.AddRange(Moons);
	}

	/// <summary>A spell child of the SkillManager with its Mana ring and ResetObject; the spell's element is set by its class.</summary>
	static T Spell<T>(GameObject root, int enabledOnWave, params Type[] more) where T : ManaSpell
	{
		GameObject go = Builder.Child(root, typeof(T).Name, typeof(T));
		foreach (Type t in more) go.AddComponent(t);
		go.AddComponent<ResetObject>().enabled = false;
		T spell = go.GetComponent<T>();
		spell.enabledOnWave = enabledOnWave;
		return spell;
	}

	/// <summary>
	/// Five workshop levels: damage grows by a quarter, one more shot in the pool, faster refill,
	/// shorter broken ring; own sets the spell's own stats.
	/// </summary>
	static List<T> Upgrades<T>(float damage, float shots, float time, Action<T, int> own) where T : ManaSpell.SpellUpgrade, new()
	{
		List<T> list = new List<T>();
		for (int i = 0; i < 5; i++)
		{
			T u = new T {
				damage = damage * (1f + 0.25f * i), shots = shots + i, manaRegen = 0.1f + 0.02f * i, destroyTime = time, brokenRingTime = 7 - i,
				workshopDamage = i + 1, workshopArea = i + 1, workshopManaRegen = i + 1, workshopManaPool = i + 1, workshopDuration = i + 1,
			};
			own(u, i);
			list.Add(u);
		}
		return list;
	}

	/// <summary>An effect prefab whose collider is a trigger, lit by a spell light of that colour while it lives.</summary>
	static GameObject Effect(string name, Color color, params Type[] components)
	{
		GameObject go = Builder.Prefab(name, components);
		foreach (Collider c in go.GetComponents<Collider>()) c.isTrigger = true;
		Light(go.AddComponent<SpellLight>(), color, new Vector2(3, 6));
		return go;
	}

	/// <summary>The spell light's serialized values, as the prefab asset holds them.</summary>
	static void Light(SpellLight light, Color color, Vector2 range)
	{
		foreach (KeyValuePair<string, object> v in new Dictionary<string, object> {
			{ "m_lightColor", color }, { "m_lightRange", range }, { "m_diffuseIntensity", 1f }, { "m_specularIntensity", 0.5f } })
			Builder.Set(light, v.Key, v.Value);
	}

	/// <summary>A trigger around the effect that draws krinkles of its element.</summary>
	static void Attraction(GameObject effect, Element element)
	{
		GameObject area = Builder.Child(effect, "Attraction", typeof(SphereCollider), typeof(ElementAtraction));
		area.GetComponent<SphereCollider>().isTrigger = true;
		area.GetComponent<SphereCollider>().radius = 5;
		area.GetComponent<ElementAtraction>().element = element;
	}

	/// <summary>
	/// The prefabs of a spell laid as a strip: the hit piece (drawing krinkles of the element) and the
	/// splitter's mesh and trail.
	/// </summary>
	static (GameObject piece, GameObject mesh, GameObject trail) Strip(string piece, string mesh, string trail, Color color, Element element)
	{
		GameObject go = Effect(piece, color, typeof(BoxCollider), typeof(Attack));
		Attraction(go, element);
		return (go, Flame(mesh), Builder.Prefab(trail, typeof(ParticleSystem)));
	}

	/// <summary>A thunder bolt's effect: a trigger box of that size that shakes the pad.</summary>
	static GameObject Bolt(string name, Vector3 size)
	{
		GameObject go = Effect(name, new Color(1f, 1f, 0.6f), typeof(BoxCollider), typeof(Attack), typeof(VibrationOnEnable));
		go.GetComponent<BoxCollider>().size = size;
		go.GetComponent<VibrationOnEnable>().vibration = RaltazoPSMoveGestures.Vibration.Long;
		// The bolt runs through the swamp water it strikes to whoever stands in it.
		go.GetComponent<Attack>().waterdamage = new Damage(Element.Thunder, 30, true);
		return go;
	}

	/// <summary>A mesh for the anti-magic splitters: particles sized by AdjustParticle's clip.</summary>
	static GameObject Flame(string name)
	{
		GameObject go = Builder.Prefab(name, typeof(ParticleSystem), typeof(AdjustParticle));
		go.GetComponent<AdjustParticle>().animationComponent = Builder.Clips(go, 1f, "AdjustParticleAnimation");
		return go;
	}

	static T PowerUp<T>(GameObject root, string name, params Type[] effect) where T : PowerUp
	{
		T powerUp = Builder.Child<T>(root, name);
		GameObject prefab = Builder.Prefab(name + "Effect", effect);
		FXToTime timer = prefab.GetComponent<FXToTime>();
		if (timer != null) timer.timeToRemoveSec = 1;
		Builder.Set(powerUp, "prefab", prefab);
		return powerUp;
	}

	/// <summary>A HUD ring: its gem filling with mana, broken sprite (not for thunder), alert and moon eclipse.</summary>
	public static UISpellsContent Ring(GameObject bar, Element element)
	{
		GameObject go = Builder.Child(bar, element + "Ring");
		UISpellsContent ring = go.AddComponent<UISpellsContent>();
		Builder.Set(ring, "element", element);
		Builder.Child(go, "alert", typeof(UISprite), typeof(TweenColor)).GetComponent<TweenColor>().enabled = false;
		Builder.Wire(ring, 1);
		if (element == Element.Thunder) Builder.Set(ring, "gemBroken", null);
		UIHudSkillsEclipse eclipse = go.GetComponentsInChildren<UIHudSkillsEclipse>(true)[0];
		Builder.Wire(eclipse, 1);
		Builder.Set(eclipse, "speed", 0.5f);
		return ring;
	}
}
