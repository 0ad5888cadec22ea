using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the menu screens around the stages, named as the game opens them. Screens whose script
/// needs its Awake before its first Open, or keeps the state of one visit (the results, gate,
/// workshop, settings, screen adjustment, help and videos), are prefabs at UI/&lt;name&gt;: the
/// UIManager makes a fresh one for each visit. The others lie under the UI object, inactive.
/// Also the workshop's upgrade records and the krinkle preview of the level selection.
/// </summary>
public static class Menus
{
	/// <summary>Layer of the menus' own cameras, so that no stage camera search finds them.</summary>
	const int UiLayer = 15;

	/// <summary>The upgrade records: id, element, then (price, stage to unlock) for levels II to V.</summary>
	static readonly object[][] Products = {
		new object[] { "bolt", Element.Energy, 1, 2, 2, 8, 3, 16, 4, 30 },
		new object[] { "fire", Element.Fire, 1, 6, 2, 12, 3, 22, 4, 36 },
		new object[] { "wind", Element.Air, 1, 14, 2, 20, 3, 30, 4, 44 },
		new object[] { "mud", Element.Earth, 1, 26, 2, 32, 3, 40, 4, 50 },
		new object[] { "ice", Element.Water, 1, 30, 2, 36, 3, 44, 4, 54 },
		new object[] { "castle", Element.None, 2, 10, 3, 25, 4, 40, 5, 50 },
	};

	/// <summary>The help pages and their topics, in the game's order of unlocking.</summary>
	static readonly string[][] HelpPages = {
		new[] { "EnergyBlast", "Scroll" }, new[] { "FireWall" }, new[] { "Broken Ring" },
		new[] { "Barrel", "Food", "Extra Life", "ExtraLife" }, new[] { "WindBlast" },
		new[] { "BoltOnWater", "FireOnWater", "MudOnWater", "IceOnWater" }, new[] { "Mud" },
		new[] { "Moon", "Ice" }, new[] { "Thunder", "ThunderRecharge" },
		new[] { "WindOnLeaves", "IceOnLeaves", "FireOnLeaves", "MudOnLeaves" }, new[] { "Spell Overload", "Slow Time" },
	};

	/// <summary>The krinkles presented for each range of stages (1-based IDs) on the level selection: the kinds their data brings.</summary>
	static readonly object[][] Previews = {
		new object[] { 1, 1, "Normal" }, new object[] { 2, 6, "Normal", "Fire" }, new object[] { 7, 10, "Normal", "Fire", "Bomb" },
		new object[] { 11, 14, "Normal", "Fire", "Air", "Bomb" }, new object[] { 15, 19, "Normal", "Fire", "Air", "Bomb", "Flyer", "Blink" },
		new object[] { 20, 20, "Robot" }, new object[] { 21, 25, "Normal", "Earth", "Water" },
		new object[] { 26, 30, "Normal", "Earth", "Water", "Underground" }, new object[] { 31, 39, "Normal", "Earth", "Water", "Underground", "Invisible" },
		new object[] { 40, 40, "Undead", "Fire" }, new object[] { 41, 50, "Normal", "Fire", "Air", "Earth", "Water", "Barrier" },
		new object[] { 51, 59, "Normal", "Fire", "Air", "Earth", "Water", "Barrier", "Flyer" }, new object[] { 60, 60, "King" },
	};

	/// <summary>The preview krinkles (resources Preview/&lt;name&gt;): name key and resistance.</summary>
	static readonly string[][] PreviewKrinkles = {
		new[] { "Normal", "krinkle", "" }, new[] { "Fire", "fire", "F" }, new[] { "Air", "air", "A" },
		new[] { "Earth", "earth", "E" }, new[] { "Water", "water", "W" }, new[] { "Robot", "robot", "F" },
		new[] { "Bomb", "bomb", "" }, new[] { "Flyer", "flyer", "" }, new[] { "Blink", "blink", "" },
		new[] { "Underground", "underground", "" }, new[] { "Invisible", "invisible", "" }, new[] { "Barrier", "barrier", "" },
		new[] { "Undead", "undead", "" }, new[] { "King", "king", "" },
	};

