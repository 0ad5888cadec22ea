using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the tutorial screen ("Tutorial", under the UI) and the tutorial prefabs: each TutorialStep
/// at "Tutorial/&lt;ClassName&gt;", with the markers its lesson loads (the energy bolt's target area is
/// a collider on layer "Tutorial" with TutorialBoltArea).
/// </summary>
public static class Tutorials
{
	/// <summary>Each step, the field naming its marker resource, and that marker (or nulls).</summary>
	static readonly string[,] Steps =
	{
		{ "TutorialEnergyBolt", "energyBoltMarkerPath", "Tutorial/EnergyBoltMarker" },
		{ "TutorialFirewall", "firewallMarkerPath", "Tutorial/FirewallMarker" },
		{ "TutorialIce", "iceMarkerPath", "Tutorial/IceMarker" },
		{ "TutorialMud", "mudMarkerPath", "Tutorial/MudMarker" },
		{ "TutorialWind", "windMarkerPath", "Tutorial/WindMarker" },
		{ "TutorialThunder", null, null },
		{ "TutorialFoodCart", null, null },
		{ "TutorialInfiniteMana", null, null },
		{ "TutorialInstantThunder", null, null },
		{ "TutorialRepair", null, null },
		{ "TutorialSlowTime", null, null },
		{ "TutorialBrokenRing", null, null },
		{ "TutorialKingKrinkle", null, null },
		{ "TutorialMoon", null, null },
		{ "TutorialWorkshop", null, null },
	};

	/// <summary>Size of the energy bolt's target area around its marker.</summary>
	static readonly Vector3 BoltAreaSize = new Vector3(8f, 1f, 4f);

	public static void Build()
	{
		for (int i = 0; i < Steps.GetLength(0); i++)
		{
			Type type = typeof(TutorialStep).Assembly.GetType(Steps[i, 0]);
			GameObject step = Builder.Prefab(Steps[i, 0], type);
			string marker = Steps[i, 2];
			if (marker != null)
			{
				Builder.Set(step.GetComponent(type), Steps[i, 1], marker);
				Resources.Register(marker, Marker(marker));
			}
			Resources.Register("Tutorial/" + Steps[i, 0], step);
		}
		BuildScreen(Scenes.Ui);
	}

	static GameObject Marker(string path)
	{
		GameObject marker = Builder.Prefab(path.Substring(path.IndexOf('/') + 1));
		if (path.EndsWith("EnergyBoltMarker"))
		{
			marker.layer = LayerMask.NameToLayer("Tutorial");
			BoxCollider area = marker.AddComponent<BoxCollider>();
			area.isTrigger = true;
			area.size = BoltAreaSize;
			marker.AddComponent<TutorialBoltArea>();
		}
		return marker;
	}

	/// <summary>The tutorial screen, built inactive (the UI manager opens it by name).</summary>
	static UITutorialScreen BuildScreen(Transform ui)
	{
		GameObject go = Builder.Make("Tutorial", ui, typeof(UITutorialScreen));
		UITutorialScreen screen = go.GetComponent<UITutorialScreen>();
		Transform centre = Builder.Child(go, "Panel/Anchor_Center").transform;
		Builder.Child(centre.gameObject, "Ring").SetActive(false);

		screen.wizardSpeech = Speech(centre, "WizardSpeech");
		screen.gloveSpeech = Speech(centre, "GloveSpeech");
		screen.regularSpeech = Speech(centre, "RegularSpeech");
		screen.xButtons = new[] { Builder.Child(centre.gameObject, "XButton") };

		// The spell row, ring for ring as the HUD's (SpellBook.RingElements order).
		string[] spells = { "energyBolt", "fireWall", "mud", "wind", "iceCrown", "thunder" };
		GameObject row = Builder.Child(centre.gameObject, "Spells");
		for (int i = 0; i < spells.Length; i++)
			Builder.Set(screen, spells[i], SpellBook.Ring(row, SpellBook.RingElements[i]));
		// The thunder tutorial sends the thunder button's click to itself.
		Menus.Place(screen.thunder.gameObject, 400, 210, 80, 80).AddComponent<UIButtonMessage>();

		string[] powerUps = { "castleRepair", "food", "rage", "timeStop" };
		PowerUp.Type[] types = { PowerUp.Type.CastleRepair, PowerUp.Type.Food, PowerUp.Type.Rage, PowerUp.Type.TimeStop };
		for (int i = 0; i < powerUps.Length; i++)
		{
			GameObject button = Menus.Place(Builder.Child(centre.gameObject, "PowerUps/" + powerUps[i], typeof(UIButtonMessage)), -400 + 90 * i, 210, 80, 80);
			button.SetActive(false);
			UIPowerUpButtonContent content = button.AddComponent<UIPowerUpButtonContent>();
			content.type = types[i];
			Builder.Set(screen, powerUps[i], content);
		}

		Builder.Wire(screen, 0);
		foreach (GameObject hidden in new[] { screen.HelpInterface, screen.stick, screen.skipButton, screen.undeadKrinkle })
			hidden.SetActive(false);
		return screen;
	}

	/// <summary>A speech bubble: its root (hidden), a label, the forward button and four poses.</summary>
	static UITutorialScreen.Speech Speech(Transform parent, string name)
	{
		GameObject root = Builder.Child(parent.gameObject, name);
		root.SetActive(false);
		UITutorialScreen.Speech speech = new UITutorialScreen.Speech();
		speech.rootObject = root;
		speech.labels = new[] { Builder.Child<UILabel>(root, "Label") };
		// Advancing goes through the input handler: the bubble's button collider stays off.
		speech.forwardButtonCollider = Builder.Child<BoxCollider>(root, "Forward");
		speech.forwardButtonCollider.enabled = false;
		speech.poses = new List<GameObject>();
		for (int i = 0; i < 4; i++) speech.poses.Add(Builder.Child(root, "Pose" + i));
		return speech;
	}
}