	public static void Build()
	{
		GameObject workshop = BuildWorkshopRecords();
		GameObject preview = BuildPreview();
		foreach (string suffix in new[] { "", "_K" })
		{
			BuildMap("MapSelection" + suffix);
			BuildLevelSelection("LevelSelection" + suffix);
		}
		BuildResults();
		BuildGate();
		BuildGateNear();
		BuildWorkshop();
		BuildSettings();
		BuildResolution();
		BuildConfirm();
		BuildCredits();
		BuildHelp();
		BuildVideos();
		BuildPause();
		BuildIntroMessage();
		workshop.SetActive(true);
		preview.SetActive(true);
	}

	// ---- helpers ----

	/// <summary>A screen under the UI object (inactive), or a prefab screen registered at the UI manager's path for name.</summary>
	static T Screen<T>(string name, bool prefab) where T : UIScreen
	{
		GameObject go;
		if (prefab)
		{
			go = Builder.Prefab(name, typeof(T));
			Resources.Register(Scenes.Ui.GetComponent<UIManager>().getResourcePath(name), go);
		}
		else
		{
			go = Builder.Make(name, Scenes.Ui, typeof(T));
		}
		return go.GetComponent<T>();
	}

	static UILabel Label(GameObject parent, string path)
	{
		return Builder.Child<UILabel>(parent, path);
	}

	static UISprite Sprite(GameObject parent, string path)
	{
		return Builder.Child<UISprite>(parent, path);
	}

	/// <summary>
	/// A button's place on the interface: x, y pixels from its screen's centre, and a collider of that
	/// size on the UI layer, which the interface camera casts the pointer against.
	/// </summary>
	public static GameObject Place(GameObject button, float x, float y, float width = 160f, float height = 60f)
	{
		button.layer = LayerMask.NameToLayer("UI");
		button.transform.localPosition = new Vector3(x, y, 0);
		BoxCollider box = button.GetComponent<BoxCollider>() ?? button.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1);
		return button;
	}

	/// <summary>
	/// A button at x, y: collider, the button script (its _id and parent set when it has them) and a
	/// background sprite child.
	/// </summary>
	static T Button<T>(GameObject parent, string path, int id, Component screen, float x, float y) where T : Component
	{
		GameObject go = Place(Builder.Child(parent, path, typeof(BoxCollider), typeof(T)), x, y);
		Sprite(go, "Background");
		T button = go.GetComponent<T>();
		FieldInfo f = typeof(T).GetField("_id");
		if (f != null) f.SetValue(button, id);
		f = typeof(T).GetField("parent");
		if (f != null && screen != null) f.SetValue(button, screen);
		return button;
	}

	/// <summary>A button at x, y that sends function to target when clicked.</summary>
	static GameObject MessageButton(GameObject parent, string path, GameObject target, string function, float x, float y)
	{
		GameObject go = Place(Builder.Child(parent, path, typeof(BoxCollider), typeof(UIButtonScaleSelection), typeof(UIButtonMessage)), x, y);
		Sprite(go, "Background");
		UIButtonMessage message = go.GetComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return go;
	}

	static Camera UiCamera(GameObject parent, string path)
	{
		GameObject go = Builder.Child(parent, path, typeof(Camera));
		go.transform.localPosition = new Vector3(0, 0, -10);
		Camera cam = go.GetComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 1f;
		cam.cullingMask = 1 << UiLayer;
		return cam;
	}

	/// <summary>The engine's part of an animator controller: a trigger plays the clip of its name.</summary>
	static void TriggerClip(GameObject go, string trigger, float length, string eventFunction)
	{
		go.AddComponent<Animator>();
		Animation a = Builder.Clips(go, length, trigger);
		a.playAutomatically = false;
		Builder.Event(a, trigger, length, eventFunction);
		go.AddComponent<AnimatorTriggerClips>().triggers.Add(trigger);
	}

	/// <summary>A delayed animation (Animator with its "Stop" bool) that reports after its clip.</summary>
	static DelayAnimation Delayed(GameObject parent, string path, float delay)
	{
		GameObject go = Builder.Child(parent, path, typeof(Animator), typeof(DelayAnimation));
		Sprite(go, "Sprite");
		DelayAnimation d = go.GetComponent<DelayAnimation>();
		d.animatorObject = go.GetComponent<Animator>();
		d.stopPropertyName = "Stop";
		d.delay = delay;
		return d;
	}

	// ---- workshop records and preview (live objects) ----

	static GameObject BuildWorkshopRecords()
	{
		GameObject go = Builder.Make("WorkshopUpgrades", null, typeof(UINamespace.Workshop));
		UINamespace.Workshop workshop = go.GetComponent<UINamespace.Workshop>();
		string[] fields = { "boltUpgrades", "fireUpgrades", "windUpgrades", "mudUpgrades", "iceUpgrades", "castleUpgrades" };
		for (int i = 0; i < Products.Length; i++)
		{
			object[] row = Products[i];
			WorkshopProduct p = Builder.Child<WorkshopProduct>(go, (string)row[0]);
			p.id = (string)row[0];
			p.spellElement = (Element)row[1];
			p.upgrades = new List<WorkshopProduct.Upgrade> { new WorkshopProduct.Upgrade() };
			for (int j = 2; j < row.Length; j += 2)
				p.upgrades.Add(new WorkshopProduct.Upgrade { price = (int)row[j], stageToUnlock = (int)row[j + 1] });
			Builder.Set(workshop, fields[i], p);
		}
		return go;
	}

	/// <summary>
	/// The krinkle preview of the level selection: its selection and info window, and the preview
	/// krinkle prefabs (Preview/&lt;name&gt;) that PresentationManager shows.
	/// </summary>
	static GameObject BuildPreview()
	{
		GameObject go = Builder.Make("KrinklePreview", null, typeof(PresentationManager), typeof(PreviewBehavior));
		go.transform.position = new Vector3(0, 2000, 0);
		foreach (object[] row in Previews)
		{
			PresentationManager.Preview p = new PresentationManager.Preview { firstStage = (int)row[0], lastStage = (int)row[1] };
			for (int i = 2; i < row.Length; i++) p.krinkles.Add("Preview/" + row[i]);
			go.GetComponent<PresentationManager>().previews.Add(p);
		}
		PreviewBehavior preview = go.GetComponent<PreviewBehavior>();
		preview.previewCamera = UiCamera(go, "PreviewCamera");
		preview.previewCamera.orthographicSize = 3f;
		preview.infoWindow = Builder.Wire(Builder.Child<UIInfoWindow>(go, "InfoWindow"));
		foreach (string[] k in PreviewKrinkles)
		{
			GameObject prefab = Builder.Prefab(k[0], typeof(BoxCollider), typeof(InfoKrinkle));
			prefab.layer = UiLayer;
			InfoKrinkle info = prefab.GetComponent<InfoKrinkle>();
			info.nameKey = k[1];
			info.resistance = k[2];
			info.borderMaterial = new List<MeshRenderer> { Builder.Child<MeshRenderer>(prefab, "Border") };
			Resources.Register("Preview/" + k[0], prefab);
		}
		return go;
	}

	// ---- map and level selection ----

	static void BuildMap(string name)
	{
		UIMapSelect map = Screen<UIMapSelect>(name, false);
		string[] actions = { "Play", "Workshop", "Help", "Videos", "Settings" };
		for (int i = 0; i < actions.Length; i++)
		{
			GameObject b = MessageButton(map.gameObject, "Options/" + actions[i], map.gameObject, actions[i], -320 + 160 * i, -200);
			map.options.Add(new UIMapSelect.MapOption { button = b.GetComponent<UIButtonScaleSelection>(), action = actions[i] });
		}
		// The options at the edges follow the screen adjustment.
		map.interfaceAjustbleItems.Add(map.options[0].button.transform);
		map.interfaceAjustbleItems.Add(map.options[actions.Length - 1].button.transform);
	}

	static void BuildLevelSelection(string name)
	{
		UIScreen screen = Screen<UIScreen>(name, false);
		GameObject go = screen.gameObject;
		UIStageCardsSelection cards = Builder.Child<UIStageCardsSelection>(go, "Cards");
		for (int i = 0; i < GameConfig.StagesTotalCount; i++)
		{
			UIStageCardsButtonScale card = Builder.Child(cards.gameObject, "Card" + (i + 1).ToString("00"), typeof(BoxCollider), typeof(UIStageCardsButtonScale)).GetComponent<UIStageCardsButtonScale>();
			// Rows of cards, a tap each (100 pixels a row, which the scroll bar moves up).
			Place(card.gameObject, -240 + 120 * (i % cards.columns), 160 - 100 * (i / cards.columns), 100, 80);
			foreach (string part in new[] { "Stagecard", "Star1/IconStar", "Star2/IconStar", "Star3/IconStar", "FlawlessVictory/Crown" })
				Sprite(card.gameObject, part);
			card.m_stageID = (i + 1).ToString();
			card.m_stageNumberLabel = Label(card.gameObject, "Number");
			cards.cards.Add(card);
		}
		MessageButton(go, "PlayButton", cards.gameObject, "Play", 380, -220);
		MessageButton(go, "BackButton", cards.gameObject, "Back", -380, -220);

		// The scroll bar follows the picked card and the finger (FingerGestures sends OnFingerMove).
		GameObject bar = Builder.Child(go, "ScrollBar", typeof(UIScrollBar1), typeof(FingerGesturesInput), typeof(FingerGestureScrollBarForceReposition));
		bar.layer = UiLayer;
		UIScrollBar1 scroll = bar.GetComponent<UIScrollBar1>();
		scroll.background = Builder.Child(bar, "Background", typeof(UISprite), typeof(BoxCollider)).transform;
		scroll.background.localScale = new Vector3(0.2f, 1.6f, 1f);
		scroll.foreground = Builder.Child(bar, "Foreground", typeof(UISprite)).transform;
		scroll.direction = UIScrollBar1.Direction.Vertical;
		scroll.barSize = 0.25f;
		scroll.uiCamera = UiCamera(bar, "Camera");
		scroll.content = cards.transform;
		scroll.contentTo = new Vector3(0, 100 * (GameConfig.StagesTotalCount / cards.columns - 1), 0);
		FingerGestureScrollBarForceReposition reposition = bar.GetComponent<FingerGestureScrollBarForceReposition>();
		reposition.scrollBar = scroll;
		reposition.backgroundCollider = scroll.background.GetComponent<BoxCollider>();
		cards.scrollBar = scroll;
	}

	// ---- results, gate ----

	static void BuildResults()
	{
		UIResultsScreen results = Screen<UIResultsScreen>("GameResults", true);
		GameObject go = results.gameObject;

		UIResultsChest chest = go.AddComponent<UIResultsChest>();
		for (int i = 0; i < 3; i++) chest.lockStars.Add(Delayed(go, "Chest/LockStar" + (i + 1), 0.3f));
		chest.unlockAnimation = Delayed(go, "Chest/Unlock", 0.2f);
		Builder.Wire(chest);
		results.chest = chest;

		UILabelNumberAnimation score = Builder.Child<UILabelNumberAnimation>(go, "Score");
		score.labels = new[] { Label(go, "Score/Label") };
		score.duration = 2f;
		results.scoreLabels = score;
		results.resultLabel = Label(go, "Result");
		results.resultLabelAnimation = results.resultLabel.gameObject.AddComponent<Animator>();
		TweenScale flawless = Builder.Child<TweenScale>(go, "Flawless");
		// The crown comes after the count (2 s) and then adds the no-damage bonus to it.
		flawless.from = Vector3.zero;
		flawless.delay = 2.2f;
		flawless.duration = 0.5f;
		flawless.eventReceiver = go;
		flawless.callWhenFinished = "AddFlawlessBonus";
		flawless.enabled = false;
		results.flawlessAnimation = flawless;
		results.starsIncoming = Delayed(go, "StarsIncoming", 0.2f);
		for (int i = 0; i < 3; i++)
		{
			FillSpriteAnimation star = Builder.Child(go, "Stars/Star" + (i + 1), typeof(UIFilledSprite), typeof(FillSpriteAnimation)).GetComponent<FillSpriteAnimation>();
			star.sprite = star.GetComponent<UIFilledSprite>();
			star.fullObject = Builder.Child(star.gameObject, "Full");
			star.eventReceiver = go;
			star.duration = 0.5f;
			star.delay = 0.5f + 0.5f * i;
			results.newStarAnimations.Add(star);
			results.starSounds.Add("Victory_Star" + (i + 1));
		}
		string[] names = { "Workshop", "LevelSelect", "Retry", "Next" };
		for (int i = 0; i < names.Length; i++)
		{
			results.buttons.Add(Button<UIResultButtomScale>(go, "Buttons/" + names[i], i, results, -300 + 200 * i, -200));
			results.buttonLabels.Add(Label(go, "ButtonLabels/" + names[i]));
		}
		results.skipButton = MessageButton(go, "Skip", go, "SkipResults", 380, 220);
		Builder.Wire(results);
		foreach (string art in new[] { "krinkleDefeat", "krinkleVictory", "robotVictory", "robotDefeat", "undeadVictory", "undeadDefeat", "kingVictory", "kingDefeated", "wizardDefeat", "wizardVictory", "Skip" })
			go.transform.Find(art).gameObject.SetActive(false);
	}

	/// <summary>Ten gems that light up by message; the spinning one reports the end of its spin.</summary>
	static List<GameObject> Gems(GameObject parent)
	{
		List<GameObject> gems = new List<GameObject>();
		for (int i = 0; i < 10; i++)
		{
			GameObject gem = Builder.Child(parent, "Gems/Gem" + (i + 1), typeof(MeshRenderer), typeof(UIResultGate_Gem));
			UIResultGate_Gem g = gem.GetComponent<UIResultGate_Gem>();
			g.bright = Builder.Child(gem, "Bright");
			g.animation = Builder.Child(gem, "Spin", typeof(UIResultGate_AnimationListener));
			g.animation.GetComponent<UIResultGate_AnimationListener>().gemController = g;
			Animation spin = Builder.Clips(g.animation, 1f, "Spin");
			spin.clip = spin["Spin"].clip;
			Builder.Event(spin, "Spin", 1f, "EndSpinGemAnimation");
			gems.Add(gem);
		}
		return gems;
	}

	static void BuildGate()
	{
		UIResultGate gate = Screen<UIResultGate>("GameResultsGate", true);
		GameObject go = gate.gameObject;
		gate.Gemas = Gems(go);
		gate.gate3d = Builder.Child(go, "Gate3D");
		GameObject door = Builder.Child(go, "Gate3D/Door", typeof(UIResultGate_AnimationListener));
		door.GetComponent<UIResultGate_AnimationListener>().resultGate = gate;
		TriggerClip(door, "OpenGate", 1.5f, "EndDoorOpenAnimation");
		gate.animator = door.GetComponent<Animator>();
		string[] names = { "LevelSelect", "Retry", "Next" };
		for (int i = 0; i < names.Length; i++)
		{
			gate.buttons.Add(Button<UIResultButtomScale>(go, "Buttons/" + names[i], i, gate, -200 + 200 * i, -200));
			gate.buttonLabels.Add(Label(go, "ButtonLabels/" + names[i]));
		}
	}

	static void BuildGateNear()
	{
		UIResultGateNear near = Screen<UIResultGateNear>("GameResultsGateNear", true);
		near.Gemas = Gems(near.gameObject);
		near.totalGemLabels.Add(Label(near.gameObject, "Gems"));
	}

	// ---- workshop ----

	static UIWorkshopPoint Point<T>(GameObject parent, string path, int pips) where T : UIWorkshopPoint
	{
		T point = Builder.Child<T>(parent, path);
		Builder.Set(point, "label", Label(point.gameObject, "Label"));
		UISprite[] full = new UISprite[pips], next = new UISprite[pips];
		for (int i = 0; i < pips; i++)
		{
			full[i] = Sprite(point.gameObject, "Full" + i);
			next[i] = Sprite(point.gameObject, "Next" + i);
		}
		Builder.Set(point, "full", full);
		Builder.Set(point, "nextUpgrades", next);
		if (point is UIWorkshopPointGem)
		{
			Builder.Set(point, "regularColor", Color.white);
			Builder.Set(point, "lockedColor", new Color(0.33f, 0.33f, 0.33f));
		}
		return point;
	}

	static void BuildWorkshop()
	{
		UIWorkshop screen = Screen<UIWorkshop>("Workshop", true);
		GameObject go = screen.gameObject;
		Builder.Set(screen, "gemsLabel", new[] { Label(go, "Gems") });
		Builder.Set(screen, "selectedItemLabel", new[] { Label(go, "SelectedItem") });
		UIWorkshopPoint[] points = new UIWorkshopPoint[5];
		for (int i = 0; i < 5; i++) points[i] = Point<UIWorkshopPoint>(go, "Stats/Row" + i, 5);
		Builder.Set(screen, "points", points);
		foreach (string field in new[] { "itemLevel", "itemLevelCastle" })
		{
			UIWorkshopPointGem[] gems = new UIWorkshopPointGem[5];
			for (int i = 0; i < 5; i++) gems[i] = (UIWorkshopPointGem)Point<UIWorkshopPointGem>(go, field + "Parent/Gem" + i, 1);
			Builder.Set(screen, field, gems);
			Builder.Set(screen, field + "Parent", Builder.Child(go, field + "Parent"));
		}
		Builder.Set(screen, "camera3DItens", UiCamera(go, "ItemsCamera"));
		Transform selected = Builder.Child(go, "SelectedItem3D").transform;
		selected.localPosition = new Vector3(0, 0.5f, 0);
		Builder.Set(screen, "selectedItemTransform", selected);

		string[] items = { "energy", "fire", "air", "mud", "ice", "castle" };
		for (int i = 0; i < items.Length; i++)
		{
			GameObject item = Builder.Child(go, "Items/" + items[i], typeof(BoxCollider), typeof(TweenPosition), typeof(TweenScale), typeof(UIWorkshopItem));
			item.layer = UiLayer;
			item.transform.localPosition = new Vector3(-0.75f + 0.3f * i, -0.5f, 0);
			item.transform.localScale = Vector3.one * 0.75f;
			// Narrower than the rings' spacing, so that each ring is its own tap.
			item.GetComponent<BoxCollider>().size = new Vector3(0.35f, 1f, 1f);
			TweenPosition move = item.GetComponent<TweenPosition>();
			move.from = item.transform.localPosition;
			move.to = selected.localPosition;
			move.duration = 0.3f;
			move.enabled = false;
			TweenScale grow = item.GetComponent<TweenScale>();
			grow.from = Vector3.one * 0.75f;
			grow.to = Vector3.one * 1.3f;
			grow.duration = 0.3f;
			grow.enabled = false;
			UIWorkshopItem w = Builder.Wire(item.GetComponent<UIWorkshopItem>());
			w.itemName = "workshop_item_" + items[i];
			w.selectedFXObjects.Add(Builder.Child(item, "SelectedFX"));
			Builder.Set(screen, items[i] + "Item", w);
			Builder.Set(screen, items[i] + "ItemLevelLabel", new[] { Label(go, "Plaques/" + items[i]) });
		}

		// The shop items of each ring (prices in gems).
		for (int i = 0; i < 5; i++)
		{
			GameObject product = Builder.Child(go, "Shop/" + items[i], typeof(SpellProduct));
			SpellProduct p = product.GetComponent<SpellProduct>();
			p.item1 = Builder.Child<SingleItem>(product, "Spell_Item1");
			p.item2 = Builder.Child<SingleItem>(product, "Spell_Item2");
			p.item3 = Builder.Child<SingleItem>(product, "Spell_Item3");
			p.item1.price = 5;
			p.item2.price = 10;
			p.item3.price = 20;
			p.upgrade = Builder.Child<UpgradeItem>(product, "Spell_Upgrade");
		}
	}

	// ---- settings, screen adjustment, confirmation, credits ----

	static void BuildSettings()
	{
		UISettings settings = Screen<UISettings>("Settings", true);
		GameObject go = settings.gameObject;
		settings.sliderSpeed = 0.1f;
		// The sliders: a press or drag along one sets its value (their thumbs are the pad's buttons).
		settings.sliderMusic = Place(Builder.Child(go, "MusicSlider", typeof(UISlider)), 0, 100, 400, 40).GetComponent<UISlider>();
		settings.sliderFX = Place(Builder.Child(go, "FXSlider", typeof(UISlider)), 0, 20, 400, 40).GetComponent<UISlider>();
		string[] names = { "EraseData", "Close", "Credits", "MusicSlider/Thumb", "FXSlider/Thumb" };
		Vector2[] places = { new Vector2(-200, -150), new Vector2(380, 220), new Vector2(0, -150), Vector2.zero, Vector2.zero };
		for (int i = 0; i < names.Length; i++)
			settings.buttons.Add(Button<UISettingsBottonScale>(go, names[i], i, settings, places[i].x, places[i].y));
		MessageButton(go, "ScreenAdjustment", go, "ToScreenAdjustment", 200, -150);
	}

	static void BuildResolution()
	{
		UIScreenResolution screen = Screen<UIScreenResolution>("SetResolution", true);
		GameObject go = screen.gameObject;
		screen.ajustlimit = 100;
		screen.sliderSpeed = 5;
		screen.closeLabel = Builder.Child(go, "CloseLabel");
		screen.confirmLabel = Label(go, "ConfirmLabel").transform;
		screen.confirmLabel.localPosition = new Vector3(100, -200, 0);
		foreach (float x in new[] { -200f, 200f })
		{
			Transform edge = Sprite(go, x < 0 ? "LeftEdge" : "RightEdge").transform;
			edge.localPosition = new Vector3(x, 0, 0);
			screen.interfaceAjustbleItems.Add(edge);
		}
	}

	static void BuildConfirm()
	{
		UIConfirmationScreen confirm = Screen<UIConfirmationScreen>("Confirm", false);
		confirm.messageLabels.Add(Label(confirm.gameObject, "Message"));
		confirm.titleLabels.Add(Label(confirm.gameObject, "Title"));
		confirm.buttons.Add(Button<UIConfirmationButtonScale>(confirm.gameObject, "Yes", 0, confirm, -100, -60));
		confirm.buttons.Add(Button<UIConfirmationButtonScale>(confirm.gameObject, "No", 1, confirm, 100, -60));
	}

	static void BuildCredits()
	{
		UICredits credits = Screen<UICredits>("Credits", false);
		credits.content = Label(credits.gameObject, "Content").transform;
		credits.startY = -400;
		credits.endY = 400;
		credits.duration = 20;
	}

	// ---- help, videos, pause ----

	static void BuildHelp()
	{
		UIHelpScreen help = Screen<UIHelpScreen>("Help", true);
		GameObject go = help.gameObject;
		help.helpScreen = Builder.Child(go, "Pages");
		help.listScreen = Builder.Child(go, "List");
		help.leftButton = MessageButton(go, "Pages/Left", go, "Previous", -400, 0);
		help.rightButton = MessageButton(go, "Pages/Right", go, "Next", 400, 0);
		for (int i = 0; i < HelpPages.Length; i++)
		{
			UIHelpScreen.HelpPage page = new UIHelpScreen.HelpPage { pageObject = Builder.Child(go, "Pages/Page" + i), contents = new List<UIHelpScreen.HelpContent>() };
			foreach (string topic in HelpPages[i])
				page.contents.Add(new UIHelpScreen.HelpContent { name = topic, content = Label(page.pageObject, topic).gameObject });
			page.pageObject.SetActive(false);
			help.pages.Add(page);
			help.m_navegationDeselected.Add(Sprite(go, "Pages/Dots/Dot" + i));
			help.m_navegationSelected.Add(Sprite(go, "Pages/Dots/Dot" + i + "/Selected"));
		}
		for (int i = 0; i < 8; i++)
		{
			UIHelpButtonScale b = Button<UIHelpButtonScale>(go, "List/Topic" + i, i, help, 0, 200 - 60 * i);
			b.buttonBG = Builder.Child<UISlicedSprite>(b.gameObject, "BG");
			b.labels.Add(Label(b.gameObject, "Label"));
			b.localizationKey = i == 7 ? "help_close" : "help_topic_" + i;
			help.m_buttonsList.Add(b);
		}
		help.m_buttonHelp = Button<UIHelpButtonScale>(go, "Pages/List", 8, help, 0, -220);
	}

	static void BuildVideos()
	{
		UIVideoScreen videos = Screen<UIVideoScreen>("Videos", true);
		for (int i = 0; i < 4; i++)
		{
			UIVideoButtonScale b = Button<UIVideoButtonScale>(videos.gameObject, "Tiles/video" + (i + 1), i, videos, -300 + 200 * i, 0);
			b.selectedSprite = Sprite(b.gameObject, "Selected");
			b.unselectedSprite = Sprite(b.gameObject, "Unselected");
			b.lockedSprite = Sprite(b.gameObject, "Locked");
			b.labels.Add(Label(b.gameObject, "Label"));
			b.localizationKey = "videos_video" + (i + 1);
			videos.m_buttonsList.Add(b);
		}
	}

	/// <summary>
	/// The message after the input layout is switched in the settings: the interface is made again
	/// from the title ("press start" leads to the map), so it is a title screen of its own.
	/// </summary>
	static void BuildIntroMessage()
	{
		StartScreen screen = Screen<StartScreen>("IntroMessage", true);
		Label(screen.gameObject, "Message").text = "settings_input_changed";
		screen.pressStart = Builder.Child(screen.gameObject, "PressStart", typeof(UILabel));
		screen.pressStart.SetActive(false);
	}

	/// <summary>The pause popup listens for the pause key from the start, so it is built active.</summary>
	static void BuildPause()
	{
		UIPauseScreen pause = Screen<UIPauseScreen>("Pause", false);
		string[] names = { "Resume", "Retry", "Help", "LevelSelect" };
		for (int i = 0; i < names.Length; i++)
			pause.buttons.Add(Button<UIPauseButtonScale>(pause.gameObject, "Buttons/" + names[i], i, pause, 0, 100 - 70 * i));
		// Its buttons show only while it is open.
		GameObject popup = pause.transform.Find("Buttons").gameObject;
		TweenScale appear = popup.AddComponent<TweenScale>();
		appear.from = new Vector3(0.9f, 0.9f, 0.9f);
		appear.duration = 0.2f;
		appear.enabled = false;
		pause.screenAnimations.Add(appear);
		pause.screenNotAnimated.Add(popup);
		pause.gameObject.SetActive(true);
	}
}

/// <summary>
/// The engine's part of an animator controller whose triggers start clips: when one of the
/// triggers is set on this object's Animator, the clip of that name plays on its Animation (the
/// clip's events are asset data, given by the host).
/// </summary>
public class AnimatorTriggerClips : MonoBehaviour
{
	public List<string> triggers = new List<string>();

	void Update()
	{
		Animator animator = GetComponent<Animator>();
		foreach (string trigger in triggers)
		{
			if (animator == null || !animator.GetBool(trigger))
				continue;
			animator.ResetTrigger(trigger);
			GetComponent<Animation>().Play(trigger);
		}
	}
}

/// <summary>
/// The host's report of what a tap can reach: whenever the buttons seen by the interface's cameras
/// change (a screen opens or closes, a button shows, goes or moves) and then stay still for a few
/// frames, one line lists each collider on a camera's layers in its view, by its path, at its screen
/// position in pixels.
/// </summary>
public class InterfaceButtons : MonoBehaviour
{
	string shown = "", seen = "";
	int still;

	void LateUpdate()
	{
		List<string> places = new List<string>();
		Collider[] colliders = (Collider[])FindObjectsOfType(typeof(Collider));
		foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
		{
			if (!cam.enabled || !cam.orthographic) continue;
			float scale = Screen.height / 2f / cam.orthographicSize;
			foreach (Collider c in colliders)
			{
				Vector3 p = (c.bounds.center - cam.transform.position) * scale;
				if (!c.enabled || (cam.cullingMask & (1 << c.gameObject.layer)) == 0 || Mathf.Abs(p.x) > Screen.width / 2f || Mathf.Abs(p.y) > Screen.height / 2f) continue;
				string path = c.name;
				for (Transform t = c.transform.parent; t != null && t != Scenes.Ui; t = t.parent) path = t.name + "/" + path;
				places.Add(path + " " + Mathf.Round(p.x + Screen.width / 2f) + "," + Mathf.Round(p.y + Screen.height / 2f));
			}
		}
		string line = string.Join("; ", places);
		if (line != seen)
		{
			seen = line;
			still = 0;
			return;
		}
		if (line == shown || ++still < 3) return;
		shown = line;
		Console.WriteLine("[host] " + Time.realtimeSinceStartup.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "s buttons: " + line);
	}
}
